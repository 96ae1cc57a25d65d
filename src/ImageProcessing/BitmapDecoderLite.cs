using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace FTM.Shared.Controls.ImageProcessing
{
    /// <summary>
    /// One decoded frame of a WPF decoder.
    /// </summary>
    public class BitmapFrameLite
    {
        public BitmapFrameLite(BitmapDecoderLite decoder, BitmapSource bitmap)
        {
            Decoder = decoder;
            Bitmap = bitmap ?? throw new ArgumentNullException(nameof(bitmap));
        }

        public BitmapDecoderLite Decoder { get; }

        public BitmapSource Bitmap { get; }
    }

    /// <summary>
    /// A light-weight wrapper of a WPF image decoder, the counterpart of GdiBitmapDecoderLite.
    /// </summary>
    public abstract class BitmapDecoderLite
    {
        public abstract IReadOnlyCollection<BitmapFrameLite> Frames { get; }

        /// <summary>
        /// The first of the decoders that reads the stream, or null when none can.
        /// </summary>
        public static BitmapDecoderLite Create(Stream stream, string fileExt)
        {
            var supportedDecoders = new List<Type> { typeof(GifBitmapDecoderLite) };
            foreach (var decoderType in supportedDecoders)
            {
                var decoder = (BitmapDecoderLite)Activator.CreateInstance(decoderType);
                if (decoder.TryReadFrom(stream, fileExt))
                {
                    return decoder;
                }
            }
            return null;
        }

        public bool TryReadFrom(Stream stream, string fileExt)
        {
            try
            {
                return DoTryReadFrom(stream, fileExt);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// An encoder for the same format.
        /// </summary>
        public BitmapEncoderLite CreateNewEncoder()
        {
            return DoCreateNewEncoder();
        }

        protected abstract bool DoTryReadFrom(Stream stream, string fileExt);

        protected abstract BitmapEncoderLite DoCreateNewEncoder();
    }

    /// <summary>
    /// A light-weight wrapper of a WPF image encoder: the frames to write, and Save.
    /// </summary>
    public abstract class BitmapEncoderLite
    {
        public IList<BitmapSource> Frames { get; } = new List<BitmapSource>();

        public void Save(Stream stream)
        {
            var encoder = CreateNativeEncoder();
            foreach (var frame in Frames)
            {
                encoder.Frames.Add(BitmapFrame.Create(frame));
            }
            encoder.Save(stream);
        }

        protected abstract BitmapEncoder CreateNativeEncoder();
    }

    public class GifBitmapEncoderLite : BitmapEncoderLite
    {
        protected override BitmapEncoder CreateNativeEncoder()
        {
            return new GifBitmapEncoder();
        }
    }

    /// <summary>
    /// What a GIF frame leaves on the canvas for the next one, numbered as in the GIF format.
    /// </summary>
    public enum GifFrameDisposalMethod
    {
        /// <summary>
        /// No disposal given: the frame stays.
        /// </summary>
        Replace = 0,

        /// <summary>
        /// The frame stays and the next one is drawn over it.
        /// </summary>
        Combine = 1,

        RestoreBackground = 2,

        RestorePrevious = 3,
    }
}
