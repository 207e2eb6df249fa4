/*
 * Loads the C# code analysis assembly from the IDE install folder once and caches it in a static
 * field for the C# syntax reflection helpers; a missing file is logged and null is returned.
 */
using System.IO;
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
            if (ReferenceEquals(cSharpAssembly, null))
            {
                string assemblyPath = Path.Combine(TalreLio.Core.Services.FileUtilityService.IdePath, "CommonExtensions\\Microsoft\\ManagedLanguages\\VBCSharp\\LanguageServices\\Microsoft.CodeAnalysis.CSharp.dll");
                if (File.Exists(assemblyPath))
                {
                    // Reads only the assembly identity from the file; Assembly.Load then binds by
                    // that name rather than by path.
                    cSharpAssembly = Assembly.Load(AssemblyName.GetAssemblyName(assemblyPath));
                }
                else
                {
                    // The field stays null, so each later call checks the path and logs again.
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(string.Concat("Loading CSharpAssembly. The \"", assemblyPath, "\" does not exist."));
                }
            }
            return cSharpAssembly;
        }
    }
}
