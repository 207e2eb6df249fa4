using TalreLio.CodeObjectModel.Reflection;
using System;
using System.Collections.Generic;

namespace Parsing
{
	/// <summary>
	/// Parses Visual Basic operator declarations.
	/// </summary>
	internal sealed class OperatorMemberParser : OperatorBase
	{
		// static constants
		private const string IMPLICIT_OPERATOR_NAME = "op_Implicit";		
		private const string EXPLICIT_OPERATOR_NAME = "op_Explicit";
		private const string QUALIFIED_NAME_FORMAT = "{0}.{1}";
		
		/// <summary>
		/// Initializes a new instance of the <see cref="OperatorMemberParser"/> class.
		/// </summary>
		/// <param name="compilationUnit">The compulation unit.</param>
		/// <param name="declaringRegion">The declaring region.</param>
		/// <param name="declaringType">The declaring type.</param>
		/// <param name="attributes">The attributes.</param>
		/// <param name="modifiers">The modifiers.</param>
		/// <param name="modifiersRegion">The modifiers region.</param>
		public OperatorMemberParser(ICompilationUnit compilationUnit, IRegion declaringRegion, IType declaringType, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion)
		{	
			this.region = declaringRegion;
			this.declaringType = declaringType;
            this.parser = compilationUnit;
            this.projectFile = compilationUnit.ProjectFile;
			if (declaringType != null)
			{
				if (declaringType is InterfaceDeclaration3)
					isDeclaredInInterface = true;
			}
			if (attributes != null)
			{
				// An empty attribute collection is not stored, which leaves attributes null until
				// a later section is parsed.
				if (attributes.Count > 0)
				{
					this.attributes = attributes;
					if (this.attributes != null) this.attributes.SetParent(this);
				}
			}
			this.modifiers = modifiers;
			this.bodyRegion = modifiersRegion;
			// The return type defaults to void until an As clause supplies one.
			returnType = new TypeReference2(typeof(void).FullName);
			identifier = IdentifierFactory2.Create(string.Empty, region, this, IdentifierType.Reference);
		}
		
		/// <summary>
		/// Parses a conversion operator declaration.
		/// </summary>
		internal void ParseOperatorDeclaration()
		{
			// If neither Widening nor Narrowing is present, castKind, operatorText and name stay
			// unset and parsing goes straight on to Operator CType.
			if (parser.NextToken.Equals(LexToken.Widening))
			{
				parser.Step(LexToken.Widening);
				castKind = OperatorConversion.Implicit;
				this.operatorText = OperatorMemberParser.IMPLICIT_OPERATOR_NAME;
				name = OperatorMemberParser.IMPLICIT_OPERATOR_NAME;
			}
			else if (parser.NextToken.Equals(LexToken.Narrowing))
			{
				parser.Step(LexToken.Narrowing);
				castKind = OperatorConversion.Explicit;
				this.operatorText = OperatorMemberParser.EXPLICIT_OPERATOR_NAME;
				name = OperatorMemberParser.EXPLICIT_OPERATOR_NAME;
			}

			// match the Operator token
			parser.Step(LexToken.Operator);
			// match the CType token
			parser.Step(LexToken.CType);
			// parse the parameter list if the next token is a ParanthesisOpen token
			if (parser.NextToken.Equals(LexToken.ParenthesisOpen))
			{
				// The parameter region is collapsed to a zero-length point at the token after the
				// opening parenthesis.
				ParameterRegionValue = parser.LookUpToken(1).Region;
				ParameterRegionValue.EndLine = ParameterRegionValue.StartLine;
				ParameterRegionValue.EndColumn = ParameterRegionValue.StartColumn;
				ParameterRegionValue.EndOffset = ParameterRegionValue.StartOffset;
				Parameters = parser.ParameterList(this);
			}
			// parse the return type if the next token is an As token
			if (parser.NextToken.Equals(LexToken.As))
			{
				// match the As token
				parser.Step(LexToken.As);
				// parse the attribute section if the next token is an attribute open token
				if (parser.NextToken.Equals(LexToken.AttributeOpen))
				{
					// Attributes on the return type are merged into the same collection as the
					// declaration's own attributes.
					if (attributes != null)
						attributes.AddRange(parser.ParseAttributes(this));
					else
						attributes = parser.ParseAttributes(this);
				}

				// parse the return type
				TypeReference2 typeReference = new TypeReference2();
				returnType = typeReference;
				typeReference.Parse(parser);
			}

			ParseClauses(parser);
			parser.Step(12);
			// parse the statements for the declaration body
			IToken tempToken = MatchDeclarationBlock(false);
			// The closing End Operator is consumed only when the block stopped on it. Any other
			// End keyword is left for the enclosing parser.
			if (tempToken.Equals(LexToken.Operator))
			{
				parser.Step(LexToken.End);
				parser.Step(LexToken.Operator);
			}
			// update the end of the content's declaration region
			parser.CurrentToken.UpdateEndOfRegion(region);
			parser.MatchStatementTerminator();
		}
		
