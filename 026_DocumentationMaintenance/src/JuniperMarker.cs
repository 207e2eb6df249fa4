using ActiproSoftware.Text.Languages.CSharp.Implementation;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new CSharpProjectAssembly(name).
    /// </summary>
    internal static class JuniperMarker
    {
        public static CSharpProjectAssembly Create(string name)
        {
            return new CSharpProjectAssembly(name);
        }
    }
}
