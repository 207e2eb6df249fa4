using System;
using System.Text;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using System.IO;

namespace CodeParsing
{
    /// <summary>
    /// This class represents a namespace and its name and contents.
    /// </summary>
    internal class ReflectionNamespace : INamespace
    {
        protected INamespace ParentNamespaceRef = null;

        protected ProjectDictionary ProjectMap = new ProjectDictionary();

        /// <summary>
        /// Created on first read of InnerNamespaces, so the field stays null until then.
        /// </summary>
        private NamespaceCollection innerNamespaces = null;

        /// <summary>
        /// Created on first read of InnerTypes; methods that index this field directly must read
        /// InnerTypes first.
        /// </summary>
        private ClassBaseListDictionary innerTypes = null;

        private bool hasExtensionMethods = false;

        /// <summary>
        /// This field keeps the fully qualified name of the object.
        /// </summary>
        protected string FullyQualifiedNameValue = string.Empty;

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="ReflectionNamespace"/> class.
        /// </summary>
        public ReflectionNamespace()
            : base()
        {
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
                if (FullyQualifiedNameValue == null)
                {
                    return null;
                }

                // Name keeps only the segment after the last '.' or '+', so "Outer.Inner+Nested"
                // gives "Nested"; a name with neither separator comes back whole.
                var fullName = (this).FullyQualifiedNameValue;

                var parts = fullName.Split(new[] { '.', '+' });
                // String.Split always returns at least one element, so this branch is always taken
                // and the fallback below is never reached.
                if (parts.Length > 0)
                {
                    return parts[parts.Length - 1];
                }
                return FullyQualifiedNameValue;
            }
        }

        /// <summary>
        /// This property returns the parent namespace of the current namespace.
        /// </summary>
        /// <example>
        /// If SysSimple.Diagnostics is the name of a namespace, the 
        /// ParentNamespace property returns the namespace object of the
        /// SysSimple namespace.
        /// </example>
        public INamespace ParentNamespace
        {
            get { return ParentNamespaceRef; }
            set { ParentNamespaceRef = value; }
        }

        public ProjectDictionary Projects
        {
            get { return ProjectMap; }
        }

        /// <summary>
        /// This is a collection of all inner namespaces that is contained
        /// by the current namespace.
        /// </summary>
        public NamespaceCollection InnerNamespaces
        {
            get
            {
                if (this.innerNamespaces == null)
                {
                    this.innerNamespaces = new NamespaceCollection();
                }
                return this.innerNamespaces;
            }
        }

        /// <summary>
        /// A collection of Type objects that are contained by the
        /// current namespace.
        /// <example>
        /// In the example Sample is a class defined in the current namespace.
        /// The compiler will create a Sample object for this class and it becomes
        /// a memeber of the current namespace object.
        /// </example>
        /// </summary>
        public ClassBaseListDictionary InnerTypes
        {
            get
            {
                if (this.innerTypes == null)
                {
                    this.innerTypes = new ClassBaseListDictionary();
                }
                return this.innerTypes;
            }
        }

        /// <summary>
        /// Returns true if this namespace contains some
        /// extended types.
        /// </summary>
        public bool HasExtensionMethods
        {
            get { return hasExtensionMethods; }
            set { this.hasExtensionMethods = value; }
        }

        /// <summary>
        /// Searchs the given extension method name and returns its type list.
        /// </summary>
        /// <param name="methodName">Method name.</param>
        /// <param name="isCaseSensitive">Returns true to case 
        /// sensitive, otherwise false</param>
        /// <returns>MethodCollection.</returns>
        public MethodCollection SearchExtensionMethod(string methodName, bool isCaseSensitive)
        {
            var methods = new MethodCollection();
            // When the flag is false the search returns an empty collection without looking at the
            // types, so whoever adds extension types must also set HasExtensionMethods.
            if (hasExtensionMethods == false) return methods;

            var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            // Reading InnerTypes here creates the dictionary, so the loop below can safely index
            // the field directly.
            var count = InnerTypes.Count;
            for (var index = 0; index < count; ++index)
            {
                var classInterface = innerTypes[index] as IClassInterface;
                if (classInterface == null) continue;

                if (classInterface.IsExtension == false) continue;

                // A system class stands for a compiled type, so it is swapped for the one the
                // parser service resolves by full name; types it cannot resolve are skipped.
                var systemClass = classInterface as ISystemClass;
                if (systemClass != null)
                {
                    classInterface = 
                        parserService.GetSystemClass(classInterface.FullyQualifiedName, isCaseSensitive);
                    if (classInterface == null)
                        continue;
                }
                // Results from every extension type are gathered, so an overload name found in
                // several types appears once per type.
                methods.AddRange(classInterface.SearchExtensionMethods(methodName));
            }
            return methods;
        }

