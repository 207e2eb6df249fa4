/*
 * Builds type declarations for a compilation unit and merges each one into any declaration of the
 * same fully qualified name already known, so repeated partial declarations end up as one object.
 * Most methods follow the same path. They construct a new declaration and usually parse its
 * header. They then look up an existing declaration by name through the IParserService registered
 * in ServiceManager.Services, and for most kinds also through the unit's TypesTable. A found
 * declaration absorbs the new one through AddPartialDeclaration and is used from then on. Name
 * matching is case-sensitive unless the unit's project says otherwise.
 */
using TalreLio.Core.Services;

using TalreLio.CodeObjectModel.Reflection;


namespace Parsing
{
    internal sealed class ClassFactory
    {
        
        /// <summary>
        /// Every member is static; the private constructor keeps the class from being instantiated.
        /// </summary>
        private ClassFactory()
        {
        }
		
		
        /// <summary>
        /// Builds a TypeParameterDeclaration2 from returnType, qualifies its name, and returns
        /// either it or an existing declaration of that name with it merged in; unlike CreateClass
        /// it never adds the result to the TypesTable.
        /// </summary>
        public static TypeParameterDeclaration2 CreateReturnType( TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, string qualifier, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration, TalreLio.CodeObjectModel.Reflection.IReturnType returnType )
        {
            
            TypeParameterDeclaration2 typeParameter = new TypeParameterDeclaration2( compilationUnit, namespaceDeclaration, returnType );
            // The new name is qualifier, a dot, then the current name; for example qualifier
            // "Outer.Run" and name "T" give "Outer.Run.T", and the lookups below use this
            // qualified form.
            typeParameter.FullyQualifiedName = string.Concat( qualifier, ".", typeParameter.FullyQualifiedName );
            // Matching defaults to case-sensitive when the unit has no project; otherwise the
            // project's setting is used for both lookups.
            bool caseSensitive = true;
            if( compilationUnit.Project != null )
            {
                
                caseSensitive = compilationUnit.Project.CaseSensitive;
                
            }
            
            // The project name passed is null when the unit has no project; the "as" cast turns a
            // found object of another type into null, which sends the search on to the types
            // table.
            TypeParameterDeclaration2 existing = ( (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) ) ).GetTypeParameter( compilationUnit.Project != null ? compilationUnit.Project.Name : null, typeParameter.FullyQualifiedName, caseSensitive ) as TypeParameterDeclaration2;
            if( existing == null )
            {
                
                // The fallback searches only this unit's own types table, with the same case rule.
                existing = compilationUnit.TypesTable.SearchByFullName( typeParameter.FullyQualifiedName, caseSensitive ) as TypeParameterDeclaration2;
            }
            
            if( existing != null )
            {
                // The new object's current declaration, attributes, parent and unit are recorded
                // on the existing object; the new object is then dropped and the caller receives
                // the existing one.
                existing.AddPartialDeclaration(
					typeParameter.CurrentTypeDeclaration,
					typeParameter.Attributes,
					typeParameter.Parent,
					typeParameter.CurrentTypeDeclaration.Unit );
				typeParameter = existing;
            }
            
            return typeParameter;
            
        }
		
		
        /// <summary>
        /// Creates nothing: it looks up classBase's fully qualified name and, if a
        /// TypeParameterDeclaration2 is found, merges classBase's parts into it and returns it.
        /// </summary>
        public static TypeParameterDeclaration2 ResolveReturnType( TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, TalreLio.CodeObjectModel.Reflection.ITypeParameters typeParameters, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration, TalreLio.CodeObjectModel.Reflection.IClassBase classBase )
        {
            
            bool caseSensitive = true;
            if( compilationUnit.Project != null )
            {
                
                caseSensitive = compilationUnit.Project.CaseSensitive;
                
            }
            
            // Same two-step lookup as CreateReturnType, keyed on classBase's name without any
            // added qualifier.
            TypeParameterDeclaration2 existing = ( (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) ) ).GetTypeParameter( compilationUnit.Project != null ? compilationUnit.Project.Name : null, classBase.FullyQualifiedName, caseSensitive ) as TypeParameterDeclaration2;
            if( existing == null )
            {
                
                existing = compilationUnit.TypesTable.SearchByFullName( classBase.FullyQualifiedName, caseSensitive ) as TypeParameterDeclaration2;
            }
            
