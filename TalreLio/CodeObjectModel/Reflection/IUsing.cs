namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// The using (Imports) directives of one scope: a file or a namespace declaration.
    /// </summary>
    public interface IUsing : IScope
    {
        /// <summary>
        /// Imported namespaces, keyed by name.
        /// </summary>
        UsingMemberCollection Usings { get; }

        /// <summary>
        /// Aliases, keyed by alias name.
        /// </summary>
        UsingMemberListDictionary Aliases { get; }

        ICompilationUnit Unit { get; }

        IUsing EmptyClone();

        IUsingMember GetUsingMember(IUsing parent, string fullQualifiedName);

        IUsingMember SearchAlias(string name, bool isCaseSensitive);

        ClassBaseCollection GetTypesFromImports();

        /// <summary>
        /// A namespace reachable through the aliases and imported namespaces.
        /// </summary>
        INamespace SearchNamespace(string partialNamespaceName, bool isCaseSensitive);

        /// <summary>
        /// A type reachable through the aliases and imported namespaces.
        /// </summary>
        IClassBase SearchType(string partialTypeName, bool isCaseSensitive);

        IClassBase SearchDelegate(string partialTypeName, bool isCaseSensitive);

        IClassBase SearchEnum(string partialTypeName, bool isCaseSensitive);

        /// <summary>
        /// A referenced-assembly type reachable through the imported namespaces.
        /// </summary>
        IClassBase SearchSystemType(string partialTypeName, bool isCaseSensitive);

        /// <summary>
        /// A member of an imported module (Visual Basic) reachable by its plain name.
        /// </summary>
        IMember SearchModuleMember(string memberName, bool isCaseSensitive);

        /// <summary>
        /// A type of an imported module (Visual Basic) reachable by its plain name.
        /// </summary>
        IType SearchModuleType(string memberName, bool isCaseSensitive);

        /// <summary>
        /// Extension methods of that name in the imported namespaces.
        /// </summary>
        MethodCollection SearchExtensionMethod(string methodName, bool isCaseSensitive);

        void PartialCleanup();
    }
}
