#region Using Directives

using TalreLio.CodeObjectModel.Reflection;
using System;
using System.Globalization;
using System.Runtime;

#endregion

namespace CodeParsing
{
	#region CSharpParser class
	/// <summary>
	/// This class implements a parser for compilation unit for C# language code file.
	/// </summary>
	internal sealed class CSharpParser : ParserBase
	{	
		#region Instance variables
		// Token types
		private const int TokenTypeIdentifier = 1;
		private const int TokenTypeKeyword = 2;
		private const int TokenTypeEndOfFile = 15;

		// Keyword values
		private const int KeywordAbstract = 59;
		private const int KeywordVolatile = 76;
		private const int KeywordConst = 60;
		private const int KeywordNew = 4;
		private const int KeywordExtern = 62;
		private const int KeywordSealed = 63;
		private const int KeywordVirtual = 64;
		private const int KeywordOverride = 65;
		private const int KeywordStatic = 66;
		private const int KeywordReadonly = 67;
		private const int KeywordPrivate = 68;
		private const int KeywordProtected = 69;
		private const int KeywordInternal = 70;
		private const int KeywordPublic = 71;
		private const int KeywordUnsafe = 31;

		// Lookup table for C# aliases
		private readonly static string[,] csharpKeywords = new string[,] {
			{"System.Void", "void"}, // 0
			{"System.Object", "object"}, // 1
			{"System.Boolean", "bool"}, // 2
			{"System.Byte", "byte"}, // 3
			{"System.SByte", "sbyte"}, // 4
			{"System.Char", "char"}, // 5
			{"System.Enum", "enum"}, // 6
			{"System.Int16", "short"}, // 7
			{"System.Int32", "int"}, // 8
			{"System.Int64", "long"}, // 9
			{"System.UInt16", "ushort"}, // 10
			{"System.UInt32", "uint"}, // 11
			{"System.UInt64", "ulong"}, // 12
			{"System.Single", "float"}, // 13
			{"System.Double", "double"}, // 14
			{"System.Decimal", "decimal"}, // 15
			{"System.String", "string"}, // 16
			{"System.Object", "dynamic"} // 17
		};
		#endregion Instance variables

		#region Contructor
		/// <summary>
		/// Initializes a new instance of the <see cref="CSharpParser" /> class.
		/// </summary>
		/// <param name="projectFile">The project file instance for the current compilation unit.</param>
		/// <param name="analyzer">The analyzer handling the source.</param>
		public CSharpParser(IProjectFile projectFile, IAnalyzer analyzer)
		{
			currentProjectFile = projectFile;
			currentProject = projectFile.Project;
			SetAnalyzer(analyzer);
			projectLanguage = ProjectLanguage.CSharp;
		}
		#endregion Constructor

        #region Override methods

		#region GetFullQualifiedMemberName
		/// <summary>
		/// Gets the full qualified name of a type member by combining parent class name and its own.
		/// </summary>
		/// <param name="parentClass">The parent class of the member.</param>
		/// <param name="curName">The name of the member.</param>
		/// <returns>The member fully qualified name.</returns>
		public override string GetFullQualifiedMemberName(IClassInterface parentClass, string curName)
		{
			if (parentClass != null)
				return parentClass.FullyQualifiedName + "." + curName;

			return null;
		}
		#endregion

		#region Clear
		public override void Clear()
		{
			if (tokenStream != null)
			{
				tokenStream.Clear();
				tokenStream = null;
			}
			if (sourceAnalyzer != null)
			{
				sourceAnalyzer.Clear();
				sourceAnalyzer = null;
			}
		}
		#endregion Clear

		#region Step
		/// <summary>
		/// Check if the next token equals tho the specified token and move to the next token.
		/// </summary>
		/// <param name="t">The token that will be compared with the input token.</param>
		/// <returns>True if tokens are equal.</returns>
		public override bool Step(IToken t)
		{
			// A null token never matches. It throws an error that names "unknown" as the expected
			// identifier.
			bool r = (t != null) && (t.Equals(NextToken));
			if (!r)
			{
				if (t != null)
					throw new ParserException(String.Format(CultureInfo.CurrentCulture, "error: identifier '{0}' expected", t.GetStringRepresentation(false)), this);
				throw new ParserException(String.Format(CultureInfo.CurrentCulture, "error: identifier '{0}' expected", "unknown"), this);
			}
			Step();
			return r;
		}
		#endregion
    
		#region Step
		/// <summary>
		/// Check is the type of the next token equals to the specified type and move to the next token.
		/// </summary>
		/// <param name="t">The type that will be compared with the type of the input token.</param>
		/// <returns>True if tokens are equal.</returns>
		public override bool Step(int t)
		{
			// A type mismatch is only logged and the token is still consumed, so parsing keeps
			// going. The IToken overload above throws instead.
			bool r = (t == this.NextToken.Type);
			if(!r) 
				GetExceptionService().LogExceptionHandler(new ParserException(String.Format(CultureInfo.CurrentCulture, "error: identifier type '{0}' expected", Token2.TypeName(t)), this));
			Step();
			return r;
		}
		#endregion
    
		#region Step
		/// <summary>
		/// Parsers move to the next token.
		/// </summary>
		public override void Step()
		{
			// GetNext returns null only past the end-of-file sentinel, so a null here means the
			// parser read beyond the stream.
			if(tokenStream.GetNext() == null)
				throw new ParserException("error: unexpected coding error : next token is null", this);
		}
		#endregion

