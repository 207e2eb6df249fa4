/*
 * Parses keyword-led expressions into this node: object and array creation, anonymous methods, and
 * forms that wrap a type name or an inner block between tokens. Each method reads the shared token
 * stream through CompilationUnit (NextToken, LookUpToken, Step) and sets ExpressionKind. It then
 * either adds child ExpressionNode3 nodes to InnerExpressions or parses a type with
 * ReturnTypeParser. Type identifiers are copied into this node's Identifiers, with this node set
 * as their parent. Creation and anonymous methods finish with ParsePostfixChain, so trailing
 * postfix forms join the same node.
 */
namespace CodeParsing
{
    using System;
    using System.Collections.Generic;
    using TalreLio.CodeObjectModel.Reflection;

    internal sealed partial class ExpressionNode3 : ExpressionBase
    {
        internal void ParseCreation()
        {
            // Set first and replaced by ArrayCreation only in the Punctuation4 branch below.
            ExpressionKind = ExpressionType.Creation;
            // The leading Keyword4 is optional, so parsing also succeeds when the stream is
            // already past it.
            if (CompilationUnit.NextToken.Equals(Token2.Keyword4))
            {
                bool tokenIsLastToken = CompilationUnit.Step(Token2.Keyword4);
            }
            bool returnTypeIsKnow = false;
            // A type name is read here only when the next token is none of Punctuation4,
            // Punctuation2 or Punctuation0. For example, when Punctuation2 comes straight after,
            // this block is skipped.
            if(!CompilationUnit.NextToken.Equals(Token2.Punctuation4))
            {
                if(!CompilationUnit.NextToken.Equals(Token2.Punctuation2))
                    if(!CompilationUnit.NextToken.Equals(Token2.Punctuation0))
                    {
                        IReturnType returnType2 = new ReturnTypeParser();
                        ((ReturnTypeParser)returnType2).ParseTypeName(CompilationUnit,false,true);
                        returnTypeIsKnow = true;
                        ReturnTypeRef = returnType2;
                        // Copying the type's identifiers into this node lets identifier walks over
                        // the expression reach the names used in the type.
                        returnType2.DeclarationIdentifiers.SetIdentifierParent(this);
                        IdentifierCollection ids = returnType2.GetAllIdentifiers();
                        this.Identifiers.AddRange(ids);
                    }
            }

            // Fallback when no type was read and Punctuation2 follows: ParseTypeName runs with its
            // default arguments and only ReturnTypeRef is set, so no identifiers are copied.
            if (!returnTypeIsKnow)
            {
                if (CompilationUnit.NextToken.Equals(Token2.Punctuation2))
                {
                    IReturnType returnType1 = new ReturnTypeParser();
                    ((ReturnTypeParser)returnType1).ParseTypeName(CompilationUnit);
                    ReturnTypeRef = returnType1;
                }
            }

            // The next token picks one of three shapes; any other token ends parsing with a
            // ParserException.
            if (CompilationUnit.NextToken.Equals(Token2.Punctuation2))
            {
                bool tokenIsLastToken = CompilationUnit.Step(Token2.Punctuation2);

                // Children share CompilationUnit, so each one advances the same stream. The
                // declaration list is added before the optional argument list, keeping source
                // order in InnerExpressions.
                ExpressionNode3 expression1 = new ExpressionNode3(CompilationUnit, this);
                expression1.ParseDeclarationList();
                this.InnerExpressions.Add(expression1);

                if (CompilationUnit.NextToken.Equals(Token2.Punctuation0))
                {
                    ExpressionNode3 expression2 = new ExpressionNode3(CompilationUnit, this);
                    expression2.ParseArgumentList();
                    this.InnerExpressions.Add(expression2);
                }
            } else if (CompilationUnit.NextToken.Equals(Token2.Punctuation4))
            {
                ExpressionKind = ExpressionType.ArrayCreation;
                
                // The initializer child consumes the Punctuation4 part, and its ReturnType
                // supplies the array dimensions.
                ExpressionNode3 arrayDimsExpression = new ExpressionNode3(CompilationUnit, this);
                arrayDimsExpression.ParseArrayInitializer();
                this.InnerExpressions.Add(arrayDimsExpression);                                 
                
                // When Punctuation4 came straight after the keyword, no type was parsed, so an
                // empty ReturnTypeParser is created to hold the dimensions.
                if (ReturnTypeRef == null)
                {
                    ReturnTypeRef = new ReturnTypeParser();
                }
                ReturnTypeRef.SetArrayDimensions(arrayDimsExpression.ReturnType.GetArrayDimensions());
            } else if (CompilationUnit.NextToken.Equals(Token2.Punctuation0))
            {
                ExpressionNode3 expression2 = new ExpressionNode3(CompilationUnit, this);
                expression2.ParseArgumentList();
                this.InnerExpressions.Add(expression2);
            } else
            {
                throw new ParserException("error: '(' or '[' expected", CompilationUnit);
            }

            // Runs after every branch that does not throw.
            ParsePostfixChain();
        }

