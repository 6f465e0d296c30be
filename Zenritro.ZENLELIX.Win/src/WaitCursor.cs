/*
 * Saves the owner's cursor and each control's Enabled state, disables the controls and shows the
 * wait cursor until Dispose puts each saved value back by index. It is meant for a using block.
 * Controls that were already disabled therefore stay disabled afterwards.
 */
using System;
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// Shows the wait cursor on a form and disables the given controls until disposed.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Control owner;
        private readonly Control[] controls;
        private readonly bool[] enabled;
        private readonly Cursor cursor;

        public WaitCursor(Control owner, params Control[] controls)
        {
            this.owner = owner;
            this.controls = controls;
            enabled = Array.ConvertAll(controls, c => c.Enabled);
            foreach (Control control in controls)
            {
                control.Enabled = false;
            }
            cursor = owner.Cursor;
            owner.Cursor = Cursors.WaitCursor;
            // Update paints at once, so the change shows before work blocks the UI thread.
            owner.Update();
        }

        public void Dispose()
        {
            owner.Cursor = cursor;
            for (int i = 0; i < controls.Length; i++)
            {
                controls[i].Enabled = enabled[i];
            }
        }
    }
}
