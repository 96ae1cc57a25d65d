/*
 * Checks the two zoom-to-slider mappings in ImageViewer2: each should turn a zoom into a slider
 * value within a set range, and its GetExponent should turn that value back into the zoom. The
 * Bezier service is also tested with explicit control points, and the Exhibitor service for its
 * clamping, setup order and point checks.
 */
using System;
using System.Windows;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Services;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class ZoomServiceTests
    {
        [Fact]
        public void BezierCurve_MapsZoomToSliderAndBack()
        {
            var service = new BezierCurveService();
            // After SetValue, the range (0.1, 4) is reported back as Abutting.
            service.SetValue(0.1, 4);
            Assert.Equal(new Point(0.1, 4), service.Abutting);

            foreach (double zoom in new[] { 0.1, 0.5, 1, 2.5, 3.9 })
            {
                double slider = service.GetValue(zoom);
                Assert.InRange(slider, 0.1, 4);
                // The round trip must agree to six decimal places.
                Assert.Equal(zoom, service.GetExponent(slider), 6);
            }
            // Zoom 1 maps above 1, so the mapping is not the identity; zoom 7 is past 4 and clamps
            // to 4.
            Assert.True(service.GetValue(1) > 1);
            Assert.Equal(4, service.GetValue(7));

            // All three points lie on y = x, so the curve is straight and 3 maps to 3.
            service.SetPoints(new Point(0, 0), new Point(10, 10), new Point(5, 5));
            Assert.Equal(3, service.GetValue(3), 6);
            Assert.Equal(7, service.GetExponent(7), 6);
        }

        [Fact]
        public void Exhibitor_IsAnExactInverse_ClampsToItsRange_AndNeedsSettingUp()
        {
            var service = new ExhibitorService();
            // Before SetValue, both calls must throw exactly the base Exception type.
            Assert.Throws<Exception>(() => service.GetValue(1));
            Assert.Throws<Exception>(() => service.GetExponent(1));

            service.SetValue(0.1, 4);
            foreach (double zoom in new[] { 0.5, 1, 2.5, 3.9 })
            {
                Assert.Equal(zoom, service.GetExponent(service.GetValue(zoom)), 9);
            }
            // 0.05 below the range clamps to 0.1, and 9 above it clamps to 4.
            Assert.Equal(0.1, service.GetValue(0.05));
            Assert.Equal(4, service.GetValue(9));

            // Points with equal y and then equal x are rejected, and neither call changes End.
            Assert.Throws<ArgumentException>(() => service.SetPoints(new Point(1, 2), new Point(3, 2)));
            Assert.Throws<ArgumentException>(() => service.SetPoints(new Point(1, 2), new Point(1, 5)));
            Assert.Equal(new Point(4, 4), service.End);
        }
    }
}
