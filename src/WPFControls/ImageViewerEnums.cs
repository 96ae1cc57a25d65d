/*
 * Declares mouse handling modes, with None as the zero default, and clockwise or counterclockwise
 * rotation.
 */
namespace FTM.Shared.Controls.WPFControls
{
    public enum MouseHandlingMode
    {
        None,
        DraggingRectangles,
        Panning,
        Zooming,
        DragZooming
    }

    public enum RotateDirection
    {
        CW,
        CCW
    }
}
