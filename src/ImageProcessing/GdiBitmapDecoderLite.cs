using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace FTM.Shared.Controls.ImageProcessing
{
    /// <summary>
    /// Stores decoded bitmap fame by GDI decoders.
    /// </summary>
    public class GdiBitmapFrameLite
    {
        public GdiBitmapFrameLite(GdiBitmapDecoderLite decoder, Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException(nameof(bitmap));
            }
            Decoder = decoder;
            // Takes a copy, because the native decoder disposes the source image when its using
            // block ends, right after this constructor runs.
            Bitmap = new Bitmap(bitmap, bitmap.Width, bitmap.Height);
        }

        /// <summary>
        /// Gets the decoder of this frame.
        /// </summary>
        public GdiBitmapDecoderLite Decoder { get; }

        /// <summary>
        /// Gets the bitmap hold by this frame.
        /// </summary>
        public Bitmap Bitmap { get; private set; }
    }

    /// <summary>
    /// A light-weighted wrapper of an image decoder.
    /// </summary>
    public abstract class GdiBitmapDecoderLite
    {
        #region Public properties

        /// <summary>
        /// Gets a value indicating the frames of an decoded image.
        /// </summary>
        public abstract IReadOnlyCollection<GdiBitmapFrameLite> Frames { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates an image decoder from a stream, with file extension. The file exts maybe neccessary since some decoders relies on it.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileExt"></param>
        /// <returns></returns>
        public static GdiBitmapDecoderLite Create(Stream stream, string fileExt)
        {
            // Drops the first character, so ".jp2" becomes "jp2". A null extension stays null.
            fileExt = fileExt?.Substring(1);
            var supportedDecoders = new List<Type>
            {
                typeof(GdiNativeBitmapDecoderLite),
                typeof(GdiJp2BitmapDecoderLite)
            };
            // Order matters: GDI's native decoders are tried first and JP2 is the fallback. The
            // first decoder that succeeds is returned, and null means none could read the stream.
            // Each decoder reads from where the image starts, whatever the one before it read.
            var start = stream.CanSeek ? stream.Position : 0;
            foreach (var decoderType in supportedDecoders)
            {
                if (stream.CanSeek)
                {
                    stream.Position = start;
                }
                var decoder = (GdiBitmapDecoderLite) Activator.CreateInstance(decoderType);
                if (decoder.TryReadFrom(stream, fileExt))
                {
                    return decoder;
                }
            }
            return null;
        }

        public bool TryReadFrom(Stream stream, string fileExt)
        {
            // Any exception counts as "cannot read", which lets Create move on to the next
            // decoder.
            try
            {
                return DoTryReadFrom(stream, fileExt);
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Protected methods

        protected abstract bool DoTryReadFrom(Stream stream, string fileExt);

        #endregion
    }

    /// <summary>
    /// Decodes JP2 files.
    /// </summary>
    public sealed class GdiJp2BitmapDecoderLite: GdiBitmapDecoderLite
    {
        #region Static fields

        static GdiJp2BitmapDecoderLite()
        {
            // Runs once, before the first use of this type, so the resolver is active before any
            // JP2 decoding.
            BitmapCodecsLite.Jp2LibraryAssemblyResolver.Start();
        }

        #endregion
        #region Protected methods

        protected override bool DoTryReadFrom(Stream stream, string fileExt)
        {
            var bitmap = jp2lib.GDIBitmapCreationStrategy.CastToImage(jp2lib.ConvertJP2.ImageFromFile(stream, new jp2lib.GDIBitmapCreationStrategy(), fileExt));
            if (bitmap != null)
            {
                _frames = new List<GdiBitmapFrameLite>
                {
                    new GdiBitmapFrameLite(this,  bitmap)
                };
                // The frame keeps a copy, so the decoded bitmap is let go here.
                bitmap.Dispose();
                return true;
            }
            return false;
        }

        public override IReadOnlyCollection<GdiBitmapFrameLite> Frames => _frames;

        #endregion

        #region Private fields

        private List<GdiBitmapFrameLite> _frames;

        #endregion
    }


    /// <summary>
    /// Decodes BMP, JPG, PNG, GIF, ICO with GDI's native APIs.
    /// </summary>
    public sealed class GdiNativeBitmapDecoderLite : GdiBitmapDecoderLite
    {
        #region Public methods

        protected override bool DoTryReadFrom(Stream stream, string fileExt)
        {
            using (var image = Image.FromStream(stream))
            {
                if (image is Bitmap bitmap)
                {
                    // Camera orientation is applied to the pixels and the tag is then removed, so
                    // viewers don't rotate the image a second time.
                    if (ImageUtils.TryGetOrientationTag(bitmap, out var rotateType))
                    {
                        try
                        {
                            bitmap.RotateFlip(rotateType);
                            ImageUtils.RemoveOrientationTag(bitmap);
                        }
                        catch
                        {
                            /* it may throw if bitmap is locked by some decoder */
                        }
                    }
                    SetDecodedData(bitmap);
                    return true;
                }

                // I don't know why decoding icons as above gets fuzzy result.
                var icon = new Icon(stream);
                SetDecodedData(icon.ToBitmap());
                return true;
            }
        }

        private void SetDecodedData(Bitmap bitmap)
        {
            _frames.Add(new GdiBitmapFrameLite(this, bitmap));
        }

        #endregion

        #region Public properties

        public override IReadOnlyCollection<GdiBitmapFrameLite> Frames => _frames;

        #endregion

        #region Private fields

        private readonly List<GdiBitmapFrameLite> _frames = new List<GdiBitmapFrameLite>();

        #endregion

    }
}
