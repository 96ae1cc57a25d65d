// Stand-in for the NetSpell spell checker (outside code that cannot be had), written from the notes
// editor's calls. Words are checked and suggestions made by the NuGet package WeCantSpell.Hunspell
// over a Hunspell .aff/.dic pair.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetSpell.SpellChecker.Dictionary;

namespace NetSpell.SpellChecker
{
    /// <summary>
    /// Checks a text word by word, offering each word the dictionary does not accept in the
    /// suggestion form.
    /// </summary>
    public class Spelling
    {
        private static readonly Regex WordPattern = new Regex(@"\p{L}[\p{L}\p{M}']*");

        private WordDictionary _dictionary;
        private SuggestionForm _suggestionForm;
        private string _text = "";
        private List<Match> _words = new List<Match>();

        public delegate void DeletedWordEventHandler(object sender, SpellingEventArgs e);

        public delegate void EndOfTextEventHandler(object sender, EventArgs e);

        public delegate void ReplacedWordEventHandler(object sender, ReplaceWordEventArgs e);

        public event DeletedWordEventHandler DeletedWord;

        public event EndOfTextEventHandler EndOfText;

        public event ReplacedWordEventHandler ReplacedWord;

        public WordDictionary Dictionary
        {
            get { return _dictionary ?? (_dictionary = new WordDictionary()); }
            set { _dictionary = value; }
        }

        /// <summary>
        /// The text to check. Setting it starts again at the first word.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                _words = WordPattern.Matches(_text).Cast<Match>().ToList();
                WordIndex = 0;
            }
        }

        public int WordCount => _words.Count;

        public int WordIndex { get; set; }

        public string CurrentWord => WordIndex < _words.Count ? _words[WordIndex].Value : "";

        /// <summary>
        /// Words that are never reported.
        /// </summary>
        public List<string> IgnoreList { get; } = new List<string>();

        public SuggestionForm SuggestionForm => _suggestionForm ?? (_suggestionForm = new SuggestionForm(this));

        /// <summary>
        /// Starts a new check: the ignore list is emptied and checking begins at the first word.
        /// </summary>
        public void InitializeOptions()
        {
            IgnoreList.Clear();
            WordIndex = 0;
        }

        /// <summary>
        /// Offers the next word from WordIndex on that the dictionary does not accept; when none is
        /// left, raises EndOfText and hides the suggestion form.
        /// </summary>
        public void SpellCheck()
        {
            for (; WordIndex < _words.Count; WordIndex++)
            {
                string word = CurrentWord;
                if (!IgnoreList.Contains(word) && !Dictionary.Contains(word))
                {
                    SuggestionForm.Offer(word, Dictionary.Suggest(word));
                    return;
                }
            }
            EndOfText?.Invoke(this, EventArgs.Empty);
            SuggestionForm.Hide();
        }

        internal void ReplaceWord(string replacement)
        {
            Match word = _words[WordIndex];
            ReplacedWord?.Invoke(this, new ReplaceWordEventArgs { TextIndex = word.Index, Word = word.Value, ReplacementWord = replacement });
            ChangeText(word, replacement);
        }

        internal void DeleteWord()
        {
            Match word = _words[WordIndex];
            DeletedWord?.Invoke(this, new SpellingEventArgs { TextIndex = word.Index, Word = word.Value });
            ChangeText(word, "");
        }

        internal void IgnoreWord()
        {
            WordIndex++;
            SpellCheck();
        }

        /// <summary>
        /// Puts the replacement in the word's place, so later offsets match the changed text, and
        /// goes on with the first word after it.
        /// </summary>
        private void ChangeText(Match word, string replacement)
        {
            int next = word.Index + replacement.Length;
            Text = _text.Substring(0, word.Index) + replacement + _text.Substring(word.Index + word.Length);
            WordIndex = _words.TakeWhile(w => w.Index < next).Count();
            SpellCheck();
        }
    }

    public class SpellingEventArgs : EventArgs
    {
        /// <summary>
        /// The character offset of the word in the checked text.
        /// </summary>
        public int TextIndex { get; set; }

        public string Word { get; set; }
    }

    public class ReplaceWordEventArgs : SpellingEventArgs
    {
        public string ReplacementWord { get; set; }
    }
}
