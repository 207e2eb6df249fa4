/*
 * Keeps the parser's state while it walks a token stream from a Lexer built over a character
 * array: the current token, the one before it, a scope, an error list and several flags. The
 * constructor reads the first token, Advance steps forward and remembers the old token, and
 * SkipToken replaces the current token without touching the previous one. ConvertTokenKind maps
 * token kinds to node types, and CheckAssignmentTarget sorts a node into an error kind passed to
 * AddPendingItem or accepts it.
 */
using System.Collections.Generic;

namespace Parsing
{
	internal sealed partial class ExpressionParser3
	{
		private const int StateFourteen = 14;
		private const int StateFifteen = 15;
		private const int StateOne = 1;
		private ParserOptions options;
		private Lexer builder;
		private Token3 current;
		/// <summary>
		/// Set only by Advance, so after SkipToken it still holds the token from before the last
		/// Advance.
		/// </summary>
		private Token3 previous;
		private Scope context;
		private Identifier argumentsName;
		private Identifier evalName;
		private List<ParseError> errors;
		private bool awaitingClose;
		private bool inFunction;
		private bool inGenerator;
		private bool strict;

		/// <summary>
		/// Builds a ParserOptions from the strictness flag and passes the same flag on, so the
		/// options and the strict field agree.
		/// </summary>
		public ExpressionParser3( char[] source
		                        , bool isStrict )
			: this( source
			      , new ParserOptions( isStrict )
			      , isStrict )
		{
		}

		public ExpressionParser3( char[] source
		                        , ParserOptions parserOptions
		                        , bool isStrict )
		{
			options = parserOptions;
			errors = new List<ParseError>();
			// The lexer must exist before FirstToken is read from it, and it takes the options
			// assigned just above.
			builder = new Lexer( source
			                   , options
			                   , isStrict );
			current = builder.FirstToken();
			// Starts true on every new parser; nothing in this part of the class resets it.
			awaitingClose = true;
			context = new Scope();
			argumentsName = options.GetIdentifier( "arguments" );
			evalName = options.GetIdentifier( "eval" );
			strict = isStrict;
		}

		private Token3 CurrentToken()
		{
			return current;
		}

		/// <summary>
		/// Returns the current token only when its kind is None2; otherwise it returns the token
		/// that was current before the last Advance.
		/// </summary>
		private Token3 LookaheadToken()
		{
			if( CurrentTokenKind() == Token3.TokenKind.None2 )
			{
				return CurrentToken();
			}
			return previous;
		}

		private Token3.TokenKind CurrentTokenKind()
		{
			return current.Kind;
		}

		public List<ParseError> Errors()
		{
			return errors;
		}

		private void Advance()
		{
			previous = current;
			current = current.Next( builder );
		}

