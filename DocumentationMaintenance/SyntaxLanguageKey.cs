namespace DocumentationMaintenance
{
    /// <summary>
    /// The keys of the editor's syntax languages.
    /// </summary>
    internal static class SyntaxLanguageKey
    {
        public const string CSharp = "CSharp";
    }
}
