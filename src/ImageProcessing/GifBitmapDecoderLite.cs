using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace FTM.Shared.Controls.ImageProcessing
{
    /// <summary>
    /// A light-weight implementation of frame-based image decoding.
    /// A decoded frame is composed of decoder, image data (pixels) and meta data.
    /// This decoder uses WPF native GIF codec with WIC compatible API.
    /// </summary>
    public class GifBitmapDecoderLite: BitmapDecoderLite
    {
        #region Public properties

        /// <summary>
        /// Gets a value indicating the frames of a GIF images.
        /// </summary>
        public override IReadOnlyCollection<BitmapFrameLite> Frames
            => _frames;

        #endregion

        #region Protected methods

        /// <summary>
        /// Creates a new instance of corresponded BitmapEncoderLite - a light-weight image encoder.
        /// </summary>
        /// <returns>Returns the corresponded BitmapEncoderLite.</returns>
        protected override BitmapEncoderLite DoCreateNewEncoder()
        {
            return new GifBitmapEncoderLite();
        }

        protected override bool DoTryReadFrom(Stream fileStream, string fileExt)
        {
            // OnLoad reads the whole stream while the decoder is created, so the frames don't
            // depend on the stream afterwards. IgnoreImageCache forces a fresh decode instead of
            // reusing a cached one.
            SetDecoderData((GifBitmapDecoder)System.Windows.Media.Imaging.BitmapDecoder.Create(fileStream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad));
            return true;
        }

        private void SetDecoderData(GifBitmapDecoder nativeGifDecoder)
        {
            // The helper yields lazily, so this loop is where every full-size frame is actually
            // composited.
            var frames = new List<BitmapFrameLite>();
            // render each frame & construct light-weight framing decoder data
            foreach (var frameBmpSource in GifBitmapHelper.GetFullSizedFrameBitmaps(nativeGifDecoder))
            {
                frames.Add(new BitmapFrameLite(this, frameBmpSource));
            }

            // set data
            _nativeGifBitmapDecoder = nativeGifDecoder;
            // The frame list is assigned only after every frame has been built.
            _frames = frames;
        }

        #endregion

        #region Private fields

        private List<BitmapFrameLite> _frames;
        private GifBitmapDecoder _nativeGifBitmapDecoder;

        #endregion
    }
}
