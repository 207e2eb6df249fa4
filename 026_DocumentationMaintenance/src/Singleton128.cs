using ActiproSoftware.Text.Languages.VB.Implementation;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new VBSyntaxLanguage().
    /// </summary>
    internal static class Singleton128
    {
        public static VBSyntaxLanguage Create()
        {
            return new VBSyntaxLanguage();
        }
    }
}
