/*
 * Event data that pairs a viewport rectangle with a zoom value, both fixed at construction.
 */
using System;
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs
{
    public class ZoomEventArgs : System.EventArgs
    {
        #region [ Property ]
        #region [ Public ]
        public Rect ViewPortRect { get; private set; }
        public double Zoom { get; private set; }
        #endregion  // Public
        #endregion  // Property

        #region [ Constructor ]
        #region [ Public ]
        public ZoomEventArgs(Rect rect, double zoom)
        {
            ViewPortRect = rect;
            Zoom = zoom;
        }
        #endregion  // Public
        #endregion  // Constructor
    }
}
