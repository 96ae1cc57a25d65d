// Stand-in for the TX Text Control word-processing control (outside code that cannot be had): a
// plain WinForms control over an in-memory document, with only the members the library calls.
// There is no printer here: Print writes the document to an .rtf file in the temp folder.
using System.IO;
using System.Windows.Forms;

namespace TXTextControl
{
	public enum StringStreamType
	{
		RichTextFormat,
	}

	/// <summary>
	/// Page margins, in hundredths of an inch.
	/// </summary>
	public class PageMargins
	{
		public PageMargins(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; }

		public double Top { get; }

		public double Right { get; }

		public double Bottom { get; }
	}

	public class TextControl : Control
	{
		private string _document = "";

		public PageMargins PageMargins { get; set; }

		public void Load(string data, StringStreamType format)
		{
			_document = data ?? "";
		}

		/// <summary>
		/// Writes the document to "title.rtf" in the temp folder, in place of a printer.
		/// </summary>
		public void Print(string documentName)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				documentName = documentName.Replace(c, '_');
			}
			File.WriteAllText(Path.Combine(Path.GetTempPath(), documentName + ".rtf"), _document);
		}

		public void Clear()
		{
			_document = "";
		}
	}
}
