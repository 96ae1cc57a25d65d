using System;

namespace FTM.Shared.Controls.ColorPicker
{
	/// <summary>
	/// Convert one color format to other exist color format like rgb, hls or hsv.
	/// </summary>
	internal static class ColorFormatConvertor
	{
		/// <summary>
		/// Convert rgb color to hls color
		/// </summary>
		/// <param name="rgbColor"></param>
		/// <returns></returns>
		internal static HslColor RgbtoHsl(RgbColor rgbColor)
		{
			var hslColor = new HslColor();
			double r = rgbColor.R / 255.0;
			double g = rgbColor.G / 255.0;
			double b = rgbColor.B / 255.0;
			double min = Math.Min(Math.Min(r, g), b);
			double max = Math.Max(Math.Max(r, g), b);

			// luminosity
			hslColor.L = (max + min) / 2.0;

			double delta = max - min;
			// Equal channels mean gray: hue and saturation are 0 and only lightness counts.
			if (Math.Abs(delta) < double.Epsilon)
			{
				hslColor.H = 0; // default to gray
				hslColor.S = 0.0;
			}
			else // chromatic
			{
				// saturation
				hslColor.S = (hslColor.L <= 0.5) ? (delta / (max + min)) : (delta / (2.0 - max - min));

				// hue
				double hue;

				// Hue is measured in turns (0 to 1), one third per primary, before the scale to
				// degrees.
				if (Math.Abs(r - max) < double.Epsilon)
					hue = ((g - b) / 6.0) / delta;
				else if (Math.Abs(g - max) < double.Epsilon)
					hue = (1.0 / 3.0) + ((b - r) / 6.0) / delta;
				else
					hue = (2.0 / 3.0) + ((r - g) / 6.0) / delta;

				if (hue < 0.0)
					hue += 1.0;
				if (hue > 1.0)
					hue -= 1.0;

				// Truncated to whole degrees, so a round trip through HsltoRgb may not restore the
				// exact RGB.
				hslColor.H = (int)(hue * 360);
			}
			return hslColor;
		}

		/// <summary>
		/// Convert hsl color to rgb color
		/// </summary>
		/// <param name="hslColor"></param>
		/// <returns></returns>
		internal static RgbColor HsltoRgb(HslColor hslColor)
		{
			var rgbColor = new RgbColor();
			if (Math.Abs(hslColor.S) < double.Epsilon)
			{
				// Without saturation every channel equals lightness; L of 0.5 gives 127 after
				// truncation.
				rgbColor.R = rgbColor.G = rgbColor.B = (int)(hslColor.L * 255.0);
			}
			else
			{
				double v1, v2;
				double hue = hslColor.H / 360.0;

				v2 = (hslColor.L < 0.5) ? (hslColor.L * (1.0 + hslColor.S)) : ((hslColor.L + hslColor.S) - (hslColor.L * hslColor.S));
				v1 = 2.0 * hslColor.L - v2;

				// Red and blue sample the hue shifted by a third of a turn each way; HueToRgb
				// wraps values outside 0 to 1.
				rgbColor.R = (int)(255.0 * HueToRgb(v1, v2, hue + (1.0 / 3.0)));
				rgbColor.G = (int)(255.0 * HueToRgb(v1, v2, hue));
				rgbColor.B = (int)(255.0 * HueToRgb(v1, v2, hue - (1.0 / 3.0)));
			}
			return rgbColor;
		}

		#region Private Helper Methods
		/// <summary>
		/// Piecewise ramp over one hue turn: rises across the first sixth, holds v2 up to one half,
		/// falls until two thirds, then holds v1.
		/// </summary>
		private static double HueToRgb(double v1, double v2, double vH)
		{
			if (vH < 0.0)
				vH += 1.0;
			if (vH > 1.0)
				vH -= 1.0;
			if ((6.0 * vH) < 1.0)
				return (v1 + (v2 - v1) * vH * 6.0);
			if ((2.0 * vH) < 1.0)
				return (v2);
			if ((3.0 * vH) < 2.0)
				return (v1 + (v2 - v1) * ((2.0 / 3.0) - vH) * 6.0);

			return v1;
		}
		#endregion //Private Helper Methods

		#region Nested structures
		/// <summary>
		/// Represent rgb color, containing integer value of red, green, blue color components
		/// </summary>
		public struct RgbColor
		{
			public int R; // Red, Green, Blue range from 0 to 255
			public int G;
			public int B;

			public RgbColor(int r, int g, int b)
			{
				R = r;
				G = g;
				B = b;
			}

			public override string ToString()
			{
				return string.Format("Red: {0} Greed: {1} Blue: {2}", R, G, B);
			}
		}

		/// <summary>
		/// Represent hls color, containing double value of lightness, saturation and integer value of hue
		/// </summary>
		public struct HslColor
		{
			public int H; // Hue (color), range from 0 to 360
			public double S; // Saturation, range from 0.0 to 1.0
			public double L; // Lightness, range from 0.0 to 1.0

			public HslColor(int h, double s, double l)
			{
				H = h;
				S = s;
				L = l;
			}

			public override string ToString()
			{
				return $"H: {H} S: {S} L: {L}";
			}
		}
		#endregion
	}
}
