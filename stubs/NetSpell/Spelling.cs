// Stand-in for the NetSpell spell checker (outside code that cannot be had). This holds only the
// members the notes editor compiles against; checking is not written yet.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetSpell.SpellChecker.Dictionary;

namespace NetSpell.SpellChecker
{
	public class Spelling
	{
		public delegate void DeletedWordEventHandler(object sender, SpellingEventArgs e);

		public delegate void EndOfTextEventHandler(object sender, EventArgs e);

		public delegate void ReplacedWordEventHandler(object sender, ReplaceWordEventArgs e);

		public event DeletedWordEventHandler DeletedWord;

		public event EndOfTextEventHandler EndOfText;

		public event ReplacedWordEventHandler ReplacedWord;

		public WordDictionary Dictionary { get; set; } = new WordDictionary();

		public string Text { get; set; }

		public int WordCount => 0;

		public int WordIndex { get; set; }

		public string CurrentWord => "";

		public List<string> IgnoreList { get; } = new List<string>();

		public SuggestionForm SuggestionForm { get; } = new SuggestionForm();

		public void InitializeOptions()
		{
		}

		public void SpellCheck()
		{
			throw new NotSupportedException("Spell checking is not available.");
		}
	}

	public class SuggestionForm : Form
	{
		public Form OwnerForm { get; set; }
	}

	public class SpellingEventArgs : EventArgs
	{
		public int TextIndex { get; set; }

		public string Word { get; set; }
	}

	public class ReplaceWordEventArgs : SpellingEventArgs
	{
		public string ReplacementWord { get; set; }
	}
}

namespace NetSpell.SpellChecker.Dictionary
{
	public class WordDictionary
	{
		public string DictionaryFolder { get; set; }

		public string DictionaryFile { get; set; }
	}
}
