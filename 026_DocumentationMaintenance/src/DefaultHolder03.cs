using ActiproSoftware.Text.Languages.VB.Implementation;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new VBProjectAssembly(name).
    /// </summary>
    internal static class DefaultHolder03
    {
        public static VBProjectAssembly Create(string name)
        {
            return new VBProjectAssembly(name);
        }
    }
}
