/*
 * Parses field, constructor and destructor declarations from the token stream of an
 * ICompilationUnit, filling in each declaration object's name, modifiers, attributes, regions and
 * bodies. Each object is first built with its compilation unit, region and parent, and then its
 * Parse method is called while the unit's NextToken sits at the member's start. The Parse method
 * consumes tokens through Step until the member ends, widening regions with UpdateEndOfRegion as
 * it goes. Constructor and destructor bodies are read by PrepareAnalysis, which looks two tokens
 * ahead to choose between an expression body and a BlockParser block.
 */
using System;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// A field declaration; one statement with several declarators yields one instance per
    /// declarator.
    /// </summary>
    internal sealed class FieldDeclaration : FieldBase
	{
		/// <summary>
		/// Attribute sections are kept and re-parented only when non-empty, so an empty collection
		/// leaves attributeSections at its inherited value.
		/// </summary>
		public FieldDeclaration(ICompilationUnit compilationUnit, IRegion region, IType parent, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifierRegion)
		{
			this.RegionStore = region;
			this.parentType = parent;
			this.CompilationUnitStore = compilationUnit;
			this.ProjectFileStore = compilationUnit.ProjectFile;

			if(parent is InterfaceDeclaration)
				this.interfaceContentFlag = true;
			
			if(attributes != null)
				if(attributes.Count > 0)
				{
					this.attributeSections = attributes;
					if(this.attributeSections != null)
						this.attributeSections.SetParent(this);
				}
			
			// OR-ing keeps any flags already set on this.modifiers instead of replacing them.
			this.modifiers = (this.modifiers | modifiers);
			
			this.ModifiersRegionStore = modifierRegion;
		}
		
		/// <summary>
		/// Used for the extra declarators after the first one, which share the first declarator's
		/// return type object rather than parsing their own.
		/// </summary>
		public FieldDeclaration(ICompilationUnit compilationUnit, IRegion region, IType parent, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifierRegion, IReturnType type)
		{
			this.RegionStore = region;
			this.parentType = parent;
			this.CompilationUnitStore = compilationUnit;
			this.ProjectFileStore = compilationUnit.ProjectFile;

			if(parent is InterfaceDeclaration)
				this.interfaceContentFlag = true;
			
			if(attributes != null)
				if(attributes.Count > 0)
				{
					this.attributeSections = attributes;
					if(this.attributeSections != null)
						this.attributeSections.SetParent(this);
				}

			this.modifiers = (this.modifiers | modifiers);
			
			this.ModifiersRegionStore = modifierRegion;
			this.ReturnTypeStore = type;
		}

		/// <summary>
		/// Reads attributes, modifiers, the Keyword60 step, the type and the first name with its
		/// initializer, then any further declarators up to the closing Token2.Punctuation9.
		/// </summary>
		internal void ParseDeclaration()
		{
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
				Attributes.AddRange(CompilationUnitStore.ParseAttributes(this));
			
			// With no modifier region passed in, it starts at the first token after the
			// attributes.
			if(this.ModifiersRegionStore == null)
				this.ModifiersRegionStore = CompilationUnitStore.NextToken.Region;
			
			this.modifiers = (this.modifiers | CompilationUnitStore.ParseModifier(this.ModifiersRegionStore));
			
			bool success = CompilationUnitStore.Step(Token2.Keyword60);

			// ReturnTypeStore is assigned before ParseTypeName runs, so it is set even if parsing
			// throws.
			ReturnTypeParser returnType = new ReturnTypeParser();
			this.ReturnTypeStore = returnType;
			returnType.ParseTypeName(CompilationUnitStore);
			
			ParseName();
			// A single declarator ends here and extends the field's region through the
			// Token2.Punctuation9 token.
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation9))
			{
				CompilationUnitStore.NextToken.UpdateEndOfRegion(this.RegionStore);
				bool success1 = CompilationUnitStore.Step(Token2.Punctuation9);
				return;
			}

			// With more declarators following, this field's region ends at the last token of its
			// own initializer and not at the end of the statement.
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation7))
			{
				CompilationUnitStore.CurrentToken.UpdateEndOfRegion(this.RegionStore);
			}
			FieldDeclaration cmember = null;
			
			// Each Token2.Punctuation7 starts another declarator: for "a = 1, b = 2, c = 3" the
			// loop runs twice and builds fields for b and c.
			while(CompilationUnitStore.NextToken.Equals(Token2.Punctuation7))
			{
				CompilationUnitStore.Step(Token2.Punctuation7);
				IRegion region = CompilationUnitStore.CurrentToken.Region;
				// The new field starts its region at the name token and copies the parent,
				// attributes, modifiers, modifier region and return type of this one.
				cmember = new FieldDeclaration(CompilationUnitStore, region, this.parentType, this.attributeSections, this.modifiers, this.ModifiersRegionStore, this.ReturnTypeStore);
				cmember.ParseName();
				
				// Only the extra declarators are added here, and only when the parent is an
				// IClassInterface; otherwise they are built but stored nowhere.
				IClassInterface parent = this.parentType as IClassInterface;
				if(parent != null)
					parent.Constants.Add(cmember);
				
				CompilationUnitStore.NextToken.UpdateEndOfRegion(cmember.Region);
			}
			
			if(cmember != null)
				CompilationUnitStore.NextToken.UpdateEndOfRegion(cmember.Region);
			
			bool t = CompilationUnitStore.Step(Token2.Punctuation9);
		}

		/// <summary>
		/// Takes the name from NextToken, whose Value must be a string, then steps past it and past
		/// Token2.Operator10 before parsing an initializer expression unconditionally.
		/// </summary>
		internal void ParseName()
		{
			IRegion nameRegion = CompilationUnitStore.NextToken.Region;
			this.FullyQualifiedNameStore = (string)CompilationUnitStore.NextToken.Value;
			this.DeclarationIdentifierStore = IdentifierFactory.CreateIdentifier(this.FullyQualifiedNameStore, nameRegion, this, IdentifierType.Declaration);

			CompilationUnitStore.Step(1);
			CompilationUnitStore.Step(Token2.Operator10);

			ExpressionNode3 expression = new ExpressionNode3(CompilationUnitStore, this);
			this.initExpression = expression;
			expression.ParseBlock();
			// The initializer region ends at the last token the expression consumed.
			CompilationUnitStore.CurrentToken.UpdateEndOfRegion(this.initExpression.Region);
		}
	}

	/// <summary>
	/// A constructor declaration with an optional initializer and either a block or an expression
	/// body.
	/// </summary>
	internal sealed class ConstructorDeclaration : MethodDeclaration2
	{
		public ConstructorDeclaration(IRegion region, IClassInterface parent, ICompilationUnit compilationUnit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifierRegion)
		{
			this.ProjectFileStore = compilationUnit.ProjectFile;
			this.RegionStore = region;
			this.CompilationUnitStore = compilationUnit;
			this.parentType = parent;
			this.modifiers = modifiers;
			this.ModifiersRegionStore = modifierRegion;

			if(attributes != null)
				if(attributes.Count > 0)
				{
					this.attributeSections = attributes;
					if(this.attributeSections != null)
						this.attributeSections.SetParent(this);
				}
		}

		internal void ParseConstructor()
		{
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
				Attributes.AddRange(CompilationUnitStore.ParseAttributes(this));

			if(this.ModifiersRegionStore == null)
				this.ModifiersRegionStore = CompilationUnitStore.NextToken.Region;

			this.modifiers = (this.modifiers | CompilationUnitStore.ParseModifier(this.ModifiersRegionStore));

			IRegion nameRegion = CompilationUnitStore.NextToken.Region;
			this.FullyQualifiedNameStore = (string)CompilationUnitStore.NextToken.Value;
			this.DeclarationIdentifierStore = IdentifierFactory.CreateIdentifier(this.FullyQualifiedNameStore, nameRegion, this, IdentifierType.Declaration);
			// The identifier keeps the name as written in the source, while the member's qualified
			// name is replaced by "#ctor".
			this.FullyQualifiedNameStore = "#ctor";

			CompilationUnitStore.Step(1);
			CompilationUnitStore.Step(Token2.Punctuation2);

			// The parameter span is collapsed to zero width at the first token after
			// Token2.Punctuation2, so a constructor with no parameters still has a position.
			this.parameterSpan = CompilationUnitStore.NextToken.Region;
			this.parameterSpan.EndLine = this.parameterSpan.StartLine;
			this.parameterSpan.EndColumn = this.parameterSpan.StartColumn;
			this.parameterSpan.EndOffset = this.parameterSpan.StartOffset;

			if(!CompilationUnitStore.NextToken.Equals(Token2.Punctuation3))
				this.Parameters = CompilationUnitStore.ParameterList(this);

			CompilationUnitStore.Step(Token2.Punctuation3);

			// After Token2.Punctuation8 only Keyword1 or Keyword0 may follow; any other token
			// raises ParserException before an initializer is parsed.
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation8))
			{
				CompilationUnitStore.Step(Token2.Punctuation8);
				if(!CompilationUnitStore.NextToken.Equals(Token2.Keyword1) && !CompilationUnitStore.NextToken.Equals(Token2.Keyword0))
					throw new ParserException("error: constructor initializer expected", CompilationUnitStore);

				ExpressionNode3 initializer = new ExpressionNode3(CompilationUnitStore, this);
				this.initValue = initializer;
				initializer.ParsePrimary2();
			}

			// DeclarationRegionStore is a clone, so it keeps the header's end while RegionStore is
			// later extended through the body.
			this.DeclarationRegionStore = this.RegionStore.Clone();
			CompilationUnitStore.CurrentToken.UpdateEndOfRegion(this.DeclarationRegionStore);

			// Without a body the region ends at Token2.Punctuation9 and statementBlock is never
			// set.
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation9))
			{
				CompilationUnitStore.NextToken.UpdateEndOfRegion(this.RegionStore);
				CompilationUnitStore.Step(Token2.Punctuation9);
				return;
			}

			SavePreprocessingState(CompilationUnitStore);
			PrepareAnalysis();
		}

		/// <summary>
		/// Expects NextToken to be at the body start; a Token2.Operator10 followed by
		/// Token2.Operator12 selects the expression form.
		/// </summary>
		internal override void PrepareAnalysis()
		{
			BlockParser block = new BlockParser(this, CompilationUnitStore);
			if(CompilationUnitStore.NextToken.Equals(Token2.Operator10) && CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
				ParseExpressionBody(block);
			else
				block.ParseBlock(this.RegionStore);

			this.statementBlock = block;
		}

		/// <summary>
		/// The default constructor that IsGeneratedDefault detects is skipped here and in
		/// Deserialize, because it has no parsed source behind it.
		/// </summary>
		public override void Cleanup()
		{
			if(IsGeneratedDefault())
				return;

			base.Cleanup();
		}

		public override void Deserialize()
		{
			if(IsGeneratedDefault())
				return;

			base.Deserialize();
		}

		private bool IsGeneratedDefault()
		{
			// True only when the region's start and end offsets are both -1 and this is the first
			// entry in the parent's Methods; for example, offsets -1 to 40 give false.
			if(this.RegionStore == null || this.RegionStore.StartOffset != -1 || this.RegionStore.EndOffset != -1)
				return false;

			IClassInterface parent = this.parentType as IClassInterface;
			if(parent == null || parent.Methods == null || parent.Methods.Count <= 0)
				return false;

			return object.ReferenceEquals(parent.Methods[0], this);
		}

		/// <summary>
		/// Wraps the body in one ParsedStatement that has no expression when Token2.Punctuation9
		/// follows at once, and ends both regions at that token.
		/// </summary>
		private void ParseExpressionBody(BlockParser block)
		{
			CompilationUnitStore.Step(Token2.Operator10);
			CompilationUnitStore.Step(Token2.Operator12);

			ParsedStatement statement = new ParsedStatement(this, CompilationUnitStore, null);
			if(!CompilationUnitStore.NextToken.Equals(Token2.Punctuation9))
			{
				ExpressionNode3 expression = new ExpressionNode3(CompilationUnitStore, statement);
				expression.ParseBlock();
				statement.Expressions.Add(expression);
			}

			CompilationUnitStore.NextToken.UpdateEndOfRegion(statement.Region);
			CompilationUnitStore.NextToken.UpdateEndOfRegion(this.RegionStore);
			CompilationUnitStore.Step(Token2.Punctuation9);
			block.Statements.Add(statement);
		}
	}

	/// <summary>
	/// A destructor declaration; its name gets a "~" prefix and its parameter list must be empty.
	/// </summary>
	internal sealed class DestructorDeclaration : MethodDeclaration2
	{
		public DestructorDeclaration(ICompilationUnit compilationUnit, IRegion region, IClassInterface parent, AttributeSectionCollection attributes, MemberModifiers modifiers)
		{
			this.RegionStore = region;
			this.parentType = parent;
			this.CompilationUnitStore = compilationUnit;
			this.modifiers = modifiers;
			this.ProjectFileStore = compilationUnit.ProjectFile;

			if(attributes != null)
				if(attributes.Count > 0)
				{
					this.attributeSections = attributes;
					if(this.attributeSections != null)
						this.attributeSections.SetParent(this);
				}
		}

		internal void ParseDestructor()
		{
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
				Attributes.AddRange(CompilationUnitStore.ParseAttributes(this));

			CompilationUnitStore.Step(Token2.Operator9);

			IRegion nameRegion = CompilationUnitStore.NextToken.Region.Clone();
			string name = CompilationUnitStore.NextToken.Value.ToString();
			// For a token value of "Foo" the qualified name is "~Foo", while the identifier is
			// created from the bare "Foo".
			this.FullyQualifiedNameStore = string.Format(CultureInfo.InvariantCulture, "~{0}", name);
			this.DeclarationIdentifierStore = IdentifierFactory.CreateIdentifier(name, nameRegion, this, IdentifierType.Declaration);

			CompilationUnitStore.Step(1);
			CompilationUnitStore.Step(Token2.Punctuation2);
			// No parameter list is parsed: Token2.Punctuation3 is stepped over directly after
			// Token2.Punctuation2.
			CompilationUnitStore.Step(Token2.Punctuation3);

			SavePreprocessingState(CompilationUnitStore);
			PrepareAnalysis();
		}

		internal override void PrepareAnalysis()
		{
			// An extern destructor has no body, so only Token2.Punctuation9 is consumed and
			// statementBlock stays unset.
			if((this.modifiers & MemberModifiers.Extern) == MemberModifiers.Extern)
			{
				CompilationUnitStore.Step(Token2.Punctuation9);
				return;
			}

			BlockParser block = new BlockParser(this, CompilationUnitStore);
			if(CompilationUnitStore.NextToken.Equals(Token2.Operator10) && CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
				ParseExpressionBody(block);
			else
				block.ParseBlock(this.RegionStore);

			this.statementBlock = block;
		}

		/// <summary>
		/// Works like the constructor's version: a single statement is added to the block, and both
		/// regions end at Token2.Punctuation9.
		/// </summary>
		private void ParseExpressionBody(BlockParser block)
		{
			CompilationUnitStore.Step(Token2.Operator10);
			CompilationUnitStore.Step(Token2.Operator12);

			ParsedStatement statement = new ParsedStatement(this, CompilationUnitStore, null);
			if(!CompilationUnitStore.NextToken.Equals(Token2.Punctuation9))
			{
				ExpressionNode3 expression = new ExpressionNode3(CompilationUnitStore, statement);
				expression.ParseBlock();
				statement.Expressions.Add(expression);
			}

			CompilationUnitStore.NextToken.UpdateEndOfRegion(statement.Region);
			CompilationUnitStore.NextToken.UpdateEndOfRegion(this.RegionStore);
			CompilationUnitStore.Step(Token2.Punctuation9);
			block.Statements.Add(statement);
		}
	}
}
