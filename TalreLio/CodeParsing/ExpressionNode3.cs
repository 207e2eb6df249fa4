/*
 * Builds expression nodes for a recursive-descent parser. Each Parse method sets ExpressionKind,
 * reads tokens from the CompilationUnit cursor through NextToken, LookUpToken and Step, and adds
 * ExpressionNode3 children to InnerExpressions. Lists of arguments, type arguments, indices and
 * tuple elements are parsed as loops separated by Punctuation7 tokens. Many methods end with
 * UpdateEndOfRegion on CurrentToken, which stretches SourceRegion to the last consumed token. The
 * class reports case-insensitive comparison, and Clone copies the kind, region, identifiers, inner
 * expressions and return type into a new node whose parent is the original.
 */
using System;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio;
namespace CodeParsing {internal  sealed partial class ExpressionNode3: ExpressionBase{public ExpressionNode3(TalreLio.CodeObjectModel.Reflection.ICompilationUnit unit,object parent){CompilationUnit=unit;ParentObject=parent;SourceRegion=unit.NextToken==null?null:unit.NextToken.Region;}protected internal  override bool IsCaseInsensitive(){return true;}public override object Clone(){var copy=new ExpressionNode3(CompilationUnit,this);copy.ExpressionType=ExpressionKind;copy.Region=SourceRegion.Clone();copy.Identifiers.AddRange((IdentifierCollection)Identifiers.Clone());copy.InnerExpressions.AddRange(InnerExpressions);copy.ReturnType=ReturnTypeRef;return copy;}
#region ParseDeclarationList

/// <summary>
/// Steps over no opening token. If NextToken is already Punctuation3, the list stays empty;
/// otherwise one argument is parsed, and one more after each Punctuation7. For example, a , b , c
/// followed by Punctuation3 gives three Argument children.
/// </summary>
internal   void ParseDeclarationList() {



    ExpressionKind=ExpressionType.ArgumentList;
    // The region starts at the first token of the list, so the end update below can stretch it
    // over the arguments.
    SourceRegion=CompilationUnit.NextToken.Region;

    if (!CompilationUnit.NextToken.Equals(Token2.Punctuation3))
    {
        ExpressionNode3 firstArgument=new ExpressionNode3(CompilationUnit,this);
        firstArgument.ParseParameter();
        InnerExpressions.Add(firstArgument);

        while (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
        {
            bool skippedComma=CompilationUnit.Step(Token2.Punctuation7 );

            ExpressionNode3 nextArgument=new ExpressionNode3(CompilationUnit,this);
            nextArgument.ParseParameter();
            InnerExpressions.Add(nextArgument);
        }
    }



    // The end is taken from the last token the arguments consumed, before the closing Punctuation3
    // is stepped over.
    CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);

    bool skippedClose=CompilationUnit.Step(Token2.Punctuation3 );
}
#endregion

#region ParseParameter

/// <summary>
/// Parses one argument in three stages: an optional name, then an optional Keyword57 or Keyword58
/// modifier, then a value expression through ParseBlock. Modifier flags are OR-ed into
/// ParameterModifierValue.
/// </summary>
internal   void ParseParameter() {



    ExpressionKind=ExpressionType.Argument;

    int firstTokenType=CompilationUnit.NextToken.Type;
    // A type-1 token can also begin an ordinary value, so it is taken as a name only when
    // LookUpToken(1) shows Punctuation8 after it.
    if (firstTokenType == 1)
    {
        if (CompilationUnit.LookUpToken(1).Equals(Token2.Punctuation8))
        {
            ExpressionKind=ExpressionType.NamedArgument;
            ParseIdentifier(null,IdentifierType.NamedArgument);

            bool skippedSeparator=CompilationUnit.Step(Token2.Punctuation8 );

        }
    }

    if (CompilationUnit.NextToken.Equals(Token2.Keyword57))
    {
        ParameterModifierValue|=ParameterModifier.Ref;
        bool skippedRef=CompilationUnit.Step(Token2.Keyword57 );
    }
    else     if (CompilationUnit.NextToken.Equals(Token2.Keyword58))
    {
        ParameterModifierValue|=ParameterModifier.Out;
        bool skippedOut=CompilationUnit.Step(Token2.Keyword58 );

        // After Keyword58, an Operator2 token ends the argument with no value: the region is
        // closed and no child is added.
        if (CompilationUnit.NextToken.Equals(Token2.Operator2))
        {
            bool skippedOperator=CompilationUnit.Step(Token2.Operator2 );
            CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
            return;
        }
        // The start token is saved so that the later SetStartToken call can rewind the cursor if
        // the trial type parse does not lead to a declaration.
        IToken startToken=CompilationUnit.NextToken;
        CompilationUnit.SetStartToken(startToken);


        ReturnTypeParser typeParser=new ReturnTypeParser();

        // A successful TryParseType followed by a type-1 token makes the argument an inline
        // variable declaration, parsed by VariableDeclaration3 from the same type parser.
        if (typeParser.TryParseType(CompilationUnit))
        {

            int nextTokenType=CompilationUnit.NextToken.Type;
            if (nextTokenType == 1)
            {
                IStatement enclosingStatement=GetEnclosingStatement();
                IRoutine routine=ParentMember as IRoutine;

                VariableDeclaration3 declaration=new VariableDeclaration3(CompilationUnit,ParentMember,typeParser,enclosingStatement);
                declaration.ParseDeclaration();

                // The declaration is registered with the enclosing statement if there is one,
                // otherwise with ParentMember when it is an IRoutine; with neither, it is parsed
                // but registered nowhere.
                if (enclosingStatement !=null)
                {
                    enclosingStatement.Variables.Add(declaration);
                }
                else if (routine !=null)
                {
                    routine.Variables.Add(declaration);
                }

                CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
                return;
            }
        }
        // Rewinds so that ParseBlock below reads the tokens from startToken again as an ordinary
        // expression.
        CompilationUnit.SetStartToken(startToken);
    }

    // Every path not returned above ends here. For a named argument, the name sits in Identifiers
    // and the value in this Expression child.
    ExpressionNode3 value=new ExpressionNode3(CompilationUnit,this);

    value.ParseBlock();
    InnerExpressions.Add(value);


    CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
}
#endregion

#region ParseList

/// <summary>
/// Steps over Operator11, then parses type arguments with ParseReturnType until NextToken is
/// Operator12. A Punctuation7 between them is stepped over only when present.
/// </summary>
internal   void ParseList() {



    bool skippedOpen=CompilationUnit.Step(Token2.Operator11 );
    ExpressionKind=ExpressionType.TypeArgumentList;

    // The region starts after Operator11 and is closed before Operator12 is stepped over.
    SourceRegion=CompilationUnit.NextToken.Region;

    IToken nextToken=CompilationUnit.NextToken;
    while(!nextToken.Equals(Token2.Operator12))
    {
        ExpressionNode3 typeArgument=new ExpressionNode3(CompilationUnit,this);
        typeArgument.ParseReturnType();

        InnerExpressions.Add(typeArgument);
        if (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
        {
            bool skippedComma=CompilationUnit.Step(Token2.Punctuation7 );
        }

        nextToken=CompilationUnit.NextToken;
    }

    CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);





    bool skippedClose=CompilationUnit.Step(Token2.Operator12 );
}
#endregion

#region ParseReturnType

/// <summary>
/// Parses a full type name with ReturnTypeParser, which accepts two extra true flags here, and
/// keeps that parser as ReturnTypeRef. Its identifiers are given this node as parent, all are
/// marked TypeReference, and they are added to Identifiers.
/// </summary>
internal   void ParseReturnType() {



    ExpressionKind=ExpressionType.TypeArgument;

    IToken startToken=CompilationUnit.NextToken;
    IReturnType returnType=new ReturnTypeParser();
    ((ReturnTypeParser)returnType).ParseTypeName(CompilationUnit,true,true);

    ReturnTypeRef=returnType;
    IdentifierCollection identifiers=returnType.GetAllIdentifiers();

    identifiers.SetIdentifierParent(this);
    identifiers.SetIdentifierType(IdentifierType.TypeReference);
    // The |= keeps TypeReference and adds TypeName to the last identifier only. For a three-part
    // name, only the third part gets both flags.
    identifiers.LastItem.Type|=IdentifierType.TypeName;

    Identifiers.AddRange(identifiers);

    CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
}
#endregion

/// <summary>
/// Steps over ContextualGlobal and then Operator35, and lets ParsePrimary2 parse the rest into this
/// same node rather than into a child.
/// </summary>
private   void ParseHeader() {



    ExpressionKind=ExpressionType.GlobalAccess;

    bool skippedGlobal=CompilationUnit.Step(Token2.ContextualGlobal );
    bool skippedQualifier=CompilationUnit.Step(Token2.Operator35 );

    ParsePrimary2();

}

#region ParseSequence

/// <summary>
/// Works like ParseDeclarationList but with no empty check, closing step or region update, so at
/// least one Argument child is always parsed.
/// </summary>
internal   void ParseSequence() {



    ExpressionKind=ExpressionType.ArgumentList;

    ExpressionNode3 firstArgument=new ExpressionNode3(CompilationUnit,this);
    firstArgument.ParseParameter();

    InnerExpressions.Add(firstArgument);

    while (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
    {
        bool skippedComma=CompilationUnit.Step(Token2.Punctuation7 );

            ExpressionNode3 nextArgument=new ExpressionNode3(CompilationUnit,this);

            nextArgument.ParseParameter();

             InnerExpressions.Add(nextArgument);
    }
}
#endregion

#region ParseBracketedList

/// <summary>
/// The target is either an index list between Punctuation4 and Punctuation5, which may be empty, or
/// an identifier reference. An optional Operator10 then introduces the value.
/// </summary>
internal   void ParseBracketedList() {



    ExpressionKind=ExpressionType.MemberInitializer;

    if (CompilationUnit.NextToken.Equals(Token2.Punctuation4))
    {
           bool skippedOpen=CompilationUnit.Step(Token2.Punctuation4 );

           if (!CompilationUnit.NextToken.Equals(Token2.Punctuation5))
           {
               ExpressionNode3 firstIndex=new ExpressionNode3(CompilationUnit,this);
               firstIndex.ParseParameter();
               InnerExpressions.Add(firstIndex);

               while (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
               {
                   bool skippedComma=CompilationUnit.Step(Token2.Punctuation7 );
                   ExpressionNode3 nextIndex=new ExpressionNode3(CompilationUnit,this);
                   nextIndex.ParseParameter();
                   InnerExpressions.Add(nextIndex);
                }
           }

           bool skippedClose=CompilationUnit.Step(Token2.Punctuation5 );
    }
    else     ParseIdentifier(null,IdentifierType.Reference);

    if (CompilationUnit.NextToken.Equals(Token2.Operator10))
    {
        bool skippedAssign=CompilationUnit.Step(Token2.Operator10 );
        bool hasOperator=false;
        // After Operator10, Operator12 followed by Punctuation0 makes the value a block for
        // BlockParser, bounded by the parent block's region or else this node's region. The method
        // returns without adding a child.
        if (CompilationUnit.NextToken.Equals(Token2.Operator12))
        {
            bool skippedOperator=CompilationUnit.Step(Token2.Operator12 );
            hasOperator=true;
        }
        if (hasOperator)
        {
            if (CompilationUnit.NextToken.Equals(Token2.Punctuation0))
            {
                BlockParser blockParser=new BlockParser(ParentMember,CompilationUnit);


                blockParser.ParseBlock(ParentBlock !=null ? ParentBlock.Region : SourceRegion );
                return;
            }
        }

    // Every other case, including Operator12 with no Punctuation0 after it, parses the value as an
    // Expression child.
    ExpressionNode3 value=new ExpressionNode3(CompilationUnit,this);

           value.ParseBlock();

           InnerExpressions.Add(value);
    }

}
#endregion

#region ParseBlock

/// <summary>
/// The primary is parsed into a child, and ParseUnaryExpression then continues on this node. The
/// region is extended after each stage so it covers what both consumed.
/// </summary>
internal   void ParseBlock() {



    ExpressionKind=ExpressionType.Expression;



    ExpressionNode3 primary=new ExpressionNode3(CompilationUnit,this);
    primary.ParsePrimary();
    InnerExpressions.Add(primary);

    CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);

    ParseUnaryExpression();

    CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
}
#endregion

#region ParseQualified

/// <summary>
/// A type-1 token followed by Operator11 may begin a generic name. A TypeArgumentList child is
/// parsed by ParseList only when TryParseTypeArguments, with a cursor index starting at 0, returns
/// true; otherwise Operator11 is left unconsumed.
/// </summary>
internal   void ParseQualified() {



    ExpressionKind=ExpressionType.SimpleName;






    int nextTokenType=CompilationUnit.NextToken.Type;
    if ((nextTokenType == 1) && CompilationUnit.LookUpToken(1).Equals(Token2.Operator11))
    {
        ParseIdentifier(null,IdentifierType.Undefined);
        int typeArgumentIndex=0;
        if (TryParseTypeArguments(CompilationUnit,ref typeArgumentIndex))
        {
            ExpressionNode3 typeArguments=new ExpressionNode3(CompilationUnit,this);
            typeArguments.ParseList();
            InnerExpressions.Add(typeArguments);
        }
    }
    else
        ParseIdentifier(null,IdentifierType.Undefined);

}
#endregion

/// <summary>
/// Parses a type name as a TypeName node. Only DeclarationIdentifiers are given this node as
/// parent, but every identifier from GetAllIdentifiers is added to Identifiers.
/// </summary>
internal   void ParseIdentifierDeclaration() {



    ExpressionKind=ExpressionType.TypeName;

    IReturnType returnType=new ReturnTypeParser();
    ((ReturnTypeParser) returnType).ParseTypeName(CompilationUnit);



    returnType.DeclarationIdentifiers.SetIdentifierParent(this);


    IdentifierCollection identifiers=returnType.GetAllIdentifiers();
    Identifiers.AddRange(identifiers);

}

#region ParseConditional

/// <summary>
/// The node starts as Parenthesized and switches to TupleLiteral once a comma-separated second element is
/// parsed. A single element therefore stays Parenthesized.
/// </summary>
internal   void ParseConditional() {



    ExpressionKind=ExpressionType.Parenthesized;

    bool skippedOpen=CompilationUnit.Step(Token2.Punctuation2 );

    ExpressionNode3 firstElement=new ExpressionNode3(CompilationUnit,this);
    firstElement.ParseBlock();
    InnerExpressions.Add(firstElement);


    // A Punctuation7 token whose Type is 15 stops the element loop without being consumed, and the
    // closing step below comes next.
    while(CompilationUnit.NextToken.Equals(Token2.Punctuation7))
    {
        int nextTokenType=CompilationUnit.NextToken.Type;
        if (nextTokenType == 15) break;

        bool skippedComma=CompilationUnit.Step(Token2.Punctuation7 );

        ExpressionKind=ExpressionType.TupleLiteral;

        ExpressionNode3 nextElement=new ExpressionNode3(CompilationUnit,this);
        nextElement.ParseBlock();
        InnerExpressions.Add(nextElement);
    }

    bool skippedClose=CompilationUnit.Step(Token2.Punctuation3 );
}
#endregion

#region ParseAccessor

/// <summary>
/// After Keyword0, dispatches on the next token: Punctuation6 to ParseIdentifierAccess,
/// Punctuation2 to ParseNewExpression, Punctuation4 to ParseElementAccess. Any other token leaves a
/// bare ThisAccess node, and only the Punctuation6 path extends the region here.
/// </summary>
internal   void ParseAccessor() {



    ExpressionKind=ExpressionType.ThisAccess;

    bool skippedKeyword=CompilationUnit.Step(Token2.Keyword0 );

    IToken nextToken=CompilationUnit.NextToken;

    if (nextToken.Equals(Token2.Punctuation6))
    {
         ParseIdentifierAccess();
         CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
         return;
    }

    if (nextToken.Equals(Token2.Punctuation2))
    {
         ParseNewExpression();
         return;
    }

    if (nextToken.Equals(Token2.Punctuation4))
    {
         ParseElementAccess();
    }
}
#endregion

#region ParseConversion

/// <summary>
/// Steps over Keyword21, then reads a type name between Punctuation2 and Punctuation3. The type's
/// identifiers go into Identifiers, and no child expression is created.
/// </summary>
internal   void ParseConversion() {



    ExpressionKind=ExpressionType.DefaultValueAccess;

    bool skippedKeyword=CompilationUnit.Step(Token2.Keyword21 );

    bool skippedOpen=CompilationUnit.Step(Token2.Punctuation2 );
    IReturnType returnType=new ReturnTypeParser();
    ((ReturnTypeParser) returnType).ParseTypeName(CompilationUnit);
    returnType.DeclarationIdentifiers.SetIdentifierParent(this);

    IdentifierCollection identifiers=returnType.GetAllIdentifiers();
    Identifiers.AddRange(identifiers);

    bool skippedClose=CompilationUnit.Step(Token2.Punctuation3 );
}
#endregion

#region ParseIndexerAccessor

/// <summary>
/// Uses the same dispatch as ParseAccessor but after Keyword1 and with kind BaseAccess. Its
/// Punctuation6 path returns without extending the region.
/// </summary>
internal   void ParseIndexerAccessor() {



    ExpressionKind=ExpressionType.BaseAccess;

    bool skippedKeyword=CompilationUnit.Step(Token2.Keyword1 );

    IToken nextToken=CompilationUnit.NextToken;

    if (nextToken.Equals(Token2.Punctuation6))
    {
         ParseIdentifierAccess();
         return;
    }

    if (nextToken.Equals(Token2.Punctuation2))
    {
         ParseNewExpression();
         return;
    }

    if (nextToken.Equals(Token2.Punctuation4))
    {
         ParseElementAccess();
    }
}
#endregion



 }
}
