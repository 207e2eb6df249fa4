/*
 * Represents one ignored word. Equality, hashing and ordering all ignore case under the current
 * culture. The word is read from and written to a single text line.
 */
using System;
using System.IO;

namespace TalreLio.Spelling.State
{
    public class IgnoreWord : ISingleTextLine, IComparable
    {
        private string _word;

        public IgnoreWord(string word)
        {
            _word = word;
        }

        public IgnoreWord()
        {
        }

        public string Word
        {
        	get
        	{
        		return _word;
        	}
        }

        /// <summary>
        /// Needs a non-null word, and the parameterless constructor leaves it null until Read has
        /// run.
        /// </summary>
        public string GroupWith
        {
        	get
        	{
        		if (this.Word.Length > 0)
        			return Word[0].ToString();
        		return string.Empty;
        	}
        }

        public override bool Equals(object obj)
        {
        	if (obj is IgnoreWord)
            	return string.Compare(((IgnoreWord)obj).Word, this.Word, StringComparison.CurrentCultureIgnoreCase) == 0;
            return false;
        }

        /// <summary>
        /// Uses the same comparer as Equals, so words that differ only in case hash alike.
        /// </summary>
        public override int GetHashCode()
        {
        	return StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.Word);
        }

        public void Write(StreamWriter w)
        {
            w.WriteLine(_word);
        }

        int IComparable.CompareTo(object a)
        {
        	IgnoreWord other = a as IgnoreWord;
            // Any object that is not an IgnoreWord compares as equal (0).
            if (other == null)
            {
                return 0;
            }
            return string.Compare(_word, other._word, StringComparison.CurrentCultureIgnoreCase);
        }

        void ISingleTextLine.Read(StreamReader a)
        {
            // Expects a line to remain in the stream, because at end of stream ReadLine gives null
            // and Trim then throws.
            _word = a.ReadLine().Trim();
        }

        void ISingleTextLine.Write(StreamWriter a)
        {
            // Unlike the public Write above, this writes the word trimmed.
            a.WriteLine(_word.Trim());
        }
    }
}
