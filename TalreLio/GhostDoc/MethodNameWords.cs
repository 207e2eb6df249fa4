using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Class <see cref="Words"/> with methods specific to the names of methods.
	/// </summary>
	public class MethodNameWords : Words
	{
        #region Constructors (1) 

        /// <summary>
		/// Initializes a new instance of the <see cref="MethodNameWords"/> class.
		/// </summary>
		/// <param name="configuration">The <see cref="RuleConfiguration"/> containing the parser configuration.</param>
		/// <param name="nameText">The method's name</param>
		public MethodNameWords(RuleConfiguration configuration, string nameText) : 
            base(configuration, nameText)
		{
        }

        #endregion Constructors 

        #region methods (2) 

        // private methods (2) 

        private string GetSmartVerbText(string originalWord)
        {
            // "To" is returned as is, so a name such as "ToString" does not become "Tos".
            if (originalWord != null &&
                originalWord.Length == 2 &&
                String.Compare(originalWord, "to", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return originalWord;
            }

            string lVerbText;
            // A null word gets past the check above and would throw here.
            if (originalWord.EndsWith("y"))
            {
                // A vowel before the final y just takes "s" ("Play" to "Plays"); otherwise y
                // becomes "ies" ("Copy" to "Copies"). A one-letter "y" becomes "ies".
                if (originalWord.Length > 2 && Characters.IsVowel(originalWord[originalWord.Length - 2]))
                {
                    lVerbText = originalWord + "s";
                }
                else
                {
                    lVerbText = originalWord.Substring(0, originalWord.Length - 1) + "ies";
                }
            }
            else
            {
                lVerbText = originalWord;

                // Words ending in o, h, s or x take "es" ("Push" to "Pushes", "Fix" to "Fixes");
                // all others take "s".
                if (lVerbText.EndsWith("o") ||
                    lVerbText.EndsWith("h") ||
                    lVerbText.EndsWith("s") ||
                    lVerbText.EndsWith("x"))
                {
                    lVerbText += "es";
                }
                else
                {
                    lVerbText += "s";
                }
            }

            return lVerbText;
        }

        #endregion methods 

        #region properties (2) 

        /// <summary>
        /// Returns the first word transformed to a verb by adding "s".
        /// </summary>
        [Discoverable]
        [Description("The first word transformed to a verb (by adding \"s\" or \"es\").")]
        public string FirstAsVerb
        {
            get
            {
                return GetSmartVerbText(this.First);
            }
        }

        /// <summary>
        /// Returns the first word transformed to a verb
        /// starting a sentence.
        /// </summary>
        [Discoverable]
        [Description("The first word transformed to a verb (by adding \"s\" or \"es\"), with its first character converted to upper case.")]
        public string FirstAsVerbStartingSentence
        {
            get
            {
                // The word is capitalised first and then turned into a verb, so "add" gives
                // "Adds".
                return GetSmartVerbText(this.FirstAsStartOfSentence);
            }
        }

        #endregion properties 
    }
}
