/*
 * Parses constant declarations into field objects attached to their owning type. The constructor
 * records the owner, anchors the region at the next token, flags interface content when the owner
 * is an InterfaceDeclaration3 and merges the given modifiers. ParseConstants steps KeywordCode24,
 * parses the first name, then builds one more FieldParser per SeparatorCode5 and parses its name,
 * type and initializer through ParseConstantName.
 */
namespace CodeParsing
{
    using TalreLio.CodeObjectModel;
    using TalreLio.CodeObjectModel.Reflection;
    internal sealed class FieldParser : FieldBase
    {
        public FieldParser(ICompilationUnit unit, IType type, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion)
        {
            parentType = type;
            CompilationUnitStore = unit;
            ProjectFileStore = unit.ProjectFile;
            RegionStore = unit.NextToken.Region;
            if ((object)(type) != null)
            {
                if ((type is InterfaceDeclaration3))
                {
                    interfaceContentFlag = true;
                }
            }
            if ((object)(attributes) != null)
            {
                if (attributes.Count > 0)
                {
                    this.attributeSections = attributes;
                    if ((object)(this.attributeSections) != null)
                    {
                        this.attributeSections.SetParent(this);
                    }
                }
            }
            // The passed modifiers are OR-ed into the existing value instead of replacing it.
            this.modifiers = (MemberModifiers)((int)this.modifiers | (int)modifiers);
            ModifiersRegionStore = modifiersRegion;
        }

        internal void ParseConstants()
        {
            CompilationUnitStore.Step(Token.KeywordCode24);
            RegionStore = CompilationUnitStore.NextToken.Region;
            ParseConstantName();
            ConstantCollection constants = new ConstantCollection();
            constants.Add(this);
            CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);
            FieldParser next = null;
            while (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode5))
            {
                CompilationUnitStore.Step(Token.SeparatorCode5);
                // Each extra parser receives this parser's attribute collection instance and
                // modifiers, so all constants in one declaration share them.
                next = new FieldParser(CompilationUnitStore, parentType, this.attributeSections, this.modifiers, ModifiersRegionStore);
                next.ParseConstantName();
                constants.Add(next);
            }
            if ((object)(constants) != null)
            {
                int last = constants.Count - 1;
                // The loop runs from the last index down to 1, so index 0 (this parser) is neither
                // given the copied type nor added here; for "A, B, C" the count is 3, last is 2,
                // and C then B receive C's return type and are added to the owner's Constants.
                for (int index = last; index > 0; index--)
                {
                    constants[index].ReturnType = constants[last].ReturnType;
                    CompilationUnitStore.CurrentToken.UpdateEndOfRegion(constants[index].Region);
                    IClassInterface owner = (parentType as IClassInterface);
                    if ((object)(owner) != null)
                    {
                        owner.Constants.Add(constants[index]);
                    }
                }
            }
            // next is null when only one constant was declared; otherwise it is the last one
            // parsed and its region is extended to the current token.
            if ((object)(next) != null)
            {
                CompilationUnitStore.CurrentToken.UpdateEndOfRegion(next.Region);
            }
            CompilationUnitStore.MatchStatementTerminator();
        }

        /// <summary>
        /// Reads the name token's value as the qualified name, steps over it (token type 1), reads
        /// an optional type after KeywordCode5, requires OperatorCode7, and then parses the
        /// initializer expression.
        /// </summary>
        internal void ParseConstantName()
        {
            IRegion nameRegion = CompilationUnitStore.NextToken.Region;
            FullyQualifiedNameStore = (string)(CompilationUnitStore.NextToken.Value);
            DeclarationIdentifierStore = IdentifierFactory.CreateIdentifier(FullyQualifiedNameStore, nameRegion, this, (IdentifierType)1);
            CompilationUnitStore.Step(1);
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode5))
            {
                CompilationUnitStore.Step(Token.KeywordCode5);
                ReturnTypeStore = new TypeReference();
                ((TypeReference)(ReturnTypeStore)).Parse(CompilationUnitStore);
            }
            CompilationUnitStore.Step(Token.OperatorCode7);
            ((VisualBasicParser)(CompilationUnitStore)).SkipEndOfLines();
            initExpression = new ExpressionNode2(CompilationUnitStore, this);
            ((ExpressionNode2)(initExpression)).ParseExpression();
        }
    }
}
