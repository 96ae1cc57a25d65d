/*
 * Declares the Restriction and Stretch option sets, whose implicit int values count up from zero
 * in declared order.
 */
namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Enums
{
    public enum Restriction
    {
        Infinity,
        FitToScreen,
        Custom
    }

	public enum Stretch
	{
		None,
		FitToImage,
		FitToHeight,
		FitToWidth,
		UniformToFill,
		FitToRestriction,
		FitToCenter
	}
}
