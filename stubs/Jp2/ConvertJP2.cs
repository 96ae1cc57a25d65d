// Stand-in for the jp2lib JPEG 2000 library (outside code that cannot be had). It has only the
// members the image decoders call; the decoding is handed on to OpenJpeg (NuGet package
// PdfPig.Filters.Jpx.OpenJpeg).
using System.Drawing;
using System.IO;
using OpenJpeg;

namespace jp2lib
{
    public static class ConvertJP2
    {
        /// <summary>
        /// Decodes a JPEG 2000 file (a JP2 box file or a bare codestream), read from the stream's
        /// position on, into an image made by the strategy; null when the data cannot be decoded.
        /// </summary>
        public static object ImageFromFile(Stream stream, GDIBitmapCreationStrategy strategy, string fileExt)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            var bytes = data.ToArray();
            // A bare codestream starts with the SOC and SIZ markers; anything else is read as JP2.
            var format = bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0x4F && bytes[2] == 0xFF && bytes[3] == 0x51
                ? CodecFormat.Jpeg2K
                : CodecFormat.Jpeg2P;

            var decoder = new CompressionInfo(true, format);
            var input = decoder.OpenCIO(new MemoryStream(bytes), true);
            if (!decoder.SetupDecoder(input, new DecompressionParameters()) || !decoder.ReadHeader(out var image)
                || !decoder.Decode(image) || !decoder.EndDecompress())
            {
                return null;
            }
            var bmp = new MemoryStream();
            return image.ConvertToBMP(bmp, decoder) ? strategy.CreateImage(bmp) : null;
        }
    }

    /// <summary>
    /// Makes GDI+ bitmaps from decoded images.
    /// </summary>
    public class GDIBitmapCreationStrategy
    {
        public object CreateImage(Stream bmpData)
        {
            bmpData.Position = 0;
            using (var decoded = new Bitmap(bmpData))
            {
                return new Bitmap(decoded);
            }
        }

        public static Bitmap CastToImage(object image)
        {
            return image as Bitmap;
        }
    }
}
