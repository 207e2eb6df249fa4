/*
 * Decides by bounded lookahead whether the tokens at the current position begin a member. A quick
 * test on the first two tokens rejects most input. A trial scan then steps over an identifier and
 * a run of optional brackets, separators and type-plus-identifier pairs, and accepts only when
 * Colon, Plus and CloseAngle follow. During the trial, UI exception logging is off and any
 * exception counts as a negative answer; finally restores the saved start token and the logging
 * flag either way.
 */
using System;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	internal sealed partial class ExpressionParser : ExpressionBase
	{
		/// <summary>
		/// Determines whether the specified tokens start a member.
		/// </summary>
		private bool IsMemberStart(IToken firstToken, IToken secondToken)
		{
			// A keyword first token skips the pair test and goes straight to the trial scan; any
			// other token that is not an identifier is rejected at once.
			if (firstToken.Type != TokenType.Keyword)
			{
				if (firstToken.Type != TokenType.Identifier)
				{
					return false;
				}

				if (secondToken.Type != TokenType.Identifier &&
					!secondToken.Equals(TokenKinds.CloseParen) &&
					!secondToken.Equals(TokenKinds.Arrow) &&
					!secondToken.Equals(TokenKinds.Comma) &&
					!secondToken.Equals(TokenKinds.OpenParen) &&
					!secondToken.Equals(TokenKinds.OpenAngle))
				{
					return false;
				}
			}

			// The position before any trial step is captured so that finally can hand it back to
			// the compilation unit after the scan.
			IToken originalState = compilationUnit.NextToken;
			compilationUnit.SetStartToken(originalState);

			bool currentUIState = UnhandledExceptionManager.IsLogToUI;
			UnhandledExceptionManager.IsLogToUI = false;
			try
			{
				bool result = compilationUnit.Step(TokenKinds.Identifier);

				while (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket) ||
					compilationUnit.NextToken.Type == TokenType.Keyword ||
					compilationUnit.NextToken.Type == TokenType.Identifier)
				{
					if (compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
					{
						bool stepResult = compilationUnit.Step(TokenKinds.OpenBracket);
					}

					if (compilationUnit.NextToken.Equals(TokenKinds.Dot) ||
						compilationUnit.NextToken.Equals(TokenKinds.LessThanSign) ||
						compilationUnit.NextToken.Equals(TokenKinds.GreaterThanSign))
					{
						compilationUnit.Step();
					}

					// Each pass continues only when IsValidType accepts and an identifier follows,
					// stepping that identifier; otherwise the loop ends and the terminator check
					// below decides.
					ParsedReturnType expression = new ParsedReturnType();
					if (expression.IsValidType(compilationUnit) &&
						compilationUnit.NextToken.Type == TokenType.Identifier)
					{
						bool stepResult = compilationUnit.Step(TokenType.Identifier);
					}
					else
					{
						break;
					}
				}

				if (compilationUnit.NextToken.Equals(TokenKinds.Colon))
				{
					if (compilationUnit.LookUpToken(1).Equals(TokenKinds.Plus))
					{
						if (compilationUnit.LookUpToken(2).Equals(TokenKinds.CloseAngle))
						{
							return true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				compilationUnit.SetStartToken(originalState);

				UnhandledExceptionManager.IsLogToUI = currentUIState;
			}

			return false;
		}
	}
}
