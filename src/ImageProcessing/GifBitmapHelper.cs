/*
 * Turns the frames of an animated GIF, which may cover only part of the logical screen, into
 * bitmaps the size of the whole screen. GetFullSizedFrameBitmaps reads the screen size once, then
 * for each frame reads its placement, disposal method and background colour, and MakeFrame draws
 * it over a running base canvas. After a frame is yielded, its disposal method sets the next base:
 * the composed frame itself, a copy with the frame's rectangle painted in the background colour,
 * or the earlier base left as it was. Drawing goes through WPF visuals at the current DPI, with
 * pixel metadata converted to device-independent units, and each rendered result is frozen when it
 * can be.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FTM.Shared.Controls.WPFUtils;

namespace FTM.Shared.Controls.ImageProcessing
{
    // GIF 动画图片的每帧可能共享同一帧中的数据！要对其进行研究，可参阅文献：
    // 1. Microsoft.com: How to get full-sized frames while decoding animated GIF Images 
    //    https://support.microsoft.com/en-us/help/913499/how-to-get-full-sized-frames-while-decoding-animated-gif-images
    // 2. StackOverflow.com: View rendering of each frame of a GIF image using WPF
    //    https://stackoverflow.com/a/2991019

    public class GifFrameMetadata
    {
        /// <summary>
        /// Holds one frame's pixel placement on the logical screen, what happens to the canvas
        /// after the frame, and the colour used when its area is restored to background.
        /// </summary>
        public GifFrameMetadata(int left, int top, int width, int height,
                                GifFrameDisposalMethod disposalMethod, Color backgroundColor)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
            DisposalMethod = disposalMethod;
            BackgroundColor = backgroundColor;
        }

        public int Left { get; }
        public int Top { get; }
        public int Width { get; }
        public int Height { get; }
        public Color BackgroundColor { get; }
        public GifFrameDisposalMethod DisposalMethod { get; }
    }

    /// <summary>
    /// Integer pixel width and height of the logical screen, as filled in by GetFullSize.
    /// </summary>
    public struct Int32Size
    {
        public Int32Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public static class GifBitmapHelper
    {
        /// <summary>
        /// Yields lazily, one full-size bitmap per decoded frame in decoder order; baseFrame
        /// carries state from one iteration to the next, so each frame depends on all frames before
        /// it.
        /// </summary>
        public static IEnumerable<BitmapSource> GetFullSizedFrameBitmaps(GifBitmapDecoder decoder)
        {
            var fullSize = GetFullSize(decoder.Metadata);
            BitmapSource baseFrame = null;

            foreach (BitmapFrame frame in decoder.Frames)
            {
                var metadata = GetFrameMetadata(frame);
                // For the first frame baseFrame is null, so a frame covering the whole screen at
                // (0,0) comes back untouched; any other frame is drawn over the base.
                var fullFrame = MakeFrame(fullSize, baseFrame, frame, metadata);
                yield return fullFrame;

                // The disposal value is applied only after this frame has been yielded, so it
                // shapes the background of the next frame, not this one. A value that matches none
                // of the cases leaves baseFrame unchanged.
                switch (metadata.DisposalMethod)
                {
                    case GifFrameDisposalMethod.Replace:
                    case GifFrameDisposalMethod.Combine:
                        baseFrame = fullFrame;
                        break;
                    case GifFrameDisposalMethod.RestoreBackground:
                        // Only the frame's rectangle is filled with the background colour; the
                        // rest of the canvas stays as the frame left it.
                        baseFrame = FillFrame(fullFrame, metadata);
                        break;
                    case GifFrameDisposalMethod.RestorePrevious:
                        // The canvas goes back to what it was before this frame, which baseFrame
                        // still holds.
                        break;

                }
            }
        }

        private static BitmapSource ClearFrameArea(BitmapSource fullFrame, GifFrameMetadata metadata)
        {
            var dpi = TransformUtils.GetDPI();
            var dv = new DrawingVisual();
            using (var dc = dv.RenderOpen())
            {
                var bgRegion = new Rect(0, 0, fullFrame.Width, fullFrame.Height);
                var rcRegion = new Rect(
                    TransformUtils.PixelToDip(metadata.Left, dpi.dpiX),
                    TransformUtils.PixelToDip(metadata.Top, dpi.dpiY),
                    TransformUtils.PixelToDip(metadata.Width, dpi.dpiX),
                    TransformUtils.PixelToDip(metadata.Height, dpi.dpiY));
                var combined = Geometry.Combine(new RectangleGeometry(bgRegion),
                                                new RectangleGeometry(rcRegion),
                                                GeometryCombineMode.Exclude, null);
                dc.PushClip(combined);
                dc.DrawImage(fullFrame, bgRegion);
            }
            var rtb = new RenderTargetBitmap(fullFrame.PixelWidth, fullFrame.PixelHeight,
                                             dpi.dpiX, dpi.dpiY, PixelFormats.Pbgra32);
            rtb.Render(dv);
            if ((!rtb.IsFrozen) && rtb.CanFreeze)
            {
                rtb.Freeze();
            }
            return rtb;
        }

        /// <summary>
        /// Draws fullFrame at its own size, then paints the frame's rectangle with the background
        /// colour on top, and renders the result into a new bitmap with the same pixel size as
        /// fullFrame.
        /// </summary>
        private static BitmapSource FillFrame(BitmapSource fullFrame, GifFrameMetadata metadata)
        {
            var dpi = TransformUtils.GetDPI();
            var dv = new DrawingVisual();
            using (var dc = dv.RenderOpen())
            {
                var brush = new SolidColorBrush(metadata.BackgroundColor);
                if (brush.CanFreeze)
                {
                    brush.Freeze();
                }
                dc.DrawImage(fullFrame, new Rect(0, 0, fullFrame.Width, fullFrame.Height));
                dc.DrawRectangle(brush, null, new Rect(
                    TransformUtils.PixelToDip(metadata.Left, dpi.dpiX),
                    TransformUtils.PixelToDip(metadata.Top, dpi.dpiY),
                    TransformUtils.PixelToDip(metadata.Width, dpi.dpiX),
                    TransformUtils.PixelToDip(metadata.Height, dpi.dpiY)));
            }
            var rtb = new RenderTargetBitmap(fullFrame.PixelWidth, fullFrame.PixelHeight,
                                             dpi.dpiX, dpi.dpiY, PixelFormats.Pbgra32);
            rtb.Render(dv);
            // A frozen bitmap is read-only and can be shared across threads, which lets the
            // yielded frames be used outside the thread that rendered them.
            if ((!rtb.IsFrozen) && rtb.CanFreeze)
            {
                rtb.Freeze();
            }
            return rtb;
        }

        private static BitmapSource MakeFrame(Int32Size fullSize, BitmapSource baseFrame,
                                              BitmapSource rawFrame, GifFrameMetadata metadata)
        {
            // With no base and a frame that covers the whole logical screen, the raw frame already
            // is the full canvas, so no rendering is needed.
            if ((baseFrame == null) && IsFullFrame(metadata, fullSize))
            {
                return rawFrame;
            }
            var dpi = TransformUtils.GetDPI();
            var dv = new DrawingVisual();
            using (var dc = dv.RenderOpen())
            {
                // Without a base, the area outside the frame's rectangle stays transparent in the
                // Pbgra32 target.
                if (baseFrame != null)
                {
                    dc.DrawImage(baseFrame, new Rect(0, 0, 
                        TransformUtils.PixelToDip(fullSize.Width, dpi.dpiX),
                        TransformUtils.PixelToDip(fullSize.Height, dpi.dpiY)));
                }
                // The raw frame is stretched into its metadata rectangle, so its pixels land at
                // Left and Top on the canvas; where it is transparent, the base drawn first shows
                // through.
                dc.DrawImage(rawFrame, new Rect(
                    TransformUtils.PixelToDip(metadata.Left, dpi.dpiX), 
                    TransformUtils.PixelToDip(metadata.Top, dpi.dpiY),
                    TransformUtils.PixelToDip(metadata.Width, dpi.dpiX), 
                    TransformUtils.PixelToDip(metadata.Height, dpi.dpiY)));
            }
            // The target is sized in pixels from the logical screen, and the drawing above used
            // the same DPI to convert pixels to units, so the two line up.
            var rtb = new RenderTargetBitmap(
                fullSize.Width, fullSize.Height,
                dpi.dpiX, dpi.dpiY, PixelFormats.Pbgra32);
            rtb.Render(dv);
            if ((!rtb.IsFrozen) && rtb.CanFreeze)
            {
                rtb.Freeze();
            }
            return rtb;
        }

        public static Int32Size GetFullSize(BitmapMetadata metadata)
        {
            // Both values come from the logical screen descriptor of the whole GIF; a missing
            // entry gives 0.
            var width = metadata.GetQueryOrDefault("/logscrdesc/Width", 0);
            var height = metadata.GetQueryOrDefault("/logscrdesc/Height", 0);
            return new Int32Size(width, height);
        }

        /// <summary>
        /// Example: on a 100x80 screen, a frame at (0,0) sized 100x80 is full; one at (0,0) sized
        /// 100x40, or one at (1,0), is not.
        /// </summary>
        public static bool IsFullFrame(GifFrameMetadata metadata,
                                       Int32Size frameFullSize)
        {
            return (metadata.Left == 0) &&
                   (metadata.Top == 0) &&
                   metadata.Width == frameFullSize.Width &&
                   metadata.Height == frameFullSize.Height;
        }

        public static GifFrameMetadata GetFrameMetadata(BitmapFrame frame)
        {
            var metadata = (BitmapMetadata) frame.Metadata;
            var backgroundColor = Colors.White;
            // The index comes from the logical screen descriptor but is looked up in this frame's
            // palette; an index beyond the palette's colours leaves the colour white.
            var colorIndex = metadata.GetQueryOrDefault("/logscrdesc/BackgroundColorIndex", (byte) 0);
            if (colorIndex < frame.Palette.Colors.Count)
            {
                backgroundColor = frame.Palette.Colors[colorIndex];
            }

            return new GifFrameMetadata(
             // Left
                metadata.GetQueryOrDefault("/imgdesc/Left", 0),
             // Top
                metadata.GetQueryOrDefault("/imgdesc/Top", 0),
             // Width
                metadata.GetQueryOrDefault("/imgdesc/Width", frame.PixelWidth),
             // Height
                metadata.GetQueryOrDefault("/imgdesc/Height", frame.PixelHeight),
             // Disposal Method
                (GifFrameDisposalMethod) metadata.GetQueryOrDefault("/grctlext/Disposal", (byte) 0),
                backgroundColor);
        }
    }

    public static class BitmapMetadataExtensions
    {
        /// <summary>
        /// Returns defaultValue when the query path is absent; when it is present, the raw value is
        /// converted to T with Convert.ChangeType, which throws if the value can't be converted.
        /// </summary>
        public static T GetQueryOrDefault<T>(this BitmapMetadata metadata, string query, T defaultValue)
        {
            if (metadata.ContainsQuery(query))
            {
                return (T)Convert.ChangeType(metadata.GetQuery(query), typeof(T));
            }
            return defaultValue;
        }
    }
}
