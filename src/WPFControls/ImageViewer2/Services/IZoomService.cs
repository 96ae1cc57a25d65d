/*
 * Stores Start and End points, which SetPoints sets as a pair. SetValue takes a separate start/end
 * pair of doubles. GetValue and GetExponent each take and return a double.
 */
using FTM.Shared.Controls.WPFControls.ImageViewer2.Interface;
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Services
{
	public interface IZoomService
	{
		Point End { get; }
		Point Start { get; }
		void SetPoints(Point start, Point end);
		void SetValue(double start, double end);
		double GetValue(double value);
		double GetExponent(double value);
	}
}
