/*
 * Extends the partial ExpressionParser with two recursive-descent routines that read from and
 * advance the shared compilationUnit token cursor. ParseStatement peeks at the next token, and
 * sometimes one ahead through LookUpToken, may consume a leading Final or OpenParen, then hands
 * off to a specialised parse method or builds child ExpressionParser instances parented to this
 * one and appends them to InnerExpressions. ParseArrayDimensions consumes Arrow-opened bracket
 * groups, works out a rank for each, and stores the ranks as an int array on a new
 * ParsedReturnType in returnType.
 */
using TalreLio.CodeObjectModel.Reflection;
using System.Collections;


namespace Parsing
{
    internal sealed partial class ExpressionParser : ExpressionBase
    {
        /// <summary>Analysiert einen einfachen Ausdruck oder einen zusammengesetzten Ausdruck.</summary>
        internal void ParseStatement()
        {
            IToken nextToken = this.compilationUnit.NextToken;

            // A leading Final is consumed and the peek refreshed, so every later check sees the
            // token after it.
            if (nextToken.Equals(TokenKinds.Final))
            {
                this.compilationUnit.Step(TokenKinds.Final);
                nextToken = this.compilationUnit.NextToken;
            }

            if (nextToken.Equals(TokenKinds.OpenParen))
            {
                // The OpenParen is consumed only when the token after it is CloseParen or Arrow;
                // otherwise it stays in the stream and remains nextToken.
                if (this.compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseParen) ||
                    this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Arrow))
                {
                    this.compilationUnit.Step(TokenKinds.OpenParen);
                    nextToken = this.compilationUnit.NextToken;
                }
            }

            if (nextToken.Equals(TokenKinds.CloseParen))
            {
                // Two CloseParen tokens in a row go to ParseMemberChain; a single CloseParen falls
                // through to the ParseAssignmentTarget branch below.
                if (this.compilationUnit.LookUpToken(1).Equals(TokenKinds.CloseParen))
                {
                    this.ParseMemberChain();

                    return;
                }
            }

            if (nextToken.Equals(TokenKinds.ClassKeyword))
            {
                // The child shares compilationUnit, so its parsing advances the same cursor before
                // it is recorded in InnerExpressions.
                ExpressionParser expression1 = new ExpressionParser(this.compilationUnit, this);
                expression1.ParseArgumentList();
                this.InnerExpressions.Add(expression1);

                return;
            }

            if (nextToken.Equals(TokenKinds.CloseParen) || nextToken.Equals(TokenKinds.Keyword2))
            {
                this.ParseAssignmentTarget();

                return;
            }

            if (nextToken.Equals(TokenKinds.Identifier))
            {
                this.ParseCastOperand2();

                return;
            }

            if (nextToken.Equals(TokenKinds.Arrow))
            {
                this.ParseElementAccess();

                return;
            }

            if (nextToken.Equals(TokenKinds.ReturnKeyword))
            {
                // The keyword itself creates no node; parsing simply recurses into ParseStatement
                // on this instance.
                this.compilationUnit.Step(TokenKinds.ReturnKeyword);
                this.ParseStatement();

                return;
            }

            if (nextToken.Equals(TokenKinds.ThrowKeyword))
            {
                this.compilationUnit.Step(TokenKinds.ThrowKeyword);
                this.ParseStatement();

                return;
            }

            if (nextToken.Equals(TokenKinds.BreakKeyword))
            {
                // One ParseTypeCast child is added, then the recursion keeps appending further
                // children to this same InnerExpressions list.
                this.compilationUnit.Step(TokenKinds.BreakKeyword);
                ExpressionParser expression2 = new ExpressionParser(this.compilationUnit, this);
                expression2.ParseTypeCast();
                this.InnerExpressions.Add(expression2);
                this.ParseStatement();

                return;
            }

            if (nextToken.Equals(TokenKinds.CaseKeyword))
            {
                // When TryParse returns false, control falls through to the with check with the
                // same nextToken.
                if (this.TryParse())
                {
                    ExpressionParser expression3 = new ExpressionParser(this.compilationUnit, this);
                    expression3.ParseOperand3();
                    this.InnerExpressions.Add(expression3);
                    this.ParseStatement();

                    return;
                }
            }

