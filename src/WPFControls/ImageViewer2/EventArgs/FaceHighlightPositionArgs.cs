using System;
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs
{
    /// <summary>
    /// Carries one face rectangle and the item it belongs to.
    /// </summary>
    public class FaceHighlightPositionArgs : System.EventArgs
    {
        /// <summary>
        /// The face rectangle of the current slide
        /// </summary>
        public Rect RectPositon { get; private set; }
        /// <summary>
        /// Face ID
        /// </summary>
        public object Item { get; private set; }

        /// <summary>
        /// rect is in the coordinates the raiser uses; item may be any object, including null.
        /// </summary>
        public FaceHighlightPositionArgs(Rect rect, object item)
        {
            RectPositon = rect;
            Item = item;
        }
    }
}
