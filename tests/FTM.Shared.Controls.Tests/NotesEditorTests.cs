/*
 * Drives a NotesEditor hosted in a real shown form, the way a user would: through toolbar clicks,
 * key messages, focus changes and the timers the editor runs. EditorWindow builds the form,
 * records every created, updated and deleted note event as text, and types into the rich text box.
 * CallProtected, PressKey and PressCommandKey reach the protected framework members that the
 * message loop would call. WhenOpen polls for modal dialogs and answers them while the code that
 * opened them is blocked. Each test uses the in-memory records from NoteHost and asserts both what
 * the box shows and what ends up in the record's note list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.WinForms;
using FTM.UI.Common;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    /// <summary>
    /// Each test asserts on window.Events; event order is part of what is checked, so new events
    /// from the editor change these expectations.
    /// </summary>
    public class NotesEditorTests
    {
        /// <summary>
        /// A window hosting a notes editor as the host application does, with a second control to
        /// move the focus to.
        /// </summary>
        private sealed class EditorWindow : IDisposable
        {
            public readonly Form Form = new Form { ClientSize = new Size(600, 300) };
            public readonly NotesEditor Editor = new NotesEditor { Dock = DockStyle.Fill };
            public readonly TextBox Other = new TextBox { Dock = DockStyle.Bottom };
            /// <summary>
            /// Entries read "created General", "updated Research" and so on, in the order the
            /// editor raised them.
            /// </summary>
            public readonly List<string> Events = new List<string>();

            public EditorWindow(NoteOwner ownerType)
            {
                // Both controls are added before InitNotesEditor and Show so that the editor has a
                // sibling to lose focus to, which the leave-to-save test needs.
                Form.Controls.Add(Editor);
                Form.Controls.Add(Other);
                Editor.InitNotesEditor(ownerType);
                Editor.NoteCreated += (s, e) => Events.Add("created " + e.Data.Type);
                Editor.NoteUpdated += (s, e) => Events.Add("updated " + e.Data.Type);
                Editor.NoteDeleted += (s, e) => Events.Add("deleted " + e.Data.Type);
                // Showing the form creates the window handles; Focus and message sending below do
                // not work on controls that are not shown.
                Form.Show();
            }

            /// <summary>
            /// Looks up child controls by their designer names, so renaming a control in the editor
            /// breaks these lookups.
            /// </summary>
            public RichTextBoxEx Box => (RichTextBoxEx)Editor.Controls["rtb"];

            public ToolStripItem Tool(string name) => ((ToolStrip)Editor.Controls["toolStrip1"]).Items[name];

            public Control Find(string name) => Editor.Controls.Find(name, true).Single();

            /// <summary>
            /// Clicks the empty-note prompt if it shows, then types at the end of the box.
            /// </summary>
            public void Type(string text)
            {
                // An owner with no note hides the box and shows a prompt; clicking the prompt is
                // what reveals the box for a new note.
                if (!Box.Visible)
                {
                    CallProtected(Find("lblNoNotes"), "OnClick", EventArgs.Empty);
                }
                // Focus returns false if the box cannot take focus, so the assertion catches a
                // hidden or disabled box before typing into it.
                Assert.True(Box.Focus());
                // A zero-length selection at the end is the caret, so setting SelectedText below
                // appends the text as if typed.
                Box.Select(Box.TextLength, 0);
                Box.SelectedText = text;
            }

            public void Dispose() => Form.Dispose();
        }

        /// <summary>
        /// Calls a protected framework member, as the message loop would on user input.
        /// </summary>
        private static object CallProtected(object target, string name, params object[] args)
        {
            // Matches only by name and parameter count among non-public instance methods, and
            // takes the first such method it finds.
            var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length);
            return method.Invoke(target, args);
        }

        private static bool PressCommandKey(Control focused, Keys keys)
        {
            // Only the key-code part goes into the message's wParam; the modifiers travel
            // separately in the keyData argument, as ProcessCmdKey expects.
            var msg = Message.Create(focused.Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero);
            // The result tells whether the control handled the shortcut.
            return (bool)CallProtected(focused, "ProcessCmdKey", msg, keys);
        }

        /// <summary>
        /// Sends a key down to the control's window procedure, then its key up.
        /// </summary>
        private static void PressKey(Control focused, Keys key)
        {
            // The key down goes through WndProc so the control's own handling runs; the key up is
            // raised directly as an event.
            CallProtected(focused, "WndProc", Message.Create(focused.Handle, 0x100, (IntPtr)key, IntPtr.Zero));
            CallProtected(focused, "OnKeyUp", new KeyEventArgs(key));
        }

        /// <summary>
        /// Acts on each modal form that matches once it is open.
        /// </summary>
        private static System.Windows.Forms.Timer WhenOpen(Func<Form, bool> match, Action<Form> act)
        {
            var handled = new HashSet<Form>();
            // A Windows Forms timer ticks on the UI thread's message loop, and a modal dialog's
            // own loop keeps it ticking while ShowDialog blocks the test.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // handled.Add is false for a form already seen, so each matching form is acted on
                // once even if it stays open over several ticks. ToList takes a snapshot before
                // act runs, because closing a form changes OpenForms.
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && match(f) && handled.Add(f)).ToList())
                {
                    act(form);
                }
            };
            timer.Start();
            // The caller disposes the timer with using, which stops it once the dialog has been
            // dealt with.
            return timer;
        }

        /// <summary>
        /// One paragraph in 10-point Arial, since \fs20 counts half-points, with "Kent" in bold; it
        /// renders as "Born in Kent." followed by a line break.
        /// </summary>
        private const string Rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\fs20 Born in \b Kent\b0.\par}";

        [Fact]
        public void DisplayNote_ShowsEachTabOfAPerson_OrThePrompt()
        {
            // One plain-text general note and one RTF research note, so both formats are
            // displayed.
            var person = new Person("Ann Smith").WithNote(NoteType.General, "Baker by trade.").WithNote(NoteType.Research, Rtf);
            using (var window = new EditorWindow(NoteOwner.Person))
            {
                var changes = new List<string>();
                window.Editor.NoteTypeChanging += t => changes.Add("changing " + t);
                window.Editor.NoteTypeChangedEvent += t => changes.Add("changed " + t);

                window.Editor.DisplayNote(person, NoteType.General);
                Assert.Equal("Baker by trade.", window.Box.Text);
                Assert.True(window.Box.Visible);

                // A selection left in the box goes with the note it was made in.
                window.Box.Select(6, 8);
                window.Tool("tsbResearchNote").PerformClick();
                // The trailing newline from the RTF paragraph mark is trimmed before comparing.
                Assert.Equal("Born in Kent.", window.Box.Text.TrimEnd('\n'));
                Assert.Equal(NoteType.Research, window.Editor.CurrentNoteType);
                // One tab switch raises exactly one changing event with the old type and one
                // changed event with the new type.
                Assert.Equal(new[] { "changing General", "changed Research" }, changes);
                window.Box.Select(0, 4);
                // Shows another person with a selection still in the box; the selection must not
                // disturb displaying the new note.
                window.Editor.DisplayNote(new Person("Cy Brown").WithNote(NoteType.General, "Miner."), NoteType.General);
                Assert.Equal("Miner.", window.Box.Text);

                window.Editor.DisplayNote(new Person("Bob Jones"), NoteType.General);
                // A person without notes hides the box and shows the default title and directions
                // for a person's general note.
                Assert.False(window.Box.Visible);
                Assert.Equal(GlobalStrings.NotePersonGeneralNoteLabel, window.Find("lblNoNotesTitle").Text);
                Assert.Equal(GlobalStrings.AddPersonGeneralNoteDirections, window.Find("lblNoNotes").Text);
                Assert.True(window.Find("lblNoNotes").Visible);

                // The overload with title and directions replaces the default prompt texts.
                window.Editor.DisplayNote(new Person("Bob Jones"), NoteType.Research, "Title", "Directions");
                Assert.Equal("Title", window.Find("lblNoNotesTitle").Text);
                Assert.Equal("Directions", window.Find("lblNoNotes").Text);
            }
        }

        [Fact]
        public void OwnerTypes_EachShowTheirGeneralNote_ARelationshipMergesItsResearchNote()
        {
            var person = new Person("Ann Smith");
            var owners = new Dictionary<NoteOwner, Record>
            {
                { NoteOwner.Fact, new Fact(1, "Birth", person) },
                { NoteOwner.FactInContext, new Fact(2, "Death", person) },
                { NoteOwner.Media, new Media("Wedding photo", "/photos/wedding.jpg") },
                { NoteOwner.Source, new Citation("Parish register") },
                { NoteOwner.Place, new Place("Kent, England") },
            };
            foreach (var owner in owners)
            {
                // Each of these owners gets a research note and an obsolete general note; the
                // assertion below expects the obsolete general note to be shown even though
                // Research is requested.
                owner.Value.WithNote(NoteType.Research, "ignored").WithNote(NoteType.GeneralObsolete, "Note of " + owner.Key);
                using (var window = new EditorWindow(owner.Key))
                {
                    // Empty title and directions are passed because the prompt texts do not matter
                    // here.
                    window.Editor.DisplayNote(owner.Value, NoteType.Research, "", "");
                    Assert.Equal("Note of " + owner.Key, window.Box.Text);
                }
            }

            var couple = new Relationship("Ann & Bob").WithNote(NoteType.General, "Married young.").WithNote(NoteType.Research, "Check the banns.");
            using (var window = new EditorWindow(NoteOwner.Relationship))
            {
                window.Editor.DisplayNote(couple, NoteType.General);
                // A relationship's research note is appended to its general note on a new line.
                Assert.Equal("Married young.\nCheck the banns.", window.Box.Text.TrimEnd('\n'));
                // After merging, only the general note remains and the research note has been
                // removed from the relationship.
                Assert.Single(couple.Notes.All);
                Assert.Null(couple.Notes.Find(NoteType.Research));
            }
        }

        [Fact]
        public void Typing_CreatesUpdatesAndDeletesTheNote_ThroughSaveLeaveAndTabSwitch()
        {
            var person = new Person("Ann Smith");
            using (var window = new EditorWindow(NoteOwner.Person))
            {
                window.Editor.DisplayNote(person, NoteType.General);
                window.Type("Baker");
                // NoteWasChanged reports the unsaved edit, and Save stores it and clears the flag.
                Assert.True(window.Editor.NoteWasChanged());
                Assert.True(window.Editor.Save());
                var note = person.Notes.Find(NoteType.General);
                // The comparison succeeds only if the stored text is RTF, in which case the box
                // must show "Baker"; plain stored text makes the expected value null and the
                // assertion fails.
                Assert.Equal("Baker", TaldaTor.Shared.Data.RtfUtils.StringIsRtf(note.Text) ? window.Box.Text : null);
                Assert.False(window.Editor.NoteWasChanged());

                window.Type(" by trade");
                // Moving focus to the other control saves the pending edit without calling Save.
                window.Other.Focus();
                Assert.Contains("by trade", note.Text);

                window.Type(".");
                // Switching tabs saves the pending edit of the note being left before showing the
                // research tab.
                window.Tool("tsbResearchNote").PerformClick();
                Assert.Contains("trade.", note.Text);
                window.Type("Check the census.");
                // Switching back saves the new research text, which creates the research note.
                window.Tool("tsbPersonNote").PerformClick();
                Assert.Contains("census", person.Notes.Find(NoteType.Research).Text);

                window.Box.Select(0, window.Box.TextLength);
                // Deleting all text and saving removes the note rather than storing an empty one.
                PressKey(window.Box, Keys.Delete);
                Assert.Equal("", window.Box.Text);
                window.Editor.Save();
                Assert.Null(person.Notes.Find(NoteType.General));
                // Two updates of the general note come from leaving the box and from the tab
                // switch; the deletion comes last, on Save.
                Assert.Equal(new[] { "created General", "updated General", "updated General", "created Research", "deleted General" }, window.Events);
            }
        }

        [Fact]
        public void CopyAndPaste_KeepSymbolsAboveLatin1_AndTheNoteStoresThem()
        {
            var person = new Person("Ann Smith").WithNote(NoteType.General, Rtf);
            using (var window = new EditorWindow(NoteOwner.Person))
            {
                window.Editor.DisplayNote(person, NoteType.General);
                // The euro sign lies outside Latin-1, so it has to survive the clipboard and the
                // RTF encoding round trip.
                window.Type("Paid 5\u20ac.");
                var box = window.Box;
                // Seven characters cover "Paid 5" and the euro sign.
                box.Select(box.Text.IndexOf("Paid"), 7);
                PressCommandKey(box, Keys.Control | Keys.C);
                box.Select(box.TextLength, 0);
                PressCommandKey(box, Keys.Control | Keys.V);
                window.Editor.Save();
                window.Editor.DisplayNote(person, NoteType.General);
                // Redisplaying from the stored note proves that the pasted copy, symbol included,
                // was saved and not just shown.
                Assert.Equal(2, Regex.Matches(box.Text, "Paid 5\u20ac").Count);
            }
        }

        [Fact]
        public void AutoSaveTimer_SavesAPendingEdit()
        {
            var person = new Person("Ann Smith").WithNote(NoteType.General, Rtf);
            using (var window = new EditorWindow(NoteOwner.Person))
            {
                window.Editor.DisplayNote(person, NoteType.General);
                window.Type(" Moved to Leeds.");
                // Waits up to 11 seconds, pumping messages so the editor's timer can fire, and
                // stops as soon as the note holds the new text.
                var until = DateTime.Now.AddSeconds(11);
                while (DateTime.Now < until && !person.Notes.Find(NoteType.General).Text.Contains("Leeds"))
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.Contains("Leeds", person.Notes.Find(NoteType.General).Text);
                // The autosave produces exactly one update; no other event is raised.
                Assert.Equal(new[] { "updated General" }, window.Events);
            }
        }

        [Fact]
        public void Private_IsStoredAtOnce_AndAReadOnlyPresenterLocksTheEditor()
        {
            var person = new Person("Ann Smith").WithNote(NoteType.General, Rtf);
            using (var window = new EditorWindow(NoteOwner.Person))
            {
                window.Editor.DisplayNote(person, NoteType.General);
                // Toggling private is stored immediately, without Save, and counts as one update.
                window.Tool("tsbPrivate").PerformClick();
                Assert.True(person.Notes.Find(NoteType.General).IsPrivate);
                Assert.Equal(new[] { "updated General" }, window.Events);
            }

            using (var window = new EditorWindow(NoteOwner.Person))
            {
                // A presenter whose data service is read-only locks the toolbar and the box when a
                // note is displayed.
                window.Editor.Presenter = new NotesEditorPresenter { DBManager = new DataService { IsReadOnly = true } };
                window.Editor.DisplayNote(person, NoteType.General);
                Assert.False(window.Editor.Controls["toolStrip1"].Enabled);
                Assert.True(window.Box.ReadOnly);
                // Setting Text in code bypasses the ReadOnly property, which only blocks user
                // input; Save must still refuse and leave the stored note unchanged.
                window.Box.Text = "changed";
                Assert.False(window.Editor.Save());
                Assert.Equal(Rtf, person.Notes.Find(NoteType.General).Text);
            }
        }

        [Fact]
        public void SaveNote_StoresAPlainNoteAsRtf_LeavesAGoneOwnerAlone_AndCreatesNothingWhenEmpty()
        {
            var person = new Person("Ann Smith").WithNote(NoteType.General, "Baker.");
            var data = new DataService();
            using (var window = new EditorWindow(NoteOwner.Person))
            {
                window.Editor.Presenter = new NotesEditorPresenter { DBManager = data };
                window.Editor.DisplayNote(person, NoteType.General);
                // Marking the person removed makes the data service report that the owner no
                // longer exists.
                data.Removed.Add(person);
                window.Type(" Gone.");
                Assert.True(window.Editor.Save());
                // Save still returns true, but the edit made after the owner was removed is not
                // stored.
                Assert.DoesNotContain("Gone", person.Notes.Find(NoteType.General).Text);

                // The general note started as plain text and the editor's stored version is now
                // RTF.
                Assert.True(TaldaTor.Shared.Data.RtfUtils.StringIsRtf(person.Notes.Find(NoteType.General).Text));

                var empty = new Person("Bob Jones");
                window.Editor.DisplayNote(empty, NoteType.General);
                // Saving an empty note of an owner with none returns true and creates nothing.
                Assert.True(window.Editor.Save());
                Assert.Empty(empty.Notes.All);
                // Across all of this, only one event is raised: a single update of the general
                // note.
                Assert.Equal(new[] { "updated General" }, window.Events);
            }
        }

        [Fact]
        public void Formatting_StylesKeepMixedFonts_WithSymbolsZoomBulletsAndUndo()
        {
            var person = new Person("Ann Smith").WithNote(NoteType.General, @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\fs20 Born in Kent.\par}");
            using (var window = new EditorWindow(NoteOwner.Person))
            {
                window.Editor.DisplayNote(person, NoteType.General);
                var box = window.Box;
                box.Focus();
                box.Select(0, 4);
                // The first four characters get a 14-point serif font, while the rest stay
                // 10-point Arial, so the style toggles below run over mixed fonts.
                box.SelectionFont = new Font(FontFamily.GenericSerif, 14);
                var serif = box.SelectionFont.Name;
                box.SelectAll();

                window.Tool("tsbBold").PerformClick();
                CallProtected(box, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Control | Keys.I));
                box.Select(1, 1);
                box.Select(1, 1);
                // Character 1 keeps its serif font and 14-point size while gaining bold and
                // italic.
                Assert.Equal(FontStyle.Bold | FontStyle.Italic, box.SelectionFont.Style);
                Assert.Equal(14, box.SelectionFont.Size);
                Assert.Equal(serif, box.SelectionFont.Name);
                box.Select(9, 1);
                Assert.Equal(FontStyle.Bold | FontStyle.Italic, box.SelectionFont.Style);
                // Character 9, inside "Kent", keeps the 10-point size from the RTF.
                Assert.Equal(10, box.SelectionFont.Size);
                // The style changes were stored in the note without calling Save.
                Assert.Contains(@"\b", person.Notes.Find(NoteType.General).Text);
                Assert.Contains(@"\i", person.Notes.Find(NoteType.General).Text);

                box.Select(0, 4);
                // A mouse click refreshes the toolbar from the current selection, so the bold
                // button shows as checked.
                CallProtected(box, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Assert.True(((ToolStripButton)window.Tool("tsbBold")).Checked);
                // Clearing bold on the first four characters leaves italic there and does not
                // touch the rest of the text.
                window.Tool("tsbBold").PerformClick();
                box.Select(3, 1);
                Assert.Equal(FontStyle.Italic, box.SelectionFont.Style);
                box.Select(9, 1);
                Assert.Equal(FontStyle.Bold | FontStyle.Italic, box.SelectionFont.Style);

                string text = box.Text;
                box.Select(box.TextLength, 0);
                box.SelectedText = " Xyz";
                // Undo and redo are driven as command keys, as the shortcuts would be on a real
                // key press.
                PressCommandKey(box, Keys.Control | Keys.Z);
                Assert.Equal(text, box.Text);
                PressCommandKey(box, Keys.Control | Keys.Y);
                Assert.Equal(text + " Xyz", box.Text);

                box.Select(box.TextLength, 0);
                // The dialog is modal, so the timer presses its two symbol buttons and closes it
                // while PerformClick waits; the symbols are inserted at the caret placed at the
                // end.
                using (WhenOpen(f => f is SymbolsDialog2, f =>
                {
                    ((Button)f.Controls.Find("symbol233", true).Single()).PerformClick();
                    ((Button)f.Controls.Find("symbol8364", true).Single()).PerformClick();
                    f.Close();
                }))
                {
                    window.Tool("tsbSymbols").PerformClick();
                }
                window.Editor.Save();
                window.Editor.DisplayNote(person, NoteType.General);
                // The two symbols are checked after a save and redisplay, so they are stored in
                // the note as well.
                Assert.EndsWith("\u00e9\u20ac", box.Text.TrimEnd('\n'));

                var zoom = (TrackBar)window.Find("tbarZoomFactor");
                try
                {
                    // Trackbar position 2 corresponds to a zoom of 1.5, applied to the box and
                    // kept in the user settings.
                    zoom.Value = 2;
                    CallProtected(zoom, "OnScroll", EventArgs.Empty);
                    Assert.Equal(1.5f, Settings.Default.NotesZoomFactor);
                    Assert.Equal(1.5f, box.ZoomFactor);
                }
                finally
                {
                    // The zoom setting is shared application state, so it is reset even when the
                    // assertions fail, to keep it from leaking into other tests.
                    Settings.Default.NotesZoomFactor = 1.0f;
                }


                text = box.Text;
                box.SelectAll();
                window.Tool("tsbBullets").PerformClick();
                // Bulleting the whole text changes layout but not the visible characters, apart
                // from trailing line breaks.
                Assert.Equal(text.TrimEnd('\n'), box.Text.TrimEnd('\n'));
                // The text typed earlier and restored by redo is still in the stored note.
                Assert.Contains("Xyz", person.Notes.Find(NoteType.General).Text);
            }
        }

        [Fact]
        public void SizeGuard_ShowsTheShareOfTheLimit_AndUndoesAnEditThatGrowsPastIt()
        {
            var person = new Person("Ann Smith").WithNote(NoteType.General, Rtf);
            using (var window = new EditorWindow(NoteOwner.Person))
            {
                window.Editor.DisplayNote(person, NoteType.General);
                string text = window.Box.Text;
                // A short note against the default limit shows 1% and a used bar 1 pixel wide.
                Assert.Equal("1%", window.Find("lblSizeText").Text);
                Assert.Equal(1, window.Find("lblSizeBarUsed").Width);

                // Mono lays out a megabyte of text far too slowly, so the limit is scaled down to
                // the note at hand; the rules are the same at any limit.
                var limit = typeof(NotesEditor).GetField("_noteSizeLimit", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.Equal(1048576, limit.GetValue(window.Editor));
                // The size that is counted is the length of the box's RTF, not of its plain text.
                int size = window.Box.Rtf.Length;
                limit.SetValue(window.Editor, 2 * size);
                // Save is what refreshes the size labels after the limit is changed; at twice the
                // note's size they show 50% and a bar 25 pixels wide.
                window.Editor.Save();
                Assert.Equal("50%", window.Find("lblSizeText").Text);
                Assert.Equal(25, window.Find("lblSizeBarUsed").Width);

                limit.SetValue(window.Editor, size + 1);
                window.Editor.Save();
                // With the limit one character above the note's size, the share just under 100% is
                // shown as 99%.
                Assert.Equal("99%", window.Find("lblSizeText").Text);
                int warnings = 0;
                // The warning is matched by form type name; answering OK closes it so typing can
                // go on.
                using (WhenOpen(f => f.GetType().Name == "MessageBoxForm", f =>
                {
                    warnings++;
                    f.DialogResult = DialogResult.OK;
                }))
                {
                    window.Type(" It grew.");
                }

                // Growing past the limit warns exactly once and undoes the edit, so the box is
                // back to the text from before typing.
                Assert.Equal(1, warnings);
                Assert.Equal(text, window.Box.Text);
                window.Editor.Save();
                // Saving after the undo leaves the rejected text out of the stored note.
                Assert.DoesNotContain("grew", person.Notes.Find(NoteType.General).Text);
            }
        }

        [Fact]
        public void Print_TitlesTheNoteByOwner_AndHandsTheRtfToTheTextControl()
        {
            var person = new Person("Ann Smith");
            var couple = new Relationship("Ann and Bob");
            // Each case gives the owner kind, the record, the note tab, the title expected in the
            // printed file and, where there is one, the owner's label, e.g. "Birth in 1901" from
            // the Fact name or the media file name when the caption is empty.
            var cases = new (NoteOwner Owner, Record Record, NoteType Type, string Title, string Label)[]
            {
                (NoteOwner.Person, person, NoteType.General, "Person Note for Ann Smith", null),
                (NoteOwner.Person, person, NoteType.Research, "Research Note for Ann Smith", null),
                (NoteOwner.Relationship, couple, NoteType.General, "Relationship Note for Ann and Bob", null),
                (NoteOwner.Fact, new Fact(1, "Birth", person), NoteType.General, "Birth Note for Ann Smith", "Birth in 1901"),
                (NoteOwner.FactInContext, new Fact(2, "Marriage", couple, FactTypeInfo.RelationshipOwned), NoteType.General, "Marriage Note for Ann and Bob", "Marriage in 1901"),
                (NoteOwner.Media, new Media("", "/photos/wedding.jpg"), NoteType.General, "Media Note", "wedding.jpg"),
                (NoteOwner.Source, new Citation("Parish register"), NoteType.General, "Source Citation Note", "Parish register"),
                (NoteOwner.Place, new Place("Kent, England"), NoteType.General, "Place Note for Kent, England", null),
            };
            foreach (var c in cases)
            {
                c.Record.WithNote(c.Type, Rtf);
                // The printed file is expected in the temp folder under the title; deleting it
                // first means reading it later proves this print wrote it.
                string file = Path.Combine(Path.GetTempPath(), c.Title + ".rtf");
                File.Delete(file);
                using (var window = new EditorWindow(c.Owner))
                {
                    window.Editor.DisplayNote(c.Record, c.Type);
                    window.Box.Focus();
                    // The first note prints from an empty clipboard, the others from one that
                    // holds text.
                    bool keep = c.Title != cases[0].Title;
                    if (keep)
                    {
                        Clipboard.SetText("kept");
                    }
                    else
                    {
                        Clipboard.Clear();
                    }

                    window.Tool("tsbPrint").PerformClick();

                    // Printing leaves the clipboard as it found it, empty or holding "kept".
                    Assert.Equal(keep ? "kept" : "", Clipboard.GetText());
                }
                string printed = File.ReadAllText(file);
                Assert.Contains(c.Title, printed);
                // "Kent" comes from the note's RTF, so finding it shows that the note body was
                // printed under the title.
                Assert.Contains("Kent", printed);
                if (c.Label != null)
                {
                    Assert.Contains(c.Label, printed);
                }
            }
        }
    }
}
