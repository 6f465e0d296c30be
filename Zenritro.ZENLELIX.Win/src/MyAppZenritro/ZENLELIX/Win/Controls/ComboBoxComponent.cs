/*
 * Shows a ComboBoxObject's options as a pick-only drop-down sized to its widest option, and raises
 * Answered on each change of selection. The chosen item goes back into the object only when
 * UpdateAnswers is called.
 */
using System;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask;
using Zenritro.ZENLELIX.Win.Code;

namespace MyAppZenritro.ZENLELIX.Win.Controls
{
    public class ComboBoxComponent : ComboBox, IAnswerableComponent
    {
        private const int EXTRA_WIDTH = 30; // Pixels

        public ComboBoxObject ComboBoxObject { get; private set; }

        public ComboBoxComponent(ComboBoxObject comboBoxObject) 
            : base()
        {
            ComboBoxObject = comboBoxObject;
            
            DropDownStyle = ComboBoxStyle.DropDownList;
            
            // The font must be set before InitMetrics, since option widths are measured with it.
            Font = new System.Drawing.Font("Arial", 14);

            InitMetrics();
            
            Margin = new Padding(Margin.Left, Margin.Top, Margin.Right, 5);
        }

        private void InitMetrics()
        {
            Items.Clear();

            if (ComboBoxObject != null)
            {
                int index = 0,
                    maxWidth = 0;

                string selected = (string)ComboBoxObject.Answer;

                foreach (string option in ComboBoxObject.Options.Keys)
                {
                    Items.Add(option);

                    // Answer is cast to string, so it must be a string or null; a null answer
                    // leaves nothing selected.
                    if (option.Equals(selected))
                        SelectedIndex = index;

                    int width = TextRenderer.MeasureText(option, Font).Width;

                    if (width > maxWidth)
                        maxWidth = width;

                    index++;
                }

                // Width is the widest text plus 30 pixels; options measuring 80 and 120 give 150.
                if (maxWidth > 0)
                    Width = maxWidth + EXTRA_WIDTH;
            }

            // Subscribing after the list is filled keeps the initial selection from raising
            // Answered.
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (Answered != null)
                Answered(this, null);
        }

        #region IAnswerableComponent members

        public event EventHandler Answered;

        public bool UpdateAnswers()
        {
            if (ComboBoxObject != null)
            {
                // SelectedItem is null when nothing is chosen, and that null is stored as the
                // answer.
                ComboBoxObject.Answer = SelectedItem;
            }
            return true;
        }

        #endregion
    }
}
