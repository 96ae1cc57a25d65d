/*
 * Lets a face highlight item report its bounds as a WPF Rect.
 */
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop
{
    public interface IFaceHighlightItemData
    {
		Rect GetDataRect();
	}
}
