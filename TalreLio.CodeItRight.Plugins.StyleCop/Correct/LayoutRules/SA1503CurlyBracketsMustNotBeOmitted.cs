/*
 * Fixes a violation that reports a statement body written without curly brackets by replacing that
 * body with "{", a line delimiter, the unchanged body text, another delimiter and "}". Correct
 * reads the reported line, takes the statement keyword from the rule name with a regular
 * expression, moves the column and passes both to GetScopeRegionByColumn. That method asks the
 * parser service for the member at that position and collects the statements of a method body,
 * property get/set blocks or event add/remove blocks. It maps the keyword to a StatementType, and
 * GetForStatement searches the collected statements recursively for the body statement on the
 * reported line, whose region is the text replaced.
 */
using System;
using System.Text.RegularExpressions;
using App.Support;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Mapper;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules
{
    [Serializable]
    public sealed class SA1503CurlyBracketsMustNotBeOmitted : LayoutRulesCorrectBase
    {
        /// <summary>
        /// Label of the only option offered; Correct never reads correctionOptionIndex, so any
        /// index gives the same fix.
        /// </summary>
        private const string _strWrapTheBodyOfTheStatementInCurlyBrackets = "Wrap the body of the statement in curly brackets";
        private const string _strWrapTheBodyOfTheStatementInCurlyBracketsCorrectDescription = "Wrap the body of the statement in curly brackets.";

        public SA1503CurlyBracketsMustNotBeOmitted(Mapper.ViolationRule parentRule)
            : base(parentRule)
        { }

        /// <summary>
        /// Captures the non-whitespace word after "The body of the" as parentStatementType, so a
        /// rule name "The body of the foreach statement must be wrapped in opening and closing
        /// curly brackets." yields "foreach".
        /// </summary>
        private static readonly Regex _regExParentStatementType = new Regex("The body of the (?<parentStatementType>[^\\s]+) statement must be wrapped in opening and closing curly brackets.", RegexOptions.Compiled);

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { _strWrapTheBodyOfTheStatementInCurlyBrackets };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return _strWrapTheBodyOfTheStatementInCurlyBracketsCorrectDescription;
            }
        }

        /// <summary>
        /// Returns true once the body is wrapped, and false when ParentRule is null, the reported
        /// line is null or empty, or the located statement text is empty; throws
        /// CirCorrectException when the location or statement cannot be found or the line already
        /// starts with "{".
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                Sdk.Core.Reflection.IProjectFileInfo _projectFile;
                Sdk.Core.Reflection.IRegionInfo _range;
                MapperHelper.ExtractFileAndRegion(ParentRule, out _projectFile, out _range);
                if (_projectFile != null)
                {
                    // The column change below is made on the result of Clone rather than on _range
                    // itself.
                    var _correctRange = (Sdk.Core.Reflection.IRegionInfo)_range.Clone();
                    var _line = _projectFile.GetLineText(_correctRange);
                    if (_line != null && _line.Length > 0)
                    {
                        if (_line.TrimStart().Length >= 1)
                        {
                            // A line whose first non-blank character is "{" already has a
                            // bracketed body, so it is reported as an error instead of being
                            // wrapped a second time.
                            if (_line.TrimStart().StartsWith("{"))
                            {
                                throw new CirCorrectException("Internal error - open curly bracket found.");
                            }
                        }

                        // The statement keyword comes from the violation's name text, not from
                        // parsing the line; a name that does not match falls through to the "not
                        // found" exception below.
                        var _matchResult = _regExParentStatementType.Match(ParentRule.Name);
                        if (_matchResult != null)
                        {
                            if (_matchResult.Success)
                            {
                                // The column becomes the value BeforeLineTextLength gives for the
                                // line plus two, so a value of 12 gives column 14; both the parser
                                // lookup and the region tests in GetForStatement use this column.
                                _correctRange.StartColumn = ElementDeclarationHelper.BeforeLineTextLength(_line) + 1 + 1;
                                var _statementRange = GetScopeRegionByColumn(_matchResult.Groups["parentStatementType"].Value, _projectFile, _correctRange);
                                if (_statementRange != null)
                                {
                                    var _file = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(_projectFile);
                                    // The statement text is read through the file utility service,
                                    // which takes the SDK file and region objects built by
                                    // CodeElementFactory rather than the IProjectFileInfo and
                                    // IRegionInfo.
                                    var _statementContent = FileUtilityService.GetProjectFileRegionContent(_file, TalreLio.CodeItRight.Sdk.CodeElementFactory.GetRegion(_statementRange));
                                    if (_statementContent != null && _statementContent.Length > 0)
                                    {
                                        // No indentation is added here; for a body "x++;" the new
                                        // text is "{", the default delimiter, "x++;", the
                                        // delimiter and "}", written over the statement's whole
                                        // region.
                                        _projectFile.ReplaceCodeBlock(_statementRange, string.Concat(new string[] { "{", Sdk.Mapper.Data.GetDefaultLineDelimiter(), _statementContent, Sdk.Mapper.Data.GetDefaultLineDelimiter(), "}" }), true);
                                        return true;
                                    }
                                    return false;
                                }
                                throw new CirCorrectException("Internal error - The statement not found.");
                            }
                        }
                        throw new CirCorrectException("Internal error - The statement not found.");
                    }
                }
                else
                {
                    throw new CirCorrectException("Internal error - The element location not found.");
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the region of the body statement, or null when the parser position is not inside
        /// a method, property or event with statements, or no statement matches. Property blocks
        /// are tried only when no method statements were found, and event blocks only when the list
        /// is still empty; get and set statements are appended into one list, as are add and
        /// remove.
        /// </summary>
        private IRegionInfo GetScopeRegionByColumn(string statementType, Sdk.Core.Reflection.IProjectFileInfo projectFile, IRegionInfo region)
        {
            var _projectFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(projectFile);
            var _parseService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // Starts as an empty collection so AddRange has a target when the member is not a
            // method; when a method body exists, its own collection replaces it.
            StatementCollection _checkedStatements = new StatementCollection();
            object _parent = _parseService.GetObjectFromCursorPosition(_projectFile, region.StartLine, region.StartColumn);
            if (_parent != null && _parent is IMethod)
            {
                IMethod _method = _parent as IMethod;
                if (_method.Block != null)
                {
                    _checkedStatements = _method.Block.Statements;
                }
            }
            if (_checkedStatements == null || _checkedStatements.Count == 0)
            {
                IPropertyBase _property = _parent as IPropertyBase;
                if (_property != null)
                {
                    if (_property.GetBlock != null)
                    {
                        _checkedStatements.AddRange(_property.GetBlock.Statements);
                    }
                }
                if (_property != null)
                {
                    if (_property.SetBlock != null)
                    {
                        _checkedStatements.AddRange(_property.SetBlock.Statements);
                    }
                }
            }
            if (_checkedStatements == null || _checkedStatements.Count == 0)
            {
                IEvent _event = _parent as IEvent;
                if (_event != null)
                {
                    if (_event.AddBlock != null)
                    {
                        _checkedStatements.AddRange(_event.AddBlock.Statements);
                    }
                }
                if (_event != null)
                {
                    if (_event.RemoveBlock != null)
                    {
                        _checkedStatements.AddRange(_event.RemoveBlock.Statements);
                    }
                }
            }
            if (_checkedStatements != null)
            {
                if (_checkedStatements.Count > 0)
                {
                    StatementType _statementType = StatementType.None;
                    // Any keyword other than the five listed keeps StatementType.None, and
                    // GetForStatement then searches for that value.
                    switch (statementType)
                    {
                        case "if":
                            _statementType = StatementType.If;
                            break;
                        case "else":
                            _statementType = StatementType.Else;
                            break;
                        case "for":
                            _statementType = StatementType.For;
                            break;
                        case "foreach":
                            _statementType = StatementType.ForEach;
                            break;
                        case "while":
                            _statementType = StatementType.While;
                            break;
                    }
                    var _statement = GetForStatement(_checkedStatements, _statementType, region.StartLine, region.StartColumn);
                    if (_statement != null)
                    {
                        return TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetRegionInfo(_statement.Region);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search: each statement's children are searched before the statement itself,
        /// so the most deeply nested match wins. A statement of the wanted type containing the
        /// position yields one child starting on the given line, and a statement whose parent has
        /// the wanted type and contains the position yields itself; null when nothing matches.
        /// </summary>
        private IStatement GetForStatement(StatementCollection statements, StatementType statementType, int line, int column)
        {
            for (int i = 0, count = statements.Count; i < count; i++)
            {
                var _statement = statements[i] as IStatement;
                if (_statement.Statements.Count > 0)
                {
                    var _recursiveStatement = GetForStatement(_statement.Statements, statementType, line, column);
                    if (_recursiveStatement != null)
                    {
                        return _recursiveStatement;
                    }
                }
                if (_statement != null)
                {
                    if (_statement.StatementType == statementType)
                    {
                        if (_statement.Region != null)
                        {
                            // IsInsideRegion takes the column before the line, and any non-zero
                            // result counts as inside.
                            if (_statement.Region.IsInsideRegion(column, line) != 0)
                            {
                                if (_statement.Statements != null && _statement.Statements.Count >= 1)
                                {
                                    // For if statements the first child is taken; for else, for,
                                    // foreach and while the last child is taken, and either only
                                    // when it starts on the reported line.
                                    if (_statement.StatementType != StatementType.If)
                                    {
                                        if (_statement.Statements[_statement.Statements.Count - 1].Region != null && _statement.Statements[_statement.Statements.Count - 1].Region.StartLine == line)
                                        {
                                            return _statement.Statements[_statement.Statements.Count - 1];
                                        }
                                    }
                                    else
                                    {
                                        if (_statement.Statements[0].Region != null && _statement.Statements[0].Region.StartLine == line)
                                        {
                                            return _statement.Statements[0];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Covers a body statement reached directly as a child of a matching statement: it
                // is returned itself when its own region contains the position, without the
                // same-line test used above.
                if (_statement.Parent != null)
                {
                    if (_statement.Parent.StatementType == statementType)
                    {
                        if (_statement.Region != null)
                        {
                            if (_statement.Region.IsInsideRegion(column, line) != 0)
                            {
                                return _statement;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
