/*
 * Builds a code model from a C# source file by walking the analyzer's tokens through a shared
 * lookahead cursor. Parse creates the root namespace declaration, consumes extern aliases and
 * using directives, then repeatedly hands control to NamespaceMember, which recurses into nested
 * namespaces or delegates types to ClassFactory; leftover content becomes top-level statements of
 * a generated program class. Every helper reads NextToken and advances through Step, so each call
 * leaves the cursor just past what it consumed and the next helper starts from there. Parse errors
 * are mostly logged through the handled-exception service and recovered by skipping ahead to a
 * chosen token, so one bad construct does not end the whole file. SetAnalyzer must run before any
 * parsing, because it creates the token list that every Step call uses.
 */
using System;
using System.Globalization;
using System.Runtime;
using TalreLio.CodeObjectModel.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	/// <summary>
	/// Parser for C# compilation units.
	/// </summary>
	internal sealed class CSharpCompilationUnitParser : ParserBase
	{
		private const int IdentifierTokenType = 1;
		private const int KeywordTokenType = 2;
		private const int EofTokenType = 15;

		#region TypeLabel struct

		/// <summary>
		/// Pairs a CLR type name with its C# alias; one row of the predefined-type lookup used in
		/// both directions.
		/// </summary>
		private struct TypeLabel
		{
			public string Name;
			public string ShortTypeName;

			public TypeLabel(string name, string shortTypename)
			{
				Name = name;
				ShortTypeName = shortTypename;
			}
		}

		#endregion

		/// <summary>
		/// Alias table filled once by the static constructor; lookups scan it in index order, so
		/// when two rows share a name the lower index wins.
		/// </summary>
		private static readonly TypeLabel[] _outputTypeLabels;

		#region constructor

		/// <summary>
		///     Initializes a new instance of the <see cref="CSharpCompilationUnitParser" /> class.
		/// </summary>
		/// <param name="ProjFile">Project file</param>
		/// <param name="ana">The analyzer.</param>
		public CSharpCompilationUnitParser(IProjectFile ProjFile, IAnalyzer ana)
		{
			projectFile = ProjFile;
			project = ProjFile.Project;
			SetAnalyzer(ana);
			language = ProjectLanguage.CSharp;
		}

		/// <summary>
		/// Fills the alias table. Both "object" and "dynamic" map to System.Object, so
		/// GetPartTypeName("System.Object") returns "object" (index 1 precedes 17), while
		/// GetFullTypeName("dynamic") still yields "System.Object".
		/// </summary>
		static CSharpCompilationUnitParser()
		{
			_outputTypeLabels = new TypeLabel[18];
			_outputTypeLabels[0] = new TypeLabel("System.Void", "void");
			_outputTypeLabels[1] = new TypeLabel("System.Object", "object");
			_outputTypeLabels[2] = new TypeLabel("System.Boolean", "bool");
			_outputTypeLabels[3] = new TypeLabel("System.Byte", "byte");
			_outputTypeLabels[4] = new TypeLabel("System.SByte", "sbyte");
			_outputTypeLabels[5] = new TypeLabel("System.Char", "char");
			_outputTypeLabels[6] = new TypeLabel("System.Enum", "enum");
			_outputTypeLabels[7] = new TypeLabel("System.Int16", "short");
			_outputTypeLabels[8] = new TypeLabel("System.Int32", "int");
			_outputTypeLabels[9] = new TypeLabel("System.Int64", "long");
			_outputTypeLabels[10] = new TypeLabel("System.UInt16", "ushort");
			_outputTypeLabels[11] = new TypeLabel("System.UInt32", "uint");
			_outputTypeLabels[12] = new TypeLabel("System.UInt64", "ulong");
			_outputTypeLabels[13] = new TypeLabel("System.Single", "float");
			_outputTypeLabels[14] = new TypeLabel("System.Double", "double");
			_outputTypeLabels[15] = new TypeLabel("System.Decimal", "decimal");
			_outputTypeLabels[16] = new TypeLabel("System.String", "string");
			_outputTypeLabels[17] = new TypeLabel("System.Object", "dynamic");
		}

		#endregion

		/// <summary>
		/// Gets the full qualified name of the member.
		/// </summary>
		/// <param name="parentClass">The parent class.</param>
		/// <param name="curName">Name of the member.</param>
		/// <returns></returns>
		public override string GetFullQualifiedMemberName(IClassInterface parentClass, string curName)
		{
			// A null parent gives null rather than a bare name; for parent "N.C" and curName "M"
			// the result is "N.C.M".
			if (parentClass != null)
				return parentClass.FullyQualifiedName + "." + curName;
			else
				return null;
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public override void Clear()
		{
			// After Clear both the token list and the analyzer are null, so SetAnalyzer must be
			// called again before any Step or parse method is used.
			if (tokenList != null)
			{
				tokenList.Clear();
				tokenList = null;
			}

			if (analyzer != null)
			{
				analyzer.Clear();
				analyzer = null;
			}
		}

		/// <summary>
		/// Steps the specified t.
		/// </summary>
		/// <param name="t">The t.</param>
		/// <returns>true if table value match the current token value</returns>
		public override bool Step(IToken t)
		{
			// A null token counts as a mismatch. On a match the cursor advances and true is
			// returned; on any mismatch a ParserException is thrown and the cursor stays put, so
			// callers never see false from this overload.
			bool bReturn = (t != null) && t.Equals(NextToken);
			if (!bReturn)
			{
				if (t != null)
					throw new ParserException(string.Format(CultureInfo.InvariantCulture, "error: identifier '{0}' expected", t), this);
				else
					throw new ParserException(string.Format(CultureInfo.InvariantCulture, "error: identifier '{0}' expected", "unknown"), this);
			}
			Step();
			return bReturn;
		}

		/// <summary>
		/// Steps the specified t.
		/// </summary>
		/// <param name="t">The t.</param>
		/// <returns>true if table value match the current token type</returns>
		public override bool Step(int t)
		{
			// The expected type is tested against the next token's type as a bit set. Unlike the
			// IToken overload, a mismatch is only logged: the cursor still advances and false is
			// returned, which keeps parsing moving through malformed input.
			bool bReturn = BitArrayHelper.ValueIn(ref t, NextToken.Type);
			if (!bReturn)
			{
				GetHandledExceptionService().LogExceptionHandler(Utils.CreateException(new ParserException(string.Format(CultureInfo.InvariantCulture, "error: identifier type '{0}' expected", TokenKinds.DumpToken(t)), this)));
			}
			Step();
			return bReturn;
		}

		/// <summary>
		/// Steps this instance.
		/// </summary>
		public override void Step()
		{
			// Advances the shared lookahead by one token; reaching a null token is treated as an
			// internal error rather than end of input, since end of input arrives as an EOF-typed
			// token.
			if (tokenList.GetNext() == null)
			{
				throw new ParserException(
					"error: unexpected coding error : next token is null",
					this);
			}
		}

		/// <summary>
		/// Resolves the namespace or type full name.
		/// </summary>
		/// <param name="identifiers">The identifiers.</param>
		/// <param name="processGenerics">Whether generic arguments are processed.</param>
		/// <returns></returns>
		public override string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool processGenerics)
		{
			// The public overload never marks the last identifier as a type access; the private
			// overload does that when asked.
			return ResolveNamespaceOrTypeFullName(identifiers, false, processGenerics);
		}

		/// <summary>
		/// Parses a type or namespace name at the cursor, appends every identifier it contains to
		/// the caller's collection, and returns the resolved full name. With
		/// createIdentifiersParentSet the final identifier is retyped as TypeAccess, e.g. in
		/// "A.B.C" only the "C" identifier changes.
		/// </summary>
		private string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool createIdentifiersParentSet, bool processGenerics)
		{
			IReturnType output = new ParsedReturnType();
			((ParsedReturnType)output).Parse(this, false, false, processGenerics); // Parse and Create type
			identifiers.AddRange(output.GetAllIdentifiers()); // Get all identifiers from the return type and append them to the identifier collection

			if (createIdentifiersParentSet)
			{
				if (identifiers != null)
					if (identifiers.Count > 0)
						if (identifiers.LastItem != null)
							identifiers.LastItem.Type = IdentifierType.TypeAccess;
			}

			return output.FullyQualifiedName;
		}

		/// <summary>
		/// Parses a type name and registers each of its generic arguments as a type parameter under
		/// the parent's name. The out parameter is then repointed: to the parsed parent return type
		/// when there is one, otherwise to the namespace part of the name, or to null when the name
		/// has no dot.
		/// </summary>
		internal string ParseTypeName(IdentifierCollection idc, IClassInterface parent, out IReturnType output, ClassBaseCollection parentTypeParameters, INamespaceDeclaration parentNamespaceDeclaration)
		{
			output = new ParsedReturnType();

			try
			{
				((ParsedReturnType)output).Parse(this, false, false);
				idc.AddRange(output.DeclarationIdentifiers);
				string fullqualifiedname = output.FullyQualifiedName;
				ReturnTypeCollection rt = output.GenericArguments;
				if (rt != null)
					for (int i = rt.Count, j = 0; j < i; j++)
					{
						IReturnType ret = rt[j];
						// Each generic argument becomes a type parameter named after the parent
						// class plus the parsed name, and is recorded both on the caller's
						// collection and in the unit-wide types table.
						ITypeParameter tp = ClassFactory.CreateReturnType(this, parent.FullyQualifiedName + "." + fullqualifiedname, parentNamespaceDeclaration, ret);
						parentTypeParameters.Add((IClassBase)tp);
						typesTable.Add((IClassBase)tp);
					}
				if (output.ParentReturnType != null)
				{
					output = output.ParentReturnType;
				}
				else
				{
					// With no parent return type the output is reused to describe the enclosing
					// namespace: for "A.B.C" its name becomes "A.B", its generic arguments are
					// emptied, and "A.B.C" is still returned.
					string nsName = output.FullyQualifiedName;
					if (nsName != null)
					{
						int pos = nsName.LastIndexOf('.');
						if (pos > 0)
						{
							output.FullyQualifiedName = nsName.Substring(0, pos);
							output.GenericArguments = new ReturnTypeCollection();
							return fullqualifiedname;
						}
					}
					// A name without a dot past its first character has no namespace part, so the
					// caller receives a null output.
					output = null;
				}
				return fullqualifiedname;
			}
			catch (OutOfMemoryException)
			{
				// Out-of-memory is rethrown untouched; every other failure is logged and turned
				// into a single "invalid type" ParserException naming the next token's kind.
				throw;
			}
			catch (ParserException pex)
			{
				GetHandledExceptionService().LogExceptionHandler(new ParserException(Utils.CreateException(pex)));
				throw new ParserException(string.Format(CultureInfo.InvariantCulture, "error: invalid type '{0}'", TokenKinds.DumpToken(NextToken.Type)), this);
			}
			catch (Exception exc)
			{
				GetHandledExceptionService().LogExceptionHandler(exc);
				throw new ParserException(string.Format(CultureInfo.InvariantCulture, "error: invalid type '{0}'", TokenKinds.DumpToken(NextToken.Type)), this);
			}
		}

		/// <summary>
		/// Gets the name of the part type.
		/// </summary>
		/// <param name="newtype">The newtype.</param>
		/// <returns></returns>
		public override string GetPartTypeName(string newtype)
		{
			// Maps a CLR full name to its C# alias by ordinal comparison; unknown names and null
			// come back unchanged.
			if (newtype != null)
				for (int i = _outputTypeLabels.Length, j = 0; j < i; j++)
				{
					if (string.Equals(newtype, _outputTypeLabels[j].Name, StringComparison.Ordinal))
						return _outputTypeLabels[j].ShortTypeName;
				}
			return newtype;
		}

		/// <summary>
		/// Gets the name of the full type.
		/// </summary>
		/// <param name="newtype">The newtype.</param>
		/// <returns></returns>
		public override string GetFullTypeName(string newtype)
		{
			// Reverse mapping from C# alias to CLR name; the length test skips the string
			// comparison for rows that cannot match, and unknown or null input is returned as is.
			if (newtype != null)
				for (int i = _outputTypeLabels.Length, j = 0; j < i; j++)
				{
					string s = _outputTypeLabels[j].ShortTypeName;
					if (newtype.Length == s.Length)
					{
						if (String.Compare(newtype, s, StringComparison.Ordinal) == 0)
						{
							return _outputTypeLabels[j].Name;
						}
					}
				}
			return newtype;
		}

		/// <summary>
		/// Determines whether the specified word is a keyword.
		/// </summary>
		/// <param name="word">The word.</param>
		/// <returns><c>true</c> if the specified word is a keyword; otherwise, <c>false</c>.</returns>
		public static bool IsReservedWord(String word)
		{
			try
			{
				// A new keyword table is created on every call.
				return ((IKeyWord)new KeywordTable()).IsKeyWord(word);
			}
			finally {
			}
		}

		/// <summary>
		/// Determines whether the specified word is a keyword.
		/// </summary>
		/// <param name="word">The word.</param>
		/// <returns><c>true</c> if the specified word is a keyword; otherwise, <c>false</c>.</returns>
		public override bool IsKeyword(string word)
		{
			try
			{
				// Same keyword lookup as IsReservedWord, exposed through the parser instance.
				return ((IKeyWord)new KeywordTable()).IsKeyWord(word);
			}
			finally {
			}
		}

		/// <summary>
		/// Determines whether the specified token is a predefined type.
		/// </summary>
		/// <param name="t">The t.</param>
		/// <returns>
		/// 	<c>true</c> if the specified token is a predefined type; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsPredefinedType(IToken t)
		{
			// Only keyword tokens can be predefined types; the keyword's numeric value is then
			// checked against the analyzer's keyword set.
			if (t != null)
			{
				int tk = t.Type;
				if (BitArrayHelper.ValueIn(ref tk, KeywordTokenType))
					return Analyzer.Keywords.IsType((int)t.Value);
			}
			return false;
		}

		/// <summary>
		/// Skips the extern alias directives.
		/// </summary>
		private void SkipExternDirective()
		{
			// Loops while the next two tokens are Extern followed by Alias, consuming four tokens
			// per directive, so any number of consecutive extern alias lines are skipped without
			// building model objects.
			while (NextToken.Equals(TokenKinds.Extern) && LookUpToken(1).Equals(TokenKinds.Alias))
			{
				bool tmp = Step(TokenKinds.Extern);
				tmp = Step(TokenKinds.Alias);
				tmp = Step(IdentifierTokenType);
				tmp = Step(TokenKinds.Semicolon);
			}
		}

		/// <summary>
		/// Parse Using
		/// </summary>
		public override IUsing Using(INamespaceDeclaration currentNamespaceDeclaration)
		{
			// The directive's region starts at the first using keyword; when the block does not
			// begin with one, no region is tracked and the returned directive has only the
			// empty-alias entry.
			IRegion region = null;
			if (NextToken.Equals(TokenKinds.UsingKeyword))
			{
				region = NextToken.Region;
			}
			IUsing ret = new UsingDirective(region, this, currentNamespaceDeclaration);
			// The enclosing namespace itself is registered under the empty alias key before any
			// explicit using is read.
			IUsingMember magicUsing = new UsingMember(ret, currentNamespaceDeclaration.FullyQualifiedName);
			ret.Aliases.Add(string.Empty, magicUsing);
			string lastAlias = string.Empty;
			IdentifierCollection lastIdentifiers = new IdentifierCollection();
			if (region != null)
				CurrentToken.UpdateEndOfRegion(region);
			while (NextToken.Equals(TokenKinds.UsingKeyword))
			{
				try
				{
					//parse using statement
					bool tmp = Step(TokenKinds.UsingKeyword);
					// using static
					if (NextToken.Type == KeywordTokenType && (int)NextToken.Value == 66)
						tmp = Step(KeywordTokenType);
					IdentifierCollection identifiers = new IdentifierCollection();
					// The first name is read as a type access; if a Plus token follows, it is
					// reinterpreted as an alias name and the text after Plus is the target.
					lastAlias = ResolveNamespaceOrTypeFullName(identifiers, true);
					// alias found, get namespace
					if (NextToken.Equals(TokenKinds.Plus))
					{
						tmp = Step(TokenKinds.Plus);
						// In the alias form the alias identifiers become plain names, while the
						// target's identifiers are typed as Namespace and owned by the new member,
						// which is stored in Aliases under the alias text.
						identifiers.SetIdentifierType(IdentifierType.Name);
						IdentifierCollection ns = new IdentifierCollection();
						IUsingMember usemember = new UsingMember(ret, ResolveNamespaceOrTypeFullName(ns, true), lastAlias);
						ns.SetIdentifierParent(usemember);
						ns.SetIdentifierType(IdentifierType.Namespace);
						((IDeclarationIdentifiers)usemember).DeclarationIdentifiers.AddRange(ns);
						identifiers.AddRange(ns);
						ret.Aliases.Add(lastAlias, usemember);
					}
					else
					{
						// Without an alias the parsed name itself is the imported namespace and
						// goes into Usings rather than Aliases.
						IUsingMember usemember = new UsingMember(ret, lastAlias);
						identifiers.SetIdentifierParent(usemember);
						identifiers.SetIdentifierType(IdentifierType.Namespace);
						((IDeclarationIdentifiers)usemember).DeclarationIdentifiers.AddRange(identifiers);
						ret.Usings.Add(usemember);
					}
					lastIdentifiers.AddRange(identifiers);
					NextToken.UpdateEndOfRegion(region);
					tmp = Step(TokenKinds.Semicolon);
				}
				catch (ParserException ex)
				{
					// A malformed directive is logged and skipped up to and past its Semicolon
					// token, so the loop can continue with the next using.
					StepToLineEnd(ex, region);
				}
			}
			return ret;
		}

		/// <summary>
		/// Array initializer : eg new Type[] { .... }
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <param name="parent">The parent.</param>
		public override void ArrayInitializer(IExpression expression, object parent)
		{
			// Expects the cursor on a Keyword token opening the initializer; a null expression
			// consumes nothing.
			if (expression != null)
			{
				bool tmp = Step(TokenKinds.Keyword);
				expression.ExpressionType = ExpressionType.IArrayInitializer;
				ExpressionParser nexpression = null;
				// An immediate EndOfStatement means an empty initializer with no inner
				// expressions.
				if (!NextToken.Equals(TokenKinds.EndOfStatement))
				{
					nexpression = new ExpressionParser(this, parent);
					// A nested Keyword token starts a nested initializer, parsed recursively into
					// its own inner expression.
					if (NextToken.Equals(TokenKinds.Keyword))
					{
						ArrayInitializer(nexpression, parent);
					}
					else
						nexpression.ParseConditionalExpression();

					expression.InnerExpressions.Add(nexpression);
					// Elements are separated by OpenBracket tokens; a separator directly followed
					// by EndOfStatement ends the loop, allowing a trailing separator as in the
					// example.
					while (NextToken.Equals(TokenKinds.OpenBracket))
					{
						tmp = Step(TokenKinds.OpenBracket);
						nexpression = new ExpressionParser(this, parent);

						if (NextToken.Equals(TokenKinds.Keyword))
						{
							ArrayInitializer(nexpression, parent);
						}
						else
						{
							if (NextToken.Equals(TokenKinds.EndOfStatement)) // eg new Type[] { 1, 2, 3, }
								break;
							nexpression.ParseConditionalExpression();
						}
						expression.InnerExpressions.Add(nexpression);
					}
				}
				tmp = Step(TokenKinds.EndOfStatement);
			}
		}

		/// <summary>
		/// Parses the parameter list.
		/// </summary>
		/// <returns>ParameterCollection</returns>
		public override ParameterCollection ParameterList(IMember parent)
		{
			// One parameter is always parsed before looking for OpenBracket separators, so the
			// result never has fewer than one entry.
			ParameterCollection ret = new ParameterCollection();
			ParameterParser param = new ParameterParser(this, parent);
			param.ParseParameter();
			ret.Add(param);
			while (NextToken.Equals(TokenKinds.OpenBracket))
			{
				bool tmp = Step(TokenKinds.OpenBracket);
				param = new ParameterParser(this, parent);
				param.ParseParameter();
				ret.Add(param);
			}
			return ret;
		}

		/// <summary>
		/// Parses the Inheritance eg : class Innermost : Inner, IDisposable
		/// </summary>
		/// <param name="typeDeclaration">The type declaration.</param>
		/// <param name="identifiersList">The identifiers list.</param>
		/// <returns></returns>
		public override ReturnTypeCollection Inheritance(ITypeDeclaration typeDeclaration, IdentifierCollectionList identifiersList)
		{
			// A null identifiers list skips parsing entirely and returns an empty collection
			// without moving the cursor.
			ReturnTypeCollection ret = new ReturnTypeCollection();
			if (identifiersList != null)
			{
				IReturnType first = new ParsedReturnType();
				((ParsedReturnType)first).Parse(this);
				ret.Add(first);
				identifiersList.Add(first.GetAllIdentifiers());
				// When an Identifier token follows the first base type, an argument list is
				// consumed up to its Colon token; the argument expressions are parsed only to
				// advance the cursor and are not stored.
				if (NextToken.Equals(TokenKinds.Identifier))
				{
					bool tmp = Step(TokenKinds.Identifier);
					if (!NextToken.Equals(TokenKinds.Colon))
					{
						ExpressionParser exp = new ExpressionParser(this, null);
						exp.ParseParameter();
						while (!NextToken.Equals(TokenKinds.Colon))
						{
							tmp = Step(TokenKinds.OpenBracket);
							exp = new ExpressionParser(this, null);
							exp.ParseParameter();
						}
					}
					tmp = Step(TokenKinds.Colon);
				}
				// Further base types follow OpenBracket separators; each one's identifiers are
				// added to the list in the same order as the return types.
				while (NextToken.Equals(TokenKinds.OpenBracket))
				{
					bool tmp = Step(TokenKinds.OpenBracket);
					first = new ParsedReturnType();
					((ParsedReturnType)first).Parse(this);
					ret.Add(first);
					identifiersList.Add(first.GetAllIdentifiers());
				}
			}

			return ret;
		}

		/// <summary>
		/// Not used in C#.
		/// </summary>
		/// <param name="member"></param>
		public override void ParseImplements(IMember member)
		{
		}

		/// <summary>
		/// Parses an identifier or a keyword.
		/// </summary>
		public override void IdentifierOrKeyword()
		{
			// Accepts either token type; otherwise the error is logged and one token is still
			// consumed, so callers always make progress.
			int tk = NextToken.Type;
			if (BitArrayHelper.ValueIn(ref tk, IdentifierTokenType))
			{
				bool tmp = Step(IdentifierTokenType);
				return;
			}
			tk = NextToken.Type;
			if (BitArrayHelper.ValueIn(ref tk, KeywordTokenType))
			{
				bool tmp = Step(KeywordTokenType);
				return;
			}

			GetHandledExceptionService().LogExceptionHandler(Utils.CreateException(new ParserException(@"error: identifier or keyword expected", this)));
			Step();
		}

		/// <summary>
		/// Determines whether the specified token is an modifier.
		/// private protected internal new override public readonly sealed static unsafe volatile virtual
		/// </summary>
		/// <param name="t">The token.</param>
		/// <returns>
		/// 	The modifier of the token, or <c>None</c>.
		/// </returns>
		public override MemberModifiers IsModifier(IToken t)
		{
			// Async is an identifier token, so it is checked before the keyword-only test;
			// ProtectedPrivate is compared as a whole token.
			int tk = t.Type;
			if (BitArrayHelper.ValueIn(ref tk, IdentifierTokenType))
			{
				if (t.Equals(TokenKinds.Async))
					return MemberModifiers.Async;
			}

			if (t.Equals(TokenKinds.ProtectedPrivate))
				return MemberModifiers.ProtectedPrivate;
			// no keyword
			if (t.Type != KeywordTokenType)
				return MemberModifiers.None;

			// The keyword's numeric value selects the modifier; any keyword value not listed
			// yields None.
			int keyword = (int)t.Value;
			switch (keyword)
			{
				case 4: return MemberModifiers.New;
				case 68: return MemberModifiers.Private;
				case 69: return MemberModifiers.Protected;
				case 71: return MemberModifiers.Internal;
				case 70: return MemberModifiers.Public;
				case 59: return MemberModifiers.Abstract;
				case 65: return MemberModifiers.NotOverridable;
				case 66: return MemberModifiers.Static;
				case 64: return MemberModifiers.Virtual;
				case 67: return MemberModifiers.Override;
				case 63: return MemberModifiers.Const;
				case 62: return MemberModifiers.ReadOnly;
				case 31: return MemberModifiers.Unsafe;
				case 30: return MemberModifiers.Partial;
				case 76: return MemberModifiers.Declare;
				case 57: return MemberModifiers.Volatile;
			}

			return MemberModifiers.None;
		}

		/// <summary>
		/// Parses the attribute block : [System.Serializable()].
		/// </summary>
		/// <returns></returns>
		private AttributeSectionCollection ParseAttributesInternal(object parent, bool isGlobal)
		{
			AttributeSectionCollection ret = new AttributeSectionCollection();
			// The overall attribute region starts at the first token and is extended after every
			// section; old remembers where the current section began so the cursor can be rewound.
			ret.AttributeRegion = NextToken.Region; // Create a new region
			IToken old = NextToken;
			while (NextToken.Equals(TokenKinds.Arrow))
			{
				// Each section gets a cloned region, so extending it does not move the shared
				// overall region.
				IRegion subregion = NextToken.Region.Clone();
				var attrSect = new AttributeSection2(projectFile, subregion, parent);
				bool tmp;
				try
				{
					tmp = Step(TokenKinds.Arrow); // eat up '['
					// All serves as the "no explicit target" result; only a real target makes the
					// parser consume the target word and the following Arrow2 token.
					AttributeTargets kind = IsAttributeTarget();
					if (!kind.Equals(AttributeTargets.All))
					{
						if (isGlobal)
						{
							// In global mode a section whose target is neither assembly nor module
							// is not consumed: the cursor is rewound to that section's start and
							// only the sections parsed so far are returned.
							if (!(kind == AttributeTargets.Assembly || kind == AttributeTargets.Module))
							{
								SetStartToken(old);
								CurrentToken.UpdateEndOfRegion(ret.AttributeRegion);
								return ret;
							}
						}
						attrSect.AttributeTarget = kind;
						Step(); // id
						tmp = Step(TokenKinds.Arrow2); // :
					}

					attrSect.Attributes.Add(ParseAttribute(attrSect, parent));

					// Attributes inside one section are separated by OpenBracket tokens; a Dot
					// token right after a separator ends the section.
					while (NextToken.Equals(TokenKinds.OpenBracket))
					{
						tmp = Step(TokenKinds.OpenBracket);
						if (NextToken.Equals(TokenKinds.Dot))
							break;
						attrSect.Attributes.Add(ParseAttribute(attrSect, parent));
					}
					// Any leftover tokens before the closing Dot are skipped; on a ParserException
					// the same skip is used, so the section is still closed and added.
					if (!NextToken.Equals(TokenKinds.Dot))
						StepToTokens(TokenKinds.Dot);
				}
				catch (ParserException ex)
				{
					GetHandledExceptionService().LogExceptionHandler(new ParserException(Utils.CreateException(ex)));
					StepToTokens(TokenKinds.Dot);
				}
				NextToken.UpdateEndOfRegion(subregion);
				NextToken.UpdateEndOfRegion(ret.AttributeRegion);
				tmp = Step(TokenKinds.Dot);
				old = NextToken;
				// Assembly-targeted sections are also collected for the whole file, and the
				// project's cached assembly attributes for this file are set to null so they are
				// rebuilt.
				if (attrSect.AttributeTarget == AttributeTargets.Assembly)
				{
					if (assemblyAttributes == null)
						assemblyAttributes = new AttributeSectionCollection();
					assemblyAttributes.Add(attrSect);
					project.AssemblyAttributesCache[projectFile.FullName] = null; // reset cache
				}
				ret.Add(attrSect);
			}
			return ret;
		}

		/// <summary>
		/// Parses the attribute block : [System.Serializable()].</summary>
		/// <returns>AttributeSectionCollection</returns>
		public override AttributeSectionCollection ParseAttributes(object parent) { return ParseAttributesInternal(parent, false); }

		/// <summary>
		/// Parses a namespace member : eg using System's content</summary>
		/// <param name="currentNamespaceDeclaration">The current namespace declaration.</param>
		/// <returns></returns>
		public override bool NamespaceMember(INamespaceDeclaration currentNamespaceDeclaration)
		{
			// A null declaration yields false without consuming tokens, which the caller treats as
			// "no member here".
			if (currentNamespaceDeclaration != null)
			{
				IRegion region = NextToken.Region;
				var attributes = ParseAttributes(currentNamespaceDeclaration);

				var modifiers = MemberModifiers.None; // set it to default
				IRegion modifierRegion = NextToken.Region;
				modifiers = ParseModifier(modifierRegion);

				// When neither Private nor Internal is present among the parsed modifiers,
				// Internal is added to the flags.
				if (((modifiers & MemberModifiers.Private) != MemberModifiers.Private) && ((modifiers & MemberModifiers.Internal) != MemberModifiers.Internal))
				{
					modifiers |= MemberModifiers.Internal;
				}

				if (NextToken.Equals(TokenKinds.Namespace))
				{
					// Attributes in front of a namespace are stored as global attributes, since a
					// namespace declaration has no attribute list of its own.
					if (attributes != null)
						if (attributes.Count > 0)
							GlobalAttributes.AddRange(attributes);
					try
					{
						// MemoryFailPoint checks that about 2 MB can be allocated before parsing a
						// namespace body and throws InsufficientMemoryException otherwise; the
						// memory-related exceptions are rethrown below instead of being logged.
						System.Runtime.MemoryFailPoint memFailPoint = new System.Runtime.MemoryFailPoint(2);
						try
						{
							bool tmp = Step(TokenKinds.Namespace);
							IdentifierCollection identifiers = new IdentifierCollection();
							// A nested name is prefixed with the enclosing namespace unless the
							// two are equal or the enclosing one is the root; e.g. inside "A",
							// "namespace B" becomes "A.B", while at the root it stays "B".
							string fullNSName = ResolveNamespaceOrTypeFullName(identifiers, true);
							// Check resolved namespace name
							if (!(string.Equals(currentNamespaceDeclaration.FullyQualifiedName, fullNSName)))
								if (!(string.Equals(currentNamespaceDeclaration.FullyQualifiedName, (project != null) ? project.RootNamespace : parserService.GlobalNamespace)))
									fullNSName = currentNamespaceDeclaration.FullyQualifiedName + "." + fullNSName;
							identifiers.SetIdentifierType(IdentifierType.NamespaceDeclaration);
							INamespaceDeclaration ns = new NamespaceDeclaration(projectFile, region, currentNamespaceDeclaration, fullNSName, this, identifiers);
							identifiers.SetIdentifierParent(ns);
							if(identifiers.LastItem != null)
								identifiers.LastItem.Definition = ns;
							namespaceDeclarations.Add(ns);
							currentNamespaceDeclaration.NamespaceDeclarations.Add(ns);
							CurrentToken.UpdateEndOfRegion(ns.Region);

							// A Keyword token opens a block body; a Semicolon token marks a
							// file-scoped namespace, and both forms then read extern aliases and
							// usings before the members.
							if (NextToken.Equals(TokenKinds.Keyword))
								tmp = Step(TokenKinds.Keyword);
							else if (NextToken.Equals(TokenKinds.Semicolon)) // file-scoped namespace
								tmp = Step(TokenKinds.Semicolon);
							SkipExternDirective();
							ns.Using = Using(ns);
							UsingDirectives.Add(ns, ns.Using);
							int tk = NextToken.Type;
							// Members are read recursively until EOF, an EndOfStatement token
							// closing the block, or a token no member rule accepts.
							while (!BitArrayHelper.ValueIn(ref tk, EofTokenType) && !NextToken.Equals(TokenKinds.EndOfStatement))
							{
								if (!NamespaceMember(ns))
									break;
								tk = NextToken.Type;
							}
							NextToken.UpdateEndOfRegion(region);
							if (NextToken.Equals(TokenKinds.EndOfStatement))
								tmp = Step(TokenKinds.EndOfStatement);
							if (NextToken.Equals(TokenKinds.Semicolon))
								tmp = Step(TokenKinds.Semicolon);
						}
						finally
						{
							if (memFailPoint != null)
								memFailPoint.Dispose();
						}
					}
					catch (InsufficientMemoryException)
						{ throw; }
					catch (OutOfMemoryException)
						{ throw; }
					catch (ParserException exp)
					{
						// Any parse failure in a namespace sets the error flag, is logged, and
						// skips to EOF, so the rest of the file is abandoned but true is still
						// returned.
						SetErrorFlag();
						exp.InnerCallStack = (exp.InnerException != null) ? exp.InnerException.StackTrace : exp.StackTrace;
						GetHandledExceptionService().LogExceptionHandler(Utils.CreateException(exp));
						StepToTokens(EofTokenType);
					}
					catch (Exception exc)
					{
						SetErrorFlag();
						ParserException exp = new ParserException(exc.Message, this);
						exp.InnerCallStack = exc.StackTrace;
						GetHandledExceptionService().LogExceptionHandler(Utils.CreateException(exp));
						StepToTokens(EofTokenType);
					}
					return true;
				}
				else if (NextToken.Equals(TokenKinds.InterfaceKeyword))
				{
					// Interfaces, structs and classes are added to the model by their factory
					// methods; enums and delegates are also added to the types table here.
					var ti = ClassFactory.CreateInterface(region, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					return true;
				}
				else if (NextToken.Equals(TokenKinds.StructKeyword))
				{
					var ts = ClassFactory.CreateStruct(region, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					return true;
				}
				else if (NextToken.Equals(TokenKinds.EnumKeyword))
				{
					var te = ClassFactory.CreateEnum(region, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					typesTable.Add(te);
					return true;
				}
				else if (NextToken.Equals(TokenKinds.DelegateKeyword))
				{
					var dg = ClassFactory.CreateDelegate(region, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					typesTable.Add(dg);
					return true;
				}
				else if (NextToken.Equals(TokenKinds.ClassKeyword) ||
						 string.Equals(NextToken.OriginalValue, "record"))
				{
					var tc = ClassFactory.CreateClass(region, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Parses a return type.
		/// </summary>
		internal IReturnType ParseReturnType()
		{
			var output = new ParsedReturnType();
			// Unlike the other Parse calls in this file, all three flags are passed as true.
			output.Parse(this, true, true, true);
			return output;
		}

		/// <summary>
		/// Parses this instance.
		/// </summary>
		public override void Parse()
		{
			try
			{
				// Assembly attributes are reset so that a second Parse on the same instance does
				// not keep sections from the previous run.
				assemblyAttributes = null; // Reset global attributes
				IProjectFile file = projectFile;
				// Without a project the service's global namespace name is used as the root name.
				string rootName = (project == null) ? parserService.GlobalNamespace : project.RootNamespace;
				INamespaceDeclaration globalNamespace = new NamespaceDeclaration(file,
					null, rootName, this, null);

				namespaceDeclarations.Add(globalNamespace);
				SkipExternDirective();
				globalNamespace.Using = Using(globalNamespace);
				UsingDirectives.Add(globalNamespace, globalNamespace.Using);
				int tk = NextToken.Type;
				while (!BitArrayHelper.ValueIn(ref tk, EofTokenType))
				{ // parse namespace content
					// When NamespaceMember rejects the next token and it is not EOF, the content
					// is parsed as top-level statements of a generated program class.
					if (!NamespaceMember(globalNamespace))
					{
						tk = NextToken.Type;
						if (BitArrayHelper.ValueIn(ref tk, EofTokenType))
							break;
						try
						{ // top-level statements
							var methodX = ClassFactory.CreateProgramClass(
									NextToken.Region.Clone(), globalNamespace, this);
							EntryPointMethod methodY = null;
							// If the program class already has exactly one method, it is cast to
							// EntryPointMethod; otherwise a new "$Main" entry point is created and
							// registered on the class and in the members table.
							if (methodX.Methods != null && methodX.Methods.Count == 1)
							{
								methodY = methodX.Methods[0] as EntryPointMethod;
							}
							else
							{
								methodY = new EntryPointMethod(this, methodX);
								methodY.FullyQualifiedName = methodX.FullyQualifiedName + ".$Main";
								methodX.Methods.Add(methodY);
								methodX.InnerMembers.Add(methodY);
								TypeMembersTable.Add(methodY);
							}
							StatementParser2 statementParser = new StatementParser2(methodY, this, null);
							statementParser.ParseStatementCore();
						}
						catch (Exception exc)
						{
							// A failure inside top-level statements is logged and the rest of the
							// file is skipped up to EOF.
							SetErrorFlag();
							ParserException exp = new ParserException(exc.Message, this);
							exp.InnerCallStack = exc.StackTrace;
							GetHandledExceptionService().LogExceptionHandler(Utils.CreateException(exp));
							StepToTokens(EofTokenType);
						}
					}
					tk = NextToken.Type;
				}
				// Anything other than EOF left after the loop is reported as a ParserException.
				if (NextToken != null) // check if we have compiled the whole document
				{
					tk = NextToken.Type;
					if (!BitArrayHelper.ValueIn(ref tk, EofTokenType))
						throw new ParserException(
							"error: EOF expected",
							this);
				}
			}
			finally
			{
				// XML comment parents are resolved even when parsing throws, so documentation
				// links are built for whatever was parsed.
				ResolveXmlCommentParents();
			}
		}

		/// <summary>
		/// Parses the type parameters.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="ns">The namespace declaration.</param>
		public override void ParseTypeParameters(ITypeParameters parent, INamespaceDeclaration ns)
		{
			// Type parameters are read between OpenAngle and CloseAngle tokens, separated by
			// OpenBracket tokens; parsing stops at the first missing separator.
			bool tmp = Step(TokenKinds.OpenAngle);
			ClassBaseCollection tc = new ClassBaseCollection();
			while (!NextToken.Equals(TokenKinds.CloseAngle))
			{
				TypeParameterDeclaration2 tp = new TypeParameterDeclaration2();
				tp.ParseTypeParameter(parent, this, ns);
				tc.Add(tp);
				if (!NextToken.Equals(TokenKinds.OpenBracket))
					break;
				tmp = Step(TokenKinds.OpenBracket);
			}
			tmp = Step(TokenKinds.CloseAngle);
			// Create references
			if (parent != null)
			{
				int p = tc.Count;
				string childrenParent = string.Empty;
				IClassInterface ifparent = parent as IClassInterface;
				if (ifparent != null)
				{
					// The parent's name gets a backtick and parameter count, e.g. "N.List" with
					// one parameter becomes "N.List`1", and each parameter is then named under it,
					// as in "N.List`1.T".
					ifparent.FullyQualifiedName += "`" + p.ToString();
					childrenParent = ifparent.FullyQualifiedName;
				}
				else
				{
					IMethod imparent = parent as IMethod;
					if (imparent != null)
					{
						imparent.FullyQualifiedName += "`" + p.ToString();
						childrenParent = imparent.FullyQualifiedName;
					}
				}
				for (int j = 0; j < p; j++)
				{
					IClassBase tp = tc[j];
					tp.FullyQualifiedName = childrenParent + "." + tp.Name;
					// Each resolved parameter is added to the parent and to the unit-wide types
					// table of the namespace.
					ITypeParameter r = ClassFactory.ResolveReturnType(this, parent, ns, tp);
					parent.TypeParameters.Add((IClassBase)r);
					ns.Unit.TypesTable.Add((IClassBase)r);
				}
			}
		}

		/// <summary>
		/// Parses the generic arguments.
		/// </summary>
		public override void ParseGenericArguments(ReturnTypeCollection returnTypes)
		{
			bool tmp = Step(TokenKinds.OpenAngle);
			// One return type is added before the loop and another after each separator, so the
			// result has one entry per slot even when a slot is empty: "<" OpenBracket ">" yields
			// two unparsed entries.
			IReturnType curReturnType = new ParsedReturnType();
			returnTypes.Add(curReturnType);
			while (!NextToken.Equals(TokenKinds.CloseAngle))
			{
				// Attributes in front of an argument are parsed and then discarded.
				if (NextToken.Equals(TokenKinds.Arrow))
				{ // attributes
					AttributeSectionCollection t = ParseAttributes(null);
				}
				if (!NextToken.Equals(TokenKinds.OpenBracket))
					((ParsedReturnType)curReturnType).Parse(this);
				if (!NextToken.Equals(TokenKinds.OpenBracket))
					break;
				tmp = Step(TokenKinds.OpenBracket);
				curReturnType = new ParsedReturnType();
				returnTypes.Add(curReturnType);
			}
			tmp = Step(TokenKinds.CloseAngle);
		}

		/// <summary>
		/// Checks whether the tokens form a valid generic argument list. It advances the shared
		/// cursor in both outcomes and does not restore it, stopping at the first invalid type;
		/// true means the closing CloseAngle was also consumed.
		/// </summary>
		internal bool IsGenericArgumentList()
		{
			bool tmp = Step(TokenKinds.OpenAngle);
			while (!NextToken.Equals(TokenKinds.CloseAngle))
			{
				if (!NextToken.Equals(TokenKinds.OpenBracket))
				{
					var me = new ParsedReturnType();
					if (!me.IsValidType(this))
						return false;
				}
				if (!NextToken.Equals(TokenKinds.OpenBracket))
					break;
				tmp = Step(TokenKinds.OpenBracket);
			}
			if (NextToken.Equals(TokenKinds.CloseAngle))
			{
				tmp = Step(TokenKinds.CloseAngle);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Parses the generic constraints.
		/// </summary>
		/// <param name="parent">The parent.</param>
		public override void ParseGenericConstraints(ITypeParameters parent)
		{
			// Each Where clause names a type parameter (identifier value or the token's original
			// text) followed by an Arrow2 token; constraints are parsed only when that name
			// matches a declared type parameter.
			IdentifierCollection id = new IdentifierCollection();
			while (NextToken.Equals(TokenKinds.Where))
			{
				bool tmp = Step(TokenKinds.Where);
				IRegion nextregion = NextToken.Region;
				string nextname = string.Empty;
				int tk = NextToken.Type;
				if (BitArrayHelper.ValueIn(ref tk, IdentifierTokenType))
					nextname = (string)NextToken.Value;
				else
					nextname = NextToken.OriginalValue;
				id.Add(IdentifierFactory2.Create(nextname, nextregion, parent, IdentifierType.TypeDeclaration));
				Step(); // Step over the identifier
				tmp = Step(TokenKinds.Arrow2);
				ITypeParameter tparam = GetClassBase(parent, nextname);
				if (tparam != null)
				{
					((TypeParameterDeclaration2)tparam).ParseConstraints(this);
				}
			}
		}

		/// <summary>
		/// Looks up a declared type parameter by name, case-sensitively when there is no project or
		/// the project is case-sensitive, otherwise ignoring case; returns null when nothing
		/// matches.
		/// </summary>
		private ITypeParameter GetClassBase(ITypeParameters parent, string nextname)
		{
			if (parent != null)
			{
				ClassBaseCollection tparams = parent.TypeParameters;
				if (tparams != null)
				{
					for (int i = tparams.Count, p = 0; p < i; p++)
					{
						IClassBase cbase = tparams[p];
						if (string.Compare(cbase.Name, nextname, (project == null || project.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							return cbase as ITypeParameter;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Steps to the specified token.
		/// </summary>
		/// <param name="tokens">The tokens.</param>
		public override void StepToTokens(params object[] tokens)
		{
			try
			{
				// The cursor is advanced before each check, so a match on the current next token
				// is not detected and at least one token is always skipped unless EOF is already
				// next.
				int max = tokens.Length;
				bool found = false;
				while (!found)
				{
					int tk = NextToken.Type;
					if (BitArrayHelper.ValueIn(ref tk, EofTokenType))
						break;

					Step();
					for (int i = 0; i < max; i++)
					{
						// Targets can be mixed: IToken entries match by equality, int entries
						// match by token type as a bit set.
						if (tokens[i] is IToken)
						{
							if (NextToken.Equals(tokens[i] as IToken))
							{
								found = true;
							}
						}
						if (tokens[i] is int)
						{
							tk = NextToken.Type;
							if (BitArrayHelper.ValueIn(ref tk, (int)tokens[i]))
							{
								found = true;
							}
						}
					}
				}
			}
			catch (ParserException exp)
			{
				// A ParserException during skipping is logged and swallowed, leaving the cursor
				// wherever it stopped.
				GetHandledExceptionService().LogExceptionHandler(new ParserException(Utils.CreateException(exp)));
			}
		}

		/// <summary>
		/// Steps to line end.
		/// </summary>
		/// <param name="ex">The ex.</param>
		/// <param name="region">The region.</param>
		public override void StepToLineEnd(ParserException ex, IRegion region)
		{
			// Recovers from a bad statement: log, skip to the next Semicolon token, extend the
			// region to it, then step past it.
			GetHandledExceptionService().LogExceptionHandler(new ParserException(Utils.CreateException(ex)));
			StepToTokens(TokenKinds.Semicolon);
			if (region != null)
				CurrentToken.UpdateEndOfRegion(region);
			Step();
		}

		/// <summary>
		/// Sets the analyzer.
		/// </summary>
		/// <param name="analyzer">The analyzer.</param>
		public override void SetAnalyzer(IAnalyzer analyzer)
		{
			// A null analyzer is stored as is and leaves the previous token list in place.
			this.analyzer = analyzer;
			if (analyzer != null)
			{
				// The analyzer is linked back to this unit, and a fresh lookahead is created whose
				// terminator is the EOF token type.
				this.analyzer.Unit = this;
				tokenList = new TokenLookahead(this.analyzer, new TokenKinds(EofTokenType, null));
			}
		}

		/// <summary>
		/// Determines whether [is attribute target].
		/// </summary>
		/// <returns></returns>
		private AttributeTargets IsAttributeTarget()
		{
			// Recognizes the target word before the Arrow2 token of an attribute section; "type"
			// maps to Class, and anything else returns All to mean no target.
			if (NextToken.Equals(TokenKinds.ReturnKeyword))
				return AttributeTargets.ReturnValue;
			if (NextToken.Type == IdentifierTokenType)
			{
				string name = (string)NextToken.Value;
				switch (name)
				{
					case "assembly":
						return AttributeTargets.Assembly;
					case "field":
						return AttributeTargets.Field;
					case "event":
						return AttributeTargets.Event;
					case "method":
						return AttributeTargets.Method;
					case "module":
						return AttributeTargets.Module;
					case "param":
						return AttributeTargets.Parameter;
					case "property":
						return AttributeTargets.Property;
					case "@return":
						return AttributeTargets.ReturnValue;
					case "type":
						return AttributeTargets.Class;
				}
			}
			return AttributeTargets.All;
		}

		/// <summary>
		/// Parses a single attribute.
		/// </summary>
		/// <returns></returns>
		private AttributeSection2.AttributeInfo ParseAttribute(IAttributeSection parent, object parentMember)
		{
			AttributeSection2.AttributeInfo attribute = new AttributeSection2.AttributeInfo(parent);
			// The attribute name is read as a type access; its identifiers are owned by the
			// attribute.
			attribute.Name = ResolveNamespaceOrTypeFullName(attribute.DeclarationIdentifiers, true);
			attribute.DeclarationIdentifiers.SetIdentifierParent(attribute);
			if (NextToken.Equals(TokenKinds.Identifier))
			{
				bool tmp = Step(TokenKinds.Identifier);
				if (!NextToken.Equals(TokenKinds.Colon))
				{
					// Positional arguments follow an Identifier token and end at Colon, separated
					// by OpenBracket; each expression is parented to the member when one is given,
					// otherwise to the attribute.
					ExpressionParser ce = new ExpressionParser(this, (parentMember == null) ? attribute : parentMember);
					ce.ParseParameter();
					attribute.PositionalArguments.Add(ce);
					while (!NextToken.Equals(TokenKinds.Colon))
					{
						tmp = Step(TokenKinds.OpenBracket);

						// read expression
						ce = new ExpressionParser(this, (parentMember == null) ? attribute : parentMember);
						ce.ParseParameter();
						attribute.PositionalArguments.Add(ce);
					}
				}
				tmp = Step(TokenKinds.Colon);
			}

			return attribute;
		}
	}
}
