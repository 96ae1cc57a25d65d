/*
 * Checks the colour picker's RGB and HSL conversions, and the point, DIP and pixel conversions of
 * TransformUtils, against fixed values. RoundTrip sends an RGB colour through RgbtoHsl and back
 * through HsltoRgb, so one assertion covers both directions.
 */
using FTM.Shared.Controls.ColorPicker;
using FTM.Shared.Controls.WPFUtils;
using Xunit;
using static FTM.Shared.Controls.ColorPicker.ColorFormatConvertor;

namespace FTM.Shared.Controls.Tests
{
    public class ConversionTests
    {
        private static (int R, int G, int B) RoundTrip(int r, int g, int b)
        {
            var rgb = HsltoRgb(RgbtoHsl(new RgbColor(r, g, b)));
            return (rgb.R, rgb.G, rgb.B);
        }

        [Fact]
        public void RgbToHslAndBack_KeepsTheColour()
        {
            var red = RgbtoHsl(new RgbColor(255, 0, 0));
            Assert.Equal((0, 1.0, 0.5), (red.H, red.S, red.L));
            var green = RgbtoHsl(new RgbColor(0, 128, 0));
            Assert.Equal(120, green.H);
            // Saturation is compared to 9 decimal places because it comes out of floating-point
            // division.
            Assert.Equal(1.0, green.S, 9);
            Assert.Equal((255, 0, 0), RoundTrip(255, 0, 0));
            Assert.Equal((0, 0, 255), RoundTrip(0, 0, 255));
            // Hue is kept in whole degrees and channels are truncated, so some colours drift by one.
            Assert.Equal((254, 255, 0), RoundTrip(255, 255, 0));
        }

        [Fact]
        public void Greys_HaveNoHueOrSaturation_AndHuesWrapAround()
        {
            var grey = RgbtoHsl(new RgbColor(64, 64, 64));
            Assert.Equal((0, 0.0), (grey.H, grey.S));
            Assert.Equal(64 / 255.0, grey.L, 9);
            // Zero saturation gives grey whatever the hue: lightness 0.5 times 255 is 127.5, which
            // comes out as 127.
            Assert.Equal((127, 127, 127), (HsltoRgb(new HslColor(200, 0, 0.5)).R, HsltoRgb(new HslColor(200, 0, 0.5)).G, HsltoRgb(new HslColor(200, 0, 0.5)).B));
            Assert.Equal((255, 255, 255), RoundTrip(255, 255, 255));

            // The hue here is about 329.9 degrees, that is 360 minus 128/255 of 60, and the test
            // expects 329, so the fraction is dropped rather than rounded.
            var rose = RgbtoHsl(new RgbColor(255, 0, 128));
            Assert.Equal(329, rose.H);
            // Hue 359 is just short of the full circle, so it comes out as red with a little blue,
            // about 1/60 of 255 (near 4), hence the loose range.
            var nearRed = HsltoRgb(new HslColor(359, 1, 0.5));
            Assert.Equal(255, nearRed.R);
            Assert.Equal(0, nearRed.G);
            Assert.InRange(nearRed.B, 1, 10);
        }

        [Fact]
        public void TransformUtils_ConvertPointsDipsAndPixels_AtAnyDpi()
        {
            // Points are 1/72 inch, so pixels are points × dpi / 72: 12 × 96 / 72 = 16 and 12 ×
            // 144 / 72 = 24. DIPs are the 96 dpi case.
            Assert.Equal(16, TransformUtils.PointToPixel(12, 96));
            Assert.Equal(24, TransformUtils.PointToPixel(12, 144));
            Assert.Equal(16, TransformUtils.PointToDip(12));
            Assert.Equal(12, TransformUtils.DipToPoint(16));
            // 17 DIPs is 12.75 points, and the result of 12 shows the fraction is dropped.
            Assert.Equal(12, TransformUtils.DipToPoint(17));
            Assert.Equal(150, TransformUtils.DipToPixel(100, 144));
            Assert.Equal(100, TransformUtils.PixelToDip(150, 144));
            // 89 × 96 / 128 = 66.75, so PixelToDip keeps fractions.
            Assert.Equal(66.75, TransformUtils.PixelToDip(89, 128));
            // The paired forms convert the first value with the first dpi and the second with the
            // second: 12 at 96 gives 16 and 12 at 144 gives 24.
            Assert.Equal((16, 24), TransformUtils.PointsToPixels(12, 12, 96, 144));
            Assert.Equal((16.0, 32.0), TransformUtils.PointsToDips(12, 24));
            Assert.Equal((12, 24), TransformUtils.DipToPoints(16, 32));
            Assert.Equal((150, 100), TransformUtils.DipToPixels(100, 100, 144, 96));
            Assert.Equal((100.0, 75.0), TransformUtils.PixelsToDips(150, 150, 144, 192));
        }
    }
}
