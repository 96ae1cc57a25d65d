using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TaldaTor.Shared.Data;

namespace FTM.Shared.WinForms
{
    /// <summary>
    /// A rich text box with style changes that keep mixed fonts, plain-text pasting, its own
    /// clipboard format and control over the context menu and mouse-wheel zoom.
    /// </summary>
    [ToolboxItem(false)]
    public class RichTextBoxEx : RichTextBox
    {
        private const int WM_CONTEXTMENU = 0x007B;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MOUSEWHEEL = 0x020A;

        /// <summary>
        /// Raised on a right click while the context menu is not allowed.
        /// </summary>
        public event EventHandler RightClickedDenied;

        [DefaultValue(true)]
        public bool AllowContextMenu { get; set; } = true;

        /// <summary>
        /// Whether Ctrl with the mouse wheel zooms the text.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowMouseWheelZooming { get; set; } = true;

        /// <summary>
        /// Whether pasting formatted text from outside the application asks if the formatting is kept.
        /// </summary>
        [DefaultValue(false)]
        public bool AllowPasteDialog { get; set; }

        /// <summary>
        /// Whether a paste inserts the clipboard's plain text only.
        /// </summary>
        [DefaultValue(false)]
        public bool PastePlainTextOnly { get; set; }

        /// <summary>
        /// The clipboard format under which copied text is also stored, so that it pastes back with
        /// its formatting and without a question.
        /// </summary>
        public string FTMClipboardFormatName { get; set; }

        private static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;

        private bool _textChangedRaised;

        /// <summary>
        /// The text as RTF. As on Windows, setting text that is not RTF throws ArgumentException and
        /// setting RTF raises TextChanged; Mono's control does neither by itself. Mono also writes a
        /// character above U+00FF as \' and its hex code, which reads back as other characters, so
        /// such a character is written as \uN? instead.
        /// </summary>
        public new string Rtf
        {
            get { return OnMono ? EscapeWideCharacters(base.Rtf, Text) : base.Rtf; }
            set
            {
                if (!string.IsNullOrEmpty(value) && !RtfUtils.StringIsRtf(value))
                {
                    throw new ArgumentException("The text is not in RTF format.", nameof(value));
                }
                _textChangedRaised = false;
                base.Rtf = value;
                RaiseTextChangedIfMissed();
            }
        }

        /// <summary>
        /// The selection as RTF, with a character above U+00FF written as in Rtf, so that a copy
        /// pastes back as the same text.
        /// </summary>
        public new string SelectedRtf
        {
            get { return OnMono ? EscapeWideCharacters(base.SelectedRtf, SelectedText) : base.SelectedRtf; }
            set { base.SelectedRtf = value; }
        }

        /// <summary>
        /// Mono writes each character from U+0080 up, in the order of the text, as \' and its hex
        /// code; the hex code alone cannot tell "\'F812" (ø then "12") from one character, so the
        /// text's own characters say which escape stands for which.
        /// </summary>
        private static string EscapeWideCharacters(string rtf, string text)
        {
            var escaped = text.Where(c => c >= 0x80).ToList();
            if (!escaped.Any(c => c > 0xFF))
            {
                return rtf;
            }
            var result = new StringBuilder(rtf.Length);
            int next = 0;
            for (int i = 0; i < rtf.Length; i++)
            {
                if (rtf[i] == '\\' && i + 1 < rtf.Length && rtf[i + 1] == '\'' && next < escaped.Count)
                {
                    char c = escaped[next++];
                    string hex = ((int)c).ToString("X");
                    if (c > 0xFF && string.CompareOrdinal(rtf, i + 2, hex, 0, hex.Length) == 0)
                    {
                        result.Append("\\u").Append((short)c).Append('?');
                        i += 1 + hex.Length;
                        continue;
                    }
                }
                else if (rtf[i] == '\\' && i + 1 < rtf.Length)
                {
                    result.Append(rtf[i++]);
                }
                result.Append(rtf[i]);
            }
            return result.ToString();
        }

