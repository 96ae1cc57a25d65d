/*
 * Supplies a zoom anchor point, whether that point stays fixed, and a two-argument zoom-factor
 * function.
 */
using System;
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Interface
{
	public interface IZoomingBehavior
	{
		bool UseStaticPoint { get; }
		Point ZoomingPoint { get; }
		Func<double, double, double> CalcZoomFactor { get; }
	}
}
