/*
 * Parses and evaluates a preprocessor conditional expression from a shared token list, building a
 * tree of ConditionalExpression2 nodes as it goes. ProcessExpression descends through Or, And,
 * Equality, Unary and EvaluatePrimary. At each level the left side is parsed on the current node.
 * When that level's operator token follows, ProcessSubExpressionBegin turns the node into a binary
 * node and a new node parses the right side. Every node is built over the same ITokenList, so
 * consuming a token in any node moves the cursor for all of them. Results are kept in Value as a
 * bool, a string or a raw token value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class ConditionalExpression2 : PreprocessingExpression
	{
		/// <summary>
		/// Token type numbers compared against IToken.Type; FirstLiteralTokenType through
		/// LastLiteralTokenType is an inclusive range of five types (7 to 11) that IsLiteralToken
		/// checks.
		/// </summary>
		private const int IdentifierTokenType = 1;
		private const int OctalIntegerTokenType = 5;
		private const int DecimalIntegerTokenType = 6;
		private const int FirstLiteralTokenType = 7;
		private const int LastLiteralTokenType = 11;

		private ICompilationUnit unit;
		/// <summary>
		/// Cursor shared with every child node created during parsing, so all nodes read and
		/// advance one position.
		/// </summary>
		private ITokenList tokens;

		public IToken CurrentToken
		{
			// Peeks at the token under the cursor without consuming it; the cursor moves only
			// through MoveNext.
			get { return this.tokens.Lookup( 0 ); }
		}

		public ConditionalExpression2( ICompilationUnit unit, ITokenList tokens )
		{
			this.unit = unit;
			this.tokens = tokens;
		}

		public override void ProcessExpression()
		{
			// ParseOr consumes the whole Or chain. ParseOperand then acts only if the remaining
			// token is in the IsOperandToken set, in which case it skips that token and parses a
			// unary that replaces Value.
			this.ParseOr();
			this.ParseOperand();
		}

		internal void ParseGroup()
		{
			// The node becomes a ParenthesizedExpression before the opening separator is consumed,
			// so any state it already held is kept as its first inner expression.
			this.ProcessSubExpressionBegin( PreprocessingExpressionType.ParenthesizedExpression );

			this.ExpectToken( Token.SeparatorCode2 );

			// The grouped expression is parsed in its own node and its Value is copied up, so the
			// group's result replaces whatever Value this node had.
			ConditionalExpression2 expression = new ConditionalExpression2( this.unit, this.tokens );
			expression.ProcessExpression();
			this.Value = expression.Value;
			this.InnerExpressions.Add( expression );

			this.ExpectToken( Token.SeparatorCode3 );
		}

		internal void EvaluatePrimary()
		{
			// Dispatches on the current token; the branches consume what they read through
			// ExpectToken, ExpectTokenType or MoveNext.
			IToken next = this.CurrentToken;

			if( next.Equals( Token.SeparatorCode2 ) )
			{
				this.ParseGroup();
			}
			else if( next.Equals( Token.KeywordCode121 ) )
			{
				this.ExpectToken( Token.KeywordCode121 );
				this.Value = true;
			}
			else if( next.Equals( Token.KeywordCode48 ) )
			{
				this.ExpectToken( Token.KeywordCode48 );
				this.Value = false;
			}
			else if( next.Type == IdentifierTokenType )
			{
				this.identifier = IdentifierFactory.CreateIdentifier( next.Value.ToString(), null, null, IdentifierType.Name );
				this.ExpectTokenType( IdentifierTokenType );

				// next still refers to the identifier token after the cursor has moved past it.
				string key = next.Value.ToString();

				// Unit-level constants take precedence over the project configuration, and their
				// values are unboxed directly as bool. When the name is in neither table, Value is
				// not assigned here.
				if( this.unit.DefineConstants.Contains( key ) )
				{
					this.Value = ( bool )this.unit.DefineConstants[key];
				}
				else if( this.unit.Project != null && this.unit.Project.ActiveConfiguration != null && this.unit.Project.ActiveConfiguration.DefineConstants.Contains( key ) )
				{
					object value = this.unit.Project.ActiveConfiguration.DefineConstants[key];
					string text = value as string;

					if( text != null )
					{
						// Configuration strings equal to true or false in any letter case become
						// bool, e.g. "FALSE" yields false, while other text stays a string that
						// CompareValues can match later.
						if( text.Equals( bool.FalseString, StringComparison.OrdinalIgnoreCase ) || text.Equals( bool.TrueString, StringComparison.OrdinalIgnoreCase ) )
						{
							this.Value = bool.Parse( text );
						}
						else
						{
							this.Value = text;
						}
					}
					else
					{
						this.Value = this.unit.Project.ActiveConfiguration.DefineConstants[key];
					}
				}
			}
			else if( IsLiteralToken( next ) )
			{
				// Literal tokens in the 7 to 11 type range are consumed without setting Value.
				this.MoveNext();
			}
			else if( next.Equals( Token.KeywordCode58 ) )
			{
				this.ExpectToken( Token.KeywordCode58 );

				// The argument list is optional. Each argument is parsed by ProcessExpression on
				// this same node, so the arguments only move the cursor, and the branch ends with
				// Value false.
				if( this.CurrentToken.Equals( Token.SeparatorCode2 ) )
				{
					this.ExpectToken( Token.SeparatorCode2 );
					this.ProcessExpression();

					while( this.CurrentToken.Equals( Token.SeparatorCode5 ) )
					{
						this.ExpectToken( Token.SeparatorCode5 );
						this.ProcessExpression();
					}

					this.ExpectToken( Token.SeparatorCode3 );
				}

				this.Value = false;
			}
			else if( next.Type == OctalIntegerTokenType )
			{
				this.Value = next.Value;
			}
			else if( next.Type == DecimalIntegerTokenType )
			{
				this.Value = next.Value;
			}
			else if( next.Type >= FirstLiteralTokenType && next.Type <= LastLiteralTokenType )
			{
				this.Value = next.Value;
			}
			else
			{
				throw new ParserException( "error: unspecified error", this.unit );
			}
		}

		internal void ParseUnary()
		{
			IToken next = this.CurrentToken;
			// Clears the node type before reading the operand, so a plain unary node ends as None
			// unless a group inside EvaluatePrimary sets ParenthesizedExpression.
			this.expressionType = PreprocessingExpressionType.None;

			if( next.Equals( Token.KeywordCode81 ) )
			{
				this.ExpectToken( Token.KeywordCode81 );
				this.EvaluatePrimary();

				// Negation flips a bool and turns an undefined (null) symbol into true. Any other
				// value, such as a string, is left unchanged.
				if( this.Value != null && this.Value is bool )
				{
					this.Value = !( bool )this.Value;
				}
				else if( this.Value == null )
				{
					this.Value = true;
				}
			}
			else if( next.Equals( Token.OperatorCode1 ) )
			{
				// The token is consumed and Value comes from the primary unchanged.
				this.ExpectToken( Token.OperatorCode1 );
				this.EvaluatePrimary();
			}
			else
			{
				this.EvaluatePrimary();
			}
		}

		internal void ParseOperand()
		{
			if( this.IsOperandToken() )
			{
				this.MoveNext();
				this.ParseUnary();
			}
		}

		internal void ParseOr()
		{
			// Precedence follows the call order: equality binds tighter than And, which binds
			// tighter than Or.
			this.ParseAnd();
			this.ProcessOrExpression();
		}

		internal void ParseAnd()
		{
			this.ParseEquality();
			this.ProcessAndExpression();
		}

		internal void ParseEquality()
		{
			this.ParseUnary();
			this.ProcessEqualityExpression();
		}

		internal IPreprocessingExpression Clone()
		{
			// Shallow copy: it shares the unit, the token cursor and the same inner expression
			// objects rather than copies of them.
			ConditionalExpression2 expression = new ConditionalExpression2( this.unit, this.tokens );
			expression.ExpressionType = this.expressionType;
			expression.InnerExpressions.AddRange( this.InnerExpressions );
			expression.Identifier = this.Identifier;
			expression.Value = this.Value;
			return expression;
		}

		internal void MoveNext()
		{
			// Whenever GetNext yields null, the parse stops with a ParserException.
			if( this.tokens.GetNext() == null )
			{
				throw new ParserException( "error: unexpected coding error : next token is null", this.unit );
			}
		}

		internal bool ExpectToken( IToken token )
		{
			// Returns true whenever it returns at all; a mismatch throws before the cursor moves.
			bool match = token.Equals( this.CurrentToken );

			if( !match )
			{
				throw new ParserException( System.String.Format( CultureInfo.CurrentCulture, "error: identifier '{0}' expected", token.ToString() ), this.unit );
			}

			this.MoveNext();
			return match;
		}

		internal bool ExpectTokenType( int type )
		{
			bool match = type.Equals( this.CurrentToken.Type );

			if( !match )
			{
				throw new ParserException( System.String.Format( CultureInfo.CurrentCulture, "error: identifier type '{0}' expected", Token.GetTypeName( type ) ), this.unit );
			}

			this.MoveNext();
			return match;
		}

		internal bool IsOperandToken()
		{
			IToken next = this.CurrentToken;

			if( next.Equals( Token.OperatorCode0 ) ||
                next.Equals( Token.OperatorCode1 ) ||
                next.Equals( Token.OperatorCode2 ) ||
                next.Equals( Token.OperatorCode3 ) ||
                next.Equals( Token.OperatorCode5 ) ||
                next.Equals( Token.KeywordCode72 ) ||
                next.Equals( Token.OperatorCode6 ) ||
                next.Equals( Token.OperatorCode18 ) ||
                next.Equals( Token.OperatorCode17 ) ||
                next.Equals( Token.OperatorCode19 ) ||
                next.Equals( Token.OperatorCode20 ) ||
                next.Equals( Token.KeywordCode68 ) ||
                next.Equals( Token.OperatorCode33 ) ||
                next.Equals( Token.KeywordCode132 ) ||
                next.Equals( Token.KeywordCode4 ) ||
                next.Equals( Token.KeywordCode90 ) ||
                next.Equals( Token.OperatorCode31 ) ||
                next.Equals( Token.OperatorCode32 ) ||
                next.Equals( Token.AwaitIdentifier ) )
			{
				return true;
			}

			return false;
		}

		private static bool IsLiteralToken( IToken token )
		{
			int type = token.Type;

			return type >= FirstLiteralTokenType && type <= LastLiteralTokenType;
		}

		private void ProcessSubExpressionBegin( PreprocessingExpressionType expressionType )
		{
			// The node's current state, normally the parsed left operand, is copied into a new
			// node that becomes the first inner expression. The old inner expressions get that
			// copy as their Parent, and Reset runs before the new type is set.
			ConditionalExpression2 parent = ( ConditionalExpression2 )this.Clone();

			for( int i = 0, n = this.InnerExpressions.Count; i < n; i++ )
			{
				this.InnerExpressions[i].Parent = parent;
			}

			this.Reset();
			this.expressionType = expressionType;
			this.InnerExpressions.Add( parent );
		}

		private void ProcessOrExpression()
		{
			if( this.CurrentToken.Equals( Token.KeywordCode89 ) )
			{
				this.ProcessSubExpressionBegin( PreprocessingExpressionType.OrExpression );
				this.ExpectToken( Token.KeywordCode89 );

				ConditionalExpression2 expression = new ConditionalExpression2( this.unit, this.tokens );
				// The right side recurses into ParseOr, so three operands joined by KeywordCode89
				// group to the right, as A then (B then C).
				expression.ParseOr();
				this.InnerExpressions.Add( expression );
				
				// The result is combined when each side is bool or undefined (null), which counts
				// as false, as under Not. Otherwise this.Value keeps the left value, which Reset
				// leaves in place.
				if( this.Value == null || this.Value is bool )
				{
					if( expression.Value == null || expression.Value is bool )
					{
						this.Value = ( ( bool )( this.Value ?? false ) || ( bool )( expression.Value ?? false ) );
					}
				}
			}
		}

		private void ProcessAndExpression()
		{
			if( this.CurrentToken.Equals( Token.KeywordCode3 ) )
			{
				this.ProcessSubExpressionBegin( PreprocessingExpressionType.AndExpression );
				this.ExpectToken( Token.KeywordCode3 );

				ConditionalExpression2 expression = new ConditionalExpression2( this.unit, this.tokens );
				expression.ParseAnd();
				this.InnerExpressions.Add( expression );

				// Same null-as-false rule as in ProcessOrExpression: an undefined left and a true
				// right give false && true, which is false.
				if( this.Value == null || this.Value is bool )
				{
					if( expression.Value == null || expression.Value is bool )
					{
						this.Value = ( ( bool )( this.Value ?? false ) && ( bool )( expression.Value ?? false ) );
					}
				}
			}
		}
        
	    private void ProcessEqualityExpression()
		{
			if( this.CurrentToken.Equals( Token.OperatorCode7 ) )
			{
				this.ProcessSubExpressionBegin( PreprocessingExpressionType.EqualityExpression );
				this.ExpectToken( Token.OperatorCode7 );

				ConditionalExpression2 expression = new ConditionalExpression2( this.unit, this.tokens );
				expression.ParseEquality();
				this.InnerExpressions.Add( expression );
				// The right side recurses into ParseEquality, and Value becomes the bool that
				// CompareValues returns.
				this.Value = this.CompareValues( this.Value, expression.Value );
			}
			else if( this.CurrentToken.Equals( Token.OperatorCode16 ) )
			{
				this.ProcessSubExpressionBegin( PreprocessingExpressionType.EqualityExpression );
				this.ExpectToken( Token.OperatorCode16 );

				ConditionalExpression2 expression = new ConditionalExpression2( this.unit, this.tokens );
				expression.ParseEquality();
				this.InnerExpressions.Add( expression );
				this.Value = this.CompareValues( this.Value, expression.Value );
			}
		}

		private bool CompareValues( object left, object right )
		{
			// Only a string right value can match. Quotes are stripped when the string is longer
			// than two characters and starts and ends with the same quote kind, e.g. the
			// 7-character "DEBUG" in double quotes becomes DEBUG, while a bare pair of quotes
			// stays as it is.
			string temp = right as string;

			if( temp != null )
			{
				if( temp.Length > 2 )
				{
					if( temp[0] == '"' && temp[temp.Length - 1] == '"' )
					{
						temp = temp.Substring( 1, temp.Length - 2 );
					}
					else if( temp[0] == '\'' && temp[temp.Length - 1] == '\'' )
					{
						temp = temp.Substring( 1, temp.Length - 2 );
					}
				}
			}

			if( left != null && temp != null )
			{
				// Ordinal, case-sensitive text match: a left bool true gives "True", which equals
				// "True" but not "true". A null left or a non-string right yields false.
				return string.Equals( left.ToString(), temp.ToString() );
			}

			return false;
		}
	}
}
