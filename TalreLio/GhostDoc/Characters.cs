/*
 * Tests whether a character is one of the English vowels in a fixed public array by scanning that
 * array. The private constructor stops other code from creating instances, so it is used through
 * its static members.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public sealed class Characters
    {
        #region Fields (1)

        /// <summary>
        /// Both cases are listed, and y counts as a vowel here.
        /// </summary>
        public static readonly char[] EnglishVowels = {'a', 'A', 'e', 'E', 'i', 'I', 'o', 'O', 'u', 'U', 'y', 'Y'};

        #endregion Fields 

        #region Constructors (1)

        private Characters()
        {
        }

        #endregion Constructors 

        #region Methods (1)

        // Public Methods (1) 

        public static bool IsVowel(char character)
        {
            // Exact char comparison, so both cases must stay in EnglishVowels: 'E' matches and 'y'
            // gives true.
            for (int iIndex = 0; iIndex < EnglishVowels.Length; iIndex++)
            {
                if (EnglishVowels[iIndex] == character)
                {
                    return true;
                }
            }
            // Any character not listed returns false, including digits and accented letters such
            // as 'é'.
            return false;
        }

        #endregion Methods 
    }
}
