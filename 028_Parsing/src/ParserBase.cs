namespace Parsing {
	using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
	using System.Text;
    using System.Windows.Forms;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    /// <summary>
    /// Represents a generic CodeObjectModel-Parser.
    /// </summary>
    internal abstract class ParserBase : ICompilationUnit, ICompilationUnitBase {
		#region Fields

		private AttributeSectionCollection globalAttributes;
		protected AttributeSectionCollection assemblyAttributes;
		protected NamespaceDeclarationCollection namespaceDeclarations = new NamespaceDeclarationCollection();
		private NamespaceUsingDirectivesDictionary usingDirectives = null;

        protected MemberCollectionDictionary typeMembersTable = new MemberCollectionDictionary();
        protected ClassBaseCollection typesTable = new ClassBaseCollection();

        /// <summary>
        /// Set to true only by the ErrorsDuringCompile setter and by SetErrorFlag. It is never
        /// reset in this class.
        /// </summary>
        protected bool ErrorsDuringCompile2;

        protected IProjectFile projectFile;

		protected Stack withExpressions;

		protected IAnalyzer analyzer;
		protected IParser parser;
		/// <summary>
		/// The parser service is looked up once, when the object is created. Cleanup, Deserialize
		/// and ReleaseParserResources read its Optimization setting.
		/// </summary>
		protected IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

		protected ITokenList tokenList;

        protected IProject project;

        protected IHandledExceptionService handledExceptionService;

        protected IRegion compilationOptionsRegion;
		/// <summary>
		/// The collections below are created on first use by their properties. Before that, and
		/// after Cleanup, they may be null.
		/// </summary>
		LiteralCollection literals;
		PPRegionCollection pPRegions;
        Hashtable defineConstants = null;

        protected ProjectLanguage language;
        protected string xamlValidationMessage;

        CommentCollection miscComments = null;
        CommentCollection xmlComments = null;
        CommentCollection htmlComments = null;
        CommentCollection aspNetComments = null;

        TagCollection serverTags = null;
        TagAttributeCollection aspNetPageSpecificAttributes = null;

        bool collectTokens = false;
        TokenCollection tokens = null;
		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of <see cref="ParserBase">ParserBase</see>.
		/// </summary>
		protected ParserBase() {
		}
        #endregion

        #region Properties

        /// <summary>
        /// The language of the project being parsed
        /// </summary>
        public ProjectLanguage Language {
            get {
                return this.language;
            }
        }

        /// <summary>
        /// Returns the preprocessor regions found in the source code
        /// </summary>
		public PPRegionCollection PPRegions {
			get {
				if (pPRegions == null) {
                    pPRegions = new PPRegionCollection();
				}
				return pPRegions;
			}
		}

        /// <summary>
        /// Returns the literals found in the source code
        /// </summary>
		public LiteralCollection Literals {
			get {
				if (literals == null) {
                    literals = new LiteralCollection();
				}
				return literals;
			}
		}

        /// <summary>
        /// Returns the region of the source code where compilation options
        /// are contained (like VB.NET imports or option statements)
        /// </summary>
        public IRegion CompilationOptionsRegion {
            get {
                return compilationOptionsRegion;
            }
        }

        /// <summary>
        /// Returns the server tags (XML format like) found in the source code
        /// </summary>
        public TagCollection ServerTags {
            get {
                if(serverTags == null) {
                    serverTags = new TagCollection();
                }
                return serverTags;
            }
            set {
                serverTags = value;
            }
        }
        #region ASP.NET Parser
        /// <summary>
        /// Returns the Asp.Net aspect parser ( .aspx, .ascx or .asmx files )
        /// </summary>
        public IParser GetParser() {
            return this.parser;
        }

        /// <summary>
        /// Sets the Asp.Net aspect parser ( .aspx, .ascx or .asmx files )
        /// </summary>
        /// <param name="parser">The new parser</param>
        public void SetParser(IParser parser) {
            this.parser = parser;
        }
        #endregion

        /// <summary>
        /// Returns the define constants found in the source code
        /// </summary>
        public Hashtable DefineConstants {
            get {
                if(defineConstants == null) {
                    // Constant names are matched without regard to case, so different spellings of
                    // the same name share one entry.
                    defineConstants = new Hashtable(StringComparer.OrdinalIgnoreCase);
                }
                return defineConstants;
            }
        }

        /// <summary>
        /// The token list collected for the analized source code
        /// </summary>
		public ITokenList TokenList {
			get {
				return tokenList;
			}
		}

        /// <summary>
        /// A wrapper around the project file
        /// </summary>
		public IProject Project {
			get {
				return this.project;
			}
		}

        /// <summary>
        /// A collection of the member declarations
        /// </summary>
		public virtual MemberCollectionDictionary TypeMembersTable {
			get {
				return typeMembersTable;
			}
		}

        /// <summary>
        /// A collection of the types found in the source code
        /// </summary>
        public virtual ClassBaseCollection TypesTable {
            get {
                return typesTable;
            }
        }

        /// <summary>
        /// A collection of the using/imports statements found in the code
        /// </summary>
		public virtual NamespaceUsingDirectivesDictionary UsingDirectives {
			get {
				if (usingDirectives == null) {
					usingDirectives = new NamespaceUsingDirectivesDictionary();
				}
				return this.usingDirectives;
			}
		}

        /// <summary>
        /// Returns the info about the project file
        /// </summary>
		public virtual IProjectFile ProjectFile {
			get {
				return projectFile;
			}
		}

        /// <summary>
        /// Returns a collection of the namespace declarations
        /// </summary>
		public virtual NamespaceDeclarationCollection NamespaceDeclarations {
			get {
				return namespaceDeclarations;
			}
		}

        /// <summary>
        /// True if there were errors while compiling the code
        /// </summary>
		public bool ErrorsDuringCompile {
			get {
				return this.ErrorsDuringCompile2;
			}
			set {
				this.ErrorsDuringCompile2 = true;
			}
		}

        /// <summary>
        /// A message created by XAML validation
        /// </summary>
        public string XamlValidationMessage
        {
            get
            {
                return this.xamlValidationMessage;
            }
            set
            {
                this.xamlValidationMessage = value;
            }
        }

        /// <summary>
        /// A collection of the attributes used in the code file, but outside of types and members
        /// </summary>
		public virtual AttributeSectionCollection GlobalAttributes {
			get {
				if (globalAttributes == null) {
					globalAttributes = new AttributeSectionCollection();
				}
				return globalAttributes;
			}
		}

        /// <summary>
        /// Returns a collection of the attributes specifying to what assembly the source code belongs
        /// </summary>
        public AttributeSectionCollection AssemblyAttributes {
			get {
				return assemblyAttributes;
			}
		}

        /// <summary>
        /// The token being processed during parser's steps
        /// </summary>
		public IToken NextToken {
			get {
                // Lookup(0) is the token not yet consumed. Both properties return null once the
                // token list has been released.
                return tokenList != null ? tokenList.Lookup(0) : null;
			}
        }

        /// <summary>
        /// The current token
        /// </summary>
        public IToken CurrentToken {
            get {
                // Lookup(-1) is the token consumed most recently.
                return tokenList != null ? tokenList.Lookup(-1) : null;
            }
        }

        /// <summary>
        /// The code file analyzer
        /// </summary>
		public IAnalyzer Analyzer {
			get {
				return this.analyzer;
			}
		}

        /// <summary>
        /// Returns regular (non-xml) comments found in the code file
        /// </summary>
        public CommentCollection MiscComments {
            get {
                if(miscComments == null) {
                    miscComments = new CommentCollection();
                }
                return miscComments;
            }
        }

        /// <summary>
        /// Returns the comments specific to a code element
        /// </summary>
        /// <param name="codeElement">The code element to return its comments</param>
        /// <returns>A comment collection</returns>
        public CommentCollection GetComment(object codeElement) {
            // The property creates the collection on first use, so the null branch below is never
            // taken. Searching by parent returns only the comments attached to that element.
            CommentCollection miscComments = this.MiscComments;
            if (miscComments != null) {
                return miscComments.SearchByParent(codeElement);
            }
            return null;
        }


        /// <summary>
        /// Returns the comments in an XML format
        /// </summary>
        public CommentCollection XmlComments {
            get {
                if(xmlComments == null) {
                    xmlComments = new CommentCollection();
                }
                return xmlComments;
            }
        }

        /// <summary>
        /// Returns the XML comments for a specific code element
        /// </summary>
        /// <param name="codeElement">The code element to return its comments</param>
        /// <returns>A comment collection</returns>
        public CommentCollection GetXmlComment(object codeElement) {
            CommentCollection xmlComments = this.XmlComments;
            if (xmlComments != null) {
                return xmlComments.SearchByParent(codeElement);
            }
            return null;
        }

        /// <summary>
        /// The HTML code comments
        /// </summary>
        public CommentCollection HtmlComments {
            get {
                if (htmlComments == null) {
                    htmlComments = new CommentCollection();
                }
                return htmlComments;
            }
        }
        /// <summary>
        /// The comments found in an Asp.Net page
        /// </summary>
        public CommentCollection AspNetComments {
            get {
                if (aspNetComments == null) {
                    aspNetComments = new CommentCollection();
                }
                return aspNetComments;
            }
        }

        /// <summary>
        /// Returns the handled exceptions service
        /// </summary>
        public IHandledExceptionService GetHandledExceptionService() {
            if (handledExceptionService == null) {
                // The service is looked up on first use and cached for later calls.
                handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            }
            return handledExceptionService;
        }

        /// <summary>
        /// Collection of expressions found in VB.NET With blocks
        /// </summary>
        public Stack WithExpressions {
			get {
				if (withExpressions == null) {
					withExpressions = new Stack();
				}
				return withExpressions;
			}
        }
        /// <summary>
        /// Logs an .NET exception
        /// </summary>
        /// <param name="ex">Exception text</param>
        public virtual void LogException(ParserException ex) {
            if (ex != null) {
                // The inner exception's stack trace is kept when there is one, because it shows
                // where the parse actually failed.
                ex.InnerCallStack = ex.InnerException != null ? ex.InnerException.StackTrace : ex.StackTrace;
                GetHandledExceptionService().LogExceptionHandler(ex.ToString());
            }
        }

        /// <summary>
        /// The current parser region
        /// </summary>
        public IRegion StartRegion {
            get {
                // This reads the analyzer directly, so it must not be used after
                // ReleaseParserResources has set the analyzer to null.
                return this.analyzer.ReaderPoint;
            }
        }

        /// <summary>
        /// Returns the page specific attributes of an Asp.Net page (@Page, @Control etc)
        /// </summary>
        public TagAttributeCollection AspNetPageSpecificAttributes {
            get {
                if (aspNetPageSpecificAttributes == null) {
                    aspNetPageSpecificAttributes = new TagAttributeCollection();
                }
                return aspNetPageSpecificAttributes;
            }
            set {
                aspNetPageSpecificAttributes = value;
            }
        }

        /// <summary>
        /// True to collect all the tokens found in the code
        /// </summary>
        public bool CollectTokens {
            get {
                return collectTokens;
            }
            set {
                collectTokens = value;
                // Setting this always allocates a new collection, even when the value is false,
                // and discards tokens already collected. The starting capacity guesses about one
                // token per ten characters, for example 1000 for a 10000-character file. The
                // analyzer must be set first.
                tokens = new TokenCollection(this.analyzer.GetFileLength() / 10);
            }
        }
        /// <summary>
        /// The tokens collected while parsing
        /// </summary>
        public TokenCollection Tokens {
            get {
                return tokens;
            }
        }

        /// <summary>
        /// Returns the content of the project item line where the next token starts
        /// </summary>
        public string ProjectItemLine {
            get {
                try {
                    if (ProjectFile != null) {
                        if (NextToken != null) {
                            // StartOffset - StartColumn + 1 gives the offset of the first
                            // character on the token's line, assuming 1-based columns. For
                            // example, a token at offset 57 in column 8 gives line start 50.
                            return FileUtilityService.GetProjectItemLineContent(ProjectFile, NextToken.Region.StartOffset - NextToken.Region.StartColumn + 1);
                        }
                    }
                    return string.Empty;
                } catch (OutOfMemoryException) {
                    throw;
                } catch (Exception ex) {
                    ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
                    return string.Empty;
                }
            }
        }
        #endregion

        #region Abstract Methods
        /// <devdoc>
        /// Returns the name of the type without any generic arguments
        /// </devdoc>
        public abstract string GetPartTypeName(string newtype);

        /// <devdoc>
        /// Returns the type name with all its generic arguments
        /// </devdoc>
        public abstract string GetFullTypeName(string newtype);


        /// <summary>
        /// Move one step
        /// </summary>
        /// <param name="t">Token type to look for</param>
        /// <returns>True if the token is found</returns>
        public abstract bool Step(IToken t);
        /// <summary>
        /// Move one step
        /// </summary>
        /// <param name="t">The token type to look for</param>
        public abstract bool Step(int t);

        /// <summary>
        /// Move one position
        /// </summary>
		public abstract void Step();

        /// <summary>
        /// Returns the fully qualified name of a namespace or type
        /// </summary>
        public abstract string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool processGenerics);

        /// <summary>
        /// Returns true if the token is a predefined type (or one of the core classes provided by .NET)
        /// </summary>
        /// <param name="t">The token to examine</param>
        /// <returns>True if the token is one of the predefined types</returns>
        public abstract bool IsPredefinedType(IToken t);

		/// <summary>
		/// Parses the current using directive and returns the object model for this using directive.
		/// </summary>
        /// <param name="currentNamespaceDeclaration">The namespace using the imports directive</param>
        /// <returns>The using/imports directive</returns>
        public abstract IUsing Using(INamespaceDeclaration currentNamespaceDeclaration);

        /// <summary>
        /// Parses an array initialization expression
        /// </summary>
        /// <param name="expression">The expression containing the array</param>
        /// <param name="parent">The parent object containing the expression</param>
		public abstract void ArrayInitializer(IExpression expression, object parent);

        /// <summary>
        /// Returns a collection of method parameters
        /// </summary>
        /// <param name="parent">The parent of the parameters. Typically a method that supports parameters</param>
        /// <returns>A parameter collection</returns>
        public abstract ParameterCollection ParameterList(IMember parent);

		/// <summary>
		/// Parses the inheritance for types
		/// </summary>
		/// <param name="typeDeclaration">The current type declaration. The new information will be added to this object.</param>
        /// <param name="identifiers">A collection of <see cref="IdentifierCollection">IdentifierCollections</see>.</param>
        /// <returns>A collection of the inherited types</returns>
		public abstract ReturnTypeCollection Inheritance(ITypeDeclaration typeDeclaration, IdentifierCollectionList identifiers);

        /// <summary>
        /// Parses an interface implementation
        /// </summary>
        /// <param name="member">The parent of the interface</param>
		public abstract void ParseImplements(IMember member);

        /// <summary>
        /// Base method for declaring an variable, field, or property
        /// </summary>
		public abstract void IdentifierOrKeyword();

        /// <summary>
        /// Parses attributes
        /// </summary>
        /// <param name="parent">The object to which the attributes are applied</param>
        /// <returns>A collection of attributes</returns>
        public abstract AttributeSectionCollection ParseAttributes(object parent);

        /// <summary>
        /// Adds a member to a type
        /// </summary>
        /// <param name="current">The parent of the member</param>
        /// <returns>True, if successful</returns>
		public abstract bool NamespaceMember(INamespaceDeclaration current);

        /// <summary>
        /// Parser main method
        /// </summary>
        public abstract void Parse();

        /// <summary>
        /// True if the word is a reserved keyword
        /// </summary>
        /// <param name="word">The word to test</param>
        /// <returns>True if it is a reserved word</returns>
        public abstract bool IsKeyword(string word);

        /// <summary>
        /// Returns the modifier of a token. The parser may need to be altered to support new modifiers
        /// </summary>
        /// <param name="t">The token to test</param>
        /// <returns>The member modifier collection</returns>
		public abstract MemberModifiers IsModifier(IToken t);

        /// <summary>
        /// Parses generic arguments container
        /// </summary>
        /// <param name="returnTypes">The collection to add the generic arguments to</param>
		public abstract void ParseGenericArguments(ReturnTypeCollection returnTypes);

        /// <summary>
        /// Parses the generic type parameter
        /// </summary>
        /// <param name="parent">The parent of the generic argument</param>
        /// <param name="ns">The namespace of the generic type</param>
        public abstract void ParseTypeParameters(ITypeParameters parent, INamespaceDeclaration ns);

        /// <summary>
        /// Parses a generic type parameter constraint
        /// </summary>
        /// <param name="parent">The parent of the type parameter</param>
        public abstract void ParseGenericConstraints(ITypeParameters parent);

        /// <summary>
        /// Returns the fully qualified name of a member
        /// </summary>
        /// <param name="parentClass">The class containing the member</param>
        /// <param name="curName">The name of the member</param>
        /// <returns>The fully qualified member name</returns>
        public abstract string GetFullQualifiedMemberName(IClassInterface parentClass, string curName);

        /// <summary>
        /// Moves to the specified tokens
        /// </summary>
        /// <param name="tokens">The tokens to look for</param>
        public abstract void StepToTokens(params object[] tokens);
        /// <summary>
        /// Moves to the end of the current line
        /// </summary>
        public abstract void StepToLineEnd(ParserException ex, IRegion region);
        /// <summary>
        /// Replaces the current token analyzer with a new one
        /// </summary>
        /// <param name="analyzer">The new analyzer</param>
        public abstract void SetAnalyzer(IAnalyzer analyzer);
        #endregion


        #region virtual methods

        /// <summary>
        /// Determines if the current token is a statement terminator
        /// even if the language does not normally use statement terminators
        /// </summary>
        /// <returns>True if the current token terminates a statement</returns>
        public virtual bool IsStatementTerminator()
        {
            // Languages with explicit terminators keep this default. Line-based languages override
            // it.
            return false;
        }

        /// <summary>
        /// Matches any token that the language derives as statement terminator
        /// </summary>
        public virtual void MatchStatementTerminator()
        {
        }

        /// <summary>
        /// Cleans up temporary references created during parsing
        /// </summary>
		public virtual void Clear() {
		}
        #endregion

        #region Methods

        /// <summary>
        /// Marks that errors occurred while compiling the code
        /// </summary>
        public void SetErrorFlag() {
            ErrorsDuringCompile2 = true;
        }

        /// <summary>
        /// Moves the reader and the token list to the end of the given token
        /// </summary>
        /// <param name="token">The token to start from</param>
        public void SetStartToken(IToken token) {
            // The reader moves to the end of the token, so parsing resumes right after it. A null
            // token leaves the position unchanged.
            if (token != null) {
                analyzer.SetReaderPoint(token.Region.EndLine, token.Region.EndColumn, token.Region.EndOffset);
                tokenList.SetStartToken(token);
            }
        }

        /// <summary>
        /// Returns the token at the given position relative to the current one
        /// </summary>
        /// <param name="i">The relative position</param>
        /// <returns>The token found</returns>
        public IToken LookUpToken(int i) {
            return tokenList.Lookup(i);
        }

        /// <summary>
        /// Builds the full name of a type nested in the given type or its namespace
        /// </summary>
        /// <param name="type">The enclosing type</param>
        /// <param name="curName">The name of the type</param>
        /// <returns>The full type name</returns>
        public string PrepareTypeFullName(IClassBase type, string curName) {
            StringBuilder builder = new StringBuilder();
            if (type != null) {
                // Nested types take the outer type's full name as prefix. Top-level types take the
                // full name of their declaring namespace.
                if (((IType)type).Parent != null) {
                    builder.Append(((IClassContent)((IType)type).Parent).FullyQualifiedName);
                } else {
                    builder.Append(((IClassContent)type.CurrentTypeDeclaration.NamespaceDeclaration).FullyQualifiedName);
                }
            }
            // With no enclosing type, the result begins with the separator. For example, the name
            // "Foo" gives ".Foo".
            builder.Append('.');
            builder.Append(curName);
            return builder.ToString();
        }

        /// <summary>
        /// Copies the end position of a region to another region
        /// </summary>
        /// <param name="sourceRegion">The region to copy from</param>
        /// <param name="targetRegion">The region to update</param>
        public void UpdateEndOfRegion(IRegion sourceRegion, IRegion targetRegion) {
            // Nothing changes when either region is null. Only the three end fields are copied.
            if (targetRegion != null) {
                if (sourceRegion != null) {
                    targetRegion.EndLine = sourceRegion.EndLine;
                    targetRegion.EndColumn = sourceRegion.EndColumn;
                    targetRegion.EndOffset = sourceRegion.EndOffset;
                }
            }
        }

        /// <summary>
        /// Copies the start position of a region to another region
        /// </summary>
        /// <param name="sourceRegion">The region to copy from</param>
        /// <param name="targetRegion">The region to update</param>
        public void UpdateBeginOfRegion(IRegion sourceRegion, IRegion targetRegion) {
            if (targetRegion != null) {
                if (sourceRegion != null) {
                    targetRegion.StartColumn = sourceRegion.StartColumn;
                    targetRegion.StartLine = sourceRegion.StartLine;
                    targetRegion.StartOffset = sourceRegion.StartOffset;
                }
            }
        }

        /// <summary>
        /// Parses the modifiers starting at the next token
        /// </summary>
        /// <param name="modifiersRegion">The region to extend to the last modifier</param>
        /// <returns>The modifiers found</returns>
        public MemberModifiers ParseModifier(IRegion modifiersRegion) {
            MemberModifiers trueModifiers = MemberModifiers.None;
            return ParseModifier(ref trueModifiers, modifiersRegion);
        }

        /// <summary>
        /// Parses the modifiers starting at the next token
        /// </summary>
        /// <param name="trueModifiers">Receives every modifier found, as written</param>
        /// <param name="modifiersRegion">The region to extend to the last modifier</param>
        /// <returns>The modifiers found</returns>
        public MemberModifiers ParseModifier(ref MemberModifiers trueModifiers, IRegion modifiersRegion) {
            MemberModifiers modifiers = MemberModifiers.None;
            MemberModifiers modifier = IsModifier(NextToken);
            // trueModifiers collects every modifier exactly as it appears in the source. The
            // returned value can differ only by the protected/internal merging above.
            trueModifiers |= modifier;
            while (modifier != MemberModifiers.None) {
                // If internal arrives after protected, the two are merged into the combined
                // protected-internal flags. The Protected bit is removed and set again together
                // with Internal, so the result does not depend on which one came first.
                if (modifier == MemberModifiers.Internal && (modifiers & MemberModifiers.Protected) == MemberModifiers.Protected) {
                    modifiers &= ~MemberModifiers.Protected;
                    modifiers |= MemberModifiers.Protected | MemberModifiers.Internal;
                }
                modifiers |= modifier;
                // Step moves to the next token. The loop ends at the first token that is not a
                // modifier, leaving that token as NextToken.
                Step();
                modifier = IsModifier(NextToken);
                trueModifiers |= modifier;
            }
            // CurrentToken is the last token consumed. If no modifier was found, that is the token
            // before the declaration, so the region ends there.
            CurrentToken.UpdateEndOfRegion(modifiersRegion);
            return modifiers;
        }

        /// <summary>
        /// Releases the cached data that can be rebuilt later
        /// </summary>
        public void Cleanup() {
            // When the service is optimized for speed, the parsed data is kept in memory. Cleanup
            // and Deserialize then do nothing, so the two always act as a pair.
            if (parserService.Optimization == OptimizeFor.Speed) {
                return;
            }
            if (withExpressions != null) {
                withExpressions = null;
            }
            if (literals != null) {
                literals.PartialCleanup();
            }
            if (globalAttributes != null) {
                globalAttributes.PartialCleanup();
            }
            if (assemblyAttributes != null) {
                assemblyAttributes.PartialCleanup();
            }
            if (usingDirectives != null) {
                usingDirectives.PartialCleanup();
            }
            // Members release their own data through Cleanup. Deserialize reverses this by reading
            // the file again.
            if (typeMembersTable != null) {
                int count = typeMembersTable.Count;
                for (int i = 0; i < count; i++) {
                    MemberCollection members = typeMembersTable[i];
                    if (members != null) {
                        int memberCount = members.Count;
                        for (int j = 0; j < memberCount; j++) {
                            members[j].Cleanup();
                        }
                    }
                }
            }
            if (namespaceDeclarations != null) {
                int count = namespaceDeclarations.Count;
                for (int i = 0; i < count; i++) {
                    INamespaceDeclaration namespaceDeclaration = namespaceDeclarations[i];
                    if (namespaceDeclaration != null) {
                        // The resolved-type caches can be rebuilt from the declarations, so
                        // clearing them only costs time on the next lookup.
                        namespaceDeclaration.ResolvedTypesCache.Clear();
                    }
                }
            }
            if (typesTable != null) {
                int count = typesTable.Count;
                for (int i = 0; i < count; i++) {
                    IClassInterface classInterface = typesTable[i] as IClassInterface;
                    if (classInterface != null) {
                        TypeDeclarationListDictionary declarations = ((IType)classInterface).TypeDeclarations;
                        if (declarations != null) {
                            int declarationCount = declarations.Count;
                            for (int j = 0; j < declarationCount; j++) {
                                ITypeDeclaration declaration = declarations[j];
                                if (declaration != null) {
                                    declaration.ReturnTypesCache.Clear();
                                }
                            }
                        }
                    }
                }
            }
            // The page parser is dropped here. GetParser returns null until SetParser is called
            // again.
            if (parser != null) {
                parser = null;
            }
        }

        /// <summary>
        /// Restores the members' data by reading the project item again
        /// </summary>
        public void Deserialize() {
            if (parserService.Optimization == OptimizeFor.Speed) {
                return;
            }
            if (typeMembersTable != null) {
                int count = typeMembersTable.Count;
                for (int i = 0; i < count; i++) {
                    MemberCollection members = typeMembersTable[i];
                    if (members != null) {
                        int memberCount = members.Count;
                        if (memberCount > 0) {
                            IReader reader = null;
                            try {
                                string content;
                                FileUtilityService.GetProjectItemContent(projectFile, out content);
                                // An empty or missing file ends the whole restore and not just
                                // this collection, because break leaves the outer loop. Members in
                                // later collections are then not restored.
                                if (content == null || content.Trim().Length == 0) {
                                    break;
                                }
                                reader = new StringTextReader(content);
                                // A fresh lexer is created over the file text for each member
                                // collection, because members read their data back through the
                                // analyzer. Languages other than C# and VB.NET keep the previous
                                // analyzer.
                                if (language == ProjectLanguage.CSharp) {
                                    analyzer = new PreprocessingLexer(reader);
                                } else if (language == ProjectLanguage.VisualBasic) {
                                    analyzer = new PreprocessingLexer2(reader);
                                }
                                for (int j = 0; j < memberCount; j++) {
                                    IMember member = members[j];
                                    // The first member with a -1 start and end offset has no
                                    // position in the file, so it cannot be re-read from the text
                                    // and is skipped.
                                    if (j == 0 && ((IScope)member).Region != null
                                        && ((IScope)member).Region.StartOffset == -1
                                        && ((IScope)member).Region.EndOffset == -1) {
                                        continue;
                                    }
                                    member.Deserialize();
                                }
                            } catch (Exception ex) {
                                GetHandledExceptionService().LogExceptionHandler(ex);
                            } finally {
                                if (reader != null) {
                                    reader.Clear();
                                    reader = null;
                                }
                                // The lexer and token list are released after each collection,
                                // even after a failure, so parsing state never stays alive between
                                // collections.
                                ReleaseParserResources();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the members' data
        /// </summary>
        public void Serialize() {
            if (typeMembersTable != null) {
                int count = typeMembersTable.Count;
                for (int i = 0; i < count; i++) {
                    MemberCollection members = typeMembersTable[i];
                    if (members != null) {
                        int memberCount = members.Count;
                        for (int j = 0; j < memberCount; j++) {
                            members[j].Serialize();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases the resources used only while parsing
        /// </summary>
        protected internal void ReleaseParserResources() {
            // Define constants are dropped only in speed mode. In the memory-saving mode they are
            // kept, because Deserialize lexes the file again later.
            if (parserService.Optimization == OptimizeFor.Speed) {
                if (defineConstants != null) {
                    defineConstants.Clear();
                    defineConstants = null;
                }
            }
            // The token list is cleared before the reference is dropped. NextToken and
            // CurrentToken then return null, and LookUpToken and SetStartToken must not be called
            // until a new list is set.
            if (tokenList != null) {
                tokenList.Clear();
                tokenList = null;
            }
            parser = null;
            analyzer = null;
        }

        /// <summary>
        /// Assigns each XML comment without a parent to the code element that follows it
        /// </summary>
        protected internal void ResolveXmlCommentParents() {
            IProjectFile currentFile = ProjectFile;
            ArrayList scopes = new ArrayList();
            IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            NamespaceDeclarationCollection namespaces = NamespaceDeclarations;
            if (namespaces != null) {
                int count = namespaces.Count;
                for (int i = 0; i < count; i++) {
                    INamespaceDeclaration namespaceDeclaration = namespaces[i];
                    if (namespaceDeclaration != null && ((IScope)namespaceDeclaration).Region != null
                        && !string.Equals(((IClassContent)namespaceDeclaration).FullyQualifiedName, service.GlobalNamespace)) {
                        scopes.Add(namespaceDeclaration);
                    }
                }
            }

            ClassBaseCollection types = TypesTable;
            if (types != null) {
                int count = types.Count;
                for (int i = 0; i < count; i++) {
                    IType type = types[i];
                    // Type parameters are kept in the types table but have no declaration that a
                    // documentation comment could precede.
                    if (!(type is ITypeParameter)) {
                        // Only the declaration in the current file is used. Partial types declared
                        // in other files have their own regions, which would not line up with this
                        // file's comments.
                        ITypeDeclaration declaration = type.TypeDeclarations[currentFile.FullName];
                        if (declaration != null) {
                            scopes.Add(declaration);
                        }
                    }
                }
            }

            MemberCollectionDictionary members = TypeMembersTable;
            if (members != null) {
                int count = members.Count;
                for (int i = 0; i < count; i++) {
                    // Every member of every type is added, so each member can act both as a
                    // comment target and as the "preceding" boundary for the next scope.
                    scopes.AddRange(members[i].GetArray());
                }
            }

            // The gap test below compares each scope with the one just before it, so the list must
            // be in source order. Namespaces, type declarations and members are mixed together
            // here and are ordered only by their start position.
            scopes.Sort(new ScopePositionComparer());
            int scopeCount = scopes.Count;

            CommentCollection comments = XmlComments;
            // With no scopes there is nothing to attach to. All comments then stay without a
            // parent.
            if (comments == null || scopeCount <= 0) {
                return;
            }
            int commentCount = comments.Count;
            for (int i = 0; i < commentCount; i++) {
                IComment comment = comments[i];
                // Comments that already have a parent keep it. Only unattached ones are matched
                // here, so running this again does not move comments that were already linked.
                if (comment.Parent != null) {
                    continue;
                }
                IRegion commentRegion = ((IScope)comment).Region;
                for (int j = 0; j < scopeCount; j++) {
                    IScope scope = scopes[j] as IScope;
                    if (scope == null) {
                        continue;
                    }
                    int startLine = GetScopeStartLine(scope);
                    // The first scope has no predecessor, so only its start line is tested. A
                    // comment ending before that line belongs to it. A comment on or after that
                    // line is skipped for this scope and compared with later ones.
                    if (j == 0) {
                        if (startLine <= commentRegion.EndLine) {
                            continue;
                        }
                        comment.Parent = scope;
                        break;
                    }
                    IScope previous = scopes[j - 1] as IScope;
                    if (previous == null) {
                        continue;
                    }
                    IRegion previousRegion = GetPrecedingScopeRegion(previous, scope);
                    // A comment belongs to this scope only when it lies wholly in the gap between
                    // the preceding scope and this one: it ends before this scope's first line and
                    // starts after the preceding region's last line. For example, with a member
                    // ending on line 10, a comment on lines 11–13 and the next scope starting on
                    // line 14, the comment is attached to the next scope.
                    if (startLine > commentRegion.EndLine && previousRegion.EndLine < commentRegion.StartLine) {
                        // When a type declaration follows a member, the member's enclosing type
                        // may close between the comment and the new type. In that case the comment
                        // sits inside the enclosing type after its last member and is not attached
                        // to the following type, so the search moves on.
                        if (scope is ITypeDeclaration && previous is IMember) {
                            IType parentType = ((IMember)previous).Parent;
                            if (parentType != null && parentType.TypeDeclarations != null && parentType.TypeDeclarations.Count > 0) {
                                ITypeDeclaration parentDeclaration = parentType.TypeDeclarations[projectFile.FullName];
                                if (parentDeclaration != null && ((IScope)parentDeclaration).Region != null
                                    && ((IScope)parentDeclaration).Region.EndLine > commentRegion.EndLine
                                    && ((IScope)parentDeclaration).Region.EndLine < startLine) {
                                    // The enclosing type ends after the comment but before the
                                    // candidate type starts, so the comment is inside that type's
                                    // body and not above the candidate.
                                    continue;
                                }
                            }
                        }
                        comment.Parent = scope;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The start line is taken from the declaring identifier when there is one, rather than
        /// from the scope region. For example, if attributes or modifiers start on line 20 and the
        /// name is on line 21, the comment must end before line 21.
        /// </summary>
        private int GetScopeStartLine(IScope scope) {
            IMember member = scope as IMember;
            if (member != null) {
                if (((IDeclarationIdentifier)member).DeclarationIdentifier != null) {
                    return ((IScope)((IDeclarationIdentifier)member).DeclarationIdentifier).Region.StartLine;
                }
                return ((IScope)member).Region.StartLine;
            }
            ITypeDeclaration typeDeclaration = scope as ITypeDeclaration;
            if (typeDeclaration != null) {
                return GetTypeDeclarationStartLine(typeDeclaration);
            }
            INamespaceDeclaration namespaceDeclaration = scope as INamespaceDeclaration;
            if (namespaceDeclaration != null) {
                return GetNamespaceStartLine(namespaceDeclaration);
            }
            return scope.Region.StartLine;
        }

        private int GetTypeDeclarationStartLine(ITypeDeclaration typeDeclaration) {
            if (((IDeclarationIdentifier)typeDeclaration).DeclarationIdentifier != null) {
                return ((IScope)((IDeclarationIdentifier)typeDeclaration).DeclarationIdentifier).Region.StartLine;
            }
            return ((IScope)typeDeclaration).Region.StartLine;
        }

        /// <summary>
        /// When there is no identifier, the header falls back to a one-point region at the
        /// declaration's start. The region is cloned before it is shortened, so the declaration's
        /// own region is left unchanged.
        /// </summary>
        private IRegion GetTypeDeclarationHeaderRegion(ITypeDeclaration typeDeclaration) {
            if (((IDeclarationIdentifier)typeDeclaration).DeclarationIdentifier != null) {
                return ((IScope)((IDeclarationIdentifier)typeDeclaration).DeclarationIdentifier).Region;
            }
            IRegion region = ((IScope)typeDeclaration).Region.Clone();
            region.EndLine = region.StartLine;
            region.EndColumn = region.StartColumn;
            return region;
        }

        private int GetNamespaceStartLine(INamespaceDeclaration namespaceDeclaration) {
            IDeclarationIdentifiers declaration = (IDeclarationIdentifiers)namespaceDeclaration;
            if (declaration.DeclarationIdentifiers != null && declaration.DeclarationIdentifiers.Count > 0
                && declaration.DeclarationIdentifiers.FirstItem != null
                && ((IScope)declaration.DeclarationIdentifiers.FirstItem).Region != null) {
                return ((IScope)declaration.DeclarationIdentifiers.FirstItem).Region.StartLine;
            }
            return ((IScope)namespaceDeclaration).Region.StartLine;
        }

        /// <summary>
        /// The header spans from the first to the last name part, so a dotted namespace name split
        /// across lines is covered entirely. Every end point is null-checked because either
        /// identifier may lack a region.
        /// </summary>
        private IRegion GetNamespaceHeaderRegion(INamespaceDeclaration namespaceDeclaration) {
            IDeclarationIdentifiers declaration = (IDeclarationIdentifiers)namespaceDeclaration;
            if (declaration.DeclarationIdentifiers != null && declaration.DeclarationIdentifiers.Count > 0
                && declaration.DeclarationIdentifiers.FirstItem != null
                && ((IScope)declaration.DeclarationIdentifiers.FirstItem).Region != null
                && declaration.DeclarationIdentifiers.LastItem != null
                && ((IScope)declaration.DeclarationIdentifiers.LastItem).Region != null) {
                IRegion identifiersRegion = ((IScope)declaration.DeclarationIdentifiers.FirstItem).Region.Clone();
                identifiersRegion.EndLine = ((IScope)declaration.DeclarationIdentifiers.LastItem).Region.EndLine;
                identifiersRegion.EndColumn = ((IScope)declaration.DeclarationIdentifiers.LastItem).Region.EndColumn;
                return identifiersRegion;
            }
            IRegion region = ((IScope)namespaceDeclaration).Region.Clone();
            region.EndLine = region.StartLine;
            region.EndColumn = region.StartColumn;
            return region;
        }

        /// <summary>
        /// Returns the region whose end line bounds the gap before the current scope. For a
        /// preceding member this is its whole region. For a namespace it is only the header line,
        /// so a comment on the first element inside the namespace can still be found. For a type it
        /// is the header when the current scope is nested directly in that type, and the whole body
        /// otherwise.
        /// </summary>
        private IRegion GetPrecedingScopeRegion(IScope previous, IScope current) {
            IMember member = previous as IMember;
            if (member != null) {
                return ((IScope)member).Region;
            }
            INamespaceDeclaration namespaceDeclaration = previous as INamespaceDeclaration;
            if (namespaceDeclaration != null) {
                return GetNamespaceHeaderRegion(namespaceDeclaration);
            }
            ITypeDeclaration typeDeclaration = previous as ITypeDeclaration;
            if (typeDeclaration != null) {
                IMember currentMember = current as IMember;
                if (currentMember != null) {
                    // The current member belongs to this type, so only the type's header comes
                    // before it. Using the full body would put every comment inside the type
                    // before its end line, and none could ever be attached.
                    if (currentMember.Parent == typeDeclaration.Parent) {
                        return GetTypeDeclarationHeaderRegion(typeDeclaration);
                    }
                    return ((IScope)typeDeclaration).Region;
                }
                ITypeDeclaration currentTypeDeclaration = current as ITypeDeclaration;
                if (currentTypeDeclaration != null) {
                    // A nested type whose outer type is the preceding type sits inside its body,
                    // so only the header bounds the gap. Parent.Parent is checked for null because
                    // top-level types have no outer type.
                    if (currentTypeDeclaration.Parent.Parent != null && currentTypeDeclaration.Parent.Parent == typeDeclaration.Parent) {
                        return GetTypeDeclarationHeaderRegion(typeDeclaration);
                    }
                    return ((IScope)typeDeclaration).Region;
                }
                return ((IScope)typeDeclaration).Region;
            }
            // The code returns null for a scope of any other kind. The caller reads EndLine from
            // the result without checking it first.
            return null;
        }
        #endregion

        /// <summary>
        /// Orders code scopes by their start position
        /// </summary>
        private sealed class ScopePositionComparer : IComparer {
            public ScopePositionComparer() {
            }

            /// <summary>
            /// Orders by start line, then by start column. Equal positions return 0, and when
            /// either item is not an IScope the result is -1.
            /// </summary>
            int IComparer.Compare(object x, object y) {
                IScope first = x as IScope;
                IScope second = y as IScope;
                if (first != null && second != null) {
                    IRegion firstRegion = first.Region;
                    IRegion secondRegion = second.Region;
                    if (firstRegion.StartLine < secondRegion.StartLine) {
                        return -1;
                    }
                    if (firstRegion.StartLine == secondRegion.StartLine) {
                        if (firstRegion.StartColumn < secondRegion.StartColumn) {
                            return -1;
                        }
                        if (firstRegion.StartColumn == secondRegion.StartColumn) {
                            return 0;
                        }
                        return 1;
                    }
                    return 1;
                }
                return -1;
            }
        }
    }
}
