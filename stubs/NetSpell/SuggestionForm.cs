// Part of the NetSpell stand-in: the modeless form that offers a misspelled word and its
// suggestions.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NetSpell.SpellChecker
{
    public class SuggestionForm : Form
    {
        private readonly TextBox _word = new TextBox { Name = "wordText", ReadOnly = true, Location = new Point(8, 24), Width = 180 };
        private readonly ListBox _suggestions = new ListBox { Name = "suggestionList", Location = new Point(8, 52), Size = new Size(180, 108) };

        internal SuggestionForm(Spelling spelling)
        {
            Text = "Spelling";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(284, 168);
            Controls.Add(new Label { Text = "Not in dictionary:", Location = new Point(8, 6), AutoSize = true });
            Controls.Add(_word);
            Controls.Add(_suggestions);
            AddButton("replaceButton", "Replace", 24, () => spelling.ReplaceWord((string)_suggestions.SelectedItem));
            AddButton("ignoreButton", "Ignore", 54, spelling.IgnoreWord);
            AddButton("deleteButton", "Delete", 84, spelling.DeleteWord);
            AddButton("closeButton", "Close", 135, Hide);
        }

        /// <summary>
        /// The form whose window owns this one while it shows.
        /// </summary>
        public Form OwnerForm { get; set; }

        private void AddButton(string name, string text, int top, MethodInvoker action)
        {
            var button = new Button { Name = name, Text = text, Location = new Point(196, top), Width = 80 };
            button.Click += (sender, e) => action();
            Controls.Add(button);
        }

        internal void Offer(string word, IEnumerable<string> suggestions)
        {
            _word.Text = word;
            _suggestions.Items.Clear();
            _suggestions.Items.AddRange(suggestions.Cast<object>().ToArray());
            if (_suggestions.Items.Count > 0)
            {
                _suggestions.SelectedIndex = 0;
            }
            Controls["replaceButton"].Enabled = _suggestions.Items.Count > 0;
            if (!Visible)
            {
                Owner = OwnerForm;
                Show();
            }
        }

        /// <summary>
        /// The form is kept for the next check: closing it only hides it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
