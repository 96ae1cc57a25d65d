/*
 * Carries a viewport and an image rectangle; the viewport stays writable so a receiver can replace
 * it, while the image rectangle is fixed at construction.
 */
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs
{
    /// <summary>
    /// Event args for event <code>ImageChanged</code> 
    /// </summary>
    public class ImageSourceEventArgs
    {
        #region [ Public ]
        public Rect ViewPort { get; set; }
        public Rect ImageRect { get; private set; }
        #endregion  // Public
        #region [ Public ]
        #region [ Constructor ]
        public ImageSourceEventArgs(Rect viewPort, Rect imageRect)
        {
            ViewPort = viewPort;
            ImageRect = imageRect;
        }
        #endregion  // Constructor
        #endregion  // Public
    }
}
