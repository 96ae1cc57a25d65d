/*
 * Internal contract for a viewer tool. Activation receives the ImageViewer and the event args, and
 * Deactivation ends the tool. Flags report drawing, moving and zooming.
 */
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Interface
{
	interface IImageTool
	{
		bool IsActive { get; }
		void Activation(ImageViewer viewer, System.EventArgs args);
		void Deactivation();
		FrameworkElement RenderChild { get; }
		bool IsDraws { get; }
		bool CanMovingView { get; }
		bool CanZoomingView { get; }
	}
}
