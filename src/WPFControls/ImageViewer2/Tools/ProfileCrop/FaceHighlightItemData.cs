using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop
{
    /// <summary>
    /// Simple wrapper for face highlight item data
    /// </summary>
    public class FaceHighlightItemData : IFaceHighlightItemData
    {
        /// <summary>
        /// Rectangle in image coordinates, before any zoom is applied.
        /// </summary>
        public Rect Rect { get; private set; }

        /// <summary>
        /// Create new <see cref="FaceHighlightItemData"/>
        /// </summary>
        /// <param name="rect">real highlight rect</param>
        public FaceHighlightItemData(Rect rect)
        {
            Rect = rect;
        }

        /// <summary>
        /// get data rect
        /// </summary>
        public Rect GetDataRect()
        {
            return Rect;
        }
    }
}
