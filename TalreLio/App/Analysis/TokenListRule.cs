using System.Collections.Specialized;
using System;
using TalreLio.CodeItRight.Cmd;

namespace App.Analysis
{
    internal sealed class TokenListRule : PatternRuleBase
    {
        /// <summary>
        /// When false, more values than the ConstantPool limit make Validate throw.
        /// </summary>
        private bool allowsMultiple;
        private bool required;

        public TokenListRule(): this(null, string.Empty, ConstantPool.ReadInt(28) != 0, ConstantPool.ReadInt(32) != 0) { }

        /// <summary>
        /// A null config is accepted here but makes Validate throw through EnsureConfigured.
        /// </summary>
        public TokenListRule(MatchEntry config, string pattern, bool required, bool allowsMultiple): base(config, pattern)
        {
            this.required = required;
            this.allowsMultiple = allowsMultiple;
        }

        /// <summary>
        /// Throws CommandLineArgumentException for a missing required switch, an empty value list
        /// under the default pattern, too many values, or a value the pattern rejects.
        /// </summary>
        public void Validate(StringMultiValueTable textValues)
        {
            EnsureConfigured();

            string columnName = Config.FirstValue;
            // An absent switch that is not required passes without further checks.
            if (!textValues.ContainsKey(columnName))
            {
                if (required)
                {
                    throw new CommandLineArgumentException(string.Format(StringPool.GetString(93), columnName));
                }
            }
            else
            {
                StringCollection columnData = textValues.GetValues(columnName);
                // Compares pattern text, so the check applies only when the pattern equals the
                // default used for empty patterns.
                if (Pattern.ToString() == StringPool.GetString(88))
                {
                    if (columnData.Count == 0)
                    {
                        throw new CommandLineArgumentException(string.Format(StringPool.GetString(172), columnName));
                    }
                }

                if (columnData.Count > ConstantPool.ReadInt(16) && !allowsMultiple)
                {
                    throw new CommandLineArgumentException(string.Format(StringPool.GetString(243), columnName));
                }

                // Every value must match; the first failure is reported together with the switch
                // name.
                for (int count = columnData.Count, index = ConstantPool.ReadInt(20); index < count; index += ConstantPool.ReadInt(24))
                {
                    string input = columnData[index];
                    if (!Pattern.IsMatch(input))
                    {
                        throw new CommandLineArgumentException(string.Format(StringPool.GetString(342), input, columnName));
                    }
                }
            }
        }
    }
}
