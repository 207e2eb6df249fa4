/*
 * Turns a parsed compilation unit into a stream of words for spell checking: identifier names come
 * from declarations, and whitespace-separated runs come from comments and string literals. Parse
 * either walks the whole unit (namespaces, comments, types, loose members, literals) or, when line
 * numbers are given, asks the parser service for the code elements on each line and hands them to
 * ParseElements. Every path ends in AddIdentifierWord, which records one symbol at its declaration
 * position, or in ParseText, which slices the source StringBuilder by region and splits it on the
 * separator set. Each Word stores a line and column one less than the region values it came from.
 * The static word buffer is shared by all instances and reset by ParseText before each line.
 */
#region Using directives

using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System.Text;
using TalreLio.Spelling.Parsers;

#endregion

namespace App
{
    /// <summary>
    /// Has no instance state: every field is static, so all instances share the separators, the
    /// lookup and the word buffer.
    /// </summary>
    class CodeWordParser
    {
        #region Static fields
        /// <summary>
        /// Filled once by the static constructor and then copied into separatorLookup, which is
        /// what ParseText actually consults per character.
        /// </summary>
        static readonly char[] Separators;


        #endregion

        #region Static members
        /// <summary>
        /// Used as a set: each separator maps to itself and only ContainsKey is called, giving one
        /// hash lookup per scanned character.
        /// </summary>
        static System.Collections.Generic.IDictionary<char, char> separatorLookup;

        // Fields
        static System.Text.StringBuilder wordBuffer = new System.Text.StringBuilder();

        /// <summary>
        /// White space ends a word, as in the file parsers; punctuation is split later by the filters.
        /// </summary>
        static CodeWordParser()
        {
            // Space, tab, carriage return, line feed, form feed and vertical tab; no punctuation,
            // so a word in ParseText may still carry commas or periods.
            Separators = new char[] { ' ', '\t', '\r', '\n', '\f', '\v' };
            // The capacity equals the separator count, so the dictionary does not need to grow
            // while it is filled.
            separatorLookup = new System.Collections.Generic.Dictionary<char, char>(Separators.Length);
            foreach (char separator in Separators)
            {
                // The indexer is used rather than Add, so a repeated character in Separators would
                // overwrite its entry instead of throwing.
                separatorLookup[separator] = separator;
            }
        }


        #endregion

        

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeWordParser"/> class.
        /// </summary>
        public CodeWordParser()
        {
        }
        #endregion

        #region Public Methods

        #region Parse (ICompilationUnit)

