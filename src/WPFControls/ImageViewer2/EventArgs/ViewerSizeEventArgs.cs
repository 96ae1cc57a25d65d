/*
 * Carries a new viewer size together with the current viewport; a receiver can put in a different
 * ViewPort and set ApplyCustomViewPort, which starts false, to flag it.
 */
using System;
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs
{

    public class ViewerSizeEventArgs
    {
        #region [ Properties ]
        #region [ Public ]
        public bool ApplyCustomViewPort { get; set; }

        public Rect ViewPort { get; set; }

        public Size ViewerSize { get; private set; }
        #endregion  // Public
        #endregion  // Properties

        #region [ Constructor ]
        #region [ Public ]
        public ViewerSizeEventArgs(Size viewerSize, Rect viewPort)
        {
            ViewPort = viewPort;
            ViewerSize = viewerSize;
            ApplyCustomViewPort = false;
        }
        #endregion  // Public
        #endregion  // Constructor
    }
}
