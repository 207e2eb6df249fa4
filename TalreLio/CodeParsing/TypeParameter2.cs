/*
 * Builds type-parameter models, either from an existing return type or by reading tokens from a
 * compilation unit. Each path gives the parameter one public declaration whose base type is
 * System.Object. ParseTypeParameter reads optional attributes, an optional leading keyword and the
 * name, and qualifies the name with its owner. ParseConstraints then reads a comma-style chain of
 * constraints.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	sealed class TypeParameter2 : TypeBase, ITypeParameter, IClassBase, IDecoration, IComparable, IType, IClassContent
	{
		public TypeParameter2()
		{
			modifiers = MemberModifiers.Public;
		}

		/// <summary>
		/// The name comes straight from the return type. The identifier is the last one the return
		/// type declares, or null when it has none.
		/// </summary>
		public TypeParameter2(ICompilationUnit unit, INamespaceDeclaration ns, IReturnType returnType) : this()
		{
			declaration = new TypeDeclarationModel(unit, this);
			declarationsByFile.Add(declaration);
			declaration.NamespaceDeclaration = ns;
			declaration.Modifiers = MemberModifiers.Public;
			declaration.BaseTypes.Add(new ReturnTypeParser("System.Object"));
			declaration.Modifiers = MemberModifiers.Public;

			qualifiedName = returnType.Name;
			declaration.DeclarationIdentifier = returnType.DeclarationIdentifiers == null ? null : returnType.DeclarationIdentifiers.LastItem;
		}

		internal void ParseTypeParameter(ITypeParameters owner, ICompilationUnit unit, INamespaceDeclaration ns)
		{
			typeParameters = owner;
			declaration = new TypeDeclarationModel(unit, this);
			declarationsByFile.Add(declaration);
			declaration.NamespaceDeclaration = ns;
			declaration.Modifiers = MemberModifiers.Public;
			declaration.BaseTypes.Add(new ReturnTypeParser("System.Object"));
			declaration.Modifiers = MemberModifiers.Public;

			// An attribute section is parsed only when the next token is Punctuation4, and only
			// non-empty results are kept.
			if (unit.NextToken.Equals(Token2.Punctuation4))
			{
				var attribs = unit.ParseAttributes(this);
				if (attribs != null)
				{
					if (attribs.Count > 0)
					{
						Attributes.AddRange(attribs);
					}
				}
			}

			declaration.Modifiers = MemberModifiers.Public;
			// At most one of these two keywords is consumed before the name.
			if (unit.NextToken.Equals(Token2.Keyword17))
			{
				unit.Step(Token2.Keyword17);
			}
			else if (unit.NextToken.Equals(Token2.Keyword58))
			{
				unit.Step(Token2.Keyword58);
			}

			// parsing the class name
			var classRegion = unit.NextToken.Region;
			declaration.Region = classRegion;
			var className = string.Empty;
			// Name tokens supply their parsed value, and other tokens fall back to their source
			// text.
			if (unit.NextToken.Type == (int) IdentifierType.Name)
			{
				className = (string) unit.NextToken.Value;
			}
			else
			{
				className = unit.NextToken.OriginalValue;
			}

			// The owner's full name is used as the prefix. For example, a type owner "N.C" and
			// parameter "T" give "N.C.T". A method owner uses the method's full name instead, and
			// any other owner leaves qualifiedName unchanged.
			var currentType = owner as IType;
			if (currentType == null)
			{
				var currentMethod = owner as IMethod;
				if (currentMethod != null)
				{
					currentType = currentMethod.Parent;
					qualifiedName = currentMethod.FullyQualifiedName + "." + className;
				}
			}
			else
			{
				qualifiedName = currentType.FullyQualifiedName + "." + className;
			}
			declaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(className, classRegion, this, IdentifierType.Name);

			// This step consumes the name token, leaving the unit positioned after it.
			unit.Step();
		}

		/// <summary>
		/// A single constraint is handled per call, and the method then recurses for each further
		/// constraint that follows a Punctuation7 separator.
		/// </summary>
		internal void ParseConstraints(ICompilationUnit unit)
		{
			// The three-token Keyword4 form and the single-token Keyword47/Keyword43 forms are
			// consumed without adding anything to Constraints. Only the type-name form records a
			// constraint.
			if (unit.NextToken.Equals(Token2.Keyword4))
			{
				var b1 = unit.Step(Token2.Keyword4);
				var b2 = unit.Step(Token2.Punctuation2);
				var b3 = unit.Step(Token2.Punctuation3);
			}
			else if (unit.NextToken.Equals(Token2.Keyword47) || unit.NextToken.Equals(Token2.Keyword43))
			{
				unit.Step();
			}
			else
			{
				var constraint = new ReturnTypeParser();
				(constraint as ReturnTypeParser).ParseTypeName(unit);
				Constraints.Add(constraint);
			}

			while (unit.NextToken.Equals(Token2.Punctuation7))
			{
				var b4 = unit.Step(Token2.Punctuation7);
				ParseConstraints(unit);
			}
		}
	}
}
