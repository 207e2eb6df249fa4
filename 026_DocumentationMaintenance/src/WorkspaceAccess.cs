namespace DocumentationMaintenance {
    using System;
    using System.Reflection;
    using TalreLio.Core.ExceptionHandling;

    static class WorkspaceAccess {
    
        static Type workspaceType;
        static PropertyInfo currentSolutionProperty;
    
        /// <summary>
        /// Cached once resolved. It stays null while the language services assembly cannot be
        /// loaded, so callers must handle a null type.
        /// </summary>
        public static Type WorkspaceType() {
            
            if(GlyphMarker05.IsReferenceEqual(workspaceType, null))
            {
                if(GlyphMarker49.IsNotEqual(
                    LanguageServicesLoader.LanguageServicesAssembly(), null)) {
                    workspaceType = SelfInstanceHolder107.LoadType(
                        LanguageServicesLoader.LanguageServicesAssembly(), "Microsoft.VisualStudio.LanguageServices.VisualStudioWorkspace");
                }
                else {
                    UnhandledExceptionManager.LogHandler("Cannot load the Microsoft.VisualStudio.LanguageServices assembly.");
                }
            }
            
            return workspaceType;
        }
        
        /// <summary>
        /// The lookup repeats on every call until it returns a non-null property. Only public
        /// instance properties named CurrentSolution are matched.
        /// </summary>
        public static PropertyInfo CurrentSolutionProperty() {
            
            if(IronEasel.IsReferenceEqual(currentSolutionProperty, null)) {
                Type a = SelfHolder101.Resolve(WorkspaceType());
                PropertyInfo[] i = GlyphMarker103.GetProperties(a);
                currentSolutionProperty = 
                    MixedHolder02.GetProperty(a, "CurrentSolution", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            }
            
            return currentSolutionProperty;
        }
        
        /// <summary>
        /// Both assemblies must load. The language services assembly is checked first, so the code
        /// analysis assembly is not touched when the first one fails.
        /// </summary>
        public static bool IsWorkspaceAvailable() {
            if(GlyphMarker49.IsNotEqual(LanguageServicesLoader.LanguageServicesAssembly(), null)) {
                return GlyphMarker49.IsNotEqual(CodeAnalysisAssemblyLoader.CodeAnalysisAssembly, null);
            }
        
            return false;
        }
    }
}
