using System.Collections;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Locking;
using TalreLio.CodeObjectModel.Parsing;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.StatementBody;
using TalreLio.CodeObjectModel.Tokenization;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Parser state and parsed model of one source file; most members are parser steps.
    /// </summary>
    public interface ICompilationUnit : ICompilationUnitBase
    {
        ProjectLanguage Language { get; }

        /// <summary>
        /// Region of compilation options (Option statements in Visual Basic).
        /// </summary>
        IRegion CompilationOptionsRegion { get; }

        IProject Project { get; }

        IProjectFile ProjectFile { get; }

        LiteralCollection Literals { get; }

        /// <summary>
        /// Token stream read during parsing.
        /// </summary>
        ITokenList TokenList { get; }
        
        /// <summary>
        /// One token ahead of CurrentToken.
        /// </summary>
        IToken NextToken { get; }
        
        IToken CurrentToken { get; }

        IAnalyzer Analyzer { get; }

        /// <summary>
        /// Preprocessor regions.
        /// </summary>
        PPRegionCollection PPRegions { get; }

        /// <summary>
        /// Comments that are neither XML, HTML nor ASP.NET ones.
        /// </summary>
        CommentCollection MiscComments { get; }

        /// <summary>
        /// Gets the comments.
        /// </summary>
        /// <param name="codeElement">The code element.</param>
        CommentCollection GetComment(object codeElement);

        CommentCollection XmlComments { get; }

        CommentCollection HtmlComments { get; }
        
        CommentCollection AspNetComments { get; }

        /// <summary>
        /// Gets the XML comment by specified code element (IMethod, IClassInterface, etc.).
        /// </summary>
        /// <param name="codeElement">The code element.</param>
        CommentCollection GetXmlComment(object codeElement);

        /// <summary>
        /// Members per type, keyed by type.
        /// </summary>
        MemberCollectionDictionary TypeMembersTable { get; }

        /// <summary>
        /// All types declared in this file.
        /// </summary>
        ClassBaseCollection TypesTable { get; }

        NamespaceUsingDirectivesDictionary UsingDirectives { get; }

        /// <summary>
        /// Preprocessor symbols that are active for this file.
        /// </summary>
        Hashtable DefineConstants { get; }

        /// <summary>
        /// Gets or sets the assembly attributes.
        /// </summary>
        /// <value>The assembly attributes.</value>
        AttributeSectionCollection AssemblyAttributes { get; }

        /// <summary>
        /// Gets or sets the page specific attributes (ASP.NET).
        /// </summary>
        /// <value>The page specific attributes.</value>
        TagAttributeCollection AspNetPageSpecificAttributes { get; set; }

        /// <summary>
        /// Gets the server controls.
        /// </summary>
        /// <value>The server controls.</value>
        TagCollection ServerTags { get; set; }

        /// <summary>
        /// This property is used for collecting the tokens into the <see cref="Tokens">list</see> while parsing the content.
        /// Default value is <c>false</c> so no token is collected.
        /// </summary>
        /// <value>True if the list of tokens will be collected.</value>
        bool CollectTokens { get; set; }

        /// <summary>
        /// Gets the tokens, collected while parsing the content.
        /// </summary>
        /// <value>The tokens.</value>
        TokenCollection Tokens { get; }

        /// <summary>
        /// Clears parsed content.
        /// </summary>
        void Clear();

        // Tokenized stream methods
        void SetStartToken(IToken token);

        /// <summary>
        /// Peeks the token i positions ahead without consuming it.
        /// </summary>
        IToken LookUpToken(int i);

        /// <summary>
        /// Marks the parse as failed; see ErrorsDuringCompile.
        /// </summary>
        void SetErrorFlag();

        // Statements
        bool Step(IToken t);

        /// <summary>
        /// Advances when the current token matches the kind; returns whether it did.
        /// </summary>
        bool Step(int t);

        /// <summary>
        /// Advances unconditionally.
        /// </summary>
        void Step();

        string GetPartTypeName(string newtype);

        string GetFullTypeName(string newtype);

        string PrepareTypeFullName(IClassBase type, string curName);

        /// <summary>
        /// processGenerics also resolves generic arguments in the name.
        /// </summary>
        string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool processGenerics);

        /// <summary>
        /// True for built-in type keywords.
        /// </summary>
        bool IsPredefinedType(IToken t);

        IUsing Using(INamespaceDeclaration currentNamespaceDeclaration);
        
        void ArrayInitializer(IExpression expression, object parent);

        ParameterCollection ParameterList(IMember parent);

        /// <summary>
        /// Parses the base type list of a type declaration.
        /// </summary>
        ReturnTypeCollection Inheritance(ITypeDeclaration typeDeclaration, IdentifierCollectionList identifiers);
        
        MemberModifiers ParseModifier(IRegion modifiersRegion);

        /// <summary>
        /// trueModifiers receives the modifiers as written, before adjustment.
        /// </summary>
        MemberModifiers ParseModifier(ref MemberModifiers trueModifiers, IRegion modifiersRegion);
       
        void ParseImplements(IMember member);

        void IdentifierOrKeyword();

        /// <summary>
        /// Returns the modifier for the token, if it is one.
        /// </summary>
        MemberModifiers IsModifier(IToken t);

        AttributeSectionCollection ParseAttributes(object parent);

        NamespaceDeclarationCollection NamespaceDeclarations { get; }

        AttributeSectionCollection GlobalAttributes { get; }

        /// <summary>
        /// Stack of active With expressions (Visual Basic), innermost on top.
        /// </summary>
        Stack WithExpressions { get; }

        IRegion StartRegion { get; }

        /// <summary>
        /// Records a parser error without stopping the parse.
        /// </summary>
        void LogException(ParserException ex);

        // Compilation Unit methods
        bool NamespaceMember(INamespaceDeclaration current);
        
        /// <summary>
        /// Parses the whole file into the model.
        /// </summary>
        void Parse();
        
        void ParseGenericArguments(ReturnTypeCollection returnTypes);

        void ParseTypeParameters(ITypeParameters parent, INamespaceDeclaration ns);
        
        void ParseGenericConstraints(ITypeParameters parent);

        string GetFullQualifiedMemberName(IClassInterface parentClass, string curName);

        string ProjectItemLine { get; }

        /// <summary>
        /// Copies the end position of the source region to the target.
        /// </summary>
        void UpdateEndOfRegion(IRegion sourceRegion, IRegion targetRegion);

        /// <summary>
        /// Copies the start position of the source region to the target.
        /// </summary>
        void UpdateBeginOfRegion(IRegion sourceRegion, IRegion targetRegion);

        bool IsStatementTerminator();
        
        /// <summary>
        /// Consumes the statement terminator of the language.
        /// </summary>
        void MatchStatementTerminator();
        
        bool IsKeyword(string word);

        void SetAnalyzer(IAnalyzer analyzer);

        /// <summary>
        /// Steps to specified tokens, starting from the current token.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        void StepToTokens(params object[] tokens);

        /// <summary>
        /// Logs the parser exception and steps until the end of the line where the exception occurred,
        /// starting from current token.
        /// </summary>
        /// <param name="ex">The <see cref="ParserException">exception</see>.</param>
        /// <param name="region">The region.</param>
        void StepToLineEnd(ParserException ex, IRegion region);
        
        // Cleanup
        void Cleanup();

        /// <summary>
        /// Writes the parsed model out so it can be reloaded without reparsing.
        /// </summary>
        void Serialize();

        /// <summary>
        /// Restores the model saved by Serialize.
        /// </summary>
        void Deserialize();
    }
}
