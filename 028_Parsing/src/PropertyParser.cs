/*
 * Parses the accessor part of a property whose header has already been read, and fills this
 * property model. The constructor copies header data such as modifiers, type, name, regions and
 * attributes. Both ParseAccessors and ParseExpressionBody treat a Plus followed by CloseAngle as
 * an expression-bodied getter and hand it to ParseComplexGetter. Otherwise they step over a
 * keyword and an end-of-statement token, ask an IClassInterface parent for the accessor kind, and
 * then let ParseInitExpression read an optional initializer. The accessor field decides CanGet,
 * CanSet and whether an initializer is accepted.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	internal sealed class PropertyParser : PropertyModelBase
	{
		/// <summary>
		/// These are compared by equality, not as bit flags: 4 gives both CanGet and CanSet, while
		/// 0, the value when no parent supplied one, gives neither.
		/// </summary>
		private const int AccessorGet = 1;
		private const int AccessorSet = 2;
		private const int AccessorGetSet = 4;

		private int accessor;

		public PropertyParser(ICompilationUnit unit, IRegion bodyRegion, IType parent, AttributeSectionCollection attributeSections, MemberModifiers modifiers, IRegion region, IReturnType type, string nsp, IdentifierCollection identifiers, IReturnType declaringTypeReference)
		{
			// bodyRegion is stored as region, which later parsing extends; the region parameter
			// becomes getterRegion.
			this.region = bodyRegion;
			member = parent;
			this.compilationUnit = unit;

			projectFile = unit.ProjectFile;
			// A parent of type InterfaceDeclaration3 makes the property indexed.
			if (parent != null && parent is InterfaceDeclaration3)
			{
				isIndexed = true;
			}

			if (attributeSections != null)
			{
				// Attributes are kept only when at least one section exists, and they are
				// re-parented to this property.
				if (AttributeListUtil.GetAttributeSectionsLength(attributeSections) > 0)
				{
					attributes = attributeSections;
					if (attributes != null)
					{
						attributes.SetParent(this);
					}
				}
			}

			this.modifiers = modifiers;
			this.getterRegion = region;
			this.returnType = type;
			this.name = nsp;
			// The declaringTypeReference argument is stored as setterType.
			setterType = declaringTypeReference;

			ReflectionWriter.AddIdentifiers(this, identifiers);
		}

		public override bool CanGet
		{
			get { return accessor == AccessorGet || accessor == AccessorGetSet; }
		}

		public override bool CanSet
		{
			get { return accessor == AccessorSet || accessor == AccessorGetSet; }
		}

		internal void ParseAccessors()
		{
			// A clone is taken so that setting end fields below changes a copy and not the token's
			// own region.
			startRegion = compilationUnit.NextToken.Region.Clone();
			ParseAccessorPrefix(compilationUnit);

			if (compilationUnit.NextToken.Equals(TokenKinds.Plus))
			{
				if (compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseAngle))
				{
					ParseComplexGetter();
					return;
				}
			}

			bool bRet = compilationUnit.Step(TokenKinds.Keyword);

			if (member is IClassInterface)
			{
				accessor = ((IClassInterface)member).Accessors(this);
			}

			// The region end comes from the next token and is then copied onto startRegion.
			compilationUnit.NextToken.UpdateEndOfRegion(region);
			startRegion.EndLine = region.EndLine;
			startRegion.EndColumn = region.EndColumn;
			startRegion.EndOffset = region.EndOffset;

			bRet = compilationUnit.Step(TokenKinds.EndOfStatement);

			ParseInitExpression();
		}

		/// <summary>
		/// Works like ParseAccessors without the prefix or start-region tracking, and passes true
		/// to Accessors.
		/// </summary>
		internal override void ParseExpressionBody()
		{
			if (compilationUnit.NextToken.Equals(TokenKinds.Plus))
			{
				if (compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseAngle))
				{
					ParseComplexGetter();
					return;
				}
			}

			bool bRet = compilationUnit.Step(TokenKinds.Keyword);

			if (member is IClassInterface)
			{
				accessor = ((IClassInterface)member).Accessors(this, true);
			}

			bRet = compilationUnit.Step(TokenKinds.EndOfStatement);

			ParseInitExpression();
		}

		private void ParseInitExpression()
		{
			// An initializer is read only when the accessor includes get and a Plus follows.
			if ((accessor == AccessorGet || accessor == AccessorGetSet))
			{
				if (compilationUnit.NextToken.Equals(TokenKinds.Plus))
				{
					bool bRet = compilationUnit.Step(TokenKinds.Plus);

					ExpressionParser exp = new ExpressionParser(compilationUnit, this);
					exp.ParseConditionalExpression();

					if (parameterExpression != null)
					{
						compilationUnit.CurrentToken.UpdateEndOfRegion(parameterExpression.Region);
					}
					compilationUnit.CurrentToken.UpdateEndOfRegion(region);

					InitExpression = exp;

					bRet = compilationUnit.Step(TokenKinds.Semicolon);
				}
			}
		}

		/// <summary>
		/// The getter becomes get-only, and its region starts at the first token of the expression.
		/// </summary>
		private void ParseComplexGetter()
		{
			bool bRet = compilationUnit.Step(TokenKinds.Plus);
			bRet = compilationUnit.Step(TokenKinds.CloseAngle);

			accessor = AccessorGet;
			GetterRegion = compilationUnit.NextToken.Region.Clone();

			CSharpMethodBlock get = new CSharpMethodBlock(this, compilationUnit);
			StatementParser2 stmt = new StatementParser2(this, compilationUnit, null);
			// An immediate Semicolon leaves the statement with no expression.
			if (!compilationUnit.NextToken.Equals(TokenKinds.Semicolon))
			{
				ExpressionParser exp = new ExpressionParser(compilationUnit, stmt);
				exp.ParseConditionalExpression();
				stmt.Expressions.Add(exp);
			}

			compilationUnit.NextToken.UpdateEndOfRegion(stmt.Region);
			compilationUnit.NextToken.UpdateEndOfRegion(region);

			bRet = compilationUnit.Step(TokenKinds.Semicolon);

			get.Statements.Add(stmt);
			GetBlock = get;
			// The getter's region end is taken from the finished block's region.
			GetterRegion.EndLine = get.Region.EndLine;
			GetterRegion.EndColumn = get.Region.EndColumn;
			GetterRegion.EndOffset = get.Region.EndOffset;
		}
	}
}
