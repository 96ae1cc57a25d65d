/*
 * Tests decoding images into 32-bit bitmaps, and the helpers around it. Fixtures are built in
 * memory: TwoHalves draws a red and blue image, Encode saves it in a GDI+ format, and EncodeJp2
 * writes it as JPEG 2000 with the OpenJpeg encoder. GdiBitmapDecoderLite.Create is checked with
 * PNG and with a JPEG 2000 stream it hands to GdiJp2BitmapDecoderLite. It is also checked with
 * unreadable bytes and with a JPEG carrying an EXIF orientation. ImageUtils' orientation mapping
 * and SafeGraphicsDCHandle are checked on their own.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using FTM.Shared.Controls;
using FTM.Shared.Controls.ImageProcessing;
using OpenJpeg;
using OpenJpeg.Internal;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class ImageDecodingTests
    {
        /// <summary>
        /// 16 x 8: a red left half and a blue right half.
        /// </summary>
        private static Bitmap TwoHalves()
        {
            var bitmap = new Bitmap(16, 8);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.FillRectangle(Brushes.Red, 0, 0, 8, 8);
                g.FillRectangle(Brushes.Blue, 8, 0, 8, 8);
            }
            return bitmap;
        }

        private static byte[] Encode(Bitmap bitmap, ImageFormat format)
        {
            var stream = new MemoryStream();
            bitmap.Save(stream, format);
            return stream.ToArray();
        }

        /// <summary>
        /// A lossless JP2 file of the image, made with the OpenJpeg encoder.
        /// </summary>
        private static byte[] EncodeJp2(Bitmap bitmap)
        {
            int w = bitmap.Width, h = bitmap.Height;
            // One ImageComp per channel (0 red, 1 green, 2 blue), each holding w × h samples in
            // row order: sample i is pixel (i % w, i / w).
            var components = Enumerable.Range(0, 3).Select(c => new ImageComp(8, 8, false, 1, 1, w, h,
                Enumerable.Range(0, w * h).Select(i =>
                {
                    var pixel = bitmap.GetPixel(i % w, i / w);
                    return (int)(c == 0 ? pixel.R : c == 1 ? pixel.G : pixel.B);
                }).ToArray())).ToArray();
            var image = new JPXImage(0, w, 0, h, components, COLOR_SPACE.sRGB);
            var encoder = new CompressionInfo(false, CodecFormat.Jpeg2P);
            var parameters = new CompressionParameters { NumberOfLayers = 1, DistroAlloc = true, NumberOfResolutions = 2 };
            parameters.Rates[0] = 0;
            Assert.True(encoder.SetupEncoder(parameters, image));
            var stream = new MemoryStream();
            // The encoder writes into the MemoryStream through the CIO opened on it. The bytes are
            // read back once EndCompress has run.
            var output = encoder.OpenCIO(stream, false);
            // Each stage returns a bool, and && stops at the first false, so later stages do not
            // run after a failure.
            Assert.True(encoder.StartCompress(output) && encoder.Encode() && encoder.EndCompress());
            return stream.ToArray();
        }

        private static Bitmap DecodeSingleFrame(byte[] data, string ext)
        {
            var decoder = GdiBitmapDecoderLite.Create(new MemoryStream(data), ext);
            Assert.NotNull(decoder);
            // Fails unless exactly one frame was decoded. The frame must also point back to its
            // decoder and be 32-bit ARGB whatever the source format.
            var frame = Assert.Single(decoder.Frames);
            Assert.Same(decoder, frame.Decoder);
            Assert.Equal(PixelFormat.Format32bppArgb, frame.Bitmap.PixelFormat);
            return frame.Bitmap;
        }

        private static void AssertNear(Color expected, Color actual)
        {
            // Each channel may differ by up to 39, which still tells red (255,0,0) apart from blue
            // (0,0,255).
            Assert.True(System.Math.Abs(expected.R - actual.R) < 40 && System.Math.Abs(expected.G - actual.G) < 40
                && System.Math.Abs(expected.B - actual.B) < 40, expected + " != " + actual);
        }

        [Fact]
        public void Create_DecodesGdiFormatsToOne32BitFrame()
        {
            var bitmap = DecodeSingleFrame(Encode(TwoHalves(), ImageFormat.Png), ".png");

            Assert.Equal(new Size(16, 8), bitmap.Size);
            // The sample points (2,4) and (13,4) lie well inside each half, away from the edge at
            // x = 8.
            AssertNear(Color.Red, bitmap.GetPixel(2, 4));
            AssertNear(Color.Blue, bitmap.GetPixel(13, 4));
        }

        [Fact]
        public void Create_FallsBackToTheJpeg2000Decoder()
        {
            var source = TwoHalves();
            var decoder = GdiBitmapDecoderLite.Create(new MemoryStream(EncodeJp2(source)), ".jp2");

            Assert.IsType<GdiJp2BitmapDecoderLite>(decoder);
            var bitmap = decoder.Frames.Single().Bitmap;
            Assert.Equal(source.Size, bitmap.Size);
            // Exact ARGB equality is expected because the JP2 was written losslessly.
            Assert.Equal(source.GetPixel(2, 4).ToArgb(), bitmap.GetPixel(2, 4).ToArgb());
            Assert.Equal(source.GetPixel(13, 4).ToArgb(), bitmap.GetPixel(13, 4).ToArgb());
        }

        [Fact]
        public void Create_GivesNullForUnreadableBytes()
        {
            // Eight bytes that form no image give null rather than an exception.
            Assert.Null(GdiBitmapDecoderLite.Create(new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }), ".png"));
        }

        [Fact]
        public void Create_TurnsAnExifRotatedJpegUpright_WhereThePlatformExposesTheTag()
        {
            // An APP1 segment with one IFD entry: orientation (0x0112), SHORT, 6 = turned 90 degrees.
            byte[] app1 =
            {
                0xFF, 0xE1, 0x00, 0x22, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
                0x49, 0x49, 0x2A, 0x00, 0x08, 0, 0, 0, 1, 0, 0x12, 0x01, 3, 0, 1, 0, 0, 0, 6, 0, 0, 0, 0, 0, 0, 0,
            };
            var jpeg = Encode(TwoHalves(), ImageFormat.Jpeg);
            // The APP1 segment goes right after the two-byte JPEG start-of-image marker.
            var rotated = jpeg.Take(2).Concat(app1).Concat(jpeg.Skip(2)).ToArray();
            // Whether GDI+ lists the orientation tag depends on the platform, so the expected size
            // follows from it. Turned upright, the 16 × 8 image becomes 8 × 16, and the decoded
            // bitmap keeps no orientation tag either way.
            bool exposed;
            using (var image = Image.FromStream(new MemoryStream(rotated)))
            {
                exposed = image.PropertyIdList.Contains((int)ImageTags.TagOrientation);
            }

            var bitmap = DecodeSingleFrame(rotated, ".jpg");

            Assert.Equal(exposed ? new Size(8, 16) : new Size(16, 8), bitmap.Size);
            Assert.DoesNotContain((int)ImageTags.TagOrientation, bitmap.PropertyIdList);
        }

        [Fact]
        public void OrientationMapping_GivesTheRotateFlipThatMakesTheImageUpright()
        {
            var expected = new[]
            {
                RotateFlipType.RotateNoneFlipX, RotateFlipType.Rotate180FlipNone, RotateFlipType.RotateNoneFlipY,
                RotateFlipType.Rotate90FlipX, RotateFlipType.Rotate90FlipNone, RotateFlipType.Rotate270FlipX,
                RotateFlipType.Rotate270FlipNone,
            };
            // Orientations 2 to 8 map in order onto the array. Orientation 1 gives false because
            // it needs no change, and 9 is outside the EXIF range.
            for (int orientation = 2; orientation <= 8; orientation++)
            {
                Assert.True(ImageUtils.TryGetUprightRotation(orientation, out var rotateFlip));
                Assert.Equal(expected[orientation - 2], rotateFlip);
            }
            Assert.False(ImageUtils.TryGetUprightRotation(1, out _));
            Assert.False(ImageUtils.TryGetUprightRotation(9, out _));
            // A freshly drawn bitmap carries no property items, so there is no orientation tag to
            // read.
            Assert.False(ImageUtils.TryGetOrientationTag(TwoHalves(), out _));
        }

        [Fact]
        public void SafeGraphicsDCHandle_GetsAndReleasesTheDC()
        {
            var bitmap = new Bitmap(4, 4);
            using (var g = Graphics.FromImage(bitmap))
            {
                using (var handle = new SafeGraphicsDCHandle(g))
                {
                    Assert.False(handle.IsInvalid);
                }
                // GDI+ refuses to draw on a Graphics while its HDC is checked out, so this fill
                // succeeding, and the lime pixel, show the handle released the DC.
                g.FillRectangle(Brushes.Lime, 0, 0, 4, 4);
            }
            Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());
        }
    }
}