        internal void ParseAnonymousMethod()
        {
            if (CompilationUnit.NextToken.Equals(Token2.ContextualAsync))
            {
                bool tokenIsLastToken = CompilationUnit.Step(Token2.ContextualAsync);
            } 
            
            ExpressionKind = ExpressionType.AnonymousMethod;
            
            // mbr is the direct parent. mbr2 walks up through nested anonymous methods to the
            // nearest member that is not one. For example, a lambda inside a lambda inside method
            // M gets mbr2 = M. The loop stops on null, so mbr2 can be null.
            IMember mbr = ParentMember;
            
            IMember mbr2 = mbr;
            while (mbr2 is IAnonymousMethod)
            {
                mbr2 = ((IAnonymousMethod)mbr2).ParentMember;
            }
            
            // The new declaration receives the outer member, the enclosing statement, this node,
            // and the direct parent when that parent is itself anonymous (otherwise null).
            AnonymousMethodRef = new MethodDeclaration4(CompilationUnit, mbr2, GetEnclosingStatement(), this, mbr as IAnonymousMethod);
            ((MethodDeclaration4) AnonymousMethodRef).ParseMethod();

            // Every nested anonymous method is registered flat in the outer member's list. Index
            // is the count before adding, so the third one registered gets 2. If mbr2 or its list
            // is null, Index is not assigned here.
            if (mbr2 != null)
            {
                if (mbr2.AnonymousMethods != null)
                {
                    AnonymousMethodRef.Index = mbr2.AnonymousMethods.Count;
                    mbr2.AnonymousMethods.Add(AnonymousMethodRef);
                }
            }
            
            ParsePostfixChain();
        }

        internal void ParseUnaryPrefix()
        {
            // Step() with no argument consumes the current token whatever it is. The rest is
            // parsed as a single block child, and no postfix chain follows.
            ExpressionKind = ExpressionType.Throw;
            CompilationUnit.Step();
            ExpressionNode3 expression = new ExpressionNode3(CompilationUnit, this);
            expression.ParseBlock();
            this.InnerExpressions.Add(expression);
        }

        internal void ParseCastType()
        {
            // Steps Keyword6 and Punctuation2, then the type name, then Punctuation3, in that
            // order.
            ExpressionKind = ExpressionType.Sizeof;
            bool tokenIsLastToken18 = CompilationUnit.Step(Token2.Keyword6);
            bool tokenIsLastToken19 = CompilationUnit.Step(Token2.Punctuation2);
            IReturnType returnType3 = new ReturnTypeParser();
            ((ReturnTypeParser)returnType3).ParseTypeName(CompilationUnit);
            returnType3.DeclarationIdentifiers.SetIdentifierParent(this);
            IdentifierCollection ids2 = returnType3.GetAllIdentifiers();
            this.Identifiers.AddRange(ids2);
            bool tokenIsLastToken20 = CompilationUnit.Step(Token2.Punctuation3);
        }

        internal void ParseIsExpression()
        {           
            // Same sequence as the Sizeof form above, starting with Keyword5.
            ExpressionKind = ExpressionType.Typeof;
            bool tokenIsLastToken21 = CompilationUnit.Step(Token2.Keyword5);
            bool tokenIsLastToken22 = CompilationUnit.Step(Token2.Punctuation2);
            IReturnType returnType4 = new ReturnTypeParser();
            ((ReturnTypeParser)returnType4).ParseTypeName(CompilationUnit);
            returnType4.DeclarationIdentifiers.SetIdentifierParent(this);
            IdentifierCollection ids3 = returnType4.GetAllIdentifiers();
            this.Identifiers.AddRange(ids3);
            bool tokenIsLastToken23 = CompilationUnit.Step(Token2.Punctuation3);
        }

        internal void ParseQualifiedType()
        {
            ExpressionKind = ExpressionType.Nameof;
            bool tokenIsLastToken24 = CompilationUnit.Step(1);
            bool tokenIsLastToken25 = CompilationUnit.Step(Token2.Punctuation2);
            
            // Keyword0 or Keyword1 is skipped together with the following Punctuation6 only when
            // both are present. A lone keyword is left for ParseTypeName.
            if (CompilationUnit.NextToken.Equals(Token2.Keyword0))
            {
                if (CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation6))
                {
                    bool i = CompilationUnit.Step(Token2.Keyword0);
                    bool j = CompilationUnit.Step(Token2.Punctuation6);
                }
            } else if (CompilationUnit.NextToken.Equals(Token2.Keyword1))
            {
                if (CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation6))
                {
                    bool i = CompilationUnit.Step(Token2.Keyword1);
                    bool j = CompilationUnit.Step(Token2.Punctuation6);
                }
            }
            
            IReturnType returnType4 = new ReturnTypeParser();
            ((ReturnTypeParser)returnType4).ParseTypeName(CompilationUnit);
            returnType4.DeclarationIdentifiers.SetIdentifierParent(this);
            IdentifierCollection ids3 = returnType4.GetAllIdentifiers();
            this.Identifiers.AddRange(ids3);
            // Closes the form after the type name, matching the Punctuation2 stepped past at the
            // start.
            bool tokenIsLastToken31 = CompilationUnit.Step(Token2.Punctuation3);
        }

        internal void ParseCheckedExpression()
        {            
            bool tokenIsLastToken32 = CompilationUnit.Step(Token2.Keyword28);
            
            bool tokenIsLastToken33 = CompilationUnit.Step(Token2.Punctuation2);
            
            // The inner content is parsed into this node itself, not into a child expression as in
            // ParseUnaryPrefix; the kind is set after it, since ParseBlock sets its own.
            ParseBlock();
            ExpressionKind = ExpressionType.Checked;
            
            // Must match the Punctuation2 stepped past before ParseBlock.
            bool tokenIsLastToken34 = CompilationUnit.Step(Token2.Punctuation3);
        }

        internal void ParseUncheckedExpression()
        {
            bool tokenIsLastToken35 = CompilationUnit.Step(Token2.Keyword29);
            bool tokenIsLastToken36 = CompilationUnit.Step(Token2.Punctuation2);
            // As in ParseCheckedExpression, the block is parsed into this node and the kind is set
            // afterwards, because ParseBlock sets its own kind.
            ParseBlock();
            ExpressionKind = ExpressionType.Unchecked;
            bool tokenIsLastToken37 = CompilationUnit.Step(Token2.Punctuation3);
        }
    }
}
