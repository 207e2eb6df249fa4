// Stand-in for the language extensions of ActiproSoftware.Text.Languages.DotNet (a code editor library; not served on NuGet for net48 here):
// a .NET language given the project assembly its documents resolve against, and its display-item classifications.
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace ActiproSoftware.Text.Languages.DotNet
{
    public static class DotNetSyntaxLanguageExtensions
    {
        public static void RegisterProjectAssembly(this ISyntaxLanguage language, IProjectAssembly projectAssembly)
        {
            SyntaxLanguage syntaxLanguage = language as SyntaxLanguage;
            if (syntaxLanguage != null)
            {
                syntaxLanguage.RegisterService(projectAssembly);
            }
        }

        /// <summary>The classification types of completion-list items (the stand-in colours nothing).</summary>
        public static void RegisterDisplayItemClassificationTypeProviders(this ISyntaxLanguage language)
        {
        }
    }
}
