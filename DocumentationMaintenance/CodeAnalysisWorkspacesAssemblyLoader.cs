/*
 * Loads the workspaces library of the code-analysis API from the IDE's language-services folder on
 * first access and caches it in a static field.
 */
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System.IO;
using System.Reflection;

namespace DocumentationMaintenance
{
  internal static class CodeAnalysisWorkspacesAssemblyLoader
  {
    private static Assembly RoslynAssembly;

    public static Assembly CodeAnalysisWorkspacesAssembly
    {
      get
      {
        if (CodeAnalysisWorkspacesAssemblyLoader.RoslynAssembly == null)
        {
          string path = Path.Combine(FileUtilityService.IdePath, "CommonExtensions\\Microsoft\\ManagedLanguages\\VBCSharp\\LanguageServices\\Microsoft.CodeAnalysis.Workspaces.dll");
          // The assembly is loaded from the bytes read into memory rather than by path. A missing
          // file is only logged, and the field stays null.
          if (File.Exists(path))
            CodeAnalysisWorkspacesAssemblyLoader.RoslynAssembly = Assembly.Load(File.ReadAllBytes(path));
          else
            UnhandledExceptionManager.LogHandler("Loading CodeAnalysisWorkspacesAssembly. The \"" + path + "\" does not exist.");
        }
        return CodeAnalysisWorkspacesAssemblyLoader.RoslynAssembly;
      }
    }
  }
}
