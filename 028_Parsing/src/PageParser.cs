/*
 * Turns an ASP.NET markup file (a page, user control, master page or application file) into a
 * compilation unit that holds one generated class, built from the file's directives, server tags,
 * script blocks and code blocks. A public Parse overload wraps the file or the given text in a
 * ServerBlockParser and calls the private Parse. The private Parse runs ParseContent inside
 * handlers that log failures and reset state. ParseContent reads the leading directives and
 * comments, settles the language and class name, and builds the unit, the class and an implicit
 * method. It then passes the rest of the tag stream to ProcessTag and turns server control tags
 * into fields and statements. The reader, root file, unit, class and tag lists live in fields so
 * that ProcessTag can be entered again while a code block is being parsed; they are filled only
 * when empty and cleared after every parse, so overlapping parses on one instance would share
 * them.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Parsing
{
    /// <summary>
    /// Parses ASP.NET page, control, master page and application files
    /// into a compilation unit.
    /// </summary>
    internal sealed class PageParser : IParser
    {
        /// <summary>
        /// Tag type codes compared against ITag.Type values from the ServerBlockParser. The loops
        /// in ProcessTag and ParseSreamContent stop on EndOfFileTagType; other raw type numbers
        /// that appear in those loops are used as they stand.
        /// </summary>
        private const int DirectiveTagType = 4;
        private const int HtmlCommentTagType = 6;
        private const int ServerCommentTagType = 7;
        private const int ScriptTagType = 10;
        private const int CodeBlockTagType = 13;
        private const int EndOfFileTagType = 17;

        /// <summary>
        /// Both counts are reset to zero by each public Parse and are copied to projectFile.Lines
        /// and EmptyLines in the private Parse's finally block.
        /// </summary>
        private int fileLines = 0;
        private int fileEmptyLines = 0;
        /// <summary>
        /// Shared with ProcessTag. ParseContent sets it only while it is null, and the private
        /// Parse's finally block clears it after turning IsEmbedded off. ProcessTag returns at once
        /// while this field, rootProjectFile, implicitCompilationUnit or implicitClass is null.
        /// </summary>
        private ServerBlockParser innerFileReader;
        private IProjectFile rootProjectFile;
        /// <summary>
        /// The first unit built in the current parse. The error handlers in Parse fall back to it
        /// when ParseContent threw before returning, so a failed parse can still hand back the
        /// partly built unit.
        /// </summary>
        private ICompilationUnit implicitCompilationUnit;
        private IClass implicitClass;
        /// <summary>
        /// Synthetic method that receives the statements parsed from code blocks and the statements
        /// built from server control attributes; every ParseContent replaces it through
        /// CreateImplicitMethod.
        /// </summary>
        private IMethod implicitMethod;
        /// <summary>
        /// Directive lists shared with ProcessTag. startTags holds Page, Master, Control,
        /// Application and other directives; entryTags holds the runat=server tags met by
        /// ProcessTag; endTags holds tags with code blocks; prefixTags maps lowercase
        /// prefix;namespace keys to Register directives; importTags holds Import directives.
        /// </summary>
        private TagCollection startTags;
        private TagCollection entryTags;
        private TagCollection endTags;
        private TagListDictionary prefixTags;
        private TagCollection importTags;
        /// <summary>
        /// Above zero while ProcessTag is running statement parsers over a code block. A nested
        /// ProcessTag call that meets another code block in that state returns instead of starting
        /// a second parse. The private Parse sets it back to zero.
        /// </summary>
        private int compilationUnitRequiredCount;
        /// <summary>
        /// HTML and server comments read before the compilation unit exists; ParseContent moves
        /// them into the unit's comment lists and then clears this collection.
        /// </summary>
        private TagCollection tags;

        #region IParser Members
        public ICompilationUnit ParseMembers(IProjectFile projectFile, string fileContent, IClass inheritedClass)
        {
            return null;
        }
        /// <summary>
        /// Reads the file named by projectFile.FullName with every language enabled. A null
        /// projectFile returns null before anything is read. Only the private Parse catches
        /// exceptions, so anything thrown while the readers are being constructed reaches the
        /// caller, while failures during parsing are logged and do not propagate.
        /// </summary>
        public ICompilationUnit Parse(IProjectFile projectFile)
        {
            fileLines = 0;
            fileEmptyLines = 0;

            if (projectFile == null)
                return null;

            string fileName = projectFile.FullName;
            IReader tempReader = null;
            ServerBlockParser fileReader = null;
            try
            {
                tempReader = new FileTextReader(fileName);
                fileReader = new ServerBlockParser(projectFile, tempReader);

                return Parse(projectFile, fileReader, Languages.All);
            }
            finally
            {
                // Clear and Reset run even when an exception escapes, before the result or the
                // exception leaves this method.
                if (tempReader != null)
                {
                    tempReader.Clear();
                    tempReader = null;
                }

                if (fileReader != null)
                {
                    fileReader.Reset();
                    fileReader = null;
                }
            }
        }

        /// <summary>
        /// Parses in-memory text for projectFile with every language enabled, through the overload
        /// that takes a Languages mask.
        /// </summary>
        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent)
        {
            return Parse(projectFile, fileContent, Languages.All);
        }

        /// <summary>
        /// Same flow as the file overload, but reads fileContent. The languages mask decides
        /// whether the JavaScript parser also runs and whether markup tags are collected into
        /// projectFile.Tags, or whether the directive pass stops at the first markup tag.
        /// </summary>
        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent, Languages languages)
        {
            fileLines = 0;
            fileEmptyLines = 0;

            IReader tempReader = null;
            ServerBlockParser fileReader = null;
            try
            {
                tempReader = new StringTextReader(fileContent);
                fileReader = new ServerBlockParser(projectFile, tempReader);

                return Parse(projectFile, fileReader, languages);
            }
            finally
            {
                if (tempReader != null)
                {
                    tempReader.Clear();
                    tempReader = null;
                }

                if (fileReader != null)
                {
                    fileReader.Reset();
                    fileReader = null;
                }
            }
        }
        #endregion

        #region Parse
        /// <summary>
        /// Runs ParseContent and turns any failure other than OutOfMemoryException into a logged
        /// error. The result is then the partly built unit with its error flag set, or null when no
        /// unit had been built. The finally block writes the line counts back and clears every
        /// shared field, so the next call starts empty.
        /// </summary>
        private ICompilationUnit Parse(IProjectFile projectFile, ServerBlockParser fileReader, Languages languages)
        {
            ICompilationUnit compilationUnit = null;
            try
            {
                compilationUnit = ParseContent(projectFile, fileReader, languages);
            }
            catch (OutOfMemoryException)
            {
                // OutOfMemoryException is the only exception these handlers rethrow.
                throw;
            }
            catch (ParserException ex)
            {
                // ParseContent threw, so the local is still null. The implicit unit field is still
                // set at this point because the finally block that clears it has not run yet.
                if (compilationUnit == null)
                {
                    if (implicitCompilationUnit != null)
                        compilationUnit = implicitCompilationUnit;
                }

                if (compilationUnit != null)
                    compilationUnit.SetErrorFlag();

                // When the ParserException wraps another exception, the inner exception's stack
                // trace is recorded; otherwise its own trace is used.
                ex.InnerCallStack = (ex.InnerException != null) ?
                    ex.InnerException.StackTrace : ex.StackTrace;

                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(
                    ex.ToString());
            }
            catch (Exception ex)
            {
                // Same fallback as above. The original exception is wrapped in a ParserException
                // that carries the unit, but that wrapper is only logged and never thrown.
                if (compilationUnit == null && implicitCompilationUnit != null)
                    compilationUnit = implicitCompilationUnit;

                if (compilationUnit != null)
                    compilationUnit.SetErrorFlag();

                ParserException pex = new ParserException(ex.Message, compilationUnit);
                pex.InnerCallStack = ex.StackTrace;
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(
                    pex.ToString());
            }
            finally
            {
                // The line counts are written back after a failure as well as after success.
                if (fileReader != null)
                {
                    projectFile.Lines = fileLines;
                    projectFile.EmptyLines = fileEmptyLines;
                }

                // IsEmbedded is turned off and the reference dropped, so the next ParseContent
                // installs its own reader.
                if (innerFileReader != null)
                {
                    innerFileReader.IsEmbedded = false;
                    innerFileReader = null;
                }

                // The unit was given this parser through SetParser in ParseContent;
                // ReleaseParserResources is called on it before the shared reference is dropped.
                ParserBase parserBase = implicitCompilationUnit as ParserBase;
                if (parserBase != null)
                    parserBase.ReleaseParserResources();

                // With these cleared, a later ProcessTag call returns immediately, and the next
                // ParseContent takes its set-when-null paths again.
                rootProjectFile = null;
                implicitCompilationUnit = null;
                implicitClass = null;
                startTags = null;
                entryTags = null;
                endTags = null;
                prefixTags = null;
                importTags = null;
                tags = null;
                compilationUnitRequiredCount = 0;
            }

            // May be null: the language was Unknown, the failure came before any unit was built,
            // or a code-only file's language was neither C# nor Visual Basic.
            return compilationUnit;
        }
        /// <summary>
        /// Order matters here. Project prefix tags are added first so that Register directives in
        /// the file land in the same dictionary. The directive pass then fixes the language and the
        /// class name before any code objects exist. Only after that does ProcessTag walk the
        /// remaining tags, with the class and the implicit method already in place.
        /// </summary>
        private ICompilationUnit ParseContent(IProjectFile projectFile, ServerBlockParser fileReader, Languages languages)
        {
            // Fresh lists on every call. They become the shared fields only when none are set;
            // otherwise these locals serve the directive pass and class building while ProcessTag
            // keeps reading the fields.
            TagCollection startTags = new TagCollection();
            TagCollection entryTags = new TagCollection();
            TagCollection endTags = new TagCollection();
            TagListDictionary prefixTags = new TagListDictionary();
            TagCollection importTags = new TagCollection();
            tags = new TagCollection();
            // Replaced on each parse; ParseSreamContent fills it only when the Html language flag
            // is set.
            projectFile.Tags = new TagCollection();

            bool wpf = false;
            ICompilationUnit compilationUnit = null;

            // Create shared variables between classes
            if (fileReader != null && this.innerFileReader == null)
                this.innerFileReader = fileReader;

            if (projectFile != null && this.rootProjectFile == null)
                this.rootProjectFile = projectFile;

            // startTags has just been created and so is never null; this test only checks whether
            // the shared fields are still empty.
            if (startTags != null && this.startTags == null)
            {
                this.startTags = startTags;
                this.entryTags = entryTags;
                this.endTags = endTags;
                this.prefixTags = prefixTags;
                this.importTags = importTags;
            }

            // Add and parse register tags
            ParsePrefixTags(prefixTags, projectFile.Project.TagPrefixes, fileReader.CompilationUnit);

            // Reads the directives and comments at the start of the file; this is the pass in
            // which the reader's ProjectLanguage gets decided.
            ParseSreamContent(projectFile, fileReader, prefixTags, importTags, startTags, languages);

            ProjectLanguage projectLanguage = fileReader.ProjectLanguage;
            // An Unknown language returns null without setting an error flag; the finally block in
            // Parse still clears the shared state.
            if (projectLanguage == ProjectLanguage.Unknown)
                return null;

            if (prefixTags != null)
            {
                // Marker set by ParseEntryTags for a WebService or WebHandler directive without
                // CodeBehind. Everything after the directive is treated as ordinary source and
                // handed to the regular code-file parser. That parser starts at the reader's
                // current line, column and offset, so positions stay relative to the whole file.
                if (prefixTags.Contains("CodeWithoutMarkup"))
                {
                    IReader codeReader = fileReader.GetReader();
                    int codeColumn = fileReader.Column;
                    int codeLine = fileReader.Line;
                    if (projectLanguage.Equals(ProjectLanguage.CSharp))
                    {
                        PreprocessingLexer lexer = new PreprocessingLexer(codeReader);
                        lexer.SetReaderPoint(codeLine, codeColumn, codeReader.Offset);
                        ProjectFileParser projectFileParser = new ProjectFileParser();
                        compilationUnit = projectFileParser.ParseWithTokenizer(projectFile, lexer);
                    }
                    else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
                    {
                        PreprocessingLexer2 lexer = new PreprocessingLexer2(codeReader);
                        lexer.SetReaderPoint(codeLine, codeColumn, codeReader.Offset);
                        VbCodeBehindParser codeBehindParser = new VbCodeBehindParser();
                        compilationUnit = codeBehindParser.ParseWithTokenizer(projectFile, lexer);
                    }
                    // For any other language compilationUnit is still null here, and null is
                    // returned.
                    return compilationUnit;
                }
            }

            // The JavaScript parser works on the same project file; the unit it returns is not
            // used here.
            if ((languages & Languages.JavaScript) == Languages.JavaScript)
            {
                ((IParser)new JavaScriptFileParser()).Parse(projectFile);
            }

            IRegion attributeNameRegion = null;
            string moduleName = string.Empty;
            // fullyQualifiedName receives the resolved Inherits name or the directive's default
            // base class. moduleName is filled only when the directive has both Inherits and
            // CodeFile.
            string fullyQualifiedName = GetASPTagLinks(startTags, ref attributeNameRegion, ref moduleName);

            // Without CodeFile, the class name comes from ClassName or from the file path; for
            // example ClassName=Home gives ASP.Home, and fullyQualifiedName becomes its base type.
            // With CodeFile, the markup class is the Inherits class itself: Inherits=_Default in a
            // project whose root namespace is WebApp gives WebApp._Default. In that case wpf is
            // set, so AddPartialClass names the class instead of deriving from it.
            if (string.IsNullOrEmpty(moduleName))
                moduleName = GetASPTagLinks(projectFile, startTags);
            else
            {
                // Only a name without a dot is qualified; a name that already holds a dot is kept
                // even if it lies outside the root namespace. With no project the name stays
                // without a dot.
                if (moduleName.IndexOf('.') == -1)  // if the name generated is partial we fully qualify it by adding the project default namespace.
                {
                    if (projectFile.Project != null)
                        moduleName = projectFile.Project.RootNamespace + "." + moduleName;
                }
                wpf = true;
            }

            // Built from startTags, so that the root using directive gets a position and the Page
            // directive's attributes are copied.
            compilationUnit = ConstructEmptyAnalyzableCompilationUnit(projectFile, null, projectLanguage, startTags);

            ParserBase parserBase = compilationUnit as ParserBase;
            if (parserBase != null)
                parserBase.SetParser(this);

            // Only the first unit is kept, for the error handlers and for ProcessTag.
            if (implicitCompilationUnit == null)
                implicitCompilationUnit = compilationUnit;

            IClass inheritedClass = AddPartialClass(projectFile, projectLanguage, compilationUnit, moduleName, fullyQualifiedName,
                attributeNameRegion, importTags, prefixTags, wpf);

            if (implicitClass == null)
                implicitClass = inheritedClass;

            // Statements from code blocks and from attributes go into this method. Before
            // ProcessTag starts, the reader receives the class and the method through SetContext
            // and the new unit through CompilationUnit.
            implicitMethod = CreateImplicitMethod(projectLanguage, compilationUnit, inheritedClass);
            fileReader.SetContext(inheritedClass, implicitMethod);
            fileReader.CompilationUnit = compilationUnit;

            // Comments gathered in the directive pass now get their owning unit. Only HTML and
            // server comments are ever put in tags, so anything that is not an HTML comment here
            // is a server comment.
            if (tags != null)
            {
                if (tags.Count > 0)
                {
                    int count = tags.Count;
                    for (int index = 0; index < count; index++)
                    {
                        ITag commentTag = tags[index];
                        if (commentTag.Type == HtmlCommentTagType)
                            compilationUnit.HtmlComments.Add(new Comment2(compilationUnit, commentTag.Region));
                        else
                            compilationUnit.AspNetComments.Add(new Comment2(compilationUnit, commentTag.Region));
                    }
                    tags.Clear();
                }
            }

            // ProcessTag starts from fileReader.Tag instead of reading a new token, so the tag on
            // which the directive pass stopped is not skipped.
            ProcessTag(fileReader.Tag, null, null);

            // Runs after ProcessTag has filled entryTags and endTags, so it sees every
            // runat=server tag in the file.
            AttachRegisterTags(entryTags, compilationUnit, projectLanguage, inheritedClass, projectFile, startTags, implicitMethod);
            AttachServerSideMethodTags(endTags, compilationUnit, projectLanguage, inheritedClass, projectFile);

            return compilationUnit;
        }
        #endregion

        #region Prefix Tags
        /// <summary>
        /// Turns each project-level tag prefix entry, written as prefix;namespace, into a synthetic
        /// Register directive with all-zero regions. Each entry must contain a semicolon. For
        /// example, UC;My.Controls becomes a tag with TagPrefix UC and Namespace My.Controls,
        /// stored under the key uc;My.Controls. rootProjectFile has already been set by
        /// ParseContent when this runs.
        /// </summary>
        private void ParsePrefixTags(TagListDictionary prefixTags, CustomStringCollection list, ICompilationUnit compilationUnit)
        {
            if (list != null)
            {
                int i, count = list.Count;
                if (count > 0)
                {
                    for (i = 0; i < count; i++)
                    {
                        string[] parts = list[i].Split(";".ToCharArray());
                        TagAttributeCollection tagAttributes = new TagAttributeCollection(2);

                        tagAttributes.Add(new TagAttribute("TagPrefix", parts[0],
                            RegionFactory.Create(0, 0, 0, 0, 0, 0),
                            RegionFactory.Create(0, 0, 0, 0, 0, 0)));

                        tagAttributes.Add(new TagAttribute("Namespace", parts[1],
                            RegionFactory.Create(0, 0, 0, 0, 0, 0),
                            RegionFactory.Create(0, 0, 0, 0, 0, 0)));

                        RegisterDirectiveTag tag = new RegisterDirectiveTag(DirectiveTagType, "Register",
                            RegionFactory.Create(0, 0, 0, 0, 0, 0), rootProjectFile, compilationUnit, tagAttributes, null);

                        // Same key format as Register directives in the file, so the Contains
                        // check in ParseEntryTags skips a Namespace Register that repeats a
                        // project prefix.
                        prefixTags.Add(parts[0].ToLowerInvariant() + ";" + parts[1], tag);
                    }
                }
            }
        }

        /// <summary>
        /// Appends a region's source text to code so that it sits at the same character offset it
        /// has in the file. The first region is preceded by StartOffset spaces, and later regions
        /// by the gap since lastEndOffset. For example, regions 40–60 and 75–90 give 40 spaces, the
        /// first text, 15 spaces, then the second text. Overlapping regions get no padding. A
        /// whitespace-only region adds nothing and returns lastEndOffset unchanged; otherwise the
        /// region's EndOffset is returned for the next call.
        /// </summary>
        private static int AddDesignerCodeToInlineContent(StringBuilder code, IProjectFile projectFile, IRegion region,
            int lastEndOffset)
        {
            string source = FileUtilityService.GetProjectFileRegionContent(projectFile, region);
            int lastOffset = 0;
            if (source.TrimEnd().Length > 0)
            {
                if (code.Length == 0)
                {
                    code.Append(' ', region.StartOffset);
                }
                else
                {
                    int diffLastToCurrent = region.StartOffset - lastEndOffset;
                    if (diffLastToCurrent > 0)
                        code.Append(' ', diffLastToCurrent);
                }

                code.Append(source);
                lastOffset = region.EndOffset;
            }

            return (lastOffset != 0) ? lastOffset : lastEndOffset;
        }
        #endregion

        #region Compilation Unit
        /// <summary>
        /// Creates the language-specific unit with a root namespace. That namespace is the
        /// project's RootNamespace, or the parser service's global namespace when the file has no
        /// project. It also adds a using directive whose empty alias points at that namespace. Page
        /// directive attributes are copied into AspNetPageSpecificAttributes; Master and Control
        /// directive attributes are not.
        /// </summary>
        private static ICompilationUnit ConstructEmptyAnalyzableCompilationUnit(
            IProjectFile projectFile, IAnalyzer analyzer, ProjectLanguage projectLanguage,
            TagCollection inheritanceTags)
        {
            ICompilationUnit compilationUnit = null;
            if (projectLanguage.Equals(ProjectLanguage.CSharp))
                compilationUnit = new CSharpCompilationUnitParser(projectFile, analyzer);
            else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
                compilationUnit = new VbCodeParser(projectFile, analyzer);

            IParserService parserService = (IParserService)ServiceManager.Services.
                GetService(typeof(IParserService));

            INamespaceDeclaration namespaceDeclaration =
                new NamespaceDeclaration(projectFile,
                null, ((projectFile.Project != null) ? projectFile.Project.RootNamespace : parserService.GlobalNamespace),
                compilationUnit, null);

            compilationUnit.NamespaceDeclarations.Add(namespaceDeclaration);

            IUsing _using = new UsingDirective(null, compilationUnit, namespaceDeclaration);
            IUsingMember temUsingMember = new UsingMember(_using, namespaceDeclaration.FullyQualifiedName);
            _using.Aliases.Add(string.Empty, temUsingMember);

            namespaceDeclaration.Using = _using;
            if (inheritanceTags != null)
            {
                if (inheritanceTags.Count > 0)
                {
                    if (inheritanceTags[0] != null)
                    {
                        if (inheritanceTags[0].Region != null)
                        {
                            // The start fields of the cloned region are set to its end fields,
                            // giving the using directive a zero-length span at the end of the
                            // first start tag.
                            _using.Region = inheritanceTags[0].Region.Clone();
                            _using.Region.StartLine = _using.Region.EndLine;
                            _using.Region.StartColumn = _using.Region.EndColumn;
                            _using.Region.StartOffset = _using.Region.EndOffset;
                        }
                    }
                }
            }

            if (inheritanceTags != null)
            {
                if (inheritanceTags.Count > 0)
                {
                    ITag pageTag = inheritanceTags.FindTagByName("page");
                    if (pageTag != null)
                    {
                        if (pageTag.Attributes != null)
                        {
                            if (pageTag.Attributes.Count > 0)
                                compilationUnit.AspNetPageSpecificAttributes.AddRange(pageTag.Attributes);
                        }
                    }
                }
            }

            compilationUnit.UsingDirectives.Add(namespaceDeclaration, namespaceDeclaration.Using);

            return compilationUnit;
        }

        /// <summary>
        /// Creates the class for the markup. The class sits inside a namespace named after
        /// everything before the last dot of moduleName, nested under the root namespace, and that
        /// namespace receives the file's imports. When isPartial is set, the class stands for the
        /// Inherits class itself and takes its name from fullyQualifiedName; otherwise
        /// fullyQualifiedName becomes its base type. If the parser service already knows a type
        /// with the same key, that reflected type is initialized with this declaration and returned
        /// instead. Returns null for languages other than C# and Visual Basic.
        /// </summary>
        private static IClass AddPartialClass(IProjectFile projectFile, ProjectLanguage projectLanguage,
            ICompilationUnit compilationUnit, string moduleName, string fullyQualifiedName, IRegion attributeNameRegion,
            TagCollection importTags, TagListDictionary prefixTags, bool isPartial)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.
                GetService(typeof(IParserService));

            // For example, ASP.Home gives the namespace ASP, and a name without a dot gives an
            // empty namespace name.
            string namespaceName = GetClassName(moduleName);

            INamespaceDeclaration namespaceDeclaration = new NamespaceDeclaration(projectFile,
                compilationUnit.NamespaceDeclarations[0], namespaceName, compilationUnit, null);

            ParsePartialClassImports(compilationUnit, importTags, prefixTags, namespaceDeclaration);

            IClass cclass = null;
            bool isCSharp = false;
            if (projectLanguage.Equals(ProjectLanguage.CSharp))
            {
                isCSharp = true;
                cclass = new ClassTypeDeclaration(attributeNameRegion, namespaceDeclaration, null, compilationUnit, null,
                    MemberModifiers.Protected, null);
            }
            else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
            {
                cclass = new ModuleBuilder(attributeNameRegion, namespaceDeclaration, null, compilationUnit, null,
                    MemberModifiers.Protected, null);
            }

            if (cclass != null)
            {
                cclass.FullyQualifiedName = moduleName;
                ITypeDeclaration typeDeclaration = cclass.CurrentTypeDeclaration;
                cclass.TypeDeclarations.Add(typeDeclaration);
                compilationUnit.NamespaceDeclarations.Add(namespaceDeclaration);

                // For a dotted name such as WebApp.Admin._Default, when the Inherits value has a
                // region its text is parsed in place so that each dotted part gets an identifier.
                // Those identifiers go to the namespace declaration, and the last identifier of
                // the last collection names the type.
                if (isPartial)
                {
                    string className = moduleName;
                    int lastDotIndex = moduleName.LastIndexOf('.');
                    if (lastDotIndex >= 0)
                    {
                        className = moduleName.Substring(lastDotIndex + 1);
                        if (attributeNameRegion != null)
                        {
                            IdentifierCollectionList identifierCollectionList = GetInheritance(compilationUnit,
                                attributeNameRegion, fullyQualifiedName, projectLanguage, cclass, typeDeclaration);
                            if (identifierCollectionList != null)
                            {
                                if (identifierCollectionList.Count > 0)
                                {
                                    int count = identifierCollectionList.Count;
                                    for (int index = 0; index < count; index++)
                                    {
                                        namespaceDeclaration.DeclarationIdentifiers.AddRange(identifierCollectionList[index]);
                                    }
                                    typeDeclaration.DeclarationIdentifier = identifierCollectionList.LastItem.LastItem;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached only with a name that has no dot, which ParseContent leaves only
                        // when the file has no project. A single type-name identifier spanning the
                        // Inherits value is made directly, without parsing.
                        typeDeclaration.DeclarationIdentifier = IdentifierFactory.CreateTypeIdentifier(fullyQualifiedName,
                            className, attributeNameRegion, IdentifierType.TypeName, cclass);
                    }
                }
                else
                {
                    // Non-partial case: the generated class derives from fullyQualifiedName. For
                    // example, ASP.Home derives from System.Web.UI.Page when the Page directive
                    // has ClassName=Home and no Inherits.
                    AttachBaseType(compilationUnit, projectLanguage, fullyQualifiedName, attributeNameRegion,
                        typeDeclaration, cclass);
                }

                string projectName = null;
                if (compilationUnit != null && compilationUnit.Project != null)
                    projectName = compilationUnit.Project.Name;

                ReflectedType reflectedType = (ReflectedType)parserService.GetClass(projectName, moduleName, isCSharp);
                if (reflectedType != null)
                {
                    // Keys are compared ignoring case for C# and exactly for Visual Basic. On a
                    // match, the known reflected type takes over this declaration, its attributes,
                    // parent and unit, and it is the object registered in TypesTable and returned.
                    if (string.Compare(reflectedType.Key, cclass.Key,
                        isCSharp ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture) == 0)
                    {
                        reflectedType.Initialize(typeDeclaration, cclass.Attributes, cclass.Parent, compilationUnit);
                        reflectedType.TypeDeclarations.Add(typeDeclaration);
                        cclass = (IClass)reflectedType;
                    }
                }

                compilationUnit.TypesTable.Add(cclass);
            }

            return cclass;
        }

        /// <summary>
        /// Builds the synthetic method with an all -1 region rather than a span of the file. It is
        /// registered in the class's Methods and InnerMembers and in the unit's member table.
        /// Returns null for other languages.
        /// </summary>
        private IMethod CreateImplicitMethod(ProjectLanguage projectLanguage, ICompilationUnit compilationUnit,
            IClassInterface classInterface)
        {
            IMethod method = null;
            IBlock block = null;
            if (projectLanguage.Equals(ProjectLanguage.CSharp))
            {
                method = new CSharpMethod(RegionFactory.Create(-1, -1, -1, -1, -1, -1), classInterface, compilationUnit,
                    null, MemberModifiers.Protected, null);
                block = new CSharpMethodBlock(method, compilationUnit);
            }
            else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
            {
                method = new VbMethod(RegionFactory.Create(-1, -1, -1, -1, -1, -1), classInterface, compilationUnit,
                    null, MemberModifiers.Protected, null);
                block = new VbMethodBlock(method, compilationUnit);
            }

            if (method != null)
            {
                method.Block = block;
                classInterface.Methods.Add(method);
                classInterface.InnerMembers.Add(method);
                compilationUnit.TypeMembersTable.Add(method);
            }

            return method;
        }

        /// <summary>
        /// Returns the text before the last dot: A.B.C gives A.B. Null, empty or dotless input
        /// gives an empty string.
        /// </summary>
        private static string GetClassName(string _projectFileName)
        {
            if (_projectFileName == null || _projectFileName.Length == 0)
                return string.Empty;

            int lastDotIndex = _projectFileName.LastIndexOf('.');
            if (lastDotIndex < 0)
                return string.Empty;

            return _projectFileName.Substring(0, lastDotIndex);
        }
        /// <summary>
        /// Looks for Page, Master, Control and Application in that order and uses the first
        /// directive found. It returns that directive's Inherits value; when Inherits is missing or
        /// empty it returns the framework base class for that directive, and when no such directive
        /// exists it returns an empty string. nameRegion receives the Inherits value's region.
        /// outmoduleName is set to the result only when Inherits was used and the directive also
        /// has CodeFile.
        /// </summary>
        private static string GetASPTagLinks(TagCollection startTags, ref IRegion nameRegion, ref string outmoduleName)
        {
            string returnType = string.Empty;
            string delimerName = string.Empty;

            ITag aspTag = startTags.FindTagByName("Page");
            if (aspTag != null)
                delimerName = "System.Web.UI.Page";
            else
            {
                if (aspTag == null)
                {
                    aspTag = startTags.FindTagByName("Master");
                    if (aspTag != null)
                        delimerName = "System.Web.UI.MasterPage";
                }
                if (aspTag == null)
                {
                    aspTag = startTags.FindTagByName("Control");
                    if (aspTag != null)
                        delimerName = "System.Web.UI.UserControl";
                }
                if (aspTag == null)
                {
                    aspTag = startTags.FindTagByName("Application");
                    if (aspTag != null)
                        delimerName = "System.Web.HttpApplication";
                }
            }

            if (aspTag != null)
            {
                if (aspTag.Attributes != null)
                {
                    if (string.IsNullOrEmpty(returnType))
                    {
                        ITagAttribute aspTagAttribute = aspTag.Attributes["Inherits"];
                        if (aspTagAttribute != null)
                        {
                            returnType = aspTagAttribute.Value;
                            nameRegion = aspTagAttribute.ValueRegion;
                        }
                    }
                }
            }

            if (returnType != null)
            {
                if (returnType.Length > 0)
                {
                    // An Inherits value without a dot is qualified with the namespace part of
                    // ClassName: Inherits=Default with ClassName=MySite.DefaultPage gives
                    // MySite.Default, while a ClassName without a dot adds nothing. aspTag is
                    // non-null here, because returnType can only be non-empty when a directive was
                    // found.
                    if (!IsValidTypeName(returnType))
                    {
                        ITagAttribute aspTagAttribute = aspTag.Attributes["ClassName"];
                        if (aspTagAttribute != null)
                        {
                            string nameSpaceNameTemp = GetClassName(aspTagAttribute.Value);
                            if (nameSpaceNameTemp.Length > 0)
                                returnType = nameSpaceNameTemp + "." + returnType;
                        }
                    }
                }
            }

            // When there is no directive or no Inherits, the base class chosen above is returned;
            // it is empty when no directive was found.
            if (string.IsNullOrEmpty(returnType))
            {
                returnType = delimerName;
            }
            else if (aspTag != null)
            {
                if (aspTag.Attributes != null)
                {
                    if (aspTag.Attributes["CodeFile"] != null)
                        outmoduleName = returnType;
                }
            }

            return returnType;
        }
        #endregion

        #region Inheritance
        /// <summary>
        /// True when the directive FindTagByNames returns for Page, Master or Control has a
        /// CodeFile or CodeBehind attribute.
        /// </summary>
        private static bool HasInheritanceAttributes(TagCollection inheritanceTags)
        {
            ITag aspTag = inheritanceTags.FindTagByNames(new string[] { "Page", "Master", "Control" });
            if (aspTag != null)
            {
                if (aspTag.Attributes != null)
                {
                    if (aspTag.Attributes["CodeFile"] != null
                        || aspTag.Attributes["CodeBehind"] != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Chooses the class name for the markup. ClassName comes first; otherwise Inherits is used
        /// when CodeFile or CodeBehind is present. A result without a dot gets an ASP. prefix, so
        /// ClassName=Home gives ASP.Home. When neither applies, it falls back to the name built
        /// from ClassName or the file path.
        /// </summary>
        private static string SubstitueFullyQualifiedName(IProjectFile projectFile, TagCollection inheritanceTags)
        {
            string customFullyQualifiedName = string.Empty;

            ITag aspTag = inheritanceTags.FindTagByNames(new string[] { "Page", "Master", "Control" });
            if (aspTag != null)
            {
                if (aspTag.Attributes != null)
                {
                    ITagAttribute aspTagAttribute = aspTag.Attributes["ClassName"];
                    if (aspTagAttribute != null)
                        customFullyQualifiedName = aspTagAttribute.Value;

                    if (string.IsNullOrEmpty(customFullyQualifiedName)) // otherwise the ClassName is specified
                    {
                        if (aspTag.Attributes["CodeFile"] != null
                            || aspTag.Attributes["CodeBehind"] != null)
                        {
                            ITagAttribute tempTagAttribute = aspTag.Attributes["Inherits"];
                            if (tempTagAttribute != null)
                                customFullyQualifiedName = tempTagAttribute.Value;
                        }
                    }

                    if (customFullyQualifiedName.Length > 0)
                    {
                        if (!IsValidTypeName(customFullyQualifiedName))
                        {
                            customFullyQualifiedName = "ASP." + customFullyQualifiedName;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(customFullyQualifiedName))
                customFullyQualifiedName = GetASPTagLinks(projectFile, inheritanceTags);

            return customFullyQualifiedName;
        }
        /// <summary>
        /// Uses the ClassName of the first Page, Master or Control directive, with an ASP. prefix
        /// when it has no dot; an empty ClassName value gives just ASP. Without a ClassName
        /// attribute the name is built from the file path. Application directives are not consulted
        /// here.
        /// </summary>
        private static string GetASPTagLinks(IProjectFile projectFile, TagCollection inheritanceTags)
        {
            ITag aspTag = inheritanceTags.FindTagByName("Page");
            if (aspTag == null)
                aspTag = inheritanceTags.FindTagByName("Master");
            if (aspTag == null)
                aspTag = inheritanceTags.FindTagByName("Control");

            if (aspTag != null)
            {
                if (aspTag.Attributes != null)
                {
                    ITagAttribute aspTagAttribute = aspTag.Attributes["ClassName"];
                    string customFullyQualifiedName = string.Empty;
                    if (aspTagAttribute != null)
                    {
                        customFullyQualifiedName = aspTagAttribute.Value;

                        if (!IsValidTypeName(customFullyQualifiedName))
                        {
                            customFullyQualifiedName = "ASP." + customFullyQualifiedName;
                        }

                        return customFullyQualifiedName;
                    }
                }
            }

            return GetRelativeClassName(projectFile);  // relative file name MyControl_ascx...
        }
        private static string GetRelativeClassName(IProjectFile projectFile)
        {
            string relativeDirectoryName = FileUtilityService.AbsoluteToRelativePath(
                projectFile.Project.BaseDirectory, Path.GetDirectoryName(projectFile.FullName));

            if (relativeDirectoryName != null && relativeDirectoryName.Length > 0)
            {
                relativeDirectoryName = relativeDirectoryName.Replace(@".\", string.Empty);
                relativeDirectoryName = relativeDirectoryName.Replace(@"\", @"_");
                relativeDirectoryName = relativeDirectoryName.Replace(@".", @"_");
                relativeDirectoryName = relativeDirectoryName.Replace(@"-", @"_");
                if (relativeDirectoryName.Length > 0)
                    relativeDirectoryName = relativeDirectoryName + @"_";
            }

            string name = relativeDirectoryName + Path.GetFileName(projectFile.FullName).ToLower(CultureInfo.InvariantCulture);
            name = name.Replace(@"-", @"_");
            name = name.Replace(@".", @"_");
            name = name.Replace(@":", @"_");
            return "ASP." + name;
        }
        /// <summary>
        /// Parses a type name as if it stood at its original place in the file. The text is
        /// StartOffset spaces, then the name, then a terminator: { for C# and a newline for Visual
        /// Basic. For example, an Inherits value My.Base at offset 120 becomes 120 spaces followed
        /// by My.Base{, so token offsets match the file. The unit's Inheritance parser fills the
        /// identifier list. Each collection is then typed as a return type, with its last item also
        /// marked as a type name, and parented to identifierParent.
        /// </summary>
        private static IdentifierCollectionList GetInheritance(ICompilationUnit compilationUnit, IRegion inheritanceRegion,
            string customFullyQualifiedName, ProjectLanguage projectLanguage, object identifierParent, ITypeDeclaration typeDeclaration)
        {
            IReader inheritanceReader = null;
            IAnalyzer inheritanceAnalyzer = null;
            IdentifierCollectionList identifierCollectionList = null;

            try
            {
                string targetFullyQualifiedName = new string(' ', inheritanceRegion.StartOffset)
                    + customFullyQualifiedName;
                if (projectLanguage.Equals(ProjectLanguage.CSharp))
                {
                    targetFullyQualifiedName = targetFullyQualifiedName + "{";
                    inheritanceReader = new StringTextReader(targetFullyQualifiedName);
                    inheritanceAnalyzer = new PreprocessingLexer(inheritanceReader);
                }
                else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
                {
                    targetFullyQualifiedName = targetFullyQualifiedName + Environment.NewLine;
                    inheritanceReader = new StringTextReader(targetFullyQualifiedName);
                    inheritanceAnalyzer = new PreprocessingLexer2(inheritanceReader);
                }

                // Line and column come from the region, and the offset equals the padding length,
                // so the name starts at the same line, column and offset it has in the file.
                inheritanceAnalyzer.SetReaderPoint(inheritanceRegion.StartLine, inheritanceRegion.StartColumn, inheritanceRegion.StartOffset);
                // Inheritance reads from the analyzer the unit holds, so the lexer has to be
                // installed first.
                compilationUnit.SetAnalyzer(inheritanceAnalyzer);

                identifierCollectionList = new IdentifierCollectionList();
                ReturnTypeCollection returnTypeCollection = compilationUnit.Inheritance(typeDeclaration,
                    identifierCollectionList);

                int index = 0;
                while (index < identifierCollectionList.Count)
                {
                    IdentifierCollection identifierCollection = identifierCollectionList[index];
                    identifierCollection.SetIdentifierType(IdentifierType.ReturnType);
                    identifierCollection.LastItem.Type |= IdentifierType.TypeName;
                    identifierCollection.SetIdentifierParent(identifierParent);
                    index++;
                }
            }
            finally
            {
                if (inheritanceReader != null)
                {
                    inheritanceReader.Clear();
                    inheritanceReader = null;
                }

                if (inheritanceAnalyzer != null)
                {
                    inheritanceAnalyzer.Clear();
                    inheritanceAnalyzer = null;
                }
            }

            return identifierCollectionList;
        }
        /// <summary>
        /// Adds baseTypeName as a base type to both the declaration and the class, as a
        /// ParsedReturnType for C# or a TypeReference2 for Visual Basic. When the name has a
        /// region, it is parsed in place by GetInheritance: every identifier collection becomes a
        /// base identifier of the declaration, and the last one names the return type. With no
        /// region, for example when there is no Inherits attribute, the base type is added without
        /// identifiers.
        /// </summary>
        private static void AttachBaseType(ICompilationUnit compilationUnit, ProjectLanguage projectLanguage,
            string baseTypeName, IRegion baseTypeRegion, ITypeDeclaration typeDeclaration, IClassBase classBase)
        {
            IReturnType returnType = null;
            if (projectLanguage.Equals(ProjectLanguage.CSharp))
                returnType = new ParsedReturnType(baseTypeName);
            else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
                returnType = new TypeReference2(baseTypeName);

            IdentifierCollectionList identifierCollectionList = null;
            if (baseTypeRegion != null)
            {
                identifierCollectionList = GetInheritance(compilationUnit, baseTypeRegion, baseTypeName, projectLanguage,
                    returnType, typeDeclaration);
                if (identifierCollectionList != null)
                {
                    if (identifierCollectionList.Count > 0)
                    {
                        typeDeclaration.BaseIdentifiers.AddRange(identifierCollectionList);
                        returnType.DeclarationIdentifiers = identifierCollectionList.LastItem;
                    }
                }
            }

            typeDeclaration.BaseTypes.Add(returnType);
            classBase.BaseTypes.Add(returnType);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Walks the tag stream from lastTag, or from the next token when lastTag is null, until
        /// end of file. Directives go to ParseEntryTags. The first code block starts statement
        /// parsing into the implicit method. Runat=server tags are resolved and queued in
        /// entryTags, and comments are added to the unit. While compilationUnitRequiredCount is
        /// above zero, the file reader and the unit's analyzer read the same text; on entry and on
        /// exit each one is moved forward when the other is further on.
        /// </summary>
        internal void ProcessTag(ITag lastTag, IStatement parentStatement, IRegion lastRegion)
        {
            ServerBlockParser localFileReader = null;
            // Returns quietly until ParseContent has filled the shared fields, and again after the
            // private Parse has cleared them.
            if (innerFileReader != null)
                localFileReader = innerFileReader;
            else
                return;

            IProjectFile localCurrentProjectFile = null;
            if (rootProjectFile != null)
                localCurrentProjectFile = rootProjectFile;
            else
                return;

            ICompilationUnit localCompilationUnit = null;
            if (implicitCompilationUnit != null)
                localCompilationUnit = implicitCompilationUnit;
            else
                return;

            IClass localClass = null;
            if (implicitClass != null)
                localClass = implicitClass;
            else
                return;

            TagListDictionary localPrefixTags = null;
            TagCollection localStartTags = null;
            TagCollection localEntryTags = null;
            TagCollection localEndTags = null;
            TagCollection localImportTags = null;

            if (startTags != null)
            {
                localStartTags = startTags;
                localEntryTags = entryTags;
                localEndTags = endTags;
                localPrefixTags = prefixTags;
                localImportTags = importTags;
            }

            ProjectLanguage projectLanguage = localFileReader.ProjectLanguage;

            // Re-entry during a code block: the file reader skips text that was already consumed.
            // It moves to lastRegion's end when a region is given, otherwise to the analyzer's
            // current start, but only when that point lies beyond the reader's line or column.
            if (this.compilationUnitRequiredCount > 0)
            {
                if (implicitCompilationUnit.Analyzer != null)
                {
                    if (lastRegion != null)
                    {
                        IRegion readerPoint = lastRegion;
                        if (readerPoint.EndColumn > localFileReader.Column
                            || readerPoint.EndLine > localFileReader.Line)
                        {
                            localFileReader.SetPosition(readerPoint.EndLine,
                                readerPoint.EndColumn, readerPoint.EndOffset);
                        }
                    }
                    else
                    {
                        IRegion readerPoint = implicitCompilationUnit.Analyzer.ReaderPoint;
                        if (readerPoint.StartColumn > localFileReader.Column
                            || readerPoint.StartLine > localFileReader.Line)
                        {
                            localFileReader.SetPosition(readerPoint.StartLine,
                                readerPoint.StartColumn, readerPoint.EndLine);
                        }
                    }
                }
            }

            // parentStatement may be null, as it is on the first call from ParseContent.
            localFileReader.SetStatement(parentStatement);

            // A caller that passes null starts from the next token instead of from a tag it
            // already holds.
            if (lastTag == null)
                lastTag = localFileReader.ReadToken();
            while (lastTag.Type != EndOfFileTagType)
            {
                if (lastTag.Type == DirectiveTagType)
                {
                    ParseEntryTags(localCurrentProjectFile, localFileReader, lastTag, localPrefixTags, localImportTags,
                        localStartTags);
                }
                else if (lastTag.Type == CodeBlockTagType)
                {
                    // First code block: a new lexer over the file reader's own reader is started
                    // at its current line, column and offset and installed in the unit. Statements
                    // are then parsed from it, so the code shares positions with the markup around
                    // it.
                    if (this.compilationUnitRequiredCount == 0)
                    {
                        this.compilationUnitRequiredCount++;

                        IAnalyzer codeAnalyzer = null;
                        IStatement statement = null;
                        IReader tempReader = localFileReader.GetReader();
                        int tempColumn = localFileReader.Column;
                        int tempLine = localFileReader.Line;

                        if (projectLanguage.Equals(ProjectLanguage.CSharp))
                        {
                            codeAnalyzer = new PreprocessingLexer(tempReader);
                            ((PreprocessingLexer)codeAnalyzer).IsAspEnabled = true;
                            codeAnalyzer.SetReaderPoint(tempLine, tempColumn, tempReader.Offset);
                            localCompilationUnit.SetAnalyzer(codeAnalyzer);

                            // ASP mode is switched on only for this loop and switched off once the
                            // end marker or the stop token is reached; each parsed statement is
                            // appended to the implicit method's block in source order.
                            while (!localCompilationUnit.NextToken.Equals(TokenKinds.EndMarker)
                                && localCompilationUnit.NextToken.Type != 15)
                            {
                                statement = new StatementParser2(implicitMethod, localCompilationUnit, null);
                                ((StatementParser2)statement).ParseStatementCore();
                                implicitMethod.Block.Statements.Add(statement);
                            }

                            ((PreprocessingLexer)codeAnalyzer).IsAspEnabled = false;
                        }
                        else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
                        {
                            codeAnalyzer = new PreprocessingLexer2(tempReader);
                            ((PreprocessingLexer2)codeAnalyzer).AspMode = true;
                            codeAnalyzer.SetReaderPoint(tempLine, tempColumn, tempReader.Offset);
                            localCompilationUnit.SetAnalyzer(codeAnalyzer);

                            // Tokens of type 12 in front of the first statement are stepped over
                            // before parsing starts.
                            while (localCompilationUnit.NextToken.Type == 12)
                            {
                                localCompilationUnit.Step();
                            }

                            while (!localCompilationUnit.NextToken.Equals(LexToken.EndMarker)
                                && localCompilationUnit.NextToken.Type != 13)
                            {
                                statement = new StatementParser(implicitMethod, localCompilationUnit, null);
                                ((StatementParser)statement).ParseStatement();
                                implicitMethod.Block.Statements.Add(statement);
                            }

                            ((PreprocessingLexer2)codeAnalyzer).AspMode = false;
                        }
                    }
                    else
                    {
                        // A code block met while another is already being parsed: the analyzer is
                        // moved up to the file reader's position and this call returns, leaving
                        // the outer statement loop to parse the block.
                        if (implicitCompilationUnit.Analyzer != null)
                        {
                            IRegion readerPoint = implicitCompilationUnit.Analyzer.ReaderPoint;
                            if (localFileReader.Column > readerPoint.StartColumn
                                || localFileReader.Line > readerPoint.StartLine)
                            {
                                implicitCompilationUnit.Analyzer.SetReaderPoint(localFileReader.Line,
                                    localFileReader.Column, localFileReader.GetReader().Offset);
                            }
                        }
                        return;
                    }

                    // After the statement loop ends the count drops back, and the file reader is
                    // advanced to where the analyzer stopped, so the next ReadToken does not read
                    // the code again.
                    if (this.compilationUnitRequiredCount > 0)
                    {
                        this.compilationUnitRequiredCount--;
                        if (implicitCompilationUnit.Analyzer != null)
                        {
                            IRegion readerPoint = implicitCompilationUnit.Analyzer.ReaderPoint;
                            if (readerPoint.StartColumn > localFileReader.Column
                                || readerPoint.StartLine > localFileReader.Line)
                            {
                                localFileReader.SetPosition(readerPoint.StartLine,
                                    readerPoint.StartColumn, readerPoint.EndLine);
                            }
                        }
                    }
                }
                else if (lastTag.RunAtServer)
                {
                    // Runat=server control: its full type name is worked out from the Register
                    // directives for its prefix.
                    ServerControlTag aspServerTag = lastTag as ServerControlTag;
                    if (aspServerTag != null)
                    {
                        // Default namespace for a prefix with no matching Register, so a TypeName
                        // of Button gives System.Web.UI.WebControls.Button. A single Register
                        // whose Namespace differs from this one, or that has TagName, marks the
                        // tag as a user control, and its FullTypeName is then TypeName alone.
                        string nameSpaceName = "System.Web.UI.WebControls";
                        string aspTypeName = aspServerTag.TypeName;
                        if (string.IsNullOrEmpty(aspTypeName))
                            aspTypeName = aspServerTag.ReturnTypeDeclarationIdentifier.Name;

                        if (aspServerTag.TagPrefix != null && aspServerTag.TagPrefix.Length > 0)
                        {
                            // The match is made on the lower-cased prefix; the part of each key
                            // after the semicolon keeps its original case.
                            ITag[] parentTag = GetRegisterParentTag(aspServerTag.TagPrefix.ToLowerInvariant(), localPrefixTags);

                            if (parentTag != null && parentTag.Length > 0)
                            {
                                if (parentTag.Length == 1)
                                {
                                    ITag tagItem = parentTag[0];
                                    ITagAttribute parentTagAttribute = tagItem.Attributes["Namespace"];
                                    if (parentTagAttribute != null)
                                    {
                                        nameSpaceName = parentTagAttribute.Value;
                                    }
                                    else if (tagItem.Attributes["Src"] != null)
                                    {
                                        // A Register with Src and no Namespace supplies no
                                        // namespace.
                                        nameSpaceName = string.Empty;
                                    }

                                    aspServerTag.RegisterTags = parentTag;
                                    if (tagItem.Attributes["TagName"] != null
                                        || !string.Equals(nameSpaceName, "System.Web.UI.WebControls",
                                            StringComparison.OrdinalIgnoreCase))
                                    {
                                        aspServerTag.IsUserControl = true;
                                    }
                                }
                                else
                                {
                                    // Several registers for one prefix: all of them are kept on
                                    // the tag and no namespace is chosen.
                                    aspServerTag.RegisterTags = parentTag;
                                    nameSpaceName = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            nameSpaceName = string.Empty;
                        }

                        // An empty namespace leaves FullTypeName unchanged, so tags with no
                        // prefix, with several registers or with a Src-only register get no type
                        // name here.
                        if (nameSpaceName.Length > 0)
                        {
                            if (!aspServerTag.IsUserControl)
                                aspServerTag.FullTypeName = nameSpaceName + '.' + aspTypeName;
                            else
                                aspServerTag.FullTypeName = aspServerTag.TypeName;
                        }
                    }
                    else if (lastTag.Type == ScriptTagType && localClass != null)
                    {
                        // Inline server script without src: its body is parsed as class members,
                        // using a lexer over the file reader's text.
                        if (lastTag.Attributes["src"] == null)
                        {
                            ProjectLanguage scriptLanguage = projectLanguage;
                            // Script bodies are parsed only for C# and Visual Basic pages.
                            if (scriptLanguage == ProjectLanguage.CSharp || scriptLanguage == ProjectLanguage.VisualBasic)
                            {
                                IReader newReader = localFileReader.GetReader();
                                int currentColumn = localFileReader.Column;
                                int currentLine = localFileReader.Line;

                                IAnalyzer plainTextAnalyzer = null;
                                bool oldIsResultBool = false;

                                if (scriptLanguage.Equals(ProjectLanguage.CSharp))
                                {
                                    plainTextAnalyzer = new PreprocessingLexer(newReader);
                                }
                                else if (scriptLanguage.Equals(ProjectLanguage.VisualBasic))
                                {
                                    plainTextAnalyzer = new PreprocessingLexer2(newReader);
                                }

                                plainTextAnalyzer.SetReaderPoint(currentLine,
                                    currentColumn, newReader.Offset);

                                // Members are parsed into the namespace of the class's current
                                // declaration.
                                INamespaceDeclaration namespaceDeclaration =
                                    localClass.CurrentTypeDeclaration.NamespaceDeclaration;

                                // Inside a code block, the ASP flag is read from the analyzer that
                                // is current before the swap. After the member parse it is written
                                // to whichever analyzer the unit then holds.
                                if (this.compilationUnitRequiredCount > 0)
                                {
                                    if (localCompilationUnit.Analyzer != null)
                                    {
                                        if (scriptLanguage.Equals(ProjectLanguage.VisualBasic))
                                            oldIsResultBool = ((PreprocessingLexer2)localCompilationUnit.Analyzer).AspMode;
                                        else if (scriptLanguage.Equals(ProjectLanguage.CSharp))
                                            oldIsResultBool = ((PreprocessingLexer)localCompilationUnit.Analyzer).IsAspEnabled;
                                    }
                                    localCompilationUnit.SetAnalyzer(plainTextAnalyzer);

                                    CallPlainTextParseProcess(projectLanguage, localCompilationUnit,
                                        localClass, namespaceDeclaration);

                                    if (scriptLanguage.Equals(ProjectLanguage.VisualBasic))
                                        ((PreprocessingLexer2)localCompilationUnit.Analyzer).AspMode = oldIsResultBool;
                                    else if (scriptLanguage.Equals(ProjectLanguage.CSharp))
                                        ((PreprocessingLexer)localCompilationUnit.Analyzer).IsAspEnabled = oldIsResultBool;
                                }
                                else
                                {
                                    localCompilationUnit.SetAnalyzer(plainTextAnalyzer);

                                    CallPlainTextParseProcess(projectLanguage, localCompilationUnit,
                                        localClass, namespaceDeclaration);
                                }

                                // Moves the file reader to where the script parse stopped, so the
                                // script body is not read again as markup; only the line and
                                // column are set here.
                                IRegion plainTextRegion = plainTextAnalyzer.ReaderPoint;
                                localFileReader.Column = plainTextRegion.StartColumn;
                                localFileReader.Line = plainTextRegion.StartLine;
                            }
                        }
                    }

                    // Every runat=server tag, control or not, is queued for AttachRegisterTags.
                    localEntryTags.Add(lastTag);
                }
                else if (lastTag.Type == HtmlCommentTagType)
                {
                    implicitCompilationUnit.HtmlComments.Add(new Comment2(implicitCompilationUnit, lastTag.Region));
                }
                else if (lastTag.Type == ServerCommentTagType)
                {
                    implicitCompilationUnit.AspNetComments.Add(new Comment2(implicitCompilationUnit, lastTag.Region));
                }

                // Any tag that has code blocks, whatever its type, is also queued in endTags.
                if (lastTag.CodeBlocks != null)
                {
                    if (lastTag.CodeBlocks.Count > 0)
                        localEndTags.Add(lastTag);
                }

                lastTag = localFileReader.ReadToken();
            }

            // Leaving while a code block is open: the analyzer is advanced to the file reader, so
            // the statement parser resumes after the tags handled here.
            if (implicitCompilationUnit.Analyzer != null && this.compilationUnitRequiredCount > 0)
            {
                IRegion readerPoint = implicitCompilationUnit.Analyzer.ReaderPoint;
                if (localFileReader.Column > readerPoint.StartColumn
                    || localFileReader.Line > readerPoint.StartLine)
                {
                    implicitCompilationUnit.Analyzer.SetReaderPoint(localFileReader.Line,
                        localFileReader.Column, localFileReader.GetReader().Offset);
                }
            }
        }
        /// <summary>
        /// Region of the tag the shared reader last produced. Needs a parse in progress, because
        /// innerFileReader is null at any other time.
        /// </summary>
        internal IRegion GetCurrentRegion()
        {
            return innerFileReader.Tag.Region;
        }
        /// <summary>
        /// Directive pass. It reads tokens from the start of the file, sends directives to
        /// ParseEntryTags and keeps comments for later. A webhandler or webservice directive ends
        /// the pass; both names are compared exactly, in lower case. Without the Html flag, the
        /// first other tag also ends the pass; with it, the loop runs to end of file and qualifying
        /// tags are added to projectFile.Tags.
        /// </summary>
        private void ParseSreamContent(IProjectFile projectFile, ServerBlockParser localFileReader,
            TagListDictionary prefixTags, TagCollection importTags, TagCollection startTags, Languages languages)
        {
            ITag tag = null;
            while ((tag = localFileReader.ReadToken()).Type != EndOfFileTagType)
            {
                if (tag.Type == DirectiveTagType)
                {
                    ParseEntryTags(projectFile, localFileReader, tag, prefixTags, importTags, startTags);

                    if (tag.Name == "webhandler")
                    {
                        break;
                    }
                    if (tag.Name == "webservice")
                    {
                        return;
                    }
                }
                else if (tag.Type == HtmlCommentTagType || tag.Type == ServerCommentTagType)
                {
                    // The compilation unit does not exist yet, so comments wait in the shared tags
                    // list.
                    tags.Add(tag);
                }
                else
                {
                    // Without the Html flag, the pass ends at the first markup tag, and ProcessTag
                    // later picks it up from fileReader.Tag.
                    if ((languages & Languages.Html) != Languages.Html)
                        break;

                    // Tags of the listed types are not collected. Type 1 tags are also skipped
                    // when they carry an empty, non-null attribute collection.
                    if (tag.Type != HtmlCommentTagType && tag.Type != ServerCommentTagType
                        && tag.Type != 0 && tag.Type != 2
                        && tag.Type != DirectiveTagType && tag.Type != CodeBlockTagType
                        && tag.Type != 14 && tag.Type != EndOfFileTagType && tag.Type != 20)
                    {
                        if (tag.Type != 1 || tag.Attributes == null || tag.Attributes.Count != 0)
                            projectFile.Tags.Add(tag);
                    }
                }
            }
        }
        /// <summary>
        /// Sorts one directive into the lists. An unnamed directive, in a file with no Page,
        /// Master, Control or Application directive yet, gets its type from the file extension;
        /// Default.aspx gives page. Its language attribute then sets the reader's language: c#, cs
        /// and csharp select C#, vb and visualbasic select Visual Basic, and any other value leaves
        /// it unchanged. Named directives do not set the language here.
        /// </summary>
        private void ParseEntryTags(IProjectFile projectFile, ServerBlockParser localFileReader, ITag lastTag,
            TagListDictionary prefixTags, TagCollection importTags, TagCollection startTags)
        {
            if (string.IsNullOrEmpty(lastTag.Name))
            {
                if (startTags.FindTagByNames(new string[] { "Page", "Master", "Control", "Application" }) == null)
                {
                    string tagType = GetDirectiveType(projectFile.FullName);
                    if (tagType.Length > 0)
                    {
                        RegisterDirectiveTag localEntryTag = lastTag as RegisterDirectiveTag;
                        if (localEntryTag != null)
                        {
                            localEntryTag.SetDirectiveType(tagType);
                            ITagAttribute languageAttribute = lastTag.Attributes["language"];
                            if (languageAttribute != null)
                            {
                                if (languageAttribute.Value != null)
                                {
                                    string languageValue = languageAttribute.Value.ToLowerInvariant();
                                    if (languageValue.Equals("c#"))
                                    {
                                        localFileReader.ProjectLanguage = ProjectLanguage.CSharp;
                                    }
                                    else if (languageValue.Equals("cs"))
                                    {
                                        localFileReader.ProjectLanguage = ProjectLanguage.CSharp;
                                    }
                                    else if (languageValue.Equals("csharp"))
                                    {
                                        localFileReader.ProjectLanguage = ProjectLanguage.CSharp;
                                    }
                                    else if (languageValue.Equals("vb") || languageValue.Equals("visualbasic"))
                                    {
                                        localFileReader.ProjectLanguage = ProjectLanguage.VisualBasic;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A Register with Namespace is stored under lowercase prefix;namespace, and only if
            // that key is new; TagPrefix=UC with Namespace=My.Controls gives uc;My.Controls. A
            // Register with Src and no Namespace is stored under lowercase prefix;TagName without
            // a duplicate check, and needs TagPrefix, TagName and both values.
            if (string.Equals(lastTag.Name, "Register", StringComparison.OrdinalIgnoreCase))
            {
                if (lastTag.Attributes != null)
                {
                    ITagAttribute tagPrefix = lastTag.Attributes["TagPrefix"];
                    ITagAttribute attribute = lastTag.Attributes["Namespace"];
                    if (attribute == null)
                    {
                        ITagAttribute srcAttribute = lastTag.Attributes["Src"];
                        if (srcAttribute != null)
                        {
                            if (srcAttribute.Value != null)
                            {
                                attribute = lastTag.Attributes["TagName"];
                                if (attribute != null)
                                {
                                    if (attribute.Value != null && tagPrefix != null && tagPrefix.Value != null)
                                        prefixTags.Add(tagPrefix.Value.ToLowerInvariant() + ";" + attribute.Value, lastTag);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (tagPrefix != null)
                        {
                            if (tagPrefix.Value != null)
                            {
                                if (attribute.Value != null)
                                {
                                    string keyName = tagPrefix.Value.ToLowerInvariant() + ";" + attribute.Value;
                                    if (!prefixTags.Contains(keyName))
                                        prefixTags.Add(keyName, lastTag);
                                }
                            }
                        }
                    }

                }
            }
            else if (string.Equals(lastTag.Name, "Import", StringComparison.OrdinalIgnoreCase))
            {
                importTags.Add(lastTag);
            }
            else if (string.Equals(lastTag.Name, "WebService", StringComparison.OrdinalIgnoreCase)
                || string.Equals(lastTag.Name, "WebHandler", StringComparison.OrdinalIgnoreCase))
            {
                // WebService and WebHandler count as start directives. Without CodeBehind, the
                // CodeWithoutMarkup marker makes ParseContent parse the rest of the file as
                // source. The marker has no semicolon, so GetRegisterParentTag never matches it.
                startTags.Add(lastTag);
                if (lastTag.Attributes != null && lastTag.Attributes["CodeBehind"] == null)
                    prefixTags.Add("CodeWithoutMarkup", lastTag);
            }
            else
            {
                // Every other directive, including Page, Master, Control, Application and unnamed
                // ones, is a start tag.
                startTags.Add(lastTag);
            }
        }
        private bool IsAcceptableLanguage(ProjectLanguage projectLanguage)
        {
            bool isAcceptable = false;
            if (projectLanguage.Equals(ProjectLanguage.CSharp))
                isAcceptable = true;
            return isAcceptable;
        }
        /// <summary>
        /// Collects every registered tag whose key, before the semicolon, equals tagPrefix exactly;
        /// for example, uc matches both uc;My.Controls and uc;Header. Keys without exactly one
        /// semicolon, such as CodeWithoutMarkup, are ignored. Returns an empty array when nothing
        /// matches, and null only when the dictionary has no key collection.
        /// </summary>
        private ITag[] GetRegisterParentTag(string tagPrefix, TagListDictionary resolvedRegisterTags)
        {
            ArrayList tempList = new ArrayList();

            ICollection keys = resolvedRegisterTags.Keys;
            if (keys != null)
            {
                int count = keys.Count;

                foreach (string key in keys)
                {
                    string[] parts = key.Split(";".ToCharArray());
                    if (parts != null && parts.Length == 2)
                    {
                        if (string.Equals(parts[0], tagPrefix))
                            tempList.Add(resolvedRegisterTags[key]);
                    }
                }

                ITag[] registeredTagResult = new ITag[tempList.Count];
                tempList.CopyTo(registeredTagResult);
                return registeredTagResult;
            }

            return null;
        }
        /// <summary>
        /// Parses class members from the unit's current analyzer with the language's
        /// ParseUntilTypeMember; for other languages it does nothing.
        /// </summary>
        private void CallPlainTextParseProcess(ProjectLanguage projectLanguage, ICompilationUnit compilationUnit,
            IClassInterface classInterface, INamespaceDeclaration namespaceDeclaration)
        {
            if (projectLanguage.Equals(ProjectLanguage.CSharp))
            {
                ClassTypeDeclaration.ParseUntilTypeMember(compilationUnit, classInterface, namespaceDeclaration);
                return;
            }

            if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
            {
                ModuleBuilder.ParseUntilTypeMember(compilationUnit, classInterface, namespaceDeclaration);
            }
        }
        /// <summary>
        /// Maps the extension after the last dot, ignoring case, to a directive name: aspx gives
        /// page, ascx control, asax application and master master. Any other extension, or no dot,
        /// gives an empty string.
        /// </summary>
        private string GetDirectiveType(string fileName)
        {
            string directiveType = string.Empty;
            int lastDotIndex = fileName.LastIndexOf('.');
            if (lastDotIndex >= 0)
            {
                string extension = fileName.Substring(lastDotIndex + 1).ToLowerInvariant();
                if (extension == "aspx")
                    directiveType = "page";
                else if (extension == "ascx")
                    directiveType = "control";
                else if (extension == "asax")
                    directiveType = "application";
                else if (extension == "master")
                    directiveType = "master";
            }
            return directiveType;
        }
        #endregion

        #region Attach Methods
        /// <summary>
        /// Turns the queued runat=server tags into model members. Each ServerControlTag gets a
        /// return type, possibly a field, and statements in idMethod for its attributes. Other
        /// tags, such as inline scripts, are skipped. The unit's ServerTags is replaced with only
        /// the control tags, and is empty when none were found.
        /// </summary>
        private void AttachRegisterTags(TagCollection tagList, ICompilationUnit compilationUnit, ProjectLanguage projectLanguage, IClass cclass,
            IProjectFile projectFile, TagCollection directiveTags, IMethod idMethod)
        {
            if (tagList != null)
            {
                TagCollection serverTags = new TagCollection();
                int count = tagList.Count;
                if (count > 0)
                {
                    for (int index = 0; index < count; index++)
                    {
                        ITag tag = tagList[index];
                        ServerControlTag serverTag = tag as ServerControlTag;
                        if (serverTag != null)
                        {
                            serverTags.Add(tag);
                            AttachIdentifierTag(serverTag, compilationUnit, projectLanguage, cclass,
                                projectFile, directiveTags);
                            AttachMethodInvokeTag(serverTag, compilationUnit, projectLanguage, cclass, idMethod);
                        }
                    }
                }

                compilationUnit.ServerTags = serverTags;
            }
        }
        /// <summary>
        /// Builds a return type named by FullTypeName that carries the tag's type identifier, plus
        /// a collection holding the tag's declaration identifier. A public NotOverridable field
        /// named by ControlID is added to the class, its inner members and the unit's member table
        /// only when FullTypeName, lower-cased, is exactly asp:contentplaceholder. For other tags
        /// the objects built here are not attached anywhere.
        /// </summary>
        private static void AttachIdentifierTag(ServerControlTag serverTag, ICompilationUnit compilation,
            ProjectLanguage projectLanguage, IClass cclass, IProjectFile projectFile, TagCollection directiveTags)
        {
            string idContent = serverTag.ControlID;
            string memberType = serverTag.FullTypeName;
            IRegion tagRegion = serverTag.Region;

            IField aspField = null;
            IReturnType iReturnType = null;

            IdentifierCollection identifierCollection = new IdentifierCollection();
            identifierCollection.Add(serverTag.ReturnTypeDeclarationIdentifier);

            if (projectLanguage.Equals(ProjectLanguage.CSharp))
            {
                iReturnType = new ParsedReturnType(memberType);
                if (identifierCollection != null)
                {
                    identifierCollection.SetIdentifierParent(iReturnType);
                    identifierCollection.SetIdentifierType(IdentifierType.Type);
                    iReturnType.DeclarationIdentifiers.AddRange(identifierCollection);
                }

                identifierCollection = new IdentifierCollection();
                identifierCollection.Add(serverTag.DeclarationIdentifier);
                if (memberType.ToLowerInvariant().Equals("asp:contentplaceholder"))
                {
                    aspField = new CSharpControlField(compilation, tagRegion, cclass, null,
                        MemberModifiers.Public | MemberModifiers.NotOverridable,
                        null,
                        iReturnType, idContent, identifierCollection);

                    cclass.Fields.Add(aspField);
                    cclass.InnerMembers.Add(aspField);
                    compilation.TypeMembersTable.Add(aspField);
                }
            }
            else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
            {
                iReturnType = new TypeReference2(memberType);
                if (identifierCollection != null)
                {
                    identifierCollection.SetIdentifierParent(iReturnType);
                    identifierCollection.SetIdentifierType(IdentifierType.Type);
                    iReturnType.DeclarationIdentifiers.AddRange(identifierCollection);
                }

                identifierCollection = new IdentifierCollection();
                identifierCollection.Add(serverTag.DeclarationIdentifier);
                if (memberType.ToLowerInvariant().Equals("asp:contentplaceholder"))
                {
                    aspField = new VbControlField(compilation, tagRegion, (IType)cclass, (AttributeSectionCollection)null,
                        MemberModifiers.Public | MemberModifiers.NotOverridable,
                        (IRegion)null,
                        iReturnType, idContent, identifierCollection);

                    cclass.Fields.Add(aspField);
                    cclass.InnerMembers.Add(aspField);
                    compilation.TypeMembersTable.Add(aspField);
                }
            }
        }
        private static void AttachServerSideMethodTags(TagCollection tagList, ICompilationUnit cunit,
            ProjectLanguage projectLanguage, IClass cclass, IProjectFile projectFile)
        {
        }
        /// <summary>
        /// For each attribute other than runat and id, adds one statement to the method. A plain
        /// value gives an assignment ControlID.Name = Value. A null value, or one that starts with
        /// &lt;%, gives a bare ControlID.Name reference. For example, ID=lbl with Text=Hi gives
        /// lbl.Text = Hi, while Text=&lt;%# Eval(x) %&gt; gives lbl.Text alone.
        /// </summary>
        private void AttachMethodInvokeTag(ServerControlTag serverTag, ICompilationUnit compilationUnit,
            ProjectLanguage projectLanguage, IClass cclass, IMethod method)
        {
            if (serverTag.Attributes != null)
            {
                TagAttributeCollection attributes = serverTag.Attributes;
                int count = attributes.Count;
                if (count > 0)
                {
                    string controlId = serverTag.ControlID;
                    string attributeName = string.Empty;
                    for (int index = 0; index < count; index++)
                    {
                        ITagAttribute attribute = attributes[index];
                        attributeName = attribute.Name;
                        // string.Compare with true ignores case, so RunAt and ID are skipped as
                        // well.
                        if (string.Compare(attributeName, "runat", true) != 0)
                        {
                            if (string.Compare(attributeName, "id", true) != 0)
                            {
                                if (IsAssignableValue(attribute.Value))
                                    AddAttributeAssignmentStatement(projectLanguage, compilationUnit, method, controlId, attribute);
                                else
                                    AddAttributeReferenceStatement(projectLanguage, compilationUnit, method, controlId, attribute);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the tree Expression &gt; Primary &gt; MemberAccess(attribute name) &gt;
        /// SimpleName(control id) from clones of template, linking each node to its parent. The
        /// attribute-name identifier takes NameRegion, and the control id identifier gets an all -1
        /// region. Returns null when the name is empty or has no region.
        /// </summary>
        private IExpression BuildAttributeTargetExpression(IExpression template, string controlId,
            ITagAttribute attribute, IMethod method)
        {
            IExpression identifierExpression = null;
            IExpression memberAccessExpression = null;
            IExpression primaryExpression = null;
            IExpression expression = null;
            IIdentifier identifier = null;

            if (attribute.Name != null)
            {
                if (attribute.Name.Length > 0)
                {
                    if (attribute.NameRegion != null)
                    {
                        identifierExpression = (IExpression)template.Clone();
                        identifierExpression.ExpressionType = ExpressionType.SimpleName;
                        identifier = IdentifierFactory2.CreateIdentifier(controlId,
                            RegionFactory.Create(-1, -1, -1, -1, -1, -1), identifierExpression, IdentifierType.Undefined);
                        identifierExpression.Identifiers.Add(identifier);

                        memberAccessExpression = (IExpression)template.Clone();
                        memberAccessExpression.ExpressionType = ExpressionType.MemberAccess;
                        identifier = IdentifierFactory2.CreateIdentifier(attribute.Name, attribute.NameRegion,
                            memberAccessExpression, IdentifierType.Undefined);
                        memberAccessExpression.Identifiers.Add(identifier);
                        identifierExpression.Parent = memberAccessExpression;
                        memberAccessExpression.InnerExpressions.Add(identifierExpression);

                        primaryExpression = (IExpression)template.Clone();
                        primaryExpression.ExpressionType = ExpressionType.Primary;
                        memberAccessExpression.Parent = primaryExpression;
                        primaryExpression.InnerExpressions.Add(memberAccessExpression);

                        expression = (IExpression)template.Clone();
                        expression.ExpressionType = ExpressionType.Expression;
                        primaryExpression.Parent = expression;
                        expression.InnerExpressions.Add(primaryExpression);
                    }
                }
            }

            return expression;
        }
        /// <summary>
        /// Adds an expression statement for the attribute's target. The statement is appended to
        /// the block even when no target could be built, in which case it holds no expression.
        /// </summary>
        private void AddAttributeReferenceStatement(ProjectLanguage projectLanguage, ICompilationUnit compilationUnit,
            IMethod method, string controlId, ITagAttribute attribute)
        {
            IStatement statement = null;
            IExpression expression = null;
            if (projectLanguage.Equals(ProjectLanguage.CSharp))
            {
                statement = new StatementParser2(method, compilationUnit, null);
                expression = new ExpressionParser(compilationUnit, statement);
            }
            else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
            {
                statement = new StatementParser(method, compilationUnit, null);
                expression = new ExpressionParser2(compilationUnit, statement);
            }

            if (statement != null && expression != null)
            {
                statement.StatementType = StatementType.Expression;
                // The template's region is the attribute name, so every cloned node of the target
                // carries that region.
                expression.Region = attribute.NameRegion;
                IExpression targetExpression = BuildAttributeTargetExpression(expression, controlId, attribute, method);
                if (targetExpression != null)
                {
                    targetExpression.Parent = statement;
                    statement.Expressions.Add(targetExpression);
                }
                method.Block.Statements.Add(statement);
            }
        }
        /// <summary>
        /// Clones the template with the value's region, so all value nodes point at the value text.
        /// It then builds Expression &gt; Primary &gt; SimpleName, with the raw attribute text as
        /// one identifier. Returns null for an empty value or a missing region.
        /// </summary>
        private IExpression BuildAttributeValueExpression(IExpression template, ITagAttribute attribute, IMethod method)
        {
            IExpression identifierExpression = null;
            IExpression primaryExpression = null;
            IExpression expression = null;
            IIdentifier identifier = null;

            if (attribute.Value != null)
            {
                if (attribute.Value.Length > 0)
                {
                    if (attribute.ValueRegion != null)
                    {
                        template = (IExpression)template.Clone();
                        template.Region = attribute.ValueRegion;

                        identifierExpression = (IExpression)template.Clone();
                        identifierExpression.ExpressionType = ExpressionType.SimpleName;
                        identifier = IdentifierFactory2.CreateIdentifier(attribute.Value, attribute.ValueRegion,
                            identifierExpression, IdentifierType.Undefined);
                        identifierExpression.Identifiers.Add(identifier);

                        primaryExpression = (IExpression)template.Clone();
                        primaryExpression.ExpressionType = ExpressionType.Primary;
                        identifierExpression.Parent = primaryExpression;
                        primaryExpression.InnerExpressions.Add(identifierExpression);

                        expression = (IExpression)template.Clone();
                        expression.ExpressionType = ExpressionType.Expression;
                        primaryExpression.Parent = expression;
                        expression.InnerExpressions.Add(primaryExpression);
                    }
                }
            }

            return expression;
        }
        /// <summary>
        /// Puts target and value under an Assignment node, target first, so the statement reads
        /// ControlID.Name = Value. If either side is missing, the statement is still appended, with
        /// no expression.
        /// </summary>
        private void AddAttributeAssignmentStatement(ProjectLanguage projectLanguage, ICompilationUnit compilationUnit,
            IMethod method, string controlId, ITagAttribute attribute)
        {
            IStatement statement = null;
            IExpression expression = null;
            if (projectLanguage.Equals(ProjectLanguage.CSharp))
            {
                statement = new StatementParser2(method, compilationUnit, null);
                expression = new ExpressionParser(compilationUnit, statement);
            }
            else if (projectLanguage.Equals(ProjectLanguage.VisualBasic))
            {
                statement = new StatementParser(method, compilationUnit, null);
                expression = new ExpressionParser2(compilationUnit, statement);
            }

            if (statement != null && expression != null)
            {
                statement.StatementType = StatementType.Assignment;
                expression.Region = attribute.NameRegion;
                IExpression targetExpression = BuildAttributeTargetExpression(expression, controlId, attribute, method);
                if (targetExpression != null)
                {
                    IExpression valueExpression = BuildAttributeValueExpression(expression, attribute, method);
                    if (valueExpression != null)
                    {
                        // Cloned from the template that carries the name region, so the assignment
                        // node spans the attribute name.
                        IExpression assignmentExpression = (IExpression)expression.Clone();
                        assignmentExpression.ExpressionType = ExpressionType.Assignment;
                        targetExpression.Parent = assignmentExpression;
                        assignmentExpression.InnerExpressions.Add(targetExpression);
                        valueExpression.Parent = assignmentExpression;
                        assignmentExpression.InnerExpressions.Add(valueExpression);
                        assignmentExpression.Parent = statement;
                        statement.Expressions.Add(assignmentExpression);
                    }
                }
                method.Block.Statements.Add(statement);
            }
        }
        /// <summary>
        /// False for null and for values longer than two characters that start with &lt;%; every
        /// other value counts as assignable. For example, Hi and the two-character &lt;% are
        /// assignable, while &lt;%= x %&gt; is not.
        /// </summary>
        private bool IsAssignableValue(string value)
        {
            bool isAssignable = false;
            if (value != null)
            {
                isAssignable = true;
                if (value.Length > 2)
                {
                    if (value[0] == '<' && value[1] == '%')
                        isAssignable = false;
                }
            }
            return isAssignable;
        }
        #endregion

        /// <summary>
        /// True only for a non-empty name that contains a dot, which callers treat as already
        /// qualified: _Default gives false and WebApp._Default gives true.
        /// </summary>
        private static bool IsValidTypeName(string typeName)
        {
            if (typeName == null || typeName.Length == 0)
                return false;

            if (typeName.LastIndexOf('.') >= 0)
                return true;

            return false;
        }
        /// <summary>
        /// Creates the using directive for the class's namespace, with an empty alias that points
        /// at that namespace itself. It then adds a using member for each Import directive's
        /// Namespace, followed by each prefix tag's Namespace, project-level entries included. Each
        /// member gets one identifier per dotted segment at the attribute value's position.
        /// Registers built from Src have no Namespace attribute and add nothing.
        /// </summary>
        private static void ParsePartialClassImports(ICompilationUnit cunit, TagCollection importTags, TagListDictionary prefixTags, INamespaceDeclaration namespaceDeclaration)
        {
            IUsing aspUsing = new UsingDirective(null, cunit, namespaceDeclaration);
            namespaceDeclaration.Using = aspUsing;

            aspUsing.Aliases.Add(string.Empty, new UsingMember(aspUsing, namespaceDeclaration.FullyQualifiedName));

            int index = 0;
            int count = importTags.Count;

            for (index = 0; index < count; index++)
            {
                ITagAttribute nameSpaceTagAttribute = importTags[index].Attributes["Namespace"];
                if (nameSpaceTagAttribute != null)
                {
                    string name = nameSpaceTagAttribute.Value;
                    IUsingMember iUsingMember = new UsingMember(aspUsing, name);
                    IdentifierCollection identifierCollection =
                        GetDeclarationIdentifierCollection(iUsingMember, name, nameSpaceTagAttribute.ValueRegion);

                    iUsingMember.DeclarationIdentifiers.AddRange(identifierCollection);
                    aspUsing.Usings.Add(iUsingMember);
                }
            }

            // The directive's region runs from the start of the first Import tag to the end of the
            // last one; with no imports the region is not set here.
            if (count > 0)
            {
                if (importTags[0] != null && importTags[0].Region != null)
                {
                    if (importTags[importTags.Count - 1] != null && importTags[importTags.Count - 1].Region != null)
                    {
                        IRegion usingRegion = importTags[0].Region.Clone();
                        usingRegion.EndLine = importTags[importTags.Count - 1].Region.EndLine;
                        usingRegion.EndColumn = importTags[importTags.Count - 1].Region.EndColumn;
                        usingRegion.EndOffset = importTags[importTags.Count - 1].Region.EndOffset;
                        aspUsing.Region = usingRegion;
                    }
                }
            }

            count = prefixTags.Count;
            for (index = 0; index < count; index++)
            {
                ITagAttribute nameSpaceTagAttribute = prefixTags[index].Attributes["Namespace"];
                if (nameSpaceTagAttribute != null)
                {
                    string name = nameSpaceTagAttribute.Value;
                    IUsingMember iUsingMember = new UsingMember(aspUsing, name);
                    IdentifierCollection identifierCollection =
                        GetDeclarationIdentifierCollection(iUsingMember, name, nameSpaceTagAttribute.ValueRegion);

                    iUsingMember.DeclarationIdentifiers.AddRange(identifierCollection);
                    aspUsing.Usings.Add(iUsingMember);
                }
            }
        }
        /// <summary>
        /// Each identifier's name is the dotted prefix up to its segment. Start column and offset
        /// are shifted by the length of the text before the segment plus one for the dot. For
        /// example, System.Web.UI at offset 200 gives System at 200–206, System.Web for Web at
        /// 207–210, and System.Web.UI for UI at 211–213.
        /// </summary>
        private static IdentifierCollection GetDeclarationIdentifierCollection(IUsingMember usingMember, string name, IRegion nameRegion)
        {
            IdentifierCollection identifierCollection = new IdentifierCollection();

            string[] parts = name.Split(new char[] { '.' });
            if (parts != null)
            {
                if (parts.Length > 0)
                {
                    string currentString = string.Empty;
                    int index = 0;
                    int count = parts.Length;
                    string part = string.Empty;
                    while (index < count)
                    {
                        part = parts[index];
                        IRegion insideRegion = nameRegion.Clone();
                        int leftOffset =
                            (currentString.Length == 0) ? 0 : currentString.Length + ".".Length;

                        insideRegion.StartColumn += leftOffset;
                        insideRegion.StartOffset += leftOffset;
                        insideRegion.EndOffset = insideRegion.StartOffset + part.Length;

                        currentString = (currentString.Length == 0) ? part : currentString + '.' + part;

                        ITypeIdentifier typeIdentifier = IdentifierFactory.CreateTypeIdentifier(currentString, part,
                            insideRegion, IdentifierType.Namespace, usingMember);

                        identifierCollection.Add(typeIdentifier);
                        index++;
                    }
                }
            }
            return identifierCollection;
        }
    }
}
