using System.Collections.Generic;
using TalreLio.Spelling;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The misspelled words of one file between two lines, as the spelling worker hands them to
    /// the report and the adornments.
    /// </summary>
    internal class WordGroup
    {
        private readonly string path;

        public WordGroup(List<Word> words, string path, uint startIndex, uint endIndex)
        {
            Words = words;
            this.path = path;
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        public List<Word> Words { get; private set; }

        public uint StartIndex { get; private set; }

        public uint EndIndex { get; private set; }

        public string GetPath()
        {
            return path;
        }
    }
}
