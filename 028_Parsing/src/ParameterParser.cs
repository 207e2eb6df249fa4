/*
 * Parses one parameter from the compilation unit's token stream into this parameter model. The
 * order is an optional attribute list, at most one modifier keyword, and then a type. After that
 * comes either a name with an optional default expression, or no name at all when the type is
 * followed by an open bracket, a colon, or a Plus and CloseAngle pair. ParseParameter reads
 * compilationUnit, which only the two-argument constructors set here. Each parsed name is
 * registered through IdentifierFactory2 with this parameter as its definition.
 */
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Parsing
{
	internal sealed class ParameterParser : ParameterModelBase
	{
		/// <summary>
		/// Token type codes compared with a token's Type; a parameter name may come from either
		/// kind.
		/// </summary>
		private const int IdentifierTypeToken = 1;
		private const int IdentifierToken = 2;

		/// <summary>
		/// With SqlService.UseDB on, the name lives in a member record created with an empty name;
		/// otherwise the plain name field starts empty.
		/// </summary>
		public ParameterParser()
		{
			if (SqlService.UseDB)
				this.memberRecord = SqlService.CreateMemberRecord(string.Empty);
			else
				this.name = string.Empty;
		}

		/// <summary>
		/// The member is later used to mark extension methods and as the context for a
		/// default-value expression.
		/// </summary>
		public ParameterParser(ICompilationUnit unit, IMember field)
			: this()
		{
			this.compilationUnit = unit;
			this.member = field;
		}

		/// <summary>
		/// This path leaves member unset, so a leading this modifier adds no extension attribute.
		/// </summary>
		public ParameterParser(ICompilationUnit unit, IClass delegateClass)
			: this()
		{
			this.compilationUnit = unit;
			this.classType = delegateClass;
		}

		internal void ParseParameter()
		{
			// The region starts at the first token, so it covers any attributes too.
			region = compilationUnit.NextToken.Region;

			if (compilationUnit.NextToken.Equals(TokenKinds.Arrow))
			{
				attributes = compilationUnit.ParseAttributes(this);
			}

			if (compilationUnit.NextToken.Equals(TokenKinds.In))
			{
				Modifier |= ParameterModifier.In;
				compilationUnit.Step(TokenKinds.In);
			}
			else if (compilationUnit.NextToken.Equals(TokenKinds.Out))
			{
				Modifier |= ParameterModifier.Out;
				compilationUnit.Step(TokenKinds.Out);
			}
			else if (compilationUnit.NextToken.Equals(TokenKinds.Params))
			{
				Modifier |= ParameterModifier.Params;
				compilationUnit.Step(TokenKinds.Params);
			}
			else if (compilationUnit.NextToken.Equals(TokenKinds.Ref) && (IdentifierTypeToken == compilationUnit.LookUpToken(1).Type || IdentifierToken == compilationUnit.LookUpToken(1).Type))
			{
				// Ref counts as a modifier only when the following token is an identifier;
				// otherwise Ref is left for the type parser.
				Modifier |= ParameterModifier.Ref;
				compilationUnit.Step(TokenKinds.Ref);
			}
			else if (compilationUnit.NextToken.Equals(TokenKinds.This))
			{
				Modifier |= ParameterModifier.This;
				compilationUnit.Step(TokenKinds.This);

				// A this modifier marks an extension method: the member gets an ExtensionAttribute
				// section and becomes static, and so does its parent when that is an
				// IClassInterface.
				if (member != null)
				{
					IAttributeSection attrSection = new AttributeSection2(member.ProjectFile, null, this);
					AttributeSection2.AttributeInfo attr = new AttributeSection2.AttributeInfo(attrSection);
					attr.Name = "System.Runtime.CompilerServices.ExtensionAttribute";
					attrSection.Attributes.Add(attr);

					member.Attributes.Add(attrSection);
					member.Modifiers |= MemberModifiers.Static;

					if (member.Parent != null && member.Parent is IClassInterface)
					{
						((IClassInterface)member.Parent).Modifiers |= MemberModifiers.Static;
					}
				}
			}

			ParsedReturnType parsedType = new ParsedReturnType();
			returnType = parsedType;
			parsedType.Parse(compilationUnit);

			// These follow-up tokens are treated as meaning the parameter has no name: the type's
			// text becomes the name and returnType is reset to an empty ParsedReturnType.
			if (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket) ||
				compilationUnit.NextToken.Equals(TokenKinds.Colon) ||
				(compilationUnit.NextToken.Equals(TokenKinds.Plus) && compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseAngle)))
			{
				string fullyQualifiedName = ((IClassContent)returnType).FullyQualifiedName;
				FullyQualifiedName = fullyQualifiedName;

				returnType = new ParsedReturnType();
				// The reference is placed at the current token, the last one consumed by the type.
				idf = IdentifierFactory2.AddReference(fullyQualifiedName, compilationUnit.CurrentToken.Region, this, IdentifierType.Class);
				idf.Definition = this;

				compilationUnit.CurrentToken.UpdateEndOfRegion(region);

				return;
			}

			if (!(compilationUnit.NextToken.Type == IdentifierTypeToken || compilationUnit.NextToken.Type == IdentifierToken))
			{
				throw new ParserException(string.Format(CultureInfo.CurrentCulture, "error: identifier '{0}' expected", string.Empty), compilationUnit);
			}
			IRegion identifierRegion = compilationUnit.NextToken.Region;

			string name = string.Empty;
			// Type-1 tokens supply the name through Value, while type-2 tokens supply it through
			// OriginalValue.
			if (compilationUnit.NextToken.Type == IdentifierTypeToken)
			{
				name = (string)compilationUnit.NextToken.Value;
			}
			else
			{
				name = compilationUnit.NextToken.OriginalValue;
			}
			FullyQualifiedName = name;

			idf = IdentifierFactory2.AddReference(name, identifierRegion, this, IdentifierType.Class);
			idf.Definition = this;

			// The name token is consumed only after its region was saved and the reference
			// registered.
			compilationUnit.Step();

			// A Plus after the name starts a default value; the expression is parsed with member
			// as context, which is null for the delegate constructor.
			if (compilationUnit.NextToken.Equals(TokenKinds.Plus))
			{
				compilationUnit.Step(TokenKinds.Plus);
				Modifier |= ParameterModifier.Default;

				ExpressionParser p = new ExpressionParser(compilationUnit, member);
				parameterExpression = p;
				p.ParseConditionalExpression();
			}

			compilationUnit.CurrentToken.UpdateEndOfRegion(region);
		}
	}
}
