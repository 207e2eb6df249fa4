/*
 * Decides which words of a parsed source file count as misspelled and manages the word, file and
 * extension ignore lists behind that decision. Each word passes checks in a fixed order: the
 * solution word list, then the user word list, then a length and HTML-entity filter, and only then
 * the spell-checking engine created in the constructor. File and extension exclusions come from a
 * solution property service fetched from the service manager. The constructor wires changes in
 * both word lists and in the solution settings to OnItemsChanged, so subscribers to ItemsChanged
 * handle all of them through one event.
 */
namespace TalreLio.Spelling
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using App;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Spelling.Services;
    using Spelling.State;

    public partial class SourceSpellCheckKernel
    {
        /// <summary>
        /// Per-user list of ignored words; FindMispelledWords and IsWordIgnored consult it after
        /// the solution list.
        /// </summary>
        private readonly IgnoreWordListBase _speller;
        /// <summary>
        /// Per-solution list of ignored words, checked before the user list.
        /// </summary>
        private readonly IgnoreWordListBase _projectSpeller;
        private readonly SolutionPropertyService _solutionService;
        /// <summary>
        /// Engine that gives the final misspelling verdict; it is also attached to each reported
        /// word through SetEngine.
        /// </summary>
        private ISpellChecker _impl;
        /// <summary>
        /// Backing delegate for ItemsChanged, raised by OnItemsChanged.
        /// </summary>
        private EmptyHandler _itemsChanged;

        public SourceSpellCheckKernel(string dictionaryName)
        {
            _speller = new UserDictionaryLoader();
            _speller.AddChanged(OnItemsChanged);

            _projectSpeller = new SolutionDictionaryLoader();
            _projectSpeller.AddChanged(OnItemsChanged);

            // If the service manager returns no such service, the cast yields null and the
            // subscription on the next line throws, so construction fails.
            _solutionService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof (SolutionPropertyService));
            _solutionService.SettingsChanged += OnItemsChanged;

            // Wrapping IsWordIgnored in a WordFilter gives the engine access to both ignore lists
            // as well.
            _impl = SpellCheckerFactory.GetInstance().CreateSpellChecker(dictionaryName, new WordFilter(IsWordIgnored));
            UnhandledExceptionManager.LogHandler("Dictionary used: " + dictionaryName);
        }

        /// <summary>
        /// Explicit accessors combine handlers into _itemsChanged so that OnItemsChanged can invoke
        /// them directly.
        /// </summary>
        public event EmptyHandler ItemsChanged
        {
            add { _itemsChanged = (EmptyHandler)Delegate.Combine(_itemsChanged, value); }
            remove { _itemsChanged = (EmptyHandler)Delegate.Remove(_itemsChanged, value); }
        }

        public IEnumerable<IgnoreWord> UserDictionary
        {
            get { return _speller.AllItems(); }
            // Keying a SortedList by the word itself collapses duplicates to one entry and orders
            // the set by IgnoreWord's comparison; a null value leaves it empty, which clears the
            // list.
            set
            {
                SortedList<IgnoreWord, IgnoreWord> words = new SortedList<IgnoreWord, IgnoreWord>();
                if (value != null)
                {
                    foreach (IgnoreWord word in value)
                    {
                        words[word] = word;
                    }
                }

                _speller.SetItems(words);
                // Called after SetItems so listeners observe the replaced set.
                _speller.OnChanged();
            }
        }

        public IEnumerable<IgnoreWord> SolutionDictionary
        {
            get { return _projectSpeller.AllItems(); }
            // Same rules as the UserDictionary setter: duplicates collapse, null clears, and
            // listeners are notified last.
            set
            {
                SortedList<IgnoreWord, IgnoreWord> words = new SortedList<IgnoreWord, IgnoreWord>();
                if (value != null)
                {
                    foreach (IgnoreWord word in value)
                    {
                        words[word] = word;
                    }
                }

                _projectSpeller.SetItems(words);
                _projectSpeller.OnChanged();
            }
        }

        /// <summary>
        /// Only the name part is matched, so "C:\src\a.cs" is looked up as "a.cs"; with no service
        /// the file is never ignored.
        /// </summary>
        public bool ShouldIgnoreFile(string fileName)
        {
            if (_solutionService != null)
            {
                return _solutionService.IsIgnored(new IgnoreFile(Path.GetFileName(fileName)));
            }

            return false;
        }

        /// <summary>
        /// Unlike ShouldIgnoreFile, the argument is passed through unchanged.
        /// </summary>
        public bool ShouldIgnoreExtension(string extension)
        {
            if (_solutionService != null)
            {
                return _solutionService.IsIgnored(new IgnoreExtension(extension));
            }

            return false;
        }

        /// <summary>
        /// Wraps the text in an IgnoreWord so both lists compare by its rules; the solution list is
        /// checked first and either match is enough.
        /// </summary>
        internal bool IsWordIgnored(string word)
        {
            IgnoreWord ignoreWord = new IgnoreWord(word);
            if (_projectSpeller != null)
            {
                if (_projectSpeller.Contains(ignoreWord))
                {
                    return true;
                }
            }

            if (_speller != null)
            {
                if (_speller.Contains(ignoreWord))
                {
                    return true;
                }
            }

            return false;
        }

        public void AddToUserDictionary(string word)
        {
            _speller.Add(new IgnoreWord(word));
        }

        public void AddToSolutionDictionary(string word)
        {
            _projectSpeller.Add(new IgnoreWord(word));
        }

        /// <summary>
        /// Null or empty names are skipped; otherwise the name part of the path is stored as an
        /// ignored extension.
        /// </summary>
        public void AddToIgnoreExtension(string fileName)
        {
            if (!String.IsNullOrEmpty(fileName))
            {
                _solutionService.AddIgnoredItem(new IgnoreExtension(Path.GetFileName(fileName)));
            }
        }

        /// <summary>
        /// Null or empty names are skipped; only the name part of the path is stored, matching how
        /// ShouldIgnoreFile looks it up.
        /// </summary>
        public void AddToIgnoreFile(string fileName)
        {
            if (!String.IsNullOrEmpty(fileName))
            {
                _solutionService.AddIgnoredItem(new IgnoreFile(Path.GetFileName(fileName)));
            }
        }

        /// <summary>
        /// For "a.cs" the extension ".cs" is tested against the solution's included extensions; a
        /// null name returns false and a name without an extension tests an empty string.
        /// </summary>
        public bool IsSupportedExtension(string fileName)
        {
            if (fileName != null)
            {
                string extension = Path.GetExtension(fileName);
                if (_solutionService.IsIncludedExtension(new IgnoreEntry(extension)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns nothing when the file or its extension is excluded. Otherwise each distinct word
        /// is tested, and maxErrors caps the total number of occurrences: with maxErrors 10, a
        /// first bad word with 3 positions brings the count to 3 and is kept, and a second with 8
        /// brings it to 11, stops the loop and is not added. With maxErrors 0 the first misspelled
        /// word always stops the scan.
        /// </summary>
        public List<Word> FindMispelledWords(SourceWordParser lookInHere, uint maxErrors)
        {
            IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof (IPropertyService));
            // Words shorter than this, 4 when the property is unset, are never sent to the engine.
            int minimumWordLength = propService.GetProperty("MinimumWordLength", 4);

            List<Word> mispelledWords = new List<Word>(50);
            IgnoreFile ignoreFile = new IgnoreFile(lookInHere.SourceFile);
            IgnoreExtension ignoreExtension = new IgnoreExtension(lookInHere.SourceFile);

            uint numErrors = 0;
            if (!_solutionService.IsIgnored(ignoreExtension) && !_solutionService.IsIgnored(ignoreFile))
            {
                List<Word> words = lookInHere.Words;
                for (int wordCount = words.Count, count = 0; count < wordCount; ++count)
                {
                    Word word = words[count];

                    // Cheapest checks run first: the two ignore lists, then ShouldIgnore, and only
                    // then the engine.
                    IgnoreWord oldWord = new IgnoreWord(word.WordContent);
                    if (!_projectSpeller.Contains(oldWord))
                    {
                        if (!_speller.Contains(oldWord))
                        {
                            if (!ShouldIgnore(word.WordContent, minimumWordLength))
                            {
                                if (_impl.IsMisspelled(word.WordContent))
                                {
                                    if (word.Positions != null)
                                    {
                                        // A word with null Positions adds nothing to the count.
                                        numErrors += (uint)word.Positions.Count;
                                    }

                                    if (numErrors >= maxErrors)
                                    {
                                        break;
                                    }

                                    word.SetEngine(_impl);
                                    mispelledWords.Add(word);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Logs which of the two exclusions applied; the empty list is still returned.
                UnhandledExceptionManager.LogHandler(
                    string.Format("FindMispelledWords: IgnoreExtension = {0}, IgnoreFile = {1}", _solutionService.IsIgnored(ignoreExtension), _solutionService.IsIgnored(ignoreFile)));
            }

            return mispelledWords;
        }

        /// <summary>
        /// With a minimum of 4, "foo" is skipped as too short while "word" goes on; entity names
        /// are skipped whatever their length.
        /// </summary>
        private bool ShouldIgnore(string word, int minimumWordLength)
        {
            if (IsHtmlEntityName(word))
            {
                return true;
            }

            if (word.Length < minimumWordLength)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for the name of an HTML character entity, such as "nbsp" of "&amp;nbsp;".
        /// </summary>
        private static bool IsHtmlEntityName(string word)
        {
            // If decoding "&word;" changes the text, the name is a known entity: "&amp;" decodes
            // to "&", so "amp" is ignored, while "&word;" stays as it is.
            string entity = "&" + word + ";";
            return System.Net.WebUtility.HtmlDecode(entity) != entity;
        }

        private void OnItemsChanged()
        {
            // Null when no handler is subscribed.
            if (_itemsChanged != null)
            {
                _itemsChanged();
            }
        }

        private bool IsMispelledWord(Word word, uint[] linesWithErrors)
        {
            if (linesWithErrors != null)
            {
                for (int count = linesWithErrors.Length, errorEnum = 0; errorEnum < count; ++errorEnum)
                {
                    uint line = linesWithErrors[errorEnum];
                    if (word != null)
                    {
                        if (word.Positions != null)
                        {
                            for (int positionCount = word.Positions.Count, positionNum = 0; positionNum < positionCount; ++positionNum)
                            {
                                WordElement pos = word.Positions[positionNum];
                                if (pos != null)
                                {
                                    if (pos.StartPosition != null)
                                    {
                                        if (pos.StartPosition.Line == line)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