        /// <summary>
        /// Collects the words of a compilation unit that are to be spell checked,
        /// either from the whole unit or only from the given lines.
        /// </summary>
        /// <param name="unit">The unit to parse.</param>
        /// <param name="text">The text of the unit.</param>
        /// <param name="lines">The lines to parse; all lines when empty.</param>
        public IWordStream Parse (ICompilationUnit unit, System.Text.StringBuilder text, System.Collections.Generic.List<uint> lines)
        {
            // Resolved from the global service manager on every call; the same service is passed
            // down to ParseElements and ParseNamespace, which need its region factory, element
            // lookup and GlobalNamespace name.
            IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
            // Words shorter than this are dropped on every path below. When the property is unset
            // the fallback is 4, so "ctor" (4 characters) is kept and "int" (3) is not.
            int minimumWordLength = ((IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("MinimumWordLength", 4);
            // One stream collects the results of every path. It is returned even after an
            // exception is caught below, and then holds whatever was added before the failure.
            WordStream words = new WordStream();
            if (unit != null)
            {
                // default for language is C#
                bool caseSensitive = true;
                // Without a project the case-sensitive default stays. That value makes
                // IsExcludedNamespace compare names exactly and is also passed to Deserialize and
                // Cleanup of the types table.
                if (unit.Project != null)
                {
                    caseSensitive = unit.Project.CaseSensitive;
                }

                // Any exception thrown by the object model or the helpers below is logged through
                // the handled-exception service and not rethrown.
                try
                {
                    if (unit != null)
                    {
                        // A null or empty line list falls through to the whole-unit walk. A
                        // non-empty list is handled here and returns early, so the namespace,
                        // comment, type and literal passes below are skipped.
                        if (lines != null)
                        {
                            int lineCount = lines.Count;
                            if (lineCount > 0)
                            {
                                // sort out parsing the specified lines
                                for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
                                {
                                    IRegion lineRegion = parserService.CreateRegion((int) (lines[lineIndex] + 1), 1, -1, (int) lines[lineIndex] + 2, 1, -1);
                                    object[] elements = parserService.GetCodeElementsFromRegion(unit.ProjectFile, lineRegion.StartLine, lineRegion.StartColumn, lineRegion.EndLine, lineRegion.EndColumn);
                                    // The same region is passed on as a filter, so parameters,
                                    // locals, literals, comments, and type and namespace names
                                    // lying outside this line are skipped, even when an element
                                    // found spans many lines.
                                    ParseElements(parserService, unit, text, elements, lineRegion, words, minimumWordLength, caseSensitive);
                                }

                                // Words from successive lines accumulate in list order. A line
                                // listed twice yields its words twice, because WordStream keeps
                                // duplicates.
                                return words;
                            }
                        }

                        // Whole-unit walk: words enter the stream in the order namespaces, misc
                        // comments, XML comments, types, loose members, literals.
                        NamespaceDeclarationCollection namespaces = unit.NamespaceDeclarations;
                        if (namespaces != null)
                        {
                            // sort out parsing namespace declarations
                            for (int index = 0; index < namespaces.Count; index++)
                            {
                                INamespaceDeclaration namespaceDeclaration = namespaces[index];
                                // A null filter region means nothing is clipped on this path.
                                ParseNamespace(parserService, unit, text, namespaceDeclaration, null, words, minimumWordLength, caseSensitive);
                            }
                        }

                        // sort out parsing for misc comments and xml comments
                        {
                            CommentCollection comments = unit.MiscComments;
                            if (comments != null)
                            {
                                for (int index = 0; index < comments.Count; index++)
                                {
                                    IComment comment = comments[index];
                                    // Comments are passed with no literal, so ShouldParseLiteral
                                    // accepts every line and the '&' rule for designer files never
                                    // drops a comment word.
                                    ParseText(unit, null, text, comment.Region, null, words, minimumWordLength, ParsedWordFlags.InComment, unit.Language);
                                }
                            }

                            comments = unit.XmlComments;
                            if (comments != null)
                            {
                                for (int index = 0; index < comments.Count; index++)
                                {
                                    IComment comment = comments[index];
                                    // The InXmlComment flag makes ParseText blank out cref
                                    // attribute values before splitting the line.
                                    ParseText(unit, null, text, comment.Region, null, words, minimumWordLength, ParsedWordFlags.InXmlComment, unit.Language);
                                }
                            }
                        }

                        // sort out parsing the types (code) declared at compilation unit level
                        ClassBaseCollection types = unit.TypesTable;
                        // Stays 0 when the table is null, so the loop below does nothing, while
                        // DeserializeTypes and CleanupTypes receive the null and skip it.
                        int typeCount = 0;
                        if (types != null)
                        {
                            typeCount = types.Count;
                        }

                        try
                        {
                            // Deserialization sits inside the try, so CleanupTypes in the finally
                            // runs even if it or any later ParseType or ParseMember call throws;
                            // the exception then continues to the outer catch.
                            DeserializeTypes(types, caseSensitive);
                            for (int index = 0; index < typeCount; index++)
                            {
                                IClassBase type = types[index];
                                // Only the type's own name is recorded here; ParseType does not
                                // walk the type's members.
                                ParseType(unit, text, type, null, words, minimumWordLength, caseSensitive);
                            }

                            //Find members not declared in a class, e.g. extension methods in VB.NET
                            MemberCollectionDictionary typeMembersTable = unit.TypeMembersTable;
                            if (typeMembersTable != null)
                            {
                                if (typeMembersTable.Count > 0)
                                {
                                    // Only the collection stored under 0 is read; any other
                                    // entries of the table are not visited here.
                                    MemberCollection memberCollection = typeMembersTable[0];
                                    for (int index = 0; index < memberCollection.Count; index++)
                                    {
                                        IMember member = memberCollection[index];
                                        // A null region means member names, parameters, locals and
                                        // literals are all taken wherever they are.
                                        ParseMember(unit, text, member, null, words, minimumWordLength);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Runs on success and failure alike, pairing with the DeserializeTypes
                            // call above.
                            CleanupTypes(types, caseSensitive);
                        }

                        // sort out parsing the literals
                        LiteralCollection literals = unit.Literals;
                        if (literals != null)
                        {
                            for (int index = 0; index < literals.Count; index++)
                            {
                                ILiteral literal = literals[index];
                                // Non-string literals are ignored inside ParseLiteral, so every
                                // kind of literal can be passed here.
                                ParseLiteral(unit, text, literal, null, words, minimumWordLength);
                            }
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    IHandledExceptionService exceptionService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    // The exception is logged and swallowed, and execution continues to the final
                    // return.
                    exceptionService.LogExceptionHandler(exception);
                }
            }
            else
            {
                // A null unit is only logged; the empty stream is still returned, so Parse does
                // not return null here.
                UnhandledExceptionManager.LogHandler("SupportedExtensionParserSelector->Parse unit is Null.");
            }

            return words;
        }

        /// <summary>
        /// Dispatches each element the parser service found for a region to the matching Parse
        /// method, then scans the misc and XML comments that SearchByRegion returns for the same
        /// region. The type tests use 'as' independently, so an element implementing several of the
        /// interfaces is processed once for each one. Types found this way are deserialized
        /// individually rather than through DeserializeTypes.
        /// </summary>
        private void ParseElements (IParserService parserService, ICompilationUnit unit, System.Text.StringBuilder text, object[] elements, IRegion region, WordStream words, int minimumWordLength, bool caseSensitive)
        {
            {
                if (elements != null)
                {
                    if (elements.Length > 0)
                    {
                        for (int x = 0; x < elements.Length; x++)
                        {
                            object element = elements[x];
                            INamespaceDeclaration namespaceDeclaration = element as INamespaceDeclaration;
                            if (namespaceDeclaration != null)
                            {
                                ParseNamespace(parserService, unit, text, namespaceDeclaration, region, words, minimumWordLength, caseSensitive);
                            }

                            IClassBase type = element as IClassBase;
                            if (type != null)
                            {
                                type.Deserialize();
                                ParseType(unit, text, type, region, words, minimumWordLength, caseSensitive);
                            }

                            IMember member = element as IMember;
                            if (member != null)
                            {
                                ParseMember(unit, text, member, region, words, minimumWordLength);
                            }
                        }
                    }
                }
            }

            {
                // SearchByRegion picks the candidate comments, and ParseText still checks each
                // comment region against the filter, dropping any that are not inside it.
                CommentCollection comments = unit.MiscComments.SearchByRegion(region);
                if (comments != null)
                {
                    for (int x = 0; x < comments.Count; x++)
                    {
                        ParseText(unit, null, text, comments[x].Region, region, words, minimumWordLength, ParsedWordFlags.InComment, unit.Language);
                    }
                }
            }

            {
                CommentCollection comments = unit.XmlComments.SearchByRegion(region);
                if (comments != null)
                {
                    for (int x = 0; x < comments.Count; x++)
                    {
                        ParseText(unit, null, text, comments[x].Region, region, words, minimumWordLength, ParsedWordFlags.InXmlComment, unit.Language);
                    }
                }
            }
        }

        /// <summary>
        /// Records a member's name unless the member is a constructor, destructor, operator,
        /// indexer, override or interface implementation. It then records the parameters, the
        /// locals and constants if the member is a routine, and its string literals. Methods
        /// contribute DisplayName rather than Name. The name goes in with a null filter region, so
        /// it is kept even when a region was requested; parameters, locals and literals are clipped
        /// to that region.
        /// </summary>
        private void ParseMember (ICompilationUnit unit, System.Text.StringBuilder text, IMember member, IRegion region, WordStream words, int minimumWordLength)
        {
            bool parseName = true;
            string name = member.Name;
            IMethod method = member as IMethod;
            if (method != null)
            {
                name = method.DisplayName;
            }

            // no need to check destructors and constructors
            if (method != null && (method.IsConstructor || method.IsDestructor))
            {
                parseName = false;
            }
            // no need to check operators and indexers
            else if (member is IOperator || member is IIndexer)
            {
                parseName = false;
            }
            else
            {
                // Reached only for members that are not constructors, destructors, operators or
                // indexers; this call may ask the parser service to update the parent's base types
                // and members.
                if (IsOverrideOrImplementation(member))
                {
                    parseName = false;
                }
            }

            if (parseName)
            {
                // The position comes from the member's declaration identifier in this file;
                // AddIdentifierWord keeps the word only when that identifier lies on a single
                // line.
                AddIdentifierWord(name, text, GetDeclarationRegion(member, unit.ProjectFile), null, words, minimumWordLength);
            }

            // Any member carrying a parameter list is handled here, not only methods.
            IParameters parametersOwner = member as IParameters;
            if (parametersOwner != null)
            {
                ParameterCollection parameters = parametersOwner.Parameters;
                for (int index = 0; index < parameters.Count; index++)
                {
                    IParameter parameter = parameters[index];
                    ParseParameter(unit, text, parameter, region, words, minimumWordLength);
                }
            }

            IRoutine routine = member as IRoutine;
            if (routine != null)
            {
                VariableCollection variables = routine.Variables;
                for (int index = 0; index < variables.Count; index++)
                {
                    IVariable variable = variables[index];
                    ParseVariable(unit, text, variable, region, words, minimumWordLength);
                }

                // Constants go through ParseVariable as well, so the same region, name and '*'
                // checks apply to them.
                LocalConstantCollection constants = routine.Constants;
                for (int index = 0; index < constants.Count; index++)
                {
                    ILocalConstant constant = constants[index];
                    ParseVariable(unit, text, constant, region, words, minimumWordLength);
                }
            }

            // sort out parsing the literals
            {
                // Literals are read even when the member's name was skipped, so for example
                // strings inside a constructor body still reach the stream.
                LiteralCollection literals = member.Literals;
                if (literals != null)
                {
                    for (int x = 0; x < literals.Count; x++)
                    {
                        ILiteral literal = literals[x];
                        ParseLiteral(unit, text, literal, region, words, minimumWordLength);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a local variable's name at its declaration position. The variable is skipped when
        /// it has no region, or when its fully qualified name is null, empty or begins with '*'.
        /// </summary>
        private void ParseVariable (ICompilationUnit unit, System.Text.StringBuilder text, ILocalVariable variable, IRegion region, WordStream words, int minimumWordLength)
        {
            if (variable != null)
            {
                if (variable.Region != null)
                {
                    if (variable.FullyQualifiedName != null)
                    {
                        if (variable.FullyQualifiedName.Length > 0)
                        {
                            if (variable.FullyQualifiedName[0] != '*')
                            {
                                AddIdentifierWord(variable.Name, text, GetDeclarationRegion(variable, unit.ProjectFile), region, words, minimumWordLength);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same name checks as ParseVariable, but does not require the parameter to
        /// have a Region of its own.
        /// </summary>
        private void ParseParameter (ICompilationUnit unit, System.Text.StringBuilder text, IParameter parameter, IRegion region, WordStream words, int minimumWordLength)
        {
            if (parameter.FullyQualifiedName != null)
            {
                if (parameter.FullyQualifiedName.Length > 0)
                {
                    if (parameter.FullyQualifiedName[0] != '*')
                    {
                        AddIdentifierWord(parameter.Name, text, GetDeclarationRegion(parameter, unit.ProjectFile), region, words, minimumWordLength);
                    }
                }
            }
        }

        /// <summary>
        /// Only string literals are passed on. The literal itself travels along so that ParseText
        /// can apply ShouldParseLiteral and the '&amp;' rule for designer files.
        /// </summary>
        private void ParseLiteral (ICompilationUnit unit, System.Text.StringBuilder text, ILiteral literal, IRegion region, WordStream words, int minimumWordLength)
        {
            if (literal.Type == LiteralType.String)
            {
                ParseText(unit, literal, text, literal.Region, region, words, minimumWordLength, ParsedWordFlags.InStringLiteral, unit.Language);
            }
        }

        /// <summary>
        /// Records a type's display name at its declaration identifier in this file. Type
        /// parameters, types with no namespace, types whose namespace IsExcludedNamespace rejects,
        /// and types with no declaration region in this project file are all skipped.
        /// </summary>
        private void ParseType (ICompilationUnit unit, System.Text.StringBuilder text, IClassBase type, IRegion region, WordStream words, int minimumWordLength, bool caseSensitive)
        {
            if (type != null)
            {
                if (type.Namespace != null && !(type is ITypeParameter))
                {
                    // note: System.resources contains in its fully qualified name
                    // Resources.Resources leading us not to parse System.resources
                    // need to handle it too
                    if (!IsExcludedNamespace(type.Namespace.FullyQualifiedName, caseSensitive))
                    {
                        IRegion declarationRegion = GetDeclarationRegion(type, unit.ProjectFile);
                        if (declarationRegion != null)
                        {
                            AddIdentifierWord(type.DisplayName, text, declarationRegion, region, words, minimumWordLength);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records a namespace's name unless it equals the parser service's global namespace name
        /// or is excluded by IsExcludedNamespace. The position used is that of the last of the
        /// namespace's declaration identifiers.
        /// </summary>
        private void ParseNamespace (IParserService parserService, ICompilationUnit unit, System.Text.StringBuilder text, INamespaceDeclaration namespaceDeclaration, IRegion region, WordStream words, int minimumWordLength, bool caseSensitive)
        {
            if (namespaceDeclaration != null)
            {
                if (!IsGlobalNamespace(namespaceDeclaration.Name, parserService.GlobalNamespace))
                {
                    if (!IsExcludedNamespace(namespaceDeclaration.FullyQualifiedName, caseSensitive))
                    {
                        IRegion declarationRegion = GetDeclarationRegion(namespaceDeclaration, unit.ProjectFile);
                        if (declarationRegion != null)
                        {
                            AddIdentifierWord(namespaceDeclaration.Name, text, declarationRegion, region, words, minimumWordLength);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether ParseText should split anything for a literal. A null literal, as passed
        /// for comments, means yes, and a non-string literal means no. A string literal is refused
        /// when it sits inside an invocation whose member access has the single identifier
        /// ToString. It is also refused when it is longer than 32 characters and, once trimmed and
        /// stripped of one quote at each end, looks like a GUID. Everything else is accepted.
        /// </summary>
        private bool ShouldParseLiteral (ILiteral literal, int minimumWordLength, ProjectLanguage language)
        {
            if (literal != null)
            {
                if (literal.Type != LiteralType.String)
                {
                    return false;
                }

                IExpression expression = literal.Expression;
                if (expression != null)
                {
                    // The nearest enclosing invocation is found by walking up the parents, so the
                    // literal may be an argument nested several expressions deep.
                    IExpression callExpression = FindParentExpression(expression, ExpressionType.Invocation);
                    if (callExpression != null)
                    {
                        IExpression memberExpression = callExpression.FindByType(ExpressionType.MemberAccess);
                        if (memberExpression != null)
                        {
                            if (memberExpression.Identifiers != null)
                            {
                                if (memberExpression.Identifiers.Count == 1)
                                {
                                    // The length test skips the string comparison for identifiers
                                    // that cannot match.
                                    if (memberExpression.Identifiers[0].Name.Length == "ToString".Length)
                                    {
                                        // VB.NET is not case sensitive
                                        System.StringComparison comparison = language == ProjectLanguage.VisualBasic ? System.StringComparison.InvariantCultureIgnoreCase : System.StringComparison.InvariantCulture;
                                        // For a call such as x.ToString("N"), the literal is
                                        // refused. Under the VB.NET rule, "tostring" matches as
                                        // well.
                                        if (string.Compare(memberExpression.Identifiers[0].Name, "ToString", comparison) == 0)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                string value = literal.Value;
                if (value != null)
                {
                    // Only values that reach the minimum length and exceed 32 characters get the
                    // GUID test; all other values fall through to true.
                    if (value.Length >= minimumWordLength)
                    {
                        // filter first and last characters, usually they are ""
                        if (value.Length > 32)
                        {
                            // The length test was applied before trimming and quote removal. A
                            // 34-character value that is 32 hex digits wrapped in quotes is
                            // therefore tested here as the bare 32 digits, and it matches.
                            value = value.Trim();
                            if (value.StartsWith("\""))
                            {
                                value = value.Substring(1);
                            }

                            if (value.EndsWith("\""))
                            {
                                value = value.Substring(0, value.Length - 1);
                            }

                            System.Guid guid;
                            // The parsed Guid is not used afterwards; only whether the text
                            // matched decides the result.
                            if (TryParseGuid(value, out guid))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Matches the whole text against three forms: 32 hex digits; the hyphenated 8-4-4-4-12
        /// form, optionally in braces or parentheses; and a comma-separated list of hex groups
        /// ending in a braced list of eight. On a match the text is also parsed into a Guid and
        /// true is returned; otherwise Guid.Empty is returned with false. A new Regex is built on
        /// each call.
        /// </summary>
        private static bool TryParseGuid (string text, out System.Guid guid)
        {
            if (new System.Text.RegularExpressions.Regex("^[A-Fa-f0-9]{32}$|^({|\\()?[A-Fa-f0-9]{8}-([A-Fa-f0-9]{4}-){3}[A-Fa-f0-9]{12}(}|\\))?$|^({)?[0xA-Fa-f0-9]{3,10}(, {0,1}[0xA-Fa-f0-9]{3,6}){2}, {0,1}({)([0xA-Fa-f0-9]{3,4}, {0,1}){7}[0xA-Fa-f0-9]{3,4}(}})$").Match(text).Success)
            {
                guid = new System.Guid(text);
                return true;
            }
            else
            {
                guid = System.Guid.Empty;
                return false;
            }
        }

        /// <summary>
        /// Walks up the Parent chain starting from the expression's parent and returns the first
        /// ancestor of the requested type. The expression itself is never returned. The search
        /// stops with null at the first parent that is not an expression, so it never leaves the
        /// expression tree.
        /// </summary>
        private IExpression FindParentExpression (IExpression expression, ExpressionType expressionType)
        {
            if (expression != null)
            {
                object parent = expression.Parent;
                while (parent is IExpression)
                {
                    IExpression parentExpression = parent as IExpression;
                    if (parentExpression.ExpressionType == expressionType)
                    {
                        return parentExpression;
                    }

                    parent = parentExpression.Parent;
                }
            }

            return null;
        }

        /// <summary>
        /// Splits the text of one region into words and adds them to the stream. The region is
        /// dropped when it is null or, if a filter is given, when it does not lie inside the filter
        /// region. Each line from SplitLines is scanned character by character: separators end a
        /// word, and all other characters go into the shared buffer. A finished word of at least
        /// the minimum length is added with its line text and the given flags.
        /// </summary>
        private void ParseText (ICompilationUnit unit, ILiteral literal, System.Text.StringBuilder text, IRegion region, IRegion filterRegion, WordStream words, int minimumWordLength, ParsedWordFlags flags, ProjectLanguage language)
        {
            if (region == null)
            {
                return;
            }

            if (filterRegion != null)
            {
                // skip the current entry from parsing, because it is not part of 
                // the region being parsed
                if (!filterRegion.IsInsideRegion(region))
                {
                    return;
                }
            }

            System.Collections.ObjectModel.Collection<string> textLines = SplitLines(text, region);
            if (textLines != null)
            {
                if (textLines.Count > 0)
                {
                    for (int x = textLines.Count, y = 0; y < x; y++)
                    {
                        string lineText = textLines[y];
                        uint column;
                        uint lineNumber;
                        if (flags == ParsedWordFlags.InXmlComment)
                        {
                            // blank out the cref attribute values so that they are not checked
                            System.Text.RegularExpressions.Regex crefRegex = new System.Text.RegularExpressions.Regex("\\s*cref\\s*=\\s*\\x22(?<crefAttribute>[^\\x22|$]+)+(\\x22|$)");
                            // Each value is replaced by spaces of the same length, so the columns
                            // of the remaining words stay correct. Replace changes every
                            // occurrence of the value on the line, not only the one inside the
                            // attribute.
                            if (crefRegex.IsMatch(lineText))
                            {
                                System.Text.RegularExpressions.MatchCollection matches = crefRegex.Matches(lineText);
                                for (int z = 0; z < matches.Count; z += 1)
                                {
                                    string crefValue = matches[z].Groups["crefAttribute"].Value;
                                    lineText = lineText.Replace(crefValue, new string(' ', crefValue.Length));
                                }
                            }
                        }

                        // Evaluated for every line, although the result depends only on the
                        // literal. When it is false, the line adds nothing.
                        if (ShouldParseLiteral(literal, minimumWordLength, language))
                        {
                            // Only the first line starts at the region's column; later lines start
                            // at column 0. Both line and column are one less than the region
                            // values. With StartColumn 9 and line text "  hello world", scanning
                            // starts at column 8.
                            column = (uint) (y == 0 ? region.StartColumn - 1 : 0);
                            lineNumber = (uint) (region.StartLine + y - 1);
                            wordBuffer.Length = 0;
                            for (int z = 0; z < lineText.Length; z++)
                            {
                                char charLetter = lineText[z];
                                if (separatorLookup.ContainsKey(charLetter))
                                {
                                    if (wordBuffer.Length >= minimumWordLength)
                                    {
                                        // The word is dropped only when all of these hold: it
                                        // comes from a string literal, it contains '&', and the
                                        // file name contains ".Designer." after its first
                                        // character. Comments, words without '&', and every other
                                        // file keep the word.
                                        if (literal == null || (wordBuffer.ToString().IndexOf("&") < 0 || (unit == null || (unit.ProjectFile == null || (string.IsNullOrEmpty(unit.ProjectFile.Name) || unit.ProjectFile.Name.IndexOf(".Designer.", System.StringComparison.CurrentCultureIgnoreCase) <= 0)))))
                                        {
                                            // Here column points at the separator, so subtracting
                                            // the buffer length gives the word's first column. In
                                            // the example, "hello" occupies z 2 to 6, the space at
                                            // z 7 has column 15, and 15 - 5 = 10.
                                            words.AddWord(new Word(lineNumber, (uint) ((int) column - wordBuffer.Length), wordBuffer.ToString(), lineText, flags));
                                        }
                                    }

                                    // The buffer is cleared on every separator, including after
                                    // words that were too short or were filtered out.
                                    wordBuffer.Length = 0;
                                }
                                else
                                {
                                    wordBuffer.Append(charLetter);
                                }

                                column++;
                            }

                            // make sure no leftovers from text
                            if (wordBuffer.Length >= minimumWordLength)
                            {
                                if (literal == null || (wordBuffer.ToString().IndexOf("&") < 0 || (unit == null || (unit.ProjectFile == null || (string.IsNullOrEmpty(unit.ProjectFile.Name) || unit.ProjectFile.Name.IndexOf(".Designer.", System.StringComparison.CurrentCultureIgnoreCase) <= 0)))))
                                {
                                    // After the loop, column is one past the last character, so
                                    // the same subtraction holds: "world" ends the line at z 12,
                                    // column is 21, and the word starts at 16.
                                    words.AddWord(new Word(lineNumber, (uint) ((int) column - wordBuffer.Length), wordBuffer.ToString(), lineText, flags));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records one identifier at the start of its declaration region with the InSourceSymbol
        /// flag. Names shorter than the minimum, and regions outside a given filter, are skipped.
        /// The region is widened to whole lines so the Word carries the full source line as
        /// context. If the widened text does not come out as exactly one line, nothing is added.
        /// </summary>
        private void AddIdentifierWord (string name, System.Text.StringBuilder text, IRegion region, IRegion filterRegion, WordStream words, int minimumWordLength)
        {
            if (name != null)
            {
                if (name.Length >= minimumWordLength)
                {
                    if (filterRegion != null)
                    {
                        if (!filterRegion.IsInsideRegion(region))
                        {
                            return;
                        }
                    }

                    System.Collections.ObjectModel.Collection<string> textLines = SplitLines(text, ExpandToFullLines(text, region));
                    if (textLines != null)
                    {
                        if (textLines.Count == 1)
                        {
                            // Unlike ParseText, the word text here is the name passed in rather
                            // than the characters at that position; for a method this is its
                            // display name.
                            words.AddWord(new Word((uint) (region.StartLine - 1), (uint) (region.StartColumn - 1), name, textLines[0], ParsedWordFlags.InSourceSymbol));
                        }
                    }
                }
            }
        }

        private void DeserializeTypes (ClassBaseCollection types, bool caseSensitive)
        {
            if (types != null)
            {
                // do not parse assemblies so pass null, but pass in the model
                // this way by calling Deserialize it would parse code parents
                // and implemented interfaces, we can avoid loading additional
                // classes depending on the case sensitive type of the project
                // causing loading some system classes which are not needed
                types.Deserialize(null, caseSensitive);
            }
        }

        // this is very important so all classes will be unloaded when a file is parsed
        // if this will not be run then classes will be loaded into memory forever
        // e.g. like generics,  which are loaded from the System assembly
        private void CleanupTypes (ClassBaseCollection types, bool caseSensitive)
        {
            if (types != null)
            {
                types.Cleanup(null, caseSensitive);
            }
        }

        /// <summary>
        /// Finds the region of an element's declaring identifier in the given project file, or
        /// returns null. Types use the declaration keyed by the file's FullName; namespaces use the
        /// last of their declaration identifiers; members, parameters and locals use their single
        /// declaration identifier.
        /// </summary>
        private IRegion GetDeclarationRegion (object element, IProjectFile projectFile)
        {
            if (element is IType)
            {
                IClassBase type = element as IClassBase;
                if (type != null)
                {
                    if (((IType) type).TypeDeclarations != null && ((IType) type).TypeDeclarations.Count > 0)
                    {
                        // A type declared in several files has one entry per file, and this key
                        // selects the entry for the file being parsed.
                        ITypeDeclaration typeDeclaration = type.TypeDeclarations[projectFile.FullName];
                        if (typeDeclaration != null)
                        {
                            if (typeDeclaration.DeclarationIdentifier != null)
                            {
                                return ((IScope) ((IDeclarationIdentifier) typeDeclaration).DeclarationIdentifier).Region;
                            }
                        }
                    }
                }
            }

            // This is a separate if rather than an else, so an IType with no usable declaration
            // still goes on to the namespace, member, parameter and variable checks.
            if (element is INamespaceDeclaration)
            {
                INamespaceDeclaration namespaceDeclaration = element as INamespaceDeclaration;
                if (namespaceDeclaration != null)
                {
                    if (((IDeclarationIdentifiers) namespaceDeclaration).DeclarationIdentifiers != null && ((IDeclarationIdentifiers) namespaceDeclaration).DeclarationIdentifiers.Count > 0)
                    {
                        return ((IScope) ((IDeclarationIdentifiers) namespaceDeclaration).DeclarationIdentifiers.LastItem).Region;
                    }
                }
            }
            else if (element is IMember)
            {
                IMember member = element as IMember;
                if (member.DeclarationIdentifier != null)
                {
                    return ((IScope) ((IDeclarationIdentifier) member).DeclarationIdentifier).Region;
                }
            }
            else if (element is IParameter)
            {
                IParameter parameter = element as IParameter;
                if (parameter.DeclarationIdentifier != null)
                {
                    return ((IScope) ((IDeclarationIdentifier) parameter).DeclarationIdentifier).Region;
                }
            }
            else if (element is ILocalVariable)
            {
                ILocalVariable variable = element as ILocalVariable;
                if (variable.DeclarationIdentifier != null)
                {
                    return ((IScope) ((IDeclarationIdentifier) variable).DeclarationIdentifier).Region;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the lines of the text between the region's StartOffset and EndOffset, with
        /// EndOffset excluded. The span is read only when EndOffset is below text.Length; otherwise
        /// an empty collection is returned and callers add no words. "\r", "\n" and the pair "\r\n"
        /// each count as one break, so "ab\r\ncd" gives "ab" and "cd", while "ab\n\ncd" gives "ab",
        /// "" and "cd".
        /// </summary>
        private System.Collections.ObjectModel.Collection<string> SplitLines (System.Text.StringBuilder text, IRegion region)
        {
            System.Collections.ObjectModel.Collection<string> textLines = new System.Collections.ObjectModel.Collection<string>();
            if (region.StartOffset + (region.EndOffset - region.StartOffset) < text.Length)
            {
                string regionText = text.ToString(region.StartOffset, region.EndOffset - region.StartOffset);
                if (regionText != null)
                {
                    int lineStart = 0;
                    int length = regionText.Length;
                    for (int x = 0; x < length; x++)
                    {
                        if (regionText[x] != '\n' && regionText[x] != '\r') continue;
                        textLines.Add(regionText.Substring(lineStart, x - lineStart));
                        lineStart = x + 1;
                        // Skipping the "\n" of a "\r\n" pair stops the pair from producing an
                        // empty line between its two characters.
                        if (regionText[x] == '\r' && x + 1 < length)
                        {
                            if (regionText[x + 1] == '\n')
                            {
                                x++;
                                lineStart++;
                            }
                        }
                    }

                    // Text after the last line break, or text without any line break, is returned as a line.
                    if (lineStart < length)
                    {
                        textLines.Add(regionText.Substring(lineStart));
                    }
                }
            }

            return textLines;
        }

        /// <summary>
        /// Stretches region.Clone() to whole lines. The start moves back StartColumn - 1
        /// characters, so StartOffset 120 with StartColumn 5 becomes 116. The end moves to the
        /// first "\r" or "\n" found from EndOffset + 1 onward, and stays put when none follows;
        /// SplitLines then reads up to just before that break. A null region gives null.
        /// </summary>
        private IRegion ExpandToFullLines (System.Text.StringBuilder text, IRegion region)
        {
            if (region != null)
            {
                IRegion expandedRegion = region.Clone();
                expandedRegion.StartOffset = expandedRegion.StartOffset + 1 - expandedRegion.StartColumn;
                int length = text.Length;
                for (int d = expandedRegion.EndOffset + 1; d < length; d++)
                {
                    char ch = text[d];
                    if (ch == '\n' || ch == '\r')
                    {
                        expandedRegion.EndOffset = d;
                        break;
                    }
                }

                return expandedRegion;
            }

            return null;
        }

        /// <summary>
        /// Returns true for overrides, and for methods that implement interface members, whether
        /// recorded in ImplementInterfaceMembers or listed in ImplementsIdentifiers. For a method
        /// of a class or interface with no recorded implementations, the parser service is first
        /// asked to update the parent's base types and members with the project's case sensitivity,
        /// before the count is checked again. Without a project file or project, that update is
        /// skipped. Members that are not methods are judged on IsOverride alone.
        /// </summary>
        private static bool IsOverrideOrImplementation (IMember member)
        {
            if (member != null)
            {
                if (member.IsOverride)
                {
                    return true;
                }

                IMethod method = member as IMethod;
                if (method != null)
                {
                    IClassInterface parent = method.Parent as IClassInterface;
                    if (parent != null)
                    {
                        if (method.ImplementInterfaceMembers.Count == 0)
                        {
                            if (method.ProjectFile != null)
                            {
                                if (method.ProjectFile.Project != null)
                                {
                                    bool caseSensitive = method.ProjectFile.Project.CaseSensitive;
                                    ((IParserService) ServiceManager.Services.GetService(typeof(IParserService))).UpdateClassInterfaceBaseTypesAndMembers(parent, caseSensitive, true);
                                }
                            }
                        }
                    }

                    if (method.ImplementInterfaceMembers.Count > 0)
                    {
                        return true;
                    }

                    if (method.ImplementsIdentifiers != null)
                    {
                        if (method.ImplementsIdentifiers.Count > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares exactly and case-sensitively with the parser service's global namespace name;
        /// names of a different length return false without a comparison. A null name never counts
        /// as global.
        /// </summary>
        private static bool IsGlobalNamespace (string name, string globalNamespace)
        {
            if (name != null)
            {
                if (name.Length == globalNamespace.Length)
                {
                    if (string.Compare(name, globalNamespace) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Excludes namespaces named exactly Resources, ASP or __ASP, and those starting with
        /// "Resources." followed by at least one more character. Case is ignored when the project
        /// is not case-sensitive. So "Resources.Images" is excluded, but "MyApp.Resources" and
        /// "Resources." alone are not.
        /// </summary>
        private static bool IsExcludedNamespace (string name, bool caseSensitive)
        {
            if (name != null)
            {
                // here we are filtering out Resources, ASP, __ASP and Resources.<any other word>
                if (name.Length == "Resources".Length)
                {
                    // string.Compare with an ignoreCase flag uses current-culture rules, while the
                    // prefix test further down compares ordinally.
                    if (string.Compare(name, "Resources", !caseSensitive) == 0)
                    {
                        return true;
                    }
                }

                if (name.Length == "ASP".Length)
                {
                    if (string.Compare(name, "ASP", !caseSensitive) == 0)
                    {
                        return true;
                    }
                }

                if (name.Length == "__ASP".Length)
                {
                    if (string.Compare(name, "__ASP", !caseSensitive) == 0)
                    {
                        return true;
                    }
                }

                if (name.Length > "Resources.".Length)
                {
                    if (name.StartsWith("Resources.", caseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Narrows a region to the span covered by a list of elements in the named file. The start
        /// line comes from the first element, and the end line and column from the last. Line
        /// numbers taken from member or type regions are reduced by one; the end column is copied
        /// unchanged. A type's declaration in the file overrides what its member region gave. If
        /// the last element is a class or interface with inner members, the end is pulled back to
        /// the first inner member's start line minus one, with column 0. The start column is never
        /// changed.
        /// </summary>
        private void UpdateRegionFromElements (string fileName, object[] elements, IRegion region)
        {
            if (elements == null || elements.Length == 0)
            {
                return;
            }

            object element = elements[0];
            IMember member = element as IMember;
            if (member != null)
            {
                if (member.Region != null)
                {
                    region.StartLine = member.Region.StartLine - 1;
                }
            }

            IClassBase type = element as IClassBase;
            if (type != null)
            {
                if (((IType) type).TypeDeclarations != null && ((IType) type).TypeDeclarations.Count > 0)
                {
                    if (type.TypeDeclarations.Contains(fileName))
                    {
                        region.StartLine = ((IScope) ((IType) type).TypeDeclarations[fileName]).Region.StartLine - 1;
                    }
                }
            }


            // parse end column
            element = elements[elements.Length - 1];
            member = element as IMember;
            if (member != null)
            {
                if (member.Region != null)
                {
                    region.EndLine = member.Region.EndLine - 1;
                    region.EndColumn = member.Region.EndColumn;
                }
            }

            type = element as IClassBase;
            if (type != null)
            {
                if (((IType) type).TypeDeclarations != null && ((IType) type).TypeDeclarations.Count > 0)
                {
                    if (type.TypeDeclarations.Contains(fileName))
                    {
                        region.EndLine = ((IScope) ((IType) type).TypeDeclarations[fileName]).Region.EndLine - 1;
                        region.EndColumn = ((IScope) ((IType) type).TypeDeclarations[fileName]).Region.EndColumn;

                        IClassInterface classInterface = type as IClassInterface;
                        if (classInterface != null)
                        {
                            MemberCollection innerMembers = classInterface.InnerMembers;
                            if (innerMembers != null)
                            {
                                if (innerMembers.Count > 0)
                                {
                                    region.EndLine = innerMembers[0].Region.StartLine - 1;
                                    region.EndColumn = 0;
                                }
                            }
                        }
                    }
                }
            }
        }


        #endregion

        #endregion

        #region Nested Types

        /// <summary>
        /// Collects Word objects in the order they are added, with no sorting and no removal of
        /// duplicates. The Words property hands out the underlying list itself through the
        /// interface.
        /// </summary>
        class WordStream : IWordStream
        {
            #region Fields
            /// <summary>
            /// Preallocated for 100000 entries; the list still grows beyond that when more words
            /// are added.
            /// </summary>
            private System.Collections.Generic.List<TalreLio.Spelling.Parsers.Word> words = new System.Collections.Generic.List<TalreLio.Spelling.Parsers.Word>(100000);

            #endregion

            #region Properties

            /// <summary>
            /// Gets the words.
            /// </summary>
            /// <value>Word collection.</value>
            System.Collections.Generic.IEnumerable<TalreLio.Spelling.Parsers.Word> TalreLio.Spelling.Parsers.IWordStream.Words
            {
                get 
                { 
                    return words;
                }
            }

            public WordStream ()
            {
            }

            public void AddWord (Word word)
            {
                words.Add(word);
            }

            #endregion
        }
        #endregion
    }
}
