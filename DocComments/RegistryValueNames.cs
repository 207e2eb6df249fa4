namespace DocComments
{
    /// <summary>
    /// The package's table of hidden names (the help build's file, type and method names, the
    /// format of the version text, the registered user's values). The table is hidden: nothing is
    /// decoded here, so every name and value comes back as nothing (null).
    /// </summary>
    internal static class RegistryValueNames
    {
        internal enum ValueNameKeys
        {
            ApplyBuildAssemblerVerbosity,
            ApplyConfigurationCore,
            AssemblerLoader,
            AssemblerLoaderAssemblyName,
            BuildComponents,
            CommentFile,
            Comments,
            ConceptualConfigFile,
            Dispose,
            LicenseKey,
            ProductName,
            ReferenceConfigFile,
            Reflection,
            ReflectionFile,
            TocFile,
            TopicFile,
            TopicMergeFile,
            Topics,
            UserName,
            Version2,
            VersionFormat,
            XmlComments
        }

        public static string GetName(ValueNameKeys key)
        {
            return null;
        }

        public static string GetValue(ValueNameKeys key)
        {
            return null;
        }

        public static string GetValueName(ValueNameKeys key)
        {
            return null;
        }
    }
}
