/*
 * Parses one Visual Basic project file from a token stream into the code object model: option
 * statements, using directives, global attributes, namespaces and type declarations. Parse creates
 * a root namespace named after the project's root namespace, handles the file header, then calls
 * NamespaceMember repeatedly. NamespaceMember recurses for nested namespaces and hands everything
 * else to ParseTypeDeclaration and the TypeFactories creators. All reading goes through the shared
 * tokenStream via NextToken, LookUpToken and the Step overloads. Errors are logged through the
 * exception service, and StepToTokens or StepToLineEnd then skip forward so parsing can continue.
 * SetAnalyzer, which the constructor calls, must run before any stepping because it creates
 * tokenStream.
 */
using System;
using System.Globalization;
using System.Runtime;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// The Visual Basic implementation of the ParserBase hooks. The token stream, analyzer,
	/// namespace and type lists it works on are inherited, because this sealed class declares no
	/// fields of its own apart from the constants and the type table.
	/// </summary>
	internal sealed class VisualBasicParser : ParserBase
	{
		/// <summary>
		/// Token type ids compared against IToken.Type; EndOfFileTokenType also types the sentinel
		/// token that SetAnalyzer gives the token list.
		/// </summary>
		private const int IdentifierTokenType = 1;
		private const int KeywordTokenType = 2;
		private const int EndOfLineTokenType = 12;
		private const int EndOfFileTokenType = 13;
		/// <summary>
		/// A keyword id compared against a keyword token's Value in AttributeTarget, not a token
		/// type.
		/// </summary>
		private const int ModuleKeyword = 73;
		
		// ***** fields *****
		static readonly string[,] OutputTypes = {
			{"System.Object", "object"},
			{"System.Boolean", "boolean"},
			{"System.Byte", "byte"},
			{"System.Char", "char"},
			{"System.Enum", "enum"},
			{"System.Int32", "integer"}, 
			{"System.Single", "single"},
			{"System.Double", "double"},
			{"System.Decimal", "decimal"},
			{"System.String", "string"},
			{"System.DateTime", "date"},
			{"System.Int16","short"}, 
			{"System.Int64","long"},
			{"System.SByte","sbyte"},
			{"System.UInt16","ushort"}, 
			{"System.UInt32","uinteger"}, 
			{"System.UInt64","ulong"}
		};
		
		
		/// <summary>
		/// Reads projectFile.Project right away, so projectFile must not be null. SetAnalyzer then
		/// builds the token stream, which leaves the parser ready for Parse.
		/// </summary>
		public VisualBasicParser(IProjectFile projectFile, IAnalyzer analyzer)
		{
			currentProjectFile = projectFile;
			currentProject = projectFile.Project;
            this.SetAnalyzer(analyzer);
            this.projectLanguage = ProjectLanguage.VisualBasic;
		}
		
		/// <summary>
		/// Joins the parent's qualified name and the member name with a dot, so "A.B" and "C" give
		/// "A.B.C". A null parent gives null rather than the bare name.
		/// </summary>
		public override string GetFullQualifiedMemberName(IClassInterface parentClass, string curName)
		{
			if (parentClass != null) {
				return parentClass.FullyQualifiedName + "." + curName;
			}
			return null;
		}
		
		/// <summary>
		/// Can be called more than once, because each field is null-checked. Afterwards Step would
		/// dereference a null tokenStream, so SetAnalyzer has to run again before more parsing.
		/// </summary>
		public override void Clear()
		{
			if (tokenStream != null) {
				tokenStream.Clear();
				tokenStream = null;
			}
			if (sourceAnalyzer != null) {
				sourceAnalyzer.Clear();
				sourceAnalyzer = null;
			}
		}
		
		// ***** step methods *****
		public override bool Step(IToken t)
		{
			// A mismatch is only logged. The parser still advances one token either way, so the
			// caller keeps going and learns the outcome from the return value. A null expected
			// token logs "unknown" as the expected text.
			bool eq = (t != null) && t.Equals(this.NextToken);
			if (!eq) {
				if (t != null) {
					GetExceptionService().LogExceptionHandler(new ParserException(string.Format(CultureInfo.CurrentUICulture, "error: identifier '{0}' expected", t.ToString()), this));
				}
				else {
					GetExceptionService().LogExceptionHandler(new ParserException(string.Format(CultureInfo.CurrentUICulture, "error: identifier '{0}' expected", "unknown"), this));
				}
			}
			this.Step();
			return eq;
		}
		
		/// <summary>
		/// At end of file, or with no next token, this returns true without stepping or logging, so
		/// an expected end of line is satisfied at file end. Otherwise a mismatch is logged and the
		/// token is consumed anyway. When the expected type is end of line, every following blank
		/// line is swallowed too.
		/// </summary>
		public override bool Step(int t)
		{
			IToken nt = this.NextToken;
			
			if (nt == null || nt.Type == EndOfFileTokenType) {
				return true;
			}
			
			bool result = t == nt.Type;
			if (!result) {
				GetExceptionService().LogExceptionHandler(new ParserException(string.Format(CultureInfo.CurrentUICulture, "error: identifier type '{0}' expected", Token.GetTypeName(t)), this));
			}
			this.Step();
			if (t == EndOfLineTokenType) {
				this.StepNormalEOL();
			}
			return result;
		}
		
		/// <summary>
		/// Advances exactly one token. A null from GetNext is logged, not thrown.
		/// </summary>
		public override void Step()
		{
			if (tokenStream.GetNext() == null) {
				GetExceptionService().LogExceptionHandler(new ParserException("error: unexpected coding error : next token is null", this));
			}
		}
		
		/// <summary>
		/// Casts the analyzer to PreprocessingLexer2, so it throws InvalidCastException for any
		/// other analyzer type. The same holds for SetXmlLiteralContext.
		/// </summary>
		internal void ResetAnalyzer()
		{
			((PreprocessingLexer2)sourceAnalyzer).ResetAnalyzer();
		}
		
		internal void SetXmlLiteralContext(bool value)
		{
			((PreprocessingLexer2)sourceAnalyzer).XmlLiteralContext = value;
		}
		
		/// <summary>
		/// Only acts when the next token is an end of line. It then skips the whole run of them,
		/// which lets bracketed lists span several lines.
		/// </summary>
		internal void SkipEndOfLines()
		{
			if (this.NextToken.Type == EndOfLineTokenType) {
				this.StepNormalEOL();
			}
		}
		
		/// <summary>
		/// Accepts one identifier or keyword. For any other token it logs and still steps past it,
		/// so the caller's position moves forward in every case.
		/// </summary>
		public override void IdentifierOrKeyword()
		{
			if (this.NextToken.Type == IdentifierTokenType) {
				this.Step(IdentifierTokenType);
				return;
			}
			
			if (this.NextToken.Type == KeywordTokenType) {
				this.Step(KeywordTokenType);
				return;
			}
			
			GetExceptionService().LogExceptionHandler(new ParserException("error: identifier or keyword expected", this));
			
			this.Step();
		}
		
		/// <summary>
		/// Goes through the private overload with markLastAsType false, so the identifiers keep
		/// whatever type TypeReference gave them.
		/// </summary>
		public override string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool processGenerics)
		{
			return ResolveNamespaceOrTypeFullName(identifiers, false, processGenerics);
		}
		
		/// <summary>
		/// The name comes from a full TypeReference parse, so qualifiers and, when processGenerics
		/// is set, generic arguments are consumed. Its identifiers are appended to the caller's
		/// collection, and only the last one collected can be retagged as a type. A null collection
		/// still parses and returns the name.
		/// </summary>
		private string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool markLastAsType, bool processGenerics)
		{
			IReturnType identifierReturnType = new TypeReference();
			
			((TypeReference)identifierReturnType).Parse(this, false, false, processGenerics);
			
			if (identifiers != null) {
				identifiers.AddRange(identifierReturnType.GetAllIdentifiers());
			}
			
			if (markLastAsType) {
				if (identifiers != null) {
					if (identifiers.Count > 0) {
						if (identifiers.LastItem != null) {
							identifiers.LastItem.Type = IdentifierType.Type;
						}
					}
				}
			}
			
			return identifierReturnType.FullyQualifiedName;
		}
		
		/// <summary>
		/// Uses the public overload with processGenerics false, so a type-parameter list after the
		/// name is left in the stream and parsed here into aMethod. The returned name gets a
		/// backtick and the count: "M" with one type parameter becomes "M`1". Out-of-memory is
		/// rethrown unchanged. Any other failure is logged and rethrown as a ParserException naming
		/// the next token's type.
		/// </summary>
		internal string ResolveMethodName(IdentifierCollection nsIdentifiers, IMethod aMethod, INamespaceDeclaration ns)
		{
			string typeName;
			
			try {
				typeName = ResolveNamespaceOrTypeFullName(nsIdentifiers, false);

				if (this.NextToken.Equals(Token.SeparatorCode2) && this.LookUpToken(1).Equals(Token.KeywordCode136)) {
					// Set before ParseTypeParameters because that method builds the method's final
					// name from this value, turning "M" under parent "N.C" into "N.C.M`1".
					aMethod.FullyQualifiedName = typeName;
					this.ParseTypeParameters(aMethod, ns);
					typeName = typeName + "`" + aMethod.TypeParameters.Count.ToString(CultureInfo.InvariantCulture);
				}
				
				return typeName;
			}
			catch (System.OutOfMemoryException) {
				throw;
			}
			catch (ParserException ex) {
				GetExceptionService().LogExceptionHandler(ex);
				throw new ParserException(string.Format(CultureInfo.CurrentUICulture, "error: invalid type '{0}'", Token.GetTypeName(this.NextToken.Type)), this);
			}
			catch (Exception ex) {
				GetExceptionService().LogExceptionHandler(ex);
				throw new ParserException(string.Format(CultureInfo.CurrentUICulture, "error: invalid type '{0}'", Token.GetTypeName(this.NextToken.Type)), this);
			}
		}
		
		/// <summary>
		/// Maps a full CLR name to its Visual Basic keyword using an ordinal case-insensitive
		/// match, so "system.int32" gives "integer". A null or unmatched name is returned
		/// unchanged.
		/// </summary>
		public override string GetPartTypeName(string newtype)
		{
			if (newtype != null) {
				int arrayLength = VisualBasicParser.OutputTypes.GetLength(0);
				for (int i=0; i<arrayLength; i++) {
					if (newtype.Equals(VisualBasicParser.OutputTypes[i, 0], StringComparison.OrdinalIgnoreCase)) {
						return VisualBasicParser.OutputTypes[i, 1];
					}
				}
			}
			return newtype;
		}
		
		/// <summary>
		/// The reverse lookup: "Integer" gives "System.Int32". The length test skips most
		/// comparisons cheaply. Unlike GetPartTypeName, a null or unmatched name yields
		/// string.Empty.
		/// </summary>
		public override string GetFullTypeName(string newtype)
		{
			if (newtype != null) {
				int arrayLength = VisualBasicParser.OutputTypes.GetLength(0);
				for (int i=0; i<arrayLength; i++) {
					string str2 = VisualBasicParser.OutputTypes[i, 1];
					if (newtype.Length == str2.Length) {
						if (string.Compare(newtype, str2, StringComparison.OrdinalIgnoreCase) == 0) {
							return VisualBasicParser.OutputTypes[i, 0];
						}
					}
				}
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Static so callers without a parser instance can use it. It creates a new KeywordNames on
		/// every call, exactly as IsKeyword does.
		/// </summary>
		public static bool IsReservedWord(string word)
		{
			IKeyWord keys = null;
			try {
				keys = new KeywordNames();
				return keys.IsKeyWord(word);
			}
			finally {
				keys = null;
			}
		}
		
		public override bool IsKeyword(string word)
		{
			IKeyWord keys = null;
			try {
				keys = new KeywordNames();
				return keys.IsKeyWord(word);
			}
			finally {
				keys = null;
			}
		}
		
		/// <summary>
		/// Only keyword tokens can qualify: their Value is cast to an int id and checked against
		/// the analyzer's keyword table. A null or non-keyword token gives false.
		/// </summary>
		public override bool IsPredefinedType(IToken t)
		{
			if (t != null) {
				if (t.Type == KeywordTokenType) {
					return this.Analyzer.Keywords.IsType((int)t.Value);
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Reads consecutive using statements, each led by KeywordCode60, into one directive. The
		/// region is captured only when such a statement is present. Whatever the input, the result
		/// holds an empty-string alias that maps to the enclosing namespace's name. A statement
		/// that throws is logged and skipped to its line end, and the outer loop then tries the
		/// next statement.
		/// </summary>
		public override IUsing Using(INamespaceDeclaration currentNamespaceDeclaration)
		{
			IRegion globalUsingRegion = null;
			if (this.NextToken.Equals(Token.KeywordCode60)) {
				globalUsingRegion = this.NextToken.Region;
			}
			
			IUsing result = new UsingDirective(globalUsingRegion, this, currentNamespaceDeclaration);
			
			UsingMember resultMember = new UsingMember(result, currentNamespaceDeclaration.FullyQualifiedName);
			result.Aliases.Add(string.Empty, resultMember);
			string usingValue = string.Empty;
			
			while (this.NextToken.Equals(Token.KeywordCode60)) {
				try {
					this.Step(Token.KeywordCode60);
					do {
						
						// A clause opened by OperatorCode18 is skipped up to OperatorCode17
						// without building any member.
						if (this.NextToken.Equals(Token.OperatorCode18)) {
							this.StepToTokens(Token.OperatorCode17);
							if (this.NextToken.Equals(Token.OperatorCode17)) {
								this.Step(Token.OperatorCode17);
							}
						}
						else {
							// An optional leading SeparatorCode5 is tolerated before the name.
							if (this.NextToken.Equals(Token.SeparatorCode5)) {
								this.Step(Token.SeparatorCode5);
							}
							IdentifierCollection usingIdentifiers = new IdentifierCollection();
							
							usingValue = ResolveNamespaceOrTypeFullName(usingIdentifiers, true);
							
							// With OperatorCode7 after the first name, that name becomes the alias
							// key and the following name becomes the target. Both identifier sets
							// end up in the clause's collection, tagged Alias and Namespace
							// respectively. The alias entry is keyed by the first name.
							if (this.NextToken.Equals(Token.OperatorCode7)) {
								this.Step(Token.OperatorCode7);
								this.SkipEndOfLines();
								
								usingIdentifiers.SetIdentifierType(IdentifierType.Alias);
								
								IdentifierCollection aliasIdentifiers = new IdentifierCollection();
								UsingMember aliasMember = new UsingMember(result, ResolveNamespaceOrTypeFullName(aliasIdentifiers, true), usingValue);
								aliasIdentifiers.SetIdentifierParent(aliasMember);
								aliasIdentifiers.SetIdentifierType(IdentifierType.Namespace);
								aliasMember.DeclarationIdentifiers.AddRange(aliasIdentifiers);
								
								usingIdentifiers.AddRange(aliasIdentifiers);
								result.Aliases.Add(usingValue, aliasMember);
							}
							else {
								UsingMember newMember = new UsingMember(result, usingValue);
								usingIdentifiers.SetIdentifierParent(newMember);
								usingIdentifiers.SetIdentifierType(IdentifierType.Namespace);
								newMember.DeclarationIdentifiers.AddRange(usingIdentifiers);
								
								result.Usings.Add(newMember);
							}
							
							// Extends the directive's region clause by clause, so it ends at the
							// last name of the last statement.
							if (globalUsingRegion != null) {
								this.CurrentToken.UpdateEndOfRegion(globalUsingRegion);
							}
						}
					} while (this.NextToken.Equals(Token.SeparatorCode5));
					
					// Each statement must end at an end of line. At end of file Step(int) accepts
					// this without complaint.
					this.Step(EndOfLineTokenType);
				}
				catch (ParserException ex) {
                    this.StepToLineEnd(ex, globalUsingRegion);
                }
			}
			
			return result;
		}
		
		/// <summary>
		/// Consumes blank-line tokens straight from the token list, so nothing is logged. It stops
		/// before end of file or the first other token.
		/// </summary>
		private void StepNormalEOL()
		{
			while (this.NextToken.Type != EndOfFileTokenType && this.NextToken.Type == EndOfLineTokenType) {
				tokenStream.GetNext();
			}
		}
		
		/// <summary>
		/// Nested initializers opened by SeparatorCode0 are handled by recursion. Every element is
		/// parsed into the same expression object, which is created once, lazily, when none is
		/// passed in. An empty initializer never enters the loop. A separator right before the
		/// closing SeparatorCode1 ends the loop, so a trailing separator is allowed.
		/// </summary>
		public override void ArrayInitializer(IExpression expression, object parent)
		{
			this.Step(Token.SeparatorCode0);
			bool moreElements = !this.NextToken.Equals(Token.SeparatorCode1);
			while (moreElements) {
				if (this.NextToken.Equals(Token.SeparatorCode0)) {
					this.ArrayInitializer(expression, parent);
				}
				else {
					if (expression == null) {
						expression = new ExpressionNode2(this, null);
					}
					((ExpressionNode2)expression).ParseExpression();
				}
				
				moreElements = false;
				if (this.NextToken.Equals(Token.SeparatorCode5)) {
					this.Step(Token.SeparatorCode5);
					moreElements = !this.NextToken.Equals(Token.SeparatorCode1);
				}
			}
			this.SkipEndOfLines();
			this.Step(Token.SeparatorCode1);
		}
		
		/// <summary>
		/// Each parameter is built by MemberDeclaration.Parse. A separator with no parameter before
		/// it adds nothing, so an empty slot is skipped. The loop ends at the closer or at the
		/// first token after a parameter that is not a separator, and the closing Step then logs if
		/// the closer is missing.
		/// </summary>
		public override ParameterCollection ParameterList(IMember parent)
		{
			this.Step(Token.SeparatorCode2);
			ParameterCollection result = new ParameterCollection();
			this.SkipEndOfLines();
			
			while (!this.NextToken.Equals(Token.SeparatorCode3)) {
				if (!this.NextToken.Equals(Token.SeparatorCode5)) {
					MemberDeclaration parameter = new MemberDeclaration(this, parent);
					parameter.Parse();
					result.Add(parameter);
				}
				if (!this.NextToken.Equals(Token.SeparatorCode5)) {
					break;
				}
				this.Step(Token.SeparatorCode5);
				this.SkipEndOfLines();
			}
			
			this.SkipEndOfLines();
			this.Step(Token.SeparatorCode3);
			return result;
		}
		
		/// <summary>
		/// With a null identifiersList this returns an empty collection without reading any tokens.
		/// Otherwise each comma-separated base type is parsed, and its identifiers are added as
		/// their own collection. A type-parameter list after a base type goes to the declaration's
		/// parent when that parent is a class or interface. With a null parent the list is parsed
		/// but not registered.
		/// </summary>
		public override ReturnTypeCollection Inheritance(ITypeDeclaration typeDeclaration, IdentifierCollectionList identifiersList)
		{
			ReturnTypeCollection result = new ReturnTypeCollection();
			if (identifiersList != null) {
				IReturnType baseType = new TypeReference();
				((TypeReference)baseType).Parse(this);
				result.Add(baseType);
				identifiersList.Add(baseType.GetAllIdentifiers());
				if (this.NextToken.Equals(Token.SeparatorCode2) && this.LookUpToken(1).Equals(Token.KeywordCode136)) {
					this.ParseTypeParameters(typeDeclaration.Parent as IClassInterface, typeDeclaration.NamespaceDeclaration);
				}
				
				while (this.NextToken.Equals(Token.SeparatorCode5)) {
					this.Step(Token.SeparatorCode5);
					baseType = new TypeReference();
					((TypeReference)baseType).Parse(this);
					result.Add(baseType);
					identifiersList.Add(baseType.GetAllIdentifiers());
					if (this.NextToken.Equals(Token.SeparatorCode2) && this.LookUpToken(1).Equals(Token.KeywordCode136)) {
						this.ParseTypeParameters(typeDeclaration.Parent as IClassInterface, typeDeclaration.NamespaceDeclaration);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns a single flag, and MemberModifiers.None covers null and unrecognised tokens. Two
		/// identifiers are treated as modifiers: the async identifier, and "Iterator"
		/// (case-insensitive) when the next token is itself a modifier or KeywordCode52. That
		/// lookahead check calls IsModifier recursively. Every other identifier falls through to
		/// None. Keyword ids map through the switch, where two ids both give Abstract.
		/// </summary>
		public override MemberModifiers IsModifier(IToken t)
		{
			if (t != null) {
				IToken t2;
				
				if (t.Type == IdentifierTokenType) {
					if (t.Equals(Token.AsyncIdentifier)) {
						return MemberModifiers.Async;
					}
					if (t.OriginalValue != null) {
						const string YieldEnumeratorName = "Iterator";
						if (t.OriginalValue.Length == YieldEnumeratorName.Length) {
							if (string.Compare(t.OriginalValue, YieldEnumeratorName, StringComparison.InvariantCultureIgnoreCase) == 0) {
								t2 = this.LookUpToken(1);
								if ((IsModifier(t2) != MemberModifiers.None)
								    || t2.Equals(Token.KeywordCode52)) {
									return MemberModifiers.YieldReturnEnumerator;
								}
							}
						}
					}
				}
				
				if (t.Type != KeywordTokenType) {
					return MemberModifiers.None;
				}
				
				int value = (int)t.Value;
				switch (value) {
					case 32:
						return MemberModifiers.Default;
					case 51:
						return MemberModifiers.Internal;
					case 74:
					case 75:
						return MemberModifiers.Abstract;
					case 83:
						return MemberModifiers.Sealed;
					case 84:
						return MemberModifiers.NotOverridable;
					case 91:
						return MemberModifiers.Overloads;
					case 92:
						return MemberModifiers.Virtual;
					case 93:
						return MemberModifiers.Override;
					case 95:
						return MemberModifiers.Private;
					case 97:
						return MemberModifiers.Protected;
					case 98:
						return MemberModifiers.Public;
					case 100:
						return MemberModifiers.ReadOnly;
					case 107:
						return MemberModifiers.New;
					case 108:
						return MemberModifiers.Static;
					case 130:
						return MemberModifiers.WithEvents;
					case 131:
						return MemberModifiers.WriteOnly;
					case 134:
						return MemberModifiers.Partial;
				}
				return MemberModifiers.None;
			}
			return MemberModifiers.None;
		}
		
		/// <summary>
		/// Reads consecutive attribute blocks opened by OperatorCode18, with entries separated by
		/// SeparatorCode5. In non-global mode every target is accepted. In global mode, the first
		/// entry whose target is neither Assembly nor Module rewinds to the start of the current
		/// block and returns. That block is then left for the following declaration, while blocks
		/// already read stay in the result. The start token is reset after each block so a rewind
		/// only gives back unconsumed input.
		/// </summary>
		private AttributeSectionCollection GetAttributes(object parent, bool global)
		{
			AttributeSectionCollection result = new AttributeSectionCollection();
			result.AttributeRegion = this.NextToken.Region;
			IToken start = this.NextToken;
			while (this.NextToken.Equals(Token.OperatorCode18)) {
				IRegion curRegion = this.NextToken.Region.Clone();
				
				try {
					AttributeSection attributeSection = new AttributeSection(currentProjectFile, curRegion, parent);
					this.Step(Token.OperatorCode18);
					
					this.SkipEndOfLines();
					
					while (!this.NextToken.Equals(Token.OperatorCode17)) {
						System.AttributeTargets target = AttributeTarget();

						if (!global && AttributeTargets.All.Equals(target)) {
							// no explicit target: the attribute belongs to the declaration that follows
						} else {
							if (global && !AttributeTargets.Assembly.Equals(target) && !AttributeTargets.Module.Equals(target)) {
								// not an assembly or module attribute, leave it for the following declaration
								this.SetStartToken(start);
								this.NextToken.UpdateEndOfRegion(result.AttributeRegion);
								this.StepNormalEOL();
								return result;
							}
							
							// An explicit target is two tokens, the target name and
							// SeparatorCode6, and both are consumed before the attribute itself.
							attributeSection.AttributeTarget = target;
							this.Step();
							
							this.Step(Token.SeparatorCode6);
						}
						
						attributeSection.Attributes.Add(this.ParseAttribute(attributeSection, parent));
						
						if (!this.NextToken.Equals(Token.SeparatorCode5)) {
							break;
						}
						this.Step(Token.SeparatorCode5);
					}
					
					// Assembly-level sections are also kept in assemblyAttributeSections, created
					// on first use. The project's cache entry for this file's full name is then
					// set to null.
					if (attributeSection.AttributeTarget == AttributeTargets.Assembly) {
						if (this.assemblyAttributeSections == null) {
							this.assemblyAttributeSections = new AttributeSectionCollection();
						}
						this.assemblyAttributeSections.Add(attributeSection);
						currentProject.AssemblyAttributesCache[this.currentProjectFile.FullName] = null;
					}
					
					result.Add(attributeSection);
					// Extends both the block's region and the whole collection's region up to the
					// closing token before stepping over it.
					this.NextToken.UpdateEndOfRegion(curRegion);
					this.NextToken.UpdateEndOfRegion(result.AttributeRegion);
					this.SkipEndOfLines();
					this.Step(Token.OperatorCode17);
					this.SkipEndOfLines();
				}
				catch (ParserException ex) {
					GetExceptionService().LogExceptionHandler(ex);
					this.StepToTokens(Token.OperatorCode17, EndOfLineTokenType);
					this.NextToken.UpdateEndOfRegion(result.AttributeRegion);
					this.Step();
				}
				start = this.NextToken;
				this.StepNormalEOL();
			}
			
			return result;
		}
		
		/// <summary>
		/// Non-global mode, so every block is attached to the declaration that follows.
		/// </summary>
		public override AttributeSectionCollection ParseAttributes(object parent)
		{
			return this.GetAttributes(parent, false);
		}
		
		/// <summary>
		/// Consumes nothing unless the next token is KeywordCode59. Each comma-separated type after
		/// it is parsed and its identifiers are handed to the member. A parse error is logged and
		/// the rest of the line is skipped. A null member reads no tokens.
		/// </summary>
		public override void ParseImplements(IMember member)
		{
			if (member != null) {
				try {
					if (this.NextToken.Equals(Token.KeywordCode59)) {
						this.Step(Token.KeywordCode59);
						IReturnType type = new TypeReference();
						((TypeReference)type).Parse(this, false, true);

						member.ProcessImplementsIdentifiers(type.GetAllIdentifiers());
						
						while (this.NextToken.Equals(Token.SeparatorCode5)) {
							this.Step(Token.SeparatorCode5);
							
							type = new TypeReference();
							((TypeReference)type).Parse(this, false, true);

							member.ProcessImplementsIdentifiers(type.GetAllIdentifiers());
						}
					}
				}
				catch (ParserException ex) {
					GetExceptionService().LogExceptionHandler(ex);
					this.StepToTokens(EndOfLineTokenType);
				}
			}
		}
		
		/// <summary>
		/// Returns true when a namespace or type declaration was consumed, and false otherwise.
		/// False also follows an error, which is logged after skipping to end of file.
		/// </summary>
		public override bool NamespaceMember(INamespaceDeclaration currentNamespaceDeclaration)
		{
			IRegion memberRegion = this.NextToken.Region;
			AttributeSectionCollection attributes = null;
			
			while (this.NextToken.Equals(Token.OperatorCode18)) {
				attributes = this.ParseAttributes(currentNamespaceDeclaration);
				this.StepNormalEOL();
			} // endwhile
			
			MemberModifiers curModifier = MemberModifiers.None;
			IRegion curToken = this.NextToken.Region;
			curModifier = this.ParseModifier(curToken);
			// When neither Public nor Internal is present, Internal is OR-ed in, so a declaration
			// with no access keyword is treated as Internal.
			if (((curModifier & MemberModifiers.Internal) != MemberModifiers.Internal)
			    && ((curModifier & MemberModifiers.Public) != MemberModifiers.Public)) {
				curModifier = curModifier | MemberModifiers.Internal;
			}
			
			try {
				// The fail point is held for the whole member parse. Out-of-memory and
				// insufficient-memory exceptions are rethrown untouched, while every other failure
				// is logged and parsing skips to end of file.
				using (MemoryFailPoint memoryFailPoint = TalreLio.Core.Utils.MemoryReservation.Reserve(2)) {
					if (currentNamespaceDeclaration != null) {
						if (this.NextToken.Equals(Token.KeywordCode78)) {
							this.Step(Token.KeywordCode78);
							bool isGlobalNS = true;
							IdentifierCollection identifierColl = new IdentifierCollection();
							string nsName = ResolveNamespaceOrTypeFullName(identifierColl, true);
							
							// A nested name is made relative to its parent unless the parent is
							// the root namespace. Inside "Outer", "Inner" becomes "Outer.Inner",
							// while at the root it stays "Inner" at this point.
							if (!currentNamespaceDeclaration.FullyQualifiedName.Equals(nsName)) {
								if (!currentNamespaceDeclaration.FullyQualifiedName.Equals((currentProject != null ? currentProject.RootNamespace : TalreLio.Parser.Services.ParserService.globalNamespace))) {
									nsName = currentNamespaceDeclaration.FullyQualifiedName + "." + nsName;
								}
							}
							
							if (identifierColl != null) {
								if (identifierColl.Count > 0) {
									if (identifierColl[0].Type == IdentifierType.Global) {
										isGlobalNS = false;
									}
								}
							}
							// Names not led by a Global identifier get the project root namespace
							// prefixed when the root is non-empty, is not already the prefix and
							// is not the global namespace name. With root "App", "Inner" becomes
							// "App.Inner".
							if (isGlobalNS && currentProject != null) {
								if (currentProject.RootNamespace.Length > 0) {
									if (!nsName.StartsWith(currentProject.RootNamespace)) {
										if (!currentProject.RootNamespace.Equals(TalreLio.Parser.Services.ParserService.globalNamespace)) {
											nsName = currentProject.RootNamespace + "." + nsName;
										}
									}
								}
							}
							
							identifierColl.SetIdentifierType(IdentifierType.NamespaceDeclaration);
							// The new namespace is registered both in the parser-wide list and
							// under its parent, and its last identifier points back at it as the
							// definition.
							INamespaceDeclaration ns = new NamespaceResolver(currentProjectFile, memberRegion, currentNamespaceDeclaration, nsName, this, identifierColl);
							identifierColl.SetIdentifierParent(ns);
							identifierColl.LastItem.Definition = ns;
							
							namespaceDeclarationList.Add(ns);
							currentNamespaceDeclaration.NamespaceDeclarations.Add(ns);
							
							this.CurrentToken.UpdateEndOfRegion(ns.Region);
							this.Step(EndOfLineTokenType);
							ns.Using = Using(ns);
							
							// Members are parsed recursively until end of file or the
							// KeywordCode41 and KeywordCode78 pair that closes the namespace. A
							// false member result stops early, and the closing Steps then log
							// whatever is missing.
							while (this.NextToken.Type != EndOfFileTokenType
							       && !(this.NextToken.Equals(Token.KeywordCode41) && this.LookUpToken(1).Equals(Token.KeywordCode78))) {
								if (!this.NamespaceMember(ns)) {
									break;
								}
							}
							
							this.Step(Token.KeywordCode41);
							this.Step(Token.KeywordCode78);
							this.CurrentToken.UpdateEndOfRegion(memberRegion);
							this.Step(EndOfLineTokenType);
							return true;
						}
					}
					return ParseTypeDeclaration(currentNamespaceDeclaration, null, attributes, curModifier, curToken, memberRegion);
				}
			}
			catch (InsufficientMemoryException) {
				throw;
			}
			catch (OutOfMemoryException) {
				throw;
			}
			catch (ParserException ex) {
				ex.InnerCallStack = ex.InnerException != null ? ex.InnerException.StackTrace : ex.StackTrace;
				GetExceptionService().LogExceptionHandler(ex);
				this.StepToTokens(EndOfFileTokenType);
			}
			catch (Exception ex) {
				ParserException newEx = new ParserException(ex.Message, this);
				newEx.InnerCallStack = ex.StackTrace;
				GetExceptionService().LogExceptionHandler(newEx);
				this.StepToTokens(EndOfFileTokenType);
			}
			return false;
		}
		
		/// <summary>
		/// Chooses the declaration by the next keyword and lets the matching TypeFactories method
		/// parse it. Only the enum and delegate results are added to typeList here. Nested results
		/// go into the enclosing class's collections. Returns false without reading any tokens when
		/// no keyword matches.
		/// </summary>
		internal bool ParseTypeDeclaration(INamespaceDeclaration currentNamespaceDeclaration, IClassInterface currentClass, AttributeSectionCollection attributes, MemberModifiers curModifier, IRegion curToken, IRegion memberRegion)
		{
			if (this.NextToken.Equals(Token.KeywordCode43)) {
				EnumDeclaration enumDeclaration = TypeFactories.CreateEnum(memberRegion, currentNamespaceDeclaration, currentClass, this, attributes, curModifier, curToken);
				typeList.Add(enumDeclaration);
				if (currentClass != null) {
					currentClass.InnerEnums.Add(enumDeclaration);
					currentClass.InnerTypeMembers.Add(enumDeclaration);
				}
				return true;
			}
			
			if (this.NextToken.Equals(Token.KeywordCode115)) {
				StructDeclaration structDeclaration = TypeFactories.CreateInterface(memberRegion, currentNamespaceDeclaration, currentClass, this, attributes, curModifier, curToken);
				if (currentClass != null) {
					currentClass.InnerStructs.Add(structDeclaration);
					currentClass.InnerTypeMembers.Add(structDeclaration);
				}
				return true;
			}
			
			if (this.NextToken.Equals(Token.KeywordCode64)) {
				InterfaceDeclaration3 interfaceDeclaration = TypeFactories.CreateStruct(memberRegion, currentNamespaceDeclaration, currentClass, this, attributes, curModifier, curToken);
				if (currentClass != null) {
					currentClass.InnerClasses.Add(interfaceDeclaration);
					currentClass.InnerTypeMembers.Add(interfaceDeclaration);
				}
				return true;
			}
			
			if (this.NextToken.Equals(Token.KeywordCode21)) {
				ClassDeclarationParser classDeclaration = TypeFactories.CreateClass(memberRegion, currentNamespaceDeclaration, currentClass, this, attributes, curModifier, curToken);
				if (currentClass != null) {
					currentClass.InnerClasses.Add(classDeclaration);
					currentClass.InnerTypeMembers.Add(classDeclaration);
				}
				return true;
			}
			
			// This branch's result is not kept or attached to currentClass.
			if (this.NextToken.Equals(Token.KeywordCode73)) {
				TypeFactories.CreateAttribute(memberRegion, currentNamespaceDeclaration, currentClass, this, attributes, curModifier, curToken);
				return true;
			}
			
			if (this.NextToken.Equals(Token.KeywordCode33)) {
				DelegateDeclarationParser delegateDeclaration = TypeFactories.CreateDelegate(memberRegion, currentNamespaceDeclaration, currentClass, this, attributes, curModifier, curToken);
				typeList.Add(delegateDeclaration);
				if (currentClass != null) {
					currentClass.InnerDelegates.Add(delegateDeclaration);
					currentClass.InnerTypeMembers.Add(delegateDeclaration);
				}
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Parses one option statement after KeywordCode87. It checks, in this fixed order, for
		/// explicit or strict with an optional KeywordCode86 or "off", then compare with binary or
		/// text, then infer with the same on/off form. Values are compared with object.Equals
		/// against lower-case strings, so matching is exact. The statement's region is kept in
		/// optionsRegion, and trailing terminators are consumed at the end.
		/// </summary>
		private void TranslateVersion()
		{
			optionsRegion = this.NextToken.Region;
			this.Step(Token.KeywordCode87);
			if (object.Equals(this.NextToken.Value, "explicit") || object.Equals(this.NextToken.Value, "strict")) {
				this.Step(IdentifierTokenType);
				if (this.NextToken.Equals(Token.KeywordCode86) || object.Equals(this.NextToken.Value, "off")) {
					this.Step();
				}
			}
			if (object.Equals(this.NextToken.Value, "compare")) {
				this.Step(IdentifierTokenType);
				if (object.Equals(this.NextToken.Value, "binary") || object.Equals(this.NextToken.Value, "text")) {
					this.Step(IdentifierTokenType);
				}
			}
			if (object.Equals(this.NextToken.Value, "infer")) {
				this.Step(IdentifierTokenType);
				if (this.NextToken.Equals(Token.KeywordCode86) || object.Equals(this.NextToken.Value, "off")) {
					this.Step();
				}
			}
			this.CurrentToken.UpdateEndOfRegion(optionsRegion);
			this.MatchStatementTerminator();
		}
		

		/// <summary>
		/// Calls TypeReference.Parse with all three flags true. Compare
		/// ResolveNamespaceOrTypeFullName, which passes false for the first two.
		/// </summary>
		internal IReturnType CreateReturnType()
		{
			TypeReference type = new TypeReference();
			type.Parse(this, true, true, true);
			
			return type;
		}
		
		
		// ***** parser implementation *****
		public override void Parse()
		{
			// Runs the file in order: the root namespace, leading blank lines, option statements
			// (a bad line is skipped to its end), using directives, global attributes, then
			// namespace members until end of file. AssignCommentParents runs in finally, so it
			// happens even when an exception escapes.
			try {
				this.assemblyAttributeSections = null;
				
				IProjectFile projectFile = this.currentProjectFile;
				string rootNamespace;
				if (this.currentProject == null) {
					rootNamespace = TalreLio.Parser.Services.ParserService.globalNamespace;
				} else {
					rootNamespace = this.currentProject.RootNamespace;
				}
				INamespaceDeclaration root = new NamespaceResolver(projectFile, null, rootNamespace, this, null);
				namespaceDeclarationList.Add(root);
				this.StepNormalEOL();
				
				while (this.NextToken.Equals(Token.KeywordCode87)) {
					try {
						this.TranslateVersion();
					}
					catch (ParserException ex) {
						this.StepToLineEnd(ex, null);
					}
				}
				
				root.Using = Using(root);
				
				// GetAttributes runs in global mode, so only assembly or module blocks are
				// consumed. The loop stops when nothing was collected, or when the collected
				// region ends at the offset recorded when the pass began.
				while (this.NextToken.Equals(Token.OperatorCode18)) {
					int attrEndOffset = this.NextToken.Region.EndOffset;
					AttributeSectionCollection attributes = GetAttributes(root, true);
					
					if (attributes != null && attributes.Count > 0) {
						this.GlobalAttributes.AddRange(attributes);
						this.StepNormalEOL();
						if (this.GlobalAttributes.AttributeRegion == null || this.GlobalAttributes.AttributeRegion.EndOffset == attrEndOffset) {
							break;
						}
					}
					else {
						break;
					}
				}
				
				// A false result from NamespaceMember means nothing more can be parsed as a
				// member, so the rest of the file is skipped and the loop ends.
				while (this.NextToken != null && this.NextToken.Type != EndOfFileTokenType) {
					if (this.NamespaceMember(root)) {
						continue;
					}
					if (this.NextToken != null && this.NextToken.Type != EndOfFileTokenType) {
						this.StepToTokens(EndOfFileTokenType);
					}
					break;
				}
				
				// Any token still left other than end of file turns into a thrown error, after the
				// finally block runs.
				if (this.NextToken != null && this.NextToken.Type != EndOfFileTokenType) {
					throw new ParserException("error: EOF expected", this);
				}
			}
			finally {
				this.AssignCommentParents();
			}
		}
		
		/// <summary>
		/// Only peeks, consuming nothing. End of line, end of file, SeparatorCode6 and
		/// SeparatorCode14 each count as a terminator.
		/// </summary>
		public override bool IsStatementTerminator()
		{
			IToken t = this.NextToken;
			return (t.Type == EndOfLineTokenType)
				|| t.Equals(Token.SeparatorCode6)
				|| t.Type == EndOfFileTokenType
				|| t.Equals(Token.SeparatorCode14);
		}
		
		/// <summary>
		/// Consumes any run of SeparatorCode6 and end-of-line tokens, including none at all. End of
		/// file and SeparatorCode14 are left in place, and nothing is ever logged.
		/// </summary>
		public override void MatchStatementTerminator()
		{
			IToken t = this.NextToken;

			while (t.Equals(Token.SeparatorCode6) || t.Type == EndOfLineTokenType) {
				this.Step();
				t = this.NextToken;
			}
		}
		
		/// <summary>
		/// Reads a list opened by SeparatorCode2 and KeywordCode136 and closed by SeparatorCode3.
		/// With a non-null parent it also renames the parent and registers each parameter, which
		/// requires a non-null ns because its Unit.TypesTable is used. With a null parent the
		/// parameters are parsed and dropped.
		/// </summary>
		public override void ParseTypeParameters(ITypeParameters parent, INamespaceDeclaration ns)
		{
			this.Step(Token.SeparatorCode2);
			this.Step(Token.KeywordCode136);
			this.SkipEndOfLines();
			
			ClassBaseCollection result = new ClassBaseCollection();
			
			while (!this.NextToken.Equals(Token.SeparatorCode3)) {
				TypeParameterDeclaration item = new TypeParameterDeclaration();
				item.Parse(parent, this, ns);
				result.Add(item);
				if (!this.NextToken.Equals(Token.SeparatorCode5)) {
					break;
				}
				this.Step(Token.SeparatorCode5);
				this.SkipEndOfLines();
			}
			
			this.SkipEndOfLines();
			this.Step(Token.SeparatorCode3);
			
			if (parent != null) {
				int nLen = result.Count;
				string parentName = string.Empty;
				IClassInterface parentClass = parent as IClassInterface;
				if (parentClass != null) {
					// A class gets the parameter count appended: "N.C" with two parameters becomes
					// "N.C`2". A method is prefixed with its parent's name as well: "M" under
					// "N.C" with one parameter becomes "N.C.M`1".
					parentClass.FullyQualifiedName = parentClass.FullyQualifiedName + "`" + nLen.ToString(CultureInfo.InvariantCulture);
					parentName = parentClass.FullyQualifiedName;
				}
				else {
					IMethod parentMethod = parent as IMethod;
					if (parentMethod != null) {
						parentMethod.FullyQualifiedName = parentMethod.Parent.FullyQualifiedName + "." + parentMethod.FullyQualifiedName + "`" + nLen.ToString(CultureInfo.InvariantCulture);
						parentName = parentMethod.FullyQualifiedName;
					}
				}
				
				for (int i=0; i<nLen; i++) {
					IClassBase obj = result[i];
					// Each parameter's name hangs off the renamed parent, for example "N.C`2.T".
					// The resolved type is then added to the parent's TypeParameters and to the
					// unit's TypesTable.
					obj.FullyQualifiedName = parentName + "." + obj.Name;
					ITypeParameter tp = TypeFactories.ResolveClass(this, parent, ns, obj);
					parent.TypeParameters.Add(tp);
					ns.Unit.TypesTable.Add(tp);
				}
			}
		}
		
		/// <summary>
		/// Same list shape as ParseTypeParameters, but each entry is parsed as a TypeReference and
		/// appended to returnTypes. Empty slots between separators add nothing.
		/// </summary>
		public override void ParseGenericArguments(ReturnTypeCollection returnTypes)
		{
			this.Step(Token.SeparatorCode2);
			this.Step(Token.KeywordCode136);
			this.SkipEndOfLines();
			
			while (!this.NextToken.Equals(Token.SeparatorCode3)) {
				if (!this.NextToken.Equals(Token.SeparatorCode5)) {
					IReturnType curType = new TypeReference();
					((TypeReference)curType).Parse(this);
					returnTypes.Add(curType);
				}
				if (!this.NextToken.Equals(Token.SeparatorCode5)) {
					break;
				}
				this.Step(Token.SeparatorCode5);
				this.SkipEndOfLines();
			}
			
			this.SkipEndOfLines();
			this.Step(Token.SeparatorCode3);
		}
		
		public override void ParseGenericConstraints(ITypeParameters parent)
		{
		}
		
		/// <summary>
		/// Steps at least once before testing, unless already at end of file, so the token current
		/// on entry never counts as a match. Stops with the first matching token left as NextToken,
		/// unconsumed, or at end of file. An IToken entry matches by Equals, and an int entry
		/// matches the token's type. A ParserException raised while stepping is logged and
		/// swallowed.
		/// </summary>
		public override void StepToTokens(params object[] tokens)
		{
			try {
				int length = tokens.Length;
				bool stopLooking = false;
				
				while (!stopLooking && this.NextToken.Type != EndOfFileTokenType) {
					this.Step();
					
					for (int i=0; i<length; i++) {
						IToken token = tokens[i] as IToken;
						if (token != null) {
							
							if (this.NextToken.Equals(token)) {
								stopLooking = true;
							}
						}
						if (tokens[i] is int) {
							int tokenType = this.NextToken.Type;
							// int.Equals(object) is true only for a boxed int with the same value,
							// so IToken entries never match here.
							if (tokenType.Equals(tokens[i])) {
								stopLooking = true;
							}
						}
					}
				}
			}
			catch (ParserException ex) {
				GetExceptionService().LogExceptionHandler(ex);
			}
		}
		
		/// <summary>
		/// Logs the error and skips to the next SeparatorCode6 or end of line. It extends the
		/// region to the token before that terminator, consumes the terminator and any following
		/// blank lines, and so leaves the parser at the start of the next statement.
		/// </summary>
		public override void StepToLineEnd(ParserException ex, IRegion region)
		{
			GetExceptionService().LogExceptionHandler(ex);
			this.StepToTokens(Token.SeparatorCode6, EndOfLineTokenType);
			if (region != null) {
				this.CurrentToken.UpdateEndOfRegion(region);
			}
			this.Step();
			this.StepNormalEOL();
		}
		
		/// <summary>
		/// The analyzer is linked back to this parser through Unit, and a new token list is built
		/// over it with an end-of-file sentinel. A null analyzer clears the field but leaves the
		/// old tokenStream in place.
		/// </summary>
		public override void SetAnalyzer(IAnalyzer analyzer)
		{
			sourceAnalyzer = analyzer;
			if (analyzer != null) {
				sourceAnalyzer.Unit = this;
				tokenStream = new TokenList(sourceAnalyzer, new Token(EndOfFileTokenType, null));
			}
		}
		
		/// <summary>
		/// Only peeks. The identifier "assembly" (case-insensitive) gives Assembly, the
		/// ModuleKeyword keyword gives Module, and anything else gives All, meaning no explicit
		/// target. An identifier's Value is cast to string.
		/// </summary>
		private System.AttributeTargets AttributeTarget()
		{
			if (this.NextToken.Type == IdentifierTokenType) {
				string targetName = (string)this.NextToken.Value;
				switch (targetName.ToLowerInvariant()) {
					case "assembly":
						return AttributeTargets.Assembly;
				}
				return AttributeTargets.All;
			}
			
			if (this.NextToken.Type == KeywordTokenType) {
				int keyword = (int)this.NextToken.Value;
				if (keyword == ModuleKeyword) {
					return AttributeTargets.Module;
				}
				return AttributeTargets.All;
			}
			
			return AttributeTargets.All;
		}
		
		/// <summary>
		/// The attribute name is resolved with generics processed, and its identifiers are parented
		/// to the entry. The argument list is optional.
		/// </summary>
		private AttributeSection.AttributeEntry ParseAttribute(IAttributeSection attributeSection, object parent)
		{
			AttributeSection.AttributeEntry attribute = new AttributeSection.AttributeEntry(attributeSection);
			attribute.Name = ResolveNamespaceOrTypeFullName(attribute.DeclarationIdentifiers, true);
			attribute.DeclarationIdentifiers.SetIdentifierParent(attribute);
			
			if (this.NextToken.Equals(Token.SeparatorCode2)) {
				this.Step(Token.SeparatorCode2);
				this.SkipEndOfLines();
				
				while (!this.NextToken.Equals(Token.SeparatorCode3)) {
					int tokenType = this.NextToken.Type;
					// A named argument is detected with a three-token lookahead: an identifier or
					// keyword, then SeparatorCode6, then OperatorCode7. Anything else is parsed as
					// a single positional expression.
					bool isNamedArgument = (tokenType == IdentifierTokenType || tokenType == KeywordTokenType)
						&& this.LookUpToken(1).Equals(Token.SeparatorCode6)
						&& this.LookUpToken(2).Equals(Token.OperatorCode7);
					
					if (isNamedArgument) {
						// A named argument becomes an Assignment expression with a SimpleName
						// child tagged NamedArgument and a value child. Both kinds are stored in
						// PositionalArguments, and their expressions are parented to the caller's
						// parent, or to the attribute when that is null.
						ExpressionNode2 assignment = new ExpressionNode2(this, parent ?? attribute);
						assignment.ExpressionType = ExpressionType.Assignment;
						ExpressionNode2 nameExpression = new ExpressionNode2(this, assignment);
						nameExpression.ExpressionType = ExpressionType.SimpleName;
						nameExpression.Identifiers.Add(new MemoryIdentifier(this.NextToken.OriginalValue, this.NextToken.Region, nameExpression, IdentifierType.NamedArgument));
						assignment.InnerExpressions.Add(nameExpression);
						this.IdentifierOrKeyword();
						this.Step(Token.SeparatorCode6);
						this.Step(Token.OperatorCode7);
						ExpressionNode2 valueExpression = new ExpressionNode2(this, assignment);
						valueExpression.ParseExpression();
						assignment.InnerExpressions.Add(valueExpression);
						attribute.PositionalArguments.Add(assignment);
						this.SkipEndOfLines();
					}
					else {
						ExpressionNode2 argument = new ExpressionNode2(this, parent ?? attribute);
						argument.ParseExpression();
						attribute.PositionalArguments.Add(argument);
					}
					
					if (!this.NextToken.Equals(Token.SeparatorCode5)) {
						break;
					}
					this.Step(Token.SeparatorCode5);
					this.SkipEndOfLines();
				}
				
				this.SkipEndOfLines();
				this.Step(Token.SeparatorCode3);
			}
			
			return attribute;
		}
	}
}