		/// <summary>
		/// Parses an overloadable operator declaration.
		/// </summary>
		internal void ParseMethodDeclaration()
		{
			// match the Operator token
			parser.Step(LexToken.Operator);
			string temp;
			temp = parser.NextToken.OriginalValue;
			this.operatorText = temp;
			identifier = IdentifierFactory2.Create(temp, region, this, IdentifierType.Reference);

			// write the fully qualifed name
			name = string.Format(QUALIFIED_NAME_FORMAT, ((IClassContent) declaringType).FullyQualifiedName, temp);

			object token = null;
			// Tokens of type 3 are keyed by their Value so the code table below can look them up.
			// All other tokens keep the token itself, so the keyword comparisons can match it.
			if (parser.NextToken.Type == 3)
				token = parser.NextToken.Value;
			else
				token = parser.NextToken;

			// The operator token is consumed only after its text and lookup key are captured
			// above.
			parser.Step();

			// parse the parameter list if the next token is a ParanthesisOpen token
			if (parser.NextToken.Equals(LexToken.ParenthesisOpen))
			{
				// The parameter region is collapsed to a zero-length point at the token after the
				// opening parenthesis.
				ParameterRegionValue = parser.LookUpToken(1).Region;
				ParameterRegionValue.EndLine = ParameterRegionValue.StartLine;
				ParameterRegionValue.EndColumn = ParameterRegionValue.StartColumn;
				ParameterRegionValue.EndOffset = ParameterRegionValue.StartOffset;
				Parameters = parser.ParameterList(this);
			}
			// parse the return type if the next token is an As token
			if (parser.NextToken.Equals(LexToken.As))
			{
				// match the As token
				parser.Step(LexToken.As);
					// parse the attribute section if the next token is an attribute open token
				if (parser.NextToken.Equals(LexToken.AttributeOpen))
				{
					if (attributes != null)
						attributes.AddRange(parser.ParseAttributes(this));
					else
						attributes = parser.ParseAttributes(this);

					if (attributes != null)
						attributes.SetParent(this);
				}
				// parse the return type
				TypeReference2 typeReference = new TypeReference2();
				returnType = typeReference;
				typeReference.Parse(parser);
			}

			// map the operator to its method name
			if (token != null)
			{
				// Any failure while mapping leaves operatorText as the raw symbol text taken from
				// the source. Parsing of the rest of the declaration then carries on.
				try
				{
					string operatorName = operatorText;
					if (token is IToken)
					{
						IToken operatorToken = (IToken) token;
						if (operatorToken.Equals(LexToken.True))
							operatorName = "op_True";
						else if (operatorToken.Equals(LexToken.False))
							operatorName = "op_False";
						else if (operatorToken.Equals(LexToken.And))
							operatorName = "op_BitwiseAnd";
						else if (operatorToken.Equals(LexToken.Or))
							operatorName = "op_BitwiseOr";
						else if (operatorToken.Equals(LexToken.Xor))
							operatorName = "op_ExclusiveOr";
						else if (operatorToken.Equals(LexToken.Like))
							operatorName = "op_Like";
						else if (operatorToken.Equals(LexToken.Mod))
							operatorName = "op_Modulus";
						else if (operatorToken.Equals(LexToken.Not))
							operatorName = "op_OnesComplement";
						else if (operatorToken.OriginalValue == "IsTrue")
							operatorName = "op_True";
						else if (operatorToken.OriginalValue == "IsFalse")
							operatorName = "op_False";
					}
					else if (token is int)
					{
						if (OperatorNameTable.OperatorNames.ContainsKey(token))
						{
							operatorName = (string) OperatorNameTable.OperatorNames[token];
							// Codes 0 and 1 serve both the unary and the binary form of the same
							// symbol. The table holds the unary name, and it is replaced only when
							// more than one parameter was parsed. For example, "+" with parameters
							// (a, b) becomes op_Addition, while "+" with only (a) stays
							// op_UnaryPlus.
							switch ((int) token)
							{
								case 0:
									if (Parameters != null && Parameters.Count > 1)
										operatorName = "op_Addition";
									break;
								case 1:
									if (Parameters != null && Parameters.Count > 1)
										operatorName = "op_Subtraction";
									break;
							}
						}
					}
					operatorText = operatorName;
				} 
				catch (Exception)
				{}
			}

			ParseClauses(parser);
			parser.Step(12);
			// parse the statements for the declaration body
			IToken tempToken = MatchDeclarationBlock(false);
			// The closing End Operator is consumed only when the block stopped on it. Any other
			// End keyword is left for the enclosing parser.
			if (tempToken.Equals(LexToken.Operator))
			{
				parser.Step(LexToken.End);
				parser.Step(LexToken.Operator);
			}
			// update the end of the content's declaration region
			parser.CurrentToken.UpdateEndOfRegion(region);
			parser.MatchStatementTerminator();
		}

