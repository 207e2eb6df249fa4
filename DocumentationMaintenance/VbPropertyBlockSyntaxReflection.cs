/*
 * Resolves through reflection the Visual Basic property block syntax type and its Accessors and
 * PropertyStatement properties. Each result lands in a static field after the first successful
 * lookup and is returned from there; both property accessors go through NodeType(), which loads
 * from VisualBasicAssemblyLoader.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class VbPropertyBlockSyntaxReflection
    {
        
        private static Type nodeType;
        
        private static PropertyInfo accessorsProperty;
        
        private static PropertyInfo propertyStatementProperty;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Type NodeType()
        {
            if (ReferenceEquals(nodeType, null))
            {
                nodeType = VisualBasicAssemblyLoader.VisualBasicAssembly().GetType("Microsoft.CodeAnalysis.VisualBasic.Syntax.PropertyBlockSyntax");
            }
            return nodeType;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo AccessorsProperty()
        {
            if (ReferenceEquals(accessorsProperty, null))
            {
                // No locking guards these fields, so simultaneous first calls may each perform the
                // lookup and store the result.
                accessorsProperty = NodeType().GetProperty("Accessors");
            }
            return accessorsProperty;
        }
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static PropertyInfo PropertyStatementProperty()
        {
            if (ReferenceEquals(propertyStatementProperty, null))
            {
                // Includes inherited public properties; yields null when no property has this
                // exact name.
                propertyStatementProperty = NodeType().GetProperty("PropertyStatement");
            }
            return propertyStatementProperty;
        }
    }
}