        /// <summary>
        /// Searchs the given namespace object to find module member in the given
        /// namespace by using the given member name.
        /// </summary>
        /// <param name="memberName">Member name (property, method, field,event
        /// or property).</param>
        /// <param name="isCaseSensitive">True to return a case sensitive search,
        /// otherwise false.</param>
        /// <returns>Returns the found IMember object, otherwise null.</returns>
        public IMember SearchModuleMember(string memberName, bool isCaseSensitive)
        {
            var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // Module types are searched in dictionary order and the first match wins, so a later
            // module with the same member name is never reached.
            IMember member = null;
            var count = InnerTypes.Count;
            for (var index = 0; index < count; ++index)
            {
                var classInterface = InnerTypes[index] as IClassInterface;
                if (classInterface == null) continue;

                if (classInterface.ClassType != ClassType.Module) continue;

                var systemClass = classInterface as ISystemClass;
                if (systemClass != null)
                {
                    // Here the system class object itself is passed for resolution, not its full
                    // name as in the extension search.
                    classInterface =
                        parserService.GetSystemClass(systemClass, isCaseSensitive);
                    if (classInterface == null)
                        continue;
                }

                member = classInterface.SearchMember(memberName);
                if (member != null)
                {
                    return member;
                }
            }
            // Only reached when no module matched, so the value is always null here.
            return member;
        }

        /// <summary>
        /// Searchs the given namespace object to find module member in the given
        /// namespace by using the given member name.
        /// </summary>
        /// <param name="memberName">Member name (property, method, field,event
        /// or property).</param>
        /// <param name="isCaseSensitive">True to return a case sensitive search,
        /// otherwise false.</param>
        /// <returns>Returns the found IMember object, otherwise null.</returns>
        public IType SearchModuleType(string memberName, bool isCaseSensitive)
        {
            var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IType foundType = null;
            var count = InnerTypes.Count;
            for (var index = 0; index < count; ++index)
            {
                var classInterface = InnerTypes[index] as IClassInterface;
                if (classInterface == null) continue;

                if (classInterface.ClassType != ClassType.Module) continue;

                var systemClass = classInterface as ISystemClass;
                if (systemClass != null)
                {
                    classInterface =
                        parserService.GetSystemClass(systemClass, isCaseSensitive);
                    if (classInterface == null)
                        continue;
                }

                // Despite the parameter name, this looks for an inner type of each module, and the
                // first module that has one wins.
                foundType = classInterface.SearchInnerType(memberName, isCaseSensitive);
                if (foundType != null)
                {
                    return foundType;
                }
            }
            // Only reached when nothing matched, so this is always null.
            return foundType;
        }

        /// <summary>
        /// Gets the reflection name.
        /// </summary>
        /// <value>The reflection name.</value>
        public string ReflectionName
        {
            get
            {
                var builder = new StringBuilder();
                var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                // The "N:" prefix marks a namespace identifier; the name is built from the full
                // name, the parser's global namespace and the configured global alias, which falls
                // back to "global".
                builder.Append("N:" +
                    FullyQualifiedName.Replace(parserService.GlobalNamespace, propertyService.GetProperty("GlobalNamespaceAlias", "global")));
                return builder.ToString();
            }
        }

        /// <summary>
        /// Writes reflection information.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="writer">The writer.</param>
        public void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer)
        {
            // This sets the id attribute on an element the caller has already opened; the caller
            // also closes it.
            writer.WriteAttributeString("id", ReflectionName);

            // topicdata
            writer.WriteStartElement("topicdata");

            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();

            // apidata
            writer.WriteStartElement("apidata");

            var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // Built from the same three inputs as ReflectionName, without the "N:" prefix.
            writer.WriteAttributeString("name",
                FullyQualifiedName.Replace(parserService.GlobalNamespace, propertyService.GetProperty("GlobalNamespaceAlias", "global")));

            writer.WriteAttributeString("group", "namespace");
            writer.WriteEndElement();

            // elements
            writer.WriteStartElement("elements");

            // InnerTypes creates the dictionary on demand, so this check always passes.
            if (InnerTypes != null)
            {
                var count = InnerTypes.Count;
                for (var index = 0; index < count; ++index)
                {
                    var classBase = InnerTypes[index];
                    // Type parameters are kept in the dictionary but are not listed as elements.
                    if (classBase is ITypeParameter) continue;

                    writer.WriteStartElement("element");
                    writer.WriteAttributeString("api", classBase.ReflectionName);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // file
            writer.WriteStartElement("file");

            // Readable file names are used only when the resulting html path stays under 260
            // characters; longer paths, and every other naming method, use a name made from the
            // hashed reflection name.
            if (method == HelpFileNamingMethod.MemberName)
            {
                if (Path.Combine(Path.GetTempPath(), string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm", TalreLio.Core.Utils.ReflectionUtility.GetReflectionFileName(ReflectionName))).Length >= 260)
                {
                    int hashedName = Math.Abs(ReflectionName.GetHashCode());
                    writer.WriteAttributeString("name", hashedName.ToString());
                }
                else
                {
                    writer.WriteAttributeString("name", TalreLio.Core.Utils.ReflectionUtility.GetReflectionFileName(ReflectionName));
                }
            }
            else
            {
                int hashedName = Math.Abs(ReflectionName.GetHashCode());
                writer.WriteAttributeString("name", hashedName.ToString());
            }
            writer.WriteEndElement();
        }
    }
}
