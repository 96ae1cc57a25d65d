// Stand-in for the TX Text Control word-processing control (outside code that cannot be had): a
// plain WinForms control over an in-memory document, with only the members the library calls.
// The document is its text, the text fields laid over it (they move with edits), and per-character
// superscript and font size. Nothing is rendered beyond what Control draws, and there is no
// printer here: Print writes the document to an .rtf file in the temp folder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TXTextControl
{
    public class TextControl : Control
    {
        private readonly List<CharFormat> _formats = new List<CharFormat>();
        private string _text = "";
        private string _rtf;
        private int _selectionStart;
        private int _selectionLength;

        public TextControl()
        {
            TextFields = new TextFieldCollection(this);
            Selection = new Selection(this);
            InputFormat = new InputFormat(this);
        }

        /// <summary>
        /// The document's text.
        /// </summary>
        public override string Text
        {
            get { return _text; }
            set { Clear(); Replace(0, 0, value ?? ""); }
        }

        public PageMargins PageMargins { get; set; }

        public TextFieldCollection TextFields { get; }

        public DocumentLinkCollection DocumentLinks { get; } = new DocumentLinkCollection();

        public ImageCollection Images { get; } = new ImageCollection();

        public InputFormat InputFormat { get; }

        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        public ListFormat ListFormat { get; set; } = new ListFormat();

        /// <summary>
        /// The live selection; assigning a detached selection selects its range and applies the
        /// formatting that was set on it.
        /// </summary>
        public Selection Selection
        {
            get { return _selection; }
            set
            {
                if (value.Owner == this)
                {
                    return;
                }
                Select(value.Start, value.Length);
                value.ApplyTo(this);
            }
        }

        private Selection _selection;

        /// <summary>
        /// The caret: the start of the selection.
        /// </summary>
        public InputPosition InputPosition
        {
            get { return new InputPosition(_selectionStart); }
            set { Select(value.TextPosition, 0); }
        }

        public void Select(int start, int length)
        {
            _selectionStart = Math.Max(0, Math.Min(start, _text.Length));
            _selectionLength = Math.Max(0, Math.Min(length, _text.Length - _selectionStart));
        }

        public void Load(string data, StringStreamType format)
        {
            Clear();
            Replace(0, 0, format == StringStreamType.RichTextFormat ? RtfText(data) : data ?? "");
            _rtf = format == StringStreamType.RichTextFormat ? data : null;
            Select(0, 0);
        }

        /// <summary>
        /// Writes the document to "documentName.rtf" in the temp folder, in place of a printer.
        /// </summary>
        public void Print(string documentName)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                documentName = documentName.Replace(c, '_');
            }
            string rtf = _rtf ?? @"{\rtf1\ansi " + _text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}").Replace("\n", @"\par ") + "}";
            File.WriteAllText(Path.Combine(Path.GetTempPath(), documentName + ".rtf"), rtf);
        }

        public void Clear()
        {
            TextFields?.ClearAll();
            _text = "";
            _formats.Clear();
            _rtf = null;
            Select(0, 0);
        }

        internal int SelectionStart
        {
            get { return _selectionStart; }
            set { Select(value, _selectionLength); }
        }

        internal int SelectionLength
        {
            get { return _selectionLength; }
            set { Select(_selectionStart, value); }
        }

        internal IEnumerable<CharFormat> Formats(int start, int length)
        {
            return _formats.Skip(start).Take(length);
        }

        /// <summary>
        /// Replaces length characters at start (0-based) with text, moving the fields after them;
        /// fields inside the range go (new text for exactly a field's text renews it), a field the
        /// range cuts into loses that part, and text put strictly inside a field becomes part of it. The new text takes the format of the
        /// character before it, without superscript.
        /// </summary>
        internal void Replace(int start, int length, string text, TextField into = null)
        {
            var format = start > 0 && start <= _formats.Count ? _formats[start - 1].WithoutSuperscript() : new CharFormat();
            _text = _text.Substring(0, start) + text + _text.Substring(start + length);
            _formats.RemoveRange(start, length);
            _formats.InsertRange(start, Enumerable.Range(0, text.Length).Select(i => format.Copy()));
            TextFields.OnReplaced(start, length, text.Length, into);
            _rtf = null;
            Select(start + text.Length, 0);
        }

        internal static string RtfText(string rtf)
        {
            if (rtf == null || !rtf.TrimStart().StartsWith(@"{\rtf"))
            {
                return rtf ?? "";
            }
            using (var box = new RichTextBox { Rtf = rtf })
            {
                return box.Text;
            }
        }

        internal void Attach(Selection selection)
        {
            _selection = selection;
        }
    }

    internal sealed class CharFormat
    {
        public bool Superscript;
        public int FontSize = 240;

        public CharFormat Copy() => new CharFormat { Superscript = Superscript, FontSize = FontSize };

        public CharFormat WithoutSuperscript() => new CharFormat { FontSize = FontSize };
    }

    /// <summary>
    /// A range of the document, given by its 0-based start and length. A detached selection
    /// (made with new) keeps the formatting set on it until it is assigned to a control.
    /// </summary>
    public class Selection
    {
        private readonly TextControl _owner;
        private int _start;
        private int _length;
        private int? _fontSize;
        private string _fontName;

        public Selection(int start, int length)
        {
            _start = start;
            _length = length;
        }

        internal Selection(TextControl owner)
        {
            _owner = owner;
            owner.Attach(this);
        }

        internal TextControl Owner => _owner;

        public int Start
        {
            get { return _owner?.SelectionStart ?? _start; }
            set { if (_owner != null) _owner.SelectionStart = value; else _start = value; }
        }

        public int Length
        {
            get { return _owner?.SelectionLength ?? _length; }
            set { if (_owner != null) _owner.SelectionLength = value; else _length = value; }
        }

        /// <summary>
        /// The selected text; setting it replaces the selection.
        /// </summary>
        public string Text
        {
            get { return _owner == null ? "" : _owner.Text.Substring(Start, Length); }
            set { _owner?.Replace(Start, Length, value ?? ""); }
        }

        /// <summary>
        /// 100 when the selected characters are all raised as superscript, else 0.
        /// </summary>
        public int Baseline => _owner != null && Length > 0 && _owner.Formats(Start, Length).All(f => f.Superscript) ? 100 : 0;

        /// <summary>
        /// The font size in twips (a twentieth of a point).
        /// </summary>
        public int FontSize
        {
            get { return _owner == null ? _fontSize ?? 0 : _owner.Formats(Start, Math.Max(Length, 1)).Select(f => f.FontSize).FirstOrDefault(); }
            set
            {
                _fontSize = value;
                if (_owner != null)
                {
                    foreach (var format in _owner.Formats(Start, Length))
                    {
                        format.FontSize = value;
                    }
                }
            }
        }

        public string FontName
        {
            get { return _fontName ?? _owner?.Font.Name; }
            set { _fontName = value; }
        }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public Color ForeColor { get; set; } = Color.Black;

        public ParagraphFormat ParagraphFormat => _owner?.ParagraphFormat ?? new ParagraphFormat();

        public ListFormat ListFormat
        {
            get { return _owner?.ListFormat; }
            set { if (_owner != null) _owner.ListFormat = value; }
        }

        /// <summary>
        /// Replaces the selection with the given content.
        /// </summary>
        public void Load(string data, StringStreamType format)
        {
            Text = format == StringStreamType.RichTextFormat ? TextControl.RtfText(data) : data;
        }

        internal void ApplyTo(TextControl control)
        {
            if (_fontSize != null)
            {
                control.Selection.FontSize = _fontSize.Value;
            }
        }
    }

    /// <summary>
    /// The format at the input position: setting Superscript raises or lowers the selected
    /// characters.
    /// </summary>
    public class InputFormat
    {
        private readonly TextControl _owner;

        internal InputFormat(TextControl owner)
        {
            _owner = owner;
        }

        public bool Superscript
        {
            get { return _owner.Selection.Baseline == 100; }
            set
            {
                foreach (var format in _owner.Formats(_owner.Selection.Start, _owner.Selection.Length))
                {
                    format.Superscript = value;
                }
            }
        }
    }

    /// <summary>
    /// A caret position: the 0-based character position it is before.
    /// </summary>
    public class InputPosition
    {
        public InputPosition(int textPosition)
            : this(textPosition, TextFieldPosition.OutsideTextField)
        {
        }

        public InputPosition(int textPosition, TextFieldPosition textFieldPosition)
        {
            TextPosition = textPosition;
            TextFieldPosition = textFieldPosition;
        }

        public int TextPosition { get; }

        public TextFieldPosition TextFieldPosition { get; }
    }

    /// <summary>
    /// A marked piece of the document with a name of its own. Start is 1-based, as the document's
    /// first character is 1.
    /// </summary>
    public class TextField
    {
        private string _text = "";

        internal TextFieldCollection Owner { get; set; }

        public int ID { get; set; }

        public string Name { get; set; } = "";

        public int Start { get; internal set; }

        public int Length => _text.Length;

        public bool DoubledInputPosition { get; set; }

        public bool DoubleClickEvent { get; set; }

        public bool ShowActivated { get; set; }

        /// <summary>
        /// The field's text; in a document, setting it replaces the field's part of the document.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (Owner != null)
                {
                    Owner.SetText(this, value);
                }
                else
                {
                    _text = value;
                }
            }
        }

        internal void SetInternal(int start, string text)
        {
            Start = start;
            _text = text;
        }
    }

    /// <summary>
    /// The document's text fields, in document order.
    /// </summary>
    public class TextFieldCollection : IEnumerable<TextField>
    {
        private readonly TextControl _owner;
        private readonly List<TextField> _fields = new List<TextField>();

        internal TextFieldCollection(TextControl owner)
        {
            _owner = owner;
        }

        public int Count => _fields.Count;

        /// <summary>
        /// The field the input position is inside of, or null at a field's edge or outside fields.
        /// </summary>
        public TextField GetItem()
        {
            int position = _owner.InputPosition.TextPosition;
            return _fields.FirstOrDefault(f => f.Start - 1 < position && position < f.Start - 1 + f.Length);
        }

        public TextField GetItem(int id)
        {
            return _fields.FirstOrDefault(f => f.ID == id);
        }

        /// <summary>
        /// Puts the field, with its text, at the input position; a field cannot go inside another.
        /// </summary>
        public bool Add(TextField field)
        {
            if (GetItem() != null)
            {
                throw new InvalidOperationException("A text field cannot be inserted into another text field.");
            }
            if (field.Owner != null)
            {
                throw new InvalidOperationException("The text field is already part of a document.");
            }
            string text = field.Text;
            int position = _owner.InputPosition.TextPosition;
            field.SetInternal(position + 1, "");
            field.Owner = this;
            _fields.Add(field);
            _fields.Sort((a, b) => a.Start == b.Start ? a.Length.CompareTo(b.Length) : a.Start.CompareTo(b.Start));
            _owner.Replace(position, 0, text, field);
            return true;
        }

        public void Remove(TextField field)
        {
            Remove(field, false);
        }

        /// <summary>
        /// Takes the field out of the document; its text stays when keepText is true.
        /// </summary>
        public void Remove(TextField field, bool keepText)
        {
            if (field == null || !_fields.Remove(field))
            {
                return;
            }
            field.Owner = null;
            if (!keepText)
            {
                _owner.Replace(field.Start - 1, field.Length, "");
            }
        }

        public void CopyTo(TextField[] array, int index)
        {
            _fields.CopyTo(array, index);
        }

        public IEnumerator<TextField> GetEnumerator()
        {
            return _fields.ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Replaces the field's part of the document; a caret after the field moves with the text.
        /// </summary>
        internal void SetText(TextField field, string text)
        {
            int start = field.Start - 1, length = field.Length, caret = _owner.SelectionStart;
            field.SetInternal(field.Start, "");
            _owner.Replace(start, length, text, field);
            _owner.Select(caret >= start + length ? caret + text.Length - length : Math.Min(caret, start), 0);
        }

        internal void ClearAll()
        {
            foreach (var field in _fields)
            {
                field.Owner = null;
            }
            _fields.Clear();
        }

        /// <summary>
        /// Moves and cuts the fields after length characters at start were replaced by inserted
        /// characters. The inserted text belongs to into when given; text put strictly inside a
        /// field becomes part of it, text at a field's edge stays outside it; new text for exactly a
        /// field's text renews it, and a field whose text is all deleted goes.
        /// </summary>
        internal void OnReplaced(int start, int length, int inserted, TextField into)
        {
            int end = start + length;
            foreach (var field in _fields.ToList())
            {
                int fieldStart = field.Start - 1, fieldEnd = fieldStart + field.Length;
                if (field == into)
                {
                    field.SetInternal(start + 1, _owner.Text.Substring(start, inserted));
                }
                else if (fieldEnd <= start)
                {
                    continue;
                }
                else if (fieldStart >= end)
                {
                    field.SetInternal(field.Start + inserted - length, field.Text);
                }
                else if (length == 0)
                {
                    field.SetInternal(field.Start, _owner.Text.Substring(fieldStart, field.Length + inserted));
                }
                else if (start == fieldStart && end == fieldEnd && inserted > 0)
                {
                    // New text for exactly a field's text renews the field.
                    field.SetInternal(field.Start, _owner.Text.Substring(start, inserted));
                }
                else if (start <= fieldStart && end >= fieldEnd)
                {
                    _fields.Remove(field);
                    field.Owner = null;
                }
                else
                {
                    int keptBefore = Math.Max(0, start - fieldStart);
                    int keptAfter = Math.Max(0, fieldEnd - end);
                    int newStart = keptBefore > 0 ? fieldStart : start + inserted;
                    int newLength = keptBefore + keptAfter + (keptBefore > 0 && keptAfter > 0 ? inserted : 0);
                    field.SetInternal(newStart + 1, _owner.Text.Substring(newStart, newLength));
                }
            }
        }
    }

    public class DocumentLinkCollection
    {
        /// <summary>
        /// Removes the document's links; this document holds none.
        /// </summary>
        public void Clear(bool keepText)
        {
        }
    }

    public class ImageCollection
    {
        /// <summary>
        /// The image at the input position; this document holds none.
        /// </summary>
        public object GetItem()
        {
            return null;
        }
    }

    public class ParagraphFormat
    {
        public ParagraphFrameStyle Frame { get; set; }

        public int LeftIndent { get; set; }
    }

    public class ListFormat
    {
        public ListType Type { get; set; } = ListType.None;

        public bool RestartNumbering { get; set; }
    }

    public enum StringStreamType
    {
        RichTextFormat,
        PlainText,
    }

    public enum TextFieldPosition
    {
        InsideTextField,
        OutsideTextField,
    }

    public enum ListType
    {
        None,
        Bulleted,
        Numbered,
    }

    [Flags]
    public enum ParagraphFrameStyle
    {
        None = 0,
        LeftLine = 0x1,
        RightLine = 0x2,
        TopLine = 0x4,
        BottomLine = 0x8,
        Box = LeftLine | RightLine | TopLine | BottomLine,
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
}
