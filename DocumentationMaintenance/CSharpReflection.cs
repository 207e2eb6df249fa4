/*
 * Provides lazily filled caches of reflection handles for C# syntax node types and some of their
 * properties, so callers can inspect syntax trees without a compile-time reference to the syntax
 * assembly. Each static class resolves one node type by its full name from the assembly returned
 * by CSharpSyntaxAssemblyLoader.LoadCSharpAssembly(), then resolves named properties on that type.
 * A property accessor always goes through its class's NodeType(), so the type lookup happens
 * before any property lookup. After the first successful lookup, the stored value is returned with
 * no further reflection. No locks are taken, so concurrent first calls may each do the lookup, and
 * the last write is the one kept.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Caches the attribute-list node type and its Attributes property, which holds the individual
    /// attributes inside one bracketed list.
    /// </summary>
    internal static class AttributeListCache
    {
        /// <summary>
        /// Stays null until the first NodeType() call; it is shared by every caller in the process
        /// for the lifetime of the AppDomain.
        /// </summary>
        private static Type nodeType;

        private static PropertyInfo attributesProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            // ReferenceEquals compares references directly and bypasses the == operator that Type
            // defines. If Assembly.GetType cannot find the name, it returns null, so the field
            // stays null and the lookup is tried again on the next call.
            if (ReferenceEquals(nodeType, null))
            {
                // The full type name must match exactly, including namespace and case, because
                // Assembly.GetType(string) does an exact, case-sensitive match and returns null
                // rather than throwing when nothing matches.
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.AttributeListSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Attributes()
        {
            // On the first call, NodeType() runs first and then GetProperty("Attributes") runs;
            // later calls skip both. If NodeType() returned null, the chained GetProperty call
            // would throw a NullReferenceException here.
            if (ReferenceEquals(attributesProperty, null))
            {
                // GetProperty(string) searches only public instance and static properties. It
                // returns null when there is no match and throws AmbiguousMatchException when more
                // than one property has that name.
                attributesProperty = NodeType().GetProperty("Attributes");
            }

            return attributesProperty;
        }
    }

    /// <summary>
    /// Caches the node type for the parenthesized argument list that follows an attribute name, and
    /// that list's Arguments property.
    /// </summary>
    internal static class AttributeArgumentListCache
    {
        private static Type nodeType;

        private static PropertyInfo argumentsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.AttributeArgumentListSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Arguments()
        {
            if (ReferenceEquals(argumentsProperty, null))
            {
                argumentsProperty = NodeType().GetProperty("Arguments");
            }

            return argumentsProperty;
        }
    }

    /// <summary>
    /// Caches the single-attribute node type along with its Name and ArgumentList properties. A
    /// caller reads Name to identify the attribute and ArgumentList to reach its arguments, which
    /// AttributeArgumentListCache.Arguments then enumerates.
    /// </summary>
    internal static class AttributeCache
    {
        private static Type nodeType;

        private static PropertyInfo nameProperty;

        private static PropertyInfo argumentListProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.AttributeSyntax");
            }

            return nodeType;
        }

        /// <summary>
        /// Worked trace: the first Name() call finds nameProperty null, calls NodeType(), which
        /// loads the assembly and stores the AttributeSyntax type, then stores GetProperty("Name").
        /// A second Name() call returns the stored object straight away.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Name()
        {
            if (ReferenceEquals(nameProperty, null))
            {
                nameProperty = NodeType().GetProperty("Name");
            }

            return nameProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo ArgumentList()
        {
            if (ReferenceEquals(argumentListProperty, null))
            {
                argumentListProperty = NodeType().GetProperty("ArgumentList");
            }

            return argumentListProperty;
        }
    }

    /// <summary>
    /// Resolves properties on the abstract base type shared by property-like declarations. A
    /// PropertyInfo taken from a base type can be read from an instance of any derived type, so one
    /// cached handle serves every such declaration kind.
    /// </summary>
    internal static class BasePropertyDeclarationCache
    {
        private static Type nodeType;

        private static PropertyInfo accessorListProperty;

        private static PropertyInfo attributeListsProperty;

        private static PropertyInfo modifiersProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.BasePropertyDeclarationSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo AccessorList()
        {
            if (ReferenceEquals(accessorListProperty, null))
            {
                accessorListProperty = NodeType().GetProperty("AccessorList");
            }

            return accessorListProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo AttributeLists()
        {
            if (ReferenceEquals(attributeListsProperty, null))
            {
                attributeListsProperty = NodeType().GetProperty("AttributeLists");
            }

            return attributeListsProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Modifiers()
        {
            if (ReferenceEquals(modifiersProperty, null))
            {
                modifiersProperty = NodeType().GetProperty("Modifiers");
            }

            return modifiersProperty;
        }
    }

    /// <summary>
    /// Caches only the base field-declaration type and its AttributeLists property. Its elements
    /// are attribute lists whose Attributes property comes from AttributeListCache.
    /// </summary>
    internal static class BaseFieldDeclarationCache
    {
        private static Type nodeType;

        private static PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.BaseFieldDeclarationSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo AttributeLists()
        {
            if (ReferenceEquals(attributeListsProperty, null))
            {
                attributeListsProperty = NodeType().GetProperty("AttributeLists");
            }

            return attributeListsProperty;
        }
    }

    /// <summary>
    /// Caches the delegate declaration type and its AttributeLists property, following the same
    /// attribute-list path as fields and properties.
    /// </summary>
    internal static class DelegateDeclarationCache
    {
        private static Type nodeType;

        private static PropertyInfo attributeListsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.DelegateDeclarationSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo AttributeLists()
        {
            if (ReferenceEquals(attributeListsProperty, null))
            {
                attributeListsProperty = NodeType().GetProperty("AttributeLists");
            }

            return attributeListsProperty;
        }
    }

    /// <summary>
    /// Caches only a node type with no property handles, so callers can use it for type checks such
    /// as IsInstanceOfType against syntax nodes.
    /// </summary>
    internal static class ThrowStatementCache
    {
        private static Type nodeType;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.ThrowStatementSyntax");
            }

            return nodeType;
        }
    }

    /// <summary>
    /// Caches the argument-list type used by invocations and object creations, along with its
    /// Arguments property. It is separate from AttributeArgumentListCache because the two hold
    /// different node types.
    /// </summary>
    internal static class ArgumentListCache
    {
        private static Type nodeType;

        private static PropertyInfo argumentsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.ArgumentListSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Arguments()
        {
            if (ReferenceEquals(argumentsProperty, null))
            {
                argumentsProperty = NodeType().GetProperty("Arguments");
            }

            return argumentsProperty;
        }
    }

    /// <summary>
    /// Caches the object-creation expression type with its Type property, the type being
    /// constructed, and its ArgumentList property, which leads into ArgumentListCache.Arguments.
    /// </summary>
    internal static class ObjectCreationCache
    {
        private static Type nodeType;

        private static PropertyInfo typeProperty;

        private static PropertyInfo argumentListProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.ObjectCreationExpressionSyntax");
            }

            return nodeType;
        }

        /// <summary>
        /// Inside this class the field declarations still use System.Type, because a type-name
        /// lookup considers only types and not methods. This method is a separate member that
        /// returns the cached handle for the syntax property named "Type".
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Type()
        {
            if (ReferenceEquals(typeProperty, null))
            {
                typeProperty = NodeType().GetProperty("Type");
            }

            return typeProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo ArgumentList()
        {
            if (ReferenceEquals(argumentListProperty, null))
            {
                argumentListProperty = NodeType().GetProperty("ArgumentList");
            }

            return argumentListProperty;
        }
    }

    /// <summary>
    /// Caches only the invocation-expression node type; no property handles are resolved for it
    /// here.
    /// </summary>
    internal static class InvocationExpressionCache
    {
        private static Type nodeType;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.InvocationExpressionSyntax");
            }

            return nodeType;
        }
    }

    /// <summary>
    /// Caches the type-declaration node type and its Members property, which lists the member
    /// declarations inside a class, struct or interface body.
    /// </summary>
    internal static class TypeDeclarationCache
    {
        private static Type nodeType;

        private static PropertyInfo membersProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.TypeDeclarationSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Members()
        {
            if (ReferenceEquals(membersProperty, null))
            {
                membersProperty = NodeType().GetProperty("Members");
            }

            return membersProperty;
        }
    }

    /// <summary>
    /// Caches the namespace-declaration type and its Name property. Only the type named here is
    /// resolved; GetType matches no other declaration kind.
    /// </summary>
    internal static class NamespaceDeclarationCache
    {
        private static Type nodeType;

        private static PropertyInfo nameProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.NamespaceDeclarationSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Name()
        {
            if (ReferenceEquals(nameProperty, null))
            {
                nameProperty = NodeType().GetProperty("Name");
            }

            return nameProperty;
        }
    }

    /// <summary>
    /// Caches the accessor-list type and its Accessors property, whose elements are the nodes
    /// described by AccessorDeclarationCache.
    /// </summary>
    internal static class AccessorListCache
    {
        private static Type nodeType;

        private static PropertyInfo accessorsProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.AccessorListSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Accessors()
        {
            if (ReferenceEquals(accessorsProperty, null))
            {
                accessorsProperty = NodeType().GetProperty("Accessors");
            }

            return accessorsProperty;
        }
    }

    /// <summary>
    /// VariableDeclarationCache and VariableDeclaratorCache cache only node types. They match the
    /// value that EventFieldDeclarationCache.Declaration returns and the entries within it.
    /// </summary>
    internal static class VariableDeclarationCache
    {
        private static Type nodeType;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.VariableDeclarationSyntax");
            }

            return nodeType;
        }
    }

    internal static class VariableDeclaratorCache
    {
        private static Type nodeType;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.VariableDeclaratorSyntax");
            }

            return nodeType;
        }
    }

    /// <summary>
    /// Caches the accessor node type and its Body property, the block of statements for one
    /// accessor.
    /// </summary>
    internal static class AccessorDeclarationCache
    {
        private static Type nodeType;

        private static PropertyInfo bodyProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.AccessorDeclarationSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Body()
        {
            // The Body property handle comes from the accessor type itself, so it must be read
            // from an accessor node, not from the accessor list that contains it.
            if (ReferenceEquals(bodyProperty, null))
            {
                bodyProperty = NodeType().GetProperty("Body");
            }

            return bodyProperty;
        }
    }

    /// <summary>
    /// Caches the common member-declaration base type, which a caller can use to check whether a
    /// node is any kind of member.
    /// </summary>
    internal static class MemberDeclarationCache
    {
        private static Type nodeType;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.MemberDeclarationSyntax");
            }

            return nodeType;
        }
    }

    /// <summary>
    /// Caches the event-field declaration type with its Declaration property, the variable
    /// declaration that holds the event names, and its Modifiers property, the modifier tokens.
    /// </summary>
    internal static class EventFieldDeclarationCache
    {
        private static Type nodeType;

        private static PropertyInfo declarationProperty;

        /// <summary>
        /// This field is held separately from BasePropertyDeclarationCache's modifiers handle
        /// because each is resolved against a different declaring type.
        /// </summary>
        private static PropertyInfo modifiersProperty;

        [System.Runtime.CompilerServices.SpecialName]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = CSharpSyntaxAssemblyLoader.LoadCSharpAssembly().GetType("Microsoft.CodeAnalysis.CSharp.Syntax.EventFieldDeclarationSyntax");
            }

            return nodeType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Declaration()
        {
            if (ReferenceEquals(declarationProperty, null))
            {
                declarationProperty = NodeType().GetProperty("Declaration");
            }

            return declarationProperty;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static PropertyInfo Modifiers()
        {
            if (ReferenceEquals(modifiersProperty, null))
            {
                modifiersProperty = NodeType().GetProperty("Modifiers");
            }

            return modifiersProperty;
        }
    }
}
