/*
 * Models one declared local variable. The constructor registers it with an owning routine, sets
 * either a database record id or an empty stored name, and takes its region from the next token.
 * It can also move the start of the enclosing statement to the first declared identifier.
 * ParseDeclaration then reads the variable's name and an optional initializer or query expression,
 * extending regions to cover them.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
	internal sealed class VariableDeclaration3 : ExpressionDeclaration
	{
		/// <summary>
		/// Adjusts the statement region by default.
		/// </summary>
		public VariableDeclaration3( ICompilationUnit compilationUnit, IMember member, IReturnType returnType, IStatement statement )
        : this( compilationUnit, member, returnType, statement, true )
        {}

        public VariableDeclaration3( ICompilationUnit compilationUnit, IMember member, IReturnType returnType, IStatement statement, bool isAdjustRegion)
		{
			this.Unit = compilationUnit;
			this.Owner = member;
			this.TypeReference = returnType;
			this.StatementBody = statement;

			if ( this.Owner != null )
			{
                  // Only a routine owner gets the variable added to its Variables list; other
                  // owner kinds just hold it in Owner.
                  IRoutine routine = this.Owner as IRoutine;
                  if ( routine != null )
                        routine.Variables.Add( this );
			}

			// Exactly one of MemberRecordId and StoredName is set, depending on whether the
			// database is in use.
			if ( SqlService.UseDB == true )
				this.MemberRecordId = SqlService.CreateMemberRecord( string.Empty );
			else
				this.StoredName = string.Empty;

			if ( this.Unit.NextToken.Region != null )
				SourceRegion = this.Unit.NextToken.Region.Clone();

			// The identifier starts with an empty name; ParseDeclaration replaces it once the name
			// token is read.
			Identifier = IdentifierFactory.CreateIdentifier( string.Empty, this.SourceRegion, this, IdentifierType.Declaration );
			this.Unit.NextToken.UpdateEndOfRegion( SourceRegion );

            // adjust region for local variable

			IRegion statementRegion = null;
			// Prefers the region of the type's first declaration identifier, when a statement and
			// such identifiers exist; otherwise it falls back to the variable's own region.
			if ( this.StatementBody != null && this.TypeReference != null && this.TypeReference.DeclarationIdentifiers != null && this.TypeReference.DeclarationIdentifiers.Count > 0 )
				statementRegion = this.TypeReference.DeclarationIdentifiers.FirstItem.Region;
			else
				statementRegion = SourceRegion != null ? SourceRegion.Clone() : null;
        
            // Try, catch and type-declaration statements keep their own start position; any other
            // statement is moved to start at the chosen region.
            if ( isAdjustRegion && statementRegion != null )
			if ( this.StatementBody.StatementType != StatementType.Try &&
				 this.StatementBody.StatementType != StatementType.Catch &&
				 this.StatementBody.StatementType != StatementType.TypeDeclaration )
			{
				this.StatementBody.Region.StartLine = statementRegion.StartLine;
				this.StatementBody.Region.StartColumn = statementRegion.StartColumn;
			}
		}

		internal void ParseDeclaration()
		{
			// The next token's value must be a string, because the cast throws otherwise; the bare
			// name also becomes FullyQualifiedName.
			String valueStr = (String)Unit.NextToken.Value;
			FullyQualifiedName = valueStr;
			Identifier = IdentifierFactory.CreateIdentifier( valueStr, Unit.NextToken.Region, this, IdentifierType.Declaration );

			bool result = Unit.Step(1);
			Identifier.Definition = this;

			// After Operator10 there are three initializer forms: Punctuation0 starts an array
			// initializer, Keyword9 is followed by a type name and a block between Punctuation4
			// and Punctuation5, and anything else is parsed as a plain expression.
			if (((IToken)Unit.NextToken).Equals( (IToken)Token2.Operator10))
			{
				result = Unit.Step(Token2.Operator10);
				if ( ((IToken)Unit.NextToken).Equals( (IToken)Token2.Punctuation0 ))
				{
					Initializer = new ExpressionNode3( Unit, this.Owner );
					Unit.ArrayInitializer( Initializer, this);
				}
				else if ( Unit.NextToken.Equals( Token2.Keyword9 ) )
				{
					result = Unit.Step( Token2.Keyword9 );

					// The type name after Keyword9 is parsed to consume its tokens before the
					// bracketed block is read.
					IReturnType rt = new ReturnTypeParser();		
					((ReturnTypeParser)rt).ParseTypeName( Unit, false, true );

					result = Unit.Step( Token2.Punctuation4 );

					Initializer = new ExpressionNode3( Unit, this.Owner );
					((ExpressionNode3)Initializer).ParseBlock();
					result = Unit.Step( Token2.Punctuation5 );
				}
				else
				{
					// In the plain-expression form the initializer's owner is this declaration,
					// while the other two forms pass the owning member.
					Initializer = new ExpressionNode3( Unit, this );
					((ExpressionNode3)Initializer).ParseBlock();
				}

				// Extends both the initializer's region and the declaration's region to the end of
				// the current token.
				if ( Initializer != null )
					Unit.CurrentToken.UpdateEndOfRegion( Initializer.Region );					
				
				Unit.CurrentToken.UpdateEndOfRegion( SourceRegion );
			}
			else if (((IToken)Unit.NextToken).Equals( (IToken)Token2.Keyword17 )) 
			{
				// After Keyword17 the following expression goes into queryExpression rather than
				// Initializer.
				result = Unit.Step( Token2.Keyword17 );
              
                queryExpression = new ExpressionNode3( Unit, this );
                ((ExpressionNode3)queryExpression).ParseBlock();
                
                Unit.CurrentToken.UpdateEndOfRegion( queryExpression.Region );
                Unit.CurrentToken.UpdateEndOfRegion( SourceRegion );
			}
		}
	}
}
