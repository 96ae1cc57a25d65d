using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using TaldaTor.Shared.Data;

namespace FTM.Shared
{
    public static class Utils
    {
        /// <summary>
        /// Returns one RTF document holding the first document followed by the second. Either may
        /// be RTF or plain text; with newParagraph the second starts on a line of its own.
        /// </summary>
        public static string RtfAppend(string rtf, string rtfOrText, bool newParagraph)
        {
            using (var box = new RichTextBox())
            {
                if (RtfUtils.StringIsRtf(rtf))
                {
                    box.Rtf = rtf;
                }
                else
                {
                    box.Text = rtf ?? "";
                }
                box.Select(box.TextLength, 0);
                if (newParagraph && box.TextLength > 0)
                {
                    box.SelectedText = "\n";
                }
                if (RtfUtils.StringIsRtf(rtfOrText))
                {
                    box.SelectedRtf = rtfOrText;
                }
                else
                {
                    box.SelectedText = rtfOrText ?? "";
                }
                return box.Rtf;
            }
        }

        /// <summary>
        /// The application's help file, beside the program.
        /// </summary>
        public static string GetHelpFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help.chm");
        }

        /// <summary>
        /// A hash of a fact's date and place, to tell later whether they changed: the two written
        /// on two lines, with the line break of the given platform, hashed with SHA-1 as hex.
        /// </summary>
        public static string GenerateFactHash(string date, string place, HashStandard hashStandard)
        {
            string newLine = hashStandard == HashStandard.WriteandHash_Macintosh ? "\r" : "\r\n";
            using (var sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes((date ?? "") + newLine + (place ?? "")));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        /// <summary>
        /// Appends RTF, or plain text in the given font and colour, at the end of the box.
        /// </summary>
        public static void AppendTextToRtb(RichTextBox box, string text, Font font, Color color)
        {
            box.Select(box.TextLength, 0);
            if (RtfUtils.StringIsRtf(text))
            {
                box.SelectedRtf = text;
            }
            else
            {
                box.SelectionFont = font;
                box.SelectionColor = color;
                box.SelectedText = text ?? "";
            }
        }
    }
}
