using System;
using System.Drawing;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    /// <summary>
    /// The size a resource control took once its content was laid out.
    /// </summary>
    public class SizingCompleteEventArgs : EventArgs
    {
        public SizingCompleteEventArgs(Size size)
        {
            Size = size;
        }

        public Size Size { get; private set; }
    }
}
