// Part of the NetSpell stand-in: the dictionary, a Hunspell .dic with its .aff beside it, read by
// WeCantSpell.Hunspell when first needed.
using System.Collections.Generic;
using System.IO;
using WeCantSpell.Hunspell;

namespace NetSpell.SpellChecker.Dictionary
{
    public class WordDictionary
    {
        private WordList _wordList;
        private string _loadedPath;

        public string DictionaryFolder { get; set; }

        /// <summary>
        /// The .dic file's name in DictionaryFolder; the .aff file of the same name lies beside it.
        /// </summary>
        public string DictionaryFile { get; set; }

        internal bool Contains(string word) => Load().Check(word);

        internal IEnumerable<string> Suggest(string word) => Load().Suggest(word);

        private WordList Load()
        {
            // The callers write Windows paths; the separators are those of this system.
            string path = Path.Combine(DictionaryFolder ?? "", DictionaryFile ?? "").Replace('\\', Path.DirectorySeparatorChar);
            if (_wordList == null || path != _loadedPath)
            {
                _wordList = WordList.CreateFromFiles(path);
                _loadedPath = path;
            }
            return _wordList;
        }
    }
}