		#region ResolveNamespaceOrTypeFullName
		/// <summary>
		/// Parsers method that parses sentences like {identifier}.{identifier}...
		/// </summary>
		/// <param name="identifiers">This method will populate the identifiers of the ReturnType lastItem identifier.</param>
		/// <param name="processGenerics">This value is true if generic parameters should be processed at the end of returnType parse.</param>
		/// <returns>The full qualified name of the expressed return type.</returns>
		/// <remarks>
		/// This method will prepare the returnType to have a fully qualified resolved name.
		/// </remarks>
		public override string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool processGenerics)
		{
			return ReturnType(identifiers, false, processGenerics);
		}

		/// <summary>
		/// When isNew is true, the last identifier is marked as a constructor call.
		/// </summary>
		private string ReturnType(IdentifierCollection identifiers, bool isNew, bool processGenerics)
		{
			IReturnType returnType = new ReturnTypeParser();
			((ReturnTypeParser)returnType).ParseTypeNameFull(this, false, false, processGenerics);

			// The identifiers are added before the null check below, so a null collection fails at
			// this line.
			identifiers.AddRange(returnType.GetAllIdentifiers());
			if (isNew)
				if (identifiers != null)
					if (identifiers.Count > 0)
						if (identifiers.LastItem != null)
							identifiers.LastItem.Type = IdentifierType.ConstructorInstance;
    
			return returnType.FullyQualifiedName;
		}
		#endregion

