/*
 * Turns a string set through ParseText into a TextBlock's inlines, mixing plain runs with
 * hyperlinks. A bracketed segment [text] links to text itself, and [text|uri] shows text but opens
 * uri; doubled brackets in plain text are reduced to single ones. A segment whose address is not
 * an absolute URI, or that has more than one '|', produces nothing, so its text disappears from
 * the output. Clicking a link starts its address through Process.Start and ignores any failure.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Linq;
using System.Diagnostics;
using System;

namespace FTM.Shared.Controls.WPFAttachedProperties
{
    public static class TextBlockAttachedProperties
    {
        private const string _linkGroupName = "linkGroupName";
        private static readonly Regex _regex = CreateRegex();

        #region ParseText Attached Property

        public static readonly DependencyProperty ParseTextProperty =
            DependencyProperty.RegisterAttached("ParseText", typeof(string), typeof(TextBlockAttachedProperties),
            new FrameworkPropertyMetadata(ParseTextPropertyChanged));

        public static string GetParseText(DependencyObject obj) => (string)obj.GetValue(ParseTextProperty);

        public static void SetParseText(DependencyObject obj, string value) => obj.SetValue(ParseTextProperty, value);

        #endregion

        private static void ParseTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mainTextBlock = (TextBlock)d;
            var value = (string)e.NewValue;
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Cleared first so the new content replaces the old inlines instead of being
                // appended to them.
                mainTextBlock.Inlines.Clear();
                mainTextBlock.Inlines.AddRange(ParseText(mainTextBlock, value));
            }
            else
            {
                // A null or whitespace-only value goes through Text, which replaces any inlines
                // left by an earlier parse.
                mainTextBlock.Text = value;
            }
        }

        /// <summary>
        /// Matches a '[' not preceded by another '[', then one or more characters that are not
        /// brackets, captured in the named group, then ']'. In "a [[b]] [c] d", "[[b]]" never
        /// matches, since neither bracket can start a match, so only "[c]" does; this yields the
        /// run "a [b] ", nothing for "c" because it is not an absolute URI, and the run " d".
        /// </summary>
        private static Regex CreateRegex() => new Regex($@"(?<!\[){@"\[(?<" + _linkGroupName + @">[^\]\[]+)\]"}", RegexOptions.Compiled);

        private static IEnumerable<Inline> ParseText(TextBlock mainTextBlock, string text)
        {
            var inlines = new List<Inline>();

            var start = 0;
            var matches = _regex.Matches(text);
            foreach (Match m in matches)
            {
                // Text between the end of the previous match, or the start, and this match becomes
                // one run with escapes reduced.
                if (start < m.Index)
                {
                    var run = new Run(text.Substring(start, m.Index - start).ReplaceEscapeChars());
                    inlines.Add(run);
                }
                if (!string.IsNullOrWhiteSpace(m.Groups[_linkGroupName].Value))
                {
                    if (m.Groups[_linkGroupName].Length > 0)
                    {
                        inlines.AddRange(ParseLink(m.Groups[_linkGroupName].Value));
                    }
                }
                // Moves past the closing bracket, so the brackets themselves are never displayed.
                start = m.Index + m.Length;
            }
            if (start < text.Length)
            {
                var run = new Run(text.Substring(start).ReplaceEscapeChars());
                inlines.Add(run);
            }
            return inlines;
        }

        /// <summary>
        /// Only doubled brackets are reduced and single ones are kept: "a]]b[c" becomes "a]b[c".
        /// </summary>
        private static string ReplaceEscapeChars(this string str)
        {
            var sb = new StringBuilder(str);
            sb.Replace(@"[[", @"[");
            sb.Replace(@"]]", @"]");
            return sb.ToString();
        }

        private static IEnumerable<Inline> ParseLink(string str)
        {
            try
            {
                string actualUri;
                string textToDisplay;
                // One part serves as both label and address, two parts are label then address, and
                // three or more throw and are caught below.
                var splitted = str.Split('|');
                if (splitted.Length == 0)
                {
                    return Enumerable.Empty<Inline>();
                }
                if (splitted.Length == 1)
                {
                    textToDisplay = splitted[0];
                    actualUri = textToDisplay;
                }
                else if (splitted.Length == 2)
                {
                    textToDisplay = splitted[0];
                    actualUri = splitted[1];
                }
                else
                {
                    throw new ArgumentException("Invalid link format!");
                }
                // A relative or malformed address throws here; the outer catch then returns an
                // empty sequence, so the label is dropped as well.
                var uri = new Uri(actualUri, UriKind.Absolute);
                var hyperlink = new Hyperlink()
                {
                    Inlines = { new Run(textToDisplay) },
                    NavigateUri = uri
                };
                hyperlink.RequestNavigate += (sender, e) =>
                {
                    try
                    {
                        // Opens the absolute URI string through Process.Start; any failure is
                        // swallowed, so a link that cannot open does nothing on click.
                        Process.Start(e.Uri.AbsoluteUri);
                    }
                    catch
                    {
                        // ignored
                    }
                };
                // Returned as a one-element sequence so ParseText can add it with AddRange, the
                // same way as an empty result.
                return Enumerable.Repeat(hyperlink, 1);
            }
            catch
            {
                return Enumerable.Empty<Inline>();
            }
        }
    }
}
