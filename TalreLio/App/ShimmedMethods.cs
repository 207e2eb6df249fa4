/*
 * Implements word rewriting by affix rules, plus a small growable string list and a 32-bit FNV-1a
 * string hash. CompilePattern turns a condition pattern into per-character bitmasks on a
 * RuleEntry, with bit N of a character's byte meaning that character is allowed at condition
 * position N. ApplyForwardRule and ApplyBackwardRule test those masks against the start or end of
 * a word, then strip and append text. ReplaceSuffixRule and ReplacePrefixRule undo those two
 * rewrites and re-check the same conditions on the restored word. CompilePattern must run on an
 * entry before any of the matchers use it.
 */
using System;

namespace App
{
    /// <summary>
    /// Stateless helpers: every method is static and reads or writes only the RewriteSpec or
    /// RuleEntry passed in.
    /// </summary>
    internal sealed class RewriteRules {
        public RewriteRules() {
        }
        /// <summary>
        /// Tries the rules in collection order and returns the first successful rewrite, or the
        /// word unchanged if no rule's leading conditions all match.
        /// </summary>
        public static string ApplyForwardRule(string word, RewriteSpec spec) {
            RuleCollection rules = spec.GetRules();
            for (int count = rules.GetCount(), index = 0; index < count; index++) {
                RuleEntry entry = rules.GetItem(index);
                // Words shorter than the condition count are skipped so the indexing below stays
                // in range.
                if (word.Length >= entry.GetConditionCount()) {
                    int matched = 0;
                    int position = 0;
                    while (position < entry.GetConditionCount()) {
                        int ch = word[position];
                        // A character whose code is at or past the mask array's length can never
                        // match; the loop stops at the first failing position, so matched reaches
                        // the count only when every position passes.
                        if (ch >= entry.GetConditions().Length || (entry.GetConditions()[ch] & 1 << position) != 1 << position) {
                            break;
                        }
                        matched = matched + 1;
                        position = position + 1;
                    }
                    if (matched == entry.GetConditionCount()) {
                        // Drops as many leading characters as the strip text is long, without
                        // checking that they equal it, then prepends the append text; the word
                        // must be at least that long.
                        string result = word.Substring(entry.GetStrip().Length);
                        result = string.Concat(entry.GetAppend(), result);
                        return result;
                    }
                }
            }
            return word;
        }
        /// <summary>
        /// Mirrors ApplyForwardRule, but aligns the conditions with the last characters of the word
        /// and rewrites its end.
        /// </summary>
        public static string ApplyBackwardRule(string word, RewriteSpec spec) {
            RuleCollection rules = spec.GetRules();
            for (int count = rules.GetCount(), index = 0; index < count; index++) {
                RuleEntry entry = rules.GetItem(index);
                if (word.Length >= entry.GetConditionCount()) {
                    int matched = 0;
                    int position = 0;
                    while (position < entry.GetConditionCount()) {
                        // Position 0 maps to the first of the last GetConditionCount characters,
                        // e.g. count 2 on "toys" tests 'y' then 's'.
                        int ch = word[word.Length - (entry.GetConditionCount() - position)];
                        if (ch >= entry.GetConditions().Length || (entry.GetConditions()[ch] & 1 << position) != 1 << position) {
                            break;
                        }
                        matched = matched + 1;
                        position = position + 1;
                    }
                    if (matched == entry.GetConditionCount()) {
                        // For example, strip "y" and append "ies" turn "pony" into "pon" + "ies" =
                        // "ponies".
                        int keepLength = word.Length - entry.GetStrip().Length;
                        return string.Concat(word.Substring(0, keepLength), entry.GetAppend());
                    }
                }
            }
            return word;
        }
        /// <summary>
        /// For example, "[^aeiou]y" sets bit 0 on every character except the five vowels and bit 1
        /// on 'y', giving a condition count of 2.
        /// </summary>
        public static void CompilePattern(string pattern, RuleEntry entry) {
            bool negate, inBracket, commit;
            int position;
            char[] bracketChars;
            int bracketCount;
            int index = 0;
            // Clears every mask first so an entry can be recompiled without keeping bits from a
            // previous pattern.
            while (index < entry.GetConditions().Length) {
                entry.GetConditions()[index] = 0;
                index = index + 1;
            }
            // The lone "." pattern means no conditions at all, so every word long enough passes.
            if (string.Equals(pattern, ".")) {
                entry.SetConditionCount(0);
                return;
            }
            negate = false;
            inBracket = false;
            commit = false;
            position = 0;
            // Characters inside one bracket group are buffered here until its closing ']' and are
            // applied together; the buffer holds 200 of them.
            bracketChars = new char[200];
            bracketCount = 0;
            string text = pattern;
            int charIndex = 0;
            while (charIndex < text.Length) {
                char ch = text[charIndex];
                if (ch == '[') {
                    inBracket = true;
                } else if (ch == '^' && inBracket == true) {
                    negate = true;
                } else if (ch == ']') {
                    commit = true;
                } else if (inBracket == true) {
                    bracketChars[bracketCount] = ch;
                    bracketCount = bracketCount + 1;
                } else {
                    commit = true;
                }
                // Each committed element, whether a bracket group, '.', or a single character,
                // uses exactly one position and then advances it.
                if (commit == true) {
                    if (inBracket == true) {
                        if (negate == true) {
                            // Negation first allows every character at this position, then clears
                            // the bits of the listed characters that fall inside the array.
                            int all = 0;
                            while (all < entry.GetConditions().Length) {
                                entry.GetConditions()[all] = (byte)(entry.GetConditions()[all] | 1 << position);
                                all = all + 1;
                            }
                            for (int n = 0; n < bracketCount; n = n + 1) {
                                int excluded = bracketChars[n];
                                if (excluded < entry.GetConditions().Length) {
                                    entry.GetConditions()[excluded] = (byte)(entry.GetConditions()[excluded] & ~(1 << position));
                                }
                            }
                        } else {
                            for (int p = 0; p < bracketCount; p = p + 1) {
                                int included = bracketChars[p];
                                if (included < entry.GetConditions().Length) {
                                    entry.GetConditions()[included] = (byte)(entry.GetConditions()[included] | 1 << position);
                                }
                            }
                        }
                        inBracket = false;
                        negate = false;
                        bracketCount = 0;
                    } else if (ch == '.') {
                        int any = 0;
                        while (any < entry.GetConditions().Length) {
                            entry.GetConditions()[any] = (byte)(entry.GetConditions()[any] | 1 << position);
                            any = any + 1;
                        }
                    } else {
                        // A literal character sets its bit only if its code fits the mask array;
                        // otherwise nothing can match at this position.
                        int single = ch;
                        if (single < entry.GetConditions().Length) {
                            entry.GetConditions()[single] = (byte)(entry.GetConditions()[single] | 1 << position);
                        }
                    }
                    commit = false;
                    position = position + 1;
                }
                charIndex = charIndex + 1;
            }
            // The number of committed elements becomes the condition count that the matchers loop
            // over.
            entry.SetConditionCount(position);
        }
        /// <summary>
        /// Inverts ApplyForwardRule: the word must begin with the append text and be longer than
        /// it; that text is replaced by the strip text, and the result is returned only if it
        /// satisfies the leading conditions.
        /// </summary>
        public static string ReplaceSuffixRule(string word, RuleEntry entry) {
            int remaining = word.Length - entry.GetAppend().Length;
            if (remaining > 0) {
                // Checks that the restored word, of length remaining plus strip length, has enough
                // characters for every condition position.
                if (remaining + entry.GetStrip().Length >= entry.GetConditionCount()) {
                    if (word.StartsWith(entry.GetAppend()) == true) {
                        string result = word.Substring(entry.GetAppend().Length);
                        result = string.Concat(entry.GetStrip(), result);
                        int matched = 0;
                        int position = 0;
                        while (position < entry.GetConditionCount()) {
                            // Unlike the Apply methods, this loop does not stop early; it counts
                            // passing positions, and the result is accepted only when all of them
                            // pass.
                            int ch = result[position];
                            if (ch < entry.GetConditions().Length) {
                                if ((entry.GetConditions()[ch] & 1 << position) == 1 << position) {
                                    matched = matched + 1;
                                }
                            }
                            position = position + 1;
                        }
                        if (matched == entry.GetConditionCount()) {
                            return result;
                        }
                    }
                }
            }
            return word;
        }
        /// <summary>
        /// Inverts ApplyBackwardRule: a word ending in the append text gets that text replaced by
        /// the strip text, e.g. "ponies" with append "ies" and strip "y" gives "pony", then the
        /// trailing conditions are checked.
        /// </summary>
        public static string ReplacePrefixRule(string word, RuleEntry entry) {
            int remaining = word.Length - entry.GetAppend().Length;
            if (remaining > 0) {
                if (remaining + entry.GetStrip().Length >= entry.GetConditionCount()) {
                    if (word.EndsWith(entry.GetAppend())) {
                        string result = word.Substring(0, remaining);
                        result = string.Concat(result, entry.GetStrip());
                        int matched = 0;
                        int position = 0;
                        while (position < entry.GetConditionCount()) {
                            // Indexes the last GetConditionCount characters of the restored word,
                            // matching ApplyBackwardRule's alignment.
                            int ch = result[result.Length - (entry.GetConditionCount() - position)];
                            if (ch < entry.GetConditions().Length) {
                                if ((entry.GetConditions()[ch] & 1 << position) == 1 << position) {
                                    matched = matched + 1;
                                }
                            }
                            position = position + 1;
                        }
                        if (matched == entry.GetConditionCount()) {
                            return result;
                        }
                    }
                }
            }
            return word;
        }
    }
    [System.Reflection.DefaultMember("Item")]
    internal class StringList {
        private const int InitialCapacity = 1;
        private string[] items;
        private int count;
        public StringList() {
        }
        public string[] GetItems() {
            return items;
        }
        /// <summary>
        /// Null values are ignored, and each Add to a full list copies the array into one that is a
        /// single slot larger.
        /// </summary>
        public void Add(string value) {
            if (value == null) {
                return;
            }
            if (count == 0) {
                items = new string[1];
            } else if (count == items.Length) {
                Grow();
            }
            items[count] = value;
            count = count + 1;
        }
        /// <summary>
        /// Appends another list's items in one copy after sizing the backing array to the combined
        /// count; a null or empty source leaves this list unchanged.
        /// </summary>
        public void AddRange(StringList other) {
            if (other != null) {
                int otherCount = other.GetCount();
                if (otherCount == 0) {
                    return;
                }
                string[] otherItems = other.GetItems();
                if (otherItems == null) {
                    return;
                }
                // When this list is empty, Grow(capacity) allocates an array of exactly otherCount
                // slots before the copy.
                if (count == 0) {
                    Grow(otherCount);
                } else if (items.Length < count + otherCount) {
                    Grow(count + otherCount);
                }
                System.Array.Copy(otherItems, 0, items, count, otherCount);
                count = count + otherCount;
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int GetCount() {
            return count;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string GetItem(int index) {
            if (items != null) {
                if (index < count) {
                    return items[index];
                }
            }
            return null;
        }
        /// <summary>
        /// Drops the backing array, so the next Add or AddRange allocates a new one.
        /// </summary>
        public void Clear() {
            items = null;
            count = 0;
        }
        private void Grow() {
            string[] grown = new string[items.Length + 1];
            System.Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        /// <summary>
        /// Allocates an array of exactly the given capacity and copies the current items into it;
        /// if the list has no array yet, one is created first so the copy has a source.
        /// </summary>
        private void Grow(int capacity) {
            string[] grown = new string[capacity];
            if (items == null) {
                items = new string[capacity];
            }
            System.Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
    }
    internal sealed class Fnv1aHasher {
        /// <summary>
        /// Returns 0 for null and the FNV offset basis 2166136261 for an empty string.
        /// </summary>
        internal static uint ComputeHash(string text) {
            uint hash = default(uint);
            if (text != null) {
                hash = 2166136261u;
                int index = 0;
                while (index < text.Length) {
                    // Each UTF-16 code unit is XORed in whole rather than byte by byte, then
                    // multiplied by the FNV prime with 32-bit wraparound.
                    hash = (text[index] ^ hash) * 16777619u;
                    index++;
                }
            }
            return hash;
        }
    }
    internal sealed class StringSuffixTest {
        protected internal static readonly StringSuffixTest Default;
    }
}
