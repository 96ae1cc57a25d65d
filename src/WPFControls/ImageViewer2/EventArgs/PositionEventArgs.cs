/*
 * Cancelable event data describing a move from an old viewport and image rectangle to new ones.
 * The old values and the new image rectangle are fixed at construction. A handler may set Cancel,
 * replace NewViewPort, give a duration for the viewport change, or set UsingZoomBehavior, which
 * starts false.
 */
using System;
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs
{
    public class PositionEventArgs : System.ComponentModel.CancelEventArgs
    {
        #region [ Property ]
        #region [ Public ]
        public Rect OldImageRect { get; private set; }

        public Rect NewImageRect { get; private set; }

        public Rect OldViewPort { get; private set; }

        public Rect NewViewPort { get; set; }

        public Duration? TimeChangeViewPort { get; set; }

        public bool UsingZoomBehavior { get; set; }
        #endregion  // Public
        #endregion  // Property

        #region [ Constructor ]
        #region [ Public ]
        /// <summary>
        /// The shorter constructor leaves TimeChangeViewPort null.
        /// </summary>
        public PositionEventArgs(Rect oldViewPort, Rect newViewPort, Rect oldImageRect, Rect newImageRect)
            : this(oldViewPort, newViewPort, oldImageRect, newImageRect, null)
        {

        }

        public PositionEventArgs(Rect oldViewPort, Rect newViewPort, Rect oldImageRect, Rect newImageRect, Duration? timeChangeViewPort)
        {
            OldViewPort = oldViewPort;
            NewViewPort = newViewPort;
            OldImageRect = oldImageRect;
            NewImageRect = newImageRect;
            TimeChangeViewPort = timeChangeViewPort;
            UsingZoomBehavior = false;
        }
        #endregion  // Public
        #endregion  // Constructor
    }
}
