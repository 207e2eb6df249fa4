using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeDelegate.Type.
    /// </summary>
    internal static class HarborBeacon
    {
        public static CodeTypeRef GetTypeRef(CodeDelegate codeDelegate)
        {
            return codeDelegate.Type;
        }
    }
}
