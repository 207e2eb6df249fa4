/*
 * Shared base for the ordering-rule corrections. It holds a settable CanCorrect flag and two
 * text-rewriting helpers that the derived corrections call. ReplaceModifier edits one declaration
 * line in place, moving a modifier keyword to just after the line's indent unless that keyword
 * sits inside a comment. ReorderUsings asks the parser service for the using block at a given
 * position and splits its directives into System, other and alias groups. It sorts each group and
 * writes the groups back over the block's region, separated by blank lines, using
 * BuildUsingStatements to join each group.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Plugins.StyleCop.Properties;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.OrderingRules
{
    [Serializable]
    public abstract class OrderingRulesCorrectBase : CorrectBase
    {
        /// <summary>
        /// Backing store for CanCorrect; it starts false and changes only when a caller sets it.
        /// </summary>
        private bool _canCorrect;

        protected OrderingRulesCorrectBase(ViolationRule parentRule) : base(parentRule)
        {
        }

        #region CorrectBase Properties

        public override bool CanCorrect
        {
            get { return _canCorrect; }
            set { _canCorrect = value; }
        }

        public override bool SkipOnCheckAll
        {
            get { return false; }
        }

        #endregion CorrectBase Properties

        /// <summary>
        /// Moves the first occurrence of modifierStr that has a space on each side to the front of
        /// line, right after indent, and keeps the text before and after it. Example: with indent
        /// of four spaces and modifier "protected", the line "    internal protected void M()" has
        /// " protected " at index 12, keeps "internal " and "void M()", and becomes "    protected
        /// internal void M()".
        /// </summary>
        protected internal void ReplaceModifier(ref string line, string modifierStr, string indent)
        {
            int totalReplacedCharactersCount = 0;
            // The padded length counts both surrounding spaces, for example 10 for "internal". It
            // serves both as the minimum line length and as the distance to skip past the match.
            int modifierStrLength = (" " + modifierStr + " ").Length;

            if (line.Length > modifierStrLength)
            {
                // A match at index 0 is ignored because the position must be greater than zero.
                if ((totalReplacedCharactersCount = line.IndexOf(" " + modifierStr + " ")) > 0)
                {
                    // Check for ignored/commented lines
                    int commentOutIndex = line.IndexOf("//");

                    // A keyword that comes after a "//" is inside a line comment, so the line is
                    // returned unchanged.
                    if (commentOutIndex >= 0)
                    {
                        if (totalReplacedCharactersCount > commentOutIndex)
                        {
                            return;
                        }
                    }

                    int multiLineCommentStartIndex = line.IndexOf("/*");
                    int multiLineCommentEndIndex = line.IndexOf("*/");

                    if (multiLineCommentStartIndex >= 0)
                    {
                        if (totalReplacedCharactersCount > multiLineCommentStartIndex)
                        {
                            if (multiLineCommentEndIndex == -1 || totalReplacedCharactersCount < multiLineCommentEndIndex)
                            {
                                return;
                            }
                        }
                    }

                    // Substring(0, idx + 1) keeps the space before the keyword so the earlier text
                    // stays separated from the tail. TrimStart drops the old leading whitespace,
                    // which indent replaces. The tail starts right after the match's trailing
                    // space.
                    line = indent +
                        modifierStr + " " +
                        line.Substring(0, totalReplacedCharactersCount + 1).TrimStart() +
                        line.Substring(totalReplacedCharactersCount + modifierStrLength, line.Length - totalReplacedCharactersCount - modifierStrLength);
                }
            }
        }

        /// <summary>
        /// Rewrites the whole using block containing the given start position and returns true. It
        /// throws CirCorrectException when no using object is found, or when the rebuilt text is
        /// empty because there are no directives and no aliases.
        /// </summary>
        protected internal bool ReorderUsings(IProjectFileInfo projectFileInfo, IRegionInfo changedRegionInfo)
        {
            // Get project file
            IProjectFile projectFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(projectFileInfo);

            // Get CodeComletionSupport service object
            IParserService ccService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            // Detect Using object from file content
            IUsing usingObject = ccService.GetUsingFromCursorPosition(projectFile, changedRegionInfo.StartLine, changedRegionInfo.StartColumn);

            // Check for valid Using object
            if (usingObject != null)
            {
                // Declare sorted namespace lists
                List<string> systemUsingElements = new List<string>();
                List<string> otherUsingElements = new List<string>();
                List<string> aliasUsingElements = new List<string>();

                // Put the using members in the correct sorted list
                UsingMemberCollection usings = usingObject.Usings;

                if (usings != null)
                {
                    for (int i = 0, n = usings.Count; i < n; i++)
                    {
                        IUsingMember using_ = usings[i];

                        // Check whether the using is a System using
                        if (using_.FullyQualifiedName.Length >= "System".Length)
                        {
                            if (using_.FullyQualifiedName.StartsWith("System", StringComparison.InvariantCulture))
                            {
                                systemUsingElements.Add(using_.FullyQualifiedName);
                            }
                            else
                            {
                                otherUsingElements.Add(using_.FullyQualifiedName);
                            }
                        }
                        else
                        {
                            otherUsingElements.Add(using_.FullyQualifiedName);
                        }
                    }
                }

                // Put the using member aliases in the correct sorted list
                UsingMemberListDictionary usingMemberListDictionary = usingObject.Aliases;

                // Aliases are stored as "alias = target", so sorting this list orders them by
                // alias name. Null and empty keys are skipped.
                if (usingMemberListDictionary != null)
                {
                    string[] keys = usingMemberListDictionary.GetAllKeys();

                    if (keys != null)
                    {
                        for (int i = 0, n = keys.Length; i < n; i++)
                        {
                            string key = keys[i];

                            if (key != null)
                            {
                                if (key.Length > 0)
                                {
                                    aliasUsingElements.Add(key + " = " + usingMemberListDictionary[key].FullyQualifiedName);
                                }
                            }
                        }
                    }
                }

                // Sort the lists
                systemUsingElements.Sort();
                otherUsingElements.Sort();
                aliasUsingElements.Sort();

                // Declare string builder
                StringBuilder accuSBuilder = new StringBuilder();

                // Build Using statements string
                BuildUsingStatements(systemUsingElements, accuSBuilder);

                // The newline is appended only when other namespaces follow. BuildUsingStatements
                // then adds its own newline before the first item, and the two together leave one
                // blank line between the groups.
                if (accuSBuilder.Length > 0)
                {
                    if (otherUsingElements.Count > 0)
                    {
                        accuSBuilder.Append(Helpers.Misc.ConstNewLineStr);
                    }
                }

                BuildUsingStatements(otherUsingElements, accuSBuilder);

                // Does the same before the alias group. If no aliases follow, this newline is left
                // at the end and is trimmed below.
                if (accuSBuilder.Length > 0)
                {
                    accuSBuilder.Append(Helpers.Misc.ConstNewLineStr);
                }

                BuildUsingStatements(aliasUsingElements, accuSBuilder);

                string newText = accuSBuilder.ToString();

                // Example: System.Text, Foo and alias X = Bar give "using System.Text;", a blank
                // line, "using Foo;", a blank line, then "using X = Bar;". Without aliases, the
                // trailing newline is dropped here.
                if (newText.Length > 2)
                {
                    if (newText.EndsWith(Helpers.Misc.ConstNewLineStr))
                    {
                        newText = newText.Substring(0, newText.Length - Helpers.Misc.ConstNewLineStr.Length);
                    }
                }

                if (newText != null)
                {
                    if (newText.Length > 0)
                    {
                        // Replace text region with new content
                        IRegionInfo regionInfo = (usingObject.Region).ToRegionInfo();

                        // The replacement covers the parsed block's own region, not the violation
                        // position that was passed in.
                        projectFileInfo.ReplaceCodeBlock(regionInfo, newText, true);

                        return true;
                    }
                }

                throw new CirCorrectException("Internal error - Usings block not found.");
            }
            else
            {
                throw new CirCorrectException("Internal error - Usings not found.");
            }
        }

        #region Helper methods

        /// <summary>
        /// Appends "using &lt;element&gt;;" for each entry, writing a newline first whenever the
        /// builder already holds text. Entries therefore end up newline-separated with nothing
        /// after the last one. A null list adds nothing.
        /// </summary>
        private void BuildUsingStatements(List<string> usingElements, StringBuilder accuSBuilder)
        {
            if (usingElements != null)
            {
                for (int i = 0, n = usingElements.Count; i < n; i++)
                {
                    if (accuSBuilder.Length > 0)
                    {
                        accuSBuilder.Append(Helpers.Misc.ConstNewLineStr);
                    }

                    accuSBuilder.Append("using " + usingElements[i] + ";");
                }
            }
        }

        #endregion Helper methods
    }
}
