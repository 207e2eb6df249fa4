/*
 * Finds the Microsoft.VisualStudio.LanguageServices assembly under the IDE install path, loads it
 * on the first request and keeps it in a static field for later callers.
 */
using System.IO;
namespace DocumentationMaintenance {
    using System.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Services;

    static class LanguageServicesLoader {
        static Assembly languageServicesAssembly;
        public static Assembly LanguageServicesAssembly() {
            // The field is only set after a successful load. While the file is missing, every call
            // rebuilds the path, logs again and returns null.
            if(ReferenceEquals(languageServicesAssembly, null)) {
                string a = Path.Combine(FileUtilityService.IdePath, "CommonExtensions\\Microsoft\\ManagedLanguages\\VBCSharp\\LanguageServices\\Microsoft.VisualStudio.LanguageServices.dll"); 
                if(File.Exists(a)) {
                    // Loads by the assembly name read from the file rather than by path, so the
                    // runtime binds to that identity.
                    languageServicesAssembly = 
                        Assembly.Load(AssemblyName.GetAssemblyName(a));
                }
                else {
                    UnhandledExceptionManager.LogHandler(string.Concat("Loading LanguageServicesAssembly. The \"", a, "\" does not exist."));    
                }
            }
            
            return languageServicesAssembly;
        }
    }
}