		/// <summary>
		/// Each operator, Comma, Arrow and Pipe kind maps to the node type of the same name, and
		/// Else maps to Conditional. Keyword kinds, Loop, End and any kind not listed map to
		/// Unknown, so callers cannot tell these apart by the result.
		/// </summary>
		private Checkpoint.NodeType ConvertTokenKind( Token3.TokenKind kind )
		{
			switch( kind )
			{
				case Token3.TokenKind.Comma:
					return Checkpoint.NodeType.Comma;
				case Token3.TokenKind.Operator1:
					return Checkpoint.NodeType.Operator1;
				case Token3.TokenKind.Arrow:
					return Checkpoint.NodeType.Arrow;
				case Token3.TokenKind.Operator2:
					return Checkpoint.NodeType.Operator2;
				case Token3.TokenKind.Operator3:
					return Checkpoint.NodeType.Operator3;
				case Token3.TokenKind.Operator4:
					return Checkpoint.NodeType.Operator4;
				case Token3.TokenKind.Operator5:
					return Checkpoint.NodeType.Operator5;
				case Token3.TokenKind.Operator6:
					return Checkpoint.NodeType.Operator6;
				case Token3.TokenKind.Operator7:
					return Checkpoint.NodeType.Operator7;
				case Token3.TokenKind.Operator8:
					return Checkpoint.NodeType.Operator8;
				case Token3.TokenKind.Operator9:
					return Checkpoint.NodeType.Operator9;
				case Token3.TokenKind.Operator10:
					return Checkpoint.NodeType.Operator10;
				case Token3.TokenKind.Operator11:
					return Checkpoint.NodeType.Operator11;
				case Token3.TokenKind.Keyword1:
				case Token3.TokenKind.Keyword2:
				case Token3.TokenKind.Keyword3:
				case Token3.TokenKind.Keyword4:
				case Token3.TokenKind.Keyword5:
				case Token3.TokenKind.Keyword6:
				case Token3.TokenKind.Keyword7:
				case Token3.TokenKind.Keyword8:
				case Token3.TokenKind.Keyword9:
				case Token3.TokenKind.Keyword10:
				case Token3.TokenKind.Keyword11:
				case Token3.TokenKind.Keyword12:
				case Token3.TokenKind.Loop:
				case Token3.TokenKind.Keyword13:
				case Token3.TokenKind.Keyword14:
				case Token3.TokenKind.End:
				case Token3.TokenKind.Keyword15:
					return Checkpoint.NodeType.Unknown;
				case Token3.TokenKind.Operator12:
					return Checkpoint.NodeType.Operator12;
				case Token3.TokenKind.Operator13:
					return Checkpoint.NodeType.Operator13;
				case Token3.TokenKind.Operator14:
					return Checkpoint.NodeType.Operator14;
				case Token3.TokenKind.Operator15:
					return Checkpoint.NodeType.Operator15;
				case Token3.TokenKind.Operator16:
					return Checkpoint.NodeType.Operator16;
				case Token3.TokenKind.Operator17:
					return Checkpoint.NodeType.Operator17;
				case Token3.TokenKind.Operator18:
					return Checkpoint.NodeType.Operator18;
				case Token3.TokenKind.Operator19:
					return Checkpoint.NodeType.Operator19;
				case Token3.TokenKind.Operator20:
					return Checkpoint.NodeType.Operator20;
				case Token3.TokenKind.Pipe:
					return Checkpoint.NodeType.Pipe;
				case Token3.TokenKind.Operator21:
					return Checkpoint.NodeType.Operator21;
				case Token3.TokenKind.Operator22:
					return Checkpoint.NodeType.Operator22;
				case Token3.TokenKind.Operator23:
					return Checkpoint.NodeType.Operator23;
				case Token3.TokenKind.Operator24:
					return Checkpoint.NodeType.Operator24;
				case Token3.TokenKind.Operator25:
					return Checkpoint.NodeType.Operator25;
				case Token3.TokenKind.Operator26:
					return Checkpoint.NodeType.Operator26;
				case Token3.TokenKind.Operator27:
					return Checkpoint.NodeType.Operator27;
				case Token3.TokenKind.Operator28:
					return Checkpoint.NodeType.Operator28;
				case Token3.TokenKind.Operator29:
					return Checkpoint.NodeType.Operator29;
				case Token3.TokenKind.Operator30:
					return Checkpoint.NodeType.Operator30;
				case Token3.TokenKind.Operator31:
					return Checkpoint.NodeType.Operator31;
				case Token3.TokenKind.Operator32:
					return Checkpoint.NodeType.Operator32;
				case Token3.TokenKind.Else:
					return Checkpoint.NodeType.Conditional;
				case Token3.TokenKind.Operator33:
					return Checkpoint.NodeType.Operator33;
				default:
					return Checkpoint.NodeType.Unknown;
			}
		}

		/// <summary>
		/// Name is tested before the switch and adds NameTarget. Wrapped recurses into its inner
		/// expression, so Wrapped(Member1) adds nothing while Wrapped(Name) adds NameTarget. The
		/// three member types are accepted without an error, and every other type adds
		/// InvalidTarget.
		/// </summary>
		private void CheckAssignmentTarget( Checkpoint target )
		{
			Checkpoint.NodeType type = target.Type;
			if( type == Checkpoint.NodeType.Name )
			{
				AddPendingItem( ErrorKind.NameTarget );
				return;
			}
			switch( type )
			{
				case Checkpoint.NodeType.Wrapped:
					CheckAssignmentTarget( ( ( ExpressionWrapper )target ).Expression );
					return;
				case Checkpoint.NodeType.Restricted:
					AddPendingItem( ErrorKind.RestrictedTarget );
					return;
				case Checkpoint.NodeType.Member1:
				case Checkpoint.NodeType.Member2:
				case Checkpoint.NodeType.Member3:
					break;
				default:
					AddPendingItem( ErrorKind.InvalidTarget );
					break;
			}
		}

		/// <summary>
		/// The end token comes from node.EndToken when node is non-null; only a null node makes the
		/// given end token the end of the result.
		/// </summary>
		private BinaryNode CreateBinary( Token3 start
		                               , Token3 end
		                               , INode node )
		{
			if( node == null )
			{
				return MakeBinary( start
				                 , end );
			}
			return MakeBinary( start
			                 , node.EndToken );
		}

		private Token3 NextAfter( Token3 token )
		{
			return token.Next( builder );
		}

		private void AdvanceIfNeeded()
		{
			// && binds tighter than ||, so this reads as (preceded by a break and not None2) or
			// Separator or Terminator. A Separator or Terminator is skipped even with no break
			// before it, while a None2 token is skipped only when it is a Separator or Terminator,
			// which it is not.
			if( current.PrecededByBreak()
			    && current.Kind != Token3.TokenKind.None2
			    || ( current.Kind == Token3.TokenKind.Separator
			       || current.Kind == Token3.TokenKind.Terminator ) )
			{
				SkipToken();
			}
		}

		/// <summary>
		/// Unlike Advance, this leaves previous alone, so LookaheadToken keeps returning the token
		/// from before the skip.
		/// </summary>
		private void SkipToken()
		{
			current = current.Skip();
		}
	}
}
