/*
 * A spelled word with the places it occurs and an optional spell-checker engine used to fetch
 * corrections. Suggestions are fetched lazily on the first GetAlternateSpellings call and cached.
 * Each time they are returned they are recased to match the word's first letter.
 * SetAlternateSpellings can preload the cache so the engine is never queried. Equality compares
 * text and occurrence count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App;
using TalreLio.Spelling.Parsers;

namespace TalreLio.Spelling
{
  public class Word
  {
    /// <summary>
    /// Returned directly by Positions, so callers add occurrences to this list in place.
    /// </summary>
    private readonly List<WordElement> positions = new List<WordElement>(5);
    private ISpellChecker spellChecker;
    private readonly string wordContent;
    private List<string> alternateSpellings;

    public Word(string word, params WordElement[] positions)
    {
      // A null word becomes the empty string, and a null positions array adds no positions.
      string str = word;
      if (word == null)
      {
        str = string.Empty;
      }
      this.wordContent = str;
      if (positions == null)
        return;
      for (int index = 0; index < positions.Length; ++index)
      {
        WordElement positional = positions[index];
        this.Positions.Add(positional);
      }
    }

    public string WordContent
    {
      get
      {
        return this.wordContent;
      }
    }

    public List<WordElement> Positions
    {
      get
      {
        return this.positions;
      }
    }

    internal void SetAlternateSpellings(List<string> spellings)
    {
      this.alternateSpellings = spellings;
    }

    public List<string> GetAlternateSpellings(WordElement we)
    {
      // Only the first call queries the engine; later calls reuse the cache, and with neither
      // cache nor engine the method returns null.
      if (this.alternateSpellings == null && this.spellChecker != null)
      {
        this.spellChecker.Text = this.wordContent;
        this.spellChecker.Check();
        string[] array = this.spellChecker.GetSuggestions();
        if (array != null)
        {
          // Flags must equal HasApostrophe exactly; then suggestions containing a space are
          // dropped and apostrophes are stripped, so "don't" becomes "dont" and "do not" is
          // discarded.
          if (we.Flags == ParsedWordFlags.HasApostrophe)
          {
            List<string> words = new List<string>();
            for (int index = 0; index < array.Length; ++index)
            {
              string dictionaryWord = array[index];
              if (!this.ContainsSpace(dictionaryWord))
                words.Add(dictionaryWord.Replace("'", string.Empty));
            }
            array = new string[words.Count];
            words.CopyTo(array);
          }
          this.SetAlternateSpellings(new List<string>(array));
        }
        else
          this.alternateSpellings = new List<string>();
      }
      if (this.alternateSpellings != null)
      {
        for (int index = 0; index < this.alternateSpellings.Count; ++index)
        {
          string dictionaryWord = this.alternateSpellings[index];
          char ch;
          // Reads the first character of the word and of each suggestion, so both must be
          // non-empty; for "Teh" the suggestion "the" becomes "The", and a word starting with
          // neither case leaves suggestions as they are.
          if (char.IsUpper(this.wordContent[0]))
          {
            ch = char.ToUpper(dictionaryWord[0]);
            dictionaryWord = ch.ToString() + dictionaryWord.Substring(1);
          }
          else if (char.IsLower(this.wordContent[0]))
          {
            ch = char.ToLower(dictionaryWord[0]);
            dictionaryWord = ch.ToString() + dictionaryWord.Substring(1);
          }
          this.alternateSpellings[index] = dictionaryWord;
        }
        // The recased values are stored back into the cache, but callers receive a copy they can
        // change freely.
        return new List<string>(this.alternateSpellings);
      }
      return null;
    }

    internal void SetEngine(ISpellChecker engine)
    {
      this.spellChecker = engine;
    }

    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder(this.WordContent + " @ ");
      if (this.positions != null)
      {
        for (int index = 0; index < this.positions.Count; ++index)
        {
          WordElement wordElement = this.positions[index];
          // For "teh" at (3,7) and (5,2) this produces "teh @ (3,7) (5,2) " with a trailing space.
          stringBuilder.AppendFormat("({0},{1}) ", wordElement.StartPosition.Line, wordElement.StartPosition.Column);
        }
      }
      return stringBuilder.ToString();
    }

    public override bool Equals(object obj)
    {
      Word word = obj as Word;
      // Words with the same text but a different number of occurrences are not equal; the length
      // check skips the culture compare for most mismatches.
      if (word != null && this.HasSamePositionCount(word) && word.WordContent.Length == this.WordContent.Length)
        return string.Compare(word.WordContent, this.WordContent, StringComparison.CurrentCulture) == 0;
      return false;
    }

    private bool HasSamePositionCount(Word other)
    {
      return other.Positions.Count == this.Positions.Count;
    }

    public override int GetHashCode()
    {
      return this.wordContent.GetHashCode();
    }

    private bool ContainsSpace(string text)
    {
      return text.IndexOf(' ') >= 0;
    }
  }
}
