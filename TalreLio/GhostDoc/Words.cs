/*
 * Splits an element name into words and serves word-based phrases to documentation templates. The
 * constructor takes the raw word list from Verbatim and merges adjacent words whose joined text is
 * configured as non-breaking. Every other word goes through acronym replacement, invariant
 * lower-casing and abbreviation lookup, and empty entries are then dropped. If any of these steps
 * throws, it logs the error and falls back to Verbatim.SplitWords without that processing. All
 * properties read the resulting list: single words, ranges through From, UpTo and Between, and
 * variants that capitalise the first letter or prefix "the"/"The" unless the first word is in the
 * configured no-the list.
 */
using TalreLio.LorvoLor;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;


namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Contains individual words consisting an element name,
	/// as well as word-based properties like <see cref="First"/>.
	/// </summary>
	public class Words
	{
		#region Fields (3)

		private RuleConfiguration m_objConfiguration;
		/// <summary>
		/// The processed word list, in order. Every property and range method reads from it.
		/// </summary>
		private ArrayList m_arrWords;
		private Verbatim m_objVerbatim;

		#endregion Fields 

		#region Methods (10)

		// Private Methods (7) 

		/// <summary>
		/// Gets the smart version of the original word.
		/// </summary>
		/// <remarks>
		/// Words with a configured acronym replacement are replaced,
		/// other words are lower-cased; configured abbreviations are applied afterwards.
		/// </remarks>
		/// <param name="originalWord">The original word to lower-case.</param>
		/// <returns>Smart version of the original word.</returns>
		private string GetSmartWordText(string originalWord)
		{
			// The acronym lookup uses the word as it appears in the name. Only a word without a
			// replacement is lower-cased, so "Count" becomes "count". The abbreviation lookup then
			// runs on that result and wins whenever it finds a match.
			string strReplacedWord = m_objConfiguration != null
				? m_objConfiguration.Acronyms[originalWord]
				: null;
			string strSmartWord = strReplacedWord ?? originalWord.ToLower(CultureInfo.InvariantCulture);
			string strAbbreviation = GetAbbreviation(strSmartWord);
			if (strAbbreviation != null)
			{
				return strAbbreviation;
			}
			return strSmartWord;
		}

		/// <summary>
		/// Splits words that consist of upper-case and lower-cased parts
		/// at the position where lower-cased characters are followed by an
		/// upper-case character.
		/// </summary>
		/// <param name="originalText">Original element name.</param>
		/// <returns>Splitted words.</returns>
		private ArrayList SplitWords(string originalText)
		{
			ArrayList splitText = new ArrayList();
			string strWord;
			// Scans right to left, and each upper-case letter closes the word that starts there.
			// Trace for "GetHTMLText": 'T' at 7 yields "Text", which becomes "text"; 'L' at 6
			// extends left over "HTM" and yields "HTML"; 'G' at 0 yields "Get", which becomes
			// "get". The result is ["get", "HTML", "text"].
			int iStartOfCurrentWord = originalText.Length;
			for (int iIndex = iStartOfCurrentWord - 1; iIndex >= 0; iIndex--)
			{
				if (char.IsUpper(originalText[iIndex]))
				{
					int iWordLength = iStartOfCurrentWord - iIndex;
					// A length of 1 means this capital sits directly before the previous word,
					// which makes it part of a run of capitals. The run is extended left over all
					// preceding capitals and kept verbatim, without GetSmartWordText.
					if (iWordLength == 1)
					{
						while (iIndex > 0 && char.IsUpper(originalText[iIndex - 1]))
						{
							// current word is upper-cased
							iIndex--;
							iWordLength++;
						}
						strWord = originalText.Substring(iIndex, iWordLength);
						splitText.Insert(0, strWord);
					}
					else
					{
						strWord = originalText.Substring(iIndex, iWordLength);
						splitText.Insert(0, GetSmartWordText(strWord));
					}
					iStartOfCurrentWord = iIndex;
				}
			}
			// Handles a leading lower-case part that no capital closed, such as "get" in
			// "getValue".
			if (iStartOfCurrentWord != 0)
			{
				strWord = originalText.Substring(0, iStartOfCurrentWord);
				splitText.Insert(0, GetSmartWordText(strWord));
			}
			return splitText;
		}

		// Public Methods (3) 

		public static string ToSentenceCase(string text)
		{
			// Only the first character is upper-cased, invariantly, and the rest is untouched. A
			// one-character text is returned unchanged, so "a" stays "a".
			if (text.Length > 1)
			{
				return text.Substring(0, 1).ToUpper(CultureInfo.InvariantCulture) + text.Substring(1);
			}
			return text;
		}

		// Private Methods (1) 

		private ArrayList ArrayElementSpan(ArrayList words, string word, int startIndex, int length)
		{
			// Replaces the elements from startIndex through startIndex+length inclusive, which is
			// length+1 of them, with word. Example: ["a", "b", "c", "d"] with start 1 and length 1
			// gives ["a", word, "d"]. The capacity equals the final count.
			ArrayList newWords = new ArrayList(words.Count - length);
			for (int iIndex = 0, iCount = words.Count; iIndex < iCount; iIndex++)
			{
				if (iIndex < startIndex || iIndex > (startIndex + length))
				{
					newWords.Add(words[iIndex]);
				}
				else if (iIndex == startIndex)
				{
					newWords.Add(word);
				}
			}
			return newWords;
		}

		#endregion Methods 

		#region Properties (17)

		/// <summary>
		/// Gets the number of words.
		/// </summary>
		public int Count
		{
			get { return m_arrWords.Count; }
		}

		/// <summary>
		/// Gets the word at the given index.
		/// </summary>
		/// <param name="index">Zero-based word index.</param>
		/// <returns>The requested word, or an empty string if the index is beyond the last word.</returns>
		public string this[int index]
		{
			// An index past the end yields an empty string. A negative index passes the check and
			// reaches ArrayList, which throws ArgumentOutOfRangeException.
			get { return (m_arrWords != null && m_arrWords.Count > index) ? (string) m_arrWords[index] : string.Empty; }
		}

		/// <summary>
		/// Gets the first word.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The first of the individual words.")]
		public string First
		{
			get { return (m_arrWords != null && m_arrWords.Count > 0) ? (string) m_arrWords[0]: string.Empty; }
		}

		[Discoverable]
		[System.ComponentModel.Description("The first of the individual words, preceded by \"the\" (\"the\" will be omittted if the first word is a \"no the\" word)")]
		public string TheAndFirst
		{
			get
			{
				string strFirst = First;
                // The no-the list is checked against the processed first word, which is
                // lower-cased unless an acronym or non-breaking word kept its spelling.
                return m_objConfiguration.NoTheWords.Contains(strFirst) ? strFirst : ("the " + strFirst);
            }
		}

		[Discoverable]
		[System.ComponentModel.Description("The first of the individual words, first character converted to upper case.")]
		public string FirstAsStartOfSentence
		{
			get { return ToSentenceCase(First); }
		}

		[Discoverable]
		[System.ComponentModel.Description("The first of the individual words, preceded by \"The\" (\"The\" will be omittted if the first word is a \"no the\" word)")]
		public string TheAndFirstAsStartOfSentence
		{
			get
			{
				string strFirst = First;
                // A no-the word is only sentence-cased. Any other first word gets "The " in front
                // and keeps its own casing.
                return m_objConfiguration.NoTheWords.Contains(strFirst) ? ToSentenceCase(strFirst) : ("The " + strFirst);
			}
		}

		/// <summary>
		/// Gets the last word.
		/// </summary>
		[Discoverable]
		[System.ComponentModel.Description("The last of the individual words.")]
		public string Last
		{
			get
			{
				return m_arrWords.Count > 0 ? (string) m_arrWords[m_arrWords.Count - 1] : string.Empty;
			}
		}

		[Discoverable]
		[System.ComponentModel.Description("All words, divided by space characters.")]
		public string All
		{
			get
			{
				string[] arrSource = (string[]) m_arrWords.ToArray(typeof (string));
				return string.Join(" ", arrSource);
			}
		}

		[Discoverable]
		[System.ComponentModel.Description("All words, divided by space characters, the first word starting with an uppercase letter.")]
		public string AllAsSentence
		{
            get
            {
                if(Count == 1)
                {
                    return FirstAsStartOfSentence;
                }
                // Only the first word is capitalised: ["get", "html", "text"] gives "Get html
                // text".
                return FirstAsStartOfSentence + " " + From(1);
            }
		}

		[Discoverable]
		[System.ComponentModel.Description("All words, divided by space characters, each word starting with an uppercase letter.")]
		public string AllAsTitle
		{
            get {
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for(int iIndex = 0; iIndex < Count; iIndex++)
                {
					string currentWord = this[iIndex];
				    // Each word's first character is upper-cased with the current culture, so the
				    // result here is "Get Html Text". An empty word would throw at Substring(0,
				    // 1); the constructor's filtering step removes empty words on its normal path.
				    builder.Append(currentWord.Substring(0, 1).ToUpper() + currentWord.Substring(1));
					if (iIndex < Count - 1)
					    builder.Append(" ");
                }
                return builder.ToString();
            }
		}

		[Discoverable]
		[System.ComponentModel.Description("All words, divided by space characters, preceded by \"the\" (\"the\" will be omittted if the first word is a \"no the\" word)")]
		public string TheAndAll
		{
			get
			{
                if(m_objConfiguration.NoTheWords.Contains(First))
                {
                    return All;
                }
                return "the " + All;
			}
		}

		[Discoverable]
		[System.ComponentModel.Description("All words, divided by space characters, preceded by \"The\" (\"The\" will be omittted if the first word is a \"no the\" word)")]
		public string TheAndAllAsSentence
		{
			get
			{
                if(m_objConfiguration.NoTheWords.Contains(First))
                {
                    return AllAsSentence;
                }
                // Outside the no-the case the prefix is "The " followed by All, and the first word
                // itself is not capitalised.
                return "The " + All;
			}
		}

		public string From(int startIndex)
		{
			if (startIndex < 0)
			{
                throw new ArgumentOutOfRangeException("startIndex", startIndex, "index must be greater or equal 0.");
			}
			// 0 is a shortcut to All, and a start at or past the end gives an empty string.
			// Otherwise the words run from startIndex to the last one: From(1) on three words
			// gives "html text".
			if (startIndex == 0)
			{
				return All;
			}
			if (startIndex >= m_arrWords.Count)
			{
				return string.Empty;
			}
            string[] arrSource = (string[])m_arrWords.ToArray(typeof(string));
            return string.Join(" ", arrSource, startIndex, m_arrWords.Count - startIndex);
		}

		[Discoverable]
		[System.ComponentModel.Description("All words except the first, divided by space characters.")]
		public string ExceptFirst
		{
			get { return From(1); }
		}

		public string UpTo(int endIndex)
		{
			if (endIndex < 0)
			{
				return string.Empty;
			}
			// endIndex is inclusive: UpTo(1) gives "get html". A negative index gives an empty
			// string, and an index past the last word gives All.
			if (endIndex == 0)
			{
				return First;
			}
			if (endIndex >= m_arrWords.Count)
			{
				return All;
			}
			string[] arrSource = (string[]) m_arrWords.ToArray(typeof (string));
			return string.Join(" ", arrSource, 0, endIndex + 1);
		}

		[Discoverable]
		[System.ComponentModel.Description("All words except the last, divided by space characters.")]
		public string ExceptLast
		{
			// Count-2 is the index of the second-to-last word, so every word but the last is
			// returned. With one word this becomes UpTo(-1), which is an empty string.
			get { return UpTo(Count - 2); }
		}

		[Discoverable]
		[System.ComponentModel.Description("All words except the last, divided by space characters. Converted to Pascal case.")]
		public string ExceptLastPascalCase
		{
			get
			{
                string result = UpTo(Count - 2);
                if (!string.IsNullOrEmpty(result))
                {
                    // Only the first character of the joined phrase is upper-cased, with the
                    // current culture: "get html" becomes "Get html".
                    result = char.ToUpper(result[0]) + result.Substring(1);
                }
                return result;
			}
		}

		[Discoverable]
		[System.ComponentModel.Description("All words except the last two, divided by space characters.")]
		public string ExceptLastTwo
		{
			// Count-3 drops the last two words. With fewer than three words the result is empty.
			get { return UpTo(Count - 3); }
		}

		[Discoverable]
		[System.ComponentModel.Description("All words except the last two, divided by space characters. Converted to Pascal case.")]
		public string ExceptLastTwoPascalCase
		{
			get
			{
				string result = UpTo(Count - 3);
                if(!string.IsNullOrEmpty(result))
                {
                    result = char.ToUpper(result[0]) + result.Substring(1);
                }
                return result;
			}
		}

		public string Between(int startIndex, int endIndex)
		{
			if (startIndex < 0)
			{
                throw new ArgumentOutOfRangeException("startIndex", startIndex, "index must be greater or equal 0.");
			}
			if (endIndex < 0)
			{
                throw new ArgumentOutOfRangeException("endIndex", endIndex, "index must be greater or equal 0.");
			}
			if (startIndex > endIndex)
			{
				throw new ArgumentException("Start index must be below end index");
			}
			if (startIndex >= m_arrWords.Count)
			{
				return string.Empty;
			}
			// Both ends of the range are inclusive, and the end is clamped to the last word:
			// Between(1, 5) on three words gives "html text".
			int endIndex2 = endIndex < m_arrWords.Count ? endIndex : m_arrWords.Count - 1;
		    string[] arrSource = (string[]) m_arrWords.ToArray(typeof (string));
			return string.Join(" ", arrSource, startIndex, endIndex2 - startIndex + 1);
		}

		[Discoverable]
		[System.ComponentModel.Description("All words between the first and the last, divided by space characters.")]
		public string BetweenFirstAndLast
		{
			// With fewer than three words there is nothing between the first and the last.
			get { return Count < 3 ? string.Empty : Between(1, Count - 2); }
		}

		[Discoverable]
		[System.ComponentModel.Description("Word-wise access to the verbatim text.")]
		public Verbatim Verbatim
		{
			get { return m_objVerbatim; }
		}

		#endregion Properties 

		#region Constructors (1)

		public Words(RuleConfiguration configuration, string originalText)
		{
			m_objConfiguration = configuration;
			m_objVerbatim = new Verbatim(configuration, originalText);
			try
			{
				m_arrWords = m_objVerbatim.List;
				// Merging runs before lower-casing, so non-breaking entries are matched against
				// the original spelling of the joined words.
				m_arrWords = UpdateWithNonBreakingWords(m_arrWords);
				if (m_arrWords != null)
				{
					int iCount = m_arrWords.Count;
					for (int iIndex = 0; iIndex < iCount; iIndex++)
					{
						string strWord = (string) m_arrWords[iIndex];
						// Merged non-breaking words keep their original spelling. Every other word
						// gets acronym, lower-case and abbreviation treatment.
						if (!IsNonBreakingWord(strWord))
						{
							m_arrWords[iIndex] = GetSmartWordText(strWord);
						}
					}

					// Entries that ended up null or empty are dropped, so every remaining word has
					// at least one character.
					ArrayList updatedWordList = new ArrayList();
					foreach(object word in m_arrWords)
					{
						if(!string.IsNullOrEmpty((string) word))
							updatedWordList.Add(word);
					}
					m_arrWords = updatedWordList;
				}
			}
			catch (Exception ex)
			{
				if(originalText != null)
				{
				    Logging.WriteError("Words #ctor exception: originalText is \"" + originalText + "\" :", ex);
				}
				else
				{
					Logging.WriteError("Words #ctor exception: originalText is NULL :", ex);
				}
				// Fallback: the words come straight from Verbatim.SplitWords, with no merging,
				// acronyms, lower-casing or abbreviations.
				m_arrWords = new ArrayList(Verbatim.SplitWords(originalText));
			}
		}

		#endregion Constructors 

		private ArrayList UpdateWithNonBreakingWords(ArrayList words)
		{
			// so all non breaking words are set correctly
			if (words != null)
			{
				for(int iIndex = 0, iCount = words.Count; iIndex < iCount; iIndex++)
				{
					// Each merge replaces two or more entries with one, so the list shrinks every
					// time. Restarting from 0 (-1 plus the loop increment) therefore ends after a
					// finite number of merges.
					if(CompareElements(ref words, iIndex))
					{
						// start over
						iIndex = -1;
						iCount = words.Count;
					}
				}
			}
			return words;
		}

		private bool CompareElements(ref ArrayList words, int startIndex)
		{
			if (words != null)
			{
				int iCount = words.Count;
				for (int iIndex = startIndex; iIndex < iCount; iIndex++)
				{
					string strWord = (string) words[iIndex];
					var currentWord = new System.Text.StringBuilder();
					currentWord.Append(strWord);
					// Words are joined without a separator from the word at iIndex, and the check
					// runs after each added word, so pairs are tried before triples; a single word
					// is never checked alone. Example: ["Get", "Web", "Site"] with "WebSite"
					// configured becomes ["Get", "WebSite"].
					for (int iIndex2 = iIndex + 1; iIndex2 < iCount; iIndex2++)
					{
						string strWordExtended = (string) words[iIndex2];
						currentWord.Append(strWordExtended);
						if(IsNonBreakingWord(currentWord.ToString()))
						{
							// A length of iIndex2-iIndex replaces iIndex through iIndex2
							// inclusive. The new list reaches the caller through ref.
							words = ArrayElementSpan(words, currentWord.ToString(), iIndex, iIndex2 - iIndex);
							return true;
						}
					}
				}
			}
			return false;
		}

		private bool IsNonBreakingWord(string text)
		{
			// Without a configuration no word is non-breaking.
			return (m_objConfiguration == null)
				? false
				: m_objConfiguration.NonBreakingWords.Contains(text);
		}

		private string GetAbbreviation(string text)
		{
			// Linear scan in which the first key equal to the text, ignoring case under the
			// current culture, wins. The NameValueCollection indexer joins several values stored
			// under one key with commas.
			NameValueCollection includedAbbreviations = m_objConfiguration.Abbreviations.GetIncluded();
			if (includedAbbreviations != null)
			{
				string[] arrKeys = includedAbbreviations.AllKeys;
				foreach (string strKey in arrKeys)
				{
					if (string.Compare(strKey, text, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						return includedAbbreviations[strKey];
					}
				}
			}
			return null;
		}
	}
}
