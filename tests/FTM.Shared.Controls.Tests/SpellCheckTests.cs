/*
 * Tests spell checking in NotesEditor. CheckSpelling switches to the full edition, shows a
 * person's note in an editor on a real form, clicks the toolbar spell check button, and passes the
 * one open SuggestionForm to the test's check. The edition is restored in finally. The tests press
 * the replace, ignore and delete buttons, then check the rich text box, the visibility of the
 * suggestion form and the saved note.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.UI.Common;
using InstallerLib;
using NetSpell.SpellChecker;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class SpellCheckTests
    {
        /// <summary>
        /// Opens the note in an editor of the full edition, then clicks spell check.
        /// </summary>
        private static void CheckSpelling(string text, Action<Form, NotesEditor, Record> check)
        {
            // The full edition is needed for the spell check button to be visible and enabled.
            SetStarterEdition(false);
            try
            {
                var person = new Person("Ann Smith").WithNote(NoteType.General, text);
                using (var form = new Form())
                {
                    var editor = new NotesEditor { Dock = DockStyle.Fill };
                    form.Controls.Add(editor);
                    editor.InitNotesEditor(NoteOwner.Person);
                    editor.DisplayNote(person, NoteType.General);
                    form.Show();
                    editor.Controls["rtb"].Focus();
                    var button = ((ToolStrip)editor.Controls["toolStrip1"]).Items["tsbSpellCheck"];
                    Assert.True(button.Visible && button.Enabled);

                    button.PerformClick();

                    // Single requires exactly one open suggestion form.
                    check(Application.OpenForms.OfType<SuggestionForm>().Single(), editor, person);
                }
            }
            finally
            {
                SetStarterEdition(true);
            }
        }

        /// <summary>
        /// The edition is set by the test alone; the library's surface offers no way to change it.
        /// </summary>
        private static void SetStarterEdition(bool value)
        {
            // Sets a static property, hence the null target.
            typeof(RegistryManager).GetProperty(nameof(RegistryManager.IsStarterEdition)).SetValue(null, value);
        }

        private static void Press(Form suggestions, string button, string suggestion = null)
        {
            if (suggestion != null)
            {
                ((ListBox)suggestions.Controls["suggestionList"]).SelectedItem = suggestion;
            }
            ((Button)suggestions.Controls[button]).PerformClick();
        }

        [Fact]
        public void SpellCheck_OffersEachMisspelling_ReplacesAndDeletes_ThenSaves()
        {
            // Sixty-four letters in a row. After the second "teh" is deleted the check ends,
            // although this word is still in the text.
            string longWord = new string('q', 64);
            CheckSpelling("Teh cat sat on teh mat " + longWord, (suggestions, editor, person) =>
            {
                var box = (RichTextBox)editor.Controls["rtb"];
                bool ended = false;
                // Records whether the form was hidden at any moment.
                suggestions.VisibleChanged += (s, e) => ended |= !suggestions.Visible;
                Assert.True(suggestions.Visible);
                Assert.Equal("Teh", suggestions.Controls["wordText"].Text);
                Assert.Contains("The", ((ListBox)suggestions.Controls["suggestionList"]).Items.Cast<string>());

                Press(suggestions, "replaceButton", "The");
                // Trailing newlines are trimmed before comparing with the box's text.
                Assert.Equal("The cat sat on teh mat " + longWord, box.Text.TrimEnd('\n'));
                Assert.Equal("teh", suggestions.Controls["wordText"].Text);

                Press(suggestions, "deleteButton");
                // Delete removes only the word, leaving both spaces around it.
                Assert.Equal("The cat sat on  mat " + longWord, box.Text.TrimEnd('\n'));
                Assert.True(ended);
                Assert.False(suggestions.Visible);
                // The edit has reached the person's saved note.
                Assert.Contains("sat on  mat", person.Notes.Find(NoteType.General).Text);
                Assert.True(((FTM.Shared.WinForms.RichTextBoxEx)box).AllowContextMenu);
                Assert.True(box.Focused);
            });
        }

        [Fact]
        public void Offsets_StayRightAcrossReplacementsOfOtherLengthsAndADelete()
        {
            CheckSpelling("Teh quik brwn fox fox jumsp", (suggestions, editor, person) =>
            {
                Press(suggestions, "replaceButton", "The");
                // "quick" is one letter longer than "quik", so every offset after it shifts by
                // one. The delete below must still hit the right word.
                Press(suggestions, "replaceButton", "quick");
                Press(suggestions, "ignoreButton");
                // The repeated "fox fox" is not offered; after "brwn" is ignored, the next word
                // shown is "jumsp".
                Assert.Equal("jumsp", suggestions.Controls["wordText"].Text);
                Press(suggestions, "deleteButton");

                Assert.Equal("The quick brwn fox fox ", editor.Controls["rtb"].Text.TrimEnd('\n'));
                Assert.False(suggestions.Visible);
            });
        }
    }
}
