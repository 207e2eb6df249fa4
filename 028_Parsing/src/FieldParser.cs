/*
 * Builds constant members from source. Parse reads optional attributes, modifiers, the Const
 * keyword and a type, then ParseName reads a name and its initializer. Each extra declarator after
 * an OpenBracket becomes a new FieldParser from the second constructor. It shares this one's
 * parent, attributes, modifiers, header region and return type, and is added to the parent's
 * Constants when the parent is an IClassInterface. Regions are widened as tokens are consumed so
 * that each member ends at its last token.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	/// <summary>
	/// Parses a constant declaration.
	/// </summary>
	internal sealed class FieldParser : MemberDeclarationBase
	{
		public FieldParser(ICompilationUnit compilationUnit, IRegion region, IType parent,
			AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion headerRegion)
		{
			this.region = region;
			parentNode = parent;

			this.compilationUnit = compilationUnit;
			mSourceFile = compilationUnit.ProjectFile;

			if (parent != null)
			{
				// Interface membership is decided from the parent's runtime type alone.
				if (parent is InterfaceDeclaration3)
				{
					isInterfaceMember = true;
				}
			}

			if (attributes != null)
			{
				// An empty attribute collection is not kept. A non-empty one is reparented to this
				// member, and declarators created in Parse receive the same collection, so its
				// parent ends up being the most recently constructed one.
				if (AttributeListUtil.GetCount(attributes) > 0)
				{
					mAttributes = attributes;

					if (mAttributes != null)
					{
						mAttributes.SetParent(this);
					}
				}
			}

			// OR-ing keeps flags already present; Parse later adds the modifiers read from source
			// on top of these.
			mModifiers |= modifiers;

			mHeaderRegion = headerRegion;
		}

		public FieldParser(ICompilationUnit compilationUnit, IRegion region, IType parent,
			AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion headerRegion,
			IReturnType returnValue)
		{
			this.region = region;
			parentNode = parent;

			this.compilationUnit = compilationUnit;
			mSourceFile = compilationUnit.ProjectFile;

			if (parent != null)
			{
				if (parent is InterfaceDeclaration3)
				{
					isInterfaceMember = true;
				}
			}

			if (attributes != null)
			{
				if (AttributeListUtil.GetCount(attributes) > 0)
				{
					mAttributes = attributes;

					if (mAttributes != null)
					{
						mAttributes.SetParent(this);
					}
				}
			}

			mModifiers |= modifiers;

			mHeaderRegion = headerRegion;
			// The type is taken as given rather than parsed, so each declarator shares the type
			// object of the declaration that created it.
			returnType = returnValue;
		}

		/// <summary>
		/// Parses the declaration.
		/// </summary>
		internal void Parse()
		{
			if (compilationUnit.NextToken.Equals(TokenKinds.Arrow))
			{
				this.Attributes.AddRange(compilationUnit.ParseAttributes(this));
			}

			// With no header region from the caller, the header starts at the first token after
			// any attributes.
			if (mHeaderRegion == null)
			{
				mHeaderRegion = compilationUnit.NextToken.Region;
			}

			mModifiers |= compilationUnit.ParseModifier(mHeaderRegion);

			bool stepResult = compilationUnit.Step(TokenKinds.Const);

			returnType = new ParsedReturnType();

			((ParsedReturnType)returnType).Parse(compilationUnit);

			ParseName();

			if (compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
			{
				compilationUnit.NextToken.UpdateEndOfRegion(region);

				stepResult = compilationUnit.Step(TokenKinds.Semicolon);
				return;
			}

			if (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
			{
				compilationUnit.CurrentToken.UpdateEndOfRegion(region);
			}

			// Holds the latest extra declarator so its region can be stretched to the terminating
			// token after the loop.
			FieldParser last = null;

			while (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
			{
				stepResult = compilationUnit.Step(TokenKinds.OpenBracket);

				IRegion elementRegion = compilationUnit.CurrentToken.Region;

				// The new declarator's region starts at the OpenBracket just consumed and grows in
				// ParseName and below.
				FieldParser member = new FieldParser(compilationUnit, elementRegion, this.parentNode, this.mAttributes,
					this.mModifiers, this.mHeaderRegion, this.returnType);

				member.ParseName();

				IClassInterface parent = this.parentNode as IClassInterface;

				if (parent != null)
				{
					parent.Constants.Add(member);
				}

				compilationUnit.NextToken.UpdateEndOfRegion(member.Region);

				last = member;
			}

			if (last != null)
			{
				compilationUnit.NextToken.UpdateEndOfRegion(last.Region);
			}

			stepResult = compilationUnit.Step(TokenKinds.Semicolon);
		}

		/// <summary>
		/// Parses the name and the initial value.
		/// </summary>
		internal void ParseName()
		{
			IRegion nameRegion = compilationUnit.NextToken.Region;

			// The cast expects the identifier token to carry a string value, and the name is read
			// before the identifier is stepped over.
			mName = (string)compilationUnit.NextToken.Value;
			mIdentifier = IdentifierFactory2.Create(mName, nameRegion, this, IdentifierType.Declaration);

			bool stepResult = compilationUnit.Step(TokenType.Identifier);

			// An initializer is required: Plus is stepped without a check and a conditional
			// expression is parsed after it.
			stepResult = compilationUnit.Step(TokenKinds.Plus);

			InitExpressionValue = new ExpressionParser(compilationUnit, this);

			((ExpressionParser)InitExpressionValue).ParseConditionalExpression();

			// Stretches the initializer expression's region so that it ends at the last token the
			// expression consumed.
			compilationUnit.CurrentToken.UpdateEndOfRegion(((IScope)InitExpressionValue).Region);
		}
	}
}
