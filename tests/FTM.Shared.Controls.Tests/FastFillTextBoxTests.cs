/*
 * Drives a FastFillTextBox with synthetic keyboard messages and checks when it raises
 * ReadyForFastFill, what FastFillInfo it reports, and how Return and Escape treat a suggestion
 * shown in the box. TypedBox records every raised FastFillInfo. It replays key down, character and
 * key up through the same preprocessing and window procedure the message loop uses, so tests can
 * also split a keystroke to overlap keys. Each test hosts the box on a shown form and focuses it
 * before typing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FTM.Services;
using FTM.Shared.Controls;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class FastFillTextBoxTests
    {
        /// <summary>
        /// Delivers keystrokes as the message loop does: key down through preprocessing, the
        /// character, then key up.
        /// </summary>
        private sealed class TypedBox : FastFillTextBox
        {
            /// <summary>
            /// Filled by the handler added in the constructor. Tests clear it between steps so they
            /// count only the raises caused by the next keystrokes.
            /// </summary>
            public readonly List<FastFillInfo> Raised = new List<FastFillInfo>();

            public TypedBox()
            {
                ReadyForFastFill += (s, e) => Raised.Add(e.Data);
            }

            public void Press(Keys key, char? character = null)
            {
                Down(key, character);
                Up(key);
            }

            public void Down(Keys key, char? character = null)
            {
                // 0x100 is WM_KEYDOWN with the key code as wParam. Reading Handle creates the
                // window handle if it does not exist yet.
                var down = Message.Create(Handle, 0x100, (IntPtr)key, IntPtr.Zero);
                // When preprocessing reports the message handled, WndProc is skipped, as the
                // message loop does.
                if (PreProcessControlMessage(ref down) != PreProcessControlState.MessageProcessed)
                {
                    WndProc(ref down);
                }
                if (character != null)
                {
                    // 0x102 is WM_CHAR, sent only when a character is given, so keys such as Shift
                    // produce no text.
                    var press = Message.Create(Handle, 0x102, (IntPtr)character.Value, IntPtr.Zero);
                    WndProc(ref press);
                }
            }

            public void Up(Keys key)
            {
                var up = Message.Create(Handle, 0x101, (IntPtr)key, IntPtr.Zero);
                WndProc(ref up);
            }

            public void Type(string text)
            {
                foreach (var c in text)
                {
                    // Space maps to Keys.Space, and letters map to their upper-case character,
                    // which equals the virtual key code for a letter.
                    Press(c == ' ' ? Keys.Space : (Keys)char.ToUpperInvariant(c), c);
                }
            }
        }

        private static TypedBox ShowBox(Form form)
        {
            var box = new TypedBox();
            form.Controls.Add(box);
            form.Show();
            box.Focus();
            return box;
        }

        [Fact]
        public void Typing_AfterASpace_RaisesReadyForFastFillOncePerKeystroke()
        {
            using (var form = new Form())
            {
                var box = ShowBox(form);
                box.Type("Ann Sm");
                box.Raised.Clear();

                box.Type("i");

                var info = Assert.Single(box.Raised);
                // The word after the space starts at index 4 of "Ann Smi". The suggestion replaces
                // the text from there, giving "Ann " + "Smith".
                Assert.Equal(4, info.FillStartPos);
                Assert.Equal("Smi", info.FillPart);
                Assert.Equal("Ann Smi", info.Text);
                Assert.Equal("Ann Smith", info.CreateFillSuggestion("Smith"));

                // Neither the Shift key's own key up nor a second key up of overlapping keystrokes
                // raises the fill again.
                box.Raised.Clear();
                box.Type(" ");
                box.Down(Keys.ShiftKey);
                box.Press(Keys.J, 'J');
                box.Up(Keys.ShiftKey);
                Assert.Equal("J", Assert.Single(box.Raised).FillPart);
                // O and N both go down before either comes up. Counting matches with a predicate
                // shows that only one raise carries "Jon".
                box.Down(Keys.O, 'o');
                box.Down(Keys.N, 'n');
                box.Up(Keys.O);
                box.Up(Keys.N);
                Assert.Single(box.Raised, i => i.FillPart == "Jon");
            }
        }

        [Fact]
        public void ReadinessRules_NeedAWordAfterASpaceOrMoreLettersThanTheMinimum()
        {
            using (var form = new Form())
            {
                var box = ShowBox(form);
                // Neither the space after "Ann-" nor the comma that follows raises a fill.
                box.Type("Ann-");
                box.Type(" ");
                Assert.Empty(box.Raised);
                box.Press(Keys.Oemcomma, ',');
                Assert.Empty(box.Raised);

                // An emptied box starts afresh: nothing until a space begins a word.
                box.Type("smi");
                box.ResetText("");
                box.Raised.Clear();
                box.Type("zoe");
                Assert.Empty(box.Raised);

                // In letter-count mode with a minimum of 4, typing the fifth letter raises nothing
                // and typing the sixth raises one fill for the whole text.
                box.FastFillMode = FastFillMode.NumberOfLetters;
                box.FastFillLetterMinimum = 4;
                box.ResetText("Lond");
                box.Type("o");
                Assert.Empty(box.Raised);

                box.ResetText("Londo");
                box.Type("n");
                var info = Assert.Single(box.Raised);
                Assert.Equal("London", info.Text);
                // The suggestion comes back unchanged, so here the fill covers the text from its
                // start.
                Assert.Equal("London Bridge", info.CreateFillSuggestion("London Bridge"));

                // A null reset leaves the box empty rather than null.
                box.ResetText(null);
                Assert.Equal("", box.Text);
            }
        }

        [Fact]
        public void Escape_CutsAtTheSelection_ReturnAcceptsAShownSuggestion()
        {
            using (var form = new Form())
            {
                var box = ShowBox(form);
                var typed = new List<string>();
                // The handler writes the full name and selects the part not yet typed, so the next
                // typed key replaces that selection.
                box.ReadyForFastFill += (s, e) =>
                {
                    if ("Smith".StartsWith(e.Data.FillPart))
                    {
                        box.Text = e.Data.CreateFillSuggestion("Smith");
                        box.Select(e.Data.Text.Length, box.Text.Length - e.Data.Text.Length);
                        typed.Add(e.Data.Text);
                    }
                };
                box.Type("Ann Smi");
                Assert.Equal("Ann Smith", box.Text);
                Assert.Equal("th", box.SelectedText);
                // Each key after the space raises once with the text as typed, never with the
                // filled-in tail.
                Assert.Equal(new[] { "Ann S", "Ann Sm", "Ann Smi" }, typed);

                // Return keeps the shown suggestion and moves the caret to its end with nothing
                // selected.
                box.Press(Keys.Return);
                Assert.Equal("Ann Smith", box.Text);
                Assert.Equal(9, box.SelectionStart);
                Assert.Equal(0, box.SelectionLength);

                box.Select(4, 3);
                // Escape drops the text from the selection start onward, here all five characters
                // of "Smith", and leaves the caret at index 4.
                box.Press(Keys.Escape);
                Assert.Equal("Ann ", box.Text);
                Assert.Equal(4, box.SelectionStart);
            }
        }
    }
}
