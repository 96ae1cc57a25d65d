/*
 * Holds small formatting helpers for facts and stories. NumberWords turns an int into English
 * words by recursing over digit groups. OrdinalNumberFormatInfo, given as a format provider with
 * the format "W", rewrites the last of those words into its ordinal form. Other formats and values
 * fall back to plain digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FTM.Shared
{
    /// <summary>
    /// How a fact's text is checked for changes since it was written.
    /// </summary>
    public enum HashStandard
    {
        /// <summary>
        /// Utils.GenerateFactHash puts "\r\n" between date and place for this value and "\r" for
        /// the Macintosh one, so the same fact hashes differently under each.
        /// </summary>
        WriteandHash_PC,
        WriteandHash_Macintosh,
    }

    public static class PersonFormatUtilities
    {
        /// <summary>
        /// Asks for a fact to be written with its type's sentence format.
        /// </summary>
        public class CustomFactSentenceFormatInfo : IFormatProvider
        {
            /// <summary>
            /// Answers only a request for its own type, so a formatter can test whether it was
            /// given this provider.
            /// </summary>
            public object GetFormat(Type formatType) => formatType == typeof(CustomFactSentenceFormatInfo) ? this : null;
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// Any stops at the first item, so at most one item of the sequence is read.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items) => items == null || !items.Any();
    }

    /// <summary>
    /// Numbers in English words: "W" asks for words.
    /// </summary>
    public static class NumberWords
    {
        private static readonly string[] Ones =
        {
            "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve",
            "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen",
        };

        /// <summary>
        /// Indexed by the tens digit. The first two entries are empty because values below 20 come
        /// from Ones.
        /// </summary>
        private static readonly string[] Tens = { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

        /// <summary>
        /// The number in words for "W" (21 is "twenty-one"), else in digits.
        /// </summary>
        public static string ToCardinal(this int value, string format)
        {
            return format == "W" ? Words(value) : value.ToString();
        }

        internal static string Words(int value)
        {
            if (value < 0)
            {
                return "minus " + Words(-value);
            }
            if (value < 20)
            {
                return Ones[value];
            }
            if (value < 100)
            {
                return Tens[value / 10] + (value % 10 > 0 ? "-" + Ones[value % 10] : "");
            }
            // Takes the largest group first: 1234 gives Words(1) + " thousand " + Words(234),
            // which is "one thousand two hundred thirty-four", with no "and".
            foreach (var (size, name) in new[] { (1000000000, "billion"), (1000000, "million"), (1000, "thousand"), (100, "hundred") })
            {
                if (value >= size)
                {
                    return Words(value / size) + " " + name + (value % size > 0 ? " " + Words(value % size) : "");
                }
            }
            return value.ToString();
        }
    }

    /// <summary>
    /// Writes ordinal numbers: "W" gives English words ("second", "twenty-first") for numbers from 1.
    /// </summary>
    public class OrdinalNumberFormatInfo : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType) => formatType == typeof(ICustomFormatter) ? this : null;

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (format != "W" || !(arg is int number) || number < 1)
            {
                return Convert.ToString(arg);
            }
            string words = NumberWords.Words(number);
            // The last word starts after the last space or hyphen, or at 0 when there is none:
            // "twenty-one" splits into "twenty-" and "one".
            int last = Math.Max(words.LastIndexOf(' '), words.LastIndexOf('-')) + 1;
            string head = words.Substring(0, last), word = words.Substring(last);
            switch (word)
            {
                case "one": return head + "first";
                case "two": return head + "second";
                case "three": return head + "third";
                case "five": return head + "fifth";
                case "eight": return head + "eighth";
                case "nine": return head + "ninth";
                case "twelve": return head + "twelfth";
            }
            // Regular words: "twenty" becomes "twentieth", "four" becomes "fourth" and "hundred"
            // becomes "hundredth".
            return head + (word.EndsWith("y") ? word.Substring(0, word.Length - 1) + "ieth" : word + "th");
        }
    }
}