		#region ResolveOuterTypeName
		/// <summary>
		/// Parses a possibly qualified outer type name. Its generic arguments are resolved against
		/// the enclosing type and added as type parameters. On return, parentElement is the outer
		/// part of the name, or null when the name has no qualifier.
		/// </summary>
		internal string ResolveOuterTypeName(IdentifierCollection identifiers, IClassInterface type, out IReturnType parentElement, ClassBaseCollection typeParameterCollection, INamespaceDeclaration decl)
		{
			parentElement = new ReturnTypeParser();
			try
			{
				((ReturnTypeParser)parentElement).ParseTypeName(this, false, false);
				identifiers.AddRange(parentElement.DeclarationIdentifiers);
				string fullyQualifiedName = parentElement.FullyQualifiedName;
    
				if (parentElement.GenericArguments != null)
					for (int i = parentElement.GenericArguments.Count, j = 0; j < i; j++)
					{
						IReturnType returnType = parentElement.GenericArguments[j];
						ITypeParameter tp = TypeDeclarationFactory.ResolveType(this, type.FullyQualifiedName + "." + fullyQualifiedName, decl, returnType);
						typeParameterCollection.Add(tp);
						typeList.Add(tp);
					}
    
				if(parentElement.ParentReturnType != null)
				{
					parentElement = parentElement.ParentReturnType;	
				}
				else
				{
					string n = parentElement.FullyQualifiedName;
					// If there is no parent return type, a dotted name is cut to its first segment
					// as the parent, with empty generic arguments. For example, "A.B" yields a
					// parent named "A".
					if(n != null)
					{
						int index = n.IndexOf('.');
						if(index > 0)
						{
							parentElement.FullyQualifiedName = n.Substring(0, index);
							parentElement.GenericArguments = new ReturnTypeCollection();
							return fullyQualifiedName;
						}
					}
		
					parentElement = null;
				}
				return fullyQualifiedName;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch(ParserException ex)
			{
				GetExceptionService().LogExceptionHandler(ex);
				// The original error is logged first. A generic "invalid type" error is then
				// thrown, naming the type of the token where parsing stopped.
				throw new ParserException(String.Format(CultureInfo.CurrentCulture, "error: invalid type '{0}'", Token2.TypeName(NextToken.Type)), this);
			}
			catch(Exception ex)
			{
				GetExceptionService().LogExceptionHandler(ex);
				throw new ParserException(String.Format(CultureInfo.CurrentCulture, "error: invalid type '{0}'", Token2.TypeName(NextToken.Type)), this);
			}
		}
		#endregion

		#region GetPartTypeName
		/// <summary>
		/// Gets the C# language type from a notated type.
		/// </summary>
		/// <param name="newtype">The value that is maped to a PartType.</param>
		/// <returns>A string value representing a part type literal.</returns>
		public override string GetPartTypeName(string newtype)
		{
			// Maps a framework type name to its C# alias. For example, "System.Int32" becomes
			// "int". Unknown names and null are returned unchanged.
			if (newtype != null)
				for (int i = csharpKeywords.GetUpperBound(0), j = 0; j <= i; j++)
					if (String.Equals(newtype, csharpKeywords[j, 0], StringComparison.Ordinal))
						return csharpKeywords[j, 1];
			return newtype;
		}
		#endregion

		#region GetFullTypeName
		/// <summary>
		/// Gets the C# language type from a notated type.
		/// </summary>
		/// <param name="newtype">The value that is maped to a PartType.</param>
		/// <returns>A string value representing a part type literal.</returns>
		public override string GetFullTypeName(string newtype)
		{
			// Maps a C# alias to its framework name. For example, "int" becomes "System.Int32",
			// and "dynamic" becomes "System.Object". Comparing lengths first skips the ordinal
			// compare for most entries.
			if (newtype != null)
				for (int i = csharpKeywords.GetUpperBound(0), j = 0; j <= i; j++)
				{
					string curString = csharpKeywords[j, 1];
					if (newtype.Length == curString.Length)
						if (String.Compare(newtype, curString, StringComparison.Ordinal) == 0)
							return csharpKeywords[j, 0];
				}
			return newtype;
		}
		#endregion

		#region IsKeyword
		/// <summary>
		/// Check is a word is a keyword or not.
		/// </summary>
		/// <param name="word">The input identifier.</param>
		/// <returns>True if the input string is a keyword.</returns>
		static public bool IsReservedKeyword(string word)
		{
			IKeyWord isKeyword = null;
			try
			{
				isKeyword = new KeywordNames2();
				return isKeyword.IsKeyWord(word);
			}
			finally
			{
				isKeyword = null;
			}
		}

		/// <summary>
		/// Check is a word is a keyword or not.
		/// </summary>
		/// <param name="word">The input identifier.</param>
		/// <returns>True if the input string is a keyword.</returns>
		public override bool IsKeyword(string word)
		{
			IKeyWord isKeyword = null;
			try
			{
				isKeyword = new KeywordNames2();
				return isKeyword.IsKeyWord(word);
			}
			finally
			{
				isKeyword = null;
			}
		}

		public override bool IsPredefinedType(IToken t)
		{
			if (t != null)
			{
				int tt = t.Type;
				if (tt == TokenTypeKeyword)
				{
					return Analyzer.Keywords.IsType((int)t.Value);
				}
			}
			return false;
		}

		#endregion

		#region ParseImports
		private void ParseImports()
		{
			// parses [extern] alias
			while (NextToken.Equals(Token2.Keyword62) && LookUpToken(1).Equals(Token2.ContextualAlias))
			{
				bool r1 = Step(Token2.Keyword62);
				bool r2 = Step(Token2.ContextualAlias);
				bool r3 = Step(TokenTypeIdentifier);
				bool r4 = Step(Token2.Punctuation9);
			}
		}
		#endregion ParseImports

		#region ParseUsing
		/// <summary>
		/// Parses an using directive.
		/// </summary>
		/// <param name="currentNamespaceDeclaration">The current namespace inside to parse the using directive.</param>
		public override IUsing Using(INamespaceDeclaration currentNamespaceDeclaration)
		{
			IRegion startRegion = null;
			if (NextToken.Equals(Token2.Keyword73))
			{
				startRegion = NextToken.Region;
			}

			IUsing u = new UsingDirective(startRegion, this, currentNamespaceDeclaration);
			IUsingMember um = new UsingMember(u, currentNamespaceDeclaration.FullyQualifiedName);
			// The empty-string alias maps to the enclosing namespace, so names can be resolved
			// against that namespace without a using directive.
			u.Aliases.Add(String.Empty, um);

			string fullQualifiedName = String.Empty;
			IdentifierCollection identifierParent = new IdentifierCollection();
    
			if (startRegion != null)
				CurrentToken.UpdateEndOfRegion(startRegion);
    
			while (NextToken.Equals(Token2.Keyword73))
			{
				try
				{
					bool r1 = Step(Token2.Keyword73);
					if(NextToken.Type == TokenTypeKeyword)
						if((int)NextToken.Value == KeywordStatic)
						{
							bool r2 = Step(TokenTypeKeyword);
						}
					IdentifierCollection identifierList = new IdentifierCollection();
					fullQualifiedName = ResolveNamespaceOrTypeFullName(identifierList, true);
					// With '=', the name parsed first is the alias, and the name after it is the
					// target it maps to.
					if (NextToken.Equals(Token2.Operator10))
					{
						bool r2 = Step(Token2.Operator10);
						identifierList.SetIdentifierType(IdentifierType.Name);
						
						IdentifierCollection pI = new IdentifierCollection();
						IUsingMember um1 = new UsingMember(u, ResolveNamespaceOrTypeFullName(pI, true), fullQualifiedName);
						pI.SetIdentifierParent(um1);
						pI.SetIdentifierType(IdentifierType.Namespace);
						um1.DeclarationIdentifiers.AddRange(pI);
						identifierList.AddRange(pI);
						u.Aliases.Add(fullQualifiedName, um1);
					}
					else
					{
						IUsingMember um2 = new UsingMember(u, fullQualifiedName);
						identifierList.SetIdentifierParent(um2);
						identifierList.SetIdentifierType(IdentifierType.Namespace);
						um2.DeclarationIdentifiers.AddRange(identifierList);
						u.Usings.Add(um2);
					}
					identifierParent.AddRange(identifierList);
					NextToken.UpdateEndOfRegion(startRegion);
					bool r3 = Step(Token2.Punctuation9);
				}
				catch (ParserException ex)
				{
					// A bad directive is skipped up to its semicolon, so the remaining directives
					// are still parsed.
					StepToLineEnd(ex, startRegion);
				}
			}
			return u;
		}
		#endregion ParseUsing

		#region ArrayInitializer
		public override void ArrayInitializer(IExpression expression, object parent)
		{
			if (expression != null)
			{
				bool r = Step(Token2.Punctuation0);
				expression.ExpressionType = ExpressionType.ArrayInitializer;
				ExpressionNode3 e = null;
				// An empty initializer "{}" adds no inner expressions.
				if (!NextToken.Equals(Token2.Punctuation1))
				{
					e = new ExpressionNode3(this, parent);
					if (NextToken.Equals(Token2.Punctuation0))
					{
						ArrayInitializer(e, parent);
					}
					else
					{
						e.ParseBlock();
					}
					expression.InnerExpressions.Add(e);
					while (NextToken.Equals(Token2.Punctuation7))
					{
						bool r2 = Step(Token2.Punctuation7);
						e = new ExpressionNode3(this, parent);
						if (NextToken.Equals(Token2.Punctuation0))
						{
							ArrayInitializer(e, parent);
						}
						else
						{
							// A trailing comma before '}' is allowed, so no empty element is
							// added.
							if (NextToken.Equals(Token2.Punctuation1))
							{
								break;
							}
							e.ParseBlock();
						}
						expression.InnerExpressions.Add(e);
					}
				}
				bool r1 = Step(Token2.Punctuation1);
			}
		}

		#endregion ArrayInitializer

		#region ParseParameterList

		/// <summary>
		/// Parses a method declaration parameter list.
		/// </summary>
		/// <param name="parent">The parent method in which this parameter is declared.</param>
		/// <returns>Returns a populated <see cref="ParameterCollection" /> collection with every available parameter in the collection.</returns>
		public override ParameterCollection ParameterList(IMember parent)
		{
			ParameterCollection parameterCollection = new ParameterCollection();

			// At least one parameter is always parsed. Callers handle an empty list before calling
			// this method.
			ParameterDeclaration parameter = new ParameterDeclaration(this, parent);
			parameter.Parse();
			parameterCollection.Add(parameter);

			while (NextToken.Equals(Token2.Punctuation7))
			{
				bool r = Step(Token2.Punctuation7);
				parameter = new ParameterDeclaration(this, parent);
				parameter.Parse();
				parameterCollection.Add(parameter);
			}
			return parameterCollection;
		}

		#endregion ParseParameterList

		#region Inheritance

		/// <summary>
		/// Parses a parent types list and inserts the return types into the returnTypes.
		/// </summary>
		/// <param name="typeDeclaration">The parent type declaration.</param>
		/// <param name="identifiersList">An <see cref="IdentifierCollectionList" /> collection, where every type identifier collection will be added.</param>
		/// <returns>Returns a populated <see cref="ReturnTypeCollection" /> collection with every available parent type in the collection.</returns>
		public override ReturnTypeCollection Inheritance(ITypeDeclaration typeDeclaration, IdentifierCollectionList identifiersList)
		{
			ReturnTypeCollection returnTypes = new ReturnTypeCollection();

			// With a null identifiers list, nothing is parsed and an empty collection is returned.
			if (identifiersList != null)
			{
				IReturnType rt = new ReturnTypeParser();
				((ReturnTypeParser)rt).ParseTypeName(this);
				returnTypes.Add(rt);
				identifiersList.Add(rt.GetAllIdentifiers());

				while (NextToken.Equals(Token2.Punctuation7))
				{
					bool r = Step(Token2.Punctuation7);

					rt = new ReturnTypeParser();
					((ReturnTypeParser)rt).ParseTypeName(this);
					returnTypes.Add(rt);
					identifiersList.Add(rt.GetAllIdentifiers());
				}
			}
			return returnTypes;
		}

		/// <summary>
		/// Parses an Implements clause of a member declaration.
		/// </summary>
		/// <param name="member">The parent member.</param>
		public override void ParseImplements(IMember member)
		{

		}
		#endregion

		#region IdentifierOrKeyword
		/// <summary>
		/// Parses an identifier or a keyword.
		/// </summary>
		public override void IdentifierOrKeyword()
		{
			if (NextToken.Type == TokenTypeIdentifier)
				Step(TokenTypeIdentifier);
			else if (NextToken.Type == TokenTypeKeyword)
				Step(TokenTypeKeyword);
			else
			{
				GetExceptionService().LogExceptionHandler(new ParserException("error: identifier or keyword expected", this));
				Step();
			}
		}
		#endregion IdentifierOrKeyword

		#region IsModifier
		/// <summary>
		/// Checks if a token represents a language modifier.
		/// </summary>
		/// <param name="t">The input token.</param>
		/// <returns>Return true if the token is a language modifier.</returns>
		public override MemberModifiers IsModifier(IToken t)
		{
			int tokenType = t.Type;
			if (tokenType == TokenTypeIdentifier)
			{
				if (t.Equals(Token2.ContextualAsync))
					return MemberModifiers.Async;
			}
			
			// "partial" is checked whatever the token type is. The lexer may report it as a
			// contextual identifier.
			if (t.Equals(Token2.ContextualPartial))
				return MemberModifiers.Partial;
			
			if (t.Type != TokenTypeKeyword) return MemberModifiers.None;
			int i = (int)t.Value;
			switch (i)
			{
				case KeywordAbstract: return MemberModifiers.Abstract;
				case KeywordPrivate: return MemberModifiers.Private;
				case KeywordProtected: return MemberModifiers.Protected;
				case KeywordPublic: return MemberModifiers.Public;
				case KeywordInternal: return MemberModifiers.Internal;
				case KeywordNew: return MemberModifiers.New;
				case KeywordOverride: return MemberModifiers.Override;
				case KeywordStatic: return MemberModifiers.Static;
				case KeywordVirtual: return MemberModifiers.Virtual;
				case KeywordReadonly: return MemberModifiers.ReadOnly;
				case KeywordSealed: return MemberModifiers.Sealed;
				case KeywordExtern: return MemberModifiers.Extern;
				case KeywordConst: return MemberModifiers.Const;
				case KeywordVolatile: return MemberModifiers.Volatile;
				case KeywordUnsafe: return MemberModifiers.Unsafe;
			}
			return MemberModifiers.None;
		}
		#endregion IsModifier

		#region ParseAttributes

		/// <summary>
		/// Parses a list of custom attributes.
		/// </summary>
		/// <param name="parent">An IMember value representing the custom attribute parent.</param>
		/// <param name="topLevel">boolean value set to true if you parse an assembly attribute and set it to false if the attribute is at the same level with a type.</param>
		/// <returns>Returns an <see cref="AttributeSectionCollection" /> collection with parsed attributes.</returns>
		private AttributeSectionCollection ParseAttributes(object parent, bool topLevel)
		{
			AttributeSectionCollection attributes = new AttributeSectionCollection();
			attributes.AttributeRegion = NextToken.Region;

			IToken lastToken = NextToken;

			while (NextToken.Equals(Token2.Punctuation4))
			{
				IRegion attributeRegion = NextToken.Region.Clone();

				AttributeSection attributeSection = new AttributeSection(currentProjectFile, attributeRegion, parent);
				try
				{
					bool r = Step(Token2.Punctuation4);
					AttributeTargets targetType = ParseAttributeTarget();
					// AttributeTargets.All means no target specifier was found, so the bracket
					// holds attributes directly and no "target:" needs to be consumed.
					if (targetType != AttributeTargets.All)
					{
						// In top-level mode, any target other than assembly or module ends the
						// attribute list. The stream is rewound to the '[' so the section can be
						// parsed again with its type or member.
						if (topLevel)
							if (targetType != AttributeTargets.Assembly)
								if (targetType != AttributeTargets.Module)
								{
									SetStartToken(lastToken);
									CurrentToken.UpdateEndOfRegion(attributes.AttributeRegion);
                    
									return attributes;
								}

						attributeSection.AttributeTarget = targetType;
						// The first Step consumes the target word. The second one consumes the
						// colon that follows it.
						Step();
						bool r1 = Step(Token2.Punctuation8);
					}
					attributeSection.Attributes.Add(ParseSingleAttribute(attributeSection, parent));
					while (NextToken.Equals(Token2.Punctuation7))
					{
						bool r1 = Step(Token2.Punctuation7);
						// A trailing comma before the closing bracket is allowed, so no empty
						// attribute is added.
						if (!NextToken.Equals(Token2.Punctuation5))
							attributeSection.Attributes.Add(ParseSingleAttribute(attributeSection, parent));
					}
					if (!NextToken.Equals(Token2.Punctuation5))
						StepToTokens(Token2.Punctuation5);
				}
				catch (ParserException ex)
				{
					// On a syntax error the parser skips to the closing bracket, so the next
					// section or declaration is parsed from a known position.
					GetExceptionService().LogExceptionHandler(ex);
					StepToTokens(Token2.Punctuation5);
				}

				NextToken.UpdateEndOfRegion(attributeRegion);
				NextToken.UpdateEndOfRegion(attributes.AttributeRegion);
				bool r2 = Step(Token2.Punctuation5);
				lastToken = NextToken;
				if (attributeSection.AttributeTarget == AttributeTargets.Assembly)
				{
					if(assemblyAttributeSections == null)
						assemblyAttributeSections = new AttributeSectionCollection();
					int newCount = assemblyAttributeSections.Add(attributeSection);
					// A new assembly-level section clears this file's entry in the project's
					// assembly attribute cache, so it is rebuilt on the next use.
					currentProject.AssemblyAttributesCache[currentProjectFile.FullName] = null;
				}
				int findex = attributes.Add(attributeSection);
			}
			return attributes;
		}
		/// <summary>
		/// Parses a list of custom attributes.
		/// </summary>
		/// <param name="parent">An IMember value representing the custom attribute parent.</param>
		/// <returns>Returns an <see cref="AttributeSectionCollection" /> collection with parsed attributes.</returns>
		public override AttributeSectionCollection ParseAttributes(object parent)
		{
			return ParseAttributes(parent, false);
		}

		private AttributeTargets ParseAttributeTarget()
		{
			if (NextToken.Equals(Token2.Keyword23))
				return AttributeTargets.ReturnValue;
			
			if(NextToken.Type == TokenTypeIdentifier)
			{
				string s = (string)NextToken.Value;
				switch(s)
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
					// The lexer reports the verbatim form @return as an identifier, while the
					// plain return keyword is handled above.
					case "@return":
						return AttributeTargets.ReturnValue;
					// The "type" target is mapped to AttributeTargets.Class.
					case "type":
						return AttributeTargets.Class;
				}
				return AttributeTargets.All;
			}
			return AttributeTargets.All;
		}

