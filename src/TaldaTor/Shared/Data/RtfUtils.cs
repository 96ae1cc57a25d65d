using System.Windows.Forms;

namespace TaldaTor.Shared.Data
{
    public static class RtfUtils
    {
        /// <summary>
        /// Whether the string is an RTF document rather than plain text.
        /// </summary>
        public static bool StringIsRtf(string text)
        {
            return text != null && text.TrimStart().StartsWith(@"{\rtf");
        }

        /// <summary>
        /// The text of an RTF document; other text comes back as it is.
        /// </summary>
        public static string RtfToText(string text)
        {
            if (!StringIsRtf(text))
            {
                return text ?? "";
            }
            using (var box = new RichTextBox { Rtf = text })
            {
                return box.Text;
            }
        }
    }
}
