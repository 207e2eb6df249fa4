using TalreLio.GhostDoc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// Represents the individual words of a name in their original spelling.
	/// </summary>
	public class Verbatim
	{
		/// <summary>
		/// Splits a name into words and keeps the original spelling of each word.
		/// </summary>
		private RuleConfiguration m_objConfiguration;
		private string m_strOriginalText;
		private List<string> m_lstWords;

		/// <summary>
		/// Returns a copy of the list.
		/// </summary>
		internal ArrayList List
		{
			get
			{
				// A new ArrayList on each call, so changes to it never reach the stored words.
				return new ArrayList(this.m_lstWords);
			}
		}

		internal static List<string> SplitWords(string originalText)
		{
			List<string> lstWords = new List<string>();
			if (string.IsNullOrEmpty(originalText))
				return lstWords;

			// Underscores separate words and are dropped, and runs of them give no empty words;
			// for example "m_strName" gives "m", "str", "Name".
			string[] words = originalText.Split("_".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			if (words != null)
			{
				for (int j = words.Length, i = 0; i < j; i++)
				{
					string word = words[i];
					lstWords.AddRange(SplitWordsInternal(word));
				}
			}
			return lstWords;
		}

		private static List<string> SplitWordsInternal(string originalText)
		{
			List<string> lstWords = new List<string>();

			string strWord;
			int nWordLength = originalText.Length;
			int nIndex;
			// Scans from the end; each upper-case letter closes the word that starts at it, and
			// the words are inserted at the front to keep their order.
			for ( nIndex = nWordLength - 1; nIndex >= 0; nIndex-- )
			{
				if ( char.IsUpper(originalText[ nIndex ]) )
				{
					int nCurrentWordLength = nWordLength - nIndex;
					if ( nCurrentWordLength == 1 )
					{
						// A capital at the very end takes in every capital before it, so "GetXML"
						// gives "Get", "XML". Capitals in the middle are split one per letter:
						// "XMLReader" gives "X", "M", "L", "Reader".
						while ( nIndex > 0 && char.IsUpper(originalText[ nIndex - 1 ]) )
						{
							nIndex--;
							nCurrentWordLength++;
						}

						strWord = originalText.Substring(nIndex, nCurrentWordLength);
						lstWords.Insert(0, strWord);
					}
					else
					{
						strWord = originalText.Substring(nIndex, nCurrentWordLength);
						lstWords.Insert(0, strWord);						
					}
								
					nWordLength = nIndex;
				}
			}
						
			// Any text left before the first capital, for example "get" in "getName", becomes the
			// first word.
			if ( nWordLength != 0 )
			{
				strWord = originalText.Substring(0, nWordLength);
				lstWords.Insert(0, strWord);
			}
		
			return lstWords;
		}
		
		public int Count
		{
			get
			{
				return m_lstWords.Count;
			}
		}

		public string this[int index]
		{
			get
			{
				// An index past the end gives an empty string; a negative index throws.
				if ( m_lstWords == null || m_lstWords.Count <= index )
				{
					return string.Empty;
				}

				return m_lstWords[index];
			}
		}

		/// <summary>
		/// Gets the first individual word, in its original casing.
		/// </summary>
		[Discoverable]
		[Description("The first of the individual words, in its original casing.")]
		public string First
		{
			get
			{
				if ( m_lstWords == null || m_lstWords.Count <= 0 )
				{
					return string.Empty;
				}

				return m_lstWords[ 0 ];
			}
		}

		/// <summary>
		/// Gets the last individual word, in its original casing.
		/// </summary>
		[Discoverable]
		[Description("The last of the individual words, in its original casing.")]
		public string Last
		{
			get
			{
				// Throws on an empty name, unlike First.
				return m_lstWords[ m_lstWords.Count - 1 ];
			}
		}
		
		/// <summary>
		/// Returns the verbatim contents of the name from the specified index to the end.
		/// </summary>
		/// <param name="startIndex">The index at which to start.</param>
		/// <returns>The verbatim text.</returns>
		public string From(int startIndex)
		{
			if (startIndex < 0)
			{
				throw new ArgumentOutOfRangeException("startIndex", startIndex, "index must be greater or equal 0.");
			}
			
			if ( startIndex == 0 )
			{
				// Index 0 returns the original text, underscores included, while later indexes
				// join words without them.
				return m_strOriginalText;
			}

			if ( startIndex >= m_lstWords.Count )
			{
				return string.Empty;
			}

			return string.Join("", m_lstWords.ToArray(), startIndex, m_lstWords.Count - startIndex);
		}

		/// <summary>
		/// Gets the verbatim contents of the name except the first word.
		/// </summary>
		[Discoverable]
		[Description("The verbatim text except the first word.")]
		public string ExceptFirst
		{
			get
			{
				return From(1);
			}
		}
		
		/// <summary>
		/// Returns the verbatim contents of the name from the beginning to the specified index.
		/// </summary>
		/// <param name="endIndex">The index at which to stop.</param>
		/// <returns>The verbatim text.</returns>
		public string UpTo(int endIndex)
		{
			if ( endIndex < 0 )
			{
				return string.Empty;
			}
			
			if ( endIndex == 0 )
			{
				return this.First;
			}

			if ( endIndex >= m_lstWords.Count )
			{
				return m_strOriginalText;
			}
				
			string[] words = m_lstWords.ToArray();
				
			// endIndex is inclusive: UpTo(1) on "GetNameValue" gives "GetName".
			return string.Join("", words, 0, endIndex + 1);
		}

		/// <summary>
		/// Gets the verbatim contents of the name except the last word.
		/// </summary>
		[Discoverable]
		[Description("The verbatim text except the last word.")]
		public string ExceptLast
		{
			get
			{
				// One word gives UpTo(-1), that is an empty string; an empty name gives the same.
				return this.UpTo(this.Count - 2);
			}
		}

		/// <summary>
		/// Gets the verbatim contents of the name except the last two words.
		/// </summary>
		[Discoverable]
		[Description("The verbatim text except the last two words.")]
		public string ExceptLastTwo
		{
			get
			{
				return this.UpTo(this.Count - 3);
			}
		}
		
		/// <summary>
		/// Returns the verbatim contents between the two specified indexes. If either of
		/// the values is higher than the last index, it will be set to the last index.
		/// </summary>
		/// <param name="startIndex">The index at which to start.</param>
		/// <param name="endIndex">The index at which to stop.</param>
		/// <returns>The verbatim text.</returns>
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

			// Equal indexes are allowed and return a single word.
			if ( startIndex > endIndex )
			{
				throw new ArgumentException("Start index must be below end index");
			}

			if ( startIndex >= m_lstWords.Count )
			{
				return string.Empty;
			}

			// An end index past the last word is clipped; for example Between(1, 9) on three words
			// joins words 1 and 2.
			int nRealEndIndex = endIndex < m_lstWords.Count ? endIndex : m_lstWords.Count - 1;
				
			string[] words = m_lstWords.ToArray();

			return string.Join("", words, startIndex, nRealEndIndex - startIndex + 1);
		}

		/// <summary>
		/// Gets all words between the first and the last, divided by space characters.
		/// </summary>
		[Discoverable]
		[Description("All words between the first and the last, divided by space characters.")]
		public string BetweenFirstAndLast
		{
			get
			{
				// With fewer than three words there is nothing between the first and the last.
				if ( this.Count < 3 )
				{
					return string.Empty;
				}
				return this.Between(1, this.Count - 2);
			}
		}

		public Verbatim(RuleConfiguration configuration, string originalText)
		{
			this.m_objConfiguration = configuration;
			this.m_strOriginalText = originalText;
			// Words are split once, here; later changes to the configuration do not split them
			// again.
			this.m_lstWords = Verbatim.SplitWords(this.m_strOriginalText);
		}
	}
}
