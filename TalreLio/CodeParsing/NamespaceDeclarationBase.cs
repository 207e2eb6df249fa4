using System;
using System.Collections;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace CodeParsing
{
    /// <summary>
    /// This class represents a namespace and its name and contents.
    /// </summary>
    internal abstract class NamespaceDeclarationBase : INamespaceDeclaration, IClassContent, IDeclarationIdentifiers, IScope
    {
        protected ICompilationUnit CompilationUnitRef = null;

        protected IUsing UsingRef = null;

        protected IRegion RegionRef = null;

        protected INamespaceDeclaration ParentDeclarationRef = null;

        private NamespaceDeclarationCollection namespaceDeclarations = null;
        protected bool UnitTestedFlag = false;
        protected IProjectFile ProjectFileRef = null;

        /// <summary>
        /// This field keeps the fully qualified name of the object.
        /// </summary>
        protected string FullyQualifiedNameValue = string.Empty;

        protected IdentifierCollection DeclarationIdentifierList = new IdentifierCollection();

        /// <summary>
        /// This cache lives for as long as the declaration, and nothing shown here clears it.
        /// </summary>
        protected Hashtable ResolvedTypesTable = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="NamespaceDeclarationBase"/> class.
        /// </summary>
        protected NamespaceDeclarationBase()
            : base()
        {
        }

        /// <summary>
        /// Gets the IProjectFile.
        /// </summary>
        /// <value>The IProjectFile.</value>
        public IProjectFile ProjectFile
        {
            get { return ProjectFileRef; }
        }

        /// <summary>
        /// Gets the declaration identifier collection.
        /// </summary>
        /// <value>The declaration identifier collection.</value>
        public virtual IdentifierCollection DeclarationIdentifiers
        {
            get { return this.DeclarationIdentifierList; }
            set { this.DeclarationIdentifierList = value; }
        }

        /// <summary>
        /// Gets or sets the fully qualified name of an object.
        /// </summary>
        /// <value>The fully qualified name.</value>
        public string FullyQualifiedName
        {
            get { return FullyQualifiedNameValue; }
            set { this.FullyQualifiedNameValue = value; }
        }

        /// <summary>
        /// Gets the name of the namespace.
        /// </summary>
        public string Name
        {
            get
            {
                // Same rule as ReflectionNamespace.Name: the part after the last '.' or '+', or
                // null when the full name is null.
                if (FullyQualifiedNameValue == null)
                {
                    return null;
                }

                var fullName = (this).FullyQualifiedNameValue;

                var parts = fullName.Split(new[] { '.', '+' });
                if (parts.Length > 0)
                {
                    return parts[parts.Length - 1];
                }
                return FullyQualifiedNameValue;
            }
        }

        /// <summary>
        /// Gets or sets the using declaration.
        /// </summary>
        /// <value>The import declaration.</value>
        public IUsing Using
        {
            get { return this.UsingRef; }
            set { this.UsingRef = value; }
        }

        /// <summary>
        /// Gets the ICompilationUnit.
        /// </summary>
        /// <value>The CompilationUnit.</value>
        public ICompilationUnit Unit
        {
            get { return this.CompilationUnitRef; }
        }

        /// <summary>
        /// Gets or sets the region.
        /// </summary>
        /// <value>The region.</value>
        public virtual IRegion Region
        {
            get { return RegionRef; }
            set { this.RegionRef = value; }
        }

        /// <summary>
        /// Gets the parent namespace declaration.
        /// </summary>
        /// <value>The parent namespace declaration.</value>
        public virtual INamespaceDeclaration ParentNamespaceDeclaration
        {
            get { return ParentDeclarationRef; }
        }

        /// <summary>
        /// Gets namespace declarations.
        /// </summary>
        /// <value>The namespace declarations.</value>
        public virtual NamespaceDeclarationCollection NamespaceDeclarations
        {
            get
            {
                if (namespaceDeclarations == null)
                {
                    namespaceDeclarations = new NamespaceDeclarationCollection();
                }
                return namespaceDeclarations;
            }
        }

        /// <summary>
        /// Returns the value of TRUE if the current type object is
        /// a test object, otherwise FALSE.
        /// </summary>
        public bool IsUnitTested
        {
            get { return UnitTestedFlag; }
            set { this.UnitTestedFlag = value; }
        }

        public Hashtable ResolvedTypesCache
        {
            get { return ResolvedTypesTable; }
        }

        /// <summary>
        /// Returns the namespace object of the current namespace
        /// declaration.
        /// </summary>
        /// <param name="isCaseSensitive">Returns true to search 
        /// case sensitive, otherwise false.</param>
        /// <returns>Returns the namespace object of the current 
        /// namespace declaration.</returns>
        public INamespace GetNamespace(bool isCaseSensitive)
        {
            var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            // Without a compilation unit the lookup runs with no project; the search itself is
            // left to the parser service.
            return parserService.GetNamespace(FullyQualifiedNameValue,
                CompilationUnitRef == null ? null : CompilationUnitRef.Project, isCaseSensitive);
        }

        /// <summary>
        /// Gets the types from imports.
        /// </summary>
        /// <value>The types from imports.</value>
        public ClassBaseCollection GetTypesFromImports()
        {
            var types = new ClassBaseCollection();
            // Imports of this declaration come first, then those of each enclosing declaration
            // from the inside out, so nearer imports appear earlier in the list.
            if (UsingRef != null)
            {
                types.AddRange(UsingRef.GetTypesFromImports());
            }

            // Each parent's own GetTypesFromImports already walks its ancestors, so outer
            // declarations' imports are added more than once: with two levels above this one, the
            // outermost imports appear twice.
            for (INamespaceDeclaration declaration = ParentDeclarationRef;
                declaration != null; declaration = declaration.ParentNamespaceDeclaration)
            {
                types.AddRange(declaration.GetTypesFromImports());
            }

            return types;
        }

        /// <summary>
        /// Searchs the given extension method name and returns its type list.
        /// </summary>
        /// <param name="methodName">Method name.</param>
        /// <param name="isCaseSensitive">Returns true to case 
        /// sensitive, otherwise false</param>
        /// <returns>MethodCollection.</returns>
        public abstract MethodCollection SearchExtensionMethod(string methodName, bool isCaseSensitive);

        /// <summary>
        /// Searchs the given namespace object to find module member in the given
        /// namespace by using the given member name.
        /// </summary>
        /// <param name="memberName">Member name (property, method, field,event
        /// or enum).</param>
        /// <param name="isCaseSensitive">True to return a case sensitive search,
        /// otherwise false.</param>
        /// <param name="throwException">Returns true to throw an exception (if it founds),
        /// otherwise false.</param>
        /// <returns>Returns the found IMember object, otherwise null.</returns>
        public abstract IMember SearchModuleMember(string memberName, bool isCaseSensitive, bool throwException);

        /// <summary>
        /// Searchs the given namespace object to find module member in the given
        /// namespace by using the given member name.
        /// </summary>
        /// <param name="memberName">Member name (property, method, field,event
        /// or enum).</param>
        /// <param name="isCaseSensitive">True to return a case sensitive search,
        /// otherwise false.</param>
        /// <param name="throwException">Returns true to throw an exception (if it founds),
        /// otherwise false.</param>
        /// <returns>Returns the found IMember object, otherwise null.</returns>
        public abstract IType SearchModuleType(string memberName, bool isCaseSensitive, bool throwException);

        public abstract IClassBase SearchNamespaceMember(string identifierName, bool isCaseSensitive, bool throwException);
        public abstract INamespace SearchNamespace(string identifierName, bool isCaseSensitive);
        public abstract IClassBase SearchType(string baseTypeName, bool classInterfaceOnly, bool isCaseSensitive, bool throwException);
        public abstract IClassBase SearchDelegate(string baseTypeName, bool isCaseSensitive, bool throwException);
        public abstract IClassBase SearchEnum(string baseTypeName, bool isCaseSensitive, bool throwException);

        /// <summary>
        /// Writes reflection information.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="writer">The writer.</param>
        public void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer)
        {
            // Case sensitivity defaults to true when there is no compilation unit or project.
            var isCaseSensitive = true;
            if (CompilationUnitRef != null && CompilationUnitRef.Project != null)
            {
                isCaseSensitive = CompilationUnitRef.Project.CaseSensitive;
            }


            // The declaration writes nothing itself; it hands off to the shared namespace object,
            // and when no namespace is found nothing is written and the caller's element is left
            // without an id.
            var namespaceObject = GetNamespace(isCaseSensitive);
            if (namespaceObject != null)
            {
                namespaceObject.WriteReflectionInfo(method, writer);
            }
        }
    }
}
