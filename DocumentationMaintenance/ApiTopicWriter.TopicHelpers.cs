using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using System.Xml;
using System.Reflection;
using System.Collections;
using TalreLio.CodeObjectModel;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;


namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Writes one containers element holding a library element and, when present, namespace and
        /// type elements. The writer must be at a point where an element may start. Attributes are
        /// written straight after each WriteStartElement, before any child, because XmlWriter
        /// accepts attributes only there.
        /// </summary>
        public void WriteAssemblyInfo(IProject project, HelpFileNamingMethod naming, object gdType, XmlWriter writer)
        {
            writer.WriteStartElement("containers");
            writer.WriteStartElement("library");

            bool isLibrary = HasElements(gdType);

            string name = project != null ? project.Name : string.Empty;
            // Kind when a project is given: a Library project gives "DynamicallyLinkedLibrary".
            // Any other output type gives "WindowsApplication" if isLibrary is true and
            // "DynamicallyLinkedLibrary" if it is false. With no project both name and kind start
            // empty.
            string kind = project != null ?
                project.OutputType == ProjectOutputType.Library || !isLibrary
                    ? "DynamicallyLinkedLibrary" : "WindowsApplication"
                : string.Empty;

            object assembly = SymbolReflection.ContainingAssemblyProperty().GetValue(gdType, null);

            // A containing assembly's name overrides the project name. Kind is forced to the
            // library value only when isLibrary is false, so with no project, an assembly found
            // and isLibrary true, kind stays empty.
            if (assembly != null)
            {
                name = (string)SymbolReflection.NameProperty().GetValue(assembly, null);

                if (!isLibrary)
                    kind = "DynamicallyLinkedLibrary";
            }            

            // The same name serves as both assembly and module.
            writer.WriteAttributeString("assembly", name);
            writer.WriteAttributeString("module", name);
            writer.WriteAttributeString("kind", kind);

            // Closes library so that namespace and type are written as its siblings inside
            // containers.
            writer.WriteEndElement();

            object namespaceType = SymbolReflection.ContainingNamespaceProperty().GetValue(gdType, null);

            if (namespaceType != null)
            {
                writer.WriteStartElement("namespace");
                // The "N:" prefix marks a namespace id built from the full name that BuildFullName
                // returns.
                writer.WriteAttributeString("api", string.Concat("N:",
                    BuildFullName(namespaceType)));
                writer.WriteEndElement();
            }

            object type = SymbolReflection.ContainingTypeProperty().GetValue(gdType, null);

            if (type != null)
            {
                writer.WriteStartElement("type");
                // A containing type gets a "T:" id and ref="true"; a top-level symbol has no
                // containing type, so this element is skipped.
                writer.WriteAttributeString("api", string.Concat("T:",
                    BuildFullName(type)));

                writer.WriteAttributeString("ref", "true");

                writer.WriteEndElement();
            }

            // Closes the containers element opened at the start.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns "true" at the first attribute whose class text equals attributeName exactly, a
        /// case-sensitive match on the full ToString text. It returns "false" when the attribute
        /// list is missing, not enumerable, or has no match. Attributes with a null class are
        /// skipped.
        /// </summary>
        private string ContainsAttributeValue(object symbol, string attributeName)
        {
            IEnumerable attributes = SymbolReflection.GetAttributesMethod().Invoke(symbol, null) as IEnumerable;

            if (attributes != null)
            {
                foreach (object attribute in attributes)
                {
                    object attributeClass = AttributeDataReflection.AttributeClassProperty.GetValue(attribute, null);

                    if (attributeClass != null)
                    {
                        if (attributeClass.ToString().Equals(attributeName))
                        {
                            // contains
                            return "true";
                        }
                    }
                }
            }

            // not found
            return "false";
        }

        /// <summary>
        /// Mirror of ContainsAttributeValue: "false" as soon as a matching attribute class is
        /// found, otherwise "true", including when no attribute list is returned.
        /// </summary>
        private string MatchesNoAttributeValue(object symbol, string attributeName)
        {
            IEnumerable attributes = SymbolReflection.GetAttributesMethod().Invoke(symbol, null) as IEnumerable;

            if (attributes != null)
            {
                foreach (object attribute in attributes)
                {
                    object attributeClass = AttributeDataReflection.AttributeClassProperty.GetValue(attribute, null);

                    if (attributeClass != null)
                    {
                        if (attributeClass.ToString().Equals(attributeName))
                        {
                            // not contains
                            return "false";
                        }
                    }
                }
            }

            // not found
            return "true";
        }
        
        /// <summary>
        /// Builds the parenthesized parameter suffix for a property or method symbol. The property
        /// parameters are tried first; the method parameters are read only if that gave nothing.
        /// The result is empty for a null symbol, a symbol of neither kind, or zero parameters.
        /// Example: a method with a plain parameter and a ref-kind-1 parameter gives "(A,B@)",
        /// where A and B are the BuildReturnTypeName results for their types.
        /// </summary>
        private string BuildParameterList(object symbol)
        {
            StringBuilder builder = new StringBuilder();
            IEnumerable args = null;

            if (symbol != null)
            {
                if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(symbol.GetType()))
                    args = PropertySymbolAccessor.ParametersProperty().GetValue(symbol, null) as IEnumerable;
            }

            if (symbol != null && args == null)
            {
                if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(symbol.GetType()))
                    args = MethodSymbolAccessor.ParametersProperty().GetValue(symbol, null) as IEnumerable;
            }

            if (args != null)
            {
                // The count is read through a reflected "Length" property and unboxed as int, so
                // the parameter collection must expose Length. The count also decides where
                // separators go, so it must match the number of items enumerated.
                int length = (int)ReflectionUtility.GetProperty("Length", args);

                if (length > 0)
                {
                    builder.Append('(');

                    int index = 0;
                    foreach (object arg in args)
                    {                     
                        object argType = ParameterSymbolReflection.GetSymbolType().GetValue(arg, null);

                        if (argType != null)
                        {
                            builder.Append(BuildReturnTypeName(argType));

                            byte modifier = (byte)ParameterSymbolReflection.GetRefKind().GetValue(arg, null);

                            // Parameters with ref kind 1 or 2 get an '@' suffix after their type
                            // name.
                            if (modifier == 1 || modifier == 2)
                                builder.Append('@');
                        }
                        else
                        {
                            // A parameter with no readable type is written as System.Object,
                            // keeping the list's arity intact.
                            builder.Append("System.Object");
                        }

                        // separator
                        if (index < length - 1)
                            builder.Append(',');

                        index++;
                    }

                    builder.Append(')');
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Walks declaration nodes and passes each executable body to CollectTopics, sharing the
        /// same topics and members dictionaries. C# nodes are matched with IsSubclassOf, so the
        /// exact base node type itself does not match. Visual Basic nodes must match the reflected
        /// type exactly. Nodes of other kinds or languages add nothing. A null nodes sequence is
        /// ignored, but a null item inside it would throw on GetType.
        /// </summary>
        private void CollectReferencedTypes(object context, IEnumerable nodes, CodeLanguage language, Dictionary<string, ICollection<string>> topics,
            Dictionary<object, object> members)
        {
            if (nodes != null)
            {
                foreach (object item in nodes)
                {
                    Type tp = item.GetType();

                    if (language == CodeLanguage.CSharp)
                    {
                        if (tp.IsSubclassOf(CSharpBaseMethodDeclarationSyntaxReflection.NodeType()))
                        {
                            // For C# methods the Body is passed as read, even if it is null.
                            CollectTopics(context, CSharpBaseMethodDeclarationSyntaxReflection.BodyProperty().GetValue(item, null), language, topics, members);
                        }
                        else if (tp.IsSubclassOf(BasePropertyDeclarationCache.NodeType()))
                        {
                            // Property-like C# declarations contribute one body per accessor in
                            // their accessor list.
                            object accessorList = BasePropertyDeclarationCache.AccessorList().GetValue(item, null);

                            if (accessorList != null)
                            {
                                IEnumerable accessors = AccessorListCache.Accessors().GetValue(accessorList, null) as IEnumerable;

                                if (accessors != null)
                                {
                                    foreach (object accessor in accessors)
                                    {
                                        CollectTopics(context, AccessorDeclarationCache.Body().GetValue(accessor, null), language, topics, members);
                                    }
                                }
                            }
                        }
                    }
                    else if (language == CodeLanguage.Basic)
                    {
                        // In Visual Basic the statements live on the enclosing method block, so
                        // the method statement's parent is used rather than the statement itself.
                        if (tp == MethodStatementReflector.SyntaxType())
                        {
                            object parent = MethodStatementReflector.Parent().GetValue(item, null);

                            if (parent != null)
                            {
                                if (parent.GetType() == VbMethodBlockSyntaxReflection.NodeType())
                                {
                                    CollectTopics(context, VbMethodBlockSyntaxReflection.StatementsProperty().GetValue(parent, null), language, topics, members);
                                }
                            }
                        }
                        else if (tp == VbPropertyStatementSyntaxReflection.NodeType())
                        {
                            object parent = VbPropertyStatementSyntaxReflection.ParentProperty().GetValue(item, null);

                            if (parent != null)
                            {
                                // Property statements are resolved through their parent property
                                // block, and each accessor block's statements are collected.
                                if (parent.GetType() == VbPropertyBlockSyntaxReflection.NodeType())
                                {
                                    IEnumerable accessors = VbPropertyBlockSyntaxReflection.AccessorsProperty().GetValue(parent, null) as IEnumerable;

                                    if (accessors != null)
                                    {
                                        foreach (object accessor in accessors)
                                        {
                                            CollectTopics(context, VbAccessorBlockSyntaxReflection.StatementsProperty().GetValue(accessor, null), language, topics, members);
                                        }
                                    }
                                }
                            }
                        }
                        else if (tp == VbEventStatementSyntaxReflection.NodeType())
                        {
                            object parent = VbEventStatementSyntaxReflection.ParentProperty().GetValue(item, null);

                            if (parent != null)
                            {
                                // Event statements follow the same pattern through the parent
                                // event block and its accessors.
                                if (parent.GetType() == EventBlockReflector.SyntaxType())
                                {
                                    IEnumerable accessors = EventBlockReflector.Accessors().GetValue(parent, null) as IEnumerable;

                                    if (accessors != null)
                                    {
                                        foreach (object accessor in accessors)
                                        {
                                            CollectTopics(context, VbAccessorBlockSyntaxReflection.StatementsProperty().GetValue(accessor, null), language, topics, members);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the node's location through the reflected GetLocation method and resolves it the
        /// same way ResolveDocumentation does.
        /// </summary>
        public object ResolveMember(object node)
        {
            return ResolveDocumentation(SyntaxNodeAccessor.GetLocationMethod().Invoke(node, new object[0]));
        }

        public object ResolveDocumentation(object location)
        {
            // Returns null when the location has no source tree, for example a symbol defined in
            // metadata.
            object sourceTree = LocationAccessor.SourceTreeProperty().GetValue(location, null);

            if (sourceTree != null)
            {
                // The project lookup service comes from the global service manager. Nothing is
                // resolved unless a solution is currently open.
                ProjectLookupService lookup = (ProjectLookupService)ServiceManager.Services.GetService(
                    typeof(ProjectLookupService));

                if (lookup.GetOpenSolution() != null)
                {
                    // The source tree's file path, or null if it is not a string, is what
                    // ResolveTarget matches within the open solution.
                    string filePath = SyntaxTreeAccessor.FilePathProperty().GetValue(sourceTree, null) as string;

                    return ResolveTarget(lookup.GetOpenSolution(), filePath);
                }
            }

            return null;
        }
    }
}