		/// <summary>
		/// Represents an attribute.
		/// </summary>
		/// <param name="attributeSection">the parent attribute section.</param>
		/// <param name="parent">An object that represent the container of the expression.</param>
		/// <returns>An instance of Attribute or null if the attribute has invalid syntax.</returns>
		private AttributeSection.AttributeEntry ParseSingleAttribute(IAttributeSection attributeSection, object parent)
		{
			AttributeSection.AttributeEntry expressionAttribute = new AttributeSection.AttributeEntry(attributeSection);
			expressionAttribute.Name = ResolveNamespaceOrTypeFullName(expressionAttribute.DeclarationIdentifiers, true);
            
			expressionAttribute.DeclarationIdentifiers.SetIdentifierParent(expressionAttribute);

			//attr-args:
			//{ attribute-argument {, attribute-argument}opt }

			if (NextToken.Equals(Token2.Punctuation2))
			{
				bool r = Step(Token2.Punctuation2);
				if (!NextToken.Equals(Token2.Punctuation3))
				{
					// When there is no parent, the attribute entry itself becomes the owner of its
					// argument expressions.
					ExpressionNode3 e = new ExpressionNode3(this, parent == null ? expressionAttribute : parent);
					e.ParseParameter();
					expressionAttribute.PositionalArguments.Add(e);
					// Each argument after the first must be preceded by a comma. A missing comma
					// is reported by Step, and the parser then moves on.
					while (!NextToken.Equals(Token2.Punctuation3))
					{
						bool r1 = Step(Token2.Punctuation7);
						ExpressionNode3 expr = new ExpressionNode3(this, parent == null ? expressionAttribute : parent);
						expr.ParseParameter();
						expressionAttribute.PositionalArguments.Add(expr);
					}
				}
				bool r2 = Step(Token2.Punctuation3);
			}
			return expressionAttribute;
		}
		#endregion ParseAtribute
        
