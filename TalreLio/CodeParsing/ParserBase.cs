using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

namespace CodeParsing
{
	/// <summary>
	/// Abstrakter Syntaxanalyzer.
	/// </summary>
	internal abstract class ParserBase : ICompilationUnit, ICompilationUnitBase
	{
		#region Members
		
		protected NamespaceDeclarationCollection namespaceDeclarationList = new NamespaceDeclarationCollection();
		
		protected MemberCollectionDictionary typeMembersMap = new MemberCollectionDictionary();
		
		protected ClassBaseCollection typeList = new ClassBaseCollection();
		
		AttributeSectionCollection globalAttributes;
		protected AttributeSectionCollection assemblyAttributeSections;
		NamespaceUsingDirectivesDictionary namespaceUsingDirectives;
		TagCollection serverTags;//nur in aspnet relevant
		TagAttributeCollection aspNetPageSpecificAttributes;
		
		protected bool errorsOccurred;
		
		protected IProjectFile currentProjectFile;
		
		protected Stack withExpressionStack;
		
		//Code-Analyse
		protected IAnalyzer sourceAnalyzer;
	
		//Code-Parser
		protected IParser activeParser;
		
		protected IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof (IParserService));
		
		//Tokenliste
  		protected ITokenList tokenStream;

		protected IHandledExceptionService handledExceptions;
		
		//Compile Optionen Region
		protected IRegion optionsRegion;
		
		protected string xamlValidationText;
		
		LiteralCollection literals;
		PPRegionCollection ppRegions;

		//Projekt, zu dem die Datei gehört und die gerade geparsed wird.
		protected IProject currentProject;

		Hashtable defineConstants;
		
		protected ProjectLanguage projectLanguage;
		
		CommentCollection miscComments;
		CommentCollection xmlComments;
		CommentCollection htmlComments;
		CommentCollection aspNetComments;
		
		//Debug
		bool collectTokens;
		TokenCollection tokens;
		
		#endregion Members
		
		#region Abstract methods
		
		public abstract string GetPartTypeName(string newtype);
		
		public abstract string GetFullTypeName(string newtype);
		
		public abstract bool Step(IToken t);
		
		public abstract bool Step(int t);
		
		public abstract void Step();
		
