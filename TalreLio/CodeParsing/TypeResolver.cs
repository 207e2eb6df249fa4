/*
 * Acts as a namespace scope with a given fully qualified name. Its type, delegate, enum and
 * namespace lookups go straight to the parser service's system classes and namespaces. Its
 * extension-method and module lookups always return null.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
    internal sealed class TypeResolver : NamespaceDeclarationBase
    {
        /// <summary>
        /// Fetched once per instance during construction, before the constructor body runs.
        /// </summary>
        private IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
        
        public TypeResolver(string name)
        {
            this.FullyQualifiedNameValue = name;
        }

        public override IClassBase SearchNamespaceMember(string identifierName, bool isCaseSensitive, bool throwException)
        {
            return this.parserService.GetSystemClass(identifierName, isCaseSensitive);
        }

        /// <summary>
        /// Always null, so no extension methods are found through this scope.
        /// </summary>
        public override MethodCollection SearchExtensionMethod(string methodName, bool isCaseSensitive)
        {
            return null;
        }

        /// <summary>
        /// Always null, so no module members or module types are found through this scope.
        /// </summary>
        public override IMember SearchModuleMember(string memberName, bool isCaseSensitive, bool throwException)
        {
           return null;
        }

        public override IType SearchModuleType(string memberName, bool isCaseSensitive, bool throwException)
        {
            return null;
        }

        public override INamespace SearchNamespace(string identifierName, bool isCaseSensitive)
        {
            // Passes null as the second argument together with the caller's case-sensitivity.
            return this.parserService.GetNamespace(identifierName, null, isCaseSensitive);
        }

        /// <summary>
        /// SearchType, SearchDelegate and SearchEnum all make the same GetSystemClass call, so
        /// results are not narrowed to interfaces, delegates or enums here.
        /// </summary>
        public override IClassBase SearchType(string baseTypeName, bool classInterfaceOnly, bool isCaseSensitive, bool throwException)
        {
            return this.parserService.GetSystemClass(baseTypeName, isCaseSensitive);
        }

        public override IClassBase SearchDelegate(string baseTypeName, bool isCaseSensitive, bool throwException)
        {
            return this.parserService.GetSystemClass(baseTypeName, isCaseSensitive);
        }

        public override IClassBase SearchEnum(string baseTypeName, bool isCaseSensitive, bool throwException)
        {
            return this.parserService.GetSystemClass(baseTypeName, isCaseSensitive);
        }
    }
}
