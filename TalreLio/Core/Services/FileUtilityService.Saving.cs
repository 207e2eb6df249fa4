using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.Core.Services
{
  /// <summary>
  /// Members of the 021 copy that the documentation package calls, joined into the built copy.
  /// </summary>
  public sealed partial class FileUtilityService
  {
    /// <summary>
    /// Saves the content to file using the given encoding.
    /// </summary>
    public static void SaveContentToFile(string filePath, string content,
      Encoding enc)
    {
      if (File.Exists(filePath))
      {
        if (HasAttribute(filePath, FileAttributes.ReadOnly))
        {
          if (((IMessageService)ServiceManager.Services.GetService(
            typeof(IMessageService))).AskExclamation("The file '" + filePath +
            "' cannot be saved because it is write-protected.\nWould you like to overwrite it?",
            "Save of Read-Only file", MessageBoxButtons.YesNo) == DialogResult.Yes)
          {
            RemoveAttribute(filePath, FileAttributes.ReadOnly);
          }
          else
          {
            return;
          }
        }
      }

      // OpenOrCreate does not truncate. SetLength trims any old tail beyond the new text.
      using (FileStream stream = File.Open(filePath, FileMode.OpenOrCreate,
        FileAccess.Write, FileShare.None))
      using (StreamWriter sw = new StreamWriter(stream, enc))
      {
        sw.BaseStream.Seek(0, SeekOrigin.Begin);
        sw.Write(content);
        sw.Flush();
        stream.SetLength(stream.Position);
      }
    }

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