		/// <summary>
		/// Parses the member body.
		/// </summary>
		internal override void ParseMemberBody()
		{
			if (parser.NextToken.Type == 12)
				parser.Step(12);

			// parse the statements for the declaration body
			MatchDeclarationBlock(true);
		}

		/// <summary>
		/// Match the optional Statement Block.
		/// </summary>
		/// <param name="cloneRegion">Whether each statement gets a copy of the declaring region.</param>
		/// <returns>The token that follows the next token when the block ends.</returns>
		private IToken MatchDeclarationBlock(bool cloneRegion)
		{
			VbMethodBlock block = new VbMethodBlock(this, parser);
			IToken tempToken = parser.LookUpToken(1);
			// The loop ends at a type 13 token, or at End followed by a declaration keyword. This
			// also stops at an End Class, Structure or Module that closes the enclosing type, so a
			// body without its own End Operator never runs past its container.
			while (!(parser.NextToken.Type == 13
					   || (parser.NextToken.Equals(LexToken.End) && (tempToken.Equals(LexToken.Sub) || tempToken.Equals(LexToken.Function) || tempToken.Equals(LexToken.Operator) || tempToken.Equals(LexToken.Property) || tempToken.Equals(LexToken.Class) || tempToken.Equals(LexToken.Structure) || tempToken.Equals(LexToken.Module)))))
			{
				// A cloned region gives each parsed body its own copy, so the declaring region is
				// not shared with the block.
				if (cloneRegion)
					block.Parse(region.Clone());
				else
					block.Parse(region);
				// The lookahead is re-read after every statement, because block.Parse advances the
				// parser.
				tempToken = parser.LookUpToken(1);
			}
			BlockValue = block;
			return tempToken;
		}
	}
}
