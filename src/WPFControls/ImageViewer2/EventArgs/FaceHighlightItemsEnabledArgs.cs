/*
 * Event data carrying one flag, fixed at construction, that tells whether face highlight items are
 * enabled.
 */
using System;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs
{
    public class FaceHighlightItemsEnabledArgs : System.EventArgs
    {
        /// <summary>
        /// The boolean determining enabled highligted
        /// </summary>
        public bool IsEnabled { get; private set; }
        public FaceHighlightItemsEnabledArgs(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }
}
