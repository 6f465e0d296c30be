/*
 * Drag-and-drop matching control. A right column shows answer images in shuffled order, and a left
 * column holds one MappingRowControl per test answer. Every image box, in either column, carries
 * the same drag handlers, and dropping an image onto a box swaps the two boxes' images. Each
 * Image's Tag holds its resource id as a boxed long. The right column's order is saved per
 * question Guid in a static dictionary, so a redrawn control keeps it. UpdateAnswers copies each
 * row's image id into its answer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Properties;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    public partial class MappingControl : UserControl
    {
        /// <summary>
        /// Shared by all instances for Shuffle.
        /// </summary>
        private static Random rnd = new Random();
        /// <summary>
        /// Right-column resource-id order per question Guid. It is static, so it outlives any one
        /// control instance.
        /// </summary>
        private static IDictionary<Guid, IList<long>> answerOrders = new Dictionary<Guid, IList<long>>();

        /// <summary>
        /// Resource id to image, with key 0 reserved for the placeholder image.
        /// </summary>
        private IDictionary<long, Image> thumbnails;
        private TestQuestion testQuestion;
        /// <summary>
        /// The picture box that the current drag started from. A drop hands it the target's
        /// previous image.
        /// </summary>
        private PictureBox _dragTarget;
        private long _sourceId;

        public event EventHandler QuestionAnswered;

        public MappingControl()
        {
            InitializeComponent();
            // The 96-px thumbnails need extra width so the vertical scroll bar does not cover
            // them.
            boxImages.Width += SystemInformation.VerticalScrollBarWidth;
        }

        public void ShowAnswers(TestQuestion testQuestion)
        {
            this.testQuestion = testQuestion;
            thumbnails =
                new Dictionary<long, Image>(testQuestion.TestAnswers.Count + 1);

			thumbnails.Add(0, Resources.Pretahni);
			// Tagged with a boxed long 0 because the handlers unbox Tag as long, and an int would
			// fail that cast.
			thumbnails[0].Tag = 0L;

			foreach (TestAnswer testAnswer in this.testQuestion.TestAnswers)
            {
                // Answers that share a resource add its image only once.
                if (!thumbnails.ContainsKey(testAnswer.Answer.Resource.Id))
                {
					thumbnails.Add(testAnswer.Answer.Resource.Id, testAnswer.Answer.Resource.Image);
					testAnswer.Answer.Resource.Image.Tag = testAnswer.Answer.Resource.Id;
                }
            }

			DrawRightRow();
            DrawLeftRow();
        }

        /// <summary>
        /// Reuses the saved order for this question, or else builds one id per answer, shuffles it
        /// and saves it, so the shuffle happens once per question. An id shared by several answers
        /// appears once for each of them.
        /// </summary>
        private void DrawRightRow()
        {
            boxImages.Controls.Clear();

            IList<long> answerIds;
            if (answerOrders.ContainsKey(testQuestion.Guid))
            {
                answerIds = answerOrders[testQuestion.Guid];
            }
            else
            {
                answerIds = new List<long>(testQuestion.TestAnswers.Count);
                foreach (TestAnswer testAnswer in testQuestion.TestAnswers)
                {
                    answerIds.Add(testAnswer.Answer.Resource.Id);
                }
                Shuffle<long>(ref answerIds);
                answerOrders[testQuestion.Guid] = answerIds;
            }

            PictureBox pictureBox;
            foreach (long answerId in answerIds)
            {
                pictureBox = new PictureBox();
                pictureBox.Name = string.Format("answser-{0}", answerId);
                pictureBox.Width = 96;
                pictureBox.Height = 64;
                pictureBox.BorderStyle = BorderStyle.FixedSingle;
                pictureBox.AllowDrop = true;
                pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBox.Image = thumbnails[answerId];
                
                pictureBox.MouseDown += PictureBox_MouseDown;
                pictureBox.DragEnter += PictureBox_DragEnter;
                pictureBox.DragDrop += PictureBox_DragDrop;
                boxImages.Controls.Add(pictureBox);
            }
        }

        /// <summary>
        /// Each row is narrowed by twice the scroll bar width so it fits beside the scroll bar.
        /// Rows use the same handlers as the right column, so images can be dragged between the
        /// columns.
        /// </summary>
        private void DrawLeftRow()
        {
            boxQuestions.Controls.Clear();

            foreach (TestAnswer testAnswer in testQuestion.TestAnswers)
            {                
                MappingRowControl rowControl = new MappingRowControl();
                rowControl.Name = string.Format("question-{0}", testAnswer.Id);
                rowControl.Width = boxQuestions.Width -
                    SystemInformation.VerticalScrollBarWidth * 2;
                rowControl.LoadAnswer(testAnswer, thumbnails);

                rowControl.ImageMouseDown += PictureBox_MouseDown;
                rowControl.ImageDragEnter += PictureBox_DragEnter;
                rowControl.ImageDragDrop += PictureBox_DragDrop;
                boxQuestions.Controls.Add(rowControl);
            }
        }

        private void PictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            PictureBox pictureBox = sender as PictureBox;
            // Only images with a positive id start a drag, so the placeholder (id 0) can never be
            // dragged.
            if (pictureBox != null && (long)pictureBox.Image.Tag > 0L)
            {
                _dragTarget = pictureBox;
                _sourceId = (long)pictureBox.Image.Tag;
                DoDragDrop(pictureBox.Image, DragDropEffects.Copy);
            }
        }

        private void PictureBox_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(Image)) ||
                e.Data.GetDataPresent(typeof(Bitmap)))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Swaps the images: dragging A from box X onto box Y, which shows B, leaves B in X and A
        /// in Y. The order is saved and listeners are notified even when the sender is not a
        /// picture box.
        /// </summary>
        private void PictureBox_DragDrop(object sender, DragEventArgs e)
        {
            PictureBox pictureBox = sender as PictureBox;
            if (pictureBox != null && _dragTarget != null)
            {
                _dragTarget.Image = pictureBox.Image;

                if (e.Data.GetDataPresent(typeof(Image)))
                {
                    pictureBox.Image = (Image)e.Data.GetData(typeof(Image));
                }
                else if (e.Data.GetDataPresent(typeof(Bitmap)))
                {
                    pictureBox.Image = (Bitmap)e.Data.GetData(typeof(Bitmap));
                }
            }

            UpdateOrder();
            NoticeAnswer();
		}

        private void NoticeAnswer()
        {
            if (QuestionAnswered != null)
            {
                QuestionAnswered(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the ids from the right column in display order and stores them under the
        /// question's Guid, so a redraw reproduces the swaps made so far.
        /// </summary>
        private void UpdateOrder()
        {
            IList<long> order = new List<long>(testQuestion.TestAnswers.Count + 1);
            foreach (Control ctrl in boxImages.Controls)
            {
                if (ctrl is PictureBox)
                {
                    order.Add((long)(ctrl as PictureBox).Image.Tag);
                }
            }
            answerOrders[testQuestion.Guid] = order;
        }

        private void UpdateSizes()
        {
            foreach (Control ctrl in boxQuestions.Controls)
            {
                if (ctrl is MappingRowControl)
                {
                    ctrl.Width = boxQuestions.Width -
                        SystemInformation.VerticalScrollBarWidth * 2;
                }
            }
        }

        /// <summary>
        /// Performs exactly count swaps of two distinct random positions, because a draw of equal
        /// indices repeats the iteration. Lists with fewer than 2 items are returned unchanged; a
        /// one-item list could otherwise never draw two distinct indices.
        /// </summary>
        private void Shuffle<T>(ref IList<T> source)
        {
            int count = source.Count;
            if (count < 2)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                int first = rnd.Next(count);
                int second = rnd.Next(count);
                if (first == second)
                {
                    --i;
                    continue;
                }
                T tmp = source[first];
                source[first] = source[second];
                source[second] = tmp;
            }
        }

        private void MappingControl_SizeChanged(object sender, EventArgs e)
        {
            UpdateSizes();
        }

        /// <summary>
        /// A row whose image is still the placeholder stores 0 as its answered value.
        /// </summary>
        public void UpdateAnswers()
        {
            foreach (Control ctrl in this.boxQuestions.Controls)
            {
                if (ctrl is MappingRowControl)
                {
                    MappingRowControl mc = (ctrl as MappingRowControl);
                    mc.TestAnswer.AnsweredValue = (long) mc.ResourceImage.Tag;
                }
            }
        }
    }
}
