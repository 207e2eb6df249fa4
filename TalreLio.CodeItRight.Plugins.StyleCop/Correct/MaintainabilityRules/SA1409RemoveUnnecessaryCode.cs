namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.MaintainabilityRules
{
    using System;
    using System.Text.RegularExpressions;
    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    /// <summary>
    /// Remove unnecessary code from the file.
    /// </summary>
    [Serializable]
    public sealed class SA1409RemoveUnnecessaryCode : MaintainabilityRulesCorrectBase
    {
        #region Fields

        // Remove the unnecessary code
        private const string AUTO_CORRECTION_OPTION1 = "Remove the unnecessary code";

        // Remove the unnecessary code.
        private const string CORRECT_DESCRIPTION = "Remove the unnecessary code.";

        // The (?<statementType>[^\s]+) statement should be removed as it is empty.
        private static readonly Regex EMPTY_STATEMENT_REGEX = new Regex("The (?<statementType>[^\\s]+) statement should be removed as it is empty.", RegexOptions.Compiled);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="SA1409RemoveUnnecessaryCode"/> class.
        /// </summary>
        /// <param name="parentRule">The parent rule.</param>
        public SA1409RemoveUnnecessaryCode(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Gets the array that contains texts that represent the auto 
        /// correction options.
        /// </summary>
        /// <value>The auto correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { AUTO_CORRECTION_OPTION1 };
            }
        }

        /// <summary>
        /// Gets the value that describes the correction action.
        /// </summary>
        /// <value>The correct description.</value>
        public override string CorrectDescription
        {
            get
            {
                return CORRECT_DESCRIPTION;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Corrects the violation.
        /// </summary>
        /// <param name="correctionOptionIndex">
        /// The zero based index of selected auto correction option.
        /// </param>
        /// <returns>Returns true if the correction is successful.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // Returns false only when there is no parent rule; every other failure path either
            // throws or falls through to the final false.
            if (ParentRule != null)
            {
                // Check if the associated project file has been found
                IProjectFileInfo inspectedProjectFile;
                IRegionInfo elementRegion;
                // The element region is cloned before editing so that the columns set below do not
                // alter the region held for the violation.
                MapperHelper.ExtractFileAndRegion(ParentRule, out inspectedProjectFile, out elementRegion);
                if (inspectedProjectFile != null)
                {
                    // The element region
                    IRegionInfo region = (IRegionInfo)elementRegion.Clone();
                    // Get the line text
                    string lineText = inspectedProjectFile.GetLineText(region);
                    // Check if the line exist
                    if (lineText != null)
                    {
                        // Make sure that the line length is greater than 
                        // zero
                        if (lineText.Length > 0)
                        {
                            // Get the match for the regex expression
                            Match regexMatch = EMPTY_STATEMENT_REGEX.Match(ParentRule.Name);
                            // Check for match
                            if (regexMatch != null)
                            {
                                // The statement keyword is read from the rule's description text,
                                // so a description worded differently from the pattern leaves no
                                // match and the method throws.
                                if (regexMatch.Success)
                                {
                                    // Set region start column
                                    int semicolonIndex = lineText.IndexOf(";");
                                    if (semicolonIndex >= 0)
                                        region.StartColumn = semicolonIndex + 1 + 1;

                                    // Find the statement based on its region and its type
                                    IRegionInfo statementRegion = GetStatementRegion(regexMatch.Groups["statementType"].Value, inspectedProjectFile, region);
                                    // Check if found
                                    if (statementRegion != null)
                                    {
                                        // Replace the code with an empty string
                                        inspectedProjectFile.ReplaceCodeBlock(statementRegion, string.Empty);
                                        // The whole statement region is replaced with an empty
                                        // string, which removes the empty statement together with
                                        // its braces.
                                        return true;
                                    }
                                    else
                                        throw new CirCorrectException("Internal error - The statement not found.");
                                }
                            }
                            // Reached when the description does not match the empty-statement
                            // pattern.
                            throw new CirCorrectException("Internal error - The statement not found.");
                        }
                    }
                }
                else
                    throw new CirCorrectException("Internal error - The element location not found.");
            }
            
            // An empty line of text also ends up here and gives false instead of an exception.
            return false;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Finds the parsed member at the cursor position and returns a copy of the region of the
        /// statement of the named type that covers that position, or null.
        /// </summary>
        private IRegionInfo GetStatementRegion(string statementType, IProjectFileInfo inspectedProjectFile, IRegionInfo elementRegion)
        {
            // Get the type info
            IProjectFile projectFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(inspectedProjectFile);
            // Get the parser service
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // Declare an statement collection
            StatementCollection statements = new StatementCollection();
            // The object
            object o = parserService.GetObjectFromCursorPosition(projectFile, elementRegion.StartLine, elementRegion.StartColumn);
            // Members are tried in order: method body, then property get and set blocks, then
            // event add and remove blocks. A later kind is tried only while nothing has been
            // collected.
            if (o != null)
            {
                IMethod method = o as IMethod;
                if (method != null)
                {
                    // When the method has a block, the collection is replaced by that block's own
                    // statement list, so the AddRange calls below are reached only when the list
                    // is empty.
                    if (method.Block != null)
                        statements = method.Block.Statements;
                }
                if (statements == null || statements.Count == 0)
                {
                    IPropertyBase property = o as IPropertyBase;
                    if (property != null)
                    {
                        if (property.GetBlock != null)
                            statements.AddRange(property.GetBlock.Statements);
                    }
                    if (property != null)
                    {
                        if (property.SetBlock != null)
                            statements.AddRange(property.SetBlock.Statements);
                    }
                }
                if (statements == null || statements.Count == 0)
                {
                    IEvent c = o as IEvent;
                    if (c != null)
                    {
                        if (c.AddBlock != null)
                            statements.AddRange(c.AddBlock.Statements);
                    }
                    if (c != null)
                    {
                        if (c.RemoveBlock != null)
                            statements.AddRange(c.RemoveBlock.Statements);
                    }
                }
            }
            // Check if statements found
            if (statements != null)
            {
                // Make sure that statements found
                if (statements.Count > 0)
                {
                    // Get the statement type
                    StatementType type = StatementType.None;
                    // Only finally, unsafe, try and catch are mapped. Any other keyword stays
                    // UnKnownObject and matches only statements of that type.
                    switch (statementType)
                    {
                        case "finally":
                            type = StatementType.Finally;
                            break;
                        case "unsafe":
                            type = StatementType.Unsafe;
                            break;
                        case "try":
                            type = StatementType.Try;
                            break;
                        case "catch":
                            type = StatementType.Catch;
                            break;
                    }
                    // Get the statement
                    IStatement statement = GetStatementRegion(statements, type, elementRegion.StartLine, elementRegion.StartColumn);
                    // Check if found
                    if (statement != null)
                    {
                        // Check 
                        if (statement.Region != null)
                            return statement.Region.ToRegionInfo();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search: nested statements are searched before their parent, so the innermost
        /// statement of the type that covers the position wins over an enclosing one.
        /// </summary>
        private IStatement GetStatementRegion(StatementCollection statements, StatementType statementType, int line, int column)
        {
            // Get the count
            int count = statements.Count;
            // Iterate over the statements
            for (int n = 0; n < count; n++)
            {
                // Get the statement
                IStatement statement = statements[n];
                // Check the number of statements
                if (statement.Statements.Count > 0)
                {
                    IStatement innerStatement = GetStatementRegion(statement.Statements, statementType, line, column);
                    if (innerStatement != null)
                        return innerStatement;
                }
                // Check the statement type
                if (statement.StatementType == statementType)
                {
                    // Check the statement region
                    if (statement.Region != null)
                    {
                        // Check if the line and the column within statement region
                        if (statement.Region.IsInsideRegion(column, line) == 0)
                            return statement;
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
