/*
 * Edits the notes attached to a person, relationship, fact, media item, source or place in a rich
 * text box. DisplayNote builds a list of NoteItem entries from the owner's INoteContainer and
 * LoadNote shows one of them in rtb. SaveNote then turns the box's contents into a create, edit or
 * delete of the INote, each wrapped in a note command and announced through the NoteCreated,
 * NoteUpdated and NoteDeleted events. InitNotesEditor must run first, because it creates the notes
 * list and the hidden scratch box that bullet formatting, paste cleanup, printing and spell
 * checking reuse. With AutoSave on, a 10-second timer, leaving the box, switching notes and
 * formatting changes all call SaveNote(false), while each text change is measured against an RTF
 * size limit. One static Spelling instance is shared by all editors, and activeSpeller decides
 * which editor applies its corrections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FTM.Shared;
using System.Windows.Forms;
using TaldaTor.Shared.Interfaces;
using System.ComponentModel;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using System.Diagnostics;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Notes;
using System.IO;
using NetSpell.SpellChecker;
using NetSpell.SpellChecker.Dictionary;
using TaldaTor.Shared;
using FTM.Data;
using static FTM.Shared.Utils;
using TXTextControl;
using System.Drawing;
using FTM.Shared.WinForms;
using FTM.Shared.Controls;
using InstallerLib;

namespace FTM.UI.Common
{
    /// <summary>
    /// [SmartPart] lets the CompositeUI framework treat this control as a view, and
    /// ToolboxItem(false) keeps it out of the designer toolbox.
    /// </summary>
    [ToolboxItem(false)]
    [SmartPart]
    public class NotesEditor : UserControl, INotesEditor
    {
        /// <summary>
        /// Shared by every NotesEditor and created lazily by the first spell check; each editor
        /// subscribes its own handlers to it, so those handlers check activeSpeller before touching
        /// their text.
        /// </summary>
        static Spelling spelling;
        /// <summary>
        /// Dictionary bound to the shared speller; its folder is the dic subfolder of the
        /// application's base directory.
        /// </summary>
        static WordDictionary wordDictionary;

        /// <summary>
        /// Invisible 1×1 scratch box placed beside rtb: it holds copies of the note for bullet
        /// formatting, paste cleanup and printing, and takes focus while a spell check runs.
        /// </summary>
        RichTextBoxEx _hiddenRTB;
        /// <summary>
        /// For Person owners holds two items, the general note at index 0 and the research note at
        /// index 1; other owner types get one item. Items exist even when their note has not been
        /// created yet, with Note left null.
        /// </summary>
        List<NoteItem> _notesList;
        NoteItem _activeNoteItem;
        Font _origFont;
        SymbolsDialog2 _symbolsDialog;
        /// <summary>
        /// Last state applied to the formatting buttons; SetToolbarButtons only rewrites the
        /// buttons when a call changes this value.
        /// </summary>
        bool _toolbarEnabled;
        /// <summary>
        /// Keeps a second size warning from opening while the first message box is still showing.
        /// </summary>
        bool _noteSizeAlertShowing = false;
        /// <summary>
        /// Limit in bytes for a note's RTF, 1024 × 1024; IsNoteSizeOk compares the ASCII byte count
        /// of rtb.Rtf with it.
        /// </summary>
        int _noteSizeLimit = 1048576;
        Object _owner;
        Control _resizeParent;
        NoteOwner _ownerType;
        /// <summary>
        /// Set by RTB_PreviewKeyDown when it handles a Ctrl shortcut and cleared by the next
        /// RTB_KeyPress, which swallows that key press.
        /// </summary>
        bool _shortCutHandled = false;
        const int WM_KEYDOWN = 0x0100;

        public event EventHandler<EventArgs<INote>> NoteCreated;
        public event EventHandler<EventArgs<INote>> NoteUpdated;
        public event EventHandler<EventArgs<INote>> NoteDeleted;
        public event EventHandler<EventArgs<INote>> NoteTouched;

        /// <summary>
        /// RTF size from the previous IsNoteSizeOk call; an over-limit size only counts as a
        /// violation when it also grew past this value.
        /// </summary>
        private int _lastByteSize = 0;
        /// <summary>
        /// The editor that last started a spell check; every other editor ignores the shared
        /// speller's events.
        /// </summary>
        private static object activeSpeller;

        private NotesEditorPresenter _presenter;

        public INote ActiveNote
        {
            get
            {
                // Null both when no item is loaded and when the loaded item's note has not been
                // created yet.
                if (_activeNoteItem != null && _activeNoteItem.Note != null)
                    return _activeNoteItem.Note;
                return null;
            }
        }

        /// <summary>
        /// When true, SaveNote runs on the save timer, on leaving the text box, on note switches
        /// and after formatting changes.
        /// </summary>
        private bool _autoSave = true;
        public bool AutoSave
        {
            set { _autoSave = value; }
            get { return _autoSave; }
        }

        private bool _allowNoNoteText = true;
        public bool AllowNoNoteText
        {
            // Turning the placeholder off first forces the text box visible. The flag is stored
            // afterward because ShowNoNotesText returns early once it is false.
            set { if (!value) ShowNoNotesText(value); _allowNoNoteText = value; }
        }

        /// <summary>
        /// Only read by InitNotesEditor, so it must be set before that call to keep the general and
        /// research buttons off the toolbar.
        /// </summary>
        private bool _showGeneralResearchButtons = true;
        public bool ShowGeneralResearchButtons
        {
            get { return _showGeneralResearchButtons; }
            set
            {
                _showGeneralResearchButtons = value;
            }
        }

        public NotesEditor()
        {
            InitializeComponent();

            // A right click the box refused is routed through rtb_Enter, so it gets the same
            // placeholder and spell-check handling as entering the box.
            rtb.RightClickedDenied += rtb_RightClickedDenied;

            SetDisplayColors();
        }

        /// <summary>
        /// Reapplies the colors when DisplayColors is in the changed set. It then re-reads
        /// read-only state from the presenter, locking or unlocking the toolbar and the text box
        /// together.
        /// </summary>
        void INotesEditor.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.DisplayColors) == ProgramSettingsInfoChanged.SettingsChanged.DisplayColors)
            {
                SetDisplayColors();
            }

            if (null != _presenter)
            {
                if (_presenter.IsReadOnly())
                {
                    this.toolStrip1.Enabled = false;
                    this.rtb.ReadOnly = true;
                }
                else
                {
                    this.toolStrip1.Enabled = true;
                    this.rtb.ReadOnly = false;
                }
            }
        }

        /// <summary>
        /// Takes the background and soft text colors from the shared Settings, so a preference
        /// change can restyle an existing editor.
        /// </summary>
        private void SetDisplayColors()
        {
            this.BackColor = Settings.Default.ControlLightColor;
            this.tbarZoomFactor.BackColor = Settings.Default.ControlColor;
            this.lblSizeText.BackColor = Settings.Default.ControlColor;
            this.lblNoNotesTitle.ForeColor = Settings.Default.ControlTextSoft;
            this.lblNoNotes.ForeColor = Settings.Default.ControlTextSoft;
        }

        /// <summary>
        /// Supplied through ObjectBuilder injection ([CreateNew]). The setter links the presenter
        /// back to this view and, when the presenter reports read-only, disables the toolbar and
        /// locks the text box; unlike PreferencesChanged it never unlocks them.
        /// </summary>
        [CreateNew]
        public NotesEditorPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
                if (null != _presenter)
                {
                    if (_presenter.IsReadOnly())
                    {
                        this.toolStrip1.Enabled = false;
                        this.rtb.ReadOnly = true;
                    }
                }
            }
        }

        /// <summary>
        /// Must run once before DisplayNote. It creates _notesList and _hiddenRTB, which
        /// ClearNotesList and the bullet, paste, print and spell-check code rely on, and it fixes
        /// the owner type that decides how notes are found and titled.
        /// </summary>
        public void InitNotesEditor(NoteOwner ownerType)
        {
            _ownerType = ownerType;

            rtb.Enabled = false;
            lblNoNotes.Text = "";
            lblNoNotes.Visible = false;

            _hiddenRTB = new RichTextBoxEx();
            _hiddenRTB.BulletIndent = this.rtb.BulletIndent;
            // Word wrap is off so that, in the bullet code, GetLineFromCharIndex on this box
            // counts hard line breaks rather than wrapped display lines.
            _hiddenRTB.WordWrap = false;
            _hiddenRTB.Visible = false;
            _hiddenRTB.Size = new Size(1, 1);
            _hiddenRTB.Location = rtb.Location;
            _hiddenRTB.SendToBack();
            rtb.Parent.Controls.Add(_hiddenRTB);

            _notesList = new List<NoteItem>();

            // Base font that pasted RTF is converted to in NormalizeBeforePasting.
            _origFont = rtb.Font;

            // The general and research toggle buttons are put at the front of the toolbar only for
            // Person owners.
            if (_ownerType == NoteOwner.Person)
            {
                if (ShowGeneralResearchButtons)
                {
                    tsbPersonNote.Image = GlobalResources.notes_personal_note;
                    tsbResearchNote.Image = GlobalResources.notes_research_note;
                    toolStrip1.Items.Insert(0, tsbPersonNote);
                    toolStrip1.Items.Insert(1, tsbResearchNote);
                }
            }

            tsbBold.Image = GlobalResources.notes_bold_enabled;
            tsbUnderline.Image = GlobalResources.notes_underline_enabled;
            tsbItalic.Image = GlobalResources.notes_italic_enabled;
            tsbBullets.Image = GlobalResources.notes_bullets_enabled;
            tsbSymbols.Image = GlobalResources.notes_specialChar_enabled;
            tsbSpellCheck.Image = GlobalResources.notes_spelling_enabled;
            tsbPrint.Image = GlobalResources.print_sm;
            tsbPrivate.Image = GlobalResources.notes_lock_enabled;

            ToolStripProfessionalRenderer renderer = new NotesToolStripRenderer(new BottomViewProfessionalColorTable());

            renderer.RoundedEdges = false;
            this.toolStrip1.Renderer = renderer;
            
            // Starts as enabled so the following call is a real transition, which disables the
            // formatting buttons until the editor gets focus.
            _toolbarEnabled = true;
            SetToolbarButtons(false);

            lblSizeBarUsed.Width = 1;
            lblSizeText.Text = GlobalStrings.EmptyNoteLabel;
            lblSizeText.BackColor = Settings.Default.ControlColor;

            // Another editor may already have created the shared speller; this editor adds its own
            // handlers to it.
            if (spelling != null)
            {
                spelling.Dictionary = wordDictionary;
                spelling.DeletedWord += new Spelling.DeletedWordEventHandler(spelling_DeletedWord);
                spelling.EndOfText += new Spelling.EndOfTextEventHandler(spelling_EndOfText);
                spelling.ReplacedWord += new Spelling.ReplacedWordEventHandler(spelling_ReplacedWord);
            }

            if (wordDictionary != null)
            {
                string location = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
                wordDictionary.DictionaryFolder = location + "\\dic";
            }
        }

        /// <summary>
        /// With force, _toolbarEnabled is first set to the opposite of enable, so the inner call
        /// always sees a transition and rewrites every button. For example, enable true sets it to
        /// false, and the buttons are then enabled.
        /// </summary>
        private void SetToolbarButtons(bool enable, bool force)
        {
            if (force)
            {
                _toolbarEnabled = !enable;
            }

            SetToolbarButtons(enable);
        }

        /// <summary>
        /// Buttons change only on a transition of _toolbarEnabled, so calling with true twice
        /// updates them once. Spell check and print also need text in the box. The Starter edition
        /// hides spell check on every call, whatever the state.
        /// </summary>
        private void SetToolbarButtons(bool enable)
        {
            bool updatingButtons = false;

            if (enable && !_toolbarEnabled)
            {
                _toolbarEnabled = true;
                updatingButtons = true;
            }
            else if (_toolbarEnabled && !enable)
            {
                _toolbarEnabled = false;
                updatingButtons = true;
            }

            if (updatingButtons)
            {
                tsbBold.Enabled = enable;
                tsbUnderline.Enabled = enable;
                tsbItalic.Enabled = enable;
                tsbBullets.Enabled = enable;
                tsbSymbols.Enabled = enable;
                tsbColor.Enabled = enable;
                tsbSpellCheck.Enabled = enable && rtb.Text.Length > 0;
                tsbPrint.Enabled = tsbSpellCheck.Enabled;
            }

            if (RegistryManager.IsStarterEdition)
            { 
                tsbSpellCheck.Enabled = false;
                tsbSpellCheck.Visible = false;
            }
        }

        public void TakeFocus()
        {
            // Hides the placeholder so the box can take focus even when the note is empty.
            ShowNoNotesText(false);
            rtb.Focus();
        }

        /// <summary>
        /// Also resets the privacy button, since an empty list leaves no active note to show its
        /// flag.
        /// </summary>
        public void ClearNotesList()
        {
            tsbPrivate.Checked = false;
            _notesList.Clear();
        }

        /// <summary>
        /// Picks the placeholder title and directions for Person owners (general or research) and
        /// Relationship owners. Other owner types get empty strings, which keep the placeholder
        /// hidden in ShowNoNotesText.
        /// </summary>
        public void DisplayNote(object owner, NoteType noteType)
        {
            string noNoteTitle = string.Empty;
            string noNoteTitleDirections = string.Empty;

            if (_ownerType == NoteOwner.Person)
            {
                if (noteType == NoteType.General)
                {
                    noNoteTitle = GlobalStrings.NotePersonGeneralNoteLabel;
                    noNoteTitleDirections = GlobalStrings.AddPersonGeneralNoteDirections;
                }
                else if (noteType == NoteType.Research)
                {
                    noNoteTitle = GlobalStrings.NoteResearchNoteLabel;
                    noNoteTitleDirections = GlobalStrings.AddPersonResearchNoteDirections;
                }
            }
            else if (_ownerType == NoteOwner.Relationship)
            {
                noNoteTitle = GlobalStrings.NoteRelationshipNoteLabel;
                noNoteTitleDirections = GlobalStrings.AddRelationshipNoteDirections;
            }

            DisplayNote(owner, noteType, noNoteTitle, noNoteTitleDirections);
        }

        /// <summary>
        /// Rebinds the editor to a new owner. The placeholder shows only for a null owner, and an
        /// owner that is not an INoteContainer leaves the text box disabled with nothing loaded.
        /// </summary>
        public void DisplayNote(object owner, NoteType noteType, string noNotesTitle, string noNotesText)
        {
            ClearNotesList();
            _owner = owner;

            lblNoNotesTitle.Text = noNotesTitle;
            lblNoNotes.Text = noNotesText;
            ShowNoNotesText(_owner == null);

            if (_owner != null && _owner is INoteContainer)
            {
                rtb.Enabled = true;
                NoteItem noteItem = null;

                // Rebuilds _notesList from the owner's current notes; GenerateNotesList clears the
                // list again itself.
                GenerateNotesList();

                if (_ownerType == NoteOwner.Person)
                {
                    // The person button image shows whether a general note exists; notes of type
                    // GeneralObsolete count as general.
                    INote personNote = (owner as INoteContainer).Notes.Find(note => note.Type == NoteType.General || note.Type == NoteType.GeneralObsolete);
                    if (personNote != null)
                    {
                        tsbPersonNote.Image = GlobalResources.notes_personal_note_wText;
                    }
                    else
                    {
                        tsbPersonNote.Image = GlobalResources.notes_personal_note;
                    }

                    INote researchNote = (owner as INoteContainer).Notes.Find(NoteType.Research);
                    if (researchNote != null)
                    {
                        tsbResearchNote.Image = GlobalResources.notes_research_note_wText;
                    }
                    else
                    {
                        tsbResearchNote.Image = GlobalResources.notes_research_note;
                    }
                }


                // Research can only be chosen when the Person list has both items. A research note
                // that does not exist yet starts with the private button checked, so CreateNote
                // makes it private unless the user unchecks it; LoadNote leaves the button alone
                // when the item has no note.
                if (noteType == NoteType.Research && _notesList.Count == 2)
                {
                    noteItem = _notesList[1];
                    if (_ownerType == NoteOwner.Person)
                    {
                        tsbResearchNote.Checked = true;
                        tsbPersonNote.Checked = false;

                        if (noteItem.Note == null)
                        {
                            tsbPrivate.Checked = true;
                        }
                    }
                }
                else
                {
                    // Any other request falls back to the first item, which is the general note
                    // for a Person. If the list is empty, noteItem stays null and LoadNote shows
                    // an empty note.
                    if (_notesList.Any())
                    {
                        noteItem = _notesList[0];
                        if (_ownerType == NoteOwner.Person)
                        {
                            tsbPersonNote.Checked = true;
                            tsbResearchNote.Checked = false;
                        }
                    }
                }

                // LoadNote first saves the previously active item when AutoSave is on.
                LoadNote(noteItem);
            }
        }

        /// <summary>
        /// Builds one NoteItem per editable note slot for the current owner type, taking the first
        /// General or GeneralObsolete note as the general note. Owner types not handled below leave
        /// the list empty.
        /// </summary>
        public void GenerateNotesList()
        {
            ClearNotesList();

            if (_ownerType == NoteOwner.Person)
            {
                IPerson person = _owner as IPerson;
                NoteItem ni;

                INoteContainer nc = person as INoteContainer;

                INote person_note = nc.Notes.Find(
                    note =>
                        note.Type == NoteType.General
                        || note.Type == NoteType.GeneralObsolete);
                ni = new NoteItem(person, person_note, NoteType.General);
                _notesList.Add(ni);

                INote person_research_note = nc.Notes.Find(NoteType.Research);
                ni = new NoteItem(person, person_research_note, NoteType.Research);
                _notesList.Add(ni);
            }
            else if (_ownerType == NoteOwner.Fact || _ownerType == NoteOwner.FactInContext)
            {
                IFact noteOwner = _owner as IFact;
                NoteItem ni;

                INoteContainer nc = noteOwner as INoteContainer;

                INote person_note = nc.Notes.Find(
                    note =>
                        note.Type == NoteType.General
                        || note.Type == NoteType.GeneralObsolete);

                ni = new NoteItem(noteOwner, person_note, _ownerType);
                _notesList.Add(ni);
            }
            // Relationships keep no separate research note. Its text is appended to the general
            // note, or becomes a new general note with the research note's privacy, and the
            // research note is then deleted, so the list always has one relationship item.
            if (_ownerType == NoteOwner.Relationship)
            {
                IRelationship relationship = _owner as IRelationship;
                NoteItem ni;

                INoteContainer nc = relationship as INoteContainer;

                INote relationship_note = nc.Notes.Find(
                    note =>
                        note.Type == NoteType.General
                        || note.Type == NoteType.GeneralObsolete);

                INote researchNote = nc.Notes.Find(NoteType.Research);
                if (researchNote != null)
                {
                    if (relationship_note != null)
                    {
                        relationship_note.Text = FTM.Shared.Utils.RtfAppend(relationship_note.Text, researchNote.Text, true);
                    }
                    else
                    {
                        relationship_note = nc.Notes.Create(
                            new NoteData(NoteType.General, researchNote.Text, researchNote.IsPrivate));
                    }
                    nc.Notes.Delete(researchNote);
                }

                ni = new NoteItem(relationship, relationship_note);
                _notesList.Add(ni);
            }
            else if (_ownerType == NoteOwner.Media)
            {
                IMedia media = _owner as IMedia;
                NoteItem ni;

                INoteContainer nc = media as INoteContainer;

                // Media is looked up with null-conditional access, so a media owner without a
                // notes container yields an item with no note.
                INote media_note = nc?.Notes?.Find(
                    note => note.Type == NoteType.General
                    || note.Type == NoteType.GeneralObsolete);
                ni = new NoteItem(media, media_note, NoteType.General);
                _notesList.Add(ni);
            } 
            else if (_ownerType == NoteOwner.Source)
            {
                ICitation source = _owner as ICitation;
                NoteItem ni;

                INoteContainer nc = source as INoteContainer;

                INote source_note = nc.Notes.Find(
                    note =>
                        note.Type == NoteType.General
                        || note.Type == NoteType.GeneralObsolete);

                ni = new NoteItem(source, source_note, NoteType.General);
                _notesList.Add(ni);
            } 
            else if (_ownerType == NoteOwner.Place)
            {
                IPlace place = _owner as IPlace;
                NoteItem ni;

                INoteContainer nc = place as INoteContainer;

                INote place_note = nc.Notes.Find(
                       note =>
                           note.Type == NoteType.General
                           || note.Type == NoteType.GeneralObsolete);

                ni = new NoteItem(place, place_note, NoteType.General);
                _notesList.Add(ni);
            }
        }

        /// <summary>
        /// Only acts when the active item has no note yet and the box has text. The container is
        /// chosen by owner type, with a non-null Fact as the fallback. If the container already
        /// holds a note of the item's type, that note is overwritten instead of a second one being
        /// added. Either way, a resulting note returns true and raises NoteCreated.
        /// </summary>
        private bool CreateNote()
        {
            bool created = false;

            if (_activeNoteItem != null)
            {
                if (_activeNoteItem.Note == null)
                {
                    if (!String.IsNullOrEmpty(rtb.Text))
                    {
                        INoteContainer noteContainer = null;

                        if (_activeNoteItem.NoteOwner == NoteOwner.Person)
                        {
                            noteContainer = _activeNoteItem.Person as INoteContainer;
                        }
                        else if (_activeNoteItem.NoteOwner == NoteOwner.Relationship)
                        {
                            noteContainer = _activeNoteItem.Relationship as INoteContainer;
                        }
                        else if (_activeNoteItem.NoteOwner == NoteOwner.Media)
                        {
                            noteContainer = _activeNoteItem.Media as INoteContainer;
                        }
                        else if (_activeNoteItem.NoteOwner == NoteOwner.Source)
                        {
                            noteContainer = _activeNoteItem.Source as INoteContainer;
                        }
                        else if (_activeNoteItem.NoteOwner == NoteOwner.Place)
                        {
                            noteContainer = _activeNoteItem.Place as INoteContainer;
                        }
                        else if (_activeNoteItem.Fact != null)
                        {
                            noteContainer = _activeNoteItem.Fact as INoteContainer;
                        }
                        

                        if (noteContainer != null)
                        {
                            // When the container's Notes is null, note stays null and nothing is
                            // created or edited.
                            INote note = noteContainer.Notes?.Find(_activeNoteItem.NoteType);
                            if (null == note)
                            {
                                using (INoteCommand command = NoteCommandCreator.Create<CommandCreateNote>(_activeNoteItem, _presenter?.DBManager))
                                {
                                    InstrumentNoteCreation(_activeNoteItem);
                                    // RTF is stored whenever the box produces it; plain text is
                                    // only the fallback for an empty Rtf string.
                                    string data = !String.IsNullOrEmpty(rtb.Rtf) ? rtb.Rtf : rtb.Text;
                                    NoteData noteData =
                                        new NoteData(
                                            _activeNoteItem.NoteType,
                                            data,
                                            tsbPrivate.Checked);

                                    note = noteContainer.Notes?.Create(noteData);
                                }    
                            }
                            else
                            {
                                using (INoteCommand command = NoteCommandCreator.Create<CommandEditNote>(_activeNoteItem, _presenter?.DBManager))
                                {
                                    InstrumentNoteEdit(_activeNoteItem);
                                    note.IsPrivate = tsbPrivate.Checked;
                                    note.Text = !String.IsNullOrEmpty(rtb.Rtf) ? rtb.Rtf : rtb.Text;
                                }
                            }

                            if (null != note)
                            {
                                _activeNoteItem.Note = note;
                                created = true;
                                OnNoteCreated(_activeNoteItem.Note);
                            }
                        }
                    }
                }
            }
            return created;
        }

        /// <summary>
        /// Reports a note edit to InstrumentationTracer at Information level. The owner type, and
        /// for persons the note type, pick the event id and name; the default branch covers the
        /// fact owner types.
        /// </summary>
        private void InstrumentNoteEdit(NoteItem item)
        {
            EventId eventId = EventId.ExportToRelatedFamilyTreesProgram;
            string eventName;

            switch (item.NoteOwner)
                {
                case NoteOwner.Person:
                    eventId = EventId.ExportToRelatedFamilyTreesProgram;
                    eventName = item.NoteType == NoteType.General ?
                        "People.EditPersonNote" :
                        "People.EditPersonResearchNote";
                    break;
                case NoteOwner.Relationship:
                    eventId = EventId.ExportToRelatedFamilyTreesProgram;
                    eventName = "People.EditRelationshipNote";
                    break;
                case NoteOwner.Media:
                    eventId = EventId.PictureManage;
                    eventName = "Media.EditMediaNote";
                    break;
                case NoteOwner.Source:
                    eventId = EventId.SourceManage;
                    eventName = "Sources.EditSourceNote";
                    break;
                case NoteOwner.Place:
                    eventId = EventId.GenericTaggingNav;
                    eventName = "Places.EditPlaceNote";
                    break;
                default:
                    eventId = EventId.ExportToRelatedFamilyTreesProgram;
                    eventName = "People.EditFactNote";
                    break;
                }

                InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)eventId, eventName);
        }

        /// <summary>
        /// Same mapping as InstrumentNoteEdit but with the Add event names, traced just before a
        /// note is created.
        /// </summary>
        private void InstrumentNoteCreation(NoteItem item)
        {
            EventId eventId = EventId.ExportToRelatedFamilyTreesProgram;
            string eventName;

            switch (item.NoteOwner)
            {
                case NoteOwner.Person:
                    eventId = EventId.ExportToRelatedFamilyTreesProgram;
                    eventName = item.NoteType == NoteType.General ? 
                        "People.AddPersonNote" : 
                        "People.AddPersonResearchNote";
                    break;
                case NoteOwner.Relationship:
                    eventId = EventId.ExportToRelatedFamilyTreesProgram;
                    eventName = "People.AddRelationshipNote";
                    break;
                case NoteOwner.Media:
                    eventId = EventId.PictureManage;
                    eventName = "Media.AddMediaNote";
                    break;
                case NoteOwner.Source:
                    eventId = EventId.SourceManage;
                    eventName = "Sources.AddSourceNote";
                    break;
                case NoteOwner.Place:
                    eventId = EventId.GenericTaggingNav;
                    eventName = "Places.AddPlaceNote";
                    break;
                default:
                    eventId = EventId.ExportToRelatedFamilyTreesProgram;
                    eventName = "People.AddFactNote";
                    break;
            }

            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)eventId, eventName);
        }

        /// <summary>
        /// Saves unconditionally, even when the active item is not dirty.
        /// </summary>
        public bool Save()
        {
            return this.SaveNote(true);
        }

        /// <summary>
        /// Returns false when read-only, over the size limit, with no active item, or when not
        /// forced and nothing is dirty. Otherwise it returns true, even if no note was written.
        /// Text in the box edits the existing note or creates a missing one, while an empty box
        /// deletes the existing note.
        /// </summary>
        public bool SaveNote(bool force)
        {
            bool saved = false;
            bool isreadonly = false;

            if (null != _presenter)
            {
                isreadonly = _presenter.IsReadOnly();
            }

            if (!isreadonly)
            {
                // Warns the user but does not undo; an over-limit note is not saved.
                bool ok = IsNoteSizeOk(true, false);

                if (ok && _activeNoteItem != null)
                {
                    if (force || _activeNoteItem.IsDirty)
                    {
                        // Cleared up front, so the item counts as saved even when the owner check
                        // below skips the write.
                        _activeNoteItem.IsDirty = false;

                        if (_activeNoteItem.Note != null)
                        {
                            if (_presenter != null)
                            {
                                // The presenter might be null
                                if (_presenter.OwnerExists(_activeNoteItem))
                                {
                                    // Emptying the box removes the note instead of storing an
                                    // empty one.
                                    if (rtb.Text.Length > 0)
                                    {
                                        EditNote(rtb.Rtf);
                                        OnNoteUpdated(_activeNoteItem.Note);
                                    }
                                    else
                                    {
                                        DeleteNote();
                                    }
                                }
                            }
                            else
                            {
                                if (rtb.Text.Length > 0)
                                {
                                    EditNote(rtb.Rtf);
                                    OnNoteUpdated(_activeNoteItem.Note);
                                }
                                else
                                {
                                    DeleteNote();
                                }
                            }
                        }
                        else
                        {
                            // A note is created only once there is text; an empty box with no note
                            // stays noteless.
                            if (rtb.Text.Length > 0)
                            {
                                CreateNote();
                            }
                        }

                        saved = true;
                    }
                }

                // The 10-second timer restarts after every save attempt while the size is within
                // the limit, so auto-saves keep repeating. Over the limit it stays stopped until
                // RTB_TextChanged starts it again.
                if (_autoSave)
                {
                    saveTimer.Stop();
                    if (ok)
                        saveTimer.Start();
                }
            }

            return saved;
        }

        /// <summary>
        /// Writes the text into the existing note inside the edit command's using scope; callers
        /// raise NoteUpdated themselves.
        /// </summary>
        private void EditNote(string text)
        {
            using (INoteCommand command = NoteCommandCreator.Create<CommandEditNote>(_activeNoteItem, _presenter?.DBManager))
            {
                _activeNoteItem.Note.Text = text;
            }
        }

        /// <summary>
        /// Does nothing for a note without an Owner. When the owner is a container, the note is
        /// removed from it inside the delete command. NoteDeleted is raised whenever the owner is
        /// set, and the item is then left with no note and the list emptied, so NoteWasChanged
        /// rebuilds it.
        /// </summary>
        public void DeleteNote()
        {
            if ((_activeNoteItem != null) && (_activeNoteItem.Note != null))
            {
                // Only process the delete if the note has an owner
                object owner = _activeNoteItem.Note.Owner;
                if (owner != null)
                {
                    // Now make sure the note is still contained in its owner's collection
                    INoteContainer noteContainer = owner as INoteContainer;
                    if (noteContainer != null)
                    {
                        using (INoteCommand command = NoteCommandCreator.Create<CommandDeleteNote>(_activeNoteItem, _presenter?.DBManager))
                        {
                            noteContainer.Notes.Delete(_activeNoteItem.Note);
                        }
                    }
                    OnNoteDeleted(_activeNoteItem.Note);
                    _activeNoteItem.Note = null;
                    ClearNotesList();
                }
            }
        }

        /// <summary>
        /// Without an existing note only the button's own state changes, through CheckOnClick;
        /// CreateNote reads that state later when the note is made.
        /// </summary>
        private void PrivatizeNote(bool setPrivate)
        {
            if (_activeNoteItem != null && _activeNoteItem.Note != null)
            {
                using (INoteCommand command = NoteCommandCreator.Create<CommandSetNotePrivacy>(_activeNoteItem, _presenter?.DBManager, setPrivate))
                {
                    _activeNoteItem.Note.IsPrivate = setPrivate;                    
                }
                tsbPrivate.Checked = setPrivate;
                OnNoteUpdated(_activeNoteItem.Note);
            }
        }

        /// <summary>
        /// Shows the placeholder labels in place of the text box only when asked and lblNoNotes has
        /// text; otherwise the text box is shown. Does nothing while AllowNoNoteText is false.
        /// </summary>
        private void ShowNoNotesText(bool showIt)
        {
            if (!_allowNoNoteText)
                return;

            if (showIt && !String.IsNullOrEmpty(lblNoNotes.Text))
            {
                rtb.Visible = false;
                lblNoNotesTitle.Visible = true;
                lblNoNotes.Visible = true;
                lblNoNotesTitle.BringToFront();
                lblNoNotes.BringToFront();
            }
            else
            {
                rtb.Visible = true;
                lblNoNotesTitle.Visible = false;
                lblNoNotes.Visible = false;
                lblNoNotesTitle.SendToBack();
                lblNoNotes.SendToBack();
            }
        }

        private void OnNoteUpdated(INote note)
        {
            if (NoteUpdated != null)
                NoteUpdated(this, new EventArgs<INote>(note));
        }

        private void OnNoteCreated(INote note)
        {
            if (NoteCreated != null)
                NoteCreated(this, new EventArgs<INote>(note));
        }

        private void OnNoteDeleted(INote note)
        {
            if (NoteDeleted != null)
                NoteDeleted(this, new EventArgs<INote>(note));            
        }

        /// <summary>
        /// NoteTouched fires on every text change, before any save, and carries a null note when
        /// the item's note has not been created yet.
        /// </summary>
        private void OnNoteTouched(INote note)
        {
            if (NoteTouched != null)
                NoteTouched(this, new EventArgs<INote>(note));
        }

        /// <summary>
        /// Reloads the active item from its note. With AutoSave on, LoadNote first saves the box's
        /// current text into that same note.
        /// </summary>
        public void RefreshNote()
        {
            LoadNote(_activeNoteItem);
        }

        /// <summary>
        /// Switches the box to another item: it saves the outgoing item, loads the new text, syncs
        /// the toolbar, sets the placeholder and reapplies the saved zoom.
        /// </summary>
        private void LoadNote(NoteItem ni)
        {
            if (_autoSave && _activeNoteItem != null)
            {
                SaveNote(false);
            }

            // The active item is cleared before rtb.Clear, so the TextChanged handler returns
            // early and neither the outgoing nor the incoming note is marked dirty.
            _activeNoteItem = null;
            rtb.Clear();

            _activeNoteItem = ni;

            UpdateToolbarButtons();

            if (_activeNoteItem != null && _activeNoteItem.Note != null)
            {
                try
                {
                    // Assigning Rtf raises TextChanged, which marks the item dirty, so the flag is
                    // reset right after.
                    rtb.Rtf = _activeNoteItem.Note.Text;
                    _activeNoteItem.IsDirty = false;
                }
                catch (ArgumentException)
                {
                    // Text that is not valid RTF is shown as plain text and, with AutoSave on,
                    // saved at once, so from then on the note is stored as RTF.
                    rtb.Text = _activeNoteItem.Note.Text;
                    if (_autoSave)
                    {
                        SaveNote(true);
                    }
                }
                
                if (String.IsNullOrEmpty(rtb.Text))
                    ShowNoNotesText(true);
                else
                    ShowNoNotesText(false);
            }
            else
            {
                // With no note, the size display is reset to match the empty box, without a
                // warning or undo.
                IsNoteSizeOk(false, false);
                ShowNoNotesText(true);
            }

            // Zoom to the currently known Zoom factor whenever note is loaded
            ChangeZoomFactor(Settings.Default.NotesZoomFactor, false);
        }

        /// <summary>
        /// Each flag is add when its style bit is in style and null otherwise, so only the
        /// requested attributes change. For example, Bold with add false gives (false, null, null,
        /// null) and removes bold while keeping italic and underline. Read-only editors are left
        /// untouched.
        /// </summary>
        private void ChangeFontStyle(FontStyle style, bool add)
        {
            if (_presenter != null && _presenter.IsReadOnly())
            {
                return;
            }

            Cursor cursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;

            bool? fbold = (style & FontStyle.Bold) == FontStyle.Bold ? (bool?)add : null;

            bool? fitalic = (style & FontStyle.Italic) == FontStyle.Italic ? (bool?)add : null;

            bool? funderline = (style & FontStyle.Underline) == FontStyle.Underline ? (bool?)add : null;

            bool? fstrikeout = (style & FontStyle.Strikeout) == FontStyle.Strikeout ? (bool?)add : null;

            rtb.SetSelectionFontStyle(fbold, fitalic, funderline, fstrikeout);

            rtb.Focus();
            this.Cursor = cursor;
            if (_autoSave)
            {
                SaveNote(false);
            }
        }

        /// <summary>
        /// Colors the selection, returns focus to the box, then auto-saves.
        /// </summary>
        private void ChangeFontColor(System.Drawing.Color newColor)
        {
            rtb.SetSelectionTextColor(newColor);
            rtb.Focus();
            if (_autoSave)
            {
                SaveNote(false);
            }
        }

        /// <summary>
        /// A bare caret, or a selection with a single SelectionFont, is bulleted directly in rtb.
        /// Larger selections, and those with no single SelectionFont such as linked objects, are
        /// processed line by line in _hiddenRTB. The whole RTF is then copied back, the selection
        /// restored and the note auto-saved.
        /// </summary>
        private void ChangeSelectionBullet(bool bulletIt)
        {
            int origSelStart = rtb.SelectionStart;
            int origSelLength = rtb.SelectionLength;

            if (origSelLength > 1 || rtb.SelectionFont == null) // if we have a selection and it isn't a single linked object
            {
                _hiddenRTB.Rtf = rtb.Rtf; // SET THE HIDDEN RTB

                int newLine;
                int lastLine = -1; //start lastLine at a number outside our possible line numbers
                bool newLineTop = false;

                //bulletRTB cannont handle MultiObject or OLEObject or Linked objects
                // like pictures and friends. Thus operations on text for bullets 
                // is performed slower - in chops

                // get the starting char of the top sel line
                int startChar = _hiddenRTB.GetFirstCharIndexFromLine(_hiddenRTB.GetLineFromCharIndex(origSelStart));
                // get the ending point of the bottom of the sel
                int endLine = _hiddenRTB.GetLineFromCharIndex(origSelStart + origSelLength);
                // when we get to the last line
                //   GetLineFromCharIndex wont go OutOfBounds
                //   it will give us the last line if we're at the 
                //   last char of the last line
                if (endLine > _hiddenRTB.Lines.Length - 1)
                    endLine = _hiddenRTB.Lines.Length - 1;
                // endChar is the end of the last selected line, so every line the selection
                // touches is bulleted in full.
                int endChar = _hiddenRTB.GetFirstCharIndexFromLine(endLine) + _hiddenRTB.Lines[endLine].Length;

                //Loop through the Chars in the bullet selection 
                //  checking lines and setting bullets
                for (int currentChar = startChar; currentChar < endChar; currentChar++)
                {
                    // get the line we're currently on
                    newLine = _hiddenRTB.GetLineFromCharIndex(currentChar);

                    // check to see if we're at the start of a new line
                    if (newLine != lastLine)
                    {
                        lastLine = newLine;
                        newLineTop = true;
                    }

                    // The bullet goes on the first character of each line that is not a space or
                    // newline, and later characters on that line are skipped. For example, on the
                    // line " item" the space is passed over and i gets the bullet.
                    if (newLineTop)
                    {
                        _hiddenRTB.Select(currentChar, 1);

                        // IMPORTANT NOTE
                        // if any character in front of bullet is not a word
                        // then bullet is ignored and will not set properly!
                        // Exempting space and new-line includes bullets 
                        // in the lines that start with a space in front of note text.
                        if (_hiddenRTB.SelectedText != " " && _hiddenRTB.SelectedText != "\n")
                        { //dont bullet previous-line objects at the nextline
                            _hiddenRTB.SelectionBullet = bulletIt; //set the formatting on the char
                            newLineTop = false; //set newLineTop to false
                        }
                    }
                }

                rtb.Rtf = _hiddenRTB.Rtf; //get the bullet formatted RTF from the editor

                //restore the selection
                rtb.Select(origSelStart, origSelLength);

                //clear() out the hidden rtb since we dont need it sitting in memory
                _hiddenRTB.Clear();
            }
            else // we just have a cursor position or (link - object)
            {
                rtb.SelectionBullet = bulletIt;
                rtb.Focus();
                return;
            }

            // If copying the RTF back left rtb at a different zoom, the saved zoom factor is
            // applied again.
            if (rtb.ZoomFactor != FTM.Shared.Settings.Default.NotesZoomFactor)
            {
                rtb.ZoomFactor = FTM.Shared.Settings.Default.NotesZoomFactor;
                rtb.Invalidate();
            }

            // text may have be altered and thus the editor may be dirty - so save it
            if (_autoSave)
            {
                SaveNote(false);
            }
        }

        /// <summary>
        /// Syncs the toggle buttons with the caret's formatting. SelectionFont is null when the
        /// selection mixes fonts; then every toggle shows off and the color button uses the default
        /// text color. Privacy is only synced from an existing note.
        /// </summary>
        private void UpdateToolbarButtons()
        {
            if (_activeNoteItem != null && _activeNoteItem.Note != null)
                tsbPrivate.Checked = _activeNoteItem.Note.IsPrivate;

            if (rtb.SelectionFont == null)
            {
                tsbBold.Checked = false;
                tsbItalic.Checked = false;
                tsbUnderline.Checked = false;
                tsbBullets.Checked = false;
                tsbColor.ForeColor = System.Drawing.SystemColors.ControlText;
            }
            else
            {
                FontStyle fs = rtb.SelectionFont.Style;
                if (rtb.SelectionColor.IsEmpty)
                    tsbColor.ForeColor = System.Drawing.SystemColors.ControlText;
                else
                    tsbColor.ForeColor = rtb.SelectionColor;
                tsbBold.Checked = (fs & FontStyle.Bold) == FontStyle.Bold;
                tsbItalic.Checked = (fs & FontStyle.Italic) == FontStyle.Italic;
                tsbUnderline.Checked = (fs & FontStyle.Underline) == FontStyle.Underline;
                tsbBullets.Checked = rtb.SelectionBullet;
                fs = FontStyle.Regular;
                if (tsbBold.Checked) { fs = fs | FontStyle.Bold; }
                if (tsbItalic.Checked) { fs = fs | FontStyle.Italic; }
                if (tsbUnderline.Checked) { fs = fs | FontStyle.Underline; }
            }
        }

        /// <summary>
        /// Clamps the zoom to the range 0.75–3.0 before applying it; for example, 4.0 becomes 3.0.
        /// </summary>
        private void ZoomRTB(float level)
        {
            if (level < .75f)
                level = .75f;
            else if (level > 3.0f)
                level = 3.0f;

            rtb.ZoomFactor = level;
        }

        /// <summary>
        /// Shows the size panel left of the zoom panel only when the toolbar has room. The zoom
        /// panel width and every toolbar item's width with margins are summed, and the remaining
        /// width must exceed the size panel plus two 10-pixel gaps. For example, a 600-pixel
        /// toolbar with 400 used and a 150-pixel panel leaves 200 &gt; 170, so the panel shows.
        /// Skipped without a parent form, except for Source owners.
        /// </summary>
        public void ResizeMe()
        {
            if (this.ParentForm == null && _ownerType != NoteOwner.Source)
                return;

            int spacer = 10;
            int trackBarWidth = panelTrackBar.Width;

            foreach (ToolStripItem item in toolStrip1.Items)
            {
                trackBarWidth += (item.Width + item.Margin.Left + item.Margin.Right);
            }

            if ((toolStrip1.Width - trackBarWidth) > (panelSize.Width + (2 * spacer)))
            {
                panelSize.Location = new System.Drawing.Point(panelTrackBar.Location.X - panelSize.Width - spacer, panelTrackBar.Location.Y);
                panelSize.Visible = true;
            }
            else
            {
                panelSize.Visible = false;
            }
        }

        #region SYMBOLS
        // symbols
        
        public void InsertText(string text)
        {
            // Goes through the box's plain-text paste, so the inserted text carries no formatting
            // of its own.
            this.rtb.DoPastePlainText(text);
        }

        /// <summary>
        /// Opens the modal symbol picker. Each chosen symbol is inserted through the SymbolSelected
        /// handler, and the dialog is disposed and cleared when it closes.
        /// </summary>
        private void OpenSymbolsDialog()
        {
            _symbolsDialog = new SymbolsDialog2()
            {
                StartPosition = FormStartPosition.CenterParent,
            };

            _symbolsDialog.SymbolSelected += _symbolsDialog_SymbolSelected;
            _symbolsDialog.ShowDialog();
            _symbolsDialog.Dispose();
            _symbolsDialog = null;
        }
        #endregion

        /// <summary>
        /// True when the box has text but there is no note, false when both are empty. Otherwise it
        /// compares the box with the active note's stored text, as RTF when the stored text is RTF
        /// and as plain text otherwise, using ordinal comparison.
        /// </summary>
        public bool NoteWasChanged()
        {
            if (_activeNoteItem?.Note == null && rtb.Text.Length > 0) return true;
            if (_activeNoteItem?.Note == null && rtb.Text.Length == 0) return false;
            // A cleared list is rebuilt first.
            if ((_notesList?.Count ?? 0) == 0) GenerateNotesList();
            if ((_notesList?.Count ?? 0) == 0) return rtb.Text.Length > 0;

            // The note shown in the box is what gets compared, the research note on a Person's
            // research tab.
            string itemNote = _activeNoteItem.Note.Text;

            if (TaldaTor.Shared.Data.RtfUtils.StringIsRtf(itemNote))
            {
                return !rtb.Rtf.Equals(itemNote, StringComparison.Ordinal);
            }
            else
            {
                return !rtb.Text.Equals(itemNote, StringComparison.Ordinal);
            }
        }

        #region SYMBOLS
        /// <summary>
        /// Inserting a symbol into an empty note also swaps the placeholder for the text box.
        /// </summary>
        private void _symbolsDialog_SymbolSelected(object sender, EventArgs<string> e)
        {
            InsertText(e.Data);
            if (this.lblNoNotes.Visible)
            {
                ShowNoNotesText(false);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Measures the note as the ASCII byte count of rtb.Rtf, one byte per character. It fails
        /// only when the size is over _noteSizeLimit and has grown since the last call, so edits
        /// that shrink an oversized note are allowed. On failure the save timer stops, and the user
        /// is warned if alertUser is set and no warning is open. With doUndo the last edit is
        /// undone and the undo history cleared.
        /// </summary>
        private bool IsNoteSizeOk(bool alertUser, bool doUndo)
        {
            string rtf = rtb?.Rtf ?? "";
            bool ok = true;
            string tooltip;

            int size = (new ASCIIEncoding()).GetByteCount(rtf);

            if (size > _noteSizeLimit && size > _lastByteSize)
            {
                if (_autoSave) saveTimer.Stop();
                if (alertUser && !_noteSizeAlertShowing)
                {
                    _noteSizeAlertShowing = true;
                    DialogResult dr = MessageBox.Show(
                                        GlobalStrings.NoteExceedsLimitWarning,
                                        GlobalStrings.NoteExceedsLimitTitle,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                    if (dr == DialogResult.OK)
                    {
                        _noteSizeAlertShowing = false;
                    }
                }

                if (doUndo && rtb.CanUndo)
                {
                    rtb.Undo();
                    rtb.ClearUndo();
                    size = (new ASCIIEncoding()).GetByteCount(rtb?.Rtf ?? "");
                }
                ok = false;
            }

            // The percentage is rounded to the nearest whole number and kept off the ends. For
            // example, 100 bytes gives about 0.0095 and shows as 1%, while 1,048,000 bytes rounds
            // to 100 but shows as 99% because it is not exactly the limit.
            int percent = Convert.ToInt32(((double)size / _noteSizeLimit) * 100);

            if (percent == 0 && size > 0)
            {
                percent = 1;
            }
            else if (percent == 100 && size != _noteSizeLimit)
            {
                percent = 99;
            }

            if (percent > 0)
            {
                tooltip = String.Format(GlobalStrings.Used, percent);
                lblSizeText.Text = String.Format("{0}%", percent);
            }
            else
            {
                tooltip = GlobalStrings.NoteIsEmptyToolTip;
                lblSizeText.Text = GlobalStrings.EmptyNoteLabel;
            }

            // The bar is half as wide as the percentage, so 50% gives 25 pixels; 0% and 1% keep
            // their own value. Over-limit sizes give percentages above 100, such as 110% and a
            // 55-pixel bar.
            lblSizeBarUsed.Width = (percent > 1) ? percent / 2 : percent;
            tipSize.SetToolTip(lblSizeText, tooltip);
            tipSize.SetToolTip(lblSizeBarBg, tooltip);
            tipSize.SetToolTip(lblSizeBarUsed, tooltip);
            // Kept for the growth check on the next call.
            _lastByteSize = size;

            return ok;
        }

        /// <summary>
        /// Rewrites the clipboard before a paste. If none of the text formats is present, the
        /// clipboard is emptied. Pasted RTF is re-fonted character by character to the editor's
        /// original font, keeping each character's style, and placed back as RTF. HTML or CSV is
        /// placed back as plain text, and plain text alone is left as it was.
        /// </summary>
        private void NormalizeBeforePasting()
        {
            bool textInClipboard = Clipboard.ContainsText();
            bool rtfInClipboard = Clipboard.ContainsText(TextDataFormat.Rtf);

            bool htmlInClipboard = Clipboard.ContainsText(TextDataFormat.Html);
            bool csvInClipboard = Clipboard.ContainsText(TextDataFormat.CommaSeparatedValue);

            if (!(textInClipboard || rtfInClipboard || htmlInClipboard || csvInClipboard))
            {
                Clipboard.Clear();
                return;
            }

            _hiddenRTB.Clear();
            _hiddenRTB.Paste();

            _hiddenRTB.SelectAll();
            int hiddenTextlength = _hiddenRTB.SelectionLength;

            // Nothing pasted into the scratch box, so the clipboard is left as it is.
            if (hiddenTextlength < 1)
            {
                _hiddenRTB.Clear();
                return;
            }

            _hiddenRTB.DeselectAll();

            if (rtfInClipboard)
            {
                for (int i = 0; i < hiddenTextlength; i++)
                {
                    _hiddenRTB.Select(i, 1);
                    
                    // A character without a single font takes its style from the scratch box's own
                    // font.
                    Font origFont = _hiddenRTB.SelectionFont != null
                                        ? _hiddenRTB.SelectionFont 
                                        : _hiddenRTB.Font;
                    _hiddenRTB.SelectionFont = new Font(_origFont, origFont.Style);
                }

                _hiddenRTB.SelectAll();
                Clipboard.Clear();
                Clipboard.SetText(_hiddenRTB.SelectedRtf, TextDataFormat.Rtf);
            }
            else if (htmlInClipboard || csvInClipboard)
            {
                _hiddenRTB.SelectAll();
                Clipboard.Clear();
                Clipboard.SetText(_hiddenRTB.SelectedText, TextDataFormat.Text);
            }

            _hiddenRTB.Clear();
        }

        /// <summary>
        /// Returns at once if the box already has this zoom, leaving the track bar as it is.
        /// Otherwise 0.75, 1.5 and 2.0 map to positions 0, 2 and 3, and any other factor maps to 1.
        /// With save, the factor is stored as the shared setting that LoadNote applies to every
        /// note.
        /// </summary>
        private void ChangeZoomFactor(float zf, bool save)
        {
            if (rtb.ZoomFactor == zf) return;

            rtb.ZoomFactor = zf;
            int barval = 1;
            if (zf == 0.75f)
            {
                barval = 0;
            }
            else if (zf == 1.5f)
            {
                barval = 2;
            }
            else if (zf == 2.0f)
            {
                barval = 3;
            }
            this.tbarZoomFactor.Value = barval;
            if (save)
            {
                FTM.Shared.Settings.Default.NotesZoomFactor = zf;
            }
        }

        /// <summary>
        /// Print and spell check follow whether the box has text. The listed navigation and delete
        /// keys move the caret or remove text, so the toggle buttons are re-synced.
        /// </summary>
        private void RTB_KeyUp(object sender, KeyEventArgs e)
        {
            if (!(sender is RichTextBox)) return;

            if (!tsbPrint.Enabled)
            {
                tsbPrint.Enabled = rtb.Text.Length > 0;
            }
            else if (rtb.Text.Length == 0)
            {
                tsbPrint.Enabled = false;
            }

            tsbSpellCheck.Enabled = tsbPrint.Enabled;

            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right ||
                e.KeyCode == Keys.Up || e.KeyCode == Keys.Down ||
                e.KeyCode == Keys.Home || e.KeyCode == Keys.End ||
                e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back ||
                e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown)
            {
                UpdateToolbarButtons();
            }
        }

        private void RTB_MouseClick(object sender, MouseEventArgs e)
        {
            UpdateToolbarButtons();
        }

        /// <summary>
        /// Leaving the text box saves and shows the placeholder again if the box is now empty.
        /// </summary>
        private void RTB_Leave(object sender, EventArgs e)
        {
            if (_autoSave)
            {
                SaveNote(false);
            }
            if (String.IsNullOrEmpty(rtb.Text))
                ShowNoNotesText(true);
            else
                ShowNoNotesText(false);
        }

        private void NotesEditor_Enter(object sender, EventArgs e)
        {
            SetToolbarButtons(true);
        }

        /// <summary>
        /// Leaving the editor drops the selection, disables the formatting buttons and brings back
        /// the placeholder when no note exists.
        /// </summary>
        private void NotesEditor_Leave(object sender, EventArgs e)
        {
            rtb.DeselectAll();
            SetToolbarButtons(false);

            if (_activeNoteItem != null && _activeNoteItem.Note == null)
                ShowNoNotesText(true);
        }

        #endregion

        /// <summary>
        /// NoteTypeChanging carries the type being left and NoteTypeChangedEvent the type after the
        /// switch; PersonResearchHandler raises both.
        /// </summary>
        public event NoteTypeChanged NoteTypeChangedEvent;
        public event NoteTypeChanged NoteTypeChanging;
        public delegate void NoteTypeChanged(NoteType newType);

        public NoteType CurrentNoteType
        {
            get
            {
                // Assumes an item is loaded; _activeNoteItem is not checked for null here.
                return _activeNoteItem.NoteType;
            }
        }

        /// <summary>
        /// Click handler for both Person tab buttons. They do not check on click, so Checked still
        /// shows the current tab, and a click on the active tab changes nothing but still raises
        /// both events. Otherwise the current note is saved, the other note shown and the toolbar
        /// forcibly enabled.
        /// </summary>
        private void PersonResearchHandler(object sender, EventArgs e)
        {
            if (NoteTypeChanging != null)
            {
                NoteTypeChanging(_activeNoteItem.NoteType);
            }
            if (_autoSave)
            {
                SaveNote(false);
            }
            if (sender == tsbResearchNote && tsbResearchNote.Checked == false)
            {
                tsbResearchNote.Checked = true;
                tsbPersonNote.Checked = false;
                this.DisplayNote(_owner, NoteType.Research,
                    GlobalStrings.NoteResearchNoteLabel,
                    GlobalStrings.AddPersonResearchNoteDirections);
                this.SetToolbarButtons(true, true);
            }
            else if (sender == tsbPersonNote && tsbPersonNote.Checked == false)
            {
                tsbResearchNote.Checked = false;
                tsbPersonNote.Checked = true;
                this.DisplayNote(_owner, NoteType.General,
                    GlobalStrings.NotePersonGeneralNoteLabel,
                    GlobalStrings.AddPersonGeneralNoteDirections);
                this.SetToolbarButtons(true, true);
            }
            
            if (NoteTypeChangedEvent != null)
            {
                NoteTypeChangedEvent(_activeNoteItem.NoteType);
            }
        }

        // Control Event Handlers

        private void tsbBullets_Click(object sender, EventArgs e)
        {
            // The style buttons check on click, so Checked already holds the new state when these
            // handlers run.
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            ChangeSelectionBullet(tsbBullets.Checked);

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void tsbBold_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            ChangeFontStyle(FontStyle.Bold, tsbBold.Checked);

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void tsbItalic_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            ChangeFontStyle(FontStyle.Italic, tsbItalic.Checked);

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void tsbUnderline_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            ChangeFontStyle(FontStyle.Underline, tsbUnderline.Checked);

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void tsbColor_Click(object sender, EventArgs e)
        {
            // The button's text previews the chosen color; cancelling the dialog leaves the
            // selection unchanged.
            if (dlgColor.ShowDialog() == DialogResult.OK)
            {
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

                tsbColor.ForeColor = dlgColor.Color;
                ChangeFontColor(dlgColor.Color);

                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        private void tsbPrivate_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            // Checked already holds the new privacy state because the button checks on click.
            PrivatizeNote(tsbPrivate.Checked);

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void saveTimer_Tick(object sender, EventArgs e)
        {
            // Fires every 10 seconds while started; SaveNote restarts the timer whenever the size
            // is within the limit.
            SaveNote(false);
        }

        /// <summary>
        /// Ignored when no item is loaded, including during rtb.Clear in LoadNote. Otherwise it
        /// marks the item dirty, raises NoteTouched and checks the size with undo, so an edit that
        /// pushes the note past the limit is reverted. The timer runs only while the size is
        /// acceptable.
        /// </summary>
        private void RTB_TextChanged(object sender, EventArgs e)
        {
            if (_activeNoteItem == null)
                return;

            _activeNoteItem.IsDirty = true;

            OnNoteTouched(_activeNoteItem.Note);

            bool ok = IsNoteSizeOk(true, true);
            if (ok && _autoSave && !saveTimer.Enabled)
            {
                saveTimer.Start();
            }
            else if (!ok && _autoSave && saveTimer.Enabled)
            {
                saveTimer.Stop();
            }
        }

        private void tsbSymbols_Click(object sender, EventArgs e)
        {
            OpenSymbolsDialog();
        }

        private void RTB_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.B && rtb.SelectedRtf.Length > 0)
            {
                ChangeFontStyle(FontStyle.Bold, !(tsbBold.Checked));
                UpdateToolbarButtons();
                _shortCutHandled = true;
            }
            else if (e.Control && e.KeyCode == Keys.U && rtb.SelectedRtf.Length > 0)
            {
                ChangeFontStyle(FontStyle.Underline, !(tsbUnderline.Checked));
                UpdateToolbarButtons();
                _shortCutHandled = true;
            }
            else if (e.Control && e.KeyCode == Keys.I && rtb.SelectedRtf.Length > 0)
            {
                ChangeFontStyle(FontStyle.Italic, !(tsbItalic.Checked));
                UpdateToolbarButtons();
                _shortCutHandled = true;
            }
            else if (e.Control && e.KeyCode == Keys.X && rtb.Text.Length == rtb.SelectedText.Length) 
            {
                UpdateToolbarButtons();
                _shortCutHandled = true;
            }
        }

        private void RTB_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Consumes exactly one key press after a handled shortcut and resets the flag.
            if (_shortCutHandled)
            {
                _shortCutHandled = false;
                e.Handled = true;
            }
        }

        private void NotesEditor_ParentChanged(object sender, EventArgs e)
        {
            // Only the current parent's resizing resizes the editor, so the old parent lets go.
            if (_resizeParent != null)
            {
                _resizeParent.Resize -= Parent_Resize;
            }
            _resizeParent = this.Parent;
            if (this.Parent != null)
            {
                this.Parent.Resize += Parent_Resize;
            }
        }

        private void Parent_Resize(object sender, EventArgs e)
        {
            // Resizing the current parent re-runs the toolbar layout check.
            this.ResizeMe();
        }

        /// <summary>
        /// Clicking either placeholder label reveals the text box and focuses it.
        /// </summary>
        private void lblNoNotes_Click(object sender, EventArgs e)
        {
            ShowNoNotesText(false);
            rtb.Focus();
        }

        private void rtb_RightClickedDenied(object sender, EventArgs e)
        {
            rtb_Enter(sender, null);
        }

        private void rtb_Enter(object sender, EventArgs e)
        {
            // Do not allow empty notes to be displayed.
            ShowNoNotesText(false);

            // A visible scratch box means a spell check was underway; it is hidden again and the
            // context menu re-enabled.
            if (_hiddenRTB.Visible)
            {
                _hiddenRTB.Visible = false;
                rtb.AllowContextMenu = true;
            }

            // See if context menu is set and shown 
            // then re-trigger spell stop on textbox/note double click if so
            if (activeSpeller == this &&
                (null != spelling) &&
                (spelling.SuggestionForm.Visible))
            {
                // This editor's suggestion form is still open, so the spell check is started again
                // on the box's current text.
                tsbSpellCheck_Click(this, null);
            }
        }

        private void lblNoNotes_MouseEnter(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void lblNoNotes_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Creates the shared speller on first use; if creation fails, the button is disabled and
        /// nothing else happens. Each run copies rtb.Text into the speller, hands focus to the
        /// scratch box and turns off the context menu until the suggestion form closes. Any
        /// exception during the check is swallowed.
        /// </summary>
        private void tsbSpellCheck_Click(object sender, EventArgs e)
        {
            activeSpeller = this;

            if (spelling == null)
            {
                try
                {
                    spelling = new Spelling();
                    wordDictionary = new WordDictionary();

                    if (spelling != null)
                    {
                        spelling.Dictionary = wordDictionary;
                        spelling.Dictionary.DictionaryFile = GlobalStrings.SpellCheckDictionaryName;
                        spelling.DeletedWord += new Spelling.DeletedWordEventHandler(spelling_DeletedWord);
                        spelling.EndOfText += new Spelling.EndOfTextEventHandler(spelling_EndOfText);
                        spelling.ReplacedWord += new Spelling.ReplacedWordEventHandler(spelling_ReplacedWord);
                        // Only the editor that creates the speller subscribes to its suggestion
                        // form's visibility.
                        spelling.SuggestionForm.VisibleChanged += new EventHandler(SuggestionForm_VisibleChanged);
                    }

                    if (wordDictionary != null)
                    {
                        string location = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
                        wordDictionary.DictionaryFolder = location + "\\dic";
                    }
                }
                catch (Exception)
                {
                    tsbSpellCheck.Enabled = false;
                    return;
                }
            }

            if (null != spelling)
            {
                if (null != spelling.SuggestionForm)
                {
                    // The suggestion form is owned by this editor's form, except that the
                    // application's first open form is never used as owner.
                    spelling.SuggestionForm.OwnerForm = (null != this.ParentForm) ? this.ParentForm : null;

                    if ((null != spelling.SuggestionForm.OwnerForm) &&
                        (spelling.SuggestionForm.OwnerForm == Application.OpenForms[0]))
                    {
                        spelling.SuggestionForm.OwnerForm = null;
                    }
                }

                string location = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
                spelling.Text = this.rtb.Text;
                spelling.Dictionary.DictionaryFolder = location + "\\dic";

                spelling.InitializeOptions();
                
                try
                {
                    rtb.AllowContextMenu = false;
                    _hiddenRTB.Visible = true;
                    _hiddenRTB.Focus();
                    // Walks every word first to put over-long ones on the ignore list, then resets
                    // to the first word before checking.
                    for (int i = 0; i < spelling.WordCount; i++)
                    {
                        spelling.WordIndex = i;
                        if (spelling.CurrentWord.Length > 63)
                        {
                            // We have to ignore words that are larger than 64 chars
                            // NetSpell encounters an error if we do not ignore them
                            // because we have to process the full string into a string
                            // array which then has a word with over 64 chars.
                            spelling.IgnoreList.Add(spelling.CurrentWord);
                        }
                    }
                    spelling.WordIndex = 0;
                    spelling.SpellCheck();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// When the suggestion form closes during a check, the scratch box is hidden, the context
        /// menu restored and focus returned to rtb.
        /// </summary>
        private void SuggestionForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!spelling.SuggestionForm.Visible && _hiddenRTB.Visible)
            {
                rtb.AllowContextMenu = true;
                _hiddenRTB.Visible = false;
                rtb.Focus();
            }
        }

        /// <summary>
        /// e.TextIndex indexes the plain text copied into the speller, so it addresses rtb's text
        /// directly. The caret is restored and clamped afterward. For example, with 10 characters
        /// and the caret at 8 selecting 2, deleting a 3-letter word leaves 7 characters, so the
        /// caret moves to 7 and the selection length becomes 0.
        /// </summary>
        private void spelling_DeletedWord(object sender, SpellingEventArgs e)
        {
            if (this == activeSpeller)
            {
                int start = rtb.SelectionStart;
                int len = rtb.SelectionLength;
                rtb.Select(e.TextIndex, e.Word.Length);
                rtb.SelectedText = "";
                if (start > rtb.Text.Length)
                    start = rtb.Text.Length;
                if ((start + len) > rtb.Text.Length)
                    len = 0;
                rtb.Select(start, len);
            }
        }

        /// <summary>
        /// Works like the deletion handler but writes the replacement word; the restored caret is
        /// clamped the same way.
        /// </summary>
        private void spelling_ReplacedWord(object sender, ReplaceWordEventArgs e)
        {
            if (this == activeSpeller)
            {
                int start = rtb.SelectionStart;
                int len = rtb.SelectionLength;
                rtb.Select(e.TextIndex, e.Word.Length);
                rtb.SelectedText = e.ReplacementWord;
                if (start > rtb.Text.Length)
                    start = rtb.Text.Length;
                if ((start + len) > rtb.Text.Length)
                    len = 0;
                rtb.Select(start, len);
            }
        }

        /// <summary>
        /// Each subscribed editor with AutoSave saves its own note when any check ends, not only
        /// the editor that started it.
        /// </summary>
        private void spelling_EndOfText(object sender, EventArgs e)
        {
            if (_autoSave)
            {
                SaveNote(false);
            }
            if (this == activeSpeller)
            {
                Console.WriteLine("EndOfText");
            }
        }

        /// <summary>
        /// Draws a sunken-looking frame, with dark top and left edges and white right and bottom
        /// edges; each pen is disposed after use.
        /// </summary>
        private void panelTrackBar_Paint(object sender, PaintEventArgs e)
        {
            Pen pen = new Pen(Settings.Default.ControlDarkColor);

            e.Graphics.DrawLine(pen, 0, 0, panelTrackBar.Width, 0);
            e.Graphics.DrawLine(pen, 0, 0, 0, panelTrackBar.Height);
            pen.Dispose();
            pen = new Pen(Color.White);
            e.Graphics.DrawLine(pen, panelTrackBar.Width - 1, 0, panelTrackBar.Width - 1, panelTrackBar.Height - 1);
            e.Graphics.DrawLine(pen, 0, panelTrackBar.Height - 1, panelTrackBar.Width - 1, panelTrackBar.Height - 1);
            pen.Dispose();
        }

        /// <summary>
        /// Track bar positions 0, 2 and 3 give 0.75, 1.5 and 2.0, and position 1 gives 1.0; the
        /// factor is saved to the settings.
        /// </summary>
        private void tbarZoomFactor_Scroll(object sender, EventArgs e)
        {
            float zf = 1.0f;
            if (tbarZoomFactor.Value == 0)
            {
                zf = 0.75f;
            }
            else if (tbarZoomFactor.Value == 2)
            {
                zf = 1.5f;
            }
            else if (tbarZoomFactor.Value == 3)
            {
                zf = 2.0f;
            }

            this.ChangeZoomFactor(zf, true);
        }

        /// <summary>
        /// Prints through a TextControl. The scratch box gets a title line, an optional data line
        /// in the smaller label size and two blank lines. The note's RTF is then pasted after them
        /// through the clipboard, whose earlier contents are restored afterward. Sizes follow the
        /// zoom position: 0 gives 12/8 points, 1 gives 14/10, 2 gives 16/12 and 3 gives 18/14.
        /// </summary>
        private void tsbPrint_Click(object sender, EventArgs e)
        {
            float fontSize = 12.0f;
            float fontSizeLabel = 8.0f;
            if (tbarZoomFactor.Value == 1)
            {
                fontSize = 14.0f;
                fontSizeLabel = 10.0f;
            }
            else if (tbarZoomFactor.Value == 2)
            {
                fontSize = 16.0f;
                fontSizeLabel = 12.0f;
            }
            else if (tbarZoomFactor.Value == 3)
            {
                fontSize = 18.0f;
                fontSizeLabel = 14.0f;
            }

            _hiddenRTB.Clear();
            _hiddenRTB.Font = new Font(rtb.Font.FontFamily.Name, fontSize);

            string title;
            string data;
            CreatePrintNoteTitle(out title, out data);   // Create Note title based on contents of note

            if (string.IsNullOrEmpty(data ))
            {
                _hiddenRTB.Text = new StringBuilder(title)
                    .AppendLine()
                    .AppendLine()
                    .ToString();
            }
            else
            {
                _hiddenRTB.Text = new StringBuilder(title)
                    .AppendLine()
                    .AppendLine(data)
                    .AppendLine()
                    .AppendLine()
                    .ToString();

                // Selects from the end of the title through the data line, so that span gets the
                // label font.
                _hiddenRTB.Select(title.Length, data.Length + 1);
                _hiddenRTB.SelectionFont = new Font(rtb.Font.FontFamily.Name, fontSizeLabel);
                _hiddenRTB.SelectionLength = 0;
            }

            _hiddenRTB.SelectionStart = _hiddenRTB.Text.Length;

            IDataObject savedClipboard = Clipboard.GetDataObject();

            Clipboard.SetText(rtb.Rtf, TextDataFormat.Rtf);
            _hiddenRTB.Paste();
            // The editor's font is renamed to Arial in the RTF font table.
            string rtfForPrinting = _hiddenRTB.Rtf.Replace(
                String.Format("\\fcharset0 {0};", rtb.Font.FontFamily.Name), 
                "\\fcharset0 Arial;");
            // RTF font sizes are in half-points, so a 10-point label becomes \fs20 in the
            // replacements below.
            fontSizeLabel = fontSizeLabel * 2; 
            rtfForPrinting = rtfForPrinting.Replace("\\fs17", "\\fs" + Convert.ToInt32(fontSizeLabel).ToString());
            rtfForPrinting = rtfForPrinting.Replace("\\fs20", "\\fs" + Convert.ToInt32(fontSizeLabel).ToString());
            // Puts back whatever the clipboard held before printing, or empties it if it held
            // nothing.
            if (savedClipboard != null)
                Clipboard.SetDataObject(savedClipboard);
            else
                Clipboard.Clear();

            TextControl tx = new TextControl();
            tx.CreateControl();
            tx.Load(rtfForPrinting, StringStreamType.RichTextFormat);
            tx.PageMargins = new PageMargins(100, 100, 100, 100);
            tx.Print(title);
            tx.Clear();
            tx.Dispose();
            _hiddenRTB.Clear();
        }

        /// <summary>
        /// Ctrl+Y and Ctrl+Z are caught at the command-key stage for the whole control and applied
        /// to rtb; returning true stops any further handling of the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN)
            {
                switch (keyData)
                {
                    case Keys.Control | Keys.Y:
                        rtb.Redo();
                        return true; // signal that we've processed this key
                    case Keys.Control | Keys.Z:
                        rtb.Undo();
                        return true; // signal that we've processed this key
                }
            }
            // run base implementation
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Builds the title and optional extra line for the print header by owner type. Facts are
        /// re-read from the database when a presenter exists, and the title names the relationship
        /// or person owning the fact, depending on the fact type's RelationshipOwned flag. Media
        /// uses its caption, or the file name when the caption is empty. Other owner types keep the
        /// general label and no data.
        /// </summary>
        private void CreatePrintNoteTitle(out string title, out string data)
        {
            title = GlobalStrings.NoteArtifactGeneralNoteLabel;
            data = String.Empty;

            if (_ownerType == NoteOwner.Person)
            {
                IPerson person = _owner as IPerson;                
                if (this.ActiveNote != null && this.ActiveNote.Type == NoteType.Research)
                {
                    title = String.Format(GlobalStrings.NotePrintPersonResearchFormat, person.ToString());
                }
                else
                {
                    title = String.Format(GlobalStrings.NotePrintPersonGeneralFormat, person.ToString());
                }
            }
            else if (_ownerType == NoteOwner.Fact || _ownerType == NoteOwner.FactInContext)
            {
                IFact fact = _owner as IFact;
                if (_presenter != null)
                {
                    fact = _presenter.DBManager.Facts.Get(fact.ID);
                }

                data = fact.ToString();

                if ((fact.Type.Info & FactTypeInfo.RelationshipOwned) == FactTypeInfo.RelationshipOwned)
                {
                    IRelationship relationship = (fact as IOwned).Owner as IRelationship;
                    title = String.Format(GlobalStrings.NotePrintFactFormat, fact.Type.Label, relationship.ToString());
                }
                else
                {
                    IPerson person = (fact as IOwned).Owner as IPerson;
                    title = String.Format(GlobalStrings.NotePrintFactFormat, fact.Type.Label, person.ToString());
                }
            }
            else if (_ownerType == NoteOwner.Relationship)
            {
                IRelationship relationship = _owner as IRelationship;

                title = String.Format(GlobalStrings.NotePrintRelationshipFormat, relationship.ToString());
            }
            else if (_ownerType == NoteOwner.Media)
            {
                IMedia media = _owner as IMedia;

                title = GlobalStrings.NotePrintMediaLabel;
                data = !String.IsNullOrEmpty(media.Caption) ? media.Caption : Path.GetFileName(media.Filename);
            }
            else if (_ownerType == NoteOwner.Source)
            {
                ICitation source = _owner as ICitation;

                title = GlobalStrings.NotePrintCitationLabel;
                data = source.ToString();
            }
            else if (_ownerType == NoteOwner.Place)
            {
                IPlace place = _owner as IPlace;

                title = String.Format(GlobalStrings.NotePrintPlaceFormat, place.ToString());
            }
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The presenter is disposed together with the editor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != _presenter)
                {
                    _presenter.Dispose();
                }
                // The speller is shared and outlives this editor, so the editor's handlers go.
                if (null != spelling)
                {
                    spelling.DeletedWord -= spelling_DeletedWord;
                    spelling.EndOfText -= spelling_EndOfText;
                    spelling.ReplacedWord -= spelling_ReplacedWord;
                    spelling.SuggestionForm.VisibleChanged -= SuggestionForm_VisibleChanged;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer setup. The save timer interval is 10,000 ms, and the zoom track bar runs from 0
        /// to 3 starting at 1, which matches a zoom factor of 1.0.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotesEditor));
            this.saveTimer = new System.Windows.Forms.Timer(this.components);
            this.lblSizeText = new System.Windows.Forms.Label();
            this.tipSize = new System.Windows.Forms.ToolTip(this.components);
            this.tbarZoomFactor = new System.Windows.Forms.TrackBar();
            this.lblSizeBarUsed = new System.Windows.Forms.Label();
            this.lblSizeBarBg = new System.Windows.Forms.Label();
            this.dlgColor = new System.Windows.Forms.ColorDialog();
            this.tsbPersonNote = new System.Windows.Forms.ToolStripButton();
            this.tsbResearchNote = new System.Windows.Forms.ToolStripButton();
            this.lblNoNotes = new System.Windows.Forms.Label();
            this.panelTrackBar = new System.Windows.Forms.Panel();
            this.panelSize = new System.Windows.Forms.Panel();
            this.lblNoNotesTitle = new System.Windows.Forms.Label();
            this.toolStrip1 = new FTM.Shared.Controls.ToolStripEx();
            this.tsbPrivate = new System.Windows.Forms.ToolStripButton();
            this.tsbBold = new System.Windows.Forms.ToolStripButton();
            this.tsbItalic = new System.Windows.Forms.ToolStripButton();
            this.tsbUnderline = new System.Windows.Forms.ToolStripButton();
            this.tsbBullets = new System.Windows.Forms.ToolStripButton();
            this.tsbSymbols = new System.Windows.Forms.ToolStripButton();
            this.tsbColor = new System.Windows.Forms.ToolStripButton();
            this.tsbSpellCheck = new System.Windows.Forms.ToolStripButton();
            this.tsbPrint = new System.Windows.Forms.ToolStripButton();
            this.rtb = new RichTextBoxEx();
            ((System.ComponentModel.ISupportInitialize)(this.tbarZoomFactor)).BeginInit();
            this.panelTrackBar.SuspendLayout();
            this.panelSize.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // saveTimer
            // 
            this.saveTimer.Interval = 10000;
            this.saveTimer.Tick += new System.EventHandler(this.saveTimer_Tick);
            // 
            // lblSizeText
            // 
            resources.ApplyResources(this.lblSizeText, "lblSizeText");
            this.lblSizeText.Name = "lblSizeText";
            // 
            // tbarZoomFactor
            // 
            resources.ApplyResources(this.tbarZoomFactor, "tbarZoomFactor");
            this.tbarZoomFactor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(220)))), ((int)(((byte)(238)))));
            this.tbarZoomFactor.LargeChange = 1;
            this.tbarZoomFactor.Maximum = 3;
            this.tbarZoomFactor.Name = "tbarZoomFactor";
            this.tbarZoomFactor.TickStyle = System.Windows.Forms.TickStyle.None;
            this.tipSize.SetToolTip(this.tbarZoomFactor, resources.GetString("tbarZoomFactor.ToolTip"));
            this.tbarZoomFactor.Value = 1;
            this.tbarZoomFactor.Scroll += new System.EventHandler(this.tbarZoomFactor_Scroll);
            // 
            // lblSizeBarUsed
            // 
            resources.ApplyResources(this.lblSizeBarUsed, "lblSizeBarUsed");
            this.lblSizeBarUsed.BackColor = System.Drawing.Color.Navy;
            this.lblSizeBarUsed.Name = "lblSizeBarUsed";
            // 
            // lblSizeBarBg
            // 
            resources.ApplyResources(this.lblSizeBarBg, "lblSizeBarBg");
            this.lblSizeBarBg.BackColor = System.Drawing.Color.White;
            this.lblSizeBarBg.Name = "lblSizeBarBg";
            // 
            // dlgColor
            // 
            this.dlgColor.SolidColorOnly = true;
            // 
            // tsbPersonNote
            // 
            this.tsbPersonNote.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbPersonNote, "tsbPersonNote");
            this.tsbPersonNote.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.tsbPersonNote.Name = "tsbPersonNote";
            this.tsbPersonNote.Click += new System.EventHandler(this.PersonResearchHandler);
            // 
            // tsbResearchNote
            // 
            this.tsbResearchNote.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbResearchNote, "tsbResearchNote");
            this.tsbResearchNote.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.tsbResearchNote.Name = "tsbResearchNote";
            this.tsbResearchNote.Click += new System.EventHandler(this.PersonResearchHandler);
            // 
            // lblNoNotes
            // 
            resources.ApplyResources(this.lblNoNotes, "lblNoNotes");
            this.lblNoNotes.ForeColor = System.Drawing.Color.DarkGray;
            this.lblNoNotes.Name = "lblNoNotes";
            this.lblNoNotes.Click += new System.EventHandler(this.lblNoNotes_Click);
            this.lblNoNotes.MouseEnter += new System.EventHandler(this.lblNoNotes_MouseEnter);
            this.lblNoNotes.MouseLeave += new System.EventHandler(this.lblNoNotes_MouseLeave);
            // 
            // panelTrackBar
            // 
            resources.ApplyResources(this.panelTrackBar, "panelTrackBar");
            this.panelTrackBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panelTrackBar.Controls.Add(this.tbarZoomFactor);
            this.panelTrackBar.Name = "panelTrackBar";
            this.panelTrackBar.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTrackBar_Paint);
            // 
            // panelSize
            // 
            resources.ApplyResources(this.panelSize, "panelSize");
            this.panelSize.BackColor = System.Drawing.SystemColors.Control;
            this.panelSize.Controls.Add(this.lblSizeText);
            this.panelSize.Controls.Add(this.lblSizeBarUsed);
            this.panelSize.Controls.Add(this.lblSizeBarBg);
            this.panelSize.Name = "panelSize";
            // 
            // lblNoNotesTitle
            // 
            resources.ApplyResources(this.lblNoNotesTitle, "lblNoNotesTitle");
            this.lblNoNotesTitle.AutoEllipsis = true;
            this.lblNoNotesTitle.ForeColor = System.Drawing.Color.DarkGray;
            this.lblNoNotesTitle.Name = "lblNoNotesTitle";
            this.lblNoNotesTitle.Click += new System.EventHandler(this.lblNoNotes_Click);
            this.lblNoNotesTitle.MouseEnter += new System.EventHandler(this.lblNoNotes_MouseEnter);
            this.lblNoNotesTitle.MouseLeave += new System.EventHandler(this.lblNoNotes_MouseLeave);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ClickThrough = true;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbPrivate,
            this.tsbBold,
            this.tsbItalic,
            this.tsbUnderline,
            this.tsbBullets,
            this.tsbSymbols,
            this.tsbColor,
            this.tsbSpellCheck,
            this.tsbPrint});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.SuppressHighlighting = false;
            this.toolStrip1.TabStop = true;
            // 
            // tsbPrivate
            // 
            this.tsbPrivate.CheckOnClick = true;
            this.tsbPrivate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbPrivate, "tsbPrivate");
            this.tsbPrivate.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.tsbPrivate.Name = "tsbPrivate";
            this.tsbPrivate.Click += new System.EventHandler(this.tsbPrivate_Click);
            // 
            // tsbBold
            // 
            this.tsbBold.CheckOnClick = true;
            this.tsbBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbBold, "tsbBold");
            this.tsbBold.Name = "tsbBold";
            this.tsbBold.Click += new System.EventHandler(this.tsbBold_Click);
            // 
            // tsbItalic
            // 
            this.tsbItalic.CheckOnClick = true;
            this.tsbItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbItalic, "tsbItalic");
            this.tsbItalic.Name = "tsbItalic";
            this.tsbItalic.Click += new System.EventHandler(this.tsbItalic_Click);
            // 
            // tsbUnderline
            // 
            this.tsbUnderline.CheckOnClick = true;
            this.tsbUnderline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbUnderline, "tsbUnderline");
            this.tsbUnderline.Name = "tsbUnderline";
            this.tsbUnderline.Click += new System.EventHandler(this.tsbUnderline_Click);
            // 
            // tsbBullets
            // 
            this.tsbBullets.CheckOnClick = true;
            this.tsbBullets.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbBullets, "tsbBullets");
            this.tsbBullets.Name = "tsbBullets";
            this.tsbBullets.Click += new System.EventHandler(this.tsbBullets_Click);
            // 
            // tsbSymbols
            // 
            this.tsbSymbols.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbSymbols, "tsbSymbols");
            this.tsbSymbols.Name = "tsbSymbols";
            this.tsbSymbols.Click += new System.EventHandler(this.tsbSymbols_Click);
            // 
            // tsbColor
            // 
            this.tsbColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.tsbColor, "tsbColor");
            this.tsbColor.Name = "tsbColor";
            this.tsbColor.Click += new System.EventHandler(this.tsbColor_Click);
            // 
            // tsbSpellCheck
            // 
            this.tsbSpellCheck.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbSpellCheck, "tsbSpellCheck");
            this.tsbSpellCheck.Name = "tsbSpellCheck";
            this.tsbSpellCheck.Click += new System.EventHandler(this.tsbSpellCheck_Click);
            // 
            // tsbPrint
            // 
            this.tsbPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbPrint, "tsbPrint");
            this.tsbPrint.Name = "tsbPrint";
            this.tsbPrint.Click += new System.EventHandler(this.tsbPrint_Click);
            // 
            // rtb
            // 
            this.rtb.AcceptsTab = true;
            this.rtb.AllowContextMenu = true;
            this.rtb.AllowMouseWheelZooming = false;
            this.rtb.AllowPasteDialog = true;
            resources.ApplyResources(this.rtb, "rtb");
            this.rtb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtb.DetectUrls = false;
            this.rtb.FTMClipboardFormatName = "FTMNote";
            this.rtb.HideSelection = false;
            this.rtb.Name = "rtb";
            this.rtb.PastePlainTextOnly = false;
            this.rtb.MouseClick += new System.Windows.Forms.MouseEventHandler(this.RTB_MouseClick);
            this.rtb.TextChanged += new System.EventHandler(this.RTB_TextChanged);
            this.rtb.Enter += new System.EventHandler(this.rtb_Enter);
            this.rtb.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.RTB_KeyPress);
            this.rtb.KeyUp += new System.Windows.Forms.KeyEventHandler(this.RTB_KeyUp);
            this.rtb.Leave += new System.EventHandler(this.RTB_Leave);
            this.rtb.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.RTB_PreviewKeyDown);
            // 
            // NotesEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.lblNoNotesTitle);
            this.Controls.Add(this.panelSize);
            this.Controls.Add(this.panelTrackBar);
            this.Controls.Add(this.lblNoNotes);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.rtb);
            this.Name = "NotesEditor";
            resources.ApplyResources(this, "$this");
            this.Enter += new System.EventHandler(this.NotesEditor_Enter);
            this.Leave += new System.EventHandler(this.NotesEditor_Leave);
            this.ParentChanged += new System.EventHandler(this.NotesEditor_ParentChanged);
            ((System.ComponentModel.ISupportInitialize)(this.tbarZoomFactor)).EndInit();
            this.panelTrackBar.ResumeLayout(false);
            this.panelSize.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Controls created in InitializeComponent; tsbPersonNote and tsbResearchNote stay off the
        /// toolbar until InitNotesEditor inserts them for Person owners.
        /// </summary>
        private System.Windows.Forms.ToolStripButton tsbSymbols;
        private System.Windows.Forms.ToolStripButton tsbColor;
        private System.Windows.Forms.ToolStripButton tsbUnderline;
        private System.Windows.Forms.ToolStripButton tsbBullets;
        private System.Windows.Forms.Timer saveTimer;
        private System.Windows.Forms.Label lblSizeText;
        private System.Windows.Forms.ToolTip tipSize;
        private System.Windows.Forms.Label lblSizeBarUsed;
        private System.Windows.Forms.Label lblSizeBarBg;
        private System.Windows.Forms.ToolStripButton tsbItalic;
        private FTM.Shared.Controls.ToolStripEx toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbPrivate;
        private System.Windows.Forms.ToolStripButton tsbBold;
        private System.Windows.Forms.ColorDialog dlgColor;
        private RichTextBoxEx rtb;
        private System.Windows.Forms.ToolStripButton tsbPersonNote;
        private System.Windows.Forms.ToolStripButton tsbResearchNote;
        private System.Windows.Forms.Label lblNoNotes;
        private System.Windows.Forms.ToolStripButton tsbSpellCheck;
        private System.Windows.Forms.Panel panelTrackBar;
        private System.Windows.Forms.TrackBar tbarZoomFactor;
        private System.Windows.Forms.Panel panelSize;
        private System.Windows.Forms.Label lblNoNotesTitle;
        private System.Windows.Forms.ToolStripButton tsbPrint;
    }
}
