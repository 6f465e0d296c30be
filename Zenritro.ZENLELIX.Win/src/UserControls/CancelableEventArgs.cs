using System;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    public class CancelableEventArgs : EventArgs
    {
        private bool _cancel;

        public bool Cancel
        {
            get
            { 
                return _cancel; 
            }
            set
            {
                // If someone called for cancel - it must be processed so we ignore any further sets of cancel to "false"
                if (value == true)
                    _cancel = true;
            }
        }
    }
}
