namespace DocComments
{
    /// <summary>
    /// The template files of the help build. Their names belong to the package's hidden table
    /// (RegistryValueNames): nothing is decoded, so no name comes back (null).
    /// </summary>
    internal static class ProductInfo
    {
        internal enum TemplateFileKind
        {
            Comments,
            Manifest,
            Reflection,
            SandcastleConfig
        }

        public static string GetFileName(TemplateFileKind kind)
        {
            return null;
        }
    }
}
