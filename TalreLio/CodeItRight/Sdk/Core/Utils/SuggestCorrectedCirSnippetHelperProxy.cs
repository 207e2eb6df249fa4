namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    /// <summary>
    /// Represents a proxy for the Core's SuggestCorrectedCirSnippetHelper class.
    /// </summary>
    public sealed class SuggestCorrectedCirSnippetHelperProxy
    {
        /// <summary>
        /// This message constant is not referenced by any of the methods in this class.
        /// </summary>
        private const string CODE_ELEMENT_OBJECT_NULL = "Code Element not found.";

        /// <summary>
        /// Static-only proxy; the private constructor prevents instances.
        /// </summary>
        private SuggestCorrectedCirSnippetHelperProxy(){}

        /// <summary>
        /// Gets a unique name according to the specified code element. The new unique name is derived from the baseName.
        /// </summary>
        /// <param name="baseName">The variable's base name.</param>
        /// <param name="codeElement">The code element for which a unique name is suggested.</param>
        /// <returns>Returns a unique name suggestion derived from the specified baseName argument.</returns>
        public static string GetUniqueName(string baseName, object codeElement)
        {   
            // Forwards to the core helper. The uniqueness context is whatever the helper derives
            // from codeElement, which is passed through untyped as an object.
            return TalreLio.Core.Utils.SuggestCorrectedCirSnippetHelper.GetUniqueName(baseName, codeElement);
        }

        /// <summary>
        /// Determines whether the baseName argument is a unique name in the context of the specified code element.
        /// </summary>
        /// <param name="baseName">The variable's base name.</param>
        /// <param name="codeElement">The code element whether the baseName is unique or not.</param>
        /// <returns>Returns true if the baseName is unique; otherwise false.</returns>
        public static bool IsUniqueName(string baseName, object codeElement)
        {
            // Checks baseName as given, without generating any variant; pair it with GetUniqueName
            // when a replacement name is needed.
            return TalreLio.Core.Utils.SuggestCorrectedCirSnippetHelper.IsUniqueName(baseName, codeElement);
        }

        /// <summary>
        /// Generates a unique name by appending an integer number to the base name.
        /// </summary>
        /// <param name="baseName">The variable's base name.</param>
        /// <returns>The variable's generated unique name.</returns>
        public static string GenerateUniqueName(string baseName)
        {
            // Takes no code element, so any uniqueness can only be judged by the helper itself,
            // not against a particular scope.
            return TalreLio.Core.Utils.SuggestCorrectedCirSnippetHelper.GenerateUniqueName(baseName);
        }

        /// <summary>
        /// Determines whether the specified fullQualifiedName is a unique type name in the specified projectName 
        /// context.
        /// </summary>
        /// <param name="projectName">The project's  unique name.</param>
        /// <param name="fullQualifiedName">The type's full qualified name.</param>
        /// <param name="isCaseSensitive">If this boolean flag is true that means that the comparing is case-sensitive.</param>
        /// <returns>Returns true if the specified type name is unique in the specified project context; otherwise returns false.</returns>
        public static bool IsUniqueTypeName(string projectName, string fullQualifiedName, bool isCaseSensitive)
        {
            // The project is identified by name, and isCaseSensitive decides whether names that
            // differ only in case count as duplicates.
            return TalreLio.Core.Utils.SuggestCorrectedCirSnippetHelper.IsUniqueTypeName(projectName, fullQualifiedName, 
                isCaseSensitive);
        }
    }
}
