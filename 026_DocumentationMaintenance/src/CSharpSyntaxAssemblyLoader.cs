namespace DocumentationMaintenance
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    internal static class CSharpSyntaxAssemblyLoader
    {
        
        private static Assembly cSharpAssembly;
        
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static Assembly LoadCSharpAssembly()
        {
            if (AssemblyIsNull.IsReferenceEqual(cSharpAssembly, null))
            {
                // Loads the copy shipped inside the environment, so the syntax types match those
                // the editor itself produces.
                string assemblyPath = PathCombiner.Combine(TalreLio.Core.Services.FileUtilityService.IdePath, "CommonExtensions\\Microsoft\\ManagedLanguages\\VBCSharp\\LanguageServices\\Microsoft.CodeAnalysis.CSharp.dll");
                if (SingletonHolder24.Exists(assemblyPath))
                {
                    cSharpAssembly = SingletonHolder0362.LoadAssembly(ValueHolder19.GetAssemblyName(assemblyPath));
                }
                else
                {
                    // The field stays null here, so each later call checks the file again, logs
                    // again and returns null.
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(SelfHolder002.Concat("Loading CSharpAssembly. The \"", assemblyPath, "\" does not exist."));
                }
            }
            return cSharpAssembly;
        }
    }
}
