namespace TalreLio.Spelling
{
    /// <summary>
    /// The spelling engine the kernel asks: whether a word is misspelled, and what else it could be.
    /// </summary>
    public interface ISpellChecker
    {
        /// <summary>The word that Check and GetSuggestions work on.</summary>
        string Text { get; set; }

        bool IsMisspelled(string word);

        void Check();

        string[] GetSuggestions();
    }
}