            // This test compares the token's OriginalValue text rather than its kind and also
            // needs a Keyword one position ahead; if it fails, the method ends without consuming
            // more.
            if (this.SimpleOrCompoundExpressionCondition(nextToken.OriginalValue, "with"))
            {
                if (this.compilationUnit.LookUpToken(1).Equals(TokenKinds.Keyword))
                {
                    ExpressionParser expression4 = new ExpressionParser(this.compilationUnit, this);
                    expression4.ParsePrefixOperator();
                    this.InnerExpressions.Add(expression4);
                    this.ParseStatement();
                }
            }
        }

        /// <summary>Analysiert die Array-Dimensionen des Ausdrucks.</summary>
        internal void ParseArrayDimensions()
        {
            // Holds one boxed rank per recorded group in a non-generic ArrayList, unboxed into
            // int[] at the end.
            ArrayList parsedDimensions = new ArrayList();

            this.compilationUnit.Step(TokenKinds.Arrow);

            // dim starts at 1 and each OpenBracket adds one, so a group holding two OpenBracket
            // tokens gives rank 3.
            int dim = 1;
            if (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket) ||
                this.compilationUnit.NextToken.Equals(TokenKinds.Dot) ||
                this.compilationUnit.NextToken.Equals(TokenKinds.Arrow))
            {
                // parameterlose Dimensionen, e.g. [], [,], [,,,]
                while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                {
                    dim++;
                    this.compilationUnit.Step(TokenKinds.OpenBracket);
                }

                // Each Arrow met here opens a group whose OpenBracket tokens are added to the same
                // dim and which is closed by its own Dot, so all these groups produce only one
                // entry.
                while (this.compilationUnit.NextToken.Equals(TokenKinds.Arrow))
                {
                    this.compilationUnit.Step(TokenKinds.Arrow);
                    while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        dim++;
                        this.compilationUnit.Step(TokenKinds.OpenBracket);
                    }

                    this.compilationUnit.Step(TokenKinds.Dot);
                }

                parsedDimensions.Add(dim);
                this.compilationUnit.Step(TokenKinds.Dot);
            }
            else
            {
                ExpressionParser expression1 = new ExpressionParser(this.compilationUnit, this);
                // The child's InnerExpressions count gives the rank, e.g. three comma-separated
                // sizes give rank 3; a null list counts as rank 1.
                expression1.ParseCommaList();
                this.InnerExpressions.Add(expression1);
                dim = (expression1.InnerExpressions != null) ? expression1.InnerExpressions.Count : 1;

                parsedDimensions.Add(dim);

                this.compilationUnit.Step(TokenKinds.Dot);

                // mehrerer Dimensionen
                while (this.compilationUnit.NextToken.Equals(TokenKinds.Arrow))
                {
                    // Each later group restarts at 1 and adds its own entry, so Arrow Dot Arrow
                    // OpenBracket Dot after the first group adds ranks 1 and 2.
                    dim = 1;

                    this.compilationUnit.Step(TokenKinds.Arrow);
                    while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        dim++;
                        this.compilationUnit.Step(TokenKinds.OpenBracket);
                    }

                    parsedDimensions.Add(dim);
                    this.compilationUnit.Step(TokenKinds.Dot);
                }
            }

            // A Keyword directly after the groups is handed to ParseAttributeList; the same check
            // repeats after the loop below.
            if (this.compilationUnit.NextToken.Equals(TokenKinds.Keyword))
            {
                this.ParseAttributeList();
            }

            // Groups from here on are consumed but add no rank: an immediate Dot is skipped,
            // otherwise ParseConditionalExpression runs unless an OpenBracket comes first, any
            // OpenBracket tokens are skipped, and a Dot closes the group.
            while (this.compilationUnit.NextToken.Equals(TokenKinds.Arrow))
            {
                this.compilationUnit.Step(TokenKinds.Arrow);

                if (this.compilationUnit.NextToken.Equals(TokenKinds.Dot))
                {
                    this.compilationUnit.Step(TokenKinds.Dot);
                }
                else
                {
                    if (!this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        this.ParseConditionalExpression();
                    }

                    while (this.compilationUnit.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        this.compilationUnit.Step(TokenKinds.OpenBracket);
                    }

                    this.compilationUnit.Step(TokenKinds.Dot);
                }
            }

            if (this.compilationUnit.NextToken.Equals(TokenKinds.Keyword))
            {
                this.ParseAttributeList();
            }

            // Dimensionsparameter zu int-Array konvertieren
            int[] dimensions = (parsedDimensions.Count > 0) ? new int[parsedDimensions.Count] : null;
            // Both branches above add at least one entry, so the array is created and each entry
            // is unboxed back to int in group order.
            for (int i = 0; i < parsedDimensions.Count; i++)
            {
                dimensions[i] = (int)parsedDimensions[i];
            }

            // Any earlier returnType is replaced by a new ParsedReturnType carrying these ranks.
            this.returnType = new ParsedReturnType();
            this.returnType.SetArrayDimensions(dimensions);
        }
    }
}
