/*
 * Builds field members while parsing a declaration from the compilation unit's token stream. The
 * constructor links the field to its region, parent type, compilation unit, attributes, modifiers
 * and return type, marks the last given identifier as its definition, and ends the declaration
 * region at that identifier. Parse reads this field's initializer. For each further declarator
 * introduced by Token2.Punctuation7 it creates a sibling ParsedField that shares the same parent,
 * attributes, modifiers and return type, registers it, and parses that sibling's initializer. It
 * then steps past Token2.Punctuation9.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class ParsedField : FieldMemberBase
	{
		public ParsedField(TalreLio.CodeObjectModel.Reflection.ICompilationUnit cu, TalreLio.CodeObjectModel.Reflection.IRegion r, TalreLio.CodeObjectModel.Reflection.IType declType, TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection attributes, TalreLio.CodeObjectModel.Reflection.MemberModifiers m, TalreLio.CodeObjectModel.Reflection.IRegion bodyRegion, TalreLio.CodeObjectModel.Reflection.IReturnType returnType, string name, TalreLio.CodeObjectModel.Reflection.IdentifierCollection identifiers)
		{
			RegionStore = r;
			parentType = declType;
			CompilationUnitStore = cu;
			ProjectFileStore = cu.ProjectFile;
			// Fields declared directly in an InterfaceDeclaration are flagged as interface
			// content.
			if (declType != null && declType is InterfaceDeclaration)
			{
				interfaceContentFlag = true;
			}
			// An empty attribute collection is not stored; attributeSections keeps its prior
			// value.
			if (attributes != null && attributes.Count > 0)
			{
				attributeSections = attributes;
				// Because sibling fields receive this same collection, each constructor call
				// re-parents it, so it ends up pointing at the most recently created field.
				attributeSections?.SetParent(this);
			}
			modifiers = m;
			ModifiersRegionStore = bodyRegion;
			ReturnTypeStore = returnType;
			FullyQualifiedNameStore = name;
			// The last identifier in the collection becomes the declaration identifier, so the
			// collection must hold at least one item.
			DeclarationIdentifierStore = identifiers.LastItem;
			DeclarationIdentifierStore.Parent = this;
			DeclarationIdentifierStore.Definition = this;
			DeclarationIdentifierStore.Type = IdentifierType.Definition;
			if (DeclarationRegionStore == null)
			{
				// Cloning keeps the end adjustments below from altering the region passed in as r.
				DeclarationRegionStore = r.Clone();
			}
			DeclarationRegionStore.EndLine = DeclarationIdentifierStore.Region.EndLine;
			DeclarationRegionStore.EndColumn = DeclarationIdentifierStore.Region.EndColumn;
		}

		internal void Parse()
		{
			ParseInitializer(this);
			// With Token2.Punctuation9 next there are no further declarators: the region is
			// extended over that token and the token is consumed.
			if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation9))
			{
				CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);
				CompilationUnitStore.Step(Token2.Punctuation9);
				return;
			}
			if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation7))
			{
				// When more declarators follow, this field's region ends at the current token
				// rather than the separator.
				CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);
			}
			TalreLio.CodeObjectModel.Reflection.IField field = null;
			while (CompilationUnitStore.NextToken.Equals(Token2.Punctuation7))
			{
				CompilationUnitStore.Step(Token2.Punctuation7);
				TalreLio.CodeObjectModel.Reflection.IRegion region = CompilationUnitStore.NextToken.Region;
				string name = CompilationUnitStore.NextToken.Value.ToString();
				TalreLio.CodeObjectModel.Reflection.IdentifierCollection identifierCollection = new TalreLio.CodeObjectModel.Reflection.IdentifierCollection();
				identifierCollection.Add(IdentifierFactory.CreateIdentifier(name, region, this, IdentifierType.Definition));
				// Each sibling gets its own cloned region and a one-item identifier collection
				// built from the name token.
				field = new ParsedField(CompilationUnitStore, region.Clone(), parentType, attributeSections, modifiers, ModifiersRegionStore, ReturnTypeStore, name, identifierCollection);
				TalreLio.CodeObjectModel.Reflection.IClassInterface classInterface = parentType as TalreLio.CodeObjectModel.Reflection.IClassInterface;
				if (classInterface != null)
				{
					// Siblings are added to the parent's field and member lists only when the
					// parent implements IClassInterface, but they are always added to the
					// compilation unit's member table.
					classInterface.Fields.Add(field);
					classInterface.InnerMembers.Add(field);
				}
				CompilationUnitStore.TypeMembersTable.Add(field);
				// Moves past the name token so that ParseInitializer sees what follows it.
				CompilationUnitStore.Step(1);
				ParseInitializer(field);
				CompilationUnitStore.CurrentToken.UpdateEndOfRegion(field.Region);
			}
			if (field != null)
			{
				// Only the last sibling's region is extended to the terminating token.
				CompilationUnitStore.NextToken.UpdateEndOfRegion(field.Region);
			}
			CompilationUnitStore.Step(Token2.Punctuation9);
		}

		/// <summary>
		/// f may be this field or a sibling created in Parse, so the expression is attached to f
		/// while the token stream comes from this field's compilation unit.
		/// </summary>
		private void ParseInitializer(TalreLio.CodeObjectModel.Reflection.IField f)
		{
			if (CompilationUnitStore.NextToken.Equals(Token2.Operator10))
			{
				CompilationUnitStore.Step(Token2.Operator10);
				if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation0))
				{
					f.InitExpression = new ExpressionNode3(CompilationUnitStore, f);
					CompilationUnitStore.ArrayInitializer(f.InitExpression, f);
					if (f.InitExpression != null)
					{
						CompilationUnitStore.CurrentToken.UpdateEndOfRegion(f.InitExpression.Region);
					}
					return;
				}
				if (CompilationUnitStore.NextToken.Equals(Token2.Keyword9))
				{
					CompilationUnitStore.Step(Token2.Keyword9);
					// On the Token2.Keyword9 path, f's return type is replaced by the parsed type
					// name, and the expression is read between Token2.Punctuation4 and
					// Token2.Punctuation5.
					f.ReturnType = new ReturnTypeParser();
					((ReturnTypeParser)f.ReturnType).ParseTypeName(CompilationUnitStore);
					CompilationUnitStore.Step(Token2.Punctuation4);
					f.InitExpression = new ExpressionNode3(CompilationUnitStore, f);
					((ExpressionNode3)f.InitExpression).ParseBlock();
					CompilationUnitStore.Step(Token2.Punctuation5);
					CompilationUnitStore.CurrentToken.UpdateEndOfRegion(f.InitExpression.Region);
				}
				else
				{
					f.InitExpression = new ExpressionNode3(CompilationUnitStore, f);
					((ExpressionNode3)f.InitExpression).ParseBlock();
					CompilationUnitStore.CurrentToken.UpdateEndOfRegion(f.InitExpression.Region);
				}
				return;
			}
			// The Fixed check reads this field's modifiers, which siblings share. The expression
			// between the punctuation tokens is parsed only to advance the stream and is not
			// stored.
			if ((modifiers & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Fixed) == TalreLio.CodeObjectModel.Reflection.MemberModifiers.Fixed && CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
			{
				CompilationUnitStore.Step(Token2.Punctuation4);
				new ExpressionNode3(CompilationUnitStore, this).ParseBlock();
				CompilationUnitStore.Step(Token2.Punctuation5);
			}
		}
	}
}
