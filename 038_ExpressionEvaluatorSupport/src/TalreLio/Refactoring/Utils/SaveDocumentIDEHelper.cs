/*
 * Static helpers that edit a Visual Studio text document through EnvDTE edit points: they insert
 * method parameters, delete regions, lines and blank-line runs, comment out local variable
 * declarations, and test lines for whitespace. Most methods follow the same pattern: they take the
 * document's StartPoint, create EditPoints from it, move them to 1-based line and column
 * positions, and hand the actual edit to the IAmbienceAddInService fetched from ServiceManager.
 * Every editing method sets the caller's ref documentWasChanged flag to true and never sets it
 * back to false, so one flag can collect changes across many calls. The finally blocks release the
 * COM TextPoint and EditPoint objects through MemoryUtil.ReleaseComObject.
 */
namespace TalreLio.Refactoring.Utils
{
    using System;

    using EnvDTE;

    using ExpressionEvaluatorSupport;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.Core.Win32;

    /// <summary>
    /// Has no instance state; each method that does work is static and uses only its arguments and
    /// the services it looks up.
    /// </summary>
    public sealed class SaveDocumentIDEHelper
    {
        // Methods
        public SaveDocumentIDEHelper()
        {
        }

        /// <summary>
        /// Builds the text for a new parameter and inserts it into the method's parameter list at a
        /// position chosen from region and from the kinds of parameters the method already has,
        /// adding a log entry to outputViewItemCollection. The ", " separator is placed before or
        /// after the new text so that required parameters stay ahead of optional and params ones.
        /// </summary>
        internal static void AddParameterToMethod(IParameter parameter, string parameterString, IRegion region, IMethod method, IProjectFile projectFile, bool isFirstParameter, TextDocument textDocument, OutputViewItemCollection outputViewItemCollection, ref bool documentWasChanged)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            try
            {
                // The decorator chosen for the project file turns code model objects into source
                // text.
                AmbienceReflectionDecorator decorator = AmbienceService.CurrentAmbience(projectFile);
                // The original type name is kept so it can be put back after Convert, because the
                // first-parameter case overwrites it on the shared parameter object.
                string fullyQualifiedName = parameter.ReturnType.FullyQualifiedName;
                if (isFirstParameter)
                {
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    IClassBase member = parserService.ResolveTypeByName(method.Parent, method.ProjectFile, fullyQualifiedName);
                    if (member != null)
                    {
                        // Strips the namespace and the dot from the resolved type's name so the
                        // parameter is written with a short type name, for example "A.B.Foo" with
                        // namespace "A.B" gives Substring(3 + 1) = "Foo". If the type does not
                        // resolve, the name is left unchanged.
                        parameter.ReturnType.FullyQualifiedName = member.FullyQualifiedName.Substring(member.Namespace.FullyQualifiedName.Length + ".".Length);
                    }
                }
                string stringToInsert = decorator.Convert(parameter);
                if (isFirstParameter)
                {
                    // Puts back the saved full name, so the shortened name appears only in the
                    // generated text.
                    parameter.ReturnType.FullyQualifiedName = fullyQualifiedName;
                }
                // By default the text goes in at the start of region. The branches below may move
                // it to the end and decide where the separator goes.
                int beginLine = region.StartLine;
                int beginColumn = region.StartColumn;
                int parametersCount = method.Parameters.Count;
                // Optional and params parameters are appended at the end of region with a leading
                // separator, because they must come after every required parameter.
                if (parameter.IsOptional || parameter.IsParams)
                {
                    beginLine = region.EndLine;
                    beginColumn = region.EndColumn;
                    if (parametersCount > 0)
                    {
                        stringToInsert = ", " + stringToInsert;
                    }
                    if (parameter.IsOptional)
                    {
                        stringToInsert = stringToInsert + " = ";
                        // The default value is the part of parameterString after its first comma,
                        // or the whole string if it has no comma. For example, "x,5" adds "5"
                        // after " = ".
                        int position = parameterString.IndexOf(',');
                        if (position >= 0)
                        {
                            stringToInsert = stringToInsert + parameterString.Substring(position + 1);
                        }
                        else
                        {
                            stringToInsert = stringToInsert + parameterString;
                        }
                    }
                }
                else if ((parametersCount > 0) && (method.Parameters[parametersCount - 1].Region.CompareTo(region) <= 0))
                {
                    // The last parameter lies at or before region, so this walks back past any
                    // trailing optional or params parameters. index ends on the last required
                    // parameter, or at -1 if there is none.
                    int index = parametersCount - 1;
                    IParameter parameter2 = method.Parameters[index];
                    while ((parameter2.IsOptional || parameter2.IsParams) && (--index >= 0))
                    {
                        parameter2 = method.Parameters[index];
                    }
                    // If the last parameter is required, the new one follows it and needs a
                    // leading ", ". Otherwise it goes in front of the trailing optional or params
                    // ones and needs a trailing ", ".
                    if (index == (parametersCount - 1))
                    {
                        stringToInsert = ", " + stringToInsert;
                    }
                    else
                    {
                        stringToInsert = stringToInsert + ", ";
                    }
                }
                else if (parametersCount > 0)
                {
                    // Existing parameters come after the insertion point, so the separator goes
                    // after the new text. With no parameters, no separator is added.
                    stringToInsert = stringToInsert + ", ";
                }
                // Both edit points come from the document's start point and then jump to the
                // insertion position, so the line and column are absolute within the document.
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                startPoint.MoveToLineAndOffset(beginLine, beginColumn);
                // A second point at the same position goes into the log entry. It is created
                // before the insert, so the logged location is where the text begins.
                EditPoint endPoint = textPoint.CreateEditPoint();
                endPoint.MoveToLineAndOffset(beginLine, beginColumn);
                outputViewItemCollection.Add(new OutputViewItem("  Added new parameter ...\n", projectFile, "  Added new parameter in file '{0}' at line {1}, col {2} ...", endPoint));
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                service.InsertTextInTextDocument(startPoint, stringToInsert);
                // The flag is only ever raised here, so an earlier true value from the caller is
                // kept.
                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
            }
            finally
            {
                // endPoint is not released here, because the OutputViewItem created above holds
                // it.
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        /// <summary>
        /// Turns a local variable into a parameter declaration and inserts it at the start of
        /// region, with a separator chosen by isFirstParameter whenever the method already has
        /// parameters.
        /// </summary>
        internal static void AddLocalVariableAsParameter(IMethod method, ILocalVariable localVariable, IRegion region, IProjectFile projectFile, TextDocument textDocument, bool isFirstParameter, string searchPattern, OutputViewItemCollection outputViewItemCollection, ref bool documentWasChanged)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            try
            {
                AmbienceReflectionDecorator decorator = AmbienceService.CurrentAmbience(projectFile);
                // Asks for a name that will not clash with the method's existing members and
                // parameters.
                string uniqueName = SuggestCorrectedSnippetHelper.GetMemberParameterUniqueName(localVariable.Name, method);
                // null is passed in place of a new name when the suggested name equals the
                // variable's own name, or when Extensions.IsTypeOrInterface holds for the method
                // and the variable's parent.
                if ((localVariable.Name == uniqueName) || Extensions.IsTypeOrInterface(method, localVariable.Parent))
                {
                    uniqueName = null;
                }
                // searchPattern and isFirstParameter are passed through, and the decorator builds
                // the declaration text from them.
                string stringToInsert = decorator.ConvertToParameter(localVariable, isFirstParameter, searchPattern, uniqueName);
                // With no existing parameters no separator is needed. Otherwise isFirstParameter
                // true adds a leading ", " and false adds a trailing one.
                if (method.Parameters.Count > 0)
                {
                    if (isFirstParameter)
                    {
                        stringToInsert = ", " + stringToInsert;
                    }
                    else
                    {
                        stringToInsert = stringToInsert + ", ";
                    }
                }
                int beginLine = region.StartLine;
                int beginColumn = region.StartColumn;
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                startPoint.MoveToLineAndOffset(beginLine, beginColumn);
                EditPoint stopPoint = textPoint.CreateEditPoint();
                stopPoint.MoveToLineAndOffset(beginLine, beginColumn);
                // Unlike the previous method, the logged point is never released, because the
                // OutputViewItem holds it.
                outputViewItemCollection.Add(new OutputViewItem("  Adding new parameter ...\n", projectFile, "  Added new parameter in file '{0}' at line {1}, col {2} ...", stopPoint));
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                service.InsertTextInTextDocument(startPoint, stringToInsert);
                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        /// <summary>
        /// Deletes the run of blank lines directly above line and, separately, the run directly
        /// below it, depending on the two flags. Line itself is never touched. The deletion below
        /// happens first.
        /// </summary>
        internal static void DeleteRegionWithBlankLines(TextDocument textDocument, int line, int column, bool deleteLinesAbove, bool deleteLinesBelow, ref bool documentWasChanged)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            // The parser service only builds the two IRegion records that hold the spans to
            // delete.
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            try
            {
                IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();
                // startRegion first spans the whole line just above line, from its start to its
                // end.
                startPoint.MoveToLineAndOffset(line, column);
                startPoint.LineUp(1);
                endPoint.MoveToPoint(startPoint);
                startPoint.StartOfLine();
                endPoint.EndOfLine();
                IRegion startRegion = parserService.CreateRegion(startPoint.Line, startPoint.DisplayColumn, -1, endPoint.Line, endPoint.DisplayColumn, -1);
                // At the top of the document there is nothing above to delete. The
                // non-short-circuit & still evaluates both sides.
                if (!startPoint.AtStartOfDocument & deleteLinesAbove)
                {
                    int newLine = line - 1;
                    // IsWhitespaceBetween tests the line at startPoint and puts startPoint back
                    // afterwards, so each pass checks one line and then steps up. newLine follows
                    // the line being tested.
                    while (!startPoint.AtStartOfDocument && IsWhitespaceBetween(startPoint, endPoint, true))
                    {
                        startPoint.LineUp(1);
                        newLine--;
                    }
                    if (newLine != (line - 1))
                    {
                        startPoint.MoveToLineAndOffset(newLine, 1);
                        startPoint.EndOfLine();
                        startRegion.StartLine = startPoint.Line;
                        startRegion.StartColumn = startPoint.DisplayColumn;
                    }
                    else
                    {
                        // The line above is not blank, so there is nothing to remove above.
                        deleteLinesAbove = false;
                    }
                }
                else
                {
                    deleteLinesAbove = false;
                }
                // The same scan is done below, starting from the line right after line.
                startPoint.MoveToLineAndOffset(line, column);
                startPoint.LineDown(1);
                endPoint.MoveToPoint(startPoint);
                startPoint.StartOfLine();
                endPoint.EndOfLine();
                // stopRegion begins at the start of line + 1, so the deleted span below starts at
                // a line start and not at the end of line.
                IRegion stopRegion = parserService.CreateRegion(startPoint.Line, startPoint.DisplayColumn, -1, endPoint.Line, endPoint.DisplayColumn, -1);
                // Unlike the scan above, there is no else branch here, so deleteLinesBelow keeps
                // its value when the document end is already reached.
                if (!startPoint.AtEndOfDocument & deleteLinesBelow)
                {
                    int num4 = line + 1;
                    while (!startPoint.AtEndOfDocument && IsWhitespaceBetween(startPoint, endPoint, true))
                    {
                        startPoint.LineDown(1);
                        num4++;
                    }
                    // num4 ends on the first non-blank line below. The region ends at column 1 of
                    // that line.
                    if (num4 != (line + 1))
                    {
                        stopRegion.EndLine = startPoint.Line;
                        stopRegion.EndColumn = 1;
                    }
                    else
                    {
                        deleteLinesBelow = false;
                    }
                }
                // The lower span is deleted first because removing lines above would shift the
                // line numbers stored in stopRegion. Deleting below leaves startRegion's lines
                // where they were.
                if (deleteLinesBelow)
                {
                    startPoint.MoveToLineAndOffset(stopRegion.StartLine, stopRegion.StartColumn);
                    endPoint.MoveToLineAndOffset(stopRegion.EndLine, stopRegion.EndColumn);
                    ambienceAddInService.DeleteRegionInTextDocument(startPoint, endPoint);
                    if (!documentWasChanged)
                    {
                        documentWasChanged = true;
                    }
                }
                if (deleteLinesAbove)
                {
                    startPoint.MoveToLineAndOffset(startRegion.StartLine, startRegion.StartColumn);
                    endPoint.MoveToLineAndOffset(startRegion.EndLine, startRegion.EndColumn);
                    ambienceAddInService.DeleteRegionInTextDocument(startPoint, endPoint);
                    if (!documentWasChanged)
                    {
                        documentWasChanged = true;
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        /// <summary>
        /// Deletes the text between region's start and end positions as given, with no change to
        /// the surrounding lines.
        /// </summary>
        internal static void DeleteRegion(TextDocument textDocument, IRegion region, ref bool documentWasChanged)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();
                startPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
                endPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                service.DeleteRegionInTextDocument(startPoint, endPoint);
                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        /// <summary>
        /// Returns true when the line holding startPoint is empty or whitespace-only, either up to
        /// the end of the line (toEndOfLine) or up to startPoint's original position. startPoint is
        /// moved back afterwards, but endPoint is left at the end of the checked span, so callers
        /// must not rely on endPoint's earlier position.
        /// </summary>
        internal static bool IsWhitespaceBetween(EditPoint startPoint, EditPoint endPoint, bool toEndOfLine)
        {
            EditPoint position = null;
            try
            {
                // A copy of the caller's position lets the finally block restore startPoint even
                // if GetText throws.
                position = startPoint.CreateEditPoint();
                // endPoint is first placed on startPoint, so when toEndOfLine is false the checked
                // text ends exactly at the caller's position.
                endPoint.MoveToPoint(startPoint);
                startPoint.StartOfLine();
                if (toEndOfLine)
                {
                    endPoint.EndOfLine();
                }
                if (startPoint.GetText(endPoint).Trim().Length > 0)
                {
                    return false;
                }
            }
            finally
            {
                if (position != null)
                {
                    // Restoring startPoint is what lets DeleteRegionWithBlankLines call LineUp or
                    // LineDown from the same place on each pass.
                    startPoint.MoveToPoint(position);
                    MemoryUtil.ReleaseComObject<EditPoint>(ref position);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true if the whole of line, from column 1 to its end, has nothing but whitespace.
        /// An empty line counts as whitespace-only.
        /// </summary>
        internal static bool IsLineWhitespaceOnly(TextDocument textDocument, int line)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();
                startPoint.MoveToLineAndOffset(line, 1);
                endPoint.MoveToPoint(startPoint);
                startPoint.StartOfLine();
                endPoint.EndOfLine();
                if (startPoint.GetText(endPoint).Trim().Length > 0)
                {
                    return false;
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
            return true;
        }

        /// <summary>
        /// Returns true if only whitespace comes before column on line. For example, "    foo" with
        /// column 5 checks "    " and returns true, while column 6 takes in "f" and returns false.
        /// </summary>
        public static bool IsEmptyLine(TextDocument textDocument, int line, int column)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();
                // endPoint stops at column instead of the line end, so text after column is
                // ignored.
                startPoint.MoveToLineAndOffset(line, 1);
                endPoint.MoveToLineAndOffset(line, column);
                startPoint.StartOfLine();
                if (startPoint.GetText(endPoint).Trim().Length > 0)
                {
                    return false;
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
            return true;
        }

        /// <summary>
        /// Removes line by deleting from the end of the line above to the end of line, which takes
        /// away the line break before line together with its text, so the lines below move up by
        /// one.
        /// </summary>
        public static void DeleteLine(TextDocument textDocument, int line, ref bool documentWasChanged)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();
                startPoint.MoveToLineAndOffset(line, 1);
                endPoint.MoveToPoint(startPoint);
                // Starting at the end of the previous line, rather than at column 1 of this one,
                // is what removes the line break as well.
                startPoint.LineUp(1);
                startPoint.EndOfLine();
                endPoint.EndOfLine();
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                service.DeleteRegionInTextDocument(startPoint, endPoint);
                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        /// <summary>
        /// Deletes the full definition of localVariable, as computed by
        /// LocalVariableRegionCalculator, and returns a Clone of that region rather than the
        /// instance the calculator produced.
        /// </summary>
        internal static IRegion DeleteLocalVariableRegion(ILocalVariable localVariable, TextDocument textDocument, ref bool documentWasChanged)
        {
            bool isLocalVariable;
            // The out flag is not used here. Only the region matters.
            IRegion fullLocalVariableDefinitionRegion = LocalVariableRegionCalculator.GetLocalVariableRegion(localVariable, out isLocalVariable);
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();
                // The region is used without a null check, so the null test below only decides
                // between Clone and returning the value as is.
                startPoint.MoveToLineAndOffset(fullLocalVariableDefinitionRegion.StartLine, fullLocalVariableDefinitionRegion.StartColumn);
                endPoint.MoveToLineAndOffset(fullLocalVariableDefinitionRegion.EndLine, fullLocalVariableDefinitionRegion.EndColumn);
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                service.DeleteRegionInTextDocument(startPoint, endPoint);
                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
            if (fullLocalVariableDefinitionRegion != null)
            {
                return fullLocalVariableDefinitionRegion.Clone();
            }
            return fullLocalVariableDefinitionRegion;
        }

        /// <summary>
        /// Comments out a local variable or constant declaration and appends summaryTags. Which way
        /// it is done depends on the flag returned by LocalVariableRegionCalculator.
        /// </summary>
        internal static void InsertVariableComment(ILocalVariable localVariable, IProjectFile projectFile, TextDocument textDocument, string summaryTags, ref bool documentWasChanged)
        {
            bool isLocalConstant;
            // isLocalConstant picks the branch below. When it is true, the declaration is written
            // again on a new line as commented text and the original is then deleted.
            IRegion localVariableRegion = LocalVariableRegionCalculator.GetLocalVariableRegion(localVariable, out isLocalConstant);
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint stopPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                stopPoint = textPoint.CreateEditPoint();
                AmbienceReflectionDecorator decorator = AmbienceService.CurrentAmbience(projectFile);
                // The comment prefix text comes from the decorator and is inserted before each
                // commented piece.
                string stringToInsert = decorator.ConvertToComment();
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (isLocalConstant)
                {
                    string str2 = string.Empty;
                    if (localVariable is IVariable)
                    {
                        str2 = decorator.Convert((IVariable)localVariable);
                        // The copy goes after the end of the last variable or constant in the same
                        // statement, so the original text keeps its position for the deletion at
                        // the end.
                        stopPoint.MoveToLineAndOffset(localVariable.Statement.Variables[localVariable.Statement.Variables.Count - 1].Region.EndLine, localVariable.Statement.Variables[localVariable.Statement.Variables.Count - 1].Region.EndColumn);
                    }
                    else
                    {
                        str2 = decorator.Convert((ILocalConstant)localVariable);
                        stopPoint.MoveToLineAndOffset(localVariable.Statement.Constants[localVariable.Statement.Constants.Count - 1].Region.EndLine, localVariable.Statement.Constants[localVariable.Statement.Constants.Count - 1].Region.EndColumn);
                    }
                    stopPoint.EndOfLine();
                    // A line break after the end of that line gives the commented copy a line of
                    // its own.
                    service.InsertTextInTextDocument(stopPoint, Environment.NewLine);
                    if (!documentWasChanged)
                    {
                        documentWasChanged = true;
                    }
                    // startPoint marks the start of the inserted block so that only that block is
                    // reformatted.
                    startPoint.MoveToPoint(stopPoint);
                    // The four inserts go in sequence at stopPoint and together give the prefix
                    // plus the converted declaration, a space, the prefix again, and summaryTags.
                    service.InsertTextInTextDocument(stopPoint, stringToInsert + str2);
                    service.InsertTextInTextDocument(stopPoint, " ");
                    service.InsertTextInTextDocument(stopPoint, stringToInsert);
                    service.InsertTextInTextDocument(stopPoint, summaryTags);
                    service.FormatRegionInTextDocument(startPoint, stopPoint);
                    // The original declaration is deleted last. Everything was inserted after its
                    // end, so its stored region still points to the original text.
                    DeleteLocalVariableRegion(localVariable, textDocument, ref documentWasChanged);
                }
                else
                {
                    // Without the flag, summaryTags is appended after the variable's own region
                    // end with a space and the prefix in front, and then the prefix is added at
                    // column 1 of each line in the full definition region.
                    startPoint.MoveToLineAndOffset(localVariable.Region.EndLine, localVariable.Region.EndColumn);
                    service.InsertTextInTextDocument(startPoint, " ");
                    if (!documentWasChanged)
                    {
                        documentWasChanged = true;
                    }
                    // The trailing text is inserted before any line prefixes, because prefixing
                    // the end line first would shift the column that
                    // localVariable.Region.EndColumn refers to.
                    service.InsertTextInTextDocument(startPoint, stringToInsert);
                    service.InsertTextInTextDocument(startPoint, summaryTags);
                    // Lines are prefixed from EndLine up to StartLine, and each line gets one
                    // prefix at column 1.
                    int item = localVariableRegion.EndLine;
                    while (item >= localVariableRegion.StartLine)
                    {
                        startPoint.MoveToLineAndOffset(item, 1);
                        service.InsertTextInTextDocument(startPoint, stringToInsert);
                        item--;
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref stopPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        /// <summary>
        /// Replaces the text between the two positions with newText through the service. It returns
        /// where startPoint sits after the replace, as a Point with X = display column and Y =
        /// line.
        /// </summary>
        public static System.Drawing.Point ReplaceTextInRegion(TextDocument textDocument, string newText, int beginLine, int beginColumn, int endLine, int endColumn, ref bool documentWasChanged)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();
                startPoint.MoveToLineAndOffset(beginLine, beginColumn);
                endPoint.MoveToLineAndOffset(endLine, endColumn);
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                service.ReplaceRegionInTextDocument(startPoint, endPoint, newText);
                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
                // The position is read before the finally block releases startPoint.
                return new System.Drawing.Point(startPoint.DisplayColumn, startPoint.Line);
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        /// <summary>
        /// Inserts newText at a line and column and returns startPoint's position after the insert
        /// as (display column, line).
        /// </summary>
        public static System.Drawing.Point InsertTextInRegion(TextDocument textDocument, string newText, int beginLine, int beginColumn, ref bool documentWasChanged)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                startPoint.MoveToLineAndOffset(beginLine, beginColumn);
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                service.InsertTextInTextDocument(startPoint, newText);
                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
                return new System.Drawing.Point(startPoint.DisplayColumn, startPoint.Line);
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        /// <summary>
        /// Like the line-and-column overload, but the position is given as an absolute character
        /// offset in the document.
        /// </summary>
        public static System.Drawing.Point InsertTextInRegion(TextDocument textDocument, string newText, int offset, ref bool documentWasChanged)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                // MoveToAbsoluteOffset counts characters from the start of the document, so the
                // returned line and column come from the edit point and not from offset.
                startPoint.MoveToAbsoluteOffset(offset);
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                service.InsertTextInTextDocument(startPoint, newText);
                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
                return new System.Drawing.Point(startPoint.DisplayColumn, startPoint.Line);
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        /// <summary>
        /// Deletes the text between two line and column positions through the service, like
        /// DeleteRegion but with plain integers instead of an IRegion.
        /// </summary>
        public static void DeleteTextInRegion(TextDocument textDocument, int beginLine, int beginColumn, int endLine, int endColumn, ref bool documentWasChanged)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();
                startPoint.MoveToLineAndOffset(beginLine, beginColumn);
                endPoint.MoveToLineAndOffset(endLine, endColumn);
                IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                service.DeleteRegionInTextDocument(startPoint, endPoint);
                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }
        }

        // Fields
        private const string ENCAPSULATE_FIELD_STRING = " ENCAPSULATE FIELD BY CODEIT.ONCE";
    }
}
