/*
 * Represents one enum member whose state is set entirely in the constructor from caller-supplied
 * values: region, qualified name, owning enum, return type and attributes. Modifiers are always
 * the fixed value 130, whatever the member declared, attributes are attached only when non-empty,
 * and the declaring identifier uses a clone of the region of the unit's next token.
 */
namespace CodeParsing
{
    using TalreLio.CodeObjectModel;
    using TalreLio.CodeObjectModel.Reflection;
    internal sealed class EnumMemberParser : FieldDocBase
    {
        public EnumMemberParser(ICompilationUnit unit, IRegion region, IEnum owner, AttributeSectionCollection attributes, string qualifiedName, string name, IReturnType returnType)
        {
            RegionStore = region;
            FullyQualifiedNameStore = qualifiedName;
            parentType = owner;
            CompilationUnitStore = unit;
            ProjectFileStore = unit.ProjectFile;
            ReturnTypeStore = returnType;
            this.modifiers = (MemberModifiers)(130);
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
            DeclarationIdentifierStore = IdentifierFactory.CreateIdentifier(name, CompilationUnitStore.NextToken.Region.Clone(), this, (IdentifierType)1);
        }
    }
}
