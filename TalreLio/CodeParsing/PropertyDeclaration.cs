using System;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// Property declaration, extends the property base class
	/// </summary>
	internal sealed class PropertyDeclaration: PropertyBase
	{
		/// <summary>
		/// Accessor code. 1 means get only, 2 means set only, 4 means both. Any other value,
		/// including the initial 0, means neither accessor.
		/// </summary>
		int accessors;
		public PropertyDeclaration(ICompilationUnit unit, IRegion region, IType parent, AttributeSectionCollection attributes, MemberModifiers modifier, IRegion modifierRegions, IReturnType returnType, string fullname, IdentifierCollection identifiers, IReturnType interfaceImplements)
		{
			this.RegionStore          = region;
			this.parentType           = parent;
			this.CompilationUnitStore = unit;
			this.ProjectFileStore     = unit.ProjectFile;

			//mark interface content
			if (parent!=null)
				if (parent is InterfaceDeclaration)
					this.interfaceContentFlag = true;

			//add attribute ownership
			if (attributes!=null)
				if (attributes.Count>0)
				{
					this.attributeSections = attributes;
					if (this.attributeSections!=null)
						this.attributeSections.SetParent(this);
				}

			this.modifiers                   = modifier;
			this.ModifiersRegionStore       = modifierRegions;
			this.ReturnTypeStore            = returnType;
			this.FullyQualifiedNameStore    = fullname;
			this.ExplicitInterfaceTypeStore = interfaceImplements;
			// Runs after every store above is set, because it receives this fully populated
			// declaration.
			ApplyDeclarationIdentifiers(this,identifiers);

		}


		/// <summary>
		/// Gets whether of not the property has  a get clause
		/// </summary>
		public override bool CanGet
		{
			get
			{
				// Only codes 1 and 4 make the property readable, so a default of 0 reports no
				// getter.
				return (accessors == 1 || accessors == 4);
			}
		}

		/// <summary>
		/// Gets whether or not the property has a set clause
		/// </summary>
		public override bool CanSet
		{
			get
			{
				return (accessors == 2 || accessors == 4);
			}
		}

		/// <summary>
		/// Full parse of the property body. The order matters: first an expression-bodied check,
		/// then the braces and accessors, then the region end, then the closing brace, then any
		/// initializer.
		/// </summary>
		internal void Parse()
		{
			//Last token in this region
			this.SerializedRegion = CompilationUnitStore.NextToken.Region.Clone();

			SavePreprocessingState(CompilationUnitStore);

			//Expression bodied?
            if (CompilationUnitStore.NextToken.Equals(Token2.Operator10))
            {
                // Both tokens must match before the expression-bodied path is taken. A lone first
                // token falls through to normal accessor parsing.
                if (CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
                {
                    processExpressionBodiedProperty();
                    return;
                }
            }

            // The result of Step is not checked, so a missing opening brace does not stop parsing.
            bool curlyBraces = CompilationUnitStore.Step(Token2.Punctuation0);

            //Lets be sure we have a valid IClassInterface implementation
			if (this.parentType is IClassInterface)
			{
			//lets get the accessor details
				accessors = (this.parentType as IClassInterface).Accessors(this);
			}

			//Partial update, the declaration is fully formed
			CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);
            // The region end is copied field by field, so the serialized region ends at the
            // accessor block and not past the initializer.
            this.SerializedRegion.EndLine         = RegionStore.EndLine;
			this.SerializedRegion.EndColumn       = RegionStore.EndColumn;
			this.SerializedRegion.EndOffset       = RegionStore.EndOffset;

			//Move past our curly ket
			curlyBraces = CompilationUnitStore.Step(Token2.Punctuation1);

			//Parse an initializer, if any
			ParseInitializer();

			return;
			
		}


		/// <summary>
		/// The same flow as Parse, but it calls Accessors with true, and it leaves the region and
		/// its serialized copy unchanged.
		/// </summary>
		internal override void PrepareAnalysis()
		{
			//Expression bodied?
			if (CompilationUnitStore.NextToken.Equals(Token2.Operator10))
			{
				if (CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
				{
					processExpressionBodiedProperty();
					return;
				}
			}

			bool curlyBraces = CompilationUnitStore.Step(Token2.Punctuation0);

			//Lets be sure we are a valid interface implementation
			if (this.parentType is IClassInterface)
			{
				//Lets get our get and set accessors
				accessors = (this.parentType as IClassInterface).Accessors(this,true);
			}

			//Move past our curly ket
			curlyBraces = CompilationUnitStore.Step(Token2.Punctuation1);

			ParseInitializer();
			return;
		}

		/// <summary>
		/// An initializer is only read for accessor codes 1 or 4, and only when the next token is
		/// the assignment operator. Otherwise nothing is consumed.
		/// </summary>
		private void ParseInitializer()
		{
			//Only a readable property can carry an initializer
			if (accessors == 1 || accessors == 4)
			{
				if (CompilationUnitStore.NextToken.Equals(Token2.Operator10))
				{
					//Go past the assignment
					bool step = CompilationUnitStore.Step(Token2.Operator10);

					ExpressionNode3 expression = new ExpressionNode3(CompilationUnitStore, this);
					expression.ParseBlock();

					//We have an optimised expression
					if (this.initExpression != null)
					{
						//Fake like we reached the end
						CompilationUnitStore.CurrentToken.UpdateEndOfRegion(this.initExpression.Region);
					}

					//Partial update like earlier
					CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);

					// Assigned only after the region updates above, so those updates still see the
					// earlier initExpression, if there was one.
					InitExpression = expression;

					//Move past our semicolon
					bool semicolon = CompilationUnitStore.Step(Token2.Punctuation9);
				}
			}
		}

		/// <summary>
		/// This handles the awkward Get clause where we have an expression. Lots of small fiddly details
		/// </summary>
		private void processExpressionBodiedProperty()
		{

			// Consumes the two tokens that the callers have already checked, in order.
			bool assign = CompilationUnitStore.Step(Token2.Operator10); // go past the arrow

			bool arrow = CompilationUnitStore.Step(Token2.Operator12);

			// An expression-bodied property is treated as having only a getter, so CanSet is
			// false.
			accessors=1; //can get only

			// Cloned so that the end fields set below do not change the token's own region.
			GetterRegion = CompilationUnitStore.NextToken.Region.Clone();

			BlockParser get             = new BlockParser(this, CompilationUnitStore);

			ParsedStatement statement   = new ParsedStatement(this, CompilationUnitStore, null);
			// An immediate semicolon leaves the statement with no expression, but the statement is
			// still added to the getter block.
			if (!CompilationUnitStore.NextToken.Equals(Token2.Punctuation9))
			{
				ExpressionNode3 expression = new ExpressionNode3(CompilationUnitStore, statement);
				expression.ParseBlock();
				statement.Expressions.Add(expression);
			}

			// The statement region must be closed before the block's region is read below for
			// GetterRegion.
			CompilationUnitStore.NextToken.UpdateEndOfRegion(statement.Region);

            CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);

			bool semicolon = CompilationUnitStore.Step(Token2.Punctuation9); // go past semicolon

			get.Statements.Add(statement);

			this.GetBlock    = get;

			this.GetterRegion.EndLine    =get.Region.EndLine; // update getter region - used for intellsense
			this.GetterRegion.EndColumn  =get.Region.EndColumn;	
			this.GetterRegion.EndOffset  =get.Region.EndOffset;
		
		}

	}

}
