/*
 * Turns an ASP.NET markup file into a compilation unit holding a partial page class, a method of
 * statements and fields for server controls. The public Parse overloads wrap a file or a string in
 * a MarkupParser, and the private Parse runs ParseFile, logs failures and clears the shared state.
 * ParseFile reads the leading directives with LoadTagsFile and builds the namespace, class and
 * method. ProcessTag then walks the remaining tags and parses inline code with a C# or Visual
 * Basic lexer over the same reader. The m_ fields carry that state between calls, so ProcessTag
 * does nothing outside a parse, and ProcessTreeWatch finally turns the collected controls into
 * fields and attribute statements.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
	/// <summary>
	/// Parses ASP.NET markup files into the code model.
	/// </summary>
	internal sealed class AspNetPageParser : IParser
	{
		/// <summary>
		/// Tag type codes compared with ITag.Type for tags read by MarkupParser. ProcessTag and
		/// LoadTagsFile branch on them, and EndOfFileTag ends the read loop of each.
		/// </summary>
		private const int HtmlContentTag = 0;
		private const int HtmlElementTag = 1;
		private const int DocumentTypeTag = 2;
		private const int DirectiveTag = 4;
		private const int HtmlCommentTag = 6;
		private const int AspNetCommentTag = 7;
		private const int ScriptTag = 10;
		private const int CodeBlockTag = 13;
		private const int ExpressionTag = 14;
		private const int EndOfFileTag = 17;
		private const int EndTag = 20;

		/// <summary>
		/// Token type codes that end an inline code block. ProcessTag keeps parsing statements
		/// until the lexer's next token has the block-end type, and before the first Visual Basic
		/// statement it skips line-end tokens.
		/// </summary>
		private const int CSharpBlockEndToken = 15;
		private const int VisualBasicBlockEndToken = 13;
		private const int VisualBasicLineEndToken = 12;

		/// <summary>
		/// Line counts written back to the project file in the finally block of the private Parse;
		/// both public entry points reset them to zero first.
		/// </summary>
		private int m_Lines;
		private int m_EmptyLines;
		/// <summary>
		/// Shared state of the running parse, set by ParseFile and read by ProcessTag. Every one of
		/// these fields except m_method is cleared or zeroed again when the private Parse finishes.
		/// </summary>
		private MarkupParser m_parseInformation;
		private IProjectFile m_projectFile;
		private ICompilationUnit m_compilationUnit;
		private IClass m_parentClass;
		/// <summary>
		/// Constructor-like method whose block receives the statements parsed from code blocks and
		/// from control attributes; ParseFile replaces it on every run.
		/// </summary>
		private IMethod m_method;
		private TagCollection m_types;
		private TagCollection m_serverTags;
		private TagCollection m_codeBlockTags;
		/// <summary>
		/// Register directives keyed as the lower-cased tag prefix, a semicolon and the namespace
		/// or tag name. It also holds a CodeWithoutMarkup key for a web service or handler that has
		/// no CodeBehind attribute.
		/// </summary>
		private TagListDictionary m_registers;
		private TagCollection m_imports;
		/// <summary>
		/// Depth of inline code-block parsing: 0 while walking markup and 1 while a code block's
		/// statements are being parsed. A ProcessTag call made at level 1 syncs the reader
		/// positions and stops at the next code block.
		/// </summary>
		private int m_snippetLevel;
		/// <summary>
		/// Comments met by LoadTagsFile before the compilation unit exists. ParseFile moves them
		/// into the unit and then clears the list.
		/// </summary>
		private TagCollection m_aspComments;

		#region - Constructor -

		/// <summary>
		/// Create a new instance of AspNetPageParser
		/// </summary>
		public AspNetPageParser()
		{
		}
		
		#endregion

		#region - Methods of IParser -

		public ICompilationUnit ParseMembers(IProjectFile projectFile, String fileContent, IClass inheritedClass)
		{
			return null;
		}
		
		/// <summary>
		/// Parses the file at projectFile.FullName for all languages and returns null when
		/// projectFile is null. The reader and markup parser are released in the finally block even
		/// when parsing throws.
		/// </summary>
		public ICompilationUnit Parse(
			IProjectFile projectFile)
		{
			m_Lines = 0;
			m_EmptyLines = 0;

			if (projectFile != null)
			{
				string fileName = projectFile.FullName;
				
				IReader reader = null;
				MarkupParser parseInformation = null;

				try
				{
					reader = new FileTextReader(fileName);
					parseInformation = new MarkupParser(projectFile, reader);
					return Parse(projectFile, parseInformation, Languages.All);
				}
				finally
				{
					if (reader != null)
					{
						reader.Clear();
						reader = null;
					}

					if (parseInformation != null)
					{
						parseInformation.Reset();
						parseInformation = null;
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Parses markup given as a string, for every language.
		/// </summary>
		public ICompilationUnit Parse(IProjectFile projectFile, String fileContent)
		{
			return Parse(
				projectFile,
				fileContent,
				Languages.All);
		}
		
		/// <summary>
		/// Works like the file overload but reads fileContent from memory and lets the caller pick
		/// the languages. A JavaScript flag runs the script parser, and an Html flag makes the
		/// directive scan collect element tags.
		/// </summary>
		public ICompilationUnit Parse(
			IProjectFile projectFile,
			String fileContent,
			Languages languages)
		{
			m_Lines = 0;
			m_EmptyLines = 0;

			IReader reader = null;
			MarkupParser parseInformation = null;
			
			try
			{
				reader = new StringTextReader(fileContent);
				parseInformation = new MarkupParser(projectFile, reader);
				return Parse(projectFile, parseInformation, languages);
			}
			finally 
			{
				if (reader != null)
				{
					reader.Clear();
					reader = null;
				}

				if (parseInformation != null)
				{
					parseInformation.Reset();
					parseInformation = null;
				}
			}
		}
		
		/// <summary>
		/// Runs ParseFile and turns any failure other than OutOfMemoryException into a logged
		/// ParserException instead of a throw. On failure the unit built so far, held in
		/// m_compilationUnit, is returned with its error flag set, so callers get a partial model
		/// rather than null once the class tree exists.
		/// </summary>
		private ICompilationUnit Parse(IProjectFile projectFile, MarkupParser parseInformation, Languages languages)
		{
			ICompilationUnit compilationUnit = null;

			try
			{
				compilationUnit = ParseFile(projectFile, parseInformation, languages);
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (ParserException exception)
			{
				// compilationUnit is still null here because ParseFile threw before returning, so
				// the partial unit is taken from the shared field. This must happen before the
				// finally block clears m_compilationUnit.
				if (compilationUnit == null)
				{
					if (m_compilationUnit != null)
					{
						compilationUnit = m_compilationUnit;
					}
				}

				if (compilationUnit != null)
				{
					compilationUnit.SetErrorFlag();
				}
				
				// Keeps the stack of the inner exception when there is one, otherwise the parser
				// exception's own stack, for the logged text.
				exception.InnerCallStack = (exception.InnerException != null) ? exception.InnerException.StackTrace : exception.StackTrace;
				
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(exception.ToString());
			}
			catch (Exception exception)
			{
				if (compilationUnit == null && m_compilationUnit != null)
				{
					compilationUnit = m_compilationUnit;
				}
				
				if (compilationUnit != null)
				{
					compilationUnit.SetErrorFlag();
				}
				
				// Other exceptions are wrapped so the log entry has the same form as a
				// ParserException; the wrapper is only logged, never thrown.
				ParserException parserException = new ParserException(exception.Message, compilationUnit);
				parserException.InnerCallStack = exception.StackTrace;

				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(parserException.ToString());
			}
			finally 
			{
				// Both public overloads pass a parser they just constructed, so the line counts
				// are written back on every run.
				if (parseInformation != null)
				{
					projectFile.Lines = m_Lines;
					projectFile.EmptyLines = m_EmptyLines;
				}
				
				// Disables and drops the markup parser that was held for ProcessTag.
				if (m_parseInformation != null)
				{
					m_parseInformation.IsEnabled = false;
					m_parseInformation = null;
				}
				
				// Resets the parse state of the unit that ParseFile registered this parser with
				// through SetActiveParser.
				ParserBase parserBase = m_compilationUnit as ParserBase;
				if (parserBase != null)
				{
					parserBase.ResetParseState();
				}

				// Clearing these fields lets the next ParseFile store fresh collections, since it
				// assigns them only when they are null. It also makes ProcessTag return at once
				// outside a parse.
				m_projectFile = null;
				m_compilationUnit = null;
				m_parentClass = null;
				m_types = null;
				m_serverTags = null;
				m_codeBlockTags = null;
				m_registers = null;
				m_imports = null;
				m_aspComments = null;
				m_snippetLevel = 0;
			}

			return compilationUnit;
		}

		#endregion

		#region - Private methods -

		/// <summary>
		/// Builds the compilation unit for one markup file in a fixed order. It registers the
		/// default prefixes, reads the leading directives and picks the language, handles a
		/// code-only service or handler, names the class, builds the namespace tree, class and
		/// method, moves the buffered comments, then walks the remaining tags and adds control
		/// fields. It returns null when no language could be found.
		/// </summary>
		private ICompilationUnit ParseFile(
			IProjectFile projectFile,
			MarkupParser parseInformation,
			Languages languages)
		{
			TagCollection types = new TagCollection();
			TagCollection serverTags = new TagCollection();
			TagCollection codeBlockTags = new TagCollection();
			TagListDictionary registerTags = new TagListDictionary();
			TagCollection imports = new TagCollection();
			m_aspComments = new TagCollection();
			// Starts a fresh element list on the project file; LoadTagsFile fills it when Html is
			// among the requested languages.
			projectFile.Tags = new TagCollection();

			bool isReferenced = false;

			ICompilationUnit compilationUnit = null;
			
			// The shared fields are set only while still empty, so these values become the ones
			// ProcessTag reads.
			if (m_parseInformation == null)
			{
			    m_parseInformation = parseInformation;
			}
			
			if (m_projectFile == null)
			{
				m_projectFile = projectFile;
			}
			
			if (m_types == null)
			{
			    m_types = types;
			    m_serverTags = serverTags;
			    m_codeBlockTags = codeBlockTags;
				m_registers = registerTags;
				m_imports = imports;
			}

			// Must run after m_projectFile is set, because the synthesized Register tags take it.
			// Project-level prefixes go in before the file's own Register directives, so a file
			// directive with the same prefix and namespace is later skipped as a duplicate.
			AddDefaultTagPrefixesToRegisterList(registerTags, projectFile.Project.TagPrefixes, parseInformation.CompilationUnit);

			// Reads tags until one of three points: end of file, a web service or handler
			// directive, or, when Html is not requested, the first tag that is neither a directive
			// nor a comment. The language attribute of a nameless directive may set
			// parseInformation.Language during this read.
			LoadTagsFile(projectFile, parseInformation, registerTags, imports, types, languages);
	
			ProjectLanguage projectLanguage = parseInformation.Language;
	
			if (projectLanguage == ProjectLanguage.Unknown) return null;

			// A web service or handler without a code behind file holds its code after the directive.
			if (registerTags != null)
			{
				// ProcessServerTag sets this key for a WebService or WebHandler directive that has
				// no CodeBehind attribute. LoadTagsFile stopped right after that directive, so the
				// reader position is the start of the code. That code is parsed as a plain C# or
				// Visual Basic file and returned without any page class.
				if (registerTags.Contains("CodeWithoutMarkup"))
				{
					IReader reader = parseInformation.GetReader();
					int col = parseInformation.Column;
					int line = parseInformation.Line;

					if (projectLanguage == ProjectLanguage.CSharp)
					{
						PreprocessingLexer r2 = new PreprocessingLexer(reader);
						r2.SetReaderPoint(line, col, reader.Offset);
						FileParser ns2 = new FileParser();
						compilationUnit = ns2.ParseTokens(projectFile, r2);
					}
					else if (projectLanguage == ProjectLanguage.VisualBasic)
					{
						PreprocessingLexer2 r2 = new PreprocessingLexer2(reader);
						r2.SetReaderPoint(line, col, reader.Offset);
						CodeParser ns2 = new CodeParser();
						compilationUnit = ns2.ParseFile(projectFile, r2);
					}

					return compilationUnit;
				}
			}
			
			// The script parser reads the file on its own from projectFile; its result is not
			// stored here.
			if ((languages & Languages.JavaScript) == Languages.JavaScript)
			{
				IParser scriptParser = new JavaScriptParser();
				scriptParser.Parse(projectFile);
			}

			IRegion region = null;
			string codeImplementationFileName = "";
			// Example: Inherits="MyPage" with a CodeFile attribute and no ClassName gives value
			// "MyPage" and codeImplementationFileName "MyPage". Under a root namespace of WebApp
			// that becomes "WebApp.MyPage" and marks the class as referenced. Without CodeFile the
			// name stays empty and is derived from ClassName or the file path, while value becomes
			// the base type.
			string value = GetAspFileType(types, ref region, ref codeImplementationFileName);
			if (codeImplementationFileName.Length == 0)
			{
				codeImplementationFileName = GetAspNetClassName(projectFile, types);
			}
			else
			{
				if (codeImplementationFileName.IndexOf('.') == -1)
				{
					// The partial class of the code file lives in the root namespace of the project.
					if (projectFile.Project != null)
					{
						codeImplementationFileName = projectFile.Project.RootNamespace + "." + codeImplementationFileName;
					}
				}
				isReferenced = true;
			}
			
			// The tree is built with no analyzer; analyzers are attached later through SetAnalyzer
			// wherever code is met.
			compilationUnit = CreateParserTree(projectFile, null, projectLanguage, types);

			ParserBase unitParserData = compilationUnit as ParserBase;
			if (unitParserData != null)
			{
			    // Registers this parser with the unit; the parse-state reset in the private Parse
			    // undoes this.
			    unitParserData.SetActiveParser(this);
			}

			if (m_compilationUnit == null)
			{
			    m_compilationUnit = compilationUnit;
			}

			IClass aspNetClass = CreateParserClass(projectFile, projectLanguage, compilationUnit, codeImplementationFileName, value, region, imports, registerTags, isReferenced);

			if (m_parentClass == null)
			{
				m_parentClass = aspNetClass;
			}

			// The method must exist before ProcessTag runs, because code-block statements and
			// attribute statements are added to its block.
			m_method = CreateTypeMethod(projectLanguage, compilationUnit, aspNetClass);
			// Gives the markup parser the class and method to attach what it reads to.
			parseInformation.SetContext(aspNetClass, m_method);
			parseInformation.CompilationUnit = compilationUnit;

			// Comments buffered by LoadTagsFile are added now that the unit exists. They are split
			// by tag type into the HTML and ASP.NET comment lists.
			if (m_aspComments != null)
			{
				if (m_aspComments.Count > 0)
				{
					for (int i = 0, finalCount = m_aspComments.Count; i < finalCount; i++)
					{
						ITag tempComment = m_aspComments[i];
						if (tempComment.Type == HtmlCommentTag)
						{
							compilationUnit.HtmlComments.Add(new CommentBase(compilationUnit, tempComment.Region));
						}
						else
						{
							compilationUnit.AspNetComments.Add(new CommentBase(compilationUnit, tempComment.Region));
						}
					}
					m_aspComments.Clear();
				}
			}

			// Continues from the tag at which LoadTagsFile stopped, so that tag is handled instead
			// of being skipped by another read.
			ProcessTag(parseInformation.Tag, null, null);
			// Turns the server controls collected by ProcessTag into fields and attribute
			// statements of the page class.
			ProcessTreeWatch(serverTags, compilationUnit, projectLanguage, aspNetClass, projectFile, types, m_method);
			ProcessCodeAnalysis(codeBlockTags, compilationUnit, projectLanguage, aspNetClass, projectFile);
			
			return compilationUnit;
		}

		/// <summary>
		/// Turns each project-wide tag prefix entry, written as a prefix and a namespace separated
		/// by ';', into a synthetic Register directive. That directive has TagPrefix and Namespace
		/// attributes and zero regions. Example: "UC;Site.Controls" is stored under the key
		/// "uc;Site.Controls", since only the prefix is lower-cased. Each entry needs a semicolon
		/// so that the second part exists.
		/// </summary>
		private void AddDefaultTagPrefixesToRegisterList(TagListDictionary registers, CustomStringCollection tagPrefixes, ICompilationUnit compilationUnit)
		{
			if (tagPrefixes != null)
			{
				int tempCount = tagPrefixes.Count;
				if (tempCount > 0)
				{
					for (int tempInt21 = 0; tempInt21 < tempCount; tempInt21++)
					{
						string tempString = tagPrefixes[tempInt21];
						
						string[] tempStringArray = tempString.Split(new char[] { ';' });
						
						TagAttributeCollection tempObjectTypes = new TagAttributeCollection(2);

						tempObjectTypes.Add(new TagAttribute("TagPrefix", tempStringArray[0], 
									RegionFactory.CreateRegion(0, 0, 0, 0, 0, 0), 
									RegionFactory.CreateRegion(0, 0, 0, 0, 0, 0)));
						tempObjectTypes.Add(new TagAttribute("Namespace", tempStringArray[1], 
									RegionFactory.CreateRegion(0, 0, 0, 0, 0, 0), 
									RegionFactory.CreateRegion(0, 0, 0, 0, 0, 0)));

						MarkupTag tempObject6 = new MarkupTag(DirectiveTag, "Register", 
								RegionFactory.CreateRegion(0, 0, 0, 0, 0, 0), 
								m_projectFile, 
								compilationUnit, tempObjectTypes, null);
						registers.Add(tempStringArray[0].ToLower() + ";" + tempStringArray[1], tempObject6);
					}
				}
			}
		}
		
		/// <summary>
		/// Creates the C# or Visual Basic unit and a root namespace declaration named after the
		/// project's root namespace. When the file has no project, the parser service's global
		/// namespace is used instead. A using directive aliasing the empty name to that namespace
		/// is attached to it and registered in the unit's using table.
		/// </summary>
		private static ICompilationUnit CreateParserTree(
			IProjectFile projectFile,
			IAnalyzer analyzer,
			ProjectLanguage projectLanguage,
			TagCollection types)
		{
			ICompilationUnit unit = null;

			if (projectLanguage == ProjectLanguage.CSharp)
			{
				unit = new CSharpParser(projectFile, analyzer);
			}
			else if (projectLanguage == ProjectLanguage.VisualBasic)
			{
				unit = new VisualBasicParser(projectFile, analyzer);
			}
			
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			INamespaceDeclaration namespaceDeclaration = new NamespaceResolver(projectFile, null, (projectFile.Project != null) ? projectFile.Project.RootNamespace : parserService.GlobalNamespace, unit, null);
			unit.NamespaceDeclarations.Add(namespaceDeclaration);
			
			IUsing declaration = new UsingDirective(null, unit, namespaceDeclaration);
			IUsingMember anotherTempMember = new UsingMember(declaration, namespaceDeclaration.FullyQualifiedName);
			declaration.Aliases.Add(String.Empty, anotherTempMember);
			namespaceDeclaration.Using = declaration;

			// Collapses the using scope to a zero-length region at the end of the first tag in
			// types, so the scope begins where that directive ends.
			if (types != null)
			{
				if (types.Count > 0)
				{
					if (types[0] != null)
					{
						if (types[0].Region != null)
						{
							IScope usingScope = declaration;
							usingScope.Region = types[0].Region.Clone();
							usingScope.Region.StartLine = usingScope.Region.EndLine;
							usingScope.Region.StartColumn = usingScope.Region.EndColumn;
							usingScope.Region.StartOffset = usingScope.Region.EndOffset;
						}
					}
				}
			}

			if (types != null)
			{
				if (types.Count > 0)
				{
					// The page directive's attributes are copied to the unit as page-specific
					// attributes; other directive kinds add none.
					ITag pageTag = types.FindTagByName("page");
					if (pageTag != null)
					{
						if (pageTag.Attributes != null)
						{
							if (pageTag.Attributes.Count > 0)
							{
								unit.AspNetPageSpecificAttributes.AddRange(pageTag.Attributes);
							}
						}
					}
				}
			}

			unit.UsingDirectives.Add(namespaceDeclaration, namespaceDeclaration.Using);
			
			return unit;
		}

		/// <summary>
		/// Builds the partial page class in the namespace taken from typeName, with usings from
		/// Import and Register directives. A referenced class (one named through CodeFile) gets its
		/// declaration identifiers from the Inherits text; any other class gets fullTypeName as its
		/// base type. If the parser service already knows a class with the same key, the new
		/// declaration is merged into it and that class is returned.
		/// </summary>
		private static IClass CreateParserClass(
			IProjectFile projectFile, 
			ProjectLanguage projectLanguage,
			ICompilationUnit compilationUnit, 
			string typeName, 
			string fullTypeName, 
			IRegion region, 
			TagCollection imports, 
			TagListDictionary registerTags, 
			bool isReferenced)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			// Example: "WebApp.Pages.Home" gives "WebApp.Pages"; a name with no dot gives an empty
			// namespace.
			string namespaceName = GetNamespacePartFromTypeName(typeName);
			if (namespaceName.Length == 0)
			{
				namespaceName = "";
			}

			INamespaceDeclaration namespaceDeclaration = new NamespaceResolver(projectFile, compilationUnit.NamespaceDeclarations[0], namespaceName, compilationUnit, null);
			AddNamespaceToNamespaceDeclaration(compilationUnit, imports, registerTags, namespaceDeclaration);
			IClass aspNetClass = null;

			bool isIgnoreCase = false;
			
			if (projectLanguage == ProjectLanguage.CSharp)
			{
				isIgnoreCase = true;
				aspNetClass = new ClassDeclaration2(region, namespaceDeclaration, null, compilationUnit, null, MemberModifiers.Partial, null);
			}
			else if (projectLanguage == ProjectLanguage.VisualBasic)
			{
				aspNetClass = new ClassDeclarationParser(region, namespaceDeclaration, null, compilationUnit, null, MemberModifiers.Partial, null);
			}

			if (aspNetClass != null)
			{
				aspNetClass.FullyQualifiedName = typeName;
				ITypeDeclaration aspNetClassTypeDeclaration = aspNetClass.CurrentTypeDeclaration;
				aspNetClass.TypeDeclarations.Add(aspNetClassTypeDeclaration);
				compilationUnit.NamespaceDeclarations.Add(namespaceDeclaration);
				// The Inherits text is re-lexed at its region, so its identifiers point at
				// positions in the markup. The last identifier of the last qualified name becomes
				// the class's own identifier.
				if (isReferenced)
				{
					string className = typeName;
					int lastIndexOfPeriod = typeName.LastIndexOf('.');
					if (lastIndexOfPeriod >= 0)
					{
						className = typeName.Substring(lastIndexOfPeriod + 1);

						if (region != null)
						{
							IdentifierCollectionList ids = GetAspNetBases(compilationUnit, region, fullTypeName, projectLanguage, aspNetClass, aspNetClassTypeDeclaration);
							if (ids != null)
							{
								if (ids.Count > 0)
								{
									for (int i = 0, finalCount = ids.Count; i < finalCount; i++)
									{
										namespaceDeclaration.DeclarationIdentifiers.AddRange(ids[i]);
									}

									aspNetClassTypeDeclaration.DeclarationIdentifier = ids.LastItem.LastItem;
								}
							}
						}
					}
					else
					{
						((IDeclarationIdentifier)aspNetClassTypeDeclaration).DeclarationIdentifier = (IIdentifier)TypeIdentifierFactory.Create(fullTypeName, className, region, IdentifierType.Class, aspNetClass);
					}
				}
				else
				{
					AddBaseTypesForClass(compilationUnit, projectLanguage, fullTypeName, region, aspNetClassTypeDeclaration, aspNetClass);
				}

				IParserService service = parserService;
				string projectName = (compilationUnit == null || compilationUnit.Project == null) ? null : compilationUnit.Project.Name;
				// Looks up a class of the same name in the same project, for example the partial
				// class of the code file. On a key match the markup declaration joins it, so both
				// share one class model.
				ClassModel tempClass = (ClassModel)service.GetClass(projectName, typeName, isIgnoreCase);
				if (tempClass != null)
				{
					// The key comparison uses the same case rule as the lookup above.
					if (String.Compare(tempClass.Key, aspNetClass.Key, isIgnoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture) == 0)
					{
						tempClass.AddDeclaration(aspNetClassTypeDeclaration, ((IDecoration)aspNetClass).Attributes, ((IType)aspNetClass).Parent, compilationUnit);
						tempClass.TypeDeclarations.Add(aspNetClassTypeDeclaration);
						aspNetClass = (IClass)tempClass;
					}
				}
				
				compilationUnit.TypesTable.Add(aspNetClass);
			}

			return aspNetClass;
		}
		
		/// <summary>
		/// Returns everything before the last dot, or an empty string for a null, empty or undotted
		/// name. Example: "A.B.C" gives "A.B".
		/// </summary>
		private static string GetNamespacePartFromTypeName(string typeName)
		{
			if (typeName == null || typeName.Length == 0)
			{
				return string.Empty;
			}

			int lastIndexOfPeriod = typeName.LastIndexOf('.');
			
			if (lastIndexOfPeriod < 0)
			{
				return string.Empty;
			}
			
			return typeName.Substring(0, lastIndexOfPeriod);
		}
		
		/// <summary>
		/// Returns the class name from the Inherits attribute of the first Page, Master, Control or
		/// Application directive found, in that order of preference. Without Inherits it returns
		/// that directive's framework base type name, and with no such directive an empty string.
		/// region receives the Inherits value's region, and codeFileForPartialClass receives the
		/// name only when the directive has a CodeFile attribute.
		/// </summary>
		private static string GetAspFileType(
			TagCollection tags,
			ref IRegion region,
			ref String codeFileForPartialClass)
		{
			String typeName = string.Empty;
			String fullTypeName = String.Empty;

			ITag type = tags.FindTagByName("Page");
			if (type != null)
			{
				fullTypeName = "System.Web.UI.Page";
			}
			else
			{
				if (type == null)
				{
					type = tags.FindTagByName("Master");
					if (type != null)
					{
						fullTypeName = "System.Web.UI.MasterPage";
					}
				}

				if (type == null)
				{
					type = tags.FindTagByName("Control");
					if (type != null)
					{
						fullTypeName = "System.Web.UI.UserControl";
					}
				}

				if (type == null)
				{
					type = tags.FindTagByName("Application");
					if (type != null)
					{
						fullTypeName = "System.Web.HttpApplication";
					}
				}
			}

			if (type != null)
			{
				if (type.Attributes != null)
				{
					if (typeName.Length == 0)
					{
						ITagAttribute inherits = type.Attributes["Inherits"];
						if (inherits != null)
						{
							typeName = inherits.Value;
							region = inherits.ValueRegion;
						}
					}
				}
			}
			
			if (typeName != null)
			{
				if (typeName.Length > 0)
				{
					// An unqualified Inherits name borrows the namespace of a qualified ClassName.
					// Example: Inherits="Home" with ClassName="Site.Pages.HomeView" gives
					// "Site.Pages.Home".
					if (!CheckIsFullTypeName(typeName))
					{
						ITagAttribute classNameAttr = type.Attributes["ClassName"];
						if (classNameAttr != null)
						{
							string classNamespace = GetNamespacePartFromTypeName(classNameAttr.Value);
							if (classNamespace.Length > 0)
							{
								typeName = classNamespace + "." + typeName;
							}
						}
					}
				}
			}

			if (typeName == null || typeName.Length == 0)
			{
				typeName = fullTypeName;
			}
			else if (type != null)
			{
				if (type.Attributes != null)
				{
					if (type.Attributes["CodeFile"] != null)
					{
						codeFileForPartialClass = typeName;
					}
				}
			}
			
			return typeName;
		}

		/// <summary>
		/// Chooses the generated class name when there is no CodeFile name. A ClassName attribute
		/// on a Page, Master or Control directive wins, with "ASP." put in front when it has no
		/// dot. Otherwise the name is built from the file's folder, relative to the project base
		/// directory, and its lower-cased file name.
		/// </summary>
		private static string GetAspNetClassName(IProjectFile projectFile, TagCollection tags)
		{
			ITag type = tags.FindTagByName("Page");
			if (type == null)
			{
				type = tags.FindTagByName("Master");
			}

			if (type == null)
			{
				type = tags.FindTagByName("Control");
			}

			if (type != null)
			{
				if (type.Attributes != null)
				{
					ITagAttribute classAttr = type.Attributes["ClassName"];
					string className = string.Empty;
					
					if (classAttr != null)
					{
						className = classAttr.Value;
						if (!CheckIsFullTypeName(className))
						{
							className = "ASP." + className;
						}

						return className;
					}
				}
			}

			// Example: if the relative path comes back as ".\admin\sub" and the file is
			// User-List.aspx, the folder part becomes "admin_sub_" and the result is
			// "ASP.admin_sub_user_list". Only the file name is lower-cased; the folder part keeps
			// its case.
			string partialClassName = FileUtilityService.AbsoluteToRelativePath(
				projectFile.Project.BaseDirectory, 
				Path.GetDirectoryName(projectFile.FullName));

			if (partialClassName != null)
			{
				if (partialClassName.Length > 0)
				{
					partialClassName = partialClassName.Replace(".\\", string.Empty);
					partialClassName = partialClassName.Replace('\\', '_');
					partialClassName = partialClassName.Replace('.', '_');
					partialClassName = partialClassName.Replace('-', '_');
					if (partialClassName.Length > 0)
					{
						partialClassName = partialClassName + "_";
					}
				}
			}
			
			string typeName = partialClassName + Path.GetFileNameWithoutExtension(projectFile.FullName).ToLower(CultureInfo.InvariantCulture);

			typeName = typeName.Replace('-', '_');
			typeName = typeName.Replace('.', '_');
			typeName = typeName.Replace(':', '_');
				
			return "ASP." + typeName;
		}

		/// <summary>
		/// Lexes typeName as if it stood at region in the source, and lets the unit's inheritance
		/// parser read it into a list of qualified names. Each name is marked as namespace
		/// qualifiers, with its last part also a class, and is parented to currentParent. The
		/// temporary reader and lexer are cleared afterwards.
		/// </summary>
		private static IdentifierCollectionList GetAspNetBases(ICompilationUnit compilationUnit, IRegion region, string typeName, ProjectLanguage projectLanguage, object currentParent, ITypeDeclaration currentTypeDeclaration)
		{
			IReader findReader = null;
			IAnalyzer analyzer = null;

			IdentifierCollectionList baseNodes = null;
			
			try
			{
				// Pad the type name so that the analyzer reports positions within the file.
				string inheritedClassName = new string(' ', region.StartOffset) + typeName;

				// The C# text ends with "{" and the Visual Basic text with a newline; each one
				// ends the inheritance list for that language's parser.
				if (projectLanguage == ProjectLanguage.CSharp)
				{
					inheritedClassName = inheritedClassName + "{";
					findReader = new StringTextReader(inheritedClassName);
					analyzer = new PreprocessingLexer(findReader);
				}
				else if (projectLanguage == ProjectLanguage.VisualBasic)
				{
					inheritedClassName = inheritedClassName + Environment.NewLine;
					findReader = new StringTextReader(inheritedClassName);
					analyzer = new PreprocessingLexer2(findReader);
				}

				// The reader point uses the region's line, column and offset. For a region
				// starting at offset 120 the name follows 120 pad spaces, so lexed offsets match
				// the markup.
				analyzer.SetReaderPoint(region.StartLine, region.StartColumn, region.StartOffset);
				compilationUnit.SetAnalyzer(analyzer);

				baseNodes = new IdentifierCollectionList();
				
				compilationUnit.Inheritance(currentTypeDeclaration, baseNodes);

				for (int i = 0; i < baseNodes.Count; i++)
				{
					IdentifierCollection inheritedClassIdentifiers = baseNodes[i];
					inheritedClassIdentifiers.SetIdentifierType(IdentifierType.NamespaceQualifier);
					inheritedClassIdentifiers.LastItem.Type |= IdentifierType.Class;
					inheritedClassIdentifiers.SetIdentifierParent(currentParent);
				}
			}
			finally 
			{
				if (findReader != null)
				{
					findReader.Clear();
					findReader = null;
				}

				if (analyzer != null)
				{
					analyzer.Clear();
					analyzer = null;
				}
			}
			
			return baseNodes;
		}

		/// <summary>
		/// Reads the tags that follow the given one and adds code blocks, server controls and comments to the model.
		/// </summary>
		internal void ProcessTag(ITag tag, IStatement statement, IRegion region)
		{
			// Returns without effect unless a parse is running, because all its inputs come from
			// the shared fields. At snippet level 0 it walks markup tags to end of file. At level
			// 1 it first moves the markup reader forward to region or to the analyzer's position,
			// then walks tags until the next code block and returns there.
			MarkupParser parseInformation = null;
			IProjectFile projectFile = null;
			ICompilationUnit compilationUnit = null;
			IClass aspClass = null;
			TagListDictionary registers = null;
			TagCollection imports = null;
			TagCollection types = null;
			TagCollection serverTags = null;
			TagCollection codeBlockTags = null;

			if (m_parseInformation != null)
			{
				parseInformation = m_parseInformation;
			}
			else
			{
				return;
			}

			if (m_projectFile != null)
			{
				projectFile = m_projectFile;
			}
			else
			{
				return;
			}

			if (m_compilationUnit != null)
			{
				compilationUnit = m_compilationUnit;
			}
			else
			{
				return;
			}

			if (m_parentClass != null)
			{
				aspClass = m_parentClass;
			}
			else
			{
				return;
			}

			if (m_types != null)
			{
				types = m_types;
				serverTags = m_serverTags;
				codeBlockTags = m_codeBlockTags;
				registers = m_registers;
				imports = m_imports;
			}

			ProjectLanguage projectLanguage = parseInformation.Language;

			if (m_snippetLevel > 0)
			{
				if (m_compilationUnit.Analyzer != null)
				{
					if (region != null)
					{
						// Only moves forward: the markup reader jumps to the end of region when
						// that lies past its current line or column.
						if (region.EndColumn > parseInformation.Column || region.EndLine > parseInformation.Line)
						{
							parseInformation.SetReaderPoint(region.EndLine, region.EndColumn, region.EndOffset);
						}
					}
					else
					{
						IRegion tempRegion = m_compilationUnit.Analyzer.ReaderPoint;
						if (tempRegion.StartColumn > parseInformation.Column || tempRegion.StartLine > parseInformation.Line)
						{
							parseInformation.SetReaderPoint(tempRegion.StartLine, tempRegion.StartColumn, tempRegion.EndLine);
						}
					}
				}
			}

			// The statement, possibly null, is handed to the markup parser before any tag is read.
			parseInformation.SetStatement(statement);

			if (tag == null)
			{
				// A null tag means starting from the next tag rather than from one already read.
				tag = parseInformation.ReadNextTag();
			}

			while (tag.Type != EndOfFileTag)
			{
				if (tag.Type == DirectiveTag)
				{
					ProcessServerTag(projectFile, parseInformation, tag, registers, imports, types);
				}
				else if (tag.Type == CodeBlockTag)
				{
					// For a top-level code block, a lexer is started on the markup's own reader at
					// its current position, so statements are read straight from the file text.
					// They are added to m_method's block until end of file or the block-end token.
					if (m_snippetLevel == 0)
					{
						m_snippetLevel++;

						IAnalyzer nextAnalyzer = null;
						IStatement codeStatement = null;
						IReader reader = parseInformation.GetReader();
						int nextColumn = parseInformation.Column;
						int nextLine = parseInformation.Line;

						if (projectLanguage == ProjectLanguage.CSharp)
						{
							nextAnalyzer = new PreprocessingLexer(reader);
							((PreprocessingLexer)nextAnalyzer).AspDirectiveMode = true;
							nextAnalyzer.SetReaderPoint(nextLine, nextColumn, reader.Offset);
							compilationUnit.SetAnalyzer(nextAnalyzer);

							while (!compilationUnit.NextToken.Equals(Token2.EndOfFile) &&
								compilationUnit.NextToken.Type != CSharpBlockEndToken)
							{
								codeStatement = new ParsedStatement(m_method, compilationUnit, null);
								((ParsedStatement)codeStatement).ParseDeclaration();
								m_method.Block.Statements.Add(codeStatement);
							}

							((PreprocessingLexer)nextAnalyzer).AspDirectiveMode = false;
						}
						else if (projectLanguage == ProjectLanguage.VisualBasic)
						{
							nextAnalyzer = new PreprocessingLexer2(reader);
							((PreprocessingLexer2)nextAnalyzer).AspMode = true;
							nextAnalyzer.SetReaderPoint(nextLine, nextColumn, reader.Offset);
							compilationUnit.SetAnalyzer(nextAnalyzer);

							// Visual Basic line-end tokens right after the block opening are
							// skipped, so the first statement starts at real code.
							while (compilationUnit.NextToken.Type == VisualBasicLineEndToken)
							{
								compilationUnit.Step();
							}

							while (!compilationUnit.NextToken.Equals(Token.EndOfFile) &&
								compilationUnit.NextToken.Type != VisualBasicBlockEndToken)
							{
								codeStatement = new StatementParser(m_method, compilationUnit, null);
								((StatementParser)codeStatement).ParseStatement();
								m_method.Block.Statements.Add(codeStatement);
							}

							((PreprocessingLexer2)nextAnalyzer).AspMode = false;
						}
					}
					else
					{
						// A code block met while already inside one hands control back. The lexer
						// is moved up to the markup position if that is further, and this call
						// ends.
						if (m_compilationUnit.Analyzer != null)
						{
							IRegion tempRegion = m_compilationUnit.Analyzer.ReaderPoint;
							if (parseInformation.Column > tempRegion.StartColumn || parseInformation.Line > tempRegion.StartLine)
							{
								m_compilationUnit.Analyzer.SetReaderPoint(parseInformation.Line, parseInformation.Column, parseInformation.GetReader().Offset);
							}
						}

						return;
					}

					// After the block's statements the level drops back to 0, and the markup
					// reader moves up to where the lexer stopped if that is further, so markup
					// reading resumes after the code.
					if (m_snippetLevel > 0)
					{
						m_snippetLevel--;
						if (m_compilationUnit.Analyzer != null)
						{
							IRegion tempRegion = m_compilationUnit.Analyzer.ReaderPoint;
							if (tempRegion.StartColumn > parseInformation.Column || tempRegion.StartLine > parseInformation.Line)
							{
								parseInformation.SetReaderPoint(tempRegion.StartLine, tempRegion.StartColumn, tempRegion.EndLine);
							}
						}
					}
				}
				else if (tag.RunAtServer)
				{
					ServerControlTag aspNetTag = tag as ServerControlTag;
					if (aspNetTag != null)
					{
						// Picks the namespace for a server control. Example: <asp:Button> with no
						// registered asp prefix finds no Register tags, keeps the default
						// namespace and gets FullTypeName "System.Web.UI.WebControls.Button". One
						// Register tag supplies its Namespace, or an empty name for a Src
						// registration. Several matches or no prefix give an empty name, and then
						// FullTypeName is left unset.
						string namespaceName = "System.Web.UI.WebControls";
						string tagNameName = aspNetTag.TypeName;

						if (tagNameName.Length == 0)
						{
							tagNameName = aspNetTag.ReturnTypeDeclarationIdentifier.Name;
						}
						
						if (aspNetTag.TagPrefix != null && aspNetTag.TagPrefix.Length > 0)
						{
							ITag[] tempTags = GetTagsFromTypes(aspNetTag.TagPrefix.ToLower(), registers);
							if (tempTags != null && tempTags.Length > 0)
							{
								if (tempTags.Length == 1)
								{
									ITag tempTag = tempTags[0];
									ITagAttribute namespaceAttribute = tempTag.Attributes["Namespace"];
									if (namespaceAttribute != null)
									{
										namespaceName = namespaceAttribute.Value;
									}
									else
									{
										ITagAttribute srcAttr = tempTag.Attributes["Src"];
										if (srcAttr != null)
										{
											// A control registered by source file is resolved relative to that file.
											namespaceName = "";
										}
									}
										
									aspNetTag.RegisterTags = tempTags;

									// A control registered with a tag name or outside the standard
									// web controls namespace is a user control.
									ITagAttribute trAttribute = tempTag.Attributes["TagName"];
									if (trAttribute != null || String.Compare(namespaceName, "System.Web.UI.WebControls", StringComparison.OrdinalIgnoreCase) != 0)
									{
										aspNetTag.IsUserControl = true;
									}
								}
								else
								{
									aspNetTag.RegisterTags = tempTags;
									namespaceName = "";
								}
							}
						}
						else
						{
							namespaceName = "";
						}

						// A user control keeps its own TypeName as its full name instead of
						// joining it with the namespace.
						if (namespaceName.Length > 0)
						{
							if (!aspNetTag.IsUserControl)
							{
								aspNetTag.FullTypeName = namespaceName + "." + tagNameName;
							}
							else
							{
								aspNetTag.FullTypeName = aspNetTag.TypeName;
							}
						}
					}
					else if (tag.Type == ScriptTag && aspClass != null)
					{
						// An inline script block without src is parsed as members of the page
						// class by a fresh lexer at the markup position; a script tag with src is
						// only recorded.
						ITagAttribute attribute = tag.Attributes["src"];
						if (attribute == null)
						{
							ProjectLanguage scriptLanguage = projectLanguage;
							if (scriptLanguage == ProjectLanguage.CSharp ||
								scriptLanguage == ProjectLanguage.VisualBasic)
							{
								IReader nextReader = parseInformation.GetReader();
								int nextColumn = parseInformation.Column;
								int nextLine = parseInformation.Line;

								IAnalyzer nextAnalyzer = null;
								bool savedDirectiveMode = false;

								if (scriptLanguage == ProjectLanguage.CSharp)
								{
									nextAnalyzer = new PreprocessingLexer(nextReader);
								}
								else if (scriptLanguage == ProjectLanguage.VisualBasic)
								{
									nextAnalyzer = new PreprocessingLexer2(nextReader);
								}

								nextAnalyzer.SetReaderPoint(nextLine, nextColumn, nextReader.Offset);
								ITypeDeclaration classInterface = aspClass.CurrentTypeDeclaration;
								INamespaceDeclaration namespaceDeclaration = classInterface.NamespaceDeclaration;

								// Inside a code block, the mode flag read from the current
								// analyzer is saved, and after the members are parsed it is
								// written back to the unit's analyzer.
								if (m_snippetLevel > 0)
								{
									if (compilationUnit.Analyzer != null)
									{
										if (scriptLanguage == ProjectLanguage.VisualBasic)
											savedDirectiveMode = ((PreprocessingLexer2)compilationUnit.Analyzer).AspMode;
										else if (scriptLanguage == ProjectLanguage.CSharp)
											savedDirectiveMode = ((PreprocessingLexer)compilationUnit.Analyzer).AspDirectiveMode;
									}
									
									compilationUnit.SetAnalyzer(nextAnalyzer);

									ParseScriptBlockMembers(projectLanguage, compilationUnit, aspClass, namespaceDeclaration);

									if (scriptLanguage == ProjectLanguage.VisualBasic)
										((PreprocessingLexer2)compilationUnit.Analyzer).AspMode = savedDirectiveMode;
									else if (scriptLanguage == ProjectLanguage.CSharp)
										((PreprocessingLexer)compilationUnit.Analyzer).AspDirectiveMode = savedDirectiveMode;
								}
								else
								{
									compilationUnit.SetAnalyzer(nextAnalyzer);

									ParseScriptBlockMembers(projectLanguage, compilationUnit, aspClass, namespaceDeclaration);
								}

								// The markup parser resumes at the lexer's final line and column,
								// so the script body is not read again as markup.
								IRegion parserRegion = nextAnalyzer.ReaderPoint;

								parseInformation.Column = parserRegion.StartColumn;
								parseInformation.Line = parserRegion.StartLine;
							}
						}
					}

					// Every run-at-server tag is kept, script tags included; ProcessTreeWatch
					// later keeps only the ServerControlTag entries.
					serverTags.Add(tag);
				}
				else if (tag.Type == HtmlCommentTag)
				{
					m_compilationUnit.HtmlComments.Add(new CommentBase(m_compilationUnit, tag.Region));
				}
				else if (tag.Type == AspNetCommentTag)
				{
					m_compilationUnit.AspNetComments.Add(new CommentBase(m_compilationUnit, tag.Region));
				}

				// Tags of any type that carry code blocks are collected for code analysis.
				if (tag.CodeBlocks != null)
				{
					if (tag.CodeBlocks.Count > 0)
					{
						codeBlockTags.Add(tag);
					}
				}

				tag = parseInformation.ReadNextTag();
			}

			// When the nested walk reaches end of file, the lexer is moved up to the markup
			// position if that is further.
			if (m_compilationUnit.Analyzer != null && m_snippetLevel > 0)
			{
				IRegion tempRegion = m_compilationUnit.Analyzer.ReaderPoint;
				if (parseInformation.Column > tempRegion.StartColumn || parseInformation.Line > tempRegion.StartLine)
				{
					m_compilationUnit.Analyzer.SetReaderPoint(parseInformation.Line, parseInformation.Column, parseInformation.GetReader().Offset);
				}
			}
		}

		/// <summary>
		/// Region of the markup parser's current tag; valid only during a parse, since
		/// m_parseInformation is null otherwise.
		/// </summary>
		internal IRegion GetCurrentRegion()
		{
			return m_parseInformation.Tag.Region;
		}

		/// <summary>
		/// First pass over the file. Directives are recorded through ProcessServerTag, and comments
		/// are buffered because the compilation unit does not exist yet. A webhandler or webservice
		/// directive ends the pass at once, leaving the reader at the code after it. Any other tag
		/// ends the pass when Html is not requested, so it stays current for ProcessTag; with Html
		/// requested the pass runs to end of file.
		/// </summary>
		private void LoadTagsFile(IProjectFile projectFile, MarkupParser parseInformation, TagListDictionary registers, TagCollection imports, TagCollection types, Languages languages)
		{
			ITag tag = null;
			
			while ((tag = parseInformation.ReadNextTag()).Type != EndOfFileTag)
			{
				if (tag.Type == DirectiveTag)
				{
					ProcessServerTag(projectFile, parseInformation, tag, registers, imports, types);
					if (tag.Name == "webhandler" || 
						tag.Name == "webservice")
					{
						break;
					}
				}
				else if (tag.Type == HtmlCommentTag || tag.Type == AspNetCommentTag)
				{
					// Comments are added to the compilation unit once it exists.
					m_aspComments.Add(tag);
				}
				else
				{
					if ((languages & Languages.Html) != Languages.Html)
					    break;

					// Element filter: content, doctype, code block, expression and end tags are
					// left out. So is an HTML element whose attribute collection exists but is
					// empty; every other tag goes into projectFile.Tags.
					if (tag.Type != HtmlCommentTag)
						if (tag.Type != AspNetCommentTag)
							if (tag.Type != HtmlContentTag)
								if (tag.Type != DocumentTypeTag)
									if (tag.Type != DirectiveTag)
										if (tag.Type != CodeBlockTag)
											if (tag.Type != ExpressionTag)
												if (tag.Type != EndOfFileTag)
													if (tag.Type != EndTag)
														if (tag.Type != HtmlElementTag || (tag.Attributes == null || tag.Attributes.Count != 0))
															projectFile.Tags.Add(tag);
				}
			}
		}

		/// <summary>
		/// Records one directive. A nameless directive gets the default name for the file extension
		/// unless a Page, Master, Control or Application directive is already known, and its
		/// language attribute (c#, cs, csharp, vb or visualbasic, in any case) sets the parse
		/// language. Register goes to registers, Import to imports, WebService and WebHandler to
		/// types plus a CodeWithoutMarkup marker when CodeBehind is absent, and all others to
		/// types.
		/// </summary>
		private void ProcessServerTag(IProjectFile projectFile, MarkupParser parseInformation, ITag tag, TagListDictionary registers, TagCollection imports, TagCollection types)
		{
			// A directive without a name takes the default directive of the file type.
			if (tag.Name.Length == 0)
			{
				ITag tagPage = types.FindTagByNames(new string[] { "Page", "Master", "Control", "Application" });
				if (tagPage == null)
				{
					String temporaryFilename = GetDefaultDirectiveName(projectFile.FullName);
					if (temporaryFilename.Length > 0)
					{
						MarkupTag aspServerTag = tag as MarkupTag;
						if (aspServerTag != null)
						{
							aspServerTag.SetName(temporaryFilename);

							ITagAttribute tagLanguage = tag.Attributes["language"];
							if (tagLanguage != null)
							{
								if (tagLanguage.Value != null)
								{
									switch (tagLanguage.Value.ToLower())
									{
										case "c#":
										case "cs":
										case "csharp":
											parseInformation.Language = ProjectLanguage.CSharp;
											break;
										case "vb":
										case "visualbasic":
											parseInformation.Language = ProjectLanguage.VisualBasic;
											break;
									}
								}
							}
						}
					}
				}
			}
			
			if (String.Compare(tag.Name, "Register", StringComparison.OrdinalIgnoreCase) == 0)
			{
				if (tag.Attributes != null)
				{
					ITagAttribute tagPrefixAttribute = tag.Attributes["TagPrefix"];
					ITagAttribute namespaceAttribute = tag.Attributes["Namespace"];

					// A Src registration is keyed by prefix and tag name. Example: TagPrefix="UC"
					// TagName="Menu" Src="~/Menu.ascx" gives "uc;Menu".
					if (namespaceAttribute == null)
					{
						ITagAttribute srcAttribute = tag.Attributes["Src"];
						if (srcAttribute != null)
						{
							if (srcAttribute.Value != null)
							{
							    ITagAttribute tagNameAttribute = tag.Attributes["TagName"];
							    if (tagNameAttribute != null)
							    {
							        if (tagNameAttribute.Value != null)
							        {
									    registers.Add(tagPrefixAttribute.Value.ToLower() + ";" + tagNameAttribute.Value, tag);
								    }
							    }
						    }
						}
					}
					else if (tagPrefixAttribute != null)
					{
						if (tagPrefixAttribute.Value != null)
						{
							if (namespaceAttribute.Value != null)
							{
								// A namespace registration is keyed by prefix and namespace, and
								// skipped if that key already exists, for example from the
								// project's default prefixes.
								string result = tagPrefixAttribute.Value.ToLower() + ";" + namespaceAttribute.Value;
								if (!registers.Contains(result))
								{
									registers.Add(result, tag);
								}
							}
						}
					}
				}
			}
			else if (String.Compare(tag.Name, "Import", StringComparison.OrdinalIgnoreCase) == 0)
			{
				imports.Add(tag);
			}
			else if (String.Compare(tag.Name, "WebService", StringComparison.OrdinalIgnoreCase) == 0 ||
		    		 String.Compare(tag.Name, "WebHandler", StringComparison.OrdinalIgnoreCase) == 0)
			{
				types.Add(tag);

				if (tag.Attributes != null)
				{
					ITagAttribute tagAttribute = tag.Attributes["CodeBehind"];
					if (tagAttribute == null)
					{
						registers.Add("CodeWithoutMarkup", tag);
					}
				}
			}
			else
			{
				types.Add(tag);
			}
		}

		/// <summary>
		/// Returns the Register tags whose key has exactly two ';'-separated parts, the first equal
		/// to aspNetTagName, which callers pass lower-cased. The CodeWithoutMarkup key has no
		/// semicolon and is never returned. When the key collection exists but nothing matches, the
		/// result is an empty array, not null.
		/// </summary>
		private ITag[] GetTagsFromTypes(string aspNetTagName, TagListDictionary registers)
		{
			ArrayList foundTags = new ArrayList();

			ICollection tempCollection = registers.Keys;
			if (tempCollection != null)
			{
				foreach (string currentKey in tempCollection)
				{
					string[] tempStringArray = currentKey.Split(new char[] { ';' });

					if (tempStringArray != null && tempStringArray.Length == 2)
					{
						if (tempStringArray[0] == aspNetTagName)
						{
							foundTags.Add(registers[currentKey]);
						}
					}
				}
				
				ITag[] tags = new ITag[foundTags.Count];
				foundTags.CopyTo(tags);
				return tags;
			}
			
			return null;
		}
		
		/// <summary>
		/// tagNameRegisters holds the Import tags and namespaceTagNameRegisters the Register tags,
		/// as CreateParserClass passes them. Each tag with a Namespace attribute, Imports first and
		/// then Registers, adds a using member with identifiers; Src registrations have no
		/// Namespace and add nothing. The directive's region spans from the first to the last
		/// Import tag when both have regions.
		/// </summary>
		private static void AddNamespaceToNamespaceDeclaration(ICompilationUnit compilationUnit, TagCollection tagNameRegisters, TagListDictionary namespaceTagNameRegisters, INamespaceDeclaration namespaceDeclaration)
		{
			IUsing namespaceDeclarationUsing = new UsingDirective(null, compilationUnit, namespaceDeclaration);
			namespaceDeclaration.Using = namespaceDeclarationUsing;

			namespaceDeclarationUsing.Aliases.Add(String.Empty, new UsingMember(namespaceDeclarationUsing, namespaceDeclaration.FullyQualifiedName));

			int tempCount = tagNameRegisters.Count;
			
			for (int ii = 0; ii < tempCount; ii++)
			{
				ITag tempObject = tagNameRegisters[ii];
				ITagAttribute tempObject2 = tempObject.Attributes["Namespace"];
				if (tempObject2 != null)
				{
					string importName = tempObject2.Value;
					IUsingMember tempObject3 = new UsingMember(namespaceDeclarationUsing, importName);

					IdentifierCollection ids = GetIdentifierCollectionFromUsingDeclarations(tempObject3, importName, tempObject2.ValueRegion);
					tempObject3.DeclarationIdentifiers.AddRange(ids);

					namespaceDeclarationUsing.Usings.Add(tempObject3);
				}
			}
			
			if (tempCount > 0)
			{
				if (tagNameRegisters[0] != null)
				{
					if (tagNameRegisters[0].Region != null)
					{
						if (tagNameRegisters[tagNameRegisters.Count - 1] != null)
						{
							if (tagNameRegisters[tagNameRegisters.Count - 1].Region != null)
							{
								IRegion tempRegion = tagNameRegisters[0].Region.Clone();
								tempRegion.EndLine = tagNameRegisters[tagNameRegisters.Count - 1].Region.EndLine;
								tempRegion.EndColumn = tagNameRegisters[tagNameRegisters.Count - 1].Region.EndColumn;
								tempRegion.EndOffset = tagNameRegisters[tagNameRegisters.Count - 1].Region.EndOffset;
								namespaceDeclarationUsing.Region = tempRegion;
							}
						}
					}
				}
			}
			
			for (int tempInt2 = namespaceTagNameRegisters.Count, tempInt3 = 0; tempInt3 < tempInt2; tempInt3++)
			{
				ITag tempObject6 = namespaceTagNameRegisters[tempInt3];
				ITagAttribute tempObject7 = tempObject6.Attributes["Namespace"];
				if (tempObject7 != null)
				{
					string tempObject8 = tempObject7.Value;
					IUsingMember tempObject9 = new UsingMember(namespaceDeclarationUsing, tempObject8);

					IdentifierCollection tempObject10 = GetIdentifierCollectionFromUsingDeclarations(tempObject9, tempObject8, tempObject7.ValueRegion);
					tempObject9.DeclarationIdentifiers.AddRange(tempObject10);

					namespaceDeclarationUsing.Usings.Add(tempObject9);
				}
			}
		}

		/// <summary>
		/// Splits a dotted name into one namespace identifier per part, each carrying its
		/// cumulative name and a region moved past the earlier parts. Example: "System.Web.UI" at
		/// column 10, offset 100 gives System at offsets 100 to 106, System.Web at 107 to 110 and
		/// System.Web.UI at 111 to 113, starting at columns 10, 17 and 21.
		/// </summary>
		private static IdentifierCollection GetIdentifierCollectionFromUsingDeclarations(IUsingMember usingMember, string importName, IRegion importNameRegion)
		{
			IdentifierCollection importIdentifiers = new IdentifierCollection();
			string[] words = importName.Split(new char[] { '.' });
		
			if (words != null)
			{
				if (words.Length > 0)
				{
					string previousNamespace = string.Empty;

					for (int tempInt = words.Length, tempInt2 = 0; tempInt2 < tempInt; tempInt2++)
					{
						string word = words[tempInt2];
						IRegion tempRegion = importNameRegion.Clone();
						int length = previousNamespace.Length == 0 ? 0 : previousNamespace.Length + ".".Length;
						tempRegion.StartColumn = tempRegion.StartColumn + length;
						tempRegion.StartOffset = tempRegion.StartOffset + length;
						tempRegion.EndOffset = tempRegion.StartOffset + word.Length;

						previousNamespace = previousNamespace.Length == 0 ? word : previousNamespace + "." + word;
						ITypeIdentifier tempNamespaceIdentifier = TypeIdentifierFactory.Create(previousNamespace, word, tempRegion, IdentifierType.Namespace, usingMember);
						importIdentifiers.Add(tempNamespaceIdentifier);
					}
				}
			}
			
			return importIdentifiers;
		}
		
		/// <summary>
		/// Keeps only the ServerControlTag entries of serverTags and stores them as the unit's
		/// server tags. For each one it adds a field and one statement per attribute. The unit's
		/// list is replaced even when serverTags is empty.
		/// </summary>
		private void ProcessTreeWatch(
			TagCollection serverTags,
			ICompilationUnit compilationUnit, 
			ProjectLanguage projectLanguage, 
			IClass aspNetClass, 
			IProjectFile projectFile, 
			TagCollection types,
			IMethod method)
		{
			if (serverTags != null)
			{
				TagCollection newUnitServerTags = new TagCollection();
				int tempCount = serverTags.Count;

				if (tempCount > 0)
				{
					for (int tempInt5 = 0; tempInt5 < tempCount; tempInt5++)
					{
						ITag tempTag = serverTags[tempInt5];
						ServerControlTag tempObject = tempTag as ServerControlTag;
						if (tempObject != null)
						{
							newUnitServerTags.Add(tempTag);
							AddServerControlField(tempObject, compilationUnit, projectLanguage, aspNetClass, projectFile, types);
							ProcessServerControlAttributes(tempObject, compilationUnit, projectLanguage, aspNetClass, method);
						}
					}
				}
				compilationUnit.ServerTags = newUnitServerTags;
			}
		}

		/// <summary>
		/// Adds a protected WithEvents field named by the control ID and typed by FullTypeName,
		/// with the control's type identifier as the type's declaration identifier. A type name of
		/// asp:contentplaceholder, in any case, gets no field.
		/// </summary>
		private static void AddServerControlField(
			ServerControlTag tempObject,
			ICompilationUnit compilationUnit,
			ProjectLanguage projectLanguage,
			IClass aspNetClass,
			IProjectFile projectFile,
			TagCollection types)
		{
			string instancePointer = tempObject.ControlID;
			string instanceTypeName = tempObject.FullTypeName;
			IRegion tempIdRegion = tempObject.Region;
			
			IField field = null;
			IReturnType rt = null;
			
			IdentifierCollection fieldDeclarationIdentifiers = new IdentifierCollection();
			
			fieldDeclarationIdentifiers.Add(tempObject.ReturnTypeDeclarationIdentifier);
			
			if (projectLanguage == ProjectLanguage.CSharp)
			{
				rt = new ReturnTypeParser(instanceTypeName);

				if (fieldDeclarationIdentifiers != null)
				{
					fieldDeclarationIdentifiers.SetIdentifierParent(rt);
					fieldDeclarationIdentifiers.SetIdentifierType(IdentifierType.Type);
					rt.DeclarationIdentifiers.AddRange(fieldDeclarationIdentifiers);
				}

				IdentifierCollection fieldIds = new IdentifierCollection();
				fieldIds.Add(tempObject.DeclarationIdentifier);

				if (instanceTypeName.ToLower() != "asp:contentplaceholder")
				{
					field = new ParsedField(compilationUnit, tempIdRegion, aspNetClass, null, MemberModifiers.Protected | MemberModifiers.WithEvents, null, rt, instancePointer, fieldIds);
					aspNetClass.Fields.Add(field);
					((IClassInterface)aspNetClass).InnerMembers.Add((IMember)field);
					compilationUnit.TypeMembersTable.Add(field);
					return;
				}
			}
			else if (projectLanguage == ProjectLanguage.VisualBasic)
			{
				rt = new TypeReference(instanceTypeName);

				if (fieldDeclarationIdentifiers != null)
				{
					fieldDeclarationIdentifiers.SetIdentifierParent(rt);
					fieldDeclarationIdentifiers.SetIdentifierType(IdentifierType.Type);
					rt.DeclarationIdentifiers.AddRange(fieldDeclarationIdentifiers);
				}

				IdentifierCollection fieldIds = new IdentifierCollection();
				fieldIds.Add(tempObject.DeclarationIdentifier);

				if (instanceTypeName.ToLower() != "asp:contentplaceholder")
				{
					field = new FieldDeclaration2(compilationUnit, tempIdRegion, (IType)aspNetClass, (AttributeSectionCollection)null, MemberModifiers.Protected | MemberModifiers.WithEvents, (IRegion)null, rt, instancePointer, fieldIds);
					aspNetClass.Fields.Add(field);
					((IClassInterface)aspNetClass).InnerMembers.Add((IMember)field);
					compilationUnit.TypeMembersTable.Add(field);
				}
			}
		}
		
		private static void ProcessCodeAnalysis(TagCollection codeBlockTags, ICompilationUnit compilationUnit, ProjectLanguage projectLanguage, IClass aspNetClass, IProjectFile projectFile)
		{
		}

		/// <summary>
		/// True for any non-empty name containing a dot: "Site.Home" is full, "Home" is not.
		/// </summary>
		private static bool CheckIsFullTypeName(string typeName)
		{
			if (typeName == null || typeName.Length == 0)
			{
				return false;
			}

			if (typeName.LastIndexOf('.') >= 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adds baseTypeName as a base type of both the declaration and the class. When its region
		/// is known, the name is re-lexed at that region, so the declaration gets its base
		/// identifiers and the base type takes the last qualified name.
		/// </summary>
		private static void AddBaseTypesForClass(
			ICompilationUnit compilationUnit,
			ProjectLanguage projectLanguage,
			string baseTypeName,
			IRegion region,
			ITypeDeclaration typeDeclaration,
			IClassBase aspNetClass)
		{
			IReturnType baseType = null;

			if (projectLanguage == ProjectLanguage.CSharp)
			{
				baseType = new ReturnTypeParser(baseTypeName);
			}
			else if (projectLanguage == ProjectLanguage.VisualBasic)
			{
				baseType = new TypeReference(baseTypeName);
			}

			IdentifierCollectionList ids = null;
			if (region != null)
			{
				ids = GetAspNetBases(compilationUnit, region, baseTypeName, projectLanguage, baseType, typeDeclaration);
				if (ids != null)
				{
					if (ids.Count > 0)
					{
						typeDeclaration.BaseIdentifiers.AddRange(ids);
						baseType.DeclarationIdentifiers = ids.LastItem;
					}
				}
			}

			typeDeclaration.BaseTypes.Add(baseType);
			aspNetClass.BaseTypes.Add(baseType);
		}

		/// <summary>
		/// Lets the language's class parser read the members of a script block into the page class.
		/// </summary>
		private void ParseScriptBlockMembers(ProjectLanguage projectLanguage, ICompilationUnit compilationUnit, IClassInterface aspClass, INamespaceDeclaration namespaceDeclaration)
		{
			if (projectLanguage == ProjectLanguage.CSharp)
			{
				ClassDeclaration2.SkipUntilMember(compilationUnit, aspClass, namespaceDeclaration);
				return;
			}

			if (projectLanguage == ProjectLanguage.VisualBasic)
			{
				ClassDeclarationParser.SkipToNextMemberStart(compilationUnit, aspClass, namespaceDeclaration);
			}
		}

		/// <summary>
		/// Maps a file extension, in any case, to the name used for a nameless directive: aspx
		/// gives page, ascx gives control, asax gives application and master gives master. Any
		/// other extension, or no dot, gives an empty name, and the directive is then not renamed.
		/// </summary>
		private string GetDefaultDirectiveName(string fileName)
		{
			string directiveName = "";
			int lastIndexOfPeriod = fileName.LastIndexOf('.');
			if (lastIndexOfPeriod >= 0)
			{
				switch (fileName.Substring(lastIndexOfPeriod + 1).ToLower())
				{
					case "aspx":
						directiveName = "page";
						break;
					case "ascx":
						directiveName = "control";
						break;
					case "asax":
						directiveName = "application";
						break;
					case "master":
						directiveName = "master";
						break;
				}
			}

			return directiveName;
		}

		/// <summary>
		/// Creates the partial constructor-like method that holds the statements of the page, with
		/// an empty block of the language's type. It registers the method with the class and with
		/// the unit's member table, and returns null for a language other than C# or Visual Basic.
		/// </summary>
		private IMethod CreateTypeMethod(ProjectLanguage projectLanguage, ICompilationUnit compilationUnit, IClassInterface aspNetClass)
		{
			IMethod aspClassInitMethodImplementation = null;
			IBlock codeBlock = null;

			// The method that holds the statements of the page.
			if (projectLanguage == ProjectLanguage.CSharp)
			{
				aspClassInitMethodImplementation = new ConstructorDeclaration(RegionFactory.CreateRegion(-1, -1, -1, -1, -1, -1), aspNetClass, compilationUnit, null, MemberModifiers.Partial, null);
				codeBlock = new BlockParser(aspClassInitMethodImplementation, compilationUnit);
			}
			else if (projectLanguage == ProjectLanguage.VisualBasic)
			{
				aspClassInitMethodImplementation = new ConstructorParser(RegionFactory.CreateRegion(-1, -1, -1, -1, -1, -1), aspNetClass, compilationUnit, null, MemberModifiers.Partial, null);
				codeBlock = new BlockParser3(aspClassInitMethodImplementation, compilationUnit);
			}
			
			if (aspClassInitMethodImplementation != null)
			{
				aspClassInitMethodImplementation.Block = codeBlock;
				aspNetClass.Methods.Add(aspClassInitMethodImplementation);
				aspNetClass.InnerMembers.Add(aspClassInitMethodImplementation);
				compilationUnit.TypeMembersTable.Add(aspClassInitMethodImplementation);
			}
			
			return aspClassInitMethodImplementation;
		}

		/// <summary>
		/// Adds a statement for each attribute of a server control, except runat and id.
		/// </summary>
		private void ProcessServerControlAttributes(
			ServerControlTag aspNetTag,
			ICompilationUnit compilationUnit,
			ProjectLanguage projectLanguage,
			IClass aspNetClass,
			IMethod method)
		{
			// Attribute names are compared ignoring case. A literal value becomes an assignment
			// and a value starting with <% becomes a bare reference. Example: id="btnSave"
			// Text="Save" gives btnSave.Text = Save, while Text="<%# Title %>" gives the reference
			// btnSave.Text.
			if (aspNetTag.Attributes != null)
			{
				TagAttributeCollection attributes = aspNetTag.Attributes;
				int tempCount = attributes.Count;
				if (tempCount > 0)
				{
					string instancePointer = aspNetTag.ControlID;
					string attributeName = string.Empty;
					for (int i = 0; i < tempCount; i++)
					{
						ITagAttribute attribute = attributes[i];
						attributeName = attribute.Name;
						if (String.Compare(attributeName, "runat", true) != 0)
						{
							if (String.Compare(attributeName, "id", true) != 0)
							{
								if (IsLiteralValue(attribute.Value))
								{
									CreateSetDynamicAttributeToMethodInvocationStatement(projectLanguage, compilationUnit, method, instancePointer, attribute);
								}
								else
								{
									CreateAttributeReferenceStatement(projectLanguage, compilationUnit, method, instancePointer, attribute);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Create the expression that references an attribute of a control.
		/// </summary>
		private IExpression CreateFullIdentifierExpressionFromString(
			IExpression expression,
			string instancePointer,
			ITagAttribute attribute,
			IMethod method)
		{
			// Builds Expression, then Primary, then MemberAccess holding the attribute name, then
			// Identifier holding the control ID. Each node is a clone of the given expression with
			// its ExpressionType changed. Example: control btnSave with attribute Text gives
			// btnSave.Text. Returns null when the attribute has no name or no name region.
			IExpression identifierExpression = null;
			IExpression memberExpression = null;
			IExpression primaryExpression = null;
			IExpression resultExpression = null;
			IIdentifier identifier = null;

			if (attribute.Name != null)
			{
				if (attribute.Name.Length > 0)
				{
					if (attribute.NameRegion != null)
					{
						identifierExpression = (IExpression)expression.Clone();
						identifierExpression.ExpressionType = ExpressionType.IdentifierExpression;
						identifier = IdentifierFactory.CreateIdentifier(instancePointer, RegionFactory.CreateRegion(-1, -1, -1, -1, -1, -1), identifierExpression, IdentifierType.Undefined);
						identifierExpression.Identifiers.Add(identifier);

						memberExpression = (IExpression)expression.Clone();
						memberExpression.ExpressionType = ExpressionType.MemberAccess;
						identifier = IdentifierFactory.CreateIdentifier(attribute.Name, attribute.NameRegion, memberExpression, IdentifierType.Undefined);
						memberExpression.Identifiers.Add(identifier);

						identifierExpression.Parent = memberExpression;
						memberExpression.InnerExpressions.Add(identifierExpression);

						primaryExpression = (IExpression)expression.Clone();
						primaryExpression.ExpressionType = ExpressionType.Primary;
						memberExpression.Parent = primaryExpression;
						primaryExpression.InnerExpressions.Add(memberExpression);

						resultExpression = (IExpression)expression.Clone();
						resultExpression.ExpressionType = ExpressionType.Expression;
						primaryExpression.Parent = resultExpression;
						resultExpression.InnerExpressions.Add(primaryExpression);
					}
				}
			}

			return resultExpression;
		}

		/// <summary>
		/// Create a statement that references an attribute whose value is a runtime expression.
		/// </summary>
		private void CreateAttributeReferenceStatement(
			ProjectLanguage projectLanguage,
			ICompilationUnit compilationUnit,
			IMethod method,
			string instancePointer,
			ITagAttribute attribute)
		{
			// Creates a control statement holding the reference expression for an attribute whose
			// value is a server expression. The statement is added to the method's block even when
			// no expression could be built.
			IStatement statement = null;
			IExpression statementExpression = null;

			if (projectLanguage == ProjectLanguage.CSharp)
			{
				statement = new ParsedStatement(method, compilationUnit, null);
				statementExpression = new ExpressionNode3(compilationUnit, statement);
			}
			else if (projectLanguage == ProjectLanguage.VisualBasic)
			{
				statement = new StatementParser(method, compilationUnit, null);
				statementExpression = new ExpressionNode2(compilationUnit, statement);
			}

			if (statement != null && statementExpression != null)
			{
				statement.StatementType = StatementType.Control;
				statementExpression.Region = attribute.NameRegion;

				IExpression expression = CreateFullIdentifierExpressionFromString(statementExpression, instancePointer, attribute, method);

				if (expression != null)
				{
					expression.Parent = statement;
					statement.Expressions.Add(expression);
				}

				method.Block.Statements.Add(statement);
			}
		}

		/// <summary>
		/// Create the expression for the literal value of an attribute.
		/// </summary>
		private IExpression CreateLinkAttributeToMethodInvocationExpression(IExpression expression, 
			ITagAttribute attribute, 
			IMethod method)
		{
			// Builds Expression, then Primary, then Identifier for the attribute's value, placed
			// at the value's region. Returns null for a null or empty value or a missing value
			// region.
			IExpression toCreateAssignAttributeValueToIndentifierExpression = null;
			IExpression toCreateAssignAttributeValueToLiteralExpression = null;
			IExpression toCreateAssignAttributeValueExpression = null;
			IIdentifier identifier = null;

			if (attribute.Value != null)
			{
				if (attribute.Value.Length > 0)
				{
					if (attribute.ValueRegion != null)
					{
						// The seed is cloned first, so setting its region leaves the caller's
						// expression unchanged.
						expression = (IExpression)expression.Clone();
						expression.Region = attribute.ValueRegion;
						
						toCreateAssignAttributeValueToIndentifierExpression = (IExpression)expression.Clone();
						toCreateAssignAttributeValueToIndentifierExpression.ExpressionType = ExpressionType.IdentifierExpression;
						
						identifier = IdentifierFactory.CreateIdentifier(attribute.Value, attribute.ValueRegion, 
								toCreateAssignAttributeValueToIndentifierExpression, IdentifierType.Undefined);
						
						toCreateAssignAttributeValueToIndentifierExpression.Identifiers.Add(identifier);
						
						toCreateAssignAttributeValueToLiteralExpression = (IExpression)expression.Clone();
						toCreateAssignAttributeValueToLiteralExpression.ExpressionType = ExpressionType.Primary;
						
						toCreateAssignAttributeValueToIndentifierExpression.Parent = 
							toCreateAssignAttributeValueToLiteralExpression;
						
						toCreateAssignAttributeValueToLiteralExpression.InnerExpressions.Add(
							toCreateAssignAttributeValueToIndentifierExpression);

						toCreateAssignAttributeValueExpression = (IExpression)expression.Clone();
						toCreateAssignAttributeValueExpression.ExpressionType = ExpressionType.Expression;
						
						toCreateAssignAttributeValueToLiteralExpression.Parent = 
							toCreateAssignAttributeValueExpression;
						
						toCreateAssignAttributeValueExpression.InnerExpressions.Add(toCreateAssignAttributeValueToLiteralExpression);
					}
				}
			}
			
			return toCreateAssignAttributeValueExpression;
		}
		
		/// <summary>
		/// Create an assign statement between the control attribute and its literal value.
		/// </summary>
		private void CreateSetDynamicAttributeToMethodInvocationStatement(
			ProjectLanguage projectLanguage,
			ICompilationUnit compilationUnit,
			IMethod method,
			string instancePointer,
			ITagAttribute attribute)
		{
			// Creates an expression statement whose assignment has the control member as its first
			// inner expression and the literal value as its second. The assignment is built only
			// when both sides exist, but the statement is always added to the method's block.
			IStatement methodInvocationStatement = null;
			IExpression methodInvocationStatementExpression = null;
					
			if (projectLanguage == ProjectLanguage.CSharp)
			{
				methodInvocationStatement = new ParsedStatement(method, compilationUnit, null);
				methodInvocationStatementExpression = new ExpressionNode3(compilationUnit, methodInvocationStatement);
			}
			else if (projectLanguage == ProjectLanguage.VisualBasic)
			{
				methodInvocationStatement = new StatementParser(method, compilationUnit, null);
				methodInvocationStatementExpression = new ExpressionNode2(compilationUnit, methodInvocationStatement);
			}
				
			if (methodInvocationStatement != null && methodInvocationStatementExpression != null)
			{
				methodInvocationStatement.StatementType = StatementType.Expression;

				methodInvocationStatementExpression.Region = attribute.NameRegion;
				
				IExpression toCreateAssignAttributeValueExpression = CreateFullIdentifierExpressionFromString(methodInvocationStatementExpression, instancePointer, attribute, method);
				
				if (toCreateAssignAttributeValueExpression != null)
				{
					IExpression toCreateAssignAttributeValueToLiteralExpressionForIClass = CreateLinkAttributeToMethodInvocationExpression(methodInvocationStatementExpression, attribute, method);

					if (toCreateAssignAttributeValueToLiteralExpressionForIClass != null)
					{
						// The target is added before the value, so the first inner expression is
						// the left side of the assignment.
						IExpression assignExpressionToTarget = (IExpression)methodInvocationStatementExpression.Clone();

						assignExpressionToTarget.ExpressionType = ExpressionType.Assignment;
						
						toCreateAssignAttributeValueExpression.Parent = assignExpressionToTarget;
						assignExpressionToTarget.InnerExpressions.Add(toCreateAssignAttributeValueExpression);
						
						toCreateAssignAttributeValueToLiteralExpressionForIClass.Parent = assignExpressionToTarget;
						assignExpressionToTarget.InnerExpressions.Add(toCreateAssignAttributeValueToLiteralExpressionForIClass);
						
						assignExpressionToTarget.Parent = methodInvocationStatement;
						methodInvocationStatement.Expressions.Add(assignExpressionToTarget);
					}
				}

				method.Block.Statements.Add(methodInvocationStatement);
			}
		}

		/// <summary>
		/// A value is literal unless it is longer than two characters and starts with "&lt;%".
		/// Example: "&lt;%# Eval("X") %&gt;" is not literal, while "Save" and a bare "&lt;%" are.
		/// Null counts as non-literal, so a null value gets a reference statement.
		/// </summary>
		private bool IsLiteralValue(string value)
		{
			bool isLiteral = false;
			
			if (value != null)
			{
				if (value.Length > 2 && value[0] == '<' && value[1] == '%')
				{
					return false;
				}

				isLiteral = true;
			}

			return isLiteral;
		}

		#endregion
	}
}
