/*
 * Builds parsed type declarations and merges repeated declarations that share a fully qualified
 * name into one object. Each Create method constructs a declaration, parses its header, then asks
 * the IParserService from ServiceManager for a match by project name and full name. Several of
 * them fall back to the compilation unit's TypesTable. When a match is found, the new
 * declaration's current type declaration, attributes, parent and unit are added to it, and the
 * match is used from then on, so later steps work on the shared object. ResolveClass runs the same
 * lookup and merge for an IClassBase that is already built, without any parsing.
 */
namespace CodeParsing
{
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;

    internal sealed class TypeFactories
    {
        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private TypeFactories()
        {
        }

        /// <summary>
        /// Returns the type parameter declaration already known under classBase's full name, after
        /// adding classBase's declaration to it. If nothing is found, classBase itself is cast to
        /// TypeParameterDeclaration, which yields null unless it already is one.
        /// </summary>
        public static TypeParameterDeclaration ResolveClass(ICompilationUnit unit, ITypeParameters typeParameters, INamespaceDeclaration namespaceDeclaration, IClassBase classBase)
        {
            // Matching defaults to case-sensitive here, while the Create methods default to false;
            // a project's own setting overrides either default.
            bool caseSensitive = true;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));

            // Without a project, null is passed as the project name.
            TypeParameterDeclaration typeParameter =
                parserService.GetTypeParameter(
                unit.Project != null ? unit.Project.Name : null, classBase.FullyQualifiedName,
                caseSensitive) as TypeParameterDeclaration;

            // The unit's own types table is searched, with the same name and case rule, only when
            // the service gives no TypeParameterDeclaration.
            if (typeParameter == null)
                typeParameter = unit.TypesTable.SearchByFullName(
                    classBase.FullyQualifiedName, caseSensitive) as TypeParameterDeclaration;

            if (typeParameter != null)
            {
                // The unit recorded comes from the incoming CurrentTypeDeclaration, not from the
                // unit argument.
                typeParameter.AddDeclaration(classBase.CurrentTypeDeclaration,
                    classBase.Attributes, classBase.Parent, classBase.CurrentTypeDeclaration.Unit);

                // Reassigning makes the return below yield the merged object.
                classBase = typeParameter;
            }

