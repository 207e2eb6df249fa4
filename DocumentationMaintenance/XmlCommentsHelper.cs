using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Code-model helpers of the help build.
    /// </summary>
    internal static class XmlCommentsHelper
    {
        /// <summary>
        /// The element whose comments are collected for a property: its parent type.
        /// </summary>
        public static object GetCodeElementFromProperty(CodeProperty property)
        {
            return property.Parent;
        }
    }
}
