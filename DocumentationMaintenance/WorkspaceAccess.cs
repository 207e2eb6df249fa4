/*
 * Uses reflection to find the Visual Studio workspace type in the language services assembly and
 * that type's public CurrentSolution instance property. Both are cached in static fields so each
 * lookup succeeds once and is reused. IsWorkspaceAvailable reports whether both the language
 * services assembly and the code analysis assembly are present.
 */
namespace DocumentationMaintenance {
    using System;
    using System.Reflection;
    using TalreLio.Core.ExceptionHandling;

    static class WorkspaceAccess {
    
        static Type workspaceType;
        static PropertyInfo currentSolutionProperty;
    
        public static Type WorkspaceType() {
            
            // While the assembly is missing or GetType finds no such type, the field stays null,
            // so each call tries again and may log again.
            if(ReferenceEquals(workspaceType, null))
            {
                if(LanguageServicesLoader.LanguageServicesAssembly() != null) {
                    workspaceType = LanguageServicesLoader.LanguageServicesAssembly().GetType("Microsoft.VisualStudio.LanguageServices.VisualStudioWorkspace");
                }
                else {
                    UnhandledExceptionManager.LogHandler("Cannot load the Microsoft.VisualStudio.LanguageServices assembly.");
                }
            }
            
            return workspaceType;
        }
        
        public static PropertyInfo CurrentSolutionProperty() {
            
            if(ReferenceEquals(currentSolutionProperty, null)) {
                // Depends on WorkspaceType having resolved; a null type ends here with an
                // exception before anything is cached.
                Type a = WorkspaceType().UnderlyingSystemType;
                PropertyInfo[] i = a.GetProperties();
                currentSolutionProperty = 
                    a.GetProperty("CurrentSolution", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            }
            
            return currentSolutionProperty;
        }
        
        /// <summary>
        /// The language services check comes first, so the code analysis assembly is only examined
        /// when the language services DLL loaded.
        /// </summary>
        public static bool IsWorkspaceAvailable() {
            if(LanguageServicesLoader.LanguageServicesAssembly() != null) {
                return CodeAnalysisAssemblyLoader.CodeAnalysisAssembly != null;
            }
        
            return false;
        }
    }
}
