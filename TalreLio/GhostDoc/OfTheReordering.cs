using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc {
	/// <summary>
	/// Builds "X of the Y" phrases from name words, so "Get", "Item", "Count" can read "Count of
	/// the item". It only has static members.
	/// </summary>
	public sealed class OfTheReordering {
		OfTheReordering() {// cannot be instantiated
		}// ctr
		/// <summary>
		/// Only the last word can lead the reordering, and it must be one of the OfTheWords. Counts
		/// are taken from firstWordIndex, so with firstWordIndex 1 and four words, three words take
		/// part.
		/// </summary>
		public static bool IsPossible(RuleConfiguration configuration, Words words, int firstWordIndex) {
			// no "of the" is possible if :
			//      - words don't have "of the" as the concept ("Is", "Get", "Can")
			//		- only one word available for reordering
			//		- first word is determiner or noun and there are only two words in total
			//      - first word is determiner and second is noun and there are only three words in total
			//      - first word is noun and second is determiner and there are only three words in total

			if (!configuration.OfTheWords.Contains(words.Last)) {
				return false;
			}
			int wordCount = words.Count - firstWordIndex;
			if (wordCount == 1) {
				return false;
			}
			string firstWord = words[firstWordIndex];
			switch (wordCount) {
				// With two words, an adjective or no-"the" first word makes the reordering read
				// badly, so it is refused.
				case 2: // "Is disabled"
					if (configuration.OfTheWordAdjectives.Contains(firstWord)) {
						return false;
					}
					if (configuration.NoTheWords.Contains(firstWord)) {
						return false;
					}
					break;
				// With three words, an adjective next to a no-"the" word, in either order, is
				// refused.
				case 3: // "$Is enabled today" or "Is $the default key"
					string secondWord = words[firstWordIndex + 1];
					if (configuration.NoTheWords.Contains(firstWord) && configuration.OfTheWordAdjectives.Contains(secondWord)) {
						return false;
					}
					if (configuration.OfTheWordAdjectives.Contains(firstWord) && configuration.NoTheWords.Contains(secondWord)) {
						return false;
					}
					break;
			}
			return true;
		}// bool IsPossible(RuleConfiguration, Words, firstWordIndex)

		/// <summary>
		/// Returns an empty string in the same base cases where IsPossible fails. Callers that skip
		/// IsPossible can still get partial text for the refused 2- and 3-word shapes.
		/// </summary>
		public static string GetReorderedText(RuleConfiguration configuration, Words words, int firstWordIndex) {
			// no "of the" is possible if :
			//      - words don't have "of the" as the concept ("Is", "Get", "Can")
			//		- only one word available for reordering
			if (!configuration.OfTheWords.Contains(words.Last)) {
				return string.Empty;
			}
			if (words.Count - firstWordIndex == 1) {
				return string.Empty;
			}
			string firstWord = words[firstWordIndex];
			string reordered = null;
			// A leading adjective stays in front: for words "enabled", "x", "today" the result is
			// "enabled today of the x", and "the" is dropped if "x" is a no-"the" word.
			if (configuration.OfTheWordAdjectives.Contains(firstWord))// "Is enabled today"
			{
				reordered = firstWord + " " + words.Last + " of";
				if (!(configuration.NoTheWords.Contains(words[firstWordIndex + 1]))) {
					reordered += " the";
				}
				reordered += " " + words.Between(firstWordIndex + 1, words.Count - 2);
				return reordered;
			}
			string secondWord = words[words.Count - 2];
			// A second-to-last adjective moves in front of the last word, and the words before it
			// follow "of".
			if (configuration.OfTheWordAdjectives.Contains(secondWord))// "Can count up"
			{
				reordered = secondWord + " " + words.Last + " of";
				if (!(configuration.NoTheWords.Contains(firstWord))) {
					reordered += " the";
				}
				reordered += " " + words.Between(firstWordIndex, words.Count - 3);
				return reordered;
			}
			// The default form is the last word, then "of", then "the" (unless the first word is a
			// no-"the" word), then the words from firstWordIndex up to the second-to-last.
			reordered = words.Last + " of ";
			if (!(configuration.NoTheWords.Contains(firstWord))) {
				reordered += "the ";
			}
			reordered += words.Between(firstWordIndex, words.Count - 2);
			return reordered;
		}// string GetReorderedText(manager, words, firstWordIndex)

		/// <summary>
		/// Reorders from the first word and sentence-cases the result. Empty reordered text yields
		/// just ".".
		/// </summary>
		public static string GetSentence(RuleConfiguration configuration, Words words) {
			return (Words.ToSentenceCase(OfTheReordering.GetReorderedText(configuration, words, 0)) + ".");
		}// string GetSentence(manager, words)

		/// <summary>
		/// The method's verb opens the sentence, and reordering starts at the second word. "the" is
		/// added before the reordered text unless its first word is a no-"the" word.
		/// </summary>
		public static string GetSentence(RuleConfiguration configuration, MethodNameWords words) {
			string sentence = words.FirstAsVerbStartingSentence;
			string reordered = OfTheReordering.GetReorderedText(configuration, words, 1);
			int separatorIndex = reordered.IndexOf(' ');
			string firstWord = (separatorIndex != -1 ? reordered.Substring(0, separatorIndex) : reordered);
			if (!configuration.NoTheWords.Contains(firstWord)) {
				sentence += " the";
			}
			sentence += " " + reordered + ".";
			return sentence;
		}// string GetSentence(manager, MethodNameWords)

		/// <summary>
		/// A null or empty start yields a sentence that begins with a space, because " the" or " "
		/// is appended next.
		/// </summary>
		public static string GetSentence(RuleConfiguration configuration, Words words, string startOfSentence) {
			string sentence;
			if (startOfSentence == null || startOfSentence.Length == 0) {
				sentence = string.Empty;
			} else {
				sentence = Words.ToSentenceCase(startOfSentence);
			}
			string reordered = OfTheReordering.GetReorderedText(configuration, words, 0);
			int separatorIndex = reordered.IndexOf(' ');
			string firstWord = (separatorIndex != -1 ? reordered.Substring(0, separatorIndex) : reordered);
			if (!configuration.NoTheWords.Contains(firstWord)) {
				sentence += " the";
			}
			sentence += " " + reordered + ".";
			return sentence;
		}// string GetSentence(manager, Words, string)
	}// class OfTheReordering
}// namespace
