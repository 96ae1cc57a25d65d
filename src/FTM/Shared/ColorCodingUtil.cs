namespace FTM.Shared
{
    public static class ColorCodingUtil
    {
        /// <summary>
        /// The same colour as a WPF colour.
        /// </summary>
        public static System.Windows.Media.Color ToMediaColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
