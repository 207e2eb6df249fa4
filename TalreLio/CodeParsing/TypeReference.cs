/*
 * Builds a type reference in place from a compilation unit's tokens: name parts become
 * identifiers, and the reference gets a fully qualified name, an optional nullable flag, generic
 * arguments and array dimensions. The constructors either create a SqlService record or, without a
 * database, set FullNameText directly. The Parse overloads funnel into the four-argument one. It
 * accepts a type keyword or hands identifiers to HandleIdentifier, which calls ParseTypeIdentifier
 * once per dot-separated part. Afterwards it reads the nullable mark, reclassifies the identifiers
 * and reads array dimensions. Parsing overwrites this instance's state, and nested parts after a
 * generic part are moved into a cloned parent.
 */
using System;
using System.Collections;
using System.Text;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
  internal sealed class TypeReference : ReturnTypeBase
  {
    #region Construction

    public TypeReference() : 
      base()
    {
      // With the database on, a record with an empty value is created. Without it, nothing is
      // stored until parsing sets the name.
      if (SqlService.UseDB)
        RecordId = SqlService.CreateRecord(string.Empty);
    }

    public TypeReference(string savedValue) : 
      base()
    {
      // The saved value goes either into a new record or into FullNameText, never both.
      if (SqlService.UseDB)
        RecordId = SqlService.CreateRecord(savedValue);
      else
        FullNameText = savedValue;
    }

    #endregion

    #region Parsing methods

    /// <summary>
    /// parses the compilation unit for a type name
    /// </summary>
    /// <param name="compilationUnit">the compilation unit to parse</param>
    internal void Parse(ICompilationUnit compilationUnit)
    {
      // The default overload parses array dimensions, the nullable mark and generic arguments.
      Parse(compilationUnit, true, true);
    }

    /// <summary>
    /// parses the compilation unit for a type name
    /// </summary>
    /// <param name="compilationUnit">the compilation unit to parse</param>
    /// <param name="parseArrayDimensions">whether array dimensions are parsed after the type</param>
    /// <param name="parseNullable">whether a nullable mark is parsed after the type</param>
    internal void Parse(ICompilationUnit compilationUnit, bool parseArrayDimensions, bool parseNullable)
    {
      Parse(compilationUnit, parseArrayDimensions, parseNullable, true); 
    }

    /// <summary>
    /// parses the compilation unit for a type name
    /// </summary>
    /// <param name="compilationUnit">the compilation unit to parse</param>
    /// <param name="parseArrayDimensions">whether array dimensions are parsed after the type</param>
    /// <param name="parseNullable">whether a nullable mark is parsed after the type</param>
    /// <param name="parseGenericArguments">whether generic arguments are parsed</param>
    internal void Parse(ICompilationUnit compilationUnit, bool parseArrayDimensions, bool parseNullable, bool parseGenericArguments)
    {
      // Captured before any token is consumed, so identifiers made from it start at the type's
      // first token.
      IRegion identifierRegion = compilationUnit.NextToken.Region;
      string currTypeName, fullTypeName;

      int currentTokenFirstLetter = compilationUnit.NextToken.Type;
      // A type 2 token is accepted directly only when the analyzer lists it as a type, and then it
      // gets one DataType identifier. Other type 2 tokens and type 1 tokens go through
      // HandleIdentifier; every other token type throws.
      if (currentTokenFirstLetter == 2) 
      {
        if (compilationUnit.Analyzer.Keywords.IsType((int)compilationUnit.NextToken.Value))
        {
          currTypeName = KeywordNames.GetKeywordText((int)compilationUnit.NextToken.Value);
          fullTypeName = compilationUnit.GetFullTypeName(currTypeName);
          this.FullyQualifiedName = fullTypeName;
          Identifiers.Add(TypeIdentifierFactory.Create(fullTypeName, currTypeName, identifierRegion, IdentifierType.DataType, null));
          compilationUnit.IdentifierOrKeyword();    
        }
        else
        {
          HandleIdentifier(compilationUnit, Identifiers, parseGenericArguments);
        }
      }
      else
      {
        int nextTokenType = compilationUnit.NextToken.Type;
        if (nextTokenType == 1) 
        {
          HandleIdentifier(compilationUnit, Identifiers, parseGenericArguments);
        }
        else
        {
          throw new ParserException("error: type expected", compilationUnit);
        }
      }

      if (parseNullable)
      {
        if (compilationUnit.NextToken.Equals(Token.SeparatorCode12))
        {
          bool gotQuestionMark = compilationUnit.Step(Token.SeparatorCode12);
          NullableFlag = true;
        }
      }

      // All parts are marked Namespace and only the last one Type. For A.B.C, A and B become
      // Namespace and C becomes Type. This overwrites every earlier type, including DataType and
      // Global.
      if (Identifiers != null)
      {
        if (Identifiers.Count > 0)
        {
          Identifiers.SetIdentifierType(IdentifierType.Namespace);
          Identifiers.LastItem.Type = IdentifierType.Type;
        }
      }

      if (parseArrayDimensions)
      {
        ParseArrayDimensions(compilationUnit);
      }
    }

    /// <summary>
    /// Reads consecutive SeparatorCode2 groups and counts each group's dimensions as one plus its
    /// SeparatorCode5 tokens. For example, a group with one comma gives 2, and two groups give a
    /// two-entry list. Bound expressions from all groups go into one shared Sum expression.
    /// </summary>
    internal void ParseArrayDimensions(ICompilationUnit compilationUnit)
    {
      ArrayList arrayDimensions = new ArrayList();
      ExpressionNode2 arrayDimensionExpression = null;

      while (compilationUnit.NextToken.Equals(Token.SeparatorCode2))
      {
        bool gotOpenParenthesis = compilationUnit.Step(Token.SeparatorCode2);
        int dimensions = 1;

        ((VisualBasicParser)compilationUnit).SkipEndOfLines();
        while (!compilationUnit.NextToken.Equals(Token.SeparatorCode3))
        {
          if (compilationUnit.NextToken.Equals(Token.SeparatorCode5))
          {
            dimensions++;
            bool gotComma = compilationUnit.Step(Token.SeparatorCode5);
          }
          else
          {
            if (arrayDimensionExpression == null)
            {
              arrayDimensionExpression = new ExpressionNode2(compilationUnit, null);
              arrayDimensionExpression.ExpressionType = ExpressionType.Sum;
            }

            ExpressionNode2 innerExpression = new ExpressionNode2(compilationUnit, arrayDimensionExpression);
            innerExpression.ParseInitializerElement();
            arrayDimensionExpression.InnerExpressions.Add(innerExpression);
          }
          // The expression after KeywordCode120 is parsed as a further bound and added to the same
          // sum.
          if (compilationUnit.NextToken.Equals(Token.KeywordCode120))
          {
            bool gotTo = compilationUnit.Step(Token.KeywordCode120);
            ExpressionNode2 upperBoundExpression = new ExpressionNode2(compilationUnit, arrayDimensionExpression);
            upperBoundExpression.ParseInitializerElement();

            if (arrayDimensionExpression == null)
            {
              arrayDimensionExpression = new ExpressionNode2(compilationUnit, null);
              arrayDimensionExpression.ExpressionType = ExpressionType.Sum;
            }

            arrayDimensionExpression.InnerExpressions.Add(upperBoundExpression);
            upperBoundExpression = null;
          }
          ((VisualBasicParser)compilationUnit).SkipEndOfLines();
        }
        // set the number of dimensions
        int dimensionIndex = arrayDimensions.Add(dimensions);
        ((VisualBasicParser)compilationUnit).SkipEndOfLines();

        bool gotCloseParenthesis = compilationUnit.Step(Token.SeparatorCode3);
      }

      // With no groups, the dimensions are set to null rather than an empty array.
      int[] temp = arrayDimensions.Count > 0 ? new int[arrayDimensions.Count] : null;
      int p = 0;
      while (p < arrayDimensions.Count)
      {
        temp[p] = (int)arrayDimensions[p];
        p++;
      }

      this.ArgumentListExpression = arrayDimensionExpression;
      this.SetArrayDimensions(temp);
    }

    /// <summary>
    /// The first part is parsed, then one more part for each SeparatorCode4. If the part just read
    /// has generic arguments, this instance is cloned as the parent and its per-part state is
    /// cleared. The next part then becomes a nested type whose ParentType is that clone; otherwise
    /// parts keep accumulating in Identifiers.
    /// </summary>
    private void HandleIdentifier(ICompilationUnit compilationUnit, IdentifierCollection identifierTypes, bool parseGenericArguments)
    {
      try
      {
        // lookup the identifier
        ParseTypeIdentifier(compilationUnit, null, parseGenericArguments);

        while (compilationUnit.NextToken.Equals(Token.SeparatorCode4))
        {
          compilationUnit.Step();
          IReturnType tempTypeIdentifier = null;

          if (this.GenericArguments.Count > 0)
          {
            tempTypeIdentifier = (IReturnType)this.Clone();
            FullyQualifiedName = string.Empty;
            ArrayDimensions = null;
            PointerLevel = 0;
            ParentType = tempTypeIdentifier;

            Identifiers = new IdentifierCollection();
            this.GenericArguments = new ReturnTypeCollection();
            NullableFlag = false;
            GenericPosition = -1;
          }

          ParseTypeIdentifier(compilationUnit, tempTypeIdentifier, parseGenericArguments);
        }
      }
      catch (OutOfMemoryException)
      {
        throw;
      }
      catch (Exception ex)
      {
        ((VisualBasicParser)compilationUnit).GetExceptionService().LogExceptionHandler(ex);
        throw new ParserException(string.Format(CultureInfo.InvariantCulture, "error: invalid type '{0}'", Token.GetTypeName(compilationUnit.NextToken.Type)), compilationUnit);
      }
    }

    /// <summary>
    /// The prefix is the parent's qualified name when a parent is given, otherwise the name
    /// resolved so far, followed by a dot when it is non-empty.
    /// </summary>
    private void ParseTypeIdentifier(ICompilationUnit compilationUnit, IReturnType parentIdentifier, bool parseGenericArguments)
    {
      string currentNamespaceName = this.ResolveFullName();
      StringBuilder parentIdentifierSB = new StringBuilder();

      if (parentIdentifier != null)
        parentIdentifierSB.Append(parentIdentifier.FullyQualifiedName);
      else if (currentNamespaceName != null)
      {
        if (currentNamespaceName.Length > 0)
          parentIdentifierSB.Append(currentNamespaceName);
      }

      if (parentIdentifierSB != null)
      {
        if (parentIdentifierSB.Length > 0)
          parentIdentifierSB.Append(".");
      }

      string identifier = string.Empty;

      int nextTokenType = compilationUnit.NextToken.Type;
      if (nextTokenType == 2)
      {
        identifier = KeywordNames.GetKeywordText((int)compilationUnit.NextToken.Value);
      }
      else
      {
        // The global token counts only when SeparatorCode4 follows it. Then both tokens are
        // consumed and recorded as one Global identifier with empty names.
        if (compilationUnit.NextToken.Equals(Token.GlobalIdentifier))
        {
          if (compilationUnit.LookUpToken(1).Equals(Token.SeparatorCode4))
          {
            Identifiers.Add(TypeIdentifierFactory.Create(string.Empty, string.Empty, compilationUnit.NextToken.Region, IdentifierType.Global, null));
            bool gotToken = compilationUnit.Step(Token.GlobalIdentifier);
            bool gotDot = compilationUnit.Step(Token.SeparatorCode4);
          }
        }

        identifier = compilationUnit.NextToken.Value.ToString();
      }

      StringBuilder currentFullyQualifiedName = parentIdentifierSB.Append(identifier);
      // The identifier's qualified name is prefix plus part: prefix N.A and part B give N.A.B.
      ITypeIdentifier identifierItem = TypeIdentifierFactory.Create(parentIdentifierSB.ToString(), identifier, compilationUnit.NextToken.Region, IdentifierType.Namespace, null);
      Identifiers.Add(identifierItem);

      compilationUnit.IdentifierOrKeyword();

      // ParentType still holds its value from before this call. A part nested under a generic
      // parent keeps just its own name; otherwise the name resolved so far is prefixed.
      if (this.ParentType != null)
        this.FullyQualifiedName = identifier;
      else if (currentNamespaceName != null)
      {
        if (currentNamespaceName.Length > 0)
          this.FullyQualifiedName = currentNamespaceName + "." + identifier;
        else
          this.FullyQualifiedName = identifier;
      }
      else
      {
        this.FullyQualifiedName = identifier;
      }

      ArrayDimensions = null;
      PointerLevel = 0;
      // ParentType is replaced by the argument, which is null for parts outside a generic parent.
      ParentType = parentIdentifier;

      if (parseGenericArguments)
      {
        // type has generic arguments
        if (compilationUnit.NextToken.Equals(Token.SeparatorCode2))
        {
          // Generic arguments need SeparatorCode2 followed by KeywordCode136, which keeps array
          // groups, also opened by SeparatorCode2, for ParseArrayDimensions.
          if (compilationUnit.LookUpToken(1).Equals(Token.KeywordCode136))
          {
            compilationUnit.ParseGenericArguments(this.GenericArguments);
            // This is the same StringBuilder as parentIdentifierSB, so the suffix also reaches the
            // identifier's qualified name below. One argument turns N.List into N.List`1.
            currentFullyQualifiedName.Append("`" + this.GenericArguments.Count);
            this.FullyQualifiedName = this.ResolveFullName() + "`" + this.GenericArguments.Count;

            identifierItem.FullyQualifiedName = parentIdentifierSB.ToString();
            identifierItem.Type = IdentifierType.Type;
          }
        }
      }
    }

    #endregion
  }
}
