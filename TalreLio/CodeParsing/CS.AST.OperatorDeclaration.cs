using System;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
    /// Represents an operator declaration parsed from C# source.
	/// </summary>
	internal sealed class OperatorDeclaration2 : OperatorMember
	{
        /// <summary>
        /// Formats as "{declaring type full name}.{operator name}", e.g. a type "N.Money" with
        /// return type "N.Euro" gives "N.Money.N.Euro".
        /// </summary>
        private const string TypeNameQualifierPattern = @"{0}.{1}";
        private const string ImplicitNameOperationCode = "op_Implicit";
        private const string ExplicitNameOperationCode = "op_Explicit";
        /// <summary>
        /// Token type whose Value carries the integer key looked up in
        /// OperatorNameTable.OperatorNames; any other type keeps the token itself for the
        /// true/false check.
        /// </summary>
        private const int ValueTokenType = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperatorDeclaration2"/> class.
        /// </summary>
        /// <param name="compilationUnit">The <see cref="ICompilationUnit"/> this <see cref="OperatorDeclaration2"/> is parsed from.</param>
        /// <param name="startPosition">The start position of the <see cref="OperatorDeclaration2"/>.</param>
        /// <param name="declaringType">The <see cref="IType"/> which contains this <see cref="OperatorDeclaration2"/>.</param>
        /// <param name="attributes">The <see cref="AttributeSectionCollection"/> which belongs to this <see cref="OperatorDeclaration2"/>.</param>
        /// <param name="modifier">The <see cref="MemberModifiers"/> of this <see cref="OperatorDeclaration2"/>.</param>
        /// <param name="operationRegion">The <see cref="IRegion"/> of the operation-token.</param>
        /// <param name="operation">The <see cref="OperatorConversion"/> of this <see cref="OperatorDeclaration2"/>.</param>
		public OperatorDeclaration2(ICompilationUnit compilationUnit, IRegion startPosition, IType declaringType, AttributeSectionCollection attributes, MemberModifiers modifier, IRegion operationRegion, OperatorConversion operation)
		{
			RegionStore = startPosition;
			parentType = declaringType;
			CompilationUnitStore = compilationUnit;

            ProjectFileStore		= compilationUnit.ProjectFile;

            if ( declaringType != null )
            {
                if ( declaringType is InterfaceDeclaration )
                {
                    interfaceContentFlag = true;
                }
            }
            
			this.attributeSections			= attributes;
            if (this.attributeSections != null)
            {
                this.attributeSections.SetParent(this);
            }
            modifiers = modifier;
            // The flag is added whatever modifier is passed, so conversion and overloaded
            // operators both carry it.
            modifiers |= MemberModifiers.UserDefinedConversionOperator;

            CastKind = operation;
            ModifiersRegionStore = operationRegion;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="OperatorDeclaration2"/> class.
        /// </summary>
        /// <param name="compilationUnit">The <see cref="ICompilationUnit"/> this <see cref="OperatorDeclaration2"/> is parsed from.</param>
        /// <param name="startPosition">The start position of the <see cref="OperatorDeclaration2"/>.</param>
        /// <param name="declaringType">The <see cref="IType"/> which contains this <see cref="OperatorDeclaration2"/>.</param>
        /// <param name="attributes">The <see cref="AttributeSectionCollection"/> which belongs to this <see cref="OperatorDeclaration2"/>.</param>
        /// <param name="modifier">The <see cref="MemberModifiers"/> of this <see cref="OperatorDeclaration2"/>.</param>
        /// <param name="operationRegion">The <see cref="IRegion"/> of the operation-token.</param>
        /// <param name="returnType">The <see cref="IReturnType"/> of this <see cref="OperatorDeclaration2"/>.</param>
        public OperatorDeclaration2(ICompilationUnit compilationUnit, IRegion startPosition, IType declaringType, AttributeSectionCollection attributes, MemberModifiers modifier, IRegion operationRegion, IReturnType returnType)
        {
            RegionStore = startPosition;
            parentType = declaringType;
            CompilationUnitStore = compilationUnit;

            ProjectFileStore = compilationUnit.ProjectFile;

            if (declaringType != null)
            {
                if (declaringType is InterfaceDeclaration)
                {
                    interfaceContentFlag = true;
                }
            }

            this.attributeSections = attributes;
            if (this.attributeSections != null)
            {
                this.attributeSections.SetParent(this);
            }
            modifiers = modifier;
            ModifiersRegionStore = operationRegion;
            ReturnTypeStore = returnType;

            // Set after the return type, as in the other constructor; every instance carries this
            // flag.
            modifiers |= MemberModifiers.UserDefinedConversionOperator;
        }

        /// <summary>
        /// Parses an implicit or explicit conversion operator.
        /// </summary>
        internal void ParseImplicitOrExplicitOperator()
		{
			// Only filled when the constructor got a null start position, so a position passed in
			// is kept.
			if (RegionStore == null)
			{
                RegionStore = CompilationUnitStore.NextToken.Region;
			}

			// Parse attributes.
			if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
			{
				Attributes.AddRange(CompilationUnitStore.ParseAttributes(this));
			}

			// A region from the constructor wins; otherwise the modifiers start at the current
			// token.
			if (ModifiersRegionStore == null)
			{
				ModifiersRegionStore = CompilationUnitStore.NextToken.Region;
			}

			// Parse modifiers.
			modifiers |= CompilationUnitStore.ParseModifier(ModifiersRegionStore);

			// Parse explicit or implicit.
			if (CompilationUnitStore.NextToken.Equals(Token2.Keyword54))
			{
				CastKind = OperatorConversion.Implicit;
				OperatorIdentifier = ImplicitNameOperationCode;
			}
			else if (CompilationUnitStore.NextToken.Equals(Token2.Keyword53))
			{
				CastKind = OperatorConversion.Explicit;
				OperatorIdentifier = ExplicitNameOperationCode;
			}
			else
			{
				// Any token other than implicit or explicit aborts the whole declaration here,
				// before the operator keyword is consumed.
				throw new ParserException("error: implicit or explicit operation expected", CompilationUnitStore);
			}


			// Consumes the implicit or explicit keyword already inspected above.
			CompilationUnitStore.Step();


			// Parse operator.
			CompilationUnitStore.Step(Token2.Keyword55);


			// Captured before parsing the type name, because that call advances past the token.
			IRegion tempRegion = CompilationUnitStore.NextToken.Region;
            ReturnTypeStore = new ReturnTypeParser();
            ((ReturnTypeParser)ReturnTypeStore).ParseTypeName(CompilationUnitStore);

            // A conversion operator is identified by its target type name, not by an operator
            // symbol.
            DeclarationIdentifierStore = IdentifierFactory.CreateIdentifier(ReturnTypeStore.Name, tempRegion, this, IdentifierType.Type);

            // Get the full name of the operator.
            FullyQualifiedNameStore = string.Format(System.Globalization.CultureInfo.InvariantCulture, TypeNameQualifierPattern, ((IClassContent)parentType).FullyQualifiedName, ((IClassContent)ReturnTypeStore).FullyQualifiedName);


			CompilationUnitStore.Step(Token2.Punctuation2);


			// Update region for empty parameter region.
			parameterSpan = CompilationUnitStore.NextToken.Region;
			// Collapses the span to zero length at its start, so "()" with no parameters still has
			// a valid empty region; ParameterList replaces it otherwise.
			parameterSpan.EndLine = parameterSpan.StartLine;
			parameterSpan.EndColumn = parameterSpan.StartColumn;
			parameterSpan.EndOffset = parameterSpan.StartOffset;


			// Parameters.
			if (!CompilationUnitStore.NextToken.Equals(Token2.Punctuation3))
			{
				this.Parameters = CompilationUnitStore.ParameterList(this);
			}

			CompilationUnitStore.Step(Token2.Punctuation3);


            // Bodies
			SavePreprocessingState(CompilationUnitStore);
			// Body parsing is shared with overloaded operators and handles extern, expression and
			// block bodies.
			PrepareAnalysis();
		}

        /// <summary>
        /// Parses an overloaded operator and determines its metadata name.
        /// </summary>
        internal void ParseOperatorName()
		{
			if (RegionStore == null)
			{
                RegionStore = CompilationUnitStore.NextToken.Region;
			}

			// Parse operator.
			CompilationUnitStore.Step(Token2.Keyword55);


			IRegion tempRegion = CompilationUnitStore.NextToken.Region;

			// Hack: Support for ">>", because it's split up in the lexer because of generics.
			string tempOperationName = OperatorIdentifier = CompilationUnitStore.NextToken.OriginalValue;
			if (CompilationUnitStore.NextToken.Equals(Token2.Operator12))
			{
				if (CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
				{
					// Skips the first of the two split tokens; the shared Step below consumes the
					// second.
					CompilationUnitStore.Step();
					tempOperationName = OperatorIdentifier = ">>";
				}
			}


            DeclarationIdentifierStore = IdentifierFactory.CreateIdentifier(tempOperationName, tempRegion, this, IdentifierType.Type);

            // Get the full name of the operator.
            FullyQualifiedNameStore = string.Format(System.Globalization.CultureInfo.InvariantCulture, TypeNameQualifierPattern, parentType.FullyQualifiedName, tempOperationName);


			object tempToken = null;
			// Integer value tokens are resolved through the name table; keyword tokens such as
			// true and false stay as tokens.
			if ( CompilationUnitStore.NextToken.Type == ValueTokenType )
			{
				tempToken = CompilationUnitStore.NextToken.Value;
			}
			else
			{
				tempToken = CompilationUnitStore.NextToken;
			}

			// Consumes the operator token; for ">>" this is the second half.
			CompilationUnitStore.Step();


			CompilationUnitStore.Step(Token2.Punctuation2);


			// Update region for empty parameter region.
			parameterSpan = CompilationUnitStore.NextToken.Region;
			parameterSpan.EndLine = parameterSpan.StartLine;
			parameterSpan.EndColumn = parameterSpan.StartColumn;
			parameterSpan.EndOffset = parameterSpan.StartOffset;


			// Parameters.
			if (!CompilationUnitStore.NextToken.Equals(Token2.Punctuation3))
			{
				this.Parameters = CompilationUnitStore.ParameterList(this);
			}


			// tempToken is always set by the branch above, so this block always runs.
			if (tempToken != null)
			{
				// Process method names.
				try
				{
					string tempOutName = OperatorIdentifier;
					if (tempToken is IToken)
					{
						if (((IToken)tempToken).Equals(Token2.Keyword7))
						{
							tempOutName = "op_True";
						}
						else if (((IToken)tempToken).Equals(Token2.Keyword8))
						{
							tempOutName = "op_False";
						}
					}
					else if (tempToken is int)
					{
						// Codes missing from the table leave the raw operator text as the name.
						if (OperatorNameTable.OperatorNames.Contains(((int)tempToken)))
						{
							tempOutName = (string)OperatorNameTable.OperatorNames[((int)tempToken)];
							// Keys 0, 1 and 5 name unary forms in the table; with two or more
							// parameters they become the binary names. E.g. "-" with (a, b) yields
							// op_Subtraction, with (a) op_UnaryNegation.
							switch (((int)tempToken))
							{
								// op_Addition
								case 0:
									// Parameters stays null when the list is empty, so "()" keeps
									// the unary name.
									if (this.Parameters != null) // Only the case if there are minimum 2 parameters.
									{
										if (this.Parameters.Count > 1)
										{
											tempOutName = "op_Addition"; 
										}
									}
									break;

								// op_Subtraction
								case 1:
									if (this.Parameters != null) // Only the case if there are minimum 2 parameters.
									{
										if (this.Parameters.Count > 1)
										{
											tempOutName = "op_Subtraction"; 
										}
									}
									break;

								// op_BitwiseAnd
								case 5:
									if (this.Parameters != null) // Only the case if there are minimum 2 parameters.
									{
										if (this.Parameters.Count > 1)
										{
											tempOutName = "op_BitwiseAnd";
										}
									}
									break;
							}
						}
					}

					if (tempOperationName == ">>")
					{
						tempOutName = "op_RightShift";
					}

					OperatorIdentifier = tempOutName;
				}
				catch (Exception)
				{
				}
			}


			// Closing parenthesis is consumed only after the name mapping, which needs the parsed
			// parameter count.
			CompilationUnitStore.Step(Token2.Punctuation3);


            // Bodies
			SavePreprocessingState(CompilationUnitStore);
			PrepareAnalysis();
		}

        /// <summary>
        /// Parses the body of this <see cref="OperatorDeclaration2"/>.
        /// </summary>
        internal override void PrepareAnalysis()
		{
			// Extern operators have no body; only the terminating token is consumed.
			if ((modifiers & MemberModifiers.Extern) == MemberModifiers.Extern)
			{
				CompilationUnitStore.Step(Token2.Punctuation9);
				return;
			}

			BlockParser tempBlock = new BlockParser(this, CompilationUnitStore);
            
			// Expression body.
			if (CompilationUnitStore.NextToken.Equals(Token2.Operator10) && CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
			{
				ParseAndSetRegionOfOperator(tempBlock);
			}
			else
			{
				// RegionStore is passed so the block parser can extend the declaration region to
				// the body's end.
				tempBlock.ParseBlock(RegionStore);
			}

			// Set only after parsing succeeds; an exception leaves the previous block in place.
			statementBlock = tempBlock;
		}

        /// <summary>
        /// Parses an expression body and sets the region of this <see cref="OperatorDeclaration2"/>.
        /// </summary>
        /// <param name="tempBlockStatement">The block that receives the parsed statement.</param>
        private void ParseAndSetRegionOfOperator(BlockParser tempBlockStatement)
		{
			CompilationUnitStore.Step(Token2.Operator10);
			CompilationUnitStore.Step(Token2.Operator12);

			ParsedStatement tempStatement = new ParsedStatement(this, CompilationUnitStore, null);

			// An empty expression body like "=> ;" adds a statement with no expressions.
			if (!CompilationUnitStore.NextToken.Equals(Token2.Punctuation9))
			{
				ExpressionNode3 tempExpression = new ExpressionNode3(CompilationUnitStore, tempStatement);
				tempExpression.ParseBlock();
				tempStatement.Expressions.Add(tempExpression);
			}

			// Both the statement and the declaration end at the terminating token, so it must be
			// read before Step consumes it.
			CompilationUnitStore.NextToken.UpdateEndOfRegion(tempStatement.Region);
			CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);

			CompilationUnitStore.Step(Token2.Punctuation9);
            
			// The single expression statement is wrapped in the block so callers see the same
			// shape as a block body.
			tempBlockStatement.Statements.Add(tempStatement);
		}
	}
}
