using System;
using System.IO;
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
	}
}