            if( existing != null )
            {
                existing.AddPartialDeclaration(
					classBase.CurrentTypeDeclaration,
					classBase.Attributes,
					classBase.Parent,
					classBase.CurrentTypeDeclaration.Unit );
				classBase = existing;
            }
            
            // When nothing was found this returns classBase itself, and the "as" cast gives null
            // unless classBase already is a TypeParameterDeclaration2.
            return classBase as TypeParameterDeclaration2;
            
        }
		
		
        /// <summary>
        /// Order of steps: construct, parse the header, find an existing declaration, merge into
        /// it, register the survivor in the types table, then parse the body on the survivor.
        /// </summary>
        public static ClassTypeDeclaration CreateClass( TalreLio.CodeObjectModel.Reflection.IRegion region, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration, TalreLio.CodeObjectModel.Reflection.IType parentType, TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection attributes, TalreLio.CodeObjectModel.Reflection.MemberModifiers modifiers, TalreLio.CodeObjectModel.Reflection.IRegion bodyRegion )
        {
            
            ClassTypeDeclaration declaration = new ClassTypeDeclaration( region, namespaceDeclaration, parentType, compilationUnit, attributes, modifiers, bodyRegion );
            // The header is parsed before the lookup, which keys on
            // declaration.FullyQualifiedName.
            declaration.ParseTypeHeader();
            bool caseSensitive = true;
            if( compilationUnit.Project != null )
            {
                
                caseSensitive = compilationUnit.Project.CaseSensitive;
                
            }
            
            // A result of another type is treated as not found because of the "as" cast.
            ClassTypeDeclaration existing = ( (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) ) ).GetClass( compilationUnit.Project != null ? compilationUnit.Project.Name : null, declaration.FullyQualifiedName, caseSensitive ) as ClassTypeDeclaration;
            if( existing == null )
            {
                
                existing = compilationUnit.TypesTable.SearchByFullName( declaration.FullyQualifiedName, caseSensitive ) as ClassTypeDeclaration;
            }
            
            if( existing != null )
            {
                existing.AddPartialDeclaration(
					declaration.CurrentTypeDeclaration,
					declaration.Attributes,
					declaration.Parent,
					declaration.CurrentTypeDeclaration.Unit );
				declaration = existing;
            }
            
            // Add is called whether or not an existing declaration was found, so the object
            // registered is always the one returned.
            compilationUnit.TypesTable.Add( declaration );
            // Body parsing runs on the surviving object and only after it is in the table, so a
            // merged partial declaration adds its body to the shared object.
            declaration.ParseTypeBody();
            return declaration;
            
        }
		
		
        /// <summary>
        /// Makes a public class with no parent, attributes or body region to stand for a namespace;
        /// neither header nor body is parsed, so the name is set directly and repeated calls for
        /// one namespace merge into a single object.
        /// </summary>
        public static ClassTypeDeclaration CreateProgramClass( TalreLio.CodeObjectModel.Reflection.IRegion region, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration, TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit )
        {
            
            ClassTypeDeclaration declaration = new ClassTypeDeclaration( region, namespaceDeclaration, null, compilationUnit, null, MemberModifiers.Public, null );
            // For example a namespace named "App.Core" gives "App.Core.$Program".
            declaration.FullyQualifiedName = string.Concat( namespaceDeclaration.FullyQualifiedName, ".$Program" );
            bool caseSensitive = true;
            if( compilationUnit.Project != null )
            {
                
                caseSensitive = compilationUnit.Project.CaseSensitive;
                
            }
            
            ClassTypeDeclaration existing = ( (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) ) ).GetClass( compilationUnit.Project != null ? compilationUnit.Project.Name : null, declaration.FullyQualifiedName, caseSensitive ) as ClassTypeDeclaration;
            if( existing == null )
            {
                
                existing = compilationUnit.TypesTable.SearchByFullName( declaration.FullyQualifiedName, caseSensitive ) as ClassTypeDeclaration;
            }
            
            if( existing != null )
            {
                existing.AddPartialDeclaration(
					declaration.CurrentTypeDeclaration,
					declaration.Attributes,
					declaration.Parent,
					declaration.CurrentTypeDeclaration.Unit );
				declaration = existing;
            }
            
            // Registered like CreateClass, but returned without any body parsing.
            compilationUnit.TypesTable.Add( declaration );
            return declaration;
            
        }
		
		
        /// <summary>
        /// Builds a StructDeclaration through the same pipeline as CreateClass, looking it up with
        /// GetClass.
        /// </summary>
        public static StructDeclaration CreateInterface( TalreLio.CodeObjectModel.Reflection.IRegion region, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration, TalreLio.CodeObjectModel.Reflection.IType parentType, TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection attributes, TalreLio.CodeObjectModel.Reflection.MemberModifiers modifiers, TalreLio.CodeObjectModel.Reflection.IRegion bodyRegion )
        {
            
            StructDeclaration declaration = new StructDeclaration( region, namespaceDeclaration, parentType, compilationUnit, attributes, modifiers, bodyRegion );
            declaration.ParseTypeHeader();
            bool caseSensitive = true;
            if( compilationUnit.Project != null )
            {
                
                caseSensitive = compilationUnit.Project.CaseSensitive;
                
            }
            
            // GetClass is used for this kind too; any found object that is not a StructDeclaration
            // counts as not found.
            StructDeclaration existing = ( (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) ) ).GetClass( compilationUnit.Project != null ? compilationUnit.Project.Name : null, declaration.FullyQualifiedName, caseSensitive ) as StructDeclaration;
            if( existing == null )
            {
                
                existing = compilationUnit.TypesTable.SearchByFullName( declaration.FullyQualifiedName, caseSensitive ) as StructDeclaration;
            }
            
            if( existing != null )
            {
                existing.AddPartialDeclaration(
					declaration.CurrentTypeDeclaration,
					declaration.Attributes,
					declaration.Parent,
					declaration.CurrentTypeDeclaration.Unit );
				declaration = existing;
            }
            
            compilationUnit.TypesTable.Add( declaration );
            declaration.ParseTypeBody();
            return declaration;
            
        }
		
		
        /// <summary>
        /// The parser service is consulted first for an existing declaration, then the unit's
        /// types table.
        /// </summary>
        public static InterfaceDeclaration3 CreateStruct( TalreLio.CodeObjectModel.Reflection.IRegion region, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration, TalreLio.CodeObjectModel.Reflection.IType parentType, TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection attributes, TalreLio.CodeObjectModel.Reflection.MemberModifiers modifiers, TalreLio.CodeObjectModel.Reflection.IRegion bodyRegion )
        {
            
            // Builds an InterfaceDeclaration3; lookup, merge and registration match CreateClass,
            // but the last step differs.
            InterfaceDeclaration3 declaration = new InterfaceDeclaration3( region, namespaceDeclaration, parentType, compilationUnit, attributes, modifiers, bodyRegion );
            declaration.ParseTypeHeader();
            bool caseSensitive = true;
            if( compilationUnit.Project != null )
            {
                
                caseSensitive = compilationUnit.Project.CaseSensitive;
                
            }
            
            InterfaceDeclaration3 existing = ( (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) ) ).GetClass( compilationUnit.Project != null ? compilationUnit.Project.Name : null, declaration.FullyQualifiedName, caseSensitive ) as InterfaceDeclaration3;
            if( existing == null )
            {
                existing = compilationUnit.TypesTable.SearchByFullName( declaration.FullyQualifiedName, caseSensitive ) as InterfaceDeclaration3;
            }
            if( existing != null )
            {
                existing.AddPartialDeclaration(
					declaration.CurrentTypeDeclaration,
					declaration.Attributes,
					declaration.Parent,
					declaration.CurrentTypeDeclaration.Unit );
				declaration = existing;
            }
            
            compilationUnit.TypesTable.Add( declaration );
            // ParseInterfaceDeclaration takes the place of ParseTypeBody and likewise runs on the
            // survivor after it is registered.
            declaration.ParseInterfaceDeclaration();
            return declaration;
            
        }
		
		
        /// <summary>
        /// Builds an EnumDeclaration2 and looks for an existing one only through GetDelegate, with
        /// no types-table fallback and no TypesTable.Add.
        /// </summary>
        public static EnumDeclaration2 CreateDelegate( TalreLio.CodeObjectModel.Reflection.IRegion region, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration, TalreLio.CodeObjectModel.Reflection.IType parentType, TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection attributes, TalreLio.CodeObjectModel.Reflection.MemberModifiers modifiers, TalreLio.CodeObjectModel.Reflection.IRegion bodyRegion )
        {
            
            EnumDeclaration2 declaration = new EnumDeclaration2( region, namespaceDeclaration, parentType, compilationUnit, attributes, modifiers, bodyRegion );
            declaration.ParseTypeHeader();
            bool caseSensitive = true;
            if( compilationUnit.Project != null )
            {
                
                caseSensitive = compilationUnit.Project.CaseSensitive;
                
            }
            
            // With no fallback, a second declaration of the same name merges only if the parser
            // service returns the first one.
            EnumDeclaration2 existing = ( (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) ) ).GetDelegate( compilationUnit.Project != null ? compilationUnit.Project.Name : null, declaration.FullyQualifiedName, caseSensitive ) as EnumDeclaration2;
            if( existing != null )
            {
                existing.AddPartialDeclaration(
					declaration.CurrentTypeDeclaration,
					declaration.Attributes,
					declaration.Parent,
					declaration.CurrentTypeDeclaration.Unit );
				declaration = existing;
            }
            
            // The body is parsed on whichever object survives, the existing one when a merge took
            // place.
            declaration.ParseTypeBody();
            return declaration;
            
        }
		
		
        /// <summary>
        /// Builds a StructDeclaration2 and looks it up only through GetEnum; like CreateDelegate it
        /// skips the types table both for lookup and for registration.
        /// </summary>
        public static StructDeclaration2 CreateEnum( TalreLio.CodeObjectModel.Reflection.IRegion region, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration, TalreLio.CodeObjectModel.Reflection.IType parentType, TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection attributes, TalreLio.CodeObjectModel.Reflection.MemberModifiers modifiers, TalreLio.CodeObjectModel.Reflection.IRegion bodyRegion )
        {
            
            StructDeclaration2 declaration = new StructDeclaration2( region, namespaceDeclaration, parentType, compilationUnit, attributes, modifiers, bodyRegion );
            declaration.ParseTypeHeader();
            bool caseSensitive = true;
            if( compilationUnit.Project != null )
            {
                
                caseSensitive = compilationUnit.Project.CaseSensitive;
                
            }
            
            // A found object that is not a StructDeclaration2 becomes null here, so the fresh
            // declaration is kept.
            StructDeclaration2 existing = ( (IParserService)ServiceManager.Services.GetService( typeof( IParserService ) ) ).GetEnum( compilationUnit.Project != null ? compilationUnit.Project.Name : null, declaration.FullyQualifiedName, caseSensitive ) as StructDeclaration2;
            if( existing != null )
            {
                existing.AddPartialDeclaration(
					declaration.CurrentTypeDeclaration,
					declaration.Attributes,
					declaration.Parent,
					declaration.CurrentTypeDeclaration.Unit );
				declaration = existing;
            }
            
            // As in CreateDelegate, body parsing runs on the returned object after any merge.
            declaration.ParseTypeBody();
            return declaration;
            
        }
	
	}
	
}
