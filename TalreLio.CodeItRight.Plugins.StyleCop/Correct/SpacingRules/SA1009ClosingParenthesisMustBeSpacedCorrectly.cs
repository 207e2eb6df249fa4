/*
 * Fixes spacing around a closing parenthesis inside the region that a violation rule reports.
 * Correct widens the region by one column, reads the line, and classifies the text between start
 * and the widened end as a lone space, a ')' or something else, each with its own remove-or-add
 * rule. Otherwise a region made wholly of whitespace is removed as a whole. IsStatement asks the
 * code model whether a position lies in a statement expression, which decides whether a space
 * after ')' may go. Each call makes at most one edit and returns true after it.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
    using App.Support;
    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeObjectModel.Reflection;
    using System.Text.RegularExpressions;

    [Serializable]
    public sealed class SA1009ClosingParenthesisMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        private const string ClosingParenthesis = ")";
        private const string RemoveSpaceCorrecAutoOption = "Remove space around the closing parenthesis";
        private const string CorrectDescriptionText = "Remove a space around the closing parenthesis.";
        /// <summary>
        /// Tokens that may follow a ')' with no space between them. Correct compares the character
        /// at the widened end column, or the region text, against these.
        /// </summary>
        private static readonly string[] Before = new string[] { ".", "++", "--", ")", "(", "[", "]", ";", "," };

        public SA1009ClosingParenthesisMustBeSpacedCorrectly(ViolationRule parentRule)
             : base(parentRule)
        {
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { RemoveSpaceCorrecAutoOption };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return CorrectDescriptionText;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo file;
                IRegionInfo r;
                MapperHelper.ExtractFileAndRegion(ParentRule, out file, out r);
                if (file != null)
                {
                    IRegionInfo region = r.ToRegionInfo();
                    region.EndColumn += 1;
                    region.EndOffset += 1;

                    string text = file.GetLineText(region);
                    // start and end are read before UpdateRegion is called, so the checks below
                    // use these widened columns whatever UpdateRegion does to region.
                    int start = region.StartColumn;
                    int end = region.EndColumn;
                    UpdateRegion(text, region);
                    if (text != null)
                    {
                        if (text.Length >= end - 1)
                        {
                            // A one-column region holding a space is removed in three cases: when
                            // it is followed by ')', when it is preceded by ')' inside a statement
                            // expression, or when it is preceded by ')' and the character at the
                            // widened end is in Before. Each removal first narrows the region back
                            // to its original end.
                            if (text.Substring(start - 1, end - start).Equals(" "))
                            {
                                if (ElementDeclarationHelper.IsFollowedBy(text, end, ")"))
                                {
                                    region.EndColumn -= 1;
                                    ElementDeclarationHelper.RemoveRegionOnly(file, region);
                                    return true;
                                }

                                if (ElementDeclarationHelper.IsPrecededBy(text, start, ")"))
                                {
                                    if (IsStatement(region.StartLine, region.StartColumn))
                                    {
                                        region.EndColumn -= 1;
                                        ElementDeclarationHelper.RemoveRegionOnly(file, region);
                                        return true;
                                    }
                                }

                                if (ElementDeclarationHelper.IsPrecededBy(text, start, ")"))
                                {
                                    if (Array.IndexOf(Before, text.Substring(end - 1, 1)) >= 0)
                                    {
                                        region.EndColumn -= 1;
                                        ElementDeclarationHelper.RemoveRegionOnly(file, region);
                                        return true;
                                    }
                                }
                            }
                            else if (text.Substring(start - 1, end - start).Equals(")"))
                            {
                                if (ElementDeclarationHelper.IsPrecededBy(text, start, " "))
                                {
                                    ElementDeclarationHelper.RemoveSpaceBefore(file, text, region);
                                    return true;
                                }

                                if (ElementDeclarationHelper.IsFollowedBy(text, start, " "))
                                {
                                    if (Array.IndexOf(Before, text.Substring(end - 1, 1)) >= 0)
                                    {
                                        ElementDeclarationHelper.RemoveRegionOnly(file, region);
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // Other text preceded by ')' gets a space before it, unless the
                                // text starts with a space, is already followed by a space, or is
                                // one of the Before tokens.
                                if (ElementDeclarationHelper.IsPrecededBy(text, start, ")"))
                                {
                                    if ((text[start - 1] == ' ') == false)
                                    {
                                        if (ElementDeclarationHelper.IsFollowedBy(text, start, " ") == false)
                                        {
                                            if (Array.IndexOf(Before, text.Substring(start - 1, end - start)) < 0)
                                            {
                                                ElementDeclarationHelper.AddSpaceBefore(file, region);
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }

                            // The pattern matches exactly end - start whitespace characters; for
                            // start 10 and end 13 it is ^\s{3}$, so a three-space region is
                            // removed in one edit.
                            Regex reg = new Regex("^\\s{" + (end - start) + "}$");
                            if (end - start > 1)
                            {
                                if (reg.IsMatch(text.Substring(start - 1, end - start)))
                                {
                                    ElementDeclarationHelper.RemoveRegionOnly(file, region);
                                    return true;
                                }
                            }

                            return false;
                        }
                    }
                    // Reached when the line is null or shorter than end - 1 characters.
                    throw new CirCorrectException("Internal error - The closing parenthesis symbol not found.");
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        /// <summary>
        /// Looks for a StatementExpression at the position, first through the rule's element as a
        /// statement. An expression found there counts when it is a StatementExpression itself, or
        /// when FindByType returns one whose region gives 0 from IsInsideRegion. The arguments are
        /// passed as column first, then line.
        /// </summary>
        private bool IsStatement(int line, int column)
        {
            IStatementInfo stInfo = ParentRule.Element as IStatementInfo;

            if (stInfo != null)
            {
                IStatement st = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetStatement(stInfo);
                if (st != null)
                {
                    IExpression ex = st.FindExpressionByLineColumn(line, column);
                    if (ex != null)
                    {
                        if (ex.ExpressionType == ExpressionType.StatementExpression)
                        {
                            return true;
                        }
                        IExpression exInCal = ex.FindByType(ExpressionType.StatementExpression);
                        if (exInCal != null)
                        {
                            if (exInCal.Region != null)
                            {
                                if (exInCal.Region.IsInsideRegion(column, line) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Runs when the statement path found no match, using the StatementExpression that
            // FindByType returns from the rule's element as an expression.
            IExpressionInfo exInfo = ParentRule.Element as IExpressionInfo;
            if (exInfo != null)
            {
                IExpression ex = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetExpression(exInfo);
                if (ex != null)
                {
                    IExpression exInCal = ex.FindByType(ExpressionType.StatementExpression);
                    if (exInCal != null)
                    {
                        if (exInCal.Region != null)
                        {
                            if (exInCal.Region.IsInsideRegion(column, line) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
