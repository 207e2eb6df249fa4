/*
 * Exposes by reflection the Visual Basic attribute syntax type together with its Name and
 * ArgumentList properties. Each is resolved once, on first call, and served from a static field
 * afterward; both property accessors start from NodeType(), which reads the assembly from
 * VisualBasicAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class VbAttributeSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo nameProperty;
        
        private static PropertyInfo argumentListProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.AttributeSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo NameProperty()
        {
            if (ReferenceEquals(nameProperty, null))
            {
                // Resolved against the type from NodeType(); if that is null, this throws
                // NullReferenceException.
                nameProperty = NodeType().GetProperty("Name");
            }
            return nameProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo ArgumentListProperty()
        {
            if (ReferenceEquals(argumentListProperty, null))
            {
                // Null if no public property of this name exists on the type.
                argumentListProperty = NodeType().GetProperty("ArgumentList");
            }
            return argumentListProperty;
        }
    }
}
