/*
 * Turns tokens into syntax nodes: ParseExpression dispatches on the current token kind to the
 * parsers below, and it recurses for named values. Each of those parsers consumes a leading token
 * and checks required punctuation with Expect. Some keep unparsed token ranges through
 * CaptureTokens, and bodies come from ParseList or ParseAttributes. Errors are recorded through
 * MarkPending or AddPendingItem, and parsing then carries on. The ParseContext's Entries list
 * works as a stack of names being defined while a named value is parsed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
namespace Parsing
{
	internal sealed partial class ExpressionParser3
	{
		private INode ParseExpression(ExpressionParser3.ParseContext b)
		{
			INode c = null;
			switch (CurrentTokenKind())
			{
			case Token3.TokenKind.Begin2:
				c = this.ParseList(b);
				break;
			case Token3.TokenKind.None2:
				c = new INode(INode.NodeKind.Empty, CreateSpan(CurrentToken()));
				Advance();
				break;
			case Token3.TokenKind.Keyword:
			case Token3.TokenKind.Keyword2:
				c = this.ParseNode(b);
				break;
			case Token3.TokenKind.Section:
				c = this.ParseSection(b);
				break;
			case Token3.TokenKind.Element:
				c = this.ParseElement(b);
				break;
			case Token3.TokenKind.Value:
				c = this.ParseValueNode(b);
				break;
			case Token3.TokenKind.Declaration:
				c = this.ParseDeclaration();
				break;
			case Token3.TokenKind.Lambda:
				c = this.ParseLambda(b);
				break;
			case Token3.TokenKind.Cast:
				c = this.ParseCast();
				break;
			case Token3.TokenKind.MemberAccess:
				c = this.ParseMemberAccess(b);
				break;
			case Token3.TokenKind.If:
				c = this.ParseBlock2();
				break;
			case Token3.TokenKind.Nested:
				c = this.ParseNested(b);
				break;
			case Token3.TokenKind.Fragment:
				c = this.ParseFragment(b);
				break;
			case Token3.TokenKind.Not:
				c = this.ParseNot();
				break;
			case Token3.TokenKind.Open2:
				{
					// An Open2 token only starts a named value when the next token is Assign;
					// otherwise it is parsed as a block and returned at once, so the generator
					// skip at the end is not applied.
					if (NextAfter(CurrentToken()).Kind != Token3.TokenKind.Assign)
					{
						return this.ParseBlock();
					}
					IdentifierToken identifierToken = (IdentifierToken)CurrentToken();
					// A name already on the Entries stack raises DuplicateName, but parsing
					// continues and the name is pushed again.
					if (ExpressionParser3.IdentifierState.ContainsKey(b.Entries, identifierToken.Name))
					{
						AddPendingItem(ErrorKind.DuplicateName);
					}
					Advance();
					Token3 assignToken = CurrentToken();
					Advance();
					bool flag = false;
					Token3 lookahead;
					// Walks over chained "name =" pairs to reach the token the whole chain finally
					// assigns; for "a = b = Section", the scan starts at b after a and = are
					// consumed, jumps two tokens to Section, and stops there.
					for (lookahead = CurrentToken(); lookahead.Kind == Token3.TokenKind.Open2 && NextAfter(lookahead).Kind == Token3.TokenKind.Assign; lookahead = NextAfter(NextAfter(lookahead)))
					{
					}
					switch (lookahead.Kind)
					{
					case Token3.TokenKind.Section:
					case Token3.TokenKind.Element:
					case Token3.TokenKind.Nested:
						flag = true;
						break;
					}
					// The entry is pushed before the recursive parse so the value is parsed with
					// this name in scope; RemoveAt then pops the last entry, which is this one as
					// long as nested parses pop what they push.
					b.Entries.Add(new ExpressionParser3.IdentifierState(identifierToken.Name, flag));
					INode value = this.ParseExpression(b);
					b.Entries.RemoveAt(b.Entries.Count - 1);
					return new NamedNode(identifierToken.Name, value, CreateSpan(identifierToken, value.Span), CreateLocation(assignToken));
				}
			default:
				if (IsIdentifierPart(CurrentTokenKind()))
				{
					return this.ParseBlock();
				}
				// Only a Separator is consumed here, so the error node spans the token after it;
				// any other unexpected token stays current and becomes the error node's span.
				MarkPending(ErrorKind.UnexpectedToken);
				if (CurrentTokenKind() == Token3.TokenKind.Separator)
				{
					Advance();
				}
				c = new INode(INode.NodeKind.Error, CreateSpan(CurrentToken()));
				break;
			}
			// In generator mode the tokens after the node are skipped up to None2 or Separator.
			if (this.inGenerator)
			{
				SkipUntil(Token3.TokenKind.None2, Token3.TokenKind.Separator);
			}
			return c;
		}

		/// <summary>
		/// Reads a header of leading token, Colon, a captured token range, Close and Begin2, then
		/// collects Case and Default sections until a Terminator or Separator stops the loop.
		/// </summary>
		private INode ParseLambda(ExpressionParser3.ParseContext b)
		{
			Token3 startToken = CurrentToken();
			Advance();
			Token3 colonToken = CurrentToken();
			Expect(Token3.TokenKind.Colon);
			Checkpoint expression = CaptureTokens();
			Token3 closeToken = CurrentToken();
			Expect(Token3.TokenKind.Close);
			Token3 beginToken = CurrentToken();
			Expect(Token3.TokenKind.Begin2);
			NodeBuilder<AttributeNode, SwitchNode> sections = new NodeBuilder<AttributeNode, SwitchNode>();
			bool hasDefault = false;
			// Section bodies are parsed with a new context that shares the same Entries list and
			// sets the third flag to true.
			ExpressionParser3.ParseContext context = new ExpressionParser3.ParseContext(b.Entries, b.IsNested, true);
			bool done = false;
			do
			{
				switch (CurrentTokenKind())
				{
				case Token3.TokenKind.Terminator:
				case Token3.TokenKind.Separator:
					done = true;
					break;
				case Token3.TokenKind.Case:
					{
						Token3 caseToken = CurrentToken();
						Advance();
						Checkpoint label = CaptureTokens();
						Token3 assignToken = CurrentToken();
						Expect(Token3.TokenKind.Assign);
						NodeBuilder<INode, AttributeNode> body = this.ParseAttributes(context);
						// The label is kept as captured tokens, and the binary span runs from the
						// case token through the assign token to the last item of the body.
						sections.Add(new CaseSection(label, body, CreateBinary(caseToken, assignToken, body.GetLast()), CreateSpan(caseToken, assignToken), CreateLocation(assignToken)));
						break;
					}
				case Token3.TokenKind.Default:
					{
						// A second Default is reported but still added as a section.
						if (hasDefault)
						{
							MarkPending(ErrorKind.DuplicateDefault);
						}
						hasDefault = true;
						Token3 defaultToken = CurrentToken();
						Advance();
						Token3 assignToken = CurrentToken();
						Expect(Token3.TokenKind.Assign);
						NodeBuilder<INode, AttributeNode> body = this.ParseAttributes(context);
						sections.Add(new DefaultSection(body, CreateBinary(defaultToken, assignToken, body.GetLast()), CreateSpan(defaultToken, assignToken), CreateLocation(assignToken)));
						break;
					}
				default:
					// Any other token is reported and skipped up to the next Case, Default or
					// Separator so the loop can resume there.
					MarkPending(ErrorKind.UnexpectedSection);
					SkipUntil(Token3.TokenKind.Case, Token3.TokenKind.Default, Token3.TokenKind.Separator);
					break;
				}
			}
			while (!done);
			// The node is built before the closing Separator is consumed, so its overall span ends
			// at the token that stopped the loop.
			SwitchNode result = new SwitchNode(expression, sections, CreateSpan(startToken, CurrentToken()), CreateSpan(startToken, closeToken), CreateLocation(colonToken), CreateLocation(closeToken), CreateLocation(beginToken));
			Expect(Token3.TokenKind.Separator);
			return result;
		}

		private INode ParseNot()
		{
			Token3 startToken = CurrentToken();
			Advance();
			Expect(Token3.TokenKind.None2);
			// The span runs from the leading token to whatever LookaheadToken returns once None2
			// has been checked.
			return new SimpleNode(INode.NodeKind.Not, CreateSpan(startToken, LookaheadToken()));
		}

		private INode ParseCast()
		{
			Token3 startToken = CurrentToken();
			Advance();
			AdvanceIfNeeded();
			Checkpoint checkpoint = CaptureTokens();
			// The node and its span are fixed before None2 is checked, so the span ends at
			// LookaheadToken's result at that point.
			CapturedNode result = new CapturedNode(INode.NodeKind.Cast, checkpoint, CreateSpan(startToken, LookaheadToken()));
			Expect(Token3.TokenKind.None2);
			return result;
		}

		/// <summary>
		/// Parses a body list followed by an optional Catch clause and then an optional Finally
		/// clause; when neither is present, ExpectedClause is reported and a node is still
		/// returned.
		/// </summary>
		private INode ParseMemberAccess(ExpressionParser3.ParseContext b)
		{
			BinaryNode span;
			Token3 startToken = CurrentToken();
			Advance();
			Binding body = this.ParseList(b);
			CatchClause catchClause = null;
			FinallyClause finallyClause = null;
			bool flag = false;
			if (CurrentTokenKind() == Token3.TokenKind.Catch)
			{
				flag = true;
				Token3 catchToken = CurrentToken();
				Advance();
				Token3 colonToken = CurrentToken();
				Expect(Token3.TokenKind.Colon);
				Identifier identifier = null;
				Token3 identifierToken = CurrentToken();
				// Without an Open2 name the identifier stays null and the token is not consumed,
				// though the identifier span is still taken from the current token.
				if (CurrentTokenKind() != Token3.TokenKind.Open2)
				{
					MarkPending(ErrorKind.ExpectedToken);
				}
				else
				{
					identifier = ((IdentifierToken)CurrentToken()).Name;
					Advance();
				}
				Token3 closeToken = CurrentToken();
				Expect(Token3.TokenKind.Close);
				Binding catchBody = this.ParseList(b);
				catchClause = new CatchClause(identifier, catchBody, CreateSpan(catchToken, catchBody.Span), CreateSpan(identifierToken), CreateLocation(colonToken), CreateLocation(closeToken));
			}
			if (CurrentTokenKind() == Token3.TokenKind.Finally)
			{
				flag = true;
				Token3 finallyToken = CurrentToken();
				Advance();
				Binding finallyBody = this.ParseList(b);
				finallyClause = new FinallyClause(finallyBody, CreateSpan(finallyToken, finallyBody.Span));
			}
			if (!flag)
			{
				MarkPending(ErrorKind.ExpectedClause);
			}
			// The overall span ends at the last part present: the finally clause, else the catch
			// clause, else the body.
			if (finallyClause == null)
			{
				if (catchClause == null)
				{
					span = CreateSpan(startToken, body.Span);
				}
				else
				{
					span = CreateSpan(startToken, catchClause.Span);
				}
			}
			else
			{
				span = CreateSpan(startToken, finallyClause.Span);
			}
			return new TryNode(body, catchClause, finallyClause, span);
		}
	}
}
