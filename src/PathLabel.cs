using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// A label that shows a file path shortened to fit its width, with an ellipsis in the middle of
    /// the path. Text keeps the full path.
    /// </summary>
    [ToolboxItem(false)]
    public class PathLabel : Label
    {
        private const string Ellipsis = "...";

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
            switch (TextAlign)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    flags |= TextFormatFlags.Right;
                    break;
            }
            TextRenderer.DrawText(e.Graphics, FitPath(e.Graphics, Text ?? ""), Font, ClientRectangle, ForeColor, flags);
        }

        /// <summary>
        /// Removes characters from the middle of the path, keeping its start and end, until it fits
        /// the label's width.
        /// </summary>
        private string FitPath(Graphics g, string path)
        {
            int width = ClientSize.Width;
            for (int cut = 0; cut <= path.Length; cut++)
            {
                int left = (path.Length - cut) / 2;
                string shown = cut == 0 ? path : path.Substring(0, left) + Ellipsis + path.Substring(left + cut);
                if (TextRenderer.MeasureText(g, shown, Font, Size.Empty, TextFormatFlags.NoPrefix).Width <= width)
                {
                    return shown;
                }
            }
            return Ellipsis;
        }
    }
}
