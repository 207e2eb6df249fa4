using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for references.AddMsCorLib().
    /// </summary>
    internal static class InstanceHolder47
    {
        public static void AddDefault(IAssemblyReferenceCollection references)
        {
            references.AddMsCorLib();
        }
    }
}