        /// <summary>
        /// Raises TextChanged after a change, unless the control raised it since _textChangedRaised
        /// was cleared: Windows raises it for a new RTF and for a change of the selected text's
        /// formatting, Mono for neither.
        /// </summary>
        private void RaiseTextChangedIfMissed()
        {
            if (!_textChangedRaised)
            {
                OnTextChanged(EventArgs.Empty);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            _textChangedRaised = true;
            // Mono keeps the length of the last Select while the text changes under it, and its
            // SelectionFont and SelectionColor then throw; setting the length anew renews it.
            if (OnMono && SelectionLength == 0)
            {
                SelectionLength = 0;
            }
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Sets or clears bold, italic, underline and strikeout on the selection; null keeps that
        /// style. Each character keeps its own font face and size.
        /// </summary>
        public void SetSelectionFontStyle(bool? bold, bool? italic, bool? underline, bool? strikeout)
        {
            int start = SelectionStart, length = SelectionLength;
            // With no selection only the caret's font changes, for the text typed next. A selection
            // is split into runs of one font, and each run is restyled on its own.
            int end = length > 0 ? Math.Min(start + length, TextLength) : start + 1;
            var runs = new List<(int Start, int Length, Font Font)>();
            for (int i = start; i < end; i++)
            {
                if (length > 0)
                {
                    Select(i, 1);
                }
                Font font = SelectionFont ?? Font;
                if (runs.Count > 0 && runs[runs.Count - 1].Font.Equals(font))
                {
                    runs[runs.Count - 1] = (runs[runs.Count - 1].Start, runs[runs.Count - 1].Length + 1, font);
                }
                else
                {
                    runs.Add((i, 1, font));
                }
            }
            _textChangedRaised = false;
            foreach (var run in runs)
            {
                FontStyle style = Apply(Apply(Apply(Apply(run.Font.Style, FontStyle.Bold, bold), FontStyle.Italic, italic),
                    FontStyle.Underline, underline), FontStyle.Strikeout, strikeout);
                if (style != run.Font.Style)
                {
                    if (length > 0)
                    {
                        Select(run.Start, run.Length);
                    }
                    SelectionFont = new Font(run.Font, style);
                }
            }
            Select(start, length);
            if (length > 0)
            {
                RaiseTextChangedIfMissed();
            }
        }

        private static FontStyle Apply(FontStyle style, FontStyle flag, bool? on)
        {
            if (on == null)
            {
                return style;
            }
            return on.Value ? style | flag : style & ~flag;
        }

        public void SetSelectionTextColor(Color color)
        {
            _textChangedRaised = false;
            SelectionColor = color;
            if (SelectionLength > 0)
            {
                RaiseTextChangedIfMissed();
            }
        }

        /// <summary>
        /// Inserts plain text at the caret, replacing the selection.
        /// </summary>
        public void DoPastePlainText(string text)
        {
            SelectedText = text ?? "";
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Control | Keys.C:
                case Keys.Control | Keys.Insert:
                    CopySelection(false);
                    return true;
                case Keys.Control | Keys.X:
                case Keys.Shift | Keys.Delete:
                    CopySelection(!ReadOnly);
                    return true;
                case Keys.Control | Keys.V:
                case Keys.Shift | Keys.Insert:
                    PasteClipboard();
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void CopySelection(bool cut)
        {
            if (SelectionLength == 0)
            {
                return;
            }
            var data = new DataObject();
            data.SetData(DataFormats.Rtf, SelectedRtf);
            data.SetData(DataFormats.UnicodeText, SelectedText);
            if (!string.IsNullOrEmpty(FTMClipboardFormatName))
            {
                data.SetData(FTMClipboardFormatName, SelectedRtf);
            }
            Clipboard.SetDataObject(data, true);
            if (cut)
            {
                SelectedText = "";
            }
        }

        private void PasteClipboard()
        {
            if (ReadOnly)
            {
                return;
            }
            var data = Clipboard.GetDataObject();
            string own = string.IsNullOrEmpty(FTMClipboardFormatName) ? null : data?.GetData(FTMClipboardFormatName) as string;
            string rtf = data?.GetData(DataFormats.Rtf) as string;
            string text = data?.GetData(DataFormats.UnicodeText) as string ?? data?.GetData(DataFormats.Text) as string;
            if (own != null && !PastePlainTextOnly)
            {
                SelectedRtf = own;
            }
            else if (rtf != null && !PastePlainTextOnly && (!AllowPasteDialog
                || MessageBox.Show(this, GlobalStrings.PasteKeepFormatting, GlobalStrings.PasteTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
            {
                SelectedRtf = rtf;
            }
            else if (text != null)
            {
                DoPastePlainText(text);
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (!AllowContextMenu && (m.Msg == WM_CONTEXTMENU || m.Msg == WM_RBUTTONDOWN || m.Msg == WM_RBUTTONUP))
            {
                if (m.Msg == WM_RBUTTONDOWN)
                {
                    RightClickedDenied?.Invoke(this, EventArgs.Empty);
                }
                return;
            }
            if (!AllowMouseWheelZooming && m.Msg == WM_MOUSEWHEEL && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                return;
            }
            base.WndProc(ref m);
        }
    }
}
