namespace MyFamily.Shared
{
    /// <summary>
    /// How a watermark is drawn over an image: its text, font, angle and the gaps between copies.
    /// </summary>
    public class WatermarkOptions
    {
        public string Text { get; set; }

        public string FontFamily { get; set; }

        public double FontSize { get; set; }

        public double Angle { get; set; }

        public double HorizontalMargin { get; set; }

        public double VerticalMargin { get; set; }
    }
}
