/*
 * Models a generic type parameter as a declaration that owns its own TypeDeclaration2, marked with
 * TypeParameter modifiers and given System.Object as a base type. An instance is built either from
 * an existing return type, whose Name becomes the qualified name, or with the default constructor
 * followed by ParseTypeParameter. ParseTypeParameter reads optional attributes, a leading comma or
 * out keyword and the name token, and prefixes the name with the owning type or method.
 * ParseConstraints is called separately. Each call consumes one constraint clause and records only
 * type constraints.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	internal sealed class TypeParameterDeclaration2 : DeclarationBase, ITypeParameter
	{
		#region Constructors

		public TypeParameterDeclaration2()
		{
			this.Modifiers = MemberModifiers.TypeParameter;
		}

		/// <summary>
		/// The qualified name here is the return type's plain Name with no owner prefix, and the
		/// identifier is the last of its DeclarationIdentifiers, or null when it has none.
		/// </summary>
		public TypeParameterDeclaration2(ICompilationUnit parser, INamespaceDeclaration namespaceDecl, IReturnType returnType)
			: this()
		{
			base.TypeDeclaration = new TypeDeclaration2(parser, this);
			Declarations.Add(base.TypeDeclaration);

			base.TypeDeclaration.NamespaceDeclaration = namespaceDecl;

			base.TypeDeclaration.Modifiers = MemberModifiers.TypeParameter;
			base.TypeDeclaration.BaseTypes.Add(new ParsedReturnType("System.Object"));

			base.TypeDeclaration.Modifiers = MemberModifiers.TypeParameter;
			this._fullyQualifiedName = ((IClassContent)returnType).Name;

			TypeDeclaration.DeclarationIdentifier = returnType.DeclarationIdentifiers == null ? null :
				returnType.DeclarationIdentifiers.LastItem;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Expects the parser at the start of one type parameter and leaves it just past the
		/// parameter's name token.
		/// </summary>
		internal void ParseTypeParameter(ITypeParameters parent, ICompilationUnit parser, INamespaceDeclaration namespaceDecl)
		{
			this._parent = parent;

			base.TypeDeclaration = new TypeDeclaration2(parser, this);
			Declarations.Add(base.TypeDeclaration);

			base.TypeDeclaration.NamespaceDeclaration = namespaceDecl;

			base.TypeDeclaration.Modifiers = MemberModifiers.TypeParameter;
			base.TypeDeclaration.BaseTypes.Add(new ParsedReturnType("System.Object"));

			base.TypeDeclaration.Modifiers = MemberModifiers.TypeParameter;

			// attributes
			if (parser.NextToken.Equals(TokenKinds.Arrow))
			{
				AttributeSectionCollection attributes = parser.ParseAttributes(this);

				if (attributes != null && AttributeListUtil.GetCount(attributes) > 0)
					Attributes.AddRange(attributes);
			}
			base.TypeDeclaration.Modifiers = MemberModifiers.TypeParameter;

			// A separating comma or an out keyword is consumed first, so the region and value read
			// below come from the name token itself.
			if (parser.NextToken.Equals(TokenKinds.Comma))
				parser.Step(TokenKinds.Comma);
			else if (parser.NextToken.Equals(TokenKinds.KeyOut))
				parser.Step(TokenKinds.KeyOut);

			IRegion region = parser.NextToken.Region;
			((IScope)base.TypeDeclaration).Region = region;

			string value = string.Empty;
			int tokenType = parser.NextToken.Type;
			// The name is taken from the token's Value in one case and from its OriginalValue
			// otherwise.
			if (Logger.IsKind(ref tokenType, 1))
				value = (string)parser.NextToken.Value;
			else
				value = parser.NextToken.OriginalValue;

			// The owner decides the prefix: a type parent gives "Outer.T", and a method parent
			// gives the method's qualified name plus ".T". Any other parent leaves the qualified
			// name unchanged.
			IType type = parent as IType;
			if (type == null)
			{
				IMethod method = parent as IMethod;
				if (method != null)
				{
					type = method.Parent;
					this._fullyQualifiedName = StringJoiner.Concat(method.FullyQualifiedName, ".", value);
				}
			}
			else
				this._fullyQualifiedName = StringJoiner.Concat(type.FullyQualifiedName, ".", value);

			TypeDeclaration.DeclarationIdentifier = IdentifierFactory2.Create(value, region, this, IdentifierType.ClassName);

			parser.Step();
		}

		/// <summary>
		/// A where clause only consumes "where", the parameter identifier and the colon. The
		/// constraint itself is parsed by the loop below or by a later call.
		/// </summary>
		internal void ParseConstraints(ICompilationUnit parser)
		{
			// [new()],class, struct, unmanaged, [<Parent_type>]
			if (parser.NextToken.Equals(TokenKinds.KeyWhere))
			{
				parser.Step(TokenKinds.KeyWhere);
				parser.Step(TokenKinds.Identifier);
				parser.Step(TokenKinds.Colon);
			}
			else if (parser.NextToken.Equals(TokenKinds.KeyNewConstraint))
			{
				parser.Step(TokenKinds.KeyNewConstraint);
				if (parser.NextToken.Equals(TokenKinds.OpenParen))
					parser.Step(TokenKinds.OpenParen);
			}
			else if (parser.NextToken.Equals(TokenKinds.KeyClass) ||
				parser.NextToken.Equals(TokenKinds.KeyStruct))
			{
				parser.Step();
			}
			else if (Token4.Matches(parser.NextToken.OriginalValue, "unmanaged") ||
				Token4.Matches(parser.NextToken.OriginalValue, "notnull"))
			{
				parser.Step();
			}
			else
			{
				IReturnType type = new ParsedReturnType();
				((ParsedReturnType)type).Parse(parser);

				Constraints.Add(type);
			}

			// Each following OpenBracket starts another constraint, which is parsed by a recursive
			// call.
			while (parser.NextToken.Equals(TokenKinds.OpenBracket))
			{
				parser.Step(TokenKinds.OpenBracket);
				this.ParseConstraints(parser);
			}
		}

		#endregion
	}
}
