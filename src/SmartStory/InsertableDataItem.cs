using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using TXTextControl;

namespace FTM.Shared.Controls.SmartStory
{
    /// <summary>
    /// What a SmartStory text field shows.
    /// </summary>
    public enum SmartStoryObjectType
    {
        String,
        Fact,
        Citation,
        Note,
        PersonID,
        RelationshipID,
        SiblingCount,
        ChildNumber,
        Age,
    }

    public enum SmartStoryControlType
    {
        StartListFormat,
        EndList,
    }

    /// <summary>
    /// A layout instruction dropped into a story, such as starting a list.
    /// </summary>
    public class SmartStoryControlObject
    {
        public SmartStoryControlType TypeOfControl { get; set; }

        /// <summary>
        /// The list format that starts a list.
        /// </summary>
        public object ControlParameters { get; set; }
    }

    /// <summary>
    /// Something the user drops into a story (a string, an InsertableDataItem or a
    /// SmartStoryControlObject), with the font and paragraph frame it takes.
    /// </summary>
    public class FormattableDataObject
    {
        public Font Font { get; set; }

        public ParagraphFrameStyle FrameStyle { get; set; }

        public object DataItem { get; set; }
    }

    /// <summary>
    /// A record shown in a text field, kept in the field's Name: ToString writes every property
    /// and InitFromString reads them back.
    /// </summary>
    public class InsertableDataItem
    {
        public SmartStoryObjectType ObjectType { get; set; }

        /// <summary>
        /// The record's id; for an age, "startFactId:endFactId".
        /// </summary>
        public string ObjectId { get; set; }

        public string FormatString { get; set; }

        public IFormatProvider FormatProvider { get; set; }

        /// <summary>
        /// The ids of the sources the fact cites; null when citations are not shown.
        /// </summary>
        public string[] citationIDs { get; set; }

        public bool UseHistoricalWeather { get; set; }

        public string FactHash { get; set; }

        public bool UseMacintoshHash { get; set; }

        /// <summary>
        /// Where the historical weather starts in the field's text, and its length.
        /// </summary>
        public int Location { get; set; }

        public int Length { get; set; }

        /// <summary>
        /// "key=value" pairs separated by ';'; a null value is left out, and '\', ';' and '=' in
        /// values are escaped with '\'.
        /// </summary>
        public override string ToString()
        {
            var pairs = new List<string>
            {
                Pair("type", ObjectType.ToString()),
                Pair("id", ObjectId),
                Pair("format", FormatString),
                Pair("provider", FormatProvider?.GetType().AssemblyQualifiedName),
                Pair("citations", citationIDs == null ? null : string.Join(",", citationIDs)),
                Pair("weather", UseHistoricalWeather ? "1" : "0"),
                Pair("hash", FactHash),
                Pair("machash", UseMacintoshHash ? "1" : "0"),
                Pair("location", Location.ToString()),
                Pair("length", Length.ToString()),
            };
            return string.Join(";", pairs.Where(p => p != null));
        }

        /// <summary>
        /// Reads what ToString wrote; null or empty text gives the defaults. Other text throws
        /// FormatException.
        /// </summary>
        public void InitFromString(string text)
        {
            var values = Parse(text);
            ObjectType = values.TryGetValue("type", out var type) ? (SmartStoryObjectType)Enum.Parse(typeof(SmartStoryObjectType), type) : default(SmartStoryObjectType);
            ObjectId = Get(values, "id");
            FormatString = Get(values, "format");
            string provider = Get(values, "provider");
            FormatProvider = provider == null ? null : (IFormatProvider)Activator.CreateInstance(Type.GetType(provider, true));
            string citations = Get(values, "citations");
            citationIDs = citations == null ? null : citations.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            UseHistoricalWeather = Get(values, "weather") == "1";
            FactHash = Get(values, "hash");
            UseMacintoshHash = Get(values, "machash") == "1";
            Location = int.Parse(Get(values, "location") ?? "0");
            Length = int.Parse(Get(values, "length") ?? "0");
        }

        private static string Pair(string key, string value)
        {
            return value == null ? null : key + "=" + value.Replace(@"\", @"\\").Replace(";", @"\;").Replace("=", @"\=");
        }

        private static string Get(Dictionary<string, string> values, string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }

        private static Dictionary<string, string> Parse(string text)
        {
            var values = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
            {
                return values;
            }
            string key = null;
            var part = new StringBuilder();
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : ';';
                if (c == '\\' && i + 1 < text.Length)
                {
                    part.Append(text[++i]);
                }
                else if (c == '=' && key == null)
                {
                    key = part.ToString();
                    part.Clear();
                }
                else if (c == ';')
                {
                    if (key == null)
                    {
                        throw new FormatException("Not a SmartStory field name: " + text);
                    }
                    values[key] = part.ToString();
                    key = null;
                    part.Clear();
                }
                else
                {
                    part.Append(c);
                }
            }
            return values;
        }
    }
}
