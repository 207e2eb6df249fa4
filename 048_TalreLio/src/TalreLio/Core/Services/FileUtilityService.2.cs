using System;
using System.IO;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.Core.Services
{
  /// <summary>
  /// Member of the 021 copy that the documentation package calls, joined into the built copy.
  /// </summary>
  public sealed partial class FileUtilityService
  {
    /// <summary>
    /// Saves the file content of a project file to the file.
    /// </summary>
    /// <param name="projectFile"></param>
    public static void SaveProjectFile(IProjectFile projectFile)
    {
      if (projectFile != null)
      {
        string filePath = projectFile.FullName;
        if (!String.IsNullOrEmpty(filePath))
        {
          if (File.Exists(filePath))
          {
            try
            {
              IAmbienceAddInService ideService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
              // Opening the file in the IDE lets Document.Save write the editor's current text.
              // Failures are only logged.
              Document doc = ideService.OpenFileInActiveDocument(filePath);
              if (doc != null)
              {
                doc.Save(filePath);
              }
            }
            catch (Exception exc)
            {
              UnhandledExceptionManager.LogExceptionHandler(
                "FileUtilityService.SaveProjectFile: ", exc);
            }
          }
        }
      }
    }
  }
}
