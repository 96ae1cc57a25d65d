/*
 * Converts lengths among typographic points (1/72 inch), device-independent units (1/96 inch) and
 * pixels at a given DPI. Methods returning int truncate toward zero. GetDPI reads the scale of a
 * temporary HwndSource that is disposed right after.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFUtils
{
    public static class TransformUtils
    {
        public static (double dpiX, double dpiY) GetDPI()
        {
            using (var source = new HwndSource(default))
            {
                var m = source.CompositionTarget.TransformToDevice;
                // A device transform scale of 1.25 gives 120 DPI on that axis.
                return (m.M11 * 96.0, m.M22 * 96.0);
            }
        }

        public static int PointToPixel(double pt, double dpi)
        {
            // Example: 12 points at 120 DPI is 12 / 72 * 120 = 20 pixels.
            return (int) (pt / 72.0 * dpi);
        }

        public static (int x, int y) PointsToPixels(double x, double y, double dpiX, double dpiY)
        {
            return (PointToPixel(x, dpiX), PointToPixel(y, dpiY));
        }

        public static double PointToDip(double pt)
        {
            // Reuses the pixel formula at 96 DPI, so the result is truncated: 10 points is 13.33
            // DIPs but this returns 13.
            return PointToPixel(pt, 96.0);
        }

        public static (double x, double y) PointsToDips(double x, double y)
        {
            return PointsToPixels(x, y, 96.0, 96.0);
        }

        public static int DipToPoint(double v)
        {
            return (int) (v / 96.0 * 72.0);
        }

        public static (int x, int y) DipToPoints(double x, double y)
        {
            return (DipToPoint(x), DipToPoint(y));
        }

        public static int DipToPixel(double v, double dpi)
        {
            return (int) (v / 96.0 * dpi);
        }

        public static (int x, int y) DipToPixels(double x, double y, double dpiX, double dpiY)
        {
            return (DipToPixel(x, dpiX), DipToPixel(y, dpiY));
        }

        public static double PixelToDip(int px, double dpi)
        {
            // Not truncated: 150 pixels at 144 DPI is exactly 100 DIPs.
            return px * 96.0 / dpi;
        }

        public static (double x, double y) PixelsToDips(int x, int y, double dpiX, double dpiY)
        {
            return (PixelToDip(x, dpiX), PixelToDip(y, dpiY));
        }
    }
}
