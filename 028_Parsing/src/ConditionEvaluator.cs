/*
 * Evaluates a preprocessor condition from a shared token list while building a tree of nested
 * evaluators that records its structure. Parsing is recursive descent: ParseExpression handles the
 * Ampersand2 level over ParseLogicalTerm, which handles the Bar level over ParseUnaryTerm, which
 * handles EqualsEquals and ExclamationEquals over ParseNegation and ParseOperand. Each binary step
 * turns the part already parsed into a child via CreateInnerExpression, parses the right side with
 * a fresh evaluator on the same token list, and folds that evaluator's Value into evalSuccess.
 * Symbols are looked up first in the file's define constants, then in the active project
 * configuration's.
 */
using System;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	#region ConditionEvaluator Class
	internal sealed class ConditionEvaluator : PreprocessorExpressionBase
	{
		#region Class Variables
		/// <summary>
		/// Raw token type number that ParseOperand treats as a symbol name to look up among the
		/// define constants.
		/// </summary>
		private const int IdentifierTokenType = 1;

		private ICompilationUnit fileUnit;
		/// <summary>
		/// Shared with every nested evaluator, so tokens consumed by a child are gone for the
		/// parent too.
		/// </summary>
		private ITokenList tlTokenList;
		#endregion

		#region Constructors
		public ConditionEvaluator(ICompilationUnit fileUnit, ITokenList tlTokenList)
		{
			this.fileUnit     = fileUnit;
			this.tlTokenList  = tlTokenList;

			// A fresh evaluator starts as false, so a symbol found in neither define table leaves
			// the result false.
			this.evalSuccess = false;
		} // constructor
		#endregion
		
		#region Properties
		public IToken CurrentToken 
		{
			get 
			{
				// Lookup(0) peeks at the current token without consuming it; only AdvanceToken
				// moves forward.
				return tlTokenList.Lookup(0);
			} // get
		} // CurrentToken
		#endregion

		#region PreprocessorExpressionBase Overrides
        public override void ProcessExpression()
        {
            ParseExpression();
        }
		#endregion

		#region Functions
		#region internal void ParseParenthesized()
		internal void ParseParenthesized()
		{
			// The node parsed so far becomes a child and this node becomes the parenthesized
			// group, opened by the TokenKinds.Identifier kind and closed by TokenKinds.Colon.
			CreateInnerExpression(PreprocessingExpressionType.ParenthesizedExpression);
			ExpectToken(TokenKinds.Identifier);

			// The nested evaluator parses a full expression up to the closing token, and its Value
			// becomes this node's result.
			ConditionEvaluator exp = new ConditionEvaluator(fileUnit, tlTokenList);
			exp.ProcessExpression();
			evalSuccess = exp.Value;

			InnerExpressions.Add(exp);

			ExpectToken(TokenKinds.Colon);
		} // ParseParenthesized
		#endregion

        #region internal void ParseOperand()
        internal void ParseOperand()
        {
            IToken token = CurrentToken;
            // The Identifier kind is checked before the raw identifier type, so a token matching
            // that kind is parsed as a group rather than looked up as a symbol.
            if (token.Equals(TokenKinds.Identifier))
            {
                ParseParenthesized();
                return;
            }
            if (token.Equals(TokenKinds.True)) 
            {
	            ExpectToken(TokenKinds.True);
	            evalSuccess = true;
	            return;
            }
            if (token.Equals(TokenKinds.False)) 
            {
	            ExpectToken(TokenKinds.False);
	            evalSuccess = false;
	            return;
            }
            if (token.Type == IdentifierTokenType) 
            {
                // Records the symbol on this node whether or not either define table contains it.
                Identifier = IdentifierFactory2.CreateIdentifier(Convert.ToString(token.Value), null, null, IdentifierType.Undefined);
                
	            ExpectTokenType(IdentifierTokenType);
                string identifierName = Convert.ToString(token.Value);
                // File-level defines are checked first and win; the stored value is cast to bool,
                // so a non-bool entry throws InvalidCastException. For example, with X mapped to
                // true in the file and to false in the configuration, X yields true.
                if (fileUnit.DefineConstants.Contains(identifierName))
                {
                    evalSuccess = (bool)fileUnit.DefineConstants[identifierName];
		            return;
	            }
	            // Any null link in the project chain skips this lookup, leaving evalSuccess as it
	            // was.
	            if (fileUnit.Project != null && fileUnit.Project.ActiveConfiguration != null && fileUnit.Project.ActiveConfiguration.DefineConstants.Contains(identifierName))
	            {
	                evalSuccess = (bool)fileUnit.Project.ActiveConfiguration.DefineConstants[identifierName];
		            return;
	            }
            }
            else 
            {
                // Any token that is not the group kind, true, false or a symbol ends parsing with
                // an error.
                throw new ParserException("error: unspecified error", fileUnit);
            }
        } // ParseOperand
		#endregion
		
		#region internal void ParseNegation()
		internal void ParseNegation()
		{
			IToken token = CurrentToken;
			if (token.Equals(TokenKinds.Exclamation)) 
			{
				// invertResult holds this node's expression type; CloneExpression copies it into
				// the clone's ExpressionType.
				invertResult = PreprocessingExpressionType.NotExpression;
				ExpectToken(TokenKinds.Exclamation);
				ParseOperand();
				// Only a bool result is flipped; for example an undefined symbol in a fresh
				// evaluator leaves false, which becomes true.
				if (evalSuccess != null && evalSuccess is bool)
				{
					evalSuccess = !(bool)evalSuccess;
				}
				// A null result after the operand is treated as true for the negation.
				if (this.evalSuccess == null)
				{
					this.evalSuccess = true;
				}
			}
			else 
			{
				ParseOperand();
			}
		} // ParseNegation
		#endregion

        #region internal void ParseExpression()
        internal void ParseExpression()
        {
            // Each level calls the tighter one first: Ampersand2 is loosest, then Bar, then the
            // equality operators, then negation and operands.
            ParseLogicalTerm();
            OrExpression_Private();
        } // ParseExpression
        #endregion

		#region internal void ParseLogicalTerm()
		internal void ParseLogicalTerm()
		{
			ParseUnaryTerm();
			AndExpression_Private();
		} // ParseLogicalTerm
		#endregion

		#region internal void ParseUnaryTerm()
		internal void ParseUnaryTerm()
		{
			ParseNegation();
			EqualsExpression();
		} // ParseUnaryTerm
		#endregion

		#region internal IPreprocessingExpression CloneExpression()
		/// <summary>
		/// Shallow copy: the clone shares the same child objects and token list, and takes this
		/// node's invertResult as its ExpressionType.
		/// </summary>
		internal IPreprocessingExpression CloneExpression()
		{
			ConditionEvaluator clone = new ConditionEvaluator(fileUnit, tlTokenList);
			clone.ExpressionType = invertResult;
			clone.InnerExpressions.AddRange(InnerExpressions);
			clone.Identifier = Identifier;
			clone.Value = Value;
			return clone;
		} // CloneExpression
		#endregion

		#region internal void AdvanceToken()
		internal void AdvanceToken()
		{
			// Running past the end of the token list is reported as a parse error rather than
			// returning a null token.
			if (tlTokenList.GetNext() == null)
			{
				throw new ParserException("error: unexpected coding error : next token is null", fileUnit);
			}
		} // AdvanceToken
		#endregion

		#region internal bool ExpectToken(IToken token)
		internal bool ExpectToken(IToken token)
		{
			// A match always returns true; a mismatch throws instead of returning, so callers may
			// ignore the result.
			bool matches = token.Equals(CurrentToken);
			if (!matches)
			{
				throw new ParserException(string.Format(CultureInfo.CurrentCulture, "error: identifier '{0}' expected", new object[] { Convert.ToString(token) }), fileUnit);
			}
			AdvanceToken();
			return matches;
		} // ExpectToken
		#endregion

		#region internal bool ExpectTokenType(int tokenType)
		internal bool ExpectTokenType(int tokenType)
		{
			// Compares the raw type number rather than token equality, so any token of that type
			// passes whatever its text.
			bool matches = tokenType == CurrentToken.Type;
			if (!matches)
			{
				throw new ParserException(string.Format(CultureInfo.CurrentCulture, "error: identifier type '{0}' expected", new object[] { TokenKinds.GetName(tokenType) }), fileUnit);
			}
			AdvanceToken();
			return matches;
		} // ExpectTokenType
		#endregion
        
		#region private void CreateInnerExpression(PreprocessingExpressionType expressionType)
		private void CreateInnerExpression(PreprocessingExpressionType expressionType)
		{		
			// Rotates the tree: a copy of this node, holding the left operand parsed so far,
			// becomes the sole child, and the existing children are re-parented to that copy
			// before the list is cleared. The caller then appends the right operand as the second
			// child.
			ConditionEvaluator innerExpression = (ConditionEvaluator)CloneExpression();
			for (int i = 0; i < InnerExpressions.Count; i++) 
			{
				InnerExpressions[i].Parent = innerExpression;
			}
			
			InnerExpressions.Clear();
			invertResult = expressionType;
			InnerExpressions.Add(innerExpression);
		} // CreateInnerExpression
		#endregion
		
		#region private void OrExpression_Private()
		private void OrExpression_Private()
		{
			IToken token = CurrentToken;
			if (token.Equals(TokenKinds.Ampersand2)) 
			{
				// The right side is parsed with the full ParseExpression, so a chain of Ampersand2
				// operators nests to the right.
				CreateInnerExpression(PreprocessingExpressionType.OrExpression);
				ExpectToken(TokenKinds.Ampersand2);
				
				ConditionEvaluator innerExpression = new ConditionEvaluator(fileUnit, tlTokenList);
				innerExpression.ParseExpression();
				
				InnerExpressions.Add(innerExpression);
				
				// Null on either side counts as false before the two are combined with ||; for
				// example null with true gives true.
				if (evalSuccess == null)
				{
				    evalSuccess = false;
				}
				if (innerExpression.Value == null)
				{
				    innerExpression.Value = false;
				}
				if (evalSuccess is bool)
				{
				    if (innerExpression.Value is bool)
					{
						evalSuccess = (bool)evalSuccess || (bool)innerExpression.Value;
					}
				}
			} 
		} // OrExpression_Private
		#endregion
		
		#region private void AndExpression_Private()
		private void AndExpression_Private()
		{
			IToken token = CurrentToken;
			// The right side is parsed only to the logical-term level, so it stops before a
			// following Ampersand2, which the caller's OrExpression_Private then handles.
			if (token.Equals(TokenKinds.Bar)) 
			{
				CreateInnerExpression(PreprocessingExpressionType.AndExpression);
				ExpectToken(TokenKinds.Bar);
				
				ConditionEvaluator innerExpression = new ConditionEvaluator(fileUnit, tlTokenList);
				innerExpression.ParseLogicalTerm();
				
				InnerExpressions.Add(innerExpression);
				
				if (evalSuccess == null)
				{
				    evalSuccess = false;
				}
				if (innerExpression.Value == null)
				{
				    innerExpression.Value = false;
				}
				if (evalSuccess is bool)
				{
				    if (innerExpression.Value is bool)
					{
						// Combined with &&; for example true with a null right side becomes true
						// && false, giving false.
						evalSuccess = (bool)evalSuccess && (bool)innerExpression.Value;
					}
				}
			} 
		} // AndExpression_Private
		#endregion

		#region private void EqualsExpression()
		private void EqualsExpression()
		{
			IToken token = CurrentToken;
			// The right side is parsed at unary level, so a == b == c nests as a == (b == c).
			if (token.Equals(TokenKinds.EqualsEquals)) 
			{
				CreateInnerExpression(PreprocessingExpressionType.EqualityExpression);
				ExpectToken(TokenKinds.EqualsEquals);
				
				ConditionEvaluator innerExpression = new ConditionEvaluator(fileUnit, tlTokenList);
				innerExpression.ParseUnaryTerm();
				
				InnerExpressions.Add(innerExpression);
				
				if (evalSuccess == null)
				{
				    evalSuccess = false;
				}
				if (innerExpression.Value == null)
				{
				    innerExpression.Value = false;
				}
				if (evalSuccess is bool)
				{
				    if (innerExpression.Value is bool)
					{
						// Comparing bools: false == false yields true, so two undefined symbols
						// compare equal.
						evalSuccess = (bool)evalSuccess == (bool)innerExpression.Value;
					}
				}
			} 
			else if (token.Equals(TokenKinds.ExclamationEquals)) 
			{
				// ExclamationEquals is recorded with the same EqualityExpression type as
				// EqualsEquals; only the combining operator differs.
				CreateInnerExpression(PreprocessingExpressionType.EqualityExpression);

				ExpectToken(TokenKinds.ExclamationEquals);
				
				ConditionEvaluator innerExpression = new ConditionEvaluator(fileUnit, tlTokenList);
				innerExpression.ParseUnaryTerm();
				
				InnerExpressions.Add(innerExpression);
				if (evalSuccess == null)
				{
				    evalSuccess = false;
				}
				if (innerExpression.Value == null)
				{
				    innerExpression.Value = false;
				}
				if (evalSuccess is bool)
				{
				    if (innerExpression.Value is bool)
					{
						// For example true with a null right side becomes true != false, giving
						// true.
						evalSuccess = (bool)evalSuccess != (bool)innerExpression.Value;
					}
				}
			} 
		} // EqualsExpression
		#endregion
		#endregion
    } // class ConditionEvaluator
	#endregion
} // namespace Parsing