		public abstract string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool processGenerics);
		
		public abstract bool IsPredefinedType(IToken t);
		
		public abstract IUsing Using(INamespaceDeclaration currentNamespaceDeclaration);
		
		public abstract void ArrayInitializer(IExpression expression, object parent);
		
		public abstract ParameterCollection ParameterList(IMember parent);
		
		public abstract ReturnTypeCollection Inheritance(ITypeDeclaration typeDeclaration, IdentifierCollectionList identifiers);
		
		public abstract void ParseImplements(IMember member);
		
		public abstract void IdentifierOrKeyword();
		
		public abstract AttributeSectionCollection ParseAttributes(object parent);
		
		public abstract bool NamespaceMember(INamespaceDeclaration current);
		
		public abstract void Parse();
		
		public abstract bool IsKeyword(string word);
		
		public abstract MemberModifiers IsModifier(IToken t);
		
		public abstract void ParseGenericArguments(ReturnTypeCollection returnTypes);
		
		public abstract void ParseTypeParameters(ITypeParameters parent, INamespaceDeclaration ns);
		
		public abstract void ParseGenericConstraints(ITypeParameters parent);
		
		public abstract string GetFullQualifiedMemberName(IClassInterface parentClass, string curName);
		
		public abstract void StepToTokens(params object[] tokens);
		
		public abstract void StepToLineEnd(ParserException ex, IRegion region);
		
		public abstract void SetAnalyzer(IAnalyzer analyzer);
		
		#endregion Abstract methods
		
		#region Constructors
		
		/// <summary>
		/// Erzeugt einen neuen Syntaxanalyzer.
		/// </summary>
		protected ParserBase()
		{
		}
		
		#endregion Constructors
		
		#region Properties
		
		/// <summary>
		/// Gets the language of the source file.
		/// </summary>
		/// <value>The language.</value>
		public ProjectLanguage Language {
			get {
				return projectLanguage;
			}
		}

		/// <summary>
		/// Gets the PPRegions of the source file.
		/// </summary>
		/// <value>The PPRegions collection.</value>
		public PPRegionCollection PPRegions {
			get {
				if (ppRegions == null) {
					ppRegions = new PPRegionCollection();
				}
				return ppRegions;
			}
		}

		/// <summary>
		/// Gets the literals of the source file.
		/// </summary>
		/// <value>The literal collection.</value>
		public LiteralCollection Literals {
			get {
				if (this.literals == null) {
					this.literals = new LiteralCollection();
				}
				return this.literals;
			}
		}
		
		/// <summary>
		/// Gets the start region of the source file.
		/// </summary>
		/// <value>The region.</value>
		public IRegion CompilationOptionsRegion {
			get {
				return optionsRegion;
			}
		}
		
		/// <summary>
		/// Gets the asp.net server tags of the source file.
		/// </summary>
		/// <value>The tagcollection with the server side tags.</value>
		public TagCollection ServerTags {
			get {
				if (serverTags == null) {
					serverTags = new TagCollection();
				}
				return serverTags;
			}
			set {
				serverTags = value;
			}
		}
		
		/// <summary>
		/// Der Code-Parser des Syntaxanalyzers.
		/// </summary>
		public IParser GetActiveParser()
		{
			return activeParser;
		}
		
		/// <summary>
		/// Setzt den Code-Parser des Syntaxanalyzers.
		/// </summary>
		public void SetActiveParser(IParser parser)
		{
			activeParser = parser;
		}
		
		/// <summary>
		/// Gets the define constants.
		/// </summary>
		/// <value>The hashtable with the define constants.</value>
		public Hashtable DefineConstants {
			get {
				if (defineConstants == null) {
					// Constant names are compared without regard to case, using the invariant
					// culture.
					defineConstants = new Hashtable(StringComparer.InvariantCultureIgnoreCase);
				}
				return defineConstants;
			}
		}

		/// <summary>
		/// Gets the token list.
		/// </summary>
		/// <value>The token list.</value>
		public ITokenList TokenList {
			get {
				return tokenStream;
			}
		}

		/// <summary>
		/// Gets the project.
		/// </summary>
		/// <value>The project.</value>
		public IProject Project {
			get {
				return currentProject;
			}
		}

		/// <summary>
		/// Gets the type members table.
		/// This table contains a dictionary of members each type which is defined in the code.
		/// </summary>
		/// <value>The member collection dictionary.</value>
		public virtual MemberCollectionDictionary TypeMembersTable {
			get {
				return typeMembersMap;
			}
		}

		/// <summary>
		/// Gets the types table.
		/// This table contrains an array of all types which is defined in the source file.
		/// </summary>
		/// <value>The member collection.</value>
		public virtual ClassBaseCollection TypesTable {
			get {
				return typeList;
			}
		}
		
		/// <summary>
		/// Gets the type of the using directive.
		///  This table contains the namespacename as key and an array which contains ienums of all using directives. 
		///
		/// </summary>
		/// <value>The using directives.</value>
		public virtual NamespaceUsingDirectivesDictionary UsingDirectives {
			get {
				if (namespaceUsingDirectives == null) {
					namespaceUsingDirectives = new NamespaceUsingDirectivesDictionary();
				}
				return namespaceUsingDirectives;
			}
		}
		
		/// <summary>
		/// Gets the project file of the source file.
		/// </summary>
		/// <value>The project file.</value>
		public virtual IProjectFile ProjectFile {
			get {
				return this.currentProjectFile;
			}
		}

		/// <summary>
		/// Gets the namespace declarations of the source file.
		/// </summary>
		/// <value></value>
		public virtual NamespaceDeclarationCollection NamespaceDeclarations {
			get {
				return namespaceDeclarationList;
			}
		}

		/// <summary>
		/// Gets a value indicating whether [errors during compile].
		/// </summary>
		/// <value>
		/// <c>true</c> if [errors during compile]; otherwise, <c>false</c>.
		/// </value>
		public bool ErrorsDuringCompile {
			get {
				return errorsOccurred;
			}
		}

		/// <summary>
		/// Gets or sets the validation message.
		/// </summary>
		/// <value>The validation message.</value>
		public string XamlValidationMessage {
			get {
				return xamlValidationText;
			}
			set {
				xamlValidationText = value;
			}
		}

		/// <summary>
		/// Gets the global attributes.
		/// </summary>
		/// <value>The attribute section collection which contains the global attributes.</value>
		public virtual AttributeSectionCollection GlobalAttributes {
			get {
				if (globalAttributes == null) {
					globalAttributes = new AttributeSectionCollection();
				}
				return globalAttributes;
			}
		}

		/// <summary>
		/// Gets the assembly attributes.
		/// </summary>
		/// <value>The assembly attributes.</value>
		public AttributeSectionCollection AssemblyAttributes {
			get {
				return assemblyAttributeSections;
			}
		}

		/// <summary>
		/// Gets the next token.
		/// </summary>
		/// <value>The next token.</value>
		public IToken NextToken {
			get {
				if (tokenStream != null) {
					return tokenStream.Lookup(0);
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the current token.
		/// </summary>
		/// <value>The current token.</value>
		public IToken CurrentToken {
			get {
				if (tokenStream != null) {
					// An index of -1 looks one token behind the lookahead, which is the token most
					// recently consumed. An index of 0 is the next token that has not been read
					// yet.
					return tokenStream.Lookup(-1);
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the current analyzer.
		/// </summary>
		/// <value>The analyzer.</value>
		public IAnalyzer Analyzer {
			get {
				return sourceAnalyzer;
			}
		}

		/// <summary>
		/// Gets the misc comments.
		/// </summary>
		/// <value>The misc comments.</value>
		public CommentCollection MiscComments {
			get {
				if (miscComments == null) {
					miscComments = new CommentCollection();
				}
				return miscComments;
			}
		}
		
		/// <summary>
		/// Gets the comment.
		/// </summary>
		/// <param name="codeElement">The code element.</param>
		/// <returns>The comment collection.</returns>
		public CommentCollection GetComment(object codeElement)
		{
			CommentCollection comments = this.MiscComments;
			if (comments != null) {
				return comments.SearchByParent(codeElement);
			}
			return null;
		}

		/// <summary>
		/// Gets the XML comments.
		/// </summary>
		/// <value>The XML comments.</value>
		public CommentCollection XmlComments {
			get {
				if (xmlComments == null) {
					xmlComments = new CommentCollection();
				}
				return xmlComments;
			}
		}
		
		/// <summary>
		/// Gets the XML comment.
		/// </summary>
		/// <param name="codeElement">The code element.</param>
		/// <returns></returns>
		public CommentCollection GetXmlComment(object codeElement)
		{
			CommentCollection comments = this.XmlComments;
			if (comments != null) {
				return comments.SearchByParent(codeElement);
			}
			return null;
		}

		/// <summary>
		/// Gets the HTML comments.
		/// </summary>
		/// <value>The HTML comments.</value>
		public CommentCollection HtmlComments {
			get {
				if (htmlComments == null) {
					htmlComments = new CommentCollection();
				}
				return htmlComments;
			}
		}
				
		/// <summary>
		/// Gets the ASP.net comments.
		/// </summary>
		/// <value>The web form comments.</value>
		public CommentCollection AspNetComments {
			get {
				if (aspNetComments == null) {
					aspNetComments = new CommentCollection();
				}
				return aspNetComments;
			}
		}

		/// <summary>
		/// Gets the handled exception service.
		/// </summary>
		/// <returns>The handled exception service.</returns>
		public IHandledExceptionService GetExceptionService()
		{
			if (handledExceptions == null) {
				handledExceptions = (IHandledExceptionService)ServiceManager.Services.GetService(typeof (IHandledExceptionService));
			}
			return handledExceptions;
		}

		/// <summary>
		/// Gets the with expressions.
		/// </summary>
		/// <value>The with expressions stack.</value>
		public Stack WithExpressions {
			get {
				if (withExpressionStack == null) {
					withExpressionStack = new Stack();
				}
				return withExpressionStack;
			}
		}

		/// <summary>
		/// Logs the exception.
		/// </summary>
		/// <param name="ex">The parser exception.</param>
		public virtual void LogException(ParserException ex)
		{
			if (ex != null) {
				// When there is an inner exception, its stack trace is kept, because it points at
				// the failure point rather than the place it was rethrown.
				ex.InnerCallStack = ex.InnerException != null ? ex.InnerException.StackTrace : ex.StackTrace;
				this.GetExceptionService().LogExceptionHandler(ex.ToString());
			}
		}
		
		/// <summary>
		/// Gets the start region.
		/// </summary>
		/// <value>The start region.</value>
		public IRegion StartRegion {
			get {
				return sourceAnalyzer.ReaderPoint;
			}
		}
		
		/// <summary>
		/// Gets the ASP.net page specific attributes.
		/// </summary>
		/// <value>The tagcollection with the page specific attributes.</value>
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
		/// Gets or sets a value indicating whether [collect tokens].
		/// </summary>
		/// <value><c>true</c> if [collect tokens]; otherwise, <c>false</c>.</value>
		public bool CollectTokens {
			get {
				return this.collectTokens;
			}
			set {
				collectTokens = value;
				// The token collection is recreated on every set, even when the value is false.
				// The initial capacity is a tenth of the file length, for example 5000 for 50,000
				// characters. An analyzer has to be set first.
				tokens = new TokenCollection(this.sourceAnalyzer.GetFileLength() / 10);
			}
		}

		/// <summary>
		/// Gets the tokens.
		/// </summary>
		/// <value>The tokens.</value>
		public TokenCollection Tokens {
			get {
				return tokens;
			}
		}

		#endregion
		
		#region Methods
				
		public virtual bool IsStatementTerminator()
		{
			return false;
		}
		
		/// <summary>
		/// Matches the statement.
		/// </summary>
		public virtual void MatchStatementTerminator()
		{
		}
		
		/// <summary>
		/// Clears this instance.
		/// </summary>
		public virtual void Clear()
		{
			//Nothing to do
		}
		
		/// <summary>
		/// Sets the error flag.
		/// </summary>
		public void SetErrorFlag()
		{
			this.errorsOccurred = true;
		}

		/// <summary>
		/// Sets the start token of the tokenlist.
		/// </summary>
		/// <param name="token">The token.</param>
		public void SetStartToken(IToken token)
		{
			if (token != null) {
				// Moves the reader to the end of the given token and makes that token the start of
				// the list, so lexing resumes right after it.
				sourceAnalyzer.SetReaderPoint(token.Region.EndLine, token.Region.EndColumn, token.Region.EndOffset);
				tokenStream.SetStartToken(token);
			}
		}

		/// <summary>
		/// Lookups the specified token.
		/// </summary>
		/// <param name="i">The token position int the lookup list.</param>
		/// <returns>the token.</returns>
		public IToken LookUpToken(int i)
		{
			return tokenStream.Lookup(i);
		}
		
		/// <summary>
		/// Gets the project item line.
		/// </summary>
		/// <value>The project item line.</value>
		public string ProjectItemLine
		{
			get
			{
				try {
					if (this.ProjectFile != null && this.NextToken != null) {
						// StartOffset minus StartColumn, plus 1, is the offset where the next
						// token's line begins, assuming columns start at 1. Example: offset 120 at
						// column 5 gives 116.
						return FileUtilityService.GetProjectItemLineContent(this.ProjectFile, (this.NextToken.Region.StartOffset - this.NextToken.Region.StartColumn) + 1);
					}
					return string.Empty;
				} catch (OutOfMemoryException) {
					throw;
				} catch (Exception ex) {
					IHandledExceptionService articat = (IHandledExceptionService)ServiceManager.Services.GetService(typeof (IHandledExceptionService));
					articat.LogExceptionHandler(ex);
					return string.Empty;
				}
			}
		}
		
		/// <summary>
		/// Prepares the type fullname.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="curName">Name of the cur.</param>
		/// <returns>The full name.</returns>
		public string PrepareTypeFullName(IClassBase type, string curName)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (type != null) {
				if (type.Parent != null) {
					stringBuilder.Append(type.Parent.FullyQualifiedName);
				} else {
					stringBuilder.Append(type.CurrentTypeDeclaration.NamespaceDeclaration.FullyQualifiedName);
				}
			}
			// With a null type, the result is just a leading dot followed by the name, for example
			// ".Foo".
			stringBuilder.Append('.');
			stringBuilder.Append(curName);

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Copies the end of the source region to the target region.
		/// </summary>
		/// <param name="sourceRegion">The source region.</param>
		/// <param name="targetRegion">The target region.</param>
		public void UpdateEndOfRegion(IRegion sourceRegion, IRegion targetRegion)
		{
			if (targetRegion != null) {
				if (sourceRegion != null) {
					targetRegion.EndLine = sourceRegion.EndLine;
					targetRegion.EndColumn = sourceRegion.EndColumn;
					targetRegion.EndOffset = sourceRegion.EndOffset;
				}
			}
		}
		
		/// <summary>
		/// Copies the begin of the source region to the target region.
		/// </summary>
		/// <param name="sourceRegion">The source.</param>
		/// <param name="targetRegion">The target.</param>
		public void UpdateBeginOfRegion(IRegion sourceRegion, IRegion targetRegion)
		{
			if (targetRegion != null) {
				if (sourceRegion != null) {
					targetRegion.StartColumn = sourceRegion.StartColumn;
					targetRegion.StartLine = sourceRegion.StartLine;
					targetRegion.StartOffset = sourceRegion.StartOffset;
				}
			}
		}

		/// <summary>
		/// Parses the modifier.
		/// </summary>
		/// <param name="modifiersRegion">The modifiers region.</param>
		/// <returns></returns>
		public MemberModifiers ParseModifier(IRegion modifiersRegion)
		{
			// A start value of zero means that only the modifiers read from the token stream are
			// collected.
			MemberModifiers modifiers = MemberModifiers.None;
			return ParseModifier(ref modifiers, modifiersRegion);
		}

		/// <summary>
		/// Parses the modifier.
		/// </summary>
		/// <param name="trueModifiers">The true modifiers.</param>
		/// <param name="modifiersRegion">The modifiers region.</param>
		/// <returns></returns>
		public MemberModifiers ParseModifier(ref MemberModifiers trueModifiers, IRegion modifiersRegion)
		{
			MemberModifiers modifiers = MemberModifiers.None;
			MemberModifiers implicitModifiers = this.IsModifier(this.NextToken);
			
			trueModifiers |= implicitModifiers;
			
			// Reads modifier tokens in sequence until IsModifier returns zero. trueModifiers
			// gathers every modifier that was seen, while the value returned has Override swapped
			// for Private once Partial follows Override.
			while (implicitModifiers != MemberModifiers.None) {
				// for partial methods we automatically add the Private modifier
				if (implicitModifiers == MemberModifiers.Partial 
				    && (modifiers & MemberModifiers.Override) == MemberModifiers.Override) {
					
					modifiers &= ~MemberModifiers.Override;
					modifiers |= MemberModifiers.Private;
				}
				
				modifiers |= implicitModifiers;
				
				this.Step();
				
				implicitModifiers = this.IsModifier(this.NextToken);
				trueModifiers |= implicitModifiers;
			}
			
			// CurrentToken is the last token consumed. If no modifier was read, this is the token
			// before the modifiers, and a null token throws here.
			CurrentToken.UpdateEndOfRegion(modifiersRegion);
			
			return modifiers;
		}

		/// <summary>
		/// Cleanups this instance.
		/// </summary>
		public void Cleanup()
		{
			// In memory-optimized mode the parse data is left as it is. The partial cleanup below
			// only runs for the other optimization setting.
			if (parserService.Optimization == OptimizeFor.Memory) {
				return;
			}
			
			if (withExpressionStack != null) {
				withExpressionStack = null;
			}
			if (literals != null) {
				literals.PartialCleanup();
			}
			if (globalAttributes != null) {
				globalAttributes.PartialCleanup();
			}
			if (assemblyAttributeSections != null) {
				assemblyAttributeSections.PartialCleanup();
			}
			if (namespaceUsingDirectives != null) {
				namespaceUsingDirectives.PartialCleanup();
			}
			
			if (typeMembersMap != null) {
				for (int i = 0, iCount = typeMembersMap.Count; i < iCount; i++) {
					MemberCollection ml = typeMembersMap[i];
					
					if (ml != null) {
						for (int j = 0, jCount = ml.Count; j < jCount; j++) {
							IMember m = ml[j];
							m.Cleanup();
						}
					}
				}
			}
			
			if (namespaceDeclarationList != null) {
				for (int i = 0, iCount = namespaceDeclarationList.Count; i < iCount; i++) {
					INamespaceDeclaration n = namespaceDeclarationList[i];
					
					if (n != null) {
						n.ResolvedTypesCache.Clear();
					}
				}
			}
			
			if (typeList != null) {
				for (int i = 0, iCount = typeList.Count; i < iCount; i++) {
					IClassInterface t = typeList[i] as IClassInterface;
					if (t != null) {
						TypeDeclarationListDictionary typeDeclarations = t.TypeDeclarations;
						if (typeDeclarations != null) {
							for (int j = 0, jCount = typeDeclarations.Count; j < jCount; j++) {
								ITypeDeclaration m = typeDeclarations[j];
								if (m != null) {
									m.ReturnTypesCache.Clear();
								}
							}
						}
					}
				}
			}
			
			if (activeParser != null) {
				activeParser = null;
			}
		}
		
		/// <summary>
		/// Deserializes the members of the source file.
		/// </summary>
		public void Deserialize()
		{
			// Only runs when not optimizing for memory. The file text is read again, and a fresh
			// lexer is built for each non-empty member collection.
			if (parserService.Optimization == OptimizeFor.Memory) {
				return;
			}
			
			if (typeMembersMap != null) {
				for (int i = 0, iCount = typeMembersMap.Count; i < iCount; i++) {
					MemberCollection ml = typeMembersMap[i];
					
					if (ml != null) {
						int l = ml.Count;
						if (l > 0) {
							IReader reader = null;
							string content;
							
							try {
								FileUtilityService.GetProjectItemContent(this.currentProjectFile, out content);
								// An empty or whitespace-only file ends the whole method, not just
								// this collection. The finally block still resets the parse state.
								if (content == null || content.Trim().Length == 0) {
									return;
								}
								
								reader = new StringTextReader(content);
								// Only C# and VB.NET get a lexer. For other languages,
								// sourceAnalyzer is left as it was, which after an earlier reset
								// is null.
								if (projectLanguage == ProjectLanguage.CSharp) {
									sourceAnalyzer = new PreprocessingLexer(reader);
								} else if (projectLanguage == ProjectLanguage.VisualBasic) {
									sourceAnalyzer = new PreprocessingLexer2(reader);
								}
								for (int j = 0; j < l; j++) {
									IMember m = ml[j];
									// Only the first member is skipped when both its offsets are
									// -1, meaning it has no position in the source. Members after
									// it are always deserialized.
									if (j == 0) {
										if (m.Region != null) {
											if (m.Region.StartOffset == -1) {
												if (m.Region.EndOffset == -1) {
													continue;
												}
											}
										}
									}
									
									m.Deserialize();
								}
							} catch (Exception ex) {
								this.GetExceptionService().LogExceptionHandler(ex);
							} finally {
								if (reader != null) {
									reader.Clear();	
									reader = null;
								}
								// This runs after every collection, so the token list, parser and
								// analyzer are dropped each time. The next collection builds its
								// own lexer again.
								this.ResetParseState();
							}							
						}
					}
				}
			}
		}

		/// <summary>
		/// Serializes the members of the source file.
		/// </summary>
		public void Serialize()
		{
			if (typeMembersMap != null) {
				for (int i = 0, iCount = typeMembersMap.Count; i < iCount; i++) {
					MemberCollection ml = typeMembersMap[i];

					if (ml != null) {						
						for (int j = 0, jCount = ml.Count; j < jCount; j++) {
							IMember m = ml[j];
							m.Serialize();
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears immutable class information which aren't needed anymore after successful compiling.
		/// </summary>
		protected internal void ResetParseState()
		{	
			//Dictionary of define constants
			if (parserService.Optimization == OptimizeFor.Memory) {
				if (defineConstants != null) {
					defineConstants.Clear();
					defineConstants = null;
				}
			}
			
			//Tokenliste
			if (tokenStream != null) {
				tokenStream.Clear();
				tokenStream = null;
			}
			
			activeParser = null;
			sourceAnalyzer = null;
		}

		/// <summary>
		/// Assigns the XML comments to the declarations they belong to.
		/// </summary>
		protected internal void AssignCommentParents()
		{
			IProjectFile projectFile = this.ProjectFile;
			ArrayList arrayList = new ArrayList();
			
			IParserService parserConfig = (IParserService)ServiceManager.Services.GetService(typeof (IParserService));
			
			NamespaceDeclarationCollection namespaceDeclarations = this.NamespaceDeclarations;
			if (namespaceDeclarations != null) {
				for (int i = 0, iCount = namespaceDeclarations.Count; i < iCount; i++) {
					INamespaceDeclaration t = namespaceDeclarations[i];
					if (t != null) {
						if (t.Region != null) {
							// the global namespace is not added
							if (t.FullyQualifiedName != parserConfig.GlobalNamespace) {
								arrayList.Add(t);
							}
						}
					}
				}
			}
			
			ClassBaseCollection typesTable = this.TypesTable;
			if (typesTable != null) {
				for (int i = 0, iCount = typesTable.Count; i < iCount; i++) {
					IType t = typesTable[i];
					if (!(t is ITypeParameter)) {
						// Only the part of a type declared in this project file is a candidate.
						// Other partial declarations lie in other files.
						ITypeDeclaration type = t.TypeDeclarations[projectFile.FullName];
						if (type != null) {
							arrayList.Add(type);
						}
					}
				}
			}
			
			MemberCollectionDictionary typesMemberTable = this.TypeMembersTable;
			if (typesMemberTable != null) {
				for (int i = 0, iCount = typesMemberTable.Count; i < iCount; i++) {
					arrayList.AddRange(typesMemberTable[i].GetArray());
				}
			}
			
			// The comment matching below depends on this list being in ascending start order.
			// Namespaces, type declarations and members are mixed together in the list, and each
			// is compared against the scope just before it.
			arrayList.Sort(new ScopeStartComparer());
			
			int arrayListCount = arrayList.Count;
			IScope comparer = null;
			int z = 0;
			CommentCollection xmlComments = this.XmlComments;
			
			// Each XML comment that has no parent yet is matched to the first scope in source
			// order that starts after the comment ends. With an empty list of scopes nothing is
			// matched, and comments that already have a parent are never changed.
			if (xmlComments != null && arrayListCount > 0) {
				for (int j = 0, jCount = xmlComments.Count; j < jCount; j++) {
					IComment comment = xmlComments[j];
					if (comment.Parent == null) {
						z = 0;
						for (; z < arrayListCount; z++) {
							comparer = arrayList[z] as IScope;
							if (comparer != null) {
								int ifromline = this.UpdateCommentLineNumbers(comparer);
								
								// Comments for namespaces and types don't remember the end line
								// so that a comparison is needed here.
								if (z == 0) {
									// The first scope has no scope before it to bound the comment
									// from above. A comment that ends on or below its start line
									// is skipped here, which stops a file-header comment from
									// being given to the first declaration.
									if (ifromline <= comment.Region.EndLine) {
										
										// The case here is, that the comment is at the top of the
										// file and the namespace has no comments. Therefore it is
										// necessary to continue and to examine the next comment.
										// Otherwise the first comment would get a parent and all
										// following ones too. There is no further distinction
										// possible.
										// So the continue fixes a false positive
										continue;
									} else {
										comment.Parent = comparer;
										break;
									}
								} else {
									IScope before = arrayList[z - 1] as IScope;
									if (before != null) {
										IRegion topRegion = UpdateCommentGetNextHighestRegion(before, comparer);
										// A scope matches only when its declaring line is below
										// the comment's last line and the region of the scope
										// before it ends above the comment's first line. Example:
										// if the member before ends on line 10, a comment on lines
										// 12-14 and a member declared on line 15 are paired.
										if (ifromline > comment.Region.EndLine) {
											if (topRegion.EndLine < comment.Region.StartLine) {
												// Workaround for: comment is associated with delegate!
												if (comparer is ITypeDeclaration && before is IMember) {
													IType type = ((IMember)before).Parent;
													if (type != null) {
														if (type.TypeDeclarations != null) {
															if (type.TypeDeclarations.Count > 0) {
																ITypeDeclaration typeDeclaration = type.TypeDeclarations[currentProjectFile.FullName];
																if (typeDeclaration != null) {
																	if (typeDeclaration.Region != null) {
																		if (typeDeclaration.Region.EndLine > comment.Region.EndLine) {
																			if (typeDeclaration.Region.EndLine < ifromline) {
																				continue;
																			}
																		}
																	}
																}
															}
														}
													}
												}
												comment.Parent = comparer;
												break;
											}
										}
									}
								}	
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines the line of the highest element of the specified IScope
		/// </summary>
		/// <returns>The line of the occurence of the element.</returns>
		int UpdateCommentLineNumbers(IScope scope)
		{
			IMember member = scope as IMember;
			if (member != null) {
				if (member.DeclarationIdentifier != null) {
					return member.DeclarationIdentifier.Region.StartLine;
				} else {
					return member.Region.StartLine;
				}
			}

			ITypeDeclaration type = scope as ITypeDeclaration;
			if (type != null) {
				return UpdateCommentGetHighestTypeRegion(type);
			}

			INamespaceDeclaration namespaceDeclaration = scope as INamespaceDeclaration;
			if (namespaceDeclaration != null) {
				return UpdateCommentGetHighestNamespaceRegion(namespaceDeclaration);
			}

			return scope.Region.StartLine;
		}

		/// <summary>
		/// Gibt die Startzeile des gegebenen typen zurück.
		/// </summary>
		int UpdateCommentGetHighestTypeRegion(ITypeDeclaration typeDeclaration)
		{
			if (typeDeclaration.DeclarationIdentifier != null) {
				return typeDeclaration.DeclarationIdentifier.Region.StartLine;
			} else {
				return typeDeclaration.Region.StartLine;
			}
		}

		/// <summary>
		/// Gibt die region des gegebenen typen zurück.
		/// </summary>
		IRegion UpdateCommentGetHighestTypeIRegion(ITypeDeclaration typeDeclaration)
		{
			if (typeDeclaration.DeclarationIdentifier != null) {
				return typeDeclaration.DeclarationIdentifier.Region;
			} else {
				// The region is cloned before it is shrunk to a single point, so the stored extent
				// of the declaration is left unchanged.
				IRegion region = typeDeclaration.Region.Clone();
				region.EndLine = region.StartLine;
				region.EndColumn = region.StartColumn;
				return region;
			}
		}

		/// <summary>
		/// Gibt die Startzeile des gegebenen namespaces zurück.
		/// </summary>
		int UpdateCommentGetHighestNamespaceRegion(INamespaceDeclaration namespaceDeclaration)
		{
			if (namespaceDeclaration.DeclarationIdentifiers != null) {
				if (namespaceDeclaration.DeclarationIdentifiers.Count > 0) {
					if (namespaceDeclaration.DeclarationIdentifiers.FirstItem != null) {
						if (namespaceDeclaration.DeclarationIdentifiers.FirstItem.Region != null) {
							return namespaceDeclaration.DeclarationIdentifiers.FirstItem.Region.StartLine;
						}
					}
				}
			}
			return namespaceDeclaration.Region.StartLine;
		}

		/// <summary>
		/// Gibt die region des gegebenen namespaces zurück.
		/// </summary>
		IRegion UpdateCommentGetHighestNamespaceIRegion(INamespaceDeclaration namespaceDeclaration)
		{
			IRegion region;
			
			if (namespaceDeclaration.DeclarationIdentifiers != null) {
				if (namespaceDeclaration.DeclarationIdentifiers.Count > 0) {
					if (namespaceDeclaration.DeclarationIdentifiers.FirstItem != null) {
						if (namespaceDeclaration.DeclarationIdentifiers.FirstItem.Region != null) {
							if (namespaceDeclaration.DeclarationIdentifiers.LastItem != null) {
								if (namespaceDeclaration.DeclarationIdentifiers.LastItem.Region != null) {
									region = namespaceDeclaration.DeclarationIdentifiers.FirstItem.Region.Clone();
									region.EndLine = namespaceDeclaration.DeclarationIdentifiers.LastItem.Region.EndLine;
									region.EndColumn = namespaceDeclaration.DeclarationIdentifiers.LastItem.Region.EndColumn;
									return region;
								}
							}
						}
					}
				}
			}
			
			// As in the type variant above, the region is cloned before it is shrunk to a single
			// point, so the stored extent of the declaration is left unchanged.
			region = namespaceDeclaration.Region.Clone();
			region.EndLine = region.StartLine;
			region.EndColumn = region.StartColumn;
			return region;
		}

		/// <summary>
		/// Gibt die höchste Region von a und b zurück.
		/// </summary>
		IRegion UpdateCommentGetNextHighestRegion(IScope a, IScope b)
		{
			IMember memberA = a as IMember;
			if (memberA != null) {
				return memberA.Region;
			}
			
			INamespaceDeclaration namespaceDeclarationA = a as INamespaceDeclaration;
			if (namespaceDeclarationA != null) {
				return UpdateCommentGetHighestNamespaceIRegion(namespaceDeclarationA);
			}
			

			ITypeDeclaration typeDeclarationA = a as ITypeDeclaration;
			if (typeDeclarationA != null) {
				IMember memberB = b as IMember;
				if (memberB != null) {
					if (memberB.Parent == typeDeclarationA.Parent) {
						return UpdateCommentGetHighestTypeIRegion(typeDeclarationA);
					} else {
						return typeDeclarationA.Region;
					}
				}

				ITypeDeclaration typeDeclarationB = b as ITypeDeclaration;
				if (typeDeclarationB != null) {
					if (typeDeclarationB.Parent.Parent != null) {
						if (typeDeclarationB.Parent.Parent == typeDeclarationA.Parent) {
							return UpdateCommentGetHighestTypeIRegion(typeDeclarationA);
						}
					}
					return typeDeclarationA.Region;
				}

				return typeDeclarationA.Region;
			}
			
			// Only member, namespace and type declaration scopes are handled. Any other kind of
			// scope returns null, and the caller reads EndLine from the result without a null
			// check.
			return null;
		}

		#endregion
		
		#region Nested types
		
		/// <summary>
		/// Comparer for sorting scopes by their start position.
		/// </summary>
		private sealed class ScopeStartComparer : IComparer
		{
			public ScopeStartComparer() {}

			int IComparer.Compare(object a, object b)
			{
				IScope aScope = a as IScope;
				IScope bScope = b as IScope;
				
				if (aScope != null && bScope != null) {
					
					IRegion aRegion = aScope.Region;
					IRegion bRegion = bScope.Region;
					
					if (aRegion.StartLine < bRegion.StartLine) {
						return -1;
					} else if (aRegion.StartLine == bRegion.StartLine) {
						if (aRegion.StartColumn < bRegion.StartColumn) {
							return -1;
						} else if (aRegion.StartColumn == bRegion.StartColumn) {
							return 0;
						} else {
							return 1;
						}
					}else {
						return 1;
					}
				}
				
				// When either object is not an IScope the result is always -1. Such entries are
				// never ordered consistently among themselves.
				return -1;
			}
		}
		#endregion
	}
}
