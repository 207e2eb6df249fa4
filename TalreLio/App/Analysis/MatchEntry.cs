using System;
using System.Globalization;

namespace App.Analysis
{
    /// <summary>
    /// Describes a switch by two names (both kept lower-case) and a third value that is never null.
    /// </summary>
    internal sealed class MatchEntry
    {
        private string firstValue;
        private string secondValue;
        private string thirdValue;
        public MatchEntry(string firstValue, string secondValue, string thirdValue)
        {
            // Removes a prefix character when one of two positions holds a pooled character; an
            // empty string throws IndexOutOfRangeException here.
            if (firstValue[ConstantPool.ReadInt(80)] == ConstantPool.ReadInt(84) || firstValue[ConstantPool.ReadInt(88)] == ConstantPool.ReadInt(92))
            {
                this.firstValue = firstValue.Substring(ConstantPool.ReadInt(96)).ToLower(CultureInfo.InvariantCulture);
            }
            else
            {
                this.firstValue = firstValue.ToLower(CultureInfo.InvariantCulture);
            }

            if (secondValue[ConstantPool.ReadInt(100)] == ConstantPool.ReadInt(104) || secondValue[ConstantPool.ReadInt(108)] == ConstantPool.ReadInt(112))
            {
                this.secondValue = secondValue.Substring(ConstantPool.ReadInt(116)).ToLower(CultureInfo.InvariantCulture);
            }
            else
            {
                this.secondValue = secondValue.ToLower(CultureInfo.InvariantCulture);
            }

            // A null third value becomes String.Empty, so callers need not check it for null.
            this.thirdValue = thirdValue == null ? String.Empty : thirdValue;
        }

        public string FirstValue
        {
            get
            {
                return firstValue;
            }
        }

        public string SecondValue
        {
            get
            {
                return secondValue;
            }
        }

        public string ThirdValue
        {
            get
            {
                return thirdValue;
            }
        }

        /// <summary>
        /// Strips a leading switch prefix the same way the constructor does, then compares against
        /// either name. Case is ignored only when the pooled flag is set.
        /// </summary>
        public bool Matches(string match)
        {
            // An empty match string throws here, because a character index is read before any
            // length check.
            if (match[ConstantPool.ReadInt(36)] == ConstantPool.ReadInt(40) || match[ConstantPool.ReadInt(44)] == ConstantPool.ReadInt(48))
            {
                match = match.Substring(ConstantPool.ReadInt(52));
            }
            if (String.Compare(firstValue, match, ConstantPool.ReadInt(56) != 0, CultureInfo.InvariantCulture) == 0)
            {
                return ConstantPool.ReadInt(60) != 0;
            }
            return String.Compare(secondValue, match, ConstantPool.ReadInt(64) != 0, CultureInfo.InvariantCulture) == ConstantPool.ReadInt(68);
        }

        /// <summary>
        /// Returns the first entry that matches in array order, so duplicate names resolve to the
        /// earlier entry; null means no entry matched.
        /// </summary>
        public static MatchEntry FindMatch(string match, MatchEntry[] subclasses)
        {
            for (int count = subclasses.Length, index = ConstantPool.ReadInt(72); index < count; index += ConstantPool.ReadInt(76))
            {
                MatchEntry descriptor = subclasses[index];
                if (descriptor.Matches(match))
                {
                    return descriptor;
                }
            }
            return null;
        }
    }
}
