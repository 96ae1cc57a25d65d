/*
 * Keeps SmartStory text fields in a TX Text Control document in step with genealogy data. Each
 * field's Name holds a serialized InsertableDataItem, and its visible text is rebuilt from the
 * data service for facts, people, relationships, citations, notes, sibling counts, child numbers
 * and ages. Citations are numbered through a static list shared by all instances. The numbers are
 * shown as superscript digits after fact text and listed in one field with ID -1, placed at the
 * end of the document. Historical weather text is attached to fact fields and cached in a static
 * dictionary keyed by fact; entries whose cached value is null are filled in asynchronously.
 * InitTextFields rebuilds all of this for a loaded document, InsertObject adds new content at the
 * caret, and UpdateFactField and the delete handler keep fields and the citation list current
 * afterward.
 */
namespace FTM.Shared.Controls.FullTextEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Windows.Interactivity;

    using FTM.Data;
    using FTM.Data.DB;
    using FTM.Data.InternalServices;
    using FTM.Data.NextDB;
    using FTM.Shared.Controls.SmartStory;
    using TaldaTor.Shared.Data;
    using FTM.UI.Common;

    using Microsoft.Practices.ObjectBuilder;

    using MyFamily.Shared;
    using MyFamily.Shared.Data;
    using MyFamily.Shared.HistoricalWeather;
    using MyFamily.Shared.Interfaces;

    using TXTextControl;

    using SDNDate = MyFamily.Shared.SDNDate;

    /// <summary>
    /// This class contains all the logic for adding or removing textfields and using
    /// them in the textcontrol.
    /// </summary>
    public class SmartStoryTextFieldHelper
    {
        #region Fields

        /// <summary>
        ///   The citationfield id, there can only be one citationfield in the document and this one has this id.
        /// </summary>
        private const int CITATIONFIELDID = -1;
        
        /// <summary>
        ///   The citations in the document.
        /// </summary>
        private static List<string> _citations;

        /// <summary>
        ///   A list of all historical weather facts in the document.
        /// </summary>
        private static IDictionary<FactID, string> _historicalWeatherFacts;

        //// We need a placeholder as a zero character space, we can't use an empty string because the 
        //// text field are, for some reason, being removed.
        private const string HistoricalWeatherPlaceHolder = "\u200B";

        /// <summary>
        /// Historical facts are loaded from the service on the first lookup in GetHistoricalFact
        /// and kept for the life of the process; every later lookup filters this same sequence.
        /// </summary>
        private static IEnumerable<IFact> _historicalFacts;

        /// <summary>
        ///   Defines if we are currently in a list to show insert new list markers correctly
        /// </summary>
        private bool _inList;

        /// <summary>
        ///   This needs to be kept for processing single manual entered spaces in the text
        /// </summary>
        private bool _lastItemWasTextField;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="SmartStoryTextFieldHelper" /> class.
        /// </summary>
        public SmartStoryTextFieldHelper()
        {
            // Both collections are static, so constructing any instance discards the citation
            // numbering and weather cache built up by every other instance.
            _citations = new List<string>();
            _historicalWeatherFacts = new Dictionary<FactID, string>();
        }

        #endregion

        #region Properties

        private static IFact GetHistoricalFact(string title)
        {
            if (_historicalFacts == null)
            {
                _historicalFacts = new FactServiceAgent().GetHistoricalFacts();
            }

            // Matches by Title against the ObjectId string passed in from GetTextFieldText, and
            // returns null when no historical fact has that title.
            return _historicalFacts.Where(fact => ((HistoricalFact)fact).Title == title).FirstOrDefault();
        }

        /// <summary>
        /// True only for the single document-wide citation list field, which always carries the
        /// fixed ID -1.
        /// </summary>
        public static bool IsCitationField(int id)
        {
            return id == CITATIONFIELDID;
        }

        /// <summary>
        /// Finds every run of digits and commas in the text and selects each one. Runs that sit at
        /// baseline 100, or that are matched while the input format is superscript, are collected,
        /// then deleted from the last match back to the first, so earlier deletions cannot shift
        /// the stored positions of later ones.
        /// </summary>
        private static void ClearSuperScripts(TextControl textControl)
        {
            //// We are going to make sure there are no footnote indexes left over from previous editing.
            //// In most cases, the following not only removes the leftover footnote indexes, but also removes
            //// the finalized footnote indexes.  This is really just a defensive move to ensure that even if
            //// a more complex scenario should arise where the leftover indexes linger, that they can pose no
            //// threat by being moved to another point in the document below.

            List<Tuple<int, int>> toDelete = new List<Tuple<int, int>>();

            var textToSearch = textControl.Text.Replace("\r", "");
            // Matches runs such as "2,3" or "12": one or more digits, each optionally followed by
            // commas.
            Regex regex = new Regex(@"(\d,*)+");
            for (var match = regex.Match(textToSearch); match.Success; match = match.NextMatch())
            {
                textControl.Select(match.Index, match.Length);
                Selection selection = textControl.Selection;
                // A match is skipped only when both tests fail, that is when its baseline is not
                // 100 and the input format is not superscript.
                if (selection.Baseline != 100 && textControl.InputFormat.Superscript != true)
                {
                    continue;
                }

                toDelete.Add(new Tuple<int, int>(selection.Start, selection.Text.Length));
            }

            toDelete.Reverse();
            foreach (var del in toDelete)
            {
                textControl.Select(del.Item1, del.Item2);
                textControl.Selection.Text = "";
            }
        }

        /// <summary>
        /// This function resets the textfields and the citations in the documents and reads out the entire text
        /// and renews all fields with new strings, this functionality was needed for not loosing the citation fields
        /// while copying them in the rich text editor.
        /// </summary>
        /// <param name="textControl">
        /// The text Control.
        /// </param>
        /// <param name="dataManager">
        /// The data Manager.
        /// </param>
        public void InitTextFields(TextControl textControl, IDataService dataManager)
        {
            // Without a data service or a field collection nothing happens, and the static
            // citation and weather state is left as it was.
            if (dataManager == null || textControl?.TextFields == null)
            {
                return;
            }

            // Citation numbering restarts from scratch and is rebuilt in field order, so the first
            // cited field gets number 1. The list field is removed here and recreated by
            // ReloadDocumentCitations at the end.
            _citations.Clear();
            if (textControl.TextFields.GetItem(CITATIONFIELDID) != null)
            {
                textControl.TextFields.Remove(textControl.TextFields.GetItem(CITATIONFIELDID), false);
            }

            // Old superscript numbers are stripped before the loop writes new ones, so stale
            // numbers cannot remain beside the regenerated ones.
            ClearSuperScripts(textControl);
            textControl.DocumentLinks?.Clear(false);

            // Emptied so that the loop below refills it only with weather-enabled facts that are
            // still in the document.
            _historicalWeatherFacts.Clear();

            // Fields with no Name are gathered here and removed after the loop, because removing
            // them inside the foreach would change the collection being enumerated.
            List<TextField> invalidFields = new List<TextField>();

            foreach (TextField tf in textControl.TextFields)
            {
                if (tf == null || tf.ID == CITATIONFIELDID)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(tf.Name))
                {
                    //// This is done for older documents where the ormatting information was stored in the text itself and not in the name
                    invalidFields.Add(tf);
                    continue;
                }

                InsertableDataItem insertObject = new InsertableDataItem();

                // This call fails if the string is not in correct format.
                insertObject.InitFromString(tf.Name);

                switch (insertObject.ObjectType)
                {
                    case SmartStoryObjectType.String:
                        {
                            // String items go through the RTF path, which selects the field's own
                            // range in the document and replaces its content.
                            SetFieldRtfText(textControl, dataManager, insertObject, tf);
                        }

                        break;
                    case SmartStoryObjectType.Fact:
                        {
                            // Citation ids are replaced by the fact's current citations before
                            // numbering, so citations added or removed in the data show up in the
                            // rebuilt superscripts.
                            insertObject = RefreshCitationIDs(insertObject, dataManager);
                            // A true result means the stored weather slice cannot be reused:
                            // either the item has no weather, or the fact's date and place hash no
                            // longer matches the hash saved in the field Name.
                            bool factHasBeenChanged = IsFactWithHWChanged(insertObject, dataManager);
                            string selectedHistoricalWeather = null;
                            
                            try
                            {
                                // Location and Length from the Name mark where
                                // SetHistoricalWeather put the weather inside the old field text.
                                // The slice is read back here, before tf.Text is overwritten
                                // below, and an out-of-range slice throws and is treated as no
                                // weather.
                                if (!factHasBeenChanged 
                                    && insertObject.Length > 0 && insertObject.Location < tf?.Text?.Length) 
                                {
                                    selectedHistoricalWeather = tf.Text.Substring(insertObject.Location, insertObject.Length);
                                }
                            }
                            catch
                            {
                                selectedHistoricalWeather = null;
                            }
                            
                            FactID factId;
                            // The cached value stays null when nothing could be reused, which
                            // makes ReloadDocumentHistoricalWeather fetch it again; an existing
                            // entry for the same fact keeps its earlier value.
                            if (TryGetHistoricalWeatherId(insertObject, out factId) 
                                && !_historicalWeatherFacts.ContainsKey(factId))
                            {
                                _historicalWeatherFacts.Add(factId, selectedHistoricalWeather);
                            }
                            string citationText = insertObject.citationIDs != null ? AddCitations(insertObject.citationIDs) : "";
                            // Field text becomes the formatted fact followed directly by the
                            // superscript numbers, for example "Born 1900" plus "1,2".
                            tf.Text = GetTextFieldText(dataManager, insertObject) + citationText;

                            if (citationText.Length > 0)
                            {
                                // Selects the trailing citation digits. A field at Start 11 with
                                // text "Born 19001,2" (length 12) and citation text "1,2" gives 11
                                // + 12 - 3 - 1 = 19, the zero-based position of its last three
                                // characters.
                                textControl.Selection = new Selection(
                                    tf.Start + tf.Length - citationText.Length - 1,
                                    citationText.Length) { FontSize = 120 };

                                if (textControl.InputFormat != null)
                                {
                                    textControl.InputFormat.Superscript = true;
                                }
                            }
                            
                            if (string.IsNullOrEmpty(selectedHistoricalWeather))
                            {
                                // Moves on to the next field; this fact shows no weather until the
                                // asynchronous reload supplies it for the null cache entry.
                                continue;
                            }

                            // Writing tf.Text above dropped the weather, so the reused slice is
                            // appended again and its Location in the Name is recalculated.
                            SetHistoricalWeather(tf, selectedHistoricalWeather);
                            break;
                        }

                    default:
                        tf.Text = GetTextFieldText(dataManager, insertObject);
                        break;
                }
            }

            //// Remove all text fields which has been identified as being old format first
            foreach (TextField tf in invalidFields)
            {
                try
                {
                    // A failed removal is ignored, so one field that cannot be removed does not
                    // stop the others.
                    textControl.TextFields.Remove(tf, true);
                }
                catch 
                {
                }
            }
            
            // Both reloads read the static state filled by the loop above, so they must run after
            // it. The weather reload returns at its first await and updates fields later.
            ReloadDocumentCitations(textControl, dataManager);
            ReloadDocumentHistoricalWeather(textControl, dataManager);
        }

        private bool IsFactWithHWChanged(InsertableDataItem item, IDataService dataManager)
        {
            if (!item.UseHistoricalWeather 
                || item.Length == 0 
                || string.IsNullOrEmpty(item.FactHash))
            {
                return true;
            }

            var fact = dataManager.Facts.Get(item.ObjectId);

            // The fact is hashed with the same platform standard that the item recorded, so the
            // result is comparable with the stored FactHash.
            var factHash = GetFactHash(
                fact, 
                item.UseMacintoshHash ? HashStandard.WriteandHash_Macintosh : HashStandard.WriteandHash_PC);

            return factHash != item.FactHash;
        }

        public static string GetFactHash(IFact fact, HashStandard hashStandard)
        {
            var date = string.Empty;
            var place = string.Empty;

            // Only facts backed by a BaseManaged23<IDbFact> record contribute date and place. Any
            // other fact hashes empty strings, and a missing record or place hashes null.
            if (fact is BaseManaged23<IDbFact> factInfo)
            {
                date = factInfo.Record?.Date;
                place = factInfo.Record?.Place?.Name;
            }

            return Utils.GenerateFactHash(date, place, hashStandard);
        }

        private static InsertableDataItem RefreshCitationIDs(InsertableDataItem item, IDataService dataManager)
        {
            // Only an item that already has a citation array is refreshed, so a fact inserted
            // without citations stays without them. The item is changed in place and also
            // returned.
            if(dataManager.Facts.Get(item.ObjectId) is IFact fact && item.citationIDs != null)
            {
                if (fact is ICitationContainer c)
                {
                    item.citationIDs = c.Citations.GetAll().Select(citation => citation.ID.ToString()).ToArray();
                }
            }

            return item;
        }

        #endregion

        #region Methods

        /// <summary>
        ///   The insert string data.
        /// </summary>
        /// <param name="textControl">
        ///   The text Control.
        /// </param>
        /// <param name="s">
        ///   The s.
        /// </param>
        /// <param name="blockInsert">If true then it won't add a space after inserting</param>
        private void InsertStringData(TextControl textControl, string s, bool blockInsert)
        {
            // Strings that contain an RTF header are loaded as formatted content at the selection;
            // the spacing and field-exit logic below applies only to plain text.
            if (s.Contains(@"\rtf1"))
            {
                textControl.Selection.Load(s, StringStreamType.RichTextFormat);
             }
            else
            {
                if (blockInsert)
                {
                    // With blockInsert, a space is put before text that does not begin with ',',
                    // ')', '.' or a newline when the selection ends with '.' or ')' or the
                    // previous item was a field. For example, "was born" after a name field
                    // becomes " was born".
                    if (!s.StartsWith(",") && !s.StartsWith(")") && !s.StartsWith(".") && !s.StartsWith("\n") &&
                        (textControl.Selection.Text.EndsWith(".") || textControl.Selection.Text.EndsWith(")") || _lastItemWasTextField))
                    {
                        s = " " + s.TrimStart(' ');
                    }
                }

                TextField activeTextField = textControl.TextFields.GetItem();
                // If the caret is inside a field, it is moved just past the field, so the text is
                // not added to the field's content.
                if (activeTextField != null)
                {
                    textControl.InputPosition = new InputPosition(activeTextField.Start + activeTextField.Length - 1, TextFieldPosition.OutsideTextField);
                }

                textControl.Selection.Text = s;
            }
        }

        private void InsertInsertableDataItem(TextControl textControl, IDataService dataManager, InsertableDataItem insertObject, bool blockInsert)
        {
            // The field's Name is the serialized item, so InitTextFields and UpdateFactField can
            // regenerate its text later. String items get their RTF text after the field is added;
            // other items get their text before.
            TextField field = new TextField();
            field.Name = insertObject.ToString();
            field.DoubledInputPosition = true;
            field.DoubleClickEvent = true;
            field.ShowActivated = true;

            switch (insertObject.ObjectType)
            {
                case SmartStoryObjectType.String:
                    // The add is tried a second time after the caret is adjusted again if the
                    // first attempt throws; a second failure propagates to the caller.
                    try
                    {
                        AdjustInputPositionForTextfield(textControl);
                        textControl.TextFields.Add(field);
                    }
                    catch
                    {
                        AdjustInputPositionForTextfield(textControl);
                        textControl.TextFields.Add(field);
                    }

                    // Text is written after the field is added because SetFieldRtfText selects the
                    // field's own range in the document.
                    SetFieldRtfText(textControl, dataManager, insertObject, field);
                    textControl.InputPosition = new InputPosition(field.Start + field.Length - 1, TextFieldPosition.OutsideTextField);
                    // A space is always typed after string fields, whatever the value of
                    // blockInsert.
                    textControl.Selection.Text = " ";
                    _lastItemWasTextField = true;
                    break;
                default:
                    {
                        // Numbering here also registers any new citation ids in the shared list,
                        // which fixes their numbers for later fields.
                        var citationText = insertObject.citationIDs == null ? "" : AddCitations(insertObject.citationIDs);

                        field.Text = GetTextFieldText(dataManager, insertObject) + citationText;

                        FactID factId;
                        if (TryGetHistoricalWeatherId(insertObject, out factId))
                        {
                            // When the fact produced no text, a space is typed at the caret before
                            // the weather is attached.
                            if (string.IsNullOrEmpty(field.Text))
                            {
                                textControl.Selection.Text = " ";
                            }

                            string historicalWeather;
                            // A fact already seen reuses its cached weather, or the placeholder
                            // while that value is still null or empty. A new fact gets the
                            // placeholder and a null entry, so ReloadDocumentHistoricalWeather
                            // will request it.
                            if (_historicalWeatherFacts.TryGetValue(factId, out historicalWeather))
                            {
                                SetHistoricalWeather(
                                    field,
                                    string.IsNullOrEmpty(historicalWeather) 
                                        ? HistoricalWeatherPlaceHolder 
                                        : historicalWeather);
                            }
                            else
                            {
                                SetHistoricalWeather(field, HistoricalWeatherPlaceHolder);
                                _historicalWeatherFacts.Add(factId, null);
                            }
                        }

                        // A field whose text is still empty is never added, and in that case the
                        // caret and the field flag are left unchanged.
                        if (string.IsNullOrEmpty(field.Text) == false)
                        {
                            try
                            {
                                // As with string fields, a failed add is retried once and a second
                                // failure propagates.
                                this.TryAdd(textControl, field, citationText);
                            }
                            catch
                            {
                                this.TryAdd(textControl, field, citationText);
                            }

                            // The caret is placed just outside the field end and superscript is
                            // switched off, since TryAdd may have turned it on for the citation
                            // digits.
                            textControl.InputPosition = new InputPosition(field.Start + field.Length - 1, TextFieldPosition.OutsideTextField);
                            textControl.InputFormat.Superscript = false;

                            if (!blockInsert)
                            {
                                textControl.Selection.Text = " ";
                            }

                            _lastItemWasTextField = true;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Adds the field at the adjusted caret, then selects its last superscripts.Length
        /// characters, resizes them and switches superscript on. The caller must switch superscript
        /// off again afterward.
        /// </summary>
        private void TryAdd(TextControl textControl, TextField tf, string superscripts)
        {
            AdjustInputPositionForTextfield(textControl);

            textControl.TextFields.Add(tf);

            if (superscripts.Length > 0)
            {
                textControl.Selection = new Selection(tf.Start + tf.Length - superscripts.Length - 1, superscripts.Length) { FontSize = 120 };

                textControl.InputFormat.Superscript = true;
            }
        }

        /// <summary>
        /// Inserts one piece of formatted content. Font and paragraph frame are applied to the
        /// selection first; then a string, a data item or a list control is inserted according to
        /// the runtime type of DataItem.
        /// </summary>
        public void InsertObject(TextControl textControl, IDataService dataManager, FormattableDataObject o, bool blockInsert)
        {
            // Insert rtf text or string. Apply font customization in case only a string will be inserted. 
            if (o.Font != null)
            {
                textControl.Selection.FontName = o.Font.Name;
                // Size is truncated to whole points before conversion to twips at 20 per point, so
                // 10.5 gives 10 * 20 = 200.
                textControl.Selection.FontSize = (int)o.Font.Size * 20;
                textControl.Selection.Bold = o.Font.Bold;
                textControl.Selection.Italic = o.Font.Italic;
            }

            // A frame change first ends the current paragraph with a newline, unless the current
            // frame equals the specific style value tested below, and then applies the new frame.
            if (textControl.Selection.ParagraphFormat.Frame != o.FrameStyle)
            {
                if (textControl.Selection.ParagraphFormat.Frame != (ParagraphFrameStyle)9371648)
                {
                    textControl.Selection.Text = "\n";
                }

                textControl.Selection.ParagraphFormat.Frame = o.FrameStyle;
            }

            switch (o.DataItem)
            {
                case string s:
                    InsertStringData(textControl, s, blockInsert);
                    // Resetting the flag after plain text means the next blockInsert string gets a
                    // leading space only when the selection ends with '.' or ')'.
                    _lastItemWasTextField = false;
                    break;

                case InsertableDataItem ds:
                    InsertInsertableDataItem(textControl, dataManager, ds, blockInsert);
                    break;

                case SmartStoryControlObject scControl:
                    switch (scControl.TypeOfControl)
                    {
                        case SmartStoryControlType.StartListFormat:
                            {
                                var listFormatNew = (ListFormat)scControl.ControlParameters;
                                textControl.Selection.ListFormat = listFormatNew;
                                // Numbering restarts only for the first list start after an
                                // EndList or after a new instance is created; later list starts
                                // continue the current numbering.
                                textControl.Selection.ListFormat.RestartNumbering = !_inList;
                                _inList = true;
                                break;
                            }


                        case SmartStoryControlType.EndList:
                            {
                                textControl.Selection.ListFormat.Type = ListType.None;
                                textControl.Selection.ParagraphFormat.LeftIndent = 0;
                                _inList = false;
                                break;
                            }

                    }

                    break;
            }
        }

        /// <summary>
        /// When the caret is inside a field, moves it out. For the citation list it goes just
        /// before the field, so new content stays above the list; for any other field it goes just
        /// past the end. With no active field the caret is left where it is.
        /// </summary>
        public void AdjustInputPositionForTextfield(TextControl textControl)
        {
            if (textControl.TextFields.GetItem() != null)
            {
                TextField activeTextField = textControl.TextFields.GetItem();

                if (activeTextField.ID == CITATIONFIELDID)
                {
                    textControl.InputPosition = new InputPosition(activeTextField.Start - 1);
                }
                else
                {
                    textControl.InputPosition = new InputPosition(activeTextField.Start + activeTextField.Length - 1, TextFieldPosition.OutsideTextField);
                }
            }
        }

        /// <summary>
        /// Returns the 1-based position of the person among their preferred parents' children, for
        /// example 3 for the third child. The result is -1 when there are no preferred parents or
        /// the person is not among the children.
        /// </summary>
        private static int GetChildNumber(IDataService dataManager, PersonID personID)
        {
            var children = GetSiblings(GetFamilyGroup(dataManager, personID))?.ToArray();

            var personNumber = -1;

            if (children != null)
            {
                for (var i = 0; i < children.Length; i++)
                {
                    var child = children[i];

                    if (child?.Person != null && 
                        child.Person.ID == personID)
                    {
                        personNumber = i + 1;
                        break;
                    }
                }
            }

            return personNumber;
        }

        /// <summary>
        /// Builds the display text for one item from current data; a missing record gives an empty
        /// string. Age has its own fallback text, and SiblingCount and ChildNumber always format a
        /// number.
        /// </summary>
        private static string GetTextFieldText(IDataService dataManager, InsertableDataItem insertObject)
        {
            string replacedText = "";
            switch (insertObject.ObjectType)
            {
                case SmartStoryObjectType.Fact:
                    {
                        IFact fact = dataManager.Facts.Get(insertObject.ObjectId);

                        if (fact != null)
                        {
                            string formatString = insertObject.FormatString;
                            // The custom sentence format provider switches to the fact type's own
                            // sentence format and ignores the stored format string.
                            if (insertObject.FormatProvider is PersonFormatUtilities.CustomFactSentenceFormatInfo)
                            {
                                formatString = fact.Type.SentenceFormat;
                            }

                            replacedText = GetText(fact, formatString, insertObject.FormatProvider);

                            if (insertObject.citationIDs != null)
                            {
                                // The returned numbers are discarded here; the call only adds
                                // unseen citation ids to the shared list.
                                AddCitations(insertObject.citationIDs);
                            }
                        }
                        else
                        {
                            // An id that is not found among the data's facts is looked up as the
                            // title of a historical fact instead.
                            var historicalFact = GetHistoricalFact(insertObject.ObjectId);

                            if (historicalFact != null)
                            {
                                replacedText = historicalFact.ToString(insertObject.FormatString, insertObject.FormatProvider);
                            }
                        }

                        break;
                    }

                case SmartStoryObjectType.Citation:
                    {
                        ICitation citation = dataManager.Citations.Get(insertObject.ObjectId);
                        if (citation != null)
                        {
                            replacedText = citation.ToString();
                        }

                        break;
                    }

                case SmartStoryObjectType.Note:
                    {
                        // Note ids are numeric, so ObjectId is parsed as an int here, and a
                        // non-numeric value throws.
                        INote note = dataManager.Notes.Get(int.Parse(insertObject.ObjectId));

                        if (note != null)
                        {
                            replacedText = note.Text;
                        }

                        break;
                    }

                case SmartStoryObjectType.PersonID:
                    {
                        IPerson person = dataManager.People.Get(insertObject.ObjectId);

                        // we need to calculate a new name
                        if (insertObject.FormatString.StartsWith("autoID"))
                        {
                            // The "autoID" prefix is stripped from the item itself, so later calls
                            // with the same item see the format string without it.
                            insertObject.FormatString = insertObject.FormatString.Replace("autoID", "");
                            if (person != null)
                            {
                                IFact f = person.Facts.GetPreferred(FactTypeID.Name);
                                if (f != null)
                                {
                                    replacedText = GetText(f, insertObject.FormatString, insertObject.FormatProvider);
                                }
                                else
                                {
                                    // A person with no preferred name fact is formatted through an
                                    // empty name fact attached to that person, so the same GetText
                                    // path is used either way.
                                    var record = new FactData(new FactTypeData(FactTypeID.Name));

                                    replacedText = GetText(new MyFamily.Shared.Data.Fact(person, record), insertObject.FormatString, insertObject.FormatProvider);
                                }
                            }
                        }
                        else
                        {
                            if (person != null)
                            {
                                replacedText = person.ToString(insertObject.FormatString, insertObject.FormatProvider);
                            }
                        }

                        break;
                    }

                case SmartStoryObjectType.RelationshipID:
                    {
                        IRelationship rel = dataManager.Relationships.Get(Convert.ToInt32(insertObject.ObjectId));

                        if (rel != null)
                        {
                            if (insertObject.FormatString.StartsWith("autoID"))
                            {
                                insertObject.FormatString = insertObject.FormatString.Replace("autoID", "");
                            }

                            IFact unionType = rel.Facts.GetPreferred(FactTypeID.UnionType);
                            if (unionType != null)
                            {
                                // A preferred union-type fact is formatted and returned directly;
                                // otherwise an empty union-type fact for the relationship is
                                // formatted.
                                return GetText(unionType, insertObject.FormatString, insertObject.FormatProvider);
                            }

                            var record = new FactData(new FactTypeData(FactTypeID.UnionType));

                            replacedText = GetText(
                                new MyFamily.Shared.Data.Fact(rel, record),
                                insertObject.FormatString,
                                insertObject.FormatProvider);
                        }

                        break;
                    }

                case SmartStoryObjectType.SiblingCount:
                    {
                        var family = GetFamilyGroup(dataManager, (PersonID)insertObject.ObjectId);
                        // A person without preferred parents has no known siblings.
                        var siblingCount = (GetSiblings(family)?.Count() ?? 1) - 1;

                        // For example, three children of the preferred parents give 3 - 1 = 2,
                        // formatted with the "W" cardinal format.
                        return siblingCount.ToCardinal("W");
                    }

                case SmartStoryObjectType.ChildNumber:
                    {
                        var childNumber = GetChildNumber(dataManager, (PersonID)insertObject.ObjectId);

                        // The -1 that GetChildNumber returns for an unknown position is passed to
                        // the ordinal formatter unchanged.
                        return new OrdinalNumberFormatInfo().Format("W", childNumber, null);
                    }

                case SmartStoryObjectType.Age:
                    {
                        // ObjectId holds two fact ids separated by a colon; "12:40" gives start
                        // fact 12 and end fact 40.
                        string[] ids = insertObject.ObjectId.Split(':');
                        return GetAge(dataManager, ids[0], ids[1]);
                    }
            }

            return replacedText;
        }

        private static string GetAge(IDataService dataManager, FactID startFactID, FactID endFactID)
        {
            // An Age is computed only when both facts and both dates exist. Any exception from the
            // date conversion or the calculation is swallowed and, like missing data, yields "age
            // unknown".
            IFact startFact = dataManager.Facts.Get(startFactID);
            IFact endFact = dataManager.Facts.Get(endFactID);
            Age age = null;
            try
            {
                if (startFact != null && endFact != null && startFact.Date != null && endFact.Date != null)
                {
                    // Computes of end is after start
                    age = new Age((SDNDate)startFact.Date, (SDNDate)endFact.Date);
                }
            }
            catch (System.Exception)
            {
            }

            return age != null ? age.ToString() : "age unknown";
        }

        private static string GetText(IFact fact, string formatString, IFormatProvider formatProvider)
        {
            // Format "d" gives only the fact date, with SuppressModifier set on a clone of the
            // default date format info; a fact without a date gives an empty string.
            if (formatString == "d")
            {
                var dateFormatInfo = (DateFormatInfo)DateFormatInfo.Default.Clone();
                dateFormatInfo.SuppressModifier = true;
                return fact.Date?.ToString(dateFormatInfo) ?? string.Empty;
            }
            else if (!string.IsNullOrEmpty(formatString))
            {
                return fact.ToString(formatString, formatProvider);
            }

            return fact.ToString();
        }

        private static void SetFieldRtfText(TextControl textControl, IDataService dataManager, InsertableDataItem item, TextField field)
        {
            // Field Start is one past the matching selection position, so this selects exactly the
            // field's current content, which is then replaced by regenerated RTF or plain text.
            textControl.Selection.Start = field.Start - 1;
            textControl.Selection.Length = field.Length;

            string replacedText = GetTextFieldText(dataManager, item);
            if (replacedText.Contains(@"\rtf1"))
            {
                // The last space-separated word of the plain text, such as "Ohio" from "born in
                // Ohio", marks where the real content ends inside the RTF.
                var plainReplacedText = RtfUtils.RtfToText(replacedText).TrimEnd('\r', '\n');
                var plainLastWord = plainReplacedText.LastIndexOf(' ') + 1;
                plainReplacedText = plainReplacedText.Substring(plainLastWord, plainReplacedText.Length - plainLastWord);

                using (var rtb = new RichTextBox())
                {
                    // The RTF is re-rendered through a RichTextBox with the control's font and the
                    // selection's colour, and the box's RTF output replaces the original string.
                    Utils.AppendTextToRtb(rtb, replacedText, textControl.Font, textControl.Selection.ForeColor);
                    replacedText = rtb.Rtf;

                    int lastPar = replacedText.LastIndexOf("\\pard", StringComparison.Ordinal);
                    // Every "\pard" found after the last occurrence of that word is removed, then
                    // the same is done for "\par". As a result, no paragraph marks follow the last
                    // word when the RTF is loaded into the field.
                    while (lastPar > replacedText.LastIndexOf(plainReplacedText, StringComparison.Ordinal))
                    {
                        //// Clean from last '\pard' if there is text beyond it, leave it only at the end
                        replacedText = replacedText.Remove(lastPar, 5);
                        lastPar = replacedText.LastIndexOf("\\pard", StringComparison.Ordinal);
                    }

                    lastPar = replacedText.LastIndexOf("\\par", StringComparison.Ordinal);
                    while (lastPar > replacedText.LastIndexOf(plainReplacedText, StringComparison.Ordinal))
                    {
                        //// Clean from last '\par' if there is text beyond it, leave it only at the end
                        replacedText = replacedText.Remove(lastPar, 4);
                        lastPar = replacedText.LastIndexOf("\\par", StringComparison.Ordinal);
                    }
                }

                textControl.Selection.Load(replacedText, StringStreamType.RichTextFormat);
            }
            else
            {
                textControl.Selection.Text = replacedText;
            }
        }

        private static string AddCitations(IEnumerable<string> citationIDs)
        {
            // Turns citation ids into superscript numbers. A registered id keeps its 1-based
            // index, and an unseen id is appended and gets the next number.
            if (citationIDs == null)
            {
                return "";
            }

            string result = "";
            foreach (string id in citationIDs)
            {
                if (_citations.Contains(id))
                {
                    // With "a" and "b" registered, ids "b" and "c" give "2," and then "3," (which
                    // also adds "c"), and the result is trimmed to "2,3".
                    result += (_citations.IndexOf(id) + 1) + ",";
                }
                else
                {
                    result += (_citations.Count + 1) + ",";
                    _citations.Add(id);
                }
            }

            return result.TrimEnd(',');
        }

        /// <summary>
        /// The reload document citations.
        /// </summary>
        public static void ReloadDocumentCitations(TextControl textControl, IDataService dataManager)
        {
            // The list is reset when no fields remain, or when the only field left is the citation
            // list itself.
            if (textControl.TextFields.Count <= 1 && textControl.TextFields.GetItem(CITATIONFIELDID) != null
                || textControl.TextFields.Count == 0)
            {
                _citations.Clear();
            }

            // The caret position is saved because adding the list field moves the caret to the end
            // of the text; it is restored at the end.
            var currentTextPosition = textControl.InputPosition.TextPosition;
            TextField citationField = GetCitationField(textControl);

            // With no citations the list field is removed and the method returns, leaving the
            // caret unchanged.
            if (_citations.Count <= 0)
            {
                //// Last field was removed
                textControl.TextFields.Remove(citationField, false);
                return;
            }

            StringBuilder citationDisplayText = new StringBuilder();
            citationDisplayText.Append(GlobalStrings.Citations);

            // Entries are numbered by their index in the shared list, which matches the
            // superscript numbers from AddCitations, and RTF citation text is converted to plain
            // text.
            for (int i = 0; i < _citations.Count; i++)
            {
                // A citation deleted from the data keeps its number, with no text.
                ICitation citation = dataManager.Citations.Get(_citations[i]);
                citationDisplayText.Append($"{i + 1} {RtfUtils.RtfToText(citation?.ToString())}\n");
            }

            citationField.Text = citationDisplayText.ToString();
            // A new list field is added only once, at the very end of the document.
            if (textControl.TextFields.GetItem(CITATIONFIELDID) == null)
            {
                textControl.InputPosition = new InputPosition(textControl.Text.Length);
                textControl.TextFields.Add(citationField);
            }

            textControl.InputPosition = new InputPosition(currentTextPosition);
        }

        private static TextField GetCitationField(TextControl textControl)
        {
            // Returns the existing list field, or a new field with ID -1 that is not yet in the
            // document; the caller decides whether to add it.
            var citationField = textControl.TextFields.GetItem(CITATIONFIELDID);
            if (citationField == null)
            {
                citationField = new TextField();
                citationField.ID = CITATIONFIELDID;
                citationField.ShowActivated = true; 
                citationField.DoubledInputPosition = true;
            }

            return citationField;
        }

        /// <summary>
        /// Drops each given id from the shared list when no remaining non-list field still cites
        /// it; ids still cited elsewhere keep their entry. A removal shifts the index, and so the
        /// number, of every later entry.
        /// </summary>
        private static void RemoveCitationsIfPossible(TextControl textControl, IEnumerable<string> citationIDs)
        {
            List<string> currentListOfCitationIDs = new List<string>();

            
            foreach (TextField textField in textControl.TextFields)
            {
                if (textField.ID == CITATIONFIELDID)
                {
                    continue;
                }

                InsertableDataItem item = new InsertableDataItem();
                item.InitFromString(textField.Name);
                if (item.citationIDs != null)
                {
                    currentListOfCitationIDs.AddRange(item.citationIDs);
                }
            }

            foreach (string citId in citationIDs)
            {
                if (currentListOfCitationIDs.Count(id => citId == id) == 0)
                {
                    _citations.Remove(citId);
                }
            }
        }

        /// <summary>
        /// Updates all the historical weather data in smartstory. In case the user decides to select
        /// a different state, therefore a different historical weather, we need to update it by quering 
        /// all of the relevant fields in smartstory.  
        /// </summary>
        public static async void ReloadDocumentHistoricalWeather(TextControl textControl, IDataService dataManager)
        {
            // Without a data service or any cached weather facts there is nothing to refresh.
            // Being async void, the method returns to its caller at the first await, and the
            // fields below are updated when the service response arrives.
            if (dataManager == null || _historicalWeatherFacts.IsNullOrEmpty())
            {
                return;
            }

            // Only facts whose cached value is still null are requested; facts with reused or
            // placeholder-free values are left out.
            var refreshedWeathers = await new HistoricalWeatherServiceAgent().GetHistoricalWeather(
                _historicalWeatherFacts.Where(x => x.Value == null).Select(x => x.Key));
            foreach (var response in refreshedWeathers)
            {
                var historicalWeather = GetStringValueFromResponse(response);
                if (historicalWeather == null)
                {
                    // If we don't have any information about this fact just skip it.
                    continue;
                }

                // Fields are matched by the fact id in their Name without checking the weather
                // flag, so every field for that fact receives the new text.
                var textFields = textControl.TextFields.
                    Where(x => TryGetHistoricalWeatherId(x.Name, out var factId, checkForUseHistoricalWeatherFlag: false) 
                            && factId == response.FactId)
                    .ToList();

                foreach (var textField in textFields)
                {
                    // An empty result (NoData) replaces field text only when it is empty or the
                    // placeholder; longer text is left as it is.
                    SetHistoricalWeather(textField, historicalWeather);
                }
            }
        }

        /// <summary>
        /// Gets historical weather from response as a string. Can return null when report was not generated yet,
        /// empty string when there no historical data for fact/date. 
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static string GetStringValueFromResponse(IHistoricalWeatherResponse response)
        {
            switch (response.Status)
            {
                case HistoricalWeatherStatus.Generated:
                    return response.HistoricalWeather;

                case HistoricalWeatherStatus.NoData:
                    return string.Empty;

                case HistoricalWeatherStatus.NotGenerated:
                default:
                    return null;
            }
        }

        private static bool TryGetHistoricalWeatherId(string fieldName, out FactID factId, bool checkForUseHistoricalWeatherFlag = true)
        {
            // Parses a field Name into an item so the check can run on fields taken straight from
            // the document.
            var item = new InsertableDataItem();
            item.InitFromString(fieldName);

            return TryGetHistoricalWeatherId(item, out factId, checkForUseHistoricalWeatherFlag);
        }

        private static bool TryGetHistoricalWeatherId(InsertableDataItem item, out FactID factId, bool checkForUseHistoricalWeatherFlag = true)
        {
            // Succeeds only for Fact items with a numeric ObjectId and a FactHash other than the
            // empty string, and, unless the flag check is turned off, with weather enabled.
            // Otherwise factId is set to the default value.
            if (item.ObjectType == SmartStoryObjectType.Fact 
                && (!checkForUseHistoricalWeatherFlag || item.UseHistoricalWeather)
                && item.FactHash != string.Empty
                && int.TryParse(item.ObjectId, out var itemFactId))
            {
                factId = itemFactId;
                return true;
            }

            factId = default(FactID);
            return false;
        }

        /// <summary>
        /// Puts weather at the end of the field text and records its position in the field Name;
        /// InitTextFields later uses that position to cut the same text back out.
        /// </summary>
        private static void SetHistoricalWeather(TextField textField, string historicalWeather)
        {
            if (textField == null || historicalWeather == null)
            {
                return;
            }

            var previousTextLength = textField.Text.Length;

            // Empty or placeholder text is replaced outright. Otherwise only weather containing
            // visible characters is added, taking the place of a trailing placeholder or appended
            // after a sentence break.
            if (string.IsNullOrEmpty(textField.Text) || textField.Text == HistoricalWeatherPlaceHolder)
            {
                textField.Text = historicalWeather;
            }
            else if (!string.IsNullOrWhiteSpace(historicalWeather))
            {
                if (textField.Text.EndsWith(HistoricalWeatherPlaceHolder))
                {
                    textField.Text = textField.Text.Substring(0, textField.Text.Length - HistoricalWeatherPlaceHolder.Length) + historicalWeather;
                }
                else
                {
                    textField.Text = textField.Text + (textField.Text.EndsWith(".") ? " " : ". ") + historicalWeather;
                }
            }

            // The Name is rewritten only when the length changed. For example, "Born 1900" plus
            // "Sunny." becomes "Born 1900. Sunny." (17 characters), giving Length 6 and Location
            // 17 - 6 = 11.
            if (previousTextLength != textField.Text.Length)
            {
                var item = new InsertableDataItem();
                item.InitFromString(textField.Name);
                item.Length = historicalWeather.Length;
                // When the weather makes up the whole text, as after the placeholder is replaced,
                // Location is 0.
                if (textField.Text.Length == historicalWeather.Length)
                {
                    item.Location = 0;
                }
                else
                {
                    item.Location = textField.Text.Length - item.Length;
                }

                textField.Name = item.ToString();
            }
        }

        /// <summary>
        /// This method updated a specific text field content. This is required
        /// for example when a person name is changed. Because only the file IDs are stored
        /// in the textfield text the text would still contain the old names.
        /// </summary>
        /// <param name="textControl">
        /// The destination Text Control.
        /// </param>
        /// <param name="dataManager">
        /// The data Manager.
        /// </param>
        /// <param name="factID">
        /// The fact ID.
        /// </param>
        internal void UpdateFactField(TextControl textControl, IDataService dataManager, FactID factID)
        {
            if (textControl.TextFields == null)
            {
                return;
            }

            foreach (TextField tf in textControl.TextFields)
            {
                InsertableDataItem item = new InsertableDataItem();
                item.InitFromString(tf.Name);

                // Refreshes fields whose item id equals the fact id, and every PersonID field
                // whatever its id. String and citation items go through the RTF path; all others
                // get plain text.
                if (item.ObjectId == factID.ToString() || item.ObjectType == SmartStoryObjectType.PersonID)
                {
                    if (item.ObjectType == SmartStoryObjectType.String || item.ObjectType == SmartStoryObjectType.Citation)
                    {
                        SetFieldRtfText(textControl, dataManager, item, tf);
                    }
                    else
                    {
                        tf.Text = GetTextFieldText(dataManager, item);
                    }
                }
            }
        }


        /// <summary>
        /// Lets Delete and Backspace remove a field as a whole and blocks other editing keys inside
        /// fields. Returns true for a non-navigation key while the caret is in a field; Delete and
        /// Backspace with no image selected return true only for the citation list, and false after
        /// doing their own removal.
        /// </summary>
        internal bool HandleTextFieldsOnDeleteAndBackspace(TextControl textControl, IDataService dataManager, Keys keyData)
        {
            // Handle delete of whole textfield with all text inside
            if (keyData == Keys.Delete || keyData == Keys.Back)
            {
                if (textControl.Images.GetItem() == null)
                {
                    TextField currentField = null;
                    foreach (TextField tf in textControl.TextFields)
                    {
                        // Delete looks for a field starting right after the caret, Backspace for
                        // one ending at it. For example, caret position 9 matches a field with
                        // Start 10 for Delete, or one with Start + Length = 10 for Backspace.
                        if (keyData == Keys.Delete && tf.Start == textControl.InputPosition.TextPosition + 1)
                        {
                            currentField = tf;
                        }

                        if (keyData == Keys.Back && tf.Start + tf.Length == textControl.InputPosition.TextPosition + 1)
                        {
                            currentField = tf;
                        }

                        if (currentField != null)
                        {
                            break;
                        }
                    }

                    var needReload = false;
                    if (textControl.Selection.Length > 0)
                    {
                        //// Don't use the TextFields directly to modify the collection while enumerating it
                        TextField[] fields = new TextField[textControl.TextFields.Count];
                        textControl.TextFields.CopyTo(fields, 0);
                        var currentlyExistingCitations = new HashSet<string>();
                        foreach (TextField tf in fields)
                        {
                            // A field counts as affected when its range overlaps or touches the
                            // selected range.
                            if (tf.Start + tf.Length >= textControl.Selection.Start
                                && tf.Start <= textControl.Selection.Start + textControl.Selection.Length)
                            {
                                InsertableDataItem item = new InsertableDataItem();
                                item.InitFromString(tf.Name);
                                if (item.citationIDs != null)
                                {
                                    foreach (var idString in item.citationIDs)
                                    {
                                        currentlyExistingCitations.Add(idString);
                                    }
                                }

                                needReload = true;
                            }
                        }

                        // The selection is deleted before the ids are checked, so only fields
                        // still in the document count as citing them.
                        textControl.Selection.Text = "";
                        
                        RemoveCitationsIfPossible(textControl, currentlyExistingCitations);
                    }
                    else if (textControl.TextFields.GetItem() != null || currentField != null)
                    {
                        // remove field
                        TextField currentActiveTextField = currentField ?? textControl.TextFields.GetItem();

                        // The citation list cannot be deleted by these keys; true is returned
                        // because Delete and Backspace are not navigation keys.
                        if (currentActiveTextField.ID == CITATIONFIELDID)
                        {
                            if (IsKeyAllowed(keyData))
                            {
                                return false;    
                            }
                            
                            return true;
                        }

                        // recover citations helper for removing only unused citations
                        InsertableDataItem item = new InsertableDataItem();
                        // The field's citation ids are read before it is removed;
                        // RemoveCitationsIfPossible then scans only the fields that remain.
                        item.InitFromString(currentActiveTextField.Name);
                        List<string> citationIDs = new List<string>();
                        if (item.citationIDs != null)
                        {
                            citationIDs.AddRange(item.citationIDs);
                        }

                        textControl.TextFields.Remove(currentActiveTextField);

                        RemoveCitationsIfPossible(textControl, citationIDs);

                        needReload = true;
                    }

                    if (needReload)
                    {
                        // The list is rebuilt after any removal so that dropped citations
                        // disappear from it.
                        ReloadDocumentCitations(textControl, dataManager);
                    }

                    return false;
                }
            }

            // For other keys, or when an image is selected, a caret inside a field blocks every
            // key except the navigation keys.
            if (textControl.TextFields.GetItem() != null)
            {
                if (IsKeyAllowed(keyData))
                {
                    return false;
                }
                
                return true;
            }

            return false;
        }

        private static bool IsKeyAllowed(Keys key)
        {
            // Only the arrow keys, Home, End, Page Up (Prior) and Page Down (Next) count as
            // navigation.
            var allowedKeys = new List<Keys>
                                     {
                                         Keys.Down, Keys.Left, Keys.Right, Keys.Up, Keys.Home, Keys.End, Keys.Prior,
                                         Keys.Next
                                     };
            return allowedKeys.Contains(key);
        }

        private static IEnumerable<IChild> GetSiblings(IRelationship parentRelationship)
        {
            // Returns null when there is no relationship, which callers treat as having no
            // children.
            return parentRelationship?.GetChildren(true);
        }

        private static IRelationship GetFamilyGroup(IDataService dataService, PersonID personID)
        {
            // Null when the person is not found or has no preferred parents.
            return dataService.People.Get(personID)?.GetPreferredParents();
        }

        #endregion
    }
}
