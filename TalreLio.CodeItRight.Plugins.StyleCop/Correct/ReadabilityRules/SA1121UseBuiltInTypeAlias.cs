/*
 * Replaces a framework type name on a flagged line with its C# keyword alias, such as System.Int32
 * or Int32 with int. Correct reads the alias from the first single-quoted text in the rule's name
 * and finds its row in the BuiltInTypes table. It then searches the line for a whole-word
 * occurrence of the full name, and then of the short name. The first occurrence found is replaced
 * by the alias in one edit. Any case where nothing can be replaced ends in an exception.
 */
using System;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    [Serializable]
    public sealed class SA1121UseBuiltInTypeAlias : ReadabilityRulesCorrectBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SA1121UseBuiltInTypeAlias class.
        /// </summary>
        public SA1121UseBuiltInTypeAlias(ViolationRule parentRule) : base(parentRule)
        {
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// Each row holds three forms of one type: the namespace-qualified name at index 0, the
        /// short name at index 1, and the C# alias at index 2. Rows are looked up by the alias.
        /// </summary>
        private static readonly string[][] BuiltInTypes = new string[][]
        {
            new string[]{ "System.Boolean", "Boolean", "bool" },
            new string[]{ "System.Byte", "Byte", "byte" },
            new string[]{ "System.Char", "Char", "char" },
            new string[]{ "System.Decimal", "Decimal", "decimal" },
            new string[]{ "System.Double", "Double", "double" },
            new string[]{ "System.Int16", "Int16", "short" },
            new string[]{ "System.Int32", "Int32", "int" },
            new string[]{ "System.Int64", "Int64", "long" },
            new string[]{ "System.Object", "Object", "object" },
            new string[]{ "System.SByte", "SByte", "sbyte" },
            new string[]{ "System.Single", "Single", "float" },
            new string[]{ "System.String", "String", "string" },
            new string[]{ "System.UInt16", "UInt16", "ushort" },
            new string[]{ "System.UInt32", "UInt32", "uint" },
            new string[]{ "System.UInt64", "UInt64", "ulong" }
        };

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the text short descriptions of the auto corrections options.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { "Replace the type with the built-in alias for the type" }; }
        }

        /// <summary>
        /// Gets the description of the code correction.
        /// </summary>
        public override string CorrectDescription
        {
            get { return "Replace the type with the built-in alias for the type."; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Corrects the code.
        /// </summary>
        /// <param name="correctionOptionIndex">The selected correction option index. Use this param to change the behavior of the code fixing.</param>
        /// <returns><value>True</value> if the code was modified.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo projectFile;
                IRegionInfo region;
                ParentRule.ResolveElementLocation(out projectFile, out region);
                if (projectFile != null)
                {
                    // The clone keeps the resolved region unchanged. Its columns are overwritten
                    // below once the type name is located.
                    IRegionInfo reg = (IRegionInfo)region.Clone();
                    reg.EndColumn++;
                    reg.EndOffset++;

                    string line = projectFile.GetLineText(reg);
                    if (line != null)
                    {
                        if (line.Length > 0)
                        {
                            string typeName = GetBuiltInTypeName(ParentRule.Name);
                            if (typeName != null)
                            {
                                int index = GetBuildInTypeNameIndex(typeName);
                                if (index >= 0)
                                {
                                    // Both names are searched because either form may appear. The
                                    // full name is checked first, because the short name also
                                    // matches inside it: in "System.Int32" the '.' before "Int32"
                                    // counts as a word boundary.
                                    int typeNameIndex = IndexOfBuildInType(line, BuiltInTypes[index][0]);
                                    int shortTypeNameIndex = IndexOfBuildInType(line, BuiltInTypes[index][1]);

                                    if (typeNameIndex >= 0)
                                    {
                                        // Columns are 1-based and the end is exclusive. For "
                                        // System.Int32 x;" the index 4 gives StartColumn 5 and
                                        // EndColumn 5 + 12 = 17, so "System.Int32" is replaced by
                                        // "int".
                                        reg.StartColumn = typeNameIndex + 1;
                                        reg.EndColumn = reg.StartColumn + BuiltInTypes[index][0].Length;
                                    }
                                    else if (shortTypeNameIndex >= 0)
                                    {
                                        reg.StartColumn = shortTypeNameIndex + 1;
                                        reg.EndColumn = reg.StartColumn + BuiltInTypes[index][1].Length;
                                    }

                                    // Replaces only when one of the two names was found. Otherwise
                                    // control falls through to the exception below.
                                    if (typeNameIndex >= 0 || shortTypeNameIndex >= 0)
                                    {
                                        projectFile.ReplaceCodeBlock(reg, BuiltInTypes[index][2]);

                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Thrown when the file, the line, the quoted alias, its table row or the type name
                // on the line cannot be found.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        /// <summary>
        /// Returns the text between the first two single quotes in the string. For "a'int'b", p is
        /// 1 and lp is 5, so Substring(2, 3) gives "int". With fewer than two quotes it returns
        /// null.
        /// </summary>
        private string GetBuiltInTypeName(string s)
        {
            int p = s.IndexOf('\'');
            if (p >= 0)
            {
                int lp = s.IndexOf('\'', p + 1);
                if (p < lp)
                {
                    return s.Substring(p + 1, lp - p - 1);
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the table row whose alias exactly equals the string, using an invariant-culture
        /// comparison. It returns -1 when no row matches.
        /// </summary>
        private int GetBuildInTypeNameIndex(string s)
        {
            for (int i = 0, n = BuiltInTypes.Length; i < n; i++)
            {
                string typeName = BuiltInTypes[i][2];
                if (String.Compare(typeName, s, StringComparison.InvariantCulture) == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first index where the value occurs as a whole word: preceded by the start of
        /// the string or a character that is not a letter or digit, and followed by the end of the
        /// string or such a character. It returns -1 when there is none. For "MyInt32 Int32" and
        /// "Int32", the hit at 2 follows 'y' and is skipped, so 8 is returned.
        /// </summary>
        private int IndexOfBuildInType(string s, string value)
        {
            int p = s.IndexOf(value);
            while (p >= 0)
            {
                if (p == 0 || !Char.IsLetterOrDigit(s[p - 1]))
                {
                    // A match that runs to the end of the string has nothing after it to check, so
                    // it is accepted.
                    if (p + value.Length >= s.Length)
                    {
                        break;
                    }

                    if (!Char.IsLetterOrDigit(s[p + value.Length]))
                    {
                        break;
                    }
                }

                p = s.IndexOf(value, p + 1);
            }

            return p;
        }

        #endregion Methods
    }
}
