/*
 * Tests SmartStoryTextFieldHelper on a TextControl document. Data items such as facts, people,
 * relationships, ages and sibling counts become text fields whose text comes from a small
 * DataService built in the constructor. Citations appear as superscript numbers, and
 * ReloadDocumentCitations or InitTextFields keep a "Citations" list field with ID -1 at the end of
 * the document and renumber it when fields go. The tests insert items with Insert, then compare
 * the field texts and the whole document text. Further tests cover the guard on keys pressed in or
 * next to fields, the string round trip of InsertableDataItem, and the conversions of FactID and
 * PersonID.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared.Controls.FullTextEditor;
using FTM.Shared.Controls.SmartStory;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using TXTextControl;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class SmartStoryTests
    {
        /// <summary>
        /// The owner name and the fact's place fill these placeholders.
        /// </summary>
        private const string BirthFormat = "{owner} was born in {place}.";

        /// <summary>
        /// A format provider of the host's own.
        /// </summary>
        private sealed class HostFormat : IFormatProvider
        {
            /// <summary>
            /// Returns null for every type; only its type has to survive the round trip.
            /// </summary>
            public object GetFormat(Type formatType) => null;
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty document
        /// and fresh data.
        /// </summary>
        private readonly SmartStoryTextFieldHelper _helper = new SmartStoryTextFieldHelper();
        private readonly TextControl _story = new TextControl();
        private readonly DataService _data = new DataService();
        private readonly Fact _birth;

        /// <summary>
        /// John is the second of three children; his birth cites the census (10) and the parish
        /// register (11), his baptism the register (11) and a letter (12).
        /// </summary>
        public SmartStoryTests()
        {
            // The union fact, 3, supplies the "Marriage" label that the relationship item expects.
            var parents = new Relationship("Smith family") { UnionType = new Fact(3, "Marriage", null) };
            var john = new Person("John Smith", "P1") { Parents = parents };
            // Only John gets Parents, so John has two siblings and is the second child, while
            // Mary's sibling count comes out as zero.
            var people = new[] { new Person("Mary Smith", "P2"), john, new Person("Anne Smith", "P3") };
            parents.Children.AddRange(people.Select(p => new Child { Person = p }));
            john.Preferred[FactTypeID.Name] = new Fact(1, "Name", john);
            _birth = new Fact(2, "Birth", john) { Date = new FactDate(new DateTime(1901, 1, 1)), PlaceName = "Leeds" };
            // Death 4 falls ten years after birth 2, so the age item "2:4" reads "10 years".
            var death = new Fact(4, "Death", john) { Date = new FactDate(new DateTime(1911, 3, 13)) };
            var baptism = new Fact(5, "Baptism", john) { PlaceName = "Leeds" };
            var citations = new[] { new Citation("Census 1901", 10), new Citation("Parish register", 11), new Citation("Letter", 12) };
            _birth.Cited.AddRange(citations.Take(2));
            baptism.Cited.AddRange(citations.Skip(1));
            foreach (var person in people)
            {
                _data.PersonList[person.ID] = person;
            }
            foreach (var fact in new[] { (Fact)john.Preferred[FactTypeID.Name], _birth, (Fact)parents.UnionType, death, baptism })
            {
                _data.FactList[fact.ID] = fact;
            }
            foreach (var citation in citations)
            {
                // The citation list is keyed by the ID as a string.
                _data.CitationList[citation.ID.ToString()] = citation;
            }
            _data.RelationshipList[7] = parents;
        }

        private static InsertableDataItem Item(SmartStoryObjectType type, string id, string format, params string[] citations)
        {
            // No citation IDs becomes null instead of an empty array.
            return new InsertableDataItem { ObjectType = type, ObjectId = id, FormatString = format, citationIDs = citations.Length == 0 ? null : citations };
        }

        private void Insert(object item, bool blockInsert = false)
        {
            // The item is either a plain string or an InsertableDataItem.
            _helper.InsertObject(_story, _data, new FormattableDataObject { DataItem = item }, blockInsert);
        }

        private string[] FieldTexts() => _story.TextFields.Select(f => f.Text).ToArray();

        private bool IsSuperscript(string before, string text)
        {
            // Selects text inside the first occurrence of before followed by text. A baseline of
            // 100 is what counts as superscript here.
            _story.Select(_story.Text.IndexOf(before + text, StringComparison.Ordinal) + before.Length, text.Length);
            return _story.Selection.Baseline == 100;
        }

        private bool Key(TextField field, bool after, Keys key)
        {
            // Places the caret just before the field, at Start less one, or just after it by
            // adding the field's Length. The result says whether the helper handled the key.
            _story.InputPosition = new InputPosition(field.Start - 1 + (after ? field.Length : 0));
            return _helper.HandleTextFieldsOnDeleteAndBackspace(_story, _data, key);
        }

        [Fact]
        public void InsertObject_GivesEachItemItsTextAndReloadAppendsTheCitationList()
        {
            Insert("Story: ");
            Insert(Item(SmartStoryObjectType.Fact, "2", BirthFormat, "10", "11"));
            Insert(Item(SmartStoryObjectType.Fact, "4", "{owner} died."), blockInsert: true);
            Insert(Item(SmartStoryObjectType.PersonID, "P1", "autoID{owner}"));
            Insert(Item(SmartStoryObjectType.PersonID, "P1", "S"));
            Insert(Item(SmartStoryObjectType.RelationshipID, "7", "autoID{label}"));
            Insert(Item(SmartStoryObjectType.Age, "2:4", null));
            Insert(Item(SmartStoryObjectType.SiblingCount, "P1", null));
            Insert(Item(SmartStoryObjectType.ChildNumber, "P1", null));
            Insert(Item(SmartStoryObjectType.SiblingCount, "P2", null));
            SmartStoryTextFieldHelper.ReloadDocumentCitations(_story, _data);

            // Names: "S" gives the surname, "autoID{owner}" the full name, "autoID{label}" the
            // union type. The citation list is added last by the reload.
            Assert.Equal(new[] { "John Smith was born in Leeds.1,2", "John Smith died.", "John Smith", "Smith", "Marriage", "10 years", "two", "second", "zero", "Citations\n1 Census 1901\n2 Parish register\n" }, FieldTexts());
            // Ordinary inserts are followed by a space; the block insert of "died." is not.
            Assert.StartsWith("Story: John Smith was born in Leeds.1,2 John Smith died.John Smith Smith ", _story.Text);
            Assert.True(IsSuperscript("Leeds.", "1,2"));
            // The superscript numbers have font size 120.
            Assert.Equal(120, _story.Selection.FontSize);
            Assert.False(IsSuperscript("1,2", " "));
            Assert.Equal(-1, _story.TextFields.Last().ID);
            Assert.EndsWith(_story.TextFields.Last().Text, _story.Text);

            // A string dropped inside a field goes right after it.
            _story.InputPosition = new InputPosition(_story.TextFields.First().Start + 2);
            // The inserted string begins with its own space and lands between "1,2" and the space
            // that follows the field.
            Insert(" (b. 1901)");
            Assert.StartsWith("Story: John Smith was born in Leeds.1,2 (b. 1901) John Smith died.", _story.Text);
        }

        [Fact]
        public void SharedCitationsKeepTheirNumberAndRemovedOnesAreRenumbered()
        {
            Insert(Item(SmartStoryObjectType.Fact, "2", BirthFormat, "10", "11"));
            Insert(Item(SmartStoryObjectType.Fact, "5", "Baptised in {place}.", "11", "12"));
            SmartStoryTextFieldHelper.ReloadDocumentCitations(_story, _data);
            // Citation 11 is shared, so it keeps number 2 in the second fact, and 12 gets the next
            // number, 3.
            Assert.Equal("Baptised in Leeds.2,3", FieldTexts()[1]);
            Assert.Equal("Citations\n1 Census 1901\n2 Parish register\n3 Letter\n", FieldTexts()[2]);

            _story.TextFields.Remove(_story.TextFields.First());
            // After the first fact is removed, the shared citations are renumbered from 1 and the
            // census entry drops out of the list.
            _helper.InitTextFields(_story, _data);

            Assert.Equal(new[] { "Baptised in Leeds.1,2", "Citations\n1 Parish register\n2 Letter\n" }, FieldTexts());

            // A citation deleted from the data keeps its number with no text.
            _data.CitationList.Remove("12");
            SmartStoryTextFieldHelper.ReloadDocumentCitations(_story, _data);
            Assert.Equal("Citations\n1 Parish register\n2 \n", FieldTexts()[1]);
        }

        [Fact]
        public void InitTextFields_RenewsFieldsAndDropsStraySuperscriptsAndOldFields()
        {
            Insert("Story: ");
            Insert(Item(SmartStoryObjectType.Fact, "2", BirthFormat, "10", "11"));
            SmartStoryTextFieldHelper.ReloadDocumentCitations(_story, _data);
            _story.InputPosition = new InputPosition(0);
            // A stray superscript "7" with no field behind it; the renewal must remove it.
            _story.Selection.Text = "7";
            _story.Select(0, 1);
            _story.InputFormat.Superscript = true;
            _story.InputPosition = new InputPosition(1);
            // A field the helper did not create. After the renewal its text stays in the document
            // but it is no longer a field.
            _story.TextFields.Add(new TextField { Text = "Old note. " });

            _birth.PlaceName = "York";
            // The renewal picks up both data changes: the new place and a single remaining
            // citation, renumbered 1.
            _birth.Cited.RemoveAt(0);
            _helper.InitTextFields(_story, _data);

            Assert.StartsWith("Old note. Story: John Smith was born in York.1 ", _story.Text);
            Assert.Equal(new[] { "John Smith was born in York.1", "Citations\n1 Parish register\n" }, FieldTexts());
            Assert.True(IsSuperscript("York.", "1") && !IsSuperscript("", "York."));
        }

        [Fact]
        public void UpdateFactField_RenewsThatFactAndPersonNames()
        {
            Insert(Item(SmartStoryObjectType.PersonID, "P1", "F"));
            Insert(Item(SmartStoryObjectType.Fact, "2", "Born in {place}."));
            Insert(Item(SmartStoryObjectType.Fact, "5", "Baptised in {place}."));

            _data.PersonList["P1"] = new Person("Jack Smith", "P1");
            _birth.PlaceName = "York";
            ((Fact)_data.FactList[5]).PlaceName = "York";
            // Renews fact 2 and the person name fields. Fact 5 keeps "Leeds" although its data now
            // says York.
            _helper.UpdateFactField(_story, _data, 2);

            Assert.Equal(new[] { "Jack Smith", "Born in York.", "Baptised in Leeds." }, FieldTexts());
            Assert.Equal("Jack Smith Born in York. Baptised in Leeds. ", _story.Text);
        }

        [Fact]
        public void HistoricalWeather_PlaceholderIsReplacedByTheServiceAnswer()
        {
            Insert("Story:");
            var item = Item(SmartStoryObjectType.Fact, "5", "d");
            item.UseHistoricalWeather = true;
            Insert(item, blockInsert: true);
            // A block insert with historical weather first puts a zero-width space as a
            // placeholder after the space that the plain insert added.
            Assert.Equal("Story: \u200B", _story.Text);

            SmartStoryTextFieldHelper.ReloadDocumentHistoricalWeather(_story, _data);

            Assert.Equal("Story: ", _story.Text);
            // The answer here is empty, so the placeholder goes and the field stays with empty
            // text.
            Assert.Equal("", _story.TextFields.Single().Text);
        }

        [Fact]
        public void KeyboardGuard_RemovesWholeFieldsAndProtectsTheirInsides()
        {
            Insert("Story: ");
            Insert(Item(SmartStoryObjectType.Fact, "2", BirthFormat, "10", "11"));
            Insert(Item(SmartStoryObjectType.Fact, "5", "Baptised in {place}.", "11", "12"));
            Insert(Item(SmartStoryObjectType.PersonID, "P1", "F"));
            SmartStoryTextFieldHelper.ReloadDocumentCitations(_story, _data);
            // A snapshot, because removing fields changes the live collection.
            TextField[] fields = _story.TextFields.ToArray();

            _story.InputPosition = new InputPosition(fields[0].Start + 2);
            // Typing inside a field is refused, while Left and Next pass.
            Assert.True(_helper.HandleTextFieldsOnDeleteAndBackspace(_story, _data, Keys.A));
            Assert.False(_helper.HandleTextFieldsOnDeleteAndBackspace(_story, _data, Keys.Left) || _helper.HandleTextFieldsOnDeleteAndBackspace(_story, _data, Keys.Next));
            // Backspace after the citation list and Delete inside it are both refused, and all
            // four fields remain.
            Assert.True(Key(fields[3], true, Keys.Back));
            _story.InputPosition = new InputPosition(fields[3].Start + 2);
            Assert.True(_helper.HandleTextFieldsOnDeleteAndBackspace(_story, _data, Keys.Delete));
            Assert.Equal(4, _story.TextFields.Count);

            // Delete just before the second fact returns false but removes that field, and the
            // list drops the citation only that fact used.
            Assert.False(Key(fields[1], false, Keys.Delete));
            Assert.Equal("Citations\n1 Census 1901\n2 Parish register\n", _story.TextFields.GetItem(-1).Text);
            Assert.False(Key(fields[2], true, Keys.Back));
            // Removing the person field as well leaves the three trailing spaces of the removed
            // inserts in place.
            Assert.Equal("Story: John Smith was born in Leeds.1,2   " + fields[3].Text, _story.Text);

            _story.Select(3, _story.Text.Length - fields[3].Length - 3);
            // Deleting every cited field also takes the citation list away, so no fields remain.
            Assert.False(_helper.HandleTextFieldsOnDeleteAndBackspace(_story, _data, Keys.Back));
            Assert.Equal("Sto", _story.Text);
            Assert.Empty(_story.TextFields);
        }

        [Fact]
        public void InsertableDataItem_RoundTripsThroughTheFieldName()
        {
            var item = new InsertableDataItem
            {
                ObjectType = SmartStoryObjectType.Fact, ObjectId = "2", FormatString = @"a;b=c\d", FormatProvider = new HostFormat(),
                citationIDs = new string[0], UseHistoricalWeather = true, FactHash = "", UseMacintoshHash = true, Location = 3, Length = 4,
            };
            var copy = new InsertableDataItem();
            copy.InitFromString(item.ToString());
            Assert.Equal(item.ToString(), copy.ToString());
            // The provider's type comes back, and the empty array and the empty hash stay empty
            // instead of turning null.
            Assert.True(copy.FormatProvider is HostFormat && copy.citationIDs.Length == 0 && copy.FactHash == "");

            var plain = new InsertableDataItem();
            plain.InitFromString(Item(SmartStoryObjectType.Age, "2:4", null).ToString());
            Assert.True(plain.ObjectId == "2:4" && plain.FormatString == null && plain.FormatProvider == null && plain.citationIDs == null && plain.FactHash == null);
            // Null resets the item to the values of a new one.
            plain.InitFromString(null);
            Assert.Equal(new InsertableDataItem().ToString(), plain.ToString());
            // Text that is not in the serialized form throws FormatException.
            Assert.Throws<FormatException>(() => plain.InitFromString("Born in Leeds"));
        }

        [Fact]
        public void FactID_ComesFromNumbersAndNumberText()
        {
            FactID fromText = "12", fromNumber = 12, notANumber = "twelve";
            // The number and its text convert to equal IDs with the same hash code.
            Assert.True(fromText == fromNumber && fromText.GetHashCode() == fromNumber.GetHashCode());
            Assert.Equal("12", fromText.ToString());
            // Text that is not a number must not equal ID 0.
            Assert.False(notANumber == (FactID)0);
            Assert.True((PersonID)"P1" == new PersonID("P1") && (PersonID)"P1" != "P2");
        }
    }
}
