using ActiproSoftware.Text.Languages.CSharp.Implementation;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new CSharpSyntaxLanguage().
    /// </summary>
    internal static class Holder017
    {
        public static CSharpSyntaxLanguage Create()
        {
            return new CSharpSyntaxLanguage();
        }
    }
}