            return classBase as TypeParameterDeclaration;
        }

        /// <summary>
        /// The header step here is ParseTypeDeclaration and the body step is ParseTypeBody. The
        /// full name used as the lookup key is read only after the header step, and the body is
        /// parsed only after the merge and table registration, so members go into whichever object
        /// is returned.
        /// </summary>
        public static ClassDeclarationParser CreateClass(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            ClassDeclarationParser declaration = new ClassDeclarationParser(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            declaration.ParseTypeDeclaration();

            // A unit without a project matches names case-insensitively.
            bool caseSensitive = false;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));

            ClassDeclarationParser existing = parserService.GetClass(
                unit.Project != null ? unit.Project.Name : null, declaration.FullyQualifiedName,
                caseSensitive) as ClassDeclarationParser;

            // The as-cast yields null when the service returns nothing or returns a different
            // declaration type, and in either case the unit's TypesTable is tried next.
            if (existing == null)
                existing = unit.TypesTable.SearchByFullName(
                    declaration.FullyQualifiedName, caseSensitive) as ClassDeclarationParser;

            if (existing != null)
            {
                // For example, a second declaration of N.Foo adds its declaration, attributes,
                // parent and unit to the first N.Foo object, and the newly built parser object is
                // not used after this point.
                existing.AddDeclaration(declaration.CurrentTypeDeclaration,
                    declaration.Attributes, declaration.Parent, declaration.CurrentTypeDeclaration.Unit);
                declaration = existing;
            }

            // Adds whichever object survived the merge, which is the existing one when a match was
            // found.
            unit.TypesTable.Add(declaration);
            declaration.ParseTypeBody();
            return declaration;
        }

        /// <summary>
        /// Builds a StructDeclaration and follows the same header, lookup, merge, register and body
        /// order as CreateClass, using ParseHeader and ParseBody.
        /// </summary>
        public static StructDeclaration CreateInterface(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            StructDeclaration declaration = new StructDeclaration(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            declaration.ParseHeader();

            bool caseSensitive = false;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));

            // Looked up through GetClass, and the as-cast keeps only a StructDeclaration, so any
            // other type under the same name counts as no match.
            StructDeclaration existing = parserService.GetClass(
                unit.Project != null ? unit.Project.Name : null, declaration.FullyQualifiedName,
                caseSensitive) as StructDeclaration;

            if (existing == null)
                existing = unit.TypesTable.SearchByFullName(
                    declaration.FullyQualifiedName, caseSensitive) as StructDeclaration;

            if (existing != null)
            {
                existing.AddDeclaration(declaration.CurrentTypeDeclaration,
                    declaration.Attributes, declaration.Parent, declaration.CurrentTypeDeclaration.Unit);
                declaration = existing;
            }

            unit.TypesTable.Add(declaration);
            declaration.ParseBody();
            return declaration;
        }

        /// <summary>
        /// The parser service is consulted first for an existing declaration, then the unit's
        /// types table.
        /// </summary>
        public static InterfaceDeclaration3 CreateStruct(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            // Builds an InterfaceDeclaration3 in the same header, lookup, merge, register and body
            // sequence as CreateInterface.
            InterfaceDeclaration3 declaration = new InterfaceDeclaration3(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            declaration.ParseHeader();

            bool caseSensitive = false;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));

            InterfaceDeclaration3 existing = parserService.GetClass(
                unit.Project != null ? unit.Project.Name : null, declaration.FullyQualifiedName,
                caseSensitive) as InterfaceDeclaration3;

            if (existing == null)
                existing = unit.TypesTable.SearchByFullName(
                    declaration.FullyQualifiedName, caseSensitive) as InterfaceDeclaration3;

            if (existing != null)
            {
                existing.AddDeclaration(declaration.CurrentTypeDeclaration,
                    declaration.Attributes, declaration.Parent, declaration.CurrentTypeDeclaration.Unit);
                declaration = existing;
            }

            unit.TypesTable.Add(declaration);
            declaration.ParseBody();
            return declaration;
        }

        public static ClassDeclaration CreateAttribute(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            // Builds a plain ClassDeclaration, using ParseHeader and ParseBody where CreateClass
            // uses ParseTypeDeclaration and ParseTypeBody.
            ClassDeclaration declaration = new ClassDeclaration(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            declaration.ParseHeader();

            bool caseSensitive = false;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));

            ClassDeclaration existing = parserService.GetClass(
                unit.Project != null ? unit.Project.Name : null, declaration.FullyQualifiedName,
                caseSensitive) as ClassDeclaration;

            if (existing == null)
                existing = unit.TypesTable.SearchByFullName(
                    declaration.FullyQualifiedName, caseSensitive) as ClassDeclaration;

            if (existing != null)
            {
                existing.AddDeclaration(declaration.CurrentTypeDeclaration,
                    declaration.Attributes, declaration.Parent, declaration.CurrentTypeDeclaration.Unit);
                declaration = existing;
            }

            unit.TypesTable.Add(declaration);
            declaration.ParseBody();
            return declaration;
        }

        /// <summary>
        /// Consults only the parser service, through GetDelegate, with no TypesTable fallback. It
        /// finishes with RegisterType instead of a table add and body parse.
        /// </summary>
        public static DelegateDeclarationParser CreateDelegate(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            DelegateDeclarationParser declaration = new DelegateDeclarationParser(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            declaration.ParseTypeDeclaration();

            bool caseSensitive = false;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));

            DelegateDeclarationParser existing = parserService.GetDelegate(
                unit.Project != null ? unit.Project.Name : null, declaration.FullyQualifiedName,
                caseSensitive) as DelegateDeclarationParser;

            if (existing != null)
            {
                existing.AddDeclaration(declaration.CurrentTypeDeclaration,
                    declaration.Attributes, declaration.Parent, declaration.CurrentTypeDeclaration.Unit);
                declaration = existing;
            }

            // Runs on the merged object when a match was found.
            declaration.RegisterType();
            return declaration;
        }

        /// <summary>
        /// Like CreateDelegate, this consults only the parser service, here through GetEnum. The
        /// result is not added to the unit's TypesTable in this method, and ParseBody runs on the
        /// merged object.
        /// </summary>
        public static EnumDeclaration CreateEnum(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            EnumDeclaration declaration = new EnumDeclaration(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            declaration.ParseHeader();

            bool caseSensitive = false;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));

            EnumDeclaration existing = parserService.GetEnum(
                unit.Project != null ? unit.Project.Name : null, declaration.FullyQualifiedName,
                caseSensitive) as EnumDeclaration;

            if (existing != null)
            {
                existing.AddDeclaration(declaration.CurrentTypeDeclaration,
                    declaration.Attributes, declaration.Parent, declaration.CurrentTypeDeclaration.Unit);
                declaration = existing;
            }

            declaration.ParseBody();
            return declaration;
        }
    }
}
