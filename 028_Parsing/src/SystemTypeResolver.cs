namespace Parsing
{
  using TalreLio.CodeObjectModel.Reflection;
  using TalreLio.Core.Services;

  /// <summary>
  /// Resolves types and namespaces through the parser service
  /// </summary>
  internal sealed class SystemTypeResolver : TypeResolverBase
  {
    /// <summary>
    /// ParserService instance
    /// </summary>
    private IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

    /// <summary>
    /// Initializes a new instance of the SystemTypeResolver class
    /// </summary>
    /// <param name="namespaceName">Namespace name</param>
    public SystemTypeResolver(string namespaceName)
    {
      // The namespace name is kept as this resolver's fully qualified name.
      this.fullyQualifiedName = namespaceName;
    }

    /// <summary>
    /// Search a namespace member with the specified name
    /// </summary>
    /// <param name="identifierName">The namespace member name</param>
    /// <param name="isCaseSensitive">True if need to match case, false if not</param>
    /// <param name="throwException">True if need to throw an exception, false if not</param>
    /// <returns><see cref="IClassBase"/> instance</returns>
    public override IClassBase SearchNamespaceMember(string identifierName, bool isCaseSensitive, bool throwException)
    {
      // throwException is ignored. The lookup goes to the parser's system class search, as it does
      // for SearchType, SearchDelegate and SearchEnum.
      return this.parser.GetSystemClass(identifierName, isCaseSensitive);
    }

    /// <summary>
    /// Search the specified method in the class members list
    /// </summary>
    /// <param name="methodName">The method name</param>
    /// <param name="isCaseSensitive">True if need to match case, false if not</param>
    /// <returns>List of <see cref="IMember"/></returns>
    public override MethodCollection SearchExtensionMethod(string methodName, bool isCaseSensitive)
    {
      // No extension methods are resolved here, so callers receive null rather than an empty
      // collection.
      return null;
    }

    /// <summary>
    /// Search the specified member in the module members list
    /// </summary>
    /// <param name="memberName">The class member name</param>
    /// <param name="isCaseSensitive">True if need to match case, false if not</param>
    /// <param name="throwException">True if need to throw an exception, false if not</param>
    /// <returns>A <see cref="IMember"/> instance</returns>
    public override IMember SearchModuleMember(string memberName, bool isCaseSensitive, bool throwException)
    {
      // There are no module members at this level, so this always returns null.
      return null;
    }

    /// <summary>
    /// Search the specified type in the module members list
    /// </summary>
    /// <param name="memberName">The class member name</param>
    /// <param name="isCaseSensitive">True if need to match case, false if not</param>
    /// <param name="throwException">True if need to throw an exception, false if not</param>
    /// <returns>A <see cref="IType"/> instance</returns>
    public override IType SearchModuleType(string memberName, bool isCaseSensitive, bool throwException)
    {
      // There are no module types at this level, so this always returns null.
      return null;
    }

    /// <summary>
    /// Search the namespace with the specified name in the class instances list
    /// </summary>
    /// <param name="identifierName">The namespace name</param>
    /// <param name="isCaseSensitive">True if need to match case, false if not</param>
    /// <returns>A namespace instance</returns>
    public override INamespace SearchNamespace(string identifierName, bool isCaseSensitive)
    {
      // The project is passed as null, so the namespace is searched without a project scope.
      return this.parser.GetNamespace(identifierName, (IProject)null, isCaseSensitive);
    }

    /// <summary>
    /// Search the type with the specified name in the installed assemblies list
    /// </summary>
    /// <param name="baseTypeName">The type name</param>
    /// <param name="classInterfaceOnly">True if need to search only for class or interface</param>
    /// <param name="isCaseSensitive">True if need to match case, false if not</param>
    /// <param name="throwException">True if need to throw an exception, false if not</param>
    /// <returns>A type instance</returns>
    public override IClassBase SearchType(string baseTypeName, bool classInterfaceOnly, bool isCaseSensitive, bool throwException)
    {
      // classInterfaceOnly and throwException are ignored, and any matching system class is
      // returned.
      return this.parser.GetSystemClass(baseTypeName, isCaseSensitive);
    }

    /// <summary>
    /// Search the delegate with the specified name in the delegate list
    /// </summary>
    /// <param name="baseTypeName">The delegate name</param>
    /// <param name="isCaseSensitive">True if need to match case, false if not</param>
    /// <param name="throwException">True if need to throw an exception, false if not</param>
    /// <returns>A delegate instance</returns>
    public override IClassBase SearchDelegate(string baseTypeName, bool isCaseSensitive, bool throwException)
    {
      // Delegates are found through the same system class lookup, with no check that the result is
      // a delegate.
      return this.parser.GetSystemClass(baseTypeName, isCaseSensitive);
    }

    /// <summary>
    /// Search the enum with the specified name in the enum list
    /// </summary>
    /// <param name="baseTypeName">The enum name</param>
    /// <param name="isCaseSensitive">True if need to match case, false if not</param>
    /// <param name="throwException">True if need to throw an exception, false if not</param>
    /// <returns>An enum instance</returns>
    public override IClassBase SearchEnum(string baseTypeName, bool isCaseSensitive, bool throwException)
    {
      // Enums are found through the same system class lookup, with no check that the result is an
      // enum.
      return this.parser.GetSystemClass(baseTypeName, isCaseSensitive);
    }
  }
}
