/*
 * Loads the code-analysis library from the IDE's language-services folder on first access and
 * keeps it in a static field for the reflection helpers.
 */
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System.IO;
using System.Reflection;

namespace DocumentationMaintenance
{
  internal static class CodeAnalysisAssemblyLoader
  {
    private static Assembly RoslynAssembly;

    public static Assembly CodeAnalysisAssembly
    {
      get
      {
        if (CodeAnalysisAssemblyLoader.RoslynAssembly == null)
        {
          string path = Path.Combine(FileUtilityService.IdePath, "CommonExtensions\\Microsoft\\ManagedLanguages\\VBCSharp\\LanguageServices\\Microsoft.CodeAnalysis.dll");
          // When the file is missing, the failure is only logged and null is returned, so the
          // check runs again on the next access.
          if (File.Exists(path))
            CodeAnalysisAssemblyLoader.RoslynAssembly = Assembly.Load(File.ReadAllBytes(path));
          else
            UnhandledExceptionManager.LogHandler("Loading CodeAnalysisAssembly. The \"" + path + "\" does not exist.");
        }
        return CodeAnalysisAssemblyLoader.RoslynAssembly;
      }
    }
  }
}
