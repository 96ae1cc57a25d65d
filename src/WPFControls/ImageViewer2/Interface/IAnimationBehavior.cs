/*
 * Exposes an integer time span for each viewer action; the unit is left to implementations.
 */
namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Interface
{
	public interface IAnimationBehavior
	{
		int MouseWheelTimeSpan { get; }
		int MouseUpTimeSpan { get; }
		int ViewerResizeTimeSpan { get; }
		int SetZoomTimeSpan { get; }
		int MoveViewPortTimeSpan { get; }
	}
}