		#region NamespaceMember
		/// <summary>
		/// Parses a namespace member. Namespace members can be namespaces or types.
		/// </summary>
		/// <param name="currentNamespaceDeclaration">The current namespace declaration.</param>
		/// <returns>True if the namespace is parsed.</returns>
		public override bool NamespaceMember(INamespaceDeclaration currentNamespaceDeclaration)
		{
			if (currentNamespaceDeclaration != null)
			{
				IRegion declarationRegion = NextToken.Region;
				AttributeSectionCollection attributes = ParseAttributes(currentNamespaceDeclaration);
				MemberModifiers modifiers = MemberModifiers.None;
				IRegion modifierRegion = NextToken.Region;
				modifiers = ParseModifier(modifierRegion);
				// A top-level type without an explicit private or public modifier is recorded as
				// Public. This also applies when the type is marked internal or protected.
				if ((modifiers & MemberModifiers.Private) != MemberModifiers.Private && (modifiers & MemberModifiers.Public) != MemberModifiers.Public)
					modifiers |= MemberModifiers.Public;
				
				if (NextToken.Equals(Token2.Keyword72))
				{
					// Attributes placed before a namespace keyword are moved into
					// GlobalAttributes, because they cannot belong to the namespace itself.
					if (attributes != null)
						if (attributes.Count > 0)
							GlobalAttributes.AddRange(attributes);
					try
					{
						// A MemoryFailPoint requests 2 MB before a nested namespace is parsed. If
						// that memory cannot be reserved, an InsufficientMemoryException is
						// thrown, and the handler below rethrows it.
						using (MemoryFailPoint memoryFailPoint = TalreLio.Core.Utils.MemoryReservation.Reserve(2))
						{
							bool r = Step(Token2.Keyword72);
							IdentifierCollection identifierCollection = new IdentifierCollection();
							string fullyQualifiedName = ResolveNamespaceOrTypeFullName(identifierCollection, true);
							// A nested namespace name is prefixed with its parent's name unless
							// the two names are equal or the parent is the root namespace. For
							// example, "B" inside "A" becomes "A.B", while "B" at the root stays
							// "B".
							if (!String.Equals(currentNamespaceDeclaration.FullyQualifiedName, fullyQualifiedName) &&
								!String.Equals(currentNamespaceDeclaration.FullyQualifiedName, currentProject != null ? currentProject.RootNamespace : parserService.GlobalNamespace))
								fullyQualifiedName = currentNamespaceDeclaration.FullyQualifiedName + "." + fullyQualifiedName;
							identifierCollection.SetIdentifierType(IdentifierType.Namespace);
							INamespaceDeclaration curDec = new NamespaceResolver(currentProjectFile, declarationRegion, currentNamespaceDeclaration, fullyQualifiedName, this, identifierCollection);
							identifierCollection.SetIdentifierParent(curDec);
							if (identifierCollection.LastItem != null)
								identifierCollection.LastItem.Definition = curDec;
							namespaceDeclarationList.Add(curDec);
							currentNamespaceDeclaration.NamespaceDeclarations.Add(curDec);
							CurrentToken.UpdateEndOfRegion(curDec.Region);
							bool r1 = Step(Token2.Punctuation0);
							ParseImports();
							curDec.Using = Using(curDec);
							UsingDirectives.Add(curDec, curDec.Using);

							// Members are parsed until the closing brace or end of file. A false
							// result means the token starts no known member, and the loop stops so
							// the closing-brace Step can report the problem.
							while (NextToken.Type != TokenTypeEndOfFile && !NextToken.Equals(Token2.Punctuation1))
							{
								if (!NamespaceMember(curDec))
									break;
							}

							NextToken.UpdateEndOfRegion(declarationRegion);
							bool r2 = Step(Token2.Punctuation1);
							// A semicolon after the closing brace is optional and is consumed only
							// when present.
							if (NextToken.Equals(Token2.Punctuation9))
							{
								bool r3 = Step(Token2.Punctuation9);
							}
						}
					}
					catch (InsufficientMemoryException)
					{
						throw;
					}
					catch (OutOfMemoryException)
					{
						throw;
					}
					catch (ParserException ex)
					{
						// A parse error inside a namespace body marks the unit as failed and skips
						// to end of file. Later namespaces in the same file are therefore not
						// modeled after the first error.
						SetErrorFlag();
						ex.InnerCallStack = ex.InnerException != null ? ex.InnerException.StackTrace : ex.StackTrace;
						GetExceptionService().LogExceptionHandler(ex);
						StepToTokens(TokenTypeEndOfFile);
					}
					catch (Exception ex)
					{
						SetErrorFlag();
						ParserException pe = new ParserException(ex.Message, this);
						pe.InnerCallStack = ex.StackTrace;
						GetExceptionService().LogExceptionHandler(pe);
						StepToTokens(TokenTypeEndOfFile);
					}
					return true;
				}

				// The factory calls parse the type themselves and advance the stream. Their return
				// values are not needed here. Enums and delegates are added to typeList in this
				// method, while the other kinds are not added here.
				if (NextToken.Equals(Token2.Keyword43))
				{
					StructDeclaration2 interfaceDeclaration = TypeDeclarationFactory.CreateInterface(declarationRegion, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					return true;
				}

				if (NextToken.Equals(Token2.Keyword48))
				{
					InterfaceDeclaration structDeclaration = TypeDeclarationFactory.CreateStruct(declarationRegion, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					return true;
				}

				if (NextToken.Equals(Token2.Keyword37))
				{
					EnumDeclaration2 e = TypeDeclarationFactory.CreateEnum(declarationRegion, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					typeList.Add(e);
					return true;
				}

				if (NextToken.Equals(Token2.Keyword49))
				{
					DelegateParser d = TypeDeclarationFactory.CreateDelegate(declarationRegion, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					typeList.Add(d);
					return true;
				}

				if (NextToken.Equals(Token2.Keyword47))
				{
					ClassDeclaration2 c = TypeDeclarationFactory.CreateClass(declarationRegion, currentNamespaceDeclaration, null, this, attributes, modifiers, modifierRegion);
					return true;
				}
			}

			return false;
		}
		#endregion

		#region ReturnType
		internal IReturnType ParseReturnType()
		{
			ReturnTypeParser rt = new ReturnTypeParser();
			rt.ParseTypeNameFull(this, true, true, true);
			return rt;
		}
		#endregion

		#region Parse
		/// <summary>
		/// Starts the reparsing of an entire source code document.
		/// </summary>
		public override void Parse()
		{
			try
			{
				// Assembly attribute sections are reset on every parse, so a reparse does not keep
				// sections from an earlier run.
				assemblyAttributeSections = null;
				INamespaceDeclaration rootDeclaration = new NamespaceResolver(currentProjectFile, (INamespaceDeclaration)null, currentProject != null ? currentProject.RootNamespace : parserService.GlobalNamespace, this, (IdentifierCollection)null);
				namespaceDeclarationList.Add(rootDeclaration);
				ParseImports();
				rootDeclaration.Using = Using(rootDeclaration);
				UsingDirectives.Add(rootDeclaration, rootDeclaration.Using);

				// When a token starts no namespace member, the remaining input is skipped. This
				// stops the loop at end of file instead of repeating on the same token.
				while (NextToken.Type != TokenTypeEndOfFile)
				{
					if (!NamespaceMember(rootDeclaration))
					{
						if (NextToken.Type != TokenTypeEndOfFile)
							StepToTokens(TokenTypeEndOfFile);
						break;
					}
				}
				if (NextToken != null)
					if (NextToken.Type != TokenTypeEndOfFile)
						throw new ParserException("error: EOF expected", this);

			}
			finally
			{
				// Comment parents are assigned even when parsing throws, so comments collected
				// before an error are still attached.
				AssignCommentParents();
			}
		}
		#endregion

		#region ParseTypeParameters
		/// <summary>
		/// Parses a generic argument inside the angle brackets.
		/// </summary>
		/// <param name="parent">An <see cref="ITypeParameters">ITypeParameters container</see> that will be populated with the extracted type parameter.</param>
		/// <param name="ns">The current namespace instance.</param>
		public override void ParseTypeParameters(ITypeParameters parent, INamespaceDeclaration ns)
		{
			// Type parameters are counted, and the count is added to the owner's name in metadata
			// form. For example, "List" with one parameter becomes "List`1", and the parameter
			// becomes "List`1.T".
			bool r = Step(Token2.Operator11);
			ClassBaseCollection parameterCollection = new ClassBaseCollection();

			while (!NextToken.Equals(Token2.Operator12))
			{
				TypeParameter2 tp = new TypeParameter2();
				tp.ParseTypeParameter(parent, this, ns);
				parameterCollection.Add(tp);
				if (!NextToken.Equals(Token2.Punctuation7)) break;
				bool r1 = Step(Token2.Punctuation7);
			}

			bool r2 = Step(Token2.Operator12);

			if (parent != null)
			{
				int count = parameterCollection.Count;

				string newparentName = String.Empty;
				if (parent is IClassInterface)
				{
					IClassInterface pc = parent as IClassInterface;
					pc.FullyQualifiedName = pc.FullyQualifiedName + "`" + count.ToString(CultureInfo.CurrentCulture);
					newparentName = pc.FullyQualifiedName;
				}
				else if (parent is IMethod)
				{
					IMethod pm = parent as IMethod;
					pm.FullyQualifiedName = pm.FullyQualifiedName + "`" + count.ToString(CultureInfo.CurrentCulture);
					newparentName = pm.FullyQualifiedName;
				}

				for (int i = 0; i < count; i++)
				{
					IClassBase curParam = parameterCollection[i];
					curParam.FullyQualifiedName = newparentName + "." + curParam.Name;
					ITypeParameter ntp = TypeDeclarationFactory.ResolveType(this, parent, ns, curParam);
					parent.TypeParameters.Add(ntp);
					// Each resolved type parameter is registered both on its owner and in the
					// unit's types table.
					ns.Unit.TypesTable.Add(ntp);
				}
			}
		}
		#endregion

		#region ParseGenericArguments
		public override void ParseGenericArguments(ReturnTypeCollection returnTypes)
		{
			bool r = Step(Token2.Operator11);
			
			// One return type is added before the loop, so "<>" yields a single empty entry, as in
			// an unbound generic like "typeof(List<>)".
			IReturnType rt = new ReturnTypeParser();
			returnTypes.Add(rt);
			while (!NextToken.Equals(Token2.Operator12))
			{
				if (NextToken.Equals(Token2.Punctuation4))
					ParseAttributes(null);
				if(!NextToken.Equals(Token2.Punctuation7))
					((ReturnTypeParser)rt).ParseTypeName(this);
				
				if (!NextToken.Equals(Token2.Punctuation7))
					break;
				bool r1 = Step(Token2.Punctuation7);
				rt = new ReturnTypeParser();
				returnTypes.Add(rt);
			}

			bool r2 = Step(Token2.Operator12);
		}

		/// <summary>
		/// Pass the parameters of an expression interpreted as an generic type.
		/// </summary>
		/// <returns>True if the parameter are tokenized successfuly.</returns>
		internal bool TryParseGenericArguments()
		{
			// This method only checks the syntax and builds no model. It returns false when the
			// '<' ... '>' group is not a valid type argument list, so the caller can read the '<'
			// as less-than.
			bool r = Step(Token2.Operator11);

			while (!NextToken.Equals(Token2.Operator12))
			{
				if (!NextToken.Equals(Token2.Punctuation7))
				{
					ReturnTypeParser rt = new ReturnTypeParser();
					if (!rt.TryParseType(this)) return false;
				}
				if (!NextToken.Equals(Token2.Punctuation7))
					break;
				bool r1 = Step(Token2.Punctuation7);
			}
			if (NextToken.Equals(Token2.Operator12))
			{
				bool r1 = Step(Token2.Operator12);
				return true;
			}
			return false;
		}
		#endregion

		#region ParseGenericConstraints
		/// <summary>
		/// Parses the constraints of a type parameter placed right of the method declaration.
		/// </summary>
		/// <param name="parent">An <see cref="ITypeParameters">ITypeParameters container</see> that will be populated with the extracted type parameter.</param>
		public override void ParseGenericConstraints(ITypeParameters parent)
		{
			IdentifierCollection identifierCollection = new IdentifierCollection();
			while (NextToken.Equals(Token2.ContextualWhere))
			{
				bool r = Step(Token2.ContextualWhere);

				IRegion nextTokenRegion = NextToken.Region;
				string valueAsString = String.Empty;
				if (NextToken.Type == TokenTypeIdentifier)
					valueAsString = (string)NextToken.Value;
				else
					valueAsString = NextToken.OriginalValue;
                
				// The constrained name is recorded as a TypeParameter identifier, even when no
				// matching type parameter is found.
				identifierCollection.Add(IdentifierFactory.CreateIdentifier(valueAsString, nextTokenRegion, parent, IdentifierType.TypeParameter));
                
				Step();
				bool r1 = Step(Token2.Punctuation8);
                
				object obj = GetTypeParameter(parent, valueAsString);
				if (obj != null)
					((TypeParameter2)obj).ParseConstraints(this);
			}
		}

		/// <summary>
		/// Gets the <see cref="ITypeParameter" /> instance, referenced by its name.
		/// </summary>
		/// <param name="typeParameters">An <see cref="ITypeParameters" /> instance, that contains the type parameter instance wanted.</param>
		/// <param name="TypeParameterName">The name of the type parameter.</param>
		/// <returns>An <see cref="ITypeParameter" /> instance or null.</returns>
		private ITypeParameter GetTypeParameter(ITypeParameters typeParameters, string TypeParameterName)
		{
			if(typeParameters != null)
			{
				ClassBaseCollection tpc = typeParameters.TypeParameters;
				if (tpc != null)
				{
					for (int i = tpc.Count, j = 0; j < i; j++)
					{
						IClassBase tp = tpc[j];
						// Type parameter names are compared ordinally, with case sensitivity set
						// by the project.
						if (String.Compare(tp.Name, TypeParameterName, (currentProject == null || currentProject.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							return tp as ITypeParameter;
					}
				}
			}
			return null;
		}
		#endregion

		#region StepToTokens
		/// <summary>
		/// Steps to the defined tokens.
		/// </summary>
		/// <param name="tokens">The input tokens.</param>
		public override void StepToTokens(params object[] tokens)
		{
			try
			{
				int l = tokens.Length;
				bool skip = false;
				while (!skip)
				{
					int tt1 = NextToken.Type;
					// The first token is always skipped before the targets are checked, so a call
					// made while already on a target still moves forward. End of file always stops
					// the scan.
					if (tt1 == TokenTypeEndOfFile)
						break;
					Step();
					for (int i = 0; i < l; i++)
					{
						if (tokens[i] is IToken)
						{
							if (NextToken.Equals(tokens[i] as IToken))
								skip = true;
						}
						if (tokens[i] is int)
						{
							int tt = NextToken.Type;
							if (tt == (int)tokens[i])
								skip = true;
						}
					}
				}
			}
			catch (ParserException ex)
			{
				GetExceptionService().LogExceptionHandler(ex);

			}
		}
		#endregion StepToTokens

		public override void StepToLineEnd(ParserException ex, IRegion region)
		{
			GetExceptionService().LogExceptionHandler(ex);
			StepToTokens(Token2.Punctuation9);
			if (region != null)
				CurrentToken.UpdateEndOfRegion(region);
			// The semicolon is consumed, so parsing resumes on the next statement.
			Step();
		}

		#region SetAnalyzer
		public override void SetAnalyzer(IAnalyzer analyzer)
		{
			this.sourceAnalyzer = analyzer;

			if (analyzer != null)
			{
				this.sourceAnalyzer.Unit = this;
				// The token list is given an end-of-file sentinel. This sentinel is the token the
				// scan loops test against to stop.
				this.tokenStream = new TokenList(this.sourceAnalyzer, new Token2(TokenTypeEndOfFile, null));
			}
		}
		#endregion
        
		#endregion Override methods
	}
	#endregion CSharpParser class
}
