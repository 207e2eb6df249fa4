/*
 * Represents one parsed indexer declaration and reads its tokens from the shared compilation unit.
 * The constructors store the parent type, modifiers, attributes and return type. The second
 * constructor also records an explicit interface type and the identifiers the member implements.
 * ParseIndexer consumes an optional Keyword0, then the parameter list between Punctuation4 and
 * Punctuation5, and fixes the declaration and serialized regions. Next it picks the body form:
 * Operator10 followed by Operator12 sends parsing to UpdateIdentifiers, which builds a getter from
 * a single expression; anything else is an accessor block handed to the parent's Accessors.
 * PrepareAnalysis repeats only that body dispatch, passing true to Accessors.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
  internal sealed class PropertyIndexer : IndexerPropertyBase
  {
    /// <summary>
    /// Holds the value returned by Accessors, or 1 after an expression body has been parsed.
    /// </summary>
    private int result;
    public PropertyIndexer(ICompilationUnit compilationUnit, IRegion modifierRegion, IType parentType,
      AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion methodStart,
      IReturnType returnType)
    {
      // RegionStore starts as the modifier region. ParseIndexer later moves its end to the close
      // of the body.
      RegionStore = modifierRegion;
      this.parentType = parentType;

      CompilationUnitStore = compilationUnit;
      ProjectFileStore = compilationUnit.ProjectFile;
      if (parentType != null)
      {
        if (parentType is InterfaceDeclaration)
        {
          interfaceContentFlag = true;
        }
      }
      // The stored name ends in ".this", for example "N.C.this", whereas ReflectionName uses
      // ".Item".
      FullyQualifiedNameStore = parentType.FullyQualifiedName + ".this";
      this.modifiers = modifiers;
      ModifiersRegionStore = methodStart;
      this.attributeSections = attributes;

      if (this.attributeSections != null)
      {
        // Attribute sections are given this indexer as their parent.
        this.attributeSections.SetParent(this);
      }

      ReturnTypeStore = returnType;
    }

    public PropertyIndexer(ICompilationUnit compilationUnit, IRegion modifierRegion, IType parentType,
      AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion methodStart, IReturnType returnType, IdentifierCollection implementsIdentifiers, IReturnType explicitInterfaceName)
    {
      RegionStore = modifierRegion;
      this.parentType = parentType;

      CompilationUnitStore = compilationUnit;
      ProjectFileStore = compilationUnit.ProjectFile;
      if (parentType != null)
      {
        if (parentType is InterfaceDeclaration)
        {
          interfaceContentFlag = true;
        }
      }
      FullyQualifiedNameStore = parentType.FullyQualifiedName + ".this";
      this.modifiers = modifiers;
      ModifiersRegionStore = methodStart;
      this.attributeSections = attributes;

      if (this.attributeSections != null)
      {
        this.attributeSections.SetParent(this);
      }

      ReturnTypeStore = returnType;
      ExplicitInterfaceTypeStore = explicitInterfaceName;
      // Runs only in this overload, because only explicit or implementing declarations supply
      // identifiers.
      ApplyDeclarationIdentifiers(this, implementsIdentifiers);
    }

    internal void ParseIndexer()
    {
      // When Keyword0 is present, the declaration region starts at that token. Its end is then
      // updated from the token that follows it.
      if (CompilationUnitStore.NextToken.Equals(Token2.Keyword0))
      {
        if (DeclarationRegionStore == null)
        {
          DeclarationRegionStore = CompilationUnitStore.NextToken.Region.Clone();
        }
        bool moveNext = CompilationUnitStore.Step(Token2.Keyword0);
        CompilationUnitStore.NextToken.UpdateEndOfRegion(DeclarationRegionStore);
      }
      bool openedParameters = CompilationUnitStore.Step(Token2.Punctuation4);
      Parameters = CompilationUnitStore.ParameterList(this);
      // Without Keyword0, the declaration region starts from a clone of RegionStore. Its end is
      // set at the token just before Punctuation5 is stepped.
      if (DeclarationRegionStore == null)
      {
        DeclarationRegionStore = RegionStore.Clone();
        CompilationUnitStore.NextToken.UpdateEndOfRegion(DeclarationRegionStore);
      }
      bool closedParameters = CompilationUnitStore.Step(Token2.Punctuation5);

      // The serialized region begins at the body's first token. On the accessor path its end is
      // overwritten below.
      SerializedRegion = CompilationUnitStore.NextToken.Region;

      SavePreprocessingState(CompilationUnitStore);

      // A two-token lookahead spots the expression-body form. The early return skips the accessor
      // block and the region end updates that follow.
      if (CompilationUnitStore.NextToken.Equals(Token2.Operator10))
      {
        if (CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
        {
          UpdateIdentifiers();
          return;
        }
      }
      bool openedAccessors = CompilationUnitStore.Step(Token2.Punctuation0);

      // Accessors are parsed only when the parent implements IClassInterface. For other parents,
      // only the opening and closing tokens are stepped.
      if (parentType is IClassInterface)
      {
        result = ((IClassInterface)parentType).Accessors(this);
      }
      // RegionStore's end is taken before Punctuation1 is stepped, and its end fields are then
      // copied into SerializedRegion.
      CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);
      SerializedRegion.EndLine = RegionStore.EndLine;
      SerializedRegion.EndColumn = RegionStore.EndColumn;
      SerializedRegion.EndOffset = RegionStore.EndOffset;

      bool closedAccessors = CompilationUnitStore.Step(Token2.Punctuation1);
    }

    /// <summary>
    /// Assumes the cursor sits at the start of the body, as it does after the parameter list. It
    /// runs the same dispatch as ParseIndexer but does no region bookkeeping.
    /// </summary>
    internal override void PrepareAnalysis()
    {
      if (CompilationUnitStore.NextToken.Equals(Token2.Operator10))
      {
        if (CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
        {
          UpdateIdentifiers();
          return;
        }
      }
      bool openedAccessors = CompilationUnitStore.Step(Token2.Punctuation0);

      if (parentType is IClassInterface)
      {
        result = ((IClassInterface)parentType).Accessors(this, true);
      }
      bool closedAccessors = CompilationUnitStore.Step(Token2.Punctuation1);
    }

    /// <summary>
    /// Turns an expression body into a getter: a BlockParser holding one ParsedStatement becomes
    /// GetBlock. GetterRegion runs from the first token after the two operators to the end of that
    /// block.
    /// </summary>
    private void UpdateIdentifiers()
    {
      bool steppedOperator = CompilationUnitStore.Step(Token2.Operator10);
      bool steppedSecondOperator = CompilationUnitStore.Step(Token2.Operator12);

      result = 1;

      GetterRegion = CompilationUnitStore.NextToken.Region.Clone();

      BlockParser nameSpace = new BlockParser(this, CompilationUnitStore);
      ParsedStatement exp = new ParsedStatement(this, CompilationUnitStore, null);
      // If Punctuation9 comes straight after the operators, the statement is added with no
      // expressions.
      if (!CompilationUnitStore.NextToken.Equals(Token2.Punctuation9))
      {
        ExpressionNode3 expression1 = new ExpressionNode3(CompilationUnitStore, exp);
        expression1.ParseBlock();
        exp.Expressions.Add(expression1);
      }
      // Both region ends are set from the terminator token before it is stepped past.
      CompilationUnitStore.NextToken.UpdateEndOfRegion(exp.Region);
      CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);

      bool steppedTerminator = CompilationUnitStore.Step(Token2.Punctuation9);

      nameSpace.Statements.Add(exp);

      GetBlock = nameSpace;
      GetterRegion.EndLine = nameSpace.Region.EndLine;
      GetterRegion.EndColumn = nameSpace.Region.EndColumn;
      GetterRegion.EndOffset = nameSpace.Region.EndOffset;
    }
  }
}
