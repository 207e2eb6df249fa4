/*
 * Static helpers for files and paths in an IDE extension. They find the install and IDE folders,
 * list, copy and delete directory trees, and convert between absolute and project-relative paths.
 * They also read text with encoding detection and read or write project files through the open
 * editor where possible. The project-item readers try the editor buffer first through the add-in
 * service and fall back to the file on disk, and the project writers replace the editor text when
 * a document is available and otherwise write to disk. Directory listings go through helpers that
 * return null instead of throwing on denied access and retry over-long paths through
 * ZetaLongPaths, so callers test for null. Install and IDE paths are computed lazily into static
 * fields, and the disk fallback for regions reuses one static StringBuilder that is cleared on
 * each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Win32.SafeHandles;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using ZetaLongPaths;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualBasic;
using TalreLio.Core.Utils;

namespace TalreLio.Core.Services
{
  /// <summary>
  /// Provides an utility service for file operations.
  /// </summary>
  public sealed class FileUtilityService : AbstractService
  {
    #region members

    /// <summary>
    /// Set through RootPath and reset in UnloadService; the local of the same name in
    /// IsDirectoryMappedOrNetwork shadows it and does not touch this field.
    /// </summary>
    private static string rootPath;
    /// <summary>
    /// Lazy cache for InstalledAppPath; null means not yet computed, and UnloadService resets it so
    /// the next read looks the folder up again.
    /// </summary>
    private static string installDir;
    /// <summary>
    /// Lazy cache for IdePath; UnloadService does not reset it, so it keeps its first non-null
    /// value for the life of the process.
    /// </summary>
    private static string idePath;
    /// <summary>
    /// Lazy cache for IdePrivateAssembliesPath, kept across UnloadService like idePath.
    /// </summary>
    private static string ideAssSharedDir;
    /// <summary>
    /// Split characters for AbsoluteToRelativePath; on Windows these are backslash and colon, so
    /// 'C:\a' splits into 'C', '' and 'a'. RelativeToAbsolutePath uses the first as its separator
    /// and the second to recognize drive-qualified input.
    /// </summary>
    private static readonly char[] dirSeparators = new char[] 
    { Path.DirectorySeparatorChar, Path.VolumeSeparatorChar };
    /// <summary>
    /// Matches a drive letter with colon and backslash, such as 'C:\x', or a leading double
    /// backslash for UNC paths; forms like 'C:x' or a single leading backslash do not match.
    /// Compiled once and shared by every call.
    /// </summary>
    private static readonly Regex IsAbsolutePathRegex = new Regex(
      @"^(([a-zA-Z]:\\)|(\\\\)).*", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Shared buffer for the disk fallback in GetProjectFileRegionContent; it starts at the default
    /// capacity of 16, which makes AllocateContentBuffer replace it with a 1 MB builder on first
    /// use.
    /// </summary>
    private static StringBuilder content = new StringBuilder();

    #endregion members

    #region properties

    /// <summary>
    /// Gets the default encoding.
    /// </summary>
    /// <value>The default encoding.</value>
    public static Encoding DefaultEncoding
    {
      // A new UTF-8 encoding that emits no byte order mark is created on each read, so
      // SaveContentToFile writes files without a BOM and GetContentFromFile decodes raw bytes
      // without one.
      get { return new UTF8Encoding(false); }
    }

    /// <summary>
    /// Gets or sets the application's root path.
    /// </summary>
    /// <value>The root path.</value>
    public static string RootPath
    {
      get { return rootPath; }
      set { rootPath = value; }
    }

    /// <summary>
    /// Gets the GhostDoc installation path.
    /// </summary>
    /// <value>The installation path.</value>
    public static string InstalledAppPath
    {
      get
      {
        // Computed once and cached until UnloadService clears the field.
        if (installDir == null)
        {
          // In VSIX mode the folder of the executing assembly is used directly; otherwise the
          // registry value InstallDir is read with that folder as its default, and the folder
          // replaces the value again when it is empty or names no existing directory.
          if (Constants.IsVSIX)
          {
            try
            {
              installDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().
                Location);
            }
            catch (Exception) {}
          }
          else
          {
            installDir = RegistryAccess.GetGlobalStringRegistryValue("InstallDir",
              Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            try
            {
              if (string.IsNullOrEmpty(installDir) || 
                !Directory.Exists(installDir))
              {
                installDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().
                  Location);
              }
            }
            catch (Exception) {}
          }
        }

        // The trailing separator lets callers append a file name directly; after the first read
        // the cached value already ends with it and is returned unchanged.
        if (!installDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          installDir = installDir + Path.DirectorySeparatorChar;
        }

        return installDir;
      }
    }


    /// <summary>
    /// Gets the path of the Microsoft Visual Studio installation directory.
    /// </summary>
    /// <value>The IDE installation directory.</value>
    public static string IdePath
    {
      get
      {
        // Path.GetDirectoryName returns null for a null devenv path, and in that case the lookup
        // runs again on the next read.
        if (idePath == null)
        {
          idePath = Path.GetDirectoryName(RegistryAccess.GetDevenvPath());
        }
        if (idePath != null)
        {
          // An empty directory is returned as is rather than becoming a lone separator.
          if (idePath.Length > 0 && !idePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
          {
            idePath = idePath + Path.DirectorySeparatorChar;
          }
        }

        return idePath;
      }
    }

    /// <summary>
    /// Returns true for UNC paths and for paths whose root matches a drive of any type but Fixed,
    /// such as network, removable or CD-ROM drives. Empty input, unknown roots and exceptions give
    /// false, and exceptions are logged.
    /// </summary>
    public static bool IsDirectoryMappedOrNetwork(string path)
    {
      try
      {
        if (!string.IsNullOrEmpty(path))
        {

          // The length check keeps a bare double backslash from counting as UNC; such input goes
          // on to the drive lookup instead.
          if (path.Length > 2)
          {
            if (path.StartsWith(@"\\"))
            {
              return true;
            }
          }

          string rootPath = Path.GetPathRoot(path);
          DriveInfo[] driveInfoCollection = DriveInfo.GetDrives();
          foreach (DriveInfo driveInfo in driveInfoCollection)
          {
            // Drive names have the form 'D:\', the same form Path.GetPathRoot gives for a rooted
            // local path, so whole roots are compared ignoring case; a relative path has an empty
            // root and falls through to false.
            if (string.Compare(driveInfo.Name, rootPath, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
              return driveInfo.DriveType != DriveType.Fixed;
            }
          }
        }
      }
      catch (Exception x)
      {
        UnhandledExceptionManager.LogExceptionHandler("IsDirectoryMappedOrNetwork: ", x);
      }

      return false;
    }

    /// <summary>
    /// Regex.IsMatch throws ArgumentNullException for a null path; see IsAbsolutePathRegex for the
    /// accepted forms.
    /// </summary>
    public static bool IsAbsolutePath(string path)
    {
      return IsAbsolutePathRegex.IsMatch(path);
    }

    /// <summary>
    /// Decides whether a JavaScript file looks minified: true for names ending in .min.js,
    /// otherwise true when one of the first lines, or the last line of a short file, is longer than
    /// 300 characters. Files without the .js extension give false without being read.
    /// </summary>
    public static bool IsJSMinified(string fileName)
    {
      // The extension test is case-sensitive, so 'APP.JS' is not examined and returns false.
      if (".js".Equals(Path.GetExtension(Path.GetFileName(fileName)))) 
      {

        // Example: 'jquery.min.js' gives 'jquery.min', which ends with '.min' and returns true
        // before the file is opened.
        string fname = Path.GetFileNameWithoutExtension(fileName);
        if (!string.IsNullOrEmpty(fname))
        {
          if (fname.Length > 3)
          {
            if (fname.EndsWith(".min", StringComparison.CurrentCultureIgnoreCase))
            {
              return true;
            }
          }
        }

        // A missing or locked file makes File.Open throw, and the exception reaches the caller.
        string content = string.Empty;
        using (FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read,
                            FileShare.Read))
        using (StreamReader stream = new StreamReader(fs))
        {
          content = stream.ReadToEnd();
        }

        if (!string.IsNullOrEmpty(content))
        {
          // i holds the position of the current newline and j the previous one, so i - j is a line
          // length counting one break character. Example: a first line of 350 characters puts the
          // first newline at 350, and 350 - 0 > 300 returns true.
          const int maxLines = 20;
          const int maxLengthOfLine = 300;
          int numberOfLines = 0, i = 0, j = 0;
          while ((i = content.IndexOf('\n', i)) >= 0)
          {
            if (i - j > maxLengthOfLine)
            {
              return true;
            }

            j = i;
            i++;
            // The count is tested after the length check, so 22 newline-terminated lines are
            // measured before a file with short lines is declared not minified.
            if (numberOfLines > maxLines)
            {
              return false;
            }

            numberOfLines++;
          }

          // The loop ends only when no newline is left, which leaves i at -1, so the text after
          // the last newline, or the whole file when it has none, is measured here.
          if (i == -1)
          {
            if (content.Length - j > maxLengthOfLine)
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Finds the IDE folder for a given Visual Studio version from the registry and returns it with
    /// a trailing separator. Problems are only logged: a missing devenv path still flows on,
    /// Path.GetDirectoryName then yields null, and null is returned.
    /// </summary>
    public static string GetIdePathByVersion(string runVersion)
    {
      string devenvPath = RegistryAccess.GetDevenvPath(runVersion);
      if (devenvPath == null || devenvPath.Trim().Length == 0 || !File.Exists(devenvPath))
      {
        UnhandledExceptionManager.LogHandler(
        string.Concat("GetIdePathByVersion : ", devenvPath,", runVersion: ", runVersion));
      }
      string idePath = Path.GetDirectoryName(devenvPath);
      if (idePath != null)
      {
        if (idePath.Length > 0 && !idePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          idePath = idePath + Path.DirectorySeparatorChar;
        }
      }

      // This second log fires when the version string is empty or the computed folder is empty or
      // missing; it does not change the returned value.
      if (runVersion != null && idePath != null)
      {
        if (runVersion.Length == 0 || (idePath.Length == 0 ||
          !Directory.Exists(idePath)))
        {
          UnhandledExceptionManager.LogHandler(
            "GetIdePathByVersion, idePath problem : " + idePath);
        }
      }

      return idePath;
    }

    /// <summary>
    /// Folder named PrivateAssemblies beside the devenv executable, cached after the first
    /// successful lookup and returned with a trailing separator, or null while the devenv path is
    /// unknown.
    /// </summary>
    public static string IdePrivateAssembliesPath
    {
      get
      {
        if (ideAssSharedDir == null)
        {
          string ideDir = RegistryAccess.GetDevenvPath();
          if (ideDir != null)
          {
            ideAssSharedDir = Path.Combine(Path.GetDirectoryName(ideDir),
              "PrivateAssemblies");
          }
        }

        if (ideAssSharedDir != null)
        {
          if (!ideAssSharedDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
          {
            ideAssSharedDir = ideAssSharedDir + Path.DirectorySeparatorChar;
          }
        }

        return ideAssSharedDir;
      }
    }

    #endregion properties

    #region methods

    /// <summary>
    /// Adds nothing to the base initialization; the path properties fill their caches on first read
    /// instead.
    /// </summary>
    public override void InitializeService()
    {
      base.InitializeService();
    }

    public override void UnloadService()
    {
      // Only the root and install paths are reset; the IDE folder caches survive an unload and a
      // later reload of the service.
      rootPath = null;
      installDir = null;

      base.UnloadService();
    }

    /// <summary>
    /// True only when every flag in the mask is set; File.GetAttributes throws for a missing file.
    /// </summary>
    internal static bool HasAttribute(string fileName, FileAttributes attributes)
    {
      return (File.GetAttributes(fileName) & attributes) == attributes;
    }

    /// <summary>
    /// Tests the ReadOnly bit and clears the given flag by XOR only when the two match; the callers
    /// in this class pass ReadOnly, so the XOR turns a set bit off.
    /// </summary>
    private static void RemoveAttribute(string fileName, FileAttributes attributes)
    {
      if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) == attributes)
      {
        File.SetAttributes(fileName, File.GetAttributes(fileName) ^ attributes);
      }
    }

    #region CopyDirectoryFiles

    /// <summary>
    /// Creates a copy of the directory and its content to a desired destination.
    /// </summary>
    /// <param name="sourcePath">Source path.</param>
    /// <param name="destinationPath">Destination path.</param>
    public static bool CopyDirectoryFiles(string sourcePath, string destinationPath)
    {
      // Both paths get a trailing backslash so that child names can be appended by plain
      // concatenation in the recursive call.
      sourcePath = sourcePath.EndsWith(@"\") ? sourcePath : sourcePath + @"\";
      destinationPath = destinationPath.EndsWith(@"\") ? destinationPath :
        destinationPath + @"\";

      try
      {
        // A missing source copies nothing and still returns true; the destination is created only
        // when the source exists.
        if (Directory.Exists(sourcePath))
        {
          if (!Directory.Exists(destinationPath))
            Directory.CreateDirectory(destinationPath);

          // Existing files in the destination are overwritten. If a listing helper returns null
          // the foreach throws, and the catch below turns that into false.
          foreach (string filePath in DirectoryGetFiles(sourcePath))
          {
            FileInfo fileInfo = new FileInfo(filePath);
            fileInfo.CopyTo(string.Format(@"{0}\{1}", destinationPath,
              fileInfo.Name), true);
          }

          // Subfolders recurse depth first; the first failing subtree stops the copy with false
          // and leaves whatever was already copied in place.
          foreach (string dirPath in DirectoryGetDirectories(sourcePath))
          {
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
            if (!CopyDirectoryFiles(dirPath,
              destinationPath + dirInfo.Name))
            {
              return false;
            }
          }
        }

        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    #endregion CopyDirectoryFiles

    #region IsDirectoryEmpty

    /// <summary>
    /// Only files directly in the folder count, so a folder holding just subfolders is reported
    /// empty; a missing or unreadable folder yields a null listing and also counts as empty.
    /// </summary>
    public static bool IsDirectoryEmpty(string directory)
    {
      string[] files = DirectoryGetFiles(directory, "*.*");
      if (files == null || files.Length == 0)
      {
        return true;
      }

      return false;
    }

    #endregion IsDirectoryEmpty

    #region SwapFiles

    /// <summary>
    /// Not a symmetric exchange: fileName1 is moved to tempFileName when one is given, then
    /// fileName2 is copied over fileName1. Afterwards fileName1 holds the content of fileName2, the
    /// temp file holds the old fileName1 and fileName2 is untouched. With a null tempFileName the
    /// old fileName1 is simply overwritten. Failures are logged and not rethrown, so a failed copy
    /// after the move leaves fileName1 absent.
    /// </summary>
    public static void SwapFiles(string fileName1, string fileName2, string tempFileName)
    {
      try
      {
        if (tempFileName != null)
        {
          // An older temp file is deleted first because File.Move fails when its target exists.
          if (File.Exists(tempFileName))
          {
            File.Delete(tempFileName);
          }
          File.Move(fileName1, tempFileName);
        }
        File.Copy(fileName2, fileName1, true);
      }
      catch (Exception x)
      {
        UnhandledExceptionManager.LogExceptionHandler(x);
      }
    }

    #endregion SwapFiles

    #region FindDirectory

    /// <summary>
    /// Looks for basePath under the Program Files folder on each fixed drive in turn and returns
    /// the first one that exists, or an empty string when none does.
    /// </summary>
    public static string FindDirectory(string basePath)
    {
      StringBuilder progFilesDir = new StringBuilder();
      // A 64-bit process, or a 32-bit one under WOW64 where PROCESSOR_ARCHITEW6432 is set,
      // searches the 32-bit folder from ProgramFiles(x86); a 32-bit system uses ProgramFiles.
      if (8 == IntPtr.Size
        || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
      {
        progFilesDir.Append(Environment.GetEnvironmentVariable("ProgramFiles(x86)"));
        UnhandledExceptionManager.LogHandler("FindDirectory, ProgramFiles(x86): \"" +
          progFilesDir.ToString() + "\"");
      }
      else
      {
        progFilesDir.Append(Environment.GetEnvironmentVariable("ProgramFiles"));
        UnhandledExceptionManager.LogHandler("FindDirectory, ProgramFiles: \"" +
         progFilesDir.ToString() + "\"");
      }

      // The builder is emptied and refilled with the full path so that the drive letter can be
      // changed in place for each drive tried.
      string fullBasePath = Path.Combine(progFilesDir.ToString(), basePath);
      progFilesDir.Length = 0;
      progFilesDir.Append(fullBasePath);
      UnhandledExceptionManager.LogHandler("FindDirectory, base path: \"" +
        progFilesDir.ToString() + "\"");

      foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
      {
        if (driveInfo.DriveType == DriveType.Fixed)
        {
          // Replaces only the first character, the drive letter, with the first character of the
          // drive name. Example: 'C:\Program Files (x86)\Tool' becomes 'D:\Program Files
          // (x86)\Tool' for drive 'D:\'; each pass overwrites the letter left by the previous one.
          progFilesDir.Replace(progFilesDir.ToString()[0], driveInfo.ToString()[0],
            0, 1);
          if (Directory.Exists(progFilesDir.ToString()))
          {
            return progFilesDir.ToString();
          }
        }
      }

      return String.Empty;
    }

    #endregion FindDirectory

    #region DirectoryExists

    /// <summary>
    /// Existence check that logs each outcome; any exception while building the DirectoryInfo or
    /// reading Exists is logged and gives false.
    /// </summary>
    public static bool DirectoryExists(string dirName)
    {
      try
      {
        UnhandledExceptionManager.LogHandler(String.Format(
          "Checking \"{0}\" directory on existence...", dirName));

        DirectoryInfo di = new DirectoryInfo(dirName);
        if (!di.Exists)
        {
          try
          {
            // An attributes value of -1 is logged as plain nonexistence and any other value by
            // name; Enum.GetName returns null for combined flags, so those are logged with an
            // empty name.
            if (di.Attributes == (FileAttributes)(-1))
            {
              UnhandledExceptionManager.LogHandler(String.Format(
                "The directory \"{0}\" does not exist", dirName));
            }
            else
            {
              UnhandledExceptionManager.LogHandler(String.Format(
                "The directory \"{0}\" does not exist. Attributes: {1}", dirName,
                Enum.GetName(typeof(FileAttributes), di.Attributes)));
            }
          }
          catch (Exception x)
          {
            // Reading Attributes can throw for a path that is present but cannot be reached, and
            // this message records that case.
            UnhandledExceptionManager.LogHandler(String.Format(
              "The directory \"{0}\" exists but not accessible due to exception: " +
              "{1}, {2}", dirName, x.Message, x.ToString()));
          }

          return false;
        }

        UnhandledExceptionManager.LogHandler(String.Format(
          "The directory \"{0}\" exists", dirName));

        return true;
      }
      catch (Exception x)
      {
        UnhandledExceptionManager.LogHandler(String.Format(
          "The directory \"{0}\" initialization failed with exception: {1}, {2}",
          dirName, x.Message, x.ToString()));

        return false;
      }
    }

    #endregion DirectoryExists

    #region absolute to relative path conversion and vice versa

    /// <summary>
    /// Builds the path to absPath relative to baseDirectoryPath, splitting both on the directory
    /// and volume separators. Example: base 'C:\a\b' and target 'C:\a\c\f.txt' split into
    /// 'C','','a','b' and 'C','','a','c','f.txt'; three segments match, one '..\' is added for 'b',
    /// and the result is '..\c\f.txt'. A null argument gives an empty string.
    /// </summary>
    public static string AbsoluteToRelativePath(string baseDirectoryPath, string absPath)
    {
      if (baseDirectoryPath != null)
      {
        if (absPath != null)
        {

          // gets the common portion of the two paths
          string[] baseDirs = 
            baseDirectoryPath.Split(dirSeparators);
          string[] absDirs = 
            absPath.Split(dirSeparators);
          // A trailing separator on the base gives an empty last segment, which is not a folder.
          int baseLength = baseDirs[baseDirs.Length - 1].Length == 0 ? baseDirs.Length - 1 : baseDirs.Length;

          int i = 0;
          // Segments are compared with case-sensitive Equals, so a target 'c:\x' shares no segment
          // with a base 'C:\x'.
          for (; i < Math.Min(baseDirs.Length, absDirs.Length); i++)
          {
            if (!baseDirs[i].Equals(absDirs[i]))
            {
              break;
            }
          }
          // With no shared first segment, such as a different drive, absPath is returned unchanged
          // rather than made relative.
          if (i == 0)
          {
            return absPath;
          }

          StringBuilder result = new StringBuilder();

          // appends the trailing ../ for each path segment that wasn't matched
          if (i >= baseLength)
          {
            // Every base folder matched, so the target lies inside the base: base 'C:\a\b\' and
            // target 'C:\a\b\f.txt' give '.\f.txt'.
            result.Append('.');
            result.Append(Path.DirectorySeparatorChar);
          }
          else
          {
            // One '..' per unmatched base folder; baseLength leaves out an empty trailing segment,
            // so a trailing separator on the base adds no extra level.
            for (int j = i; j < baseLength; j++)
            {
              result.Append("..");
              result.Append(Path.DirectorySeparatorChar);
            }
          }

          // appends the rest of the absolute path
          result.Append(String.Join(Path.DirectorySeparatorChar.ToString(), absDirs, i,
            absDirs.Length - i));

          return result.ToString();
        }
      }

      return String.Empty;
    }

    /// <summary>
    /// Resolves relPath against baseDirectoryPath, splitting both on the directory separator only,
    /// so a drive such as 'C:' stays whole in the first base segment. A null argument gives an
    /// empty string.
    /// </summary>
    public static string RelativeToAbsolutePath(string baseDirectoryPath, string relPath)
    {
      if (baseDirectoryPath != null)
      {
        if (relPath != null)
        {

          // Input holding a volume separator, such as 'D:\x\f.txt', is taken as already absolute
          // and returned as is; where both separators are the same character this test is skipped.
          if ((dirSeparators[0] != dirSeparators[1]) && (relPath.IndexOf(dirSeparators[1]) != -1))
          {
            return relPath;
          }

          // splits the base path and relative path
          // 0 - drive on appropriate platform
          string[] baseDirs = 
            baseDirectoryPath.Split(new char[] {dirSeparators[0]});
          string[] relDirs =
            relPath.Split(new char[] {dirSeparators[0]});
          // A trailing separator on the base gives an empty last segment, which is not a folder.
          int baseLength = baseDirs[baseDirs.Length - 1].Length == 0 ? baseDirs.Length - 1 : baseDirs.Length;

          int i = 0;
          // i counts the leading '..' segments, each of which removes one folder from the end of
          // the base.
          for (; i < relDirs.Length; i++)
          {
            if (!relDirs[i].Equals(".."))
            {
              break;
            }
          }

          // A single segment is appended directly: base 'C:\a' and 'f.txt' give 'C:\a\f.txt'.
          if (relDirs.Length == 1)
          {
            return baseDirectoryPath + dirSeparators[0]  + relDirs[0];
          }

          if (i == 0)
          {
            // Without leading '..', a relPath starting with '.' loses its first segment, so
            // '.\x\f.txt' on base 'C:\a' gives 'C:\a\x\f.txt'; any other relPath is appended
            // whole.
            if (relPath.StartsWith(".", StringComparison.Ordinal))
            {
              return baseDirectoryPath + dirSeparators[0]  +
                 String.Join(Path.DirectorySeparatorChar.ToString(), relDirs, 1, relDirs.Length - 1);               
            }
            else
            {
              return baseDirectoryPath + dirSeparators[0] + 
                String.Join(Path.DirectorySeparatorChar.ToString(), relDirs);
            }
          }

          // Keeps baseLength - i base segments and appends the rest of relPath. Example: base
          // 'C:\a\b\c' and '..\..\x\f.txt' give i = 2, keep 'C:' and 'a', and produce
          // 'C:\a\x\f.txt'. More '..' than base folders clamps the kept count to zero, leaving a
          // result that starts with a separator.
          return String.Join(Path.DirectorySeparatorChar.ToString(), baseDirs, 
            0, Math.Max(0, baseLength - i)) + dirSeparators[0] + 
                String.Join(Path.DirectorySeparatorChar.ToString(), relDirs , i, 
                relDirs.Length - i);
        }
      }

      return String.Empty;
    }

    #endregion absolute to relative path conversion and vice versa

    /// <summary>
    /// Sorts the array in place, oldest creation time first; every element must be a FileInfo or
    /// the comparer's cast throws.
    /// </summary>
    public static void SortFilesByCreationTimeInDirectory(FileInfo[] files)
    {
      Array.Sort(files, new FileUtilityService.FileCreationTimeComparer());
    }

    /// <summary>
    /// Accepts an optional 'X:\' or double-backslash prefix, folder segments that are '.', '..' or
    /// names without \ / : * ? " | &lt; &gt;, and a final name of the same characters that neither
    /// starts nor ends with a dot or space, so '.gitignore' and 'name.' fail. The regex is built
    /// anew on each call, and a null name throws.
    /// </summary>
    public static bool IsValidFileName(string fileName)
    {
      return new Regex(@"^(([a-zA-Z]:|\\)\\)?(((\.)|(\.\.)|([^\\/:\*\?""\|<>\." +
            @" ](([^\\/:\*\?""\|<>\. ])|([^\\/:\*\?""\|<>]*[^\\/:\*\?""\|<>\. ]))?" +
            @"))\\)*[^\\/:\*\?""\|<>\. ](([^\\/:\*\?""\|<>\. ])" +
            @"|([^\\/:\*\?""\|<>]*[^\\/:\*\?""\|<>\. ]))?$").IsMatch(fileName);
    }

    /// <summary>
    /// Orders FileInfo objects by CreationTime, earliest first, for
    /// SortFilesByCreationTimeInDirectory.
    /// </summary>
    private sealed class FileCreationTimeComparer : IComparer
    {
      public FileCreationTimeComparer()
      {
      }
      public int Compare(Object x, Object y)
      {
        FileInfo leftFileInfo = (FileInfo)x;
        FileInfo rightFileInfo = (FileInfo) y;
        return leftFileInfo.CreationTime.CompareTo(rightFileInfo.CreationTime);
      }
    }

    #region codeobjectmodel

    /// <summary>
    /// Returns true only when File.Exists finds the file; File.Exists gives false for null, empty
    /// or inaccessible paths rather than throwing.
    /// </summary>
    internal static bool IsNotNullOrEmpty(string pathFile)
    {
      if (!File.Exists(pathFile))
      {
        return false;
      }

      return true;
    }

    #endregion codeobjectmodel

    /// <summary>
    /// Direct wrapper over DirectoryGetDirectories; the result is null when the listing fails.
    /// </summary>
    public static string[] EnumerateDirectories(string directory, string pattern)
    {
      return DirectoryGetDirectories(directory, pattern);
    }

    /// <summary>
    /// Defaults to a recursive search.
    /// </summary>
    public static string[] EnumerateFiles(string directory, string pattern)
    {
      return EnumerateFiles(directory, pattern, true);
    }

    /// <summary>
    /// Collects matches depth first, with the files of a folder ahead of those of its subfolders,
    /// and always returns an array. Folders that deny access contribute nothing, but a missing
    /// folder makes the directory listing throw when recursive is true.
    /// </summary>
    public static string[] EnumerateFiles(string directory,
      string pattern, bool recursive)
    {
      StringCollection files = new StringCollection();

      string[] foundFiles = DirectoryGetFiles(directory, pattern);
      if (foundFiles != null)
      {
        files.AddRange(foundFiles);
      }

      if (recursive)
      {
        string[] dirs = DirectoryGetDirectories(directory, "*");
        if (dirs != null)
        {
          foreach (string dir in dirs)
          {
            files.AddRange(EnumerateFiles(dir, pattern, recursive));
          }
        }
      }

      string[] result = new string[files.Count];
      files.CopyTo(result, 0);

      return result;
    }

    /// <summary>
    /// Returns the files matching pattern, or null when the folder is missing, access is denied or
    /// the long-path retry fails. A pattern with '|' is split into parts: '*.cs|*.vb' lists '*.cs'
    /// then '*.vb', and a file matching both parts appears twice.
    /// </summary>
    public static string[] DirectoryGetFiles(string directory, string pattern)
    {
      string[] files = null;
      try
      {
        if (pattern.IndexOf('|') > 0)
        {
          ArrayList filesTmp = new ArrayList();
          string[] parts = pattern.Split(new char[]{'|'}, 
            StringSplitOptions.RemoveEmptyEntries);
          foreach (string patternPart in parts)
          {
            filesTmp.AddRange(Directory.GetFiles(directory,
              patternPart.Trim()));
          }

          files = new string[filesTmp.Count];
          filesTmp.CopyTo(files, 0);
        }
        else
        {
          files = Directory.GetFiles(directory, pattern);
        }
      }
      catch (DirectoryNotFoundException)
      {
      }
      catch (UnauthorizedAccessException exc)
      {
        UnhandledExceptionManager.LogHandler("DirectoryGetFiles error: " + exc.Message);
      }
      catch (PathTooLongException)
      {
        // Paths beyond the classic length limit are retried through ZetaLongPaths, and its file
        // objects are mapped back to full path strings; errors there are logged and leave the
        // result null.
        UnhandledExceptionManager.LogHandler("DirectoryGetFiles long dir:\"" +
          directory + "\"");
        try
        {
          ZlpDirectoryInfo di = new ZlpDirectoryInfo(directory);
          if (di != null)
          {
            ZlpFileInfo[] fs = di.GetFiles(pattern);
            if (fs != null)
            {
              int fsCount = fs.Length;
              files = new string[fsCount];
              for (int i = 0; i < fsCount; i++)
              {
                files[i] = fs[i].FullName;
              }
            }
          }
        }
        catch (Exception x)
        {
          UnhandledExceptionManager.LogExceptionHandler("DirectoryGetFiles: ", x);
        }
      }

      return files;
    }

    /// <summary>
    /// Same contract as the file helpers except that a missing directory is not caught, so
    /// DirectoryNotFoundException reaches the caller; denied access returns null without logging.
    /// </summary>
    public static string[] DirectoryGetDirectories(string directory, string pattern)
    {
      string[] result = null;
      try
      {
        result = Directory.GetDirectories(directory, pattern);
      }
      catch (UnauthorizedAccessException)
      {
      }
      catch (PathTooLongException)
      {
        UnhandledExceptionManager.LogHandler("DirectoryGetFiles long dir:\"" +
          directory + "\"");
        try
        {
          ZlpDirectoryInfo di = new ZlpDirectoryInfo(directory);
          if (di != null)
          {
            ZlpDirectoryInfo[] dis = di.GetDirectories(pattern);
            if (dis != null)
            {
              int disCount = dis.Length;
              result = new string[disCount];
              for (int i = 0; i < disCount; i++)
              {
                result[i] = dis[i].FullName;
              }
            }
          }
        }
        catch (Exception x)
        {
          UnhandledExceptionManager.LogExceptionHandler("DirectoryGetDirectories: ",
            x);
        }
      }

      return result;
    }

    /// <summary>
    /// Overload taking a SearchOption; AllDirectories lists the whole subtree in one call, and the
    /// long-path retry passes the option on.
    /// </summary>
    public static string[] DirectoryGetDirectories(string directory,
      string pattern, SearchOption option)
    {
      string[] result = null;
      try
      {
        result = Directory.GetDirectories(directory, pattern, option);
      }
      catch (UnauthorizedAccessException)
      {
      }
      catch (PathTooLongException)
      {
        UnhandledExceptionManager.LogHandler("DirectoryGetFiles long dir:\"" +
          directory + "\"");
        try
        {
          ZlpDirectoryInfo di = new ZlpDirectoryInfo(directory);
          if (di != null)
          {
            ZlpDirectoryInfo[] dis = di.GetDirectories(pattern, option);
            if (dis != null)
            {
              int disCount = dis.Length;
              result = new string[disCount];
              for (int i = 0; i < disCount; i++)
              {
                result[i] = dis[i].FullName;
              }
            }
          }
        }
        catch (Exception x)
        {
          UnhandledExceptionManager.LogExceptionHandler("DirectoryGetDirectories: ",
            x);
        }
      }

      return result;
    }

    /// <summary>
    /// Lists all subfolders with no pattern, under the same null-on-failure rules as the pattern
    /// overload.
    /// </summary>
    public static string[] DirectoryGetDirectories(string directory)
    {
      string[] result = null;
      try
      {
        result = Directory.GetDirectories(directory);
      }
      catch (UnauthorizedAccessException)
      {
      }
      catch (PathTooLongException)
      {
        UnhandledExceptionManager.LogHandler("DirectoryGetFiles long dir:\"" +
          directory + "\"");
        try
        {
          ZlpDirectoryInfo di = new ZlpDirectoryInfo(directory);
          if (di != null)
          {
            ZlpDirectoryInfo[] dis = di.GetDirectories();
            if (dis != null)
            {
              int disCount = dis.Length;
              result = new string[disCount];
              for (int i = 0; i < disCount; i++)
              {
                result[i] = dis[i].FullName;
              }
            }
          }
        }
        catch (Exception x)
        {
          UnhandledExceptionManager.LogExceptionHandler("DirectoryGetDirectories: ",
            x);
        }
      }

      return result;
    }

    /// <summary>
    /// Lists every file directly in the folder; a missing folder or denied access gives null, and
    /// long paths are retried through ZetaLongPaths.
    /// </summary>
    public static string[] DirectoryGetFiles(string directory)
    {
      string[] result = null;
      try
      {
        result = Directory.GetFiles(directory);
      }
      catch (DirectoryNotFoundException)
      {
      }
      catch (UnauthorizedAccessException exc)
      {
        UnhandledExceptionManager.LogHandler("DirectoryGetFiles error: " + exc.Message);
      }
      catch (PathTooLongException)
      {
        UnhandledExceptionManager.LogHandler("DirectoryGetFiles long dir:\"" +
          directory + "\"");
        try
        {
          ZlpDirectoryInfo di = new ZlpDirectoryInfo(directory);
          if (di != null)
          {
            ZlpFileInfo[] fs = di.GetFiles();
            if (fs != null)
            {
              int fsCount = fs.Length;
              result = new string[fsCount];
              for (int i = 0; i < fsCount; i++)
              {
                result[i] = fs[i].FullName;
              }
            }
          }
        }
        catch (Exception x)
        {
          UnhandledExceptionManager.LogExceptionHandler("DirectoryGetFiles: ", x);
        }
      }

      return result;
    }

    /// <summary>
    /// Lists files with the '*.*' pattern, down the whole subtree when option is AllDirectories;
    /// CopyDirectory uses this form.
    /// </summary>
    public static string[] DirectoryGetFiles(string directory, SearchOption option)
    {
      string[] result = null;
      try
      {
        result = Directory.GetFiles(directory, "*.*", option);
      }
      catch (DirectoryNotFoundException)
      {
      }
      catch (UnauthorizedAccessException exc)
      {
        UnhandledExceptionManager.LogHandler("DirectoryGetFiles error: " + exc.Message);
      }
      catch (PathTooLongException)
      {
        UnhandledExceptionManager.LogHandler("DirectoryGetFiles long dir:\"" +
          directory + "\"");
        try
        {
          ZlpDirectoryInfo di = new ZlpDirectoryInfo(directory);
          if (di != null)
          {
            ZlpFileInfo[] fs = di.GetFiles(option);
            if (fs != null)
            {
              int fsCount = fs.Length;
              result = new string[fsCount];
              for (int i = 0; i < fsCount; i++)
              {
                result[i] = fs[i].FullName;
              }
            }
          }
        }
        catch (Exception x)
        {
          UnhandledExceptionManager.LogExceptionHandler("DirectoryGetFiles: ", x);
        }
      }

      return result;
    }

    /// <summary>
    /// Reads a text file and reports the encoding used back through encoding. The reader honours a
    /// byte order mark and otherwise uses the passed encoding; then an XML declaration at the very
    /// start naming an encoding takes over. Example: a file beginning '&lt;?xml version="1.0"
    /// encoding="windows-1252"?&gt;' is read once, then read again as windows-1252. An unknown
    /// encoding name makes Encoding.GetEncoding throw to the caller.
    /// </summary>
    public static string ReadWithEncoding(string filename, ref Encoding encoding)
    {
      string fileContent;
      using (StreamReader sr = new StreamReader(filename, encoding, true))
      {
        fileContent = sr.ReadToEnd();
        // CurrentEncoding is read after ReadToEnd because the reader settles its encoding only
        // once it has seen the first bytes.
        encoding = sr.CurrentEncoding;
      }

      Match xmlEncregex = new Regex("^<\\?xml.*?encoding\\s*=\\s*\"(?<Encoding>.*?)\".*?\\?>").Match(fileContent);
      if (xmlEncregex.Success)
      {
        Encoding enc = Encoding.GetEncoding(xmlEncregex.Groups["Encoding"].Value);
        // The test compares object references, so a different instance of an equal encoding also
        // causes the second read.
        if (enc != encoding)
        {
          encoding = enc;
          using (StreamReader sr = new StreamReader(filename, encoding, true))
          {
            fileContent = sr.ReadToEnd();
          }
        }
      }

      return fileContent;
    }

    /// <summary>
    /// Mirrors the tree under from into to: every subfolder first, then every file, overwriting
    /// existing copies. Target paths come from replacing the text of from.FullName with
    /// to.FullName, so from 'C:\src' and to 'D:\dst' turn 'C:\src\sub\a.txt' into
    /// 'D:\dst\sub\a.txt'; the replacement is case-sensitive.
    /// </summary>
    public static void CopyDirectory(DirectoryInfo from, DirectoryInfo to, 
      params string[] skipFiles)
    {
      // The destination is created even when the source then turns out to be missing.
      if (!to.Exists)
      {
        to.Create();
      }
      if (!Directory.Exists(from.FullName))
      {
        return;
      }

      string[] dirList = DirectoryGetDirectories(from.FullName, "*", 
        SearchOption.AllDirectories);
      if (dirList != null)
      {
        foreach (string dir in dirList)
        {
          Directory.CreateDirectory(dir.Replace(from.FullName,
            to.FullName));
        }
      }

      string[] files = null;
      try
      {
        files = DirectoryGetFiles(from.FullName, SearchOption.AllDirectories);
      }
      catch (Exception exc)
      {
        UnhandledExceptionManager.LogExceptionHandler("FileUtilityService" + 
          "->CopyDirectory: ", exc);
      }

      if (files != null)
      {
        foreach (string file in files)
        {
          // A file is skipped when its name equals a skip entry ignoring case, or matches it as a
          // Visual Basic Like pattern compared as text, so '*.pdb' skips every .pdb file. An
          // exception from Like for a malformed pattern only makes that entry not match.
          if (skipFiles != null)
          {
            bool found = false;
            foreach (string skipFile in skipFiles)
            {
              try
              {
                if (String.Compare(skipFile, Path.GetFileName(file),
                  StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                  found = true;
                  break;
                }

                if (Strings.Like(Path.GetFileName(file), skipFile,
                  CompareMethod.Text))
                {
                  found = true;
                  break;
                }
              }
              catch (Exception) {}
            }

            if (found)
            {
              continue;
            }
          }

          try
          {
            // Only IOException is swallowed per file, so one locked file does not stop the rest;
            // other exceptions, such as UnauthorizedAccessException, end the copy.
            File.Copy(file, file.Replace(from.FullName, to.FullName), true);
          }
          catch (IOException) {}
        }
      }
    }

    /// <summary>
    /// Adds the directory separator unless one is already there; null gives an empty string, not a
    /// lone separator.
    /// </summary>
    internal static string EnsureTrailingSeparator(string end)
    {
      if (end != null)
      {
        if (end.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          return end;
        }

        return end + Path.DirectorySeparatorChar.ToString();
      }
      return String.Empty;
    }

    /// <summary>
    /// Deletes the folder together with everything inside it.
    /// </summary>
    public static void DeleteFilesFromDirectory(DirectoryInfo directory)
    {
      DeleteFilesFromDirectory(directory, true);
    }

    /// <summary>
    /// Clears the read-only flag and deletes each file, recurses into subfolders, then deletes the
    /// folder itself when deleteDir is true. The recursion uses the one-argument overload, so
    /// subfolders are deleted as well and false keeps only the top folder. Every failure is
    /// swallowed, so anything that could not be removed is left without notice.
    /// </summary>
    public static void DeleteFilesFromDirectory(DirectoryInfo directory, bool deleteDir)
    {
      try
      {
        if (directory == null || !directory.Exists)
        {
          return;
        }

        FileInfo[] fi = directory.GetFiles();
        if (fi != null)
        {
          foreach (FileInfo info in fi)
          {
            try
            {
              if (info.Exists)
              {
                // Read-only files cannot be deleted, so the flag is cleared first; the XOR is
                // applied only after the bit is confirmed set.
                if ((File.GetAttributes(info.FullName) & FileAttributes.ReadOnly) ==
                  FileAttributes.ReadOnly)
                {
                  File.SetAttributes(info.FullName,
                    File.GetAttributes(info.FullName) ^ FileAttributes.ReadOnly);
                }
                info.Delete();
              }
            }
            catch (Exception) {}
          }
        }

        DirectoryInfo[] subDirs = directory.GetDirectories();
        foreach (DirectoryInfo subDir in subDirs)
        {
          DeleteFilesFromDirectory(subDir);
        }
        if (deleteDir)
        {
          try
          {
            // Deletes recursively so that any remaining contents go too; a failure leaves the
            // folder in place.
            directory.Delete(true);
          }
          catch (Exception) {}
        }
      }
      catch (Exception) {}
    }


    /// <summary>
    /// Deletes the files matching wildcard in from through the shell's SHFileOperation without
    /// confirmation or progress display. The source list must end in two null characters, so
    /// 'C:\tmp' and '*.log' become 'C:\tmp\*.log' followed by two NULs. The return code is not
    /// passed on, so the caller learns nothing of failures.
    /// </summary>
    public static void DeleteFilesFromDirectoryUsingAPI(string from,
      string wildcard)
    {
      ExNativeMethods.FileOperation fo = new ExNativeMethods.FileOperation();
      fo.wFunc = ExNativeMethods.FO_DELETE;
      fo.fFlags = ExNativeMethods.FOF_NOCONFIRMATION | ExNativeMethods.FOF_SILENT;
      fo.pFrom = String.Format("{0}\\{1}", from, wildcard) + '\0' + '\0';
      int retVal = ExNativeMethods.NativeMethods.SHFileOperation(ref fo);
    }

    #region GetContentFromFile

    /// <summary>
    /// Appends the file text to content without clearing it first; nothing is appended when the
    /// file is missing.
    /// </summary>
    public static void GetContentFromFile(string filePath, StringBuilder content)
    {
      if (File.Exists(filePath))
      {
        using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read,
          FileShare.Read))
        {
          byte[] buffer = new byte[stream.Length];
          // The whole file goes into one buffer sized from the stream length.
          stream.Read(buffer, 0, (int)stream.Length);
          // A file made only of the three BOM bytes is not flagged and takes the direct decode
          // below.
          bool useBom = false;
          
          // indicates if BOM exists
          if (buffer.Length > 2 && buffer[0] == 0xef && buffer[1] == 0xbb &&
            buffer[2] == 0xbf && buffer.Length != 3)
          {
            useBom = true;
          }
          // Without a BOM, bytes that pass IsUTF8 are decoded directly. With a UTF-8 BOM the
          // reader below is used because it strips the mark, whereas GetString would keep it as a
          // U+FEFF character. Bytes that are not valid UTF-8 also go to that reader and are
          // decoded as UTF-8, so invalid sequences become replacement characters unless it detects
          // another BOM.
          if (!useBom && IsUTF8(buffer))
          {
            content.Append(DefaultEncoding.GetString(buffer));
          }
          else
          {
            using (StreamReader sr = new StreamReader(filePath,
              new UTF8Encoding(false), true))
            {
              content.Append(sr.ReadToEnd());
            }
          }
        }
      }
    }

    /// <summary>
    /// Reads with the given encoding, which the reader overrides when it finds a byte order mark,
    /// and appends in chunks of 4096 characters. The FileStream is never read; while it is open its
    /// FileShare.Read refuses other handles that ask for write access.
    /// </summary>
    public static void GetContentFromFile(string filePath, StringBuilder content,
      Encoding enc)
    {
      if (File.Exists(filePath))
      {
        using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read,
          FileShare.Read))
        using (StreamReader sr = new StreamReader(filePath, enc))
        {
          char[] buffer = new char[4096];
          int count;
          while ((count = sr.Read(buffer, 0, buffer.Length)) > 0)
          {
            content.Append(buffer, 0, count);
          }
        }
      }
    }

    /// <summary>
    /// Checks that bytes are shaped as UTF-8: each byte above 0x7F must lead a 2-, 3- or 4-byte
    /// sequence (lead bits 110, 1110 or 11110) followed by that many 10xxxxxx continuation bytes.
    /// Example: C3 A9 passes because C3 &gt;&gt; 5 is 6 and A9 &gt;&gt; 6 is 2; a Latin-1 E9
    /// followed by 'x' fails because 0x78 &gt;&gt; 6 is 1. An empty array passes.
    /// </summary>
    private static bool IsUTF8(byte[] s)
    {
      int byteLength = s.Length;
      for (int i = 0; i < byteLength - 1; i++) // excludes the last byte - it is the '\0'.
      {
        // The loop stops before the final byte, so a lone byte above 0x7F in the last position is
        // not examined.
        if (s[i] > 0x7f)
        {
          if ((s[i] >> 5) == 6) // bit pattern: 110xxxxx 10xxxxxx
          {
            // The bounds test keeps s[i + 1] inside the array; the longer sequences below are
            // guarded the same way.
            if (i > s.Length - 2 || (s[i + 1] >> 6) != 2)
            {
              return false;
            }

            i++;
          }
          else if ((s[i] >> 4) == 14) // bit pattern: 1110xxxx, 10xxxxxx 10xxxxxx
          {
            if (i > s.Length - 3 || (s[i + 1] >> 6) != 2 || (s[i + 2] >> 6) != 2)
            {
              return false;
            }

            i += 2;
          }
          else if ((s[i] >> 3) == 30) // bit pattern: 11110xxx 10xxxxxx ... etc
          {
            if (i > s.Length - 4 || (s[i + 1] >> 6) != 2 || (s[i + 2] >> 6) != 2 || (s[i + 3] >> 6) != 2)
            {
              return false;
            }

            i += 3;
          }
          else
          {
            // A stray continuation byte, or a lead byte of 0xF8 or above, fails the check.
            return false;
          }
        }
      }

      return true;
    }

    #endregion GetContentFromFile

    #region GetContentFromFileInMemory

    /// <summary>
    /// Same decoding rules as the StringBuilder overload, but returns a new string, and content is
    /// empty when the file is missing.
    /// </summary>
    public static void GetContentFromFile(string filePath, out string content)
    {
      content = string.Empty;
      if (File.Exists(filePath))
      {
        using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read,
          FileShare.Read))
        {
          // Reserves about twice the file size in whole megabytes through MemoryFailPoint, which
          // throws InsufficientMemoryException before the buffer is allocated. The division comes
          // first: a 5 MB file asks for 10, a 1.5 MB file for 2, and anything under 1 MB for the
          // minimum of 1.
          int fileMemoryCapacity = (int)(stream.Length / (1024 * 1024) * 2);
          if (fileMemoryCapacity == 0)
          {
            fileMemoryCapacity = 1;
          }
          using(new System.Runtime.MemoryFailPoint(fileMemoryCapacity))
          {
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            bool useBom = false;

            // indicates if BOM exists
            if (buffer.Length > 2 && buffer[0] == 0xef && buffer[1] == 0xbb &&
              buffer[2] == 0xbf && buffer.Length != 3)
            {
              useBom = true;
            }
            if (!useBom && IsUTF8(buffer))
            {
              content = DefaultEncoding.GetString(buffer);
            }
            else
            {
              using (StreamReader sr = new StreamReader(filePath,
                new UTF8Encoding(false), true))
              {
                content = sr.ReadToEnd();
              }
            }
          }
        }
      }
    }

    #endregion GetContentFromFileInMemory

    #region GetFileHandle

    /// <summary>
    /// Opens with write-through and no-buffering both off.
    /// </summary>
    public static SafeFileHandle GetFileHandle(string filePath, FileMode mode,
      FileAccess access, FileShare share)
    {
      return GetFileHandle(filePath, mode, access, share, false, false);
    }

    /// <summary>
    /// Translates FileMode, FileAccess and FileShare into CreateFileW arguments and returns the raw
    /// handle, which the caller owns and must dispose. Only the exact share values listed are
    /// mapped, so FileShare.None or any combination with Delete or Inheritable gives share mode 0.
    /// </summary>
    public static SafeFileHandle GetFileHandle(string filePath, FileMode mode,
      FileAccess access, FileShare share, bool isWriteThrough, bool isNoBuffering)
    {
      uint desiredAccess = 0;
      switch (access)
      {
        case FileAccess.ReadWrite:
          desiredAccess = ExNativeMethods.GENERIC_READ | ExNativeMethods.GENERIC_WRITE;
          break;

        case FileAccess.Read:
          desiredAccess = ExNativeMethods.GENERIC_READ;
          break;

        case FileAccess.Write:
          desiredAccess = ExNativeMethods.GENERIC_WRITE;
          break;
      }

      uint shareMode = 0;
      switch (share)
      {
        case FileShare.ReadWrite:
          shareMode = ExNativeMethods.FILE_SHARE_READ | ExNativeMethods.FILE_SHARE_WRITE;
          break;

        case FileShare.Read:
          shareMode = ExNativeMethods.FILE_SHARE_READ;
          break;

        case FileShare.Write:
          shareMode = ExNativeMethods.FILE_SHARE_WRITE;
          break;
      }

      uint creationDisposition = 0;
      switch (mode)
      {
        // Append has no matching creation disposition, so it is rejected with ArgumentException.
        case FileMode.Append:
          throw new ArgumentException("Method doesn't support Append file mode", "mode");

        case FileMode.Create:
          creationDisposition = ExNativeMethods.CREATE_ALWAYS;
          break;

        case FileMode.CreateNew:
          creationDisposition = ExNativeMethods.CREATE_NEW;
          break;

        case FileMode.Open:
          creationDisposition = ExNativeMethods.OPEN_EXISTING;
          break;

        case FileMode.OpenOrCreate:
          creationDisposition = ExNativeMethods.OPEN_ALWAYS;
          break;

        case FileMode.Truncate:
          creationDisposition = ExNativeMethods.TRUNCATE_EXISTING;
          break;
      }

      uint flags = 0;
      if (isWriteThrough)
      {
        flags |= ExNativeMethods.FILE_FLAG_WRITE_THROUGH;
      }
      // Under the Win32 rules, a no-buffering handle needs reads and writes aligned to the volume
      // sector size, which the caller must ensure.
      if (isNoBuffering)
      {
        flags |= ExNativeMethods.FILE_FLAG_NO_BUFFERING;
      }

      // Security attributes and template handle are passed as zero; nothing here checks the
      // returned handle, so callers should test IsInvalid before use.
      return ExNativeMethods.NativeMethods.CreateFileW(filePath, desiredAccess, shareMode, 0, 
        creationDisposition, flags, IntPtr.Zero);
    }

    #endregion GetFileHandle

    /// <summary>
    /// Reads the FullPath property of a DTE project item, or null when the item, its properties or
    /// the value is missing. COM errors return null silently; other exceptions are logged through
    /// the handled-exception service.
    /// </summary>
    public static string GetProjectItemFilePath(EnvDTE.ProjectItem projectItem)
    {
      if (projectItem != null)
      {
        try
        {
          if (projectItem.Properties != null)
          {
            EnvDTE.Property pr = projectItem.Properties.Item("FullPath");
            if (pr != null)
            {
              if (pr.Value != null)
              {
                return pr.Value.ToString();
              }
            }
          }
        }
        catch (COMException) {}
        catch (Exception x)
        {
          ((IHandledExceptionService)ServiceManager.Services.GetService(
            typeof(IHandledExceptionService))).LogExceptionHandler(x);
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the line holding the given character offset without its line break, with text taken
    /// from the editor buffer when the file is open and from disk otherwise. Offsets outside the
    /// text, and logged exceptions, give an empty string.
    /// </summary>
    public static string GetProjectItemLineContent(IProjectFile projectFile, int offset)
    {
      string content = string.Empty;
      if (projectFile != null)
      {
        try
        {
          GetProjectItemContent(projectFile, out content);
          if (content != null)
          {
            if (content.Length > 0 && offset >= 0)
            {
              if (content.Length > offset)
              {
                int startIndex = -1;
                // LastIndexOf gives -1 when no newline precedes the offset, so startIndex becomes
                // 0 for the first line; an offset pointing at a '\n' itself starts the following
                // line.
                startIndex = content.LastIndexOf('\n', offset) + 1;
                if (startIndex == -1)
                {
                  startIndex = content.LastIndexOf('\r', offset) + 1;
                }

                int endIndex = -1;
                // Example: for 'ab\r\ncd\r\nef' and offset 5 ('d'), startIndex is 4, the next '\n'
                // is at 7, and the '\r' at 6 is dropped below, giving 'cd'.
                endIndex = content.IndexOf('\n', startIndex);
                if (endIndex == -1)
                {
                  endIndex = content.IndexOf('\r', startIndex);
                  if (endIndex == -1)
                  {
                    endIndex = content.Length;
                  }
                }
                if (endIndex > startIndex && content[endIndex - 1] == '\r')
                {
                  endIndex--;
                }

                if (startIndex != -1 && endIndex != -1 && (endIndex - startIndex) >= 0)
                {
                  return content.Substring(startIndex, endIndex - startIndex);
                }
              }
            }
          }
        }
        catch (Exception x)
        {
          ((IHandledExceptionService)ServiceManager.Services.GetService(
            typeof(IHandledExceptionService))).LogExceptionHandler(x);
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Fills content with the project file text, preferring the editor buffer so edits not yet
    /// saved are included, and reading the file from disk otherwise. The builder is cleared first,
    /// and a FileNotFoundException from the editor path also leads to the disk read.
    /// </summary>
    public static void GetProjectItemContent(IProjectFile projectFile, 
      StringBuilder content)
    {
      content.Length = 0;
      if (projectFile != null)
      {
        if (content != null)
        {
          try
          {
            if (GetProjectFileContent(projectFile, content))
            {
              return;
            }
          }
          catch (FileNotFoundException)
          {
          }
          FileUtilityService.GetContentFromFile(projectFile.FullName, content);
        }
      }
    }

    /// <summary>
    /// String form of the same lookup; content stays empty when neither source yields text.
    /// </summary>
    public static void GetProjectItemContent(IProjectFile projectFile, out string content)
    {
      content = string.Empty;
      if (projectFile != null)
      {
        try
        {
          if (GetProjectFileContent(projectFile, out content))
          {
            return;
          }
        }
        catch (FileNotFoundException)
        {
        }
        FileUtilityService.GetContentFromFile(projectFile.FullName, out content);
      }
    }

    /// <summary>
    /// Same lookup keyed by file name, resolved through the concrete AmbienceAddInService
    /// registration.
    /// </summary>
    public static void GetProjectItemContent(string fileName, out string content)
    {
      content = string.Empty;
      if (fileName != null)
      {
        try
        {
          if (GetProjectFileContent(fileName, out content))
          {
            return;
          }
        }
        catch (FileNotFoundException)
        {
        }
        FileUtilityService.GetContentFromFile(fileName, out content);
      }
    }


    /// <summary>
    /// Gets the content of the desired project file region.
    /// </summary>
    public static string GetProjectFileRegionContent(IProjectFile projectFile, 
      IRegion region)
    {
      // The editor path selects by line and column and may return an empty string for a region
      // past the end; only when it fails is the file read from disk and cut by StartOffset and
      // EndOffset. Example: offsets 10 and 25 return the 15 characters from index 10. An
      // out-of-range region, or any exception after logging, gives null.
      try
      {
        if (projectFile != null)
        {
          string text = String.Empty;
          try
          {
            if (ProjectFileRegionContent(projectFile, region, out text))
            {
              return text;
            }
          }     
          catch (FileNotFoundException)
          {
          }

          if (region.StartOffset >= 0)
          {
            if (region.EndOffset >= region.StartOffset)
            {
              // The shared static builder is cleared, grown to 1 MB capacity while still small,
              // and refilled, so its text is valid only until the next call.
              content.Length = 0;
              AllocateContentBuffer();
              GetContentFromFile(projectFile.FullName, content);
              // The sum reduces to EndOffset, so the region must end within the text.
              if (region.StartOffset + (region.EndOffset
                - region.StartOffset) <= content.Length)
              {
                return content.ToString(region.StartOffset, 
                  region.EndOffset - region.StartOffset); 
              }
            }
          }
        } 
      }
      catch (Exception x)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(
          typeof(IHandledExceptionService))).LogExceptionHandler(x);
      }

      return null;
    }

    /// <summary>
    /// Reads a region straight from the IDE text document by line and column with no disk fallback;
    /// exceptions reach the caller, and the edit points and document are released in every case.
    /// </summary>
    public static string GetProjectItemIDERegionContent(IProjectFile projectFile, 
      IRegion region)
    {
      if (projectFile != null)
      {
        if (region != null)
        {
          TextDocument aTextDocument = null;
          EditPoint start = null;
          EditPoint end = null;
          try
          {
            aTextDocument = ((IAmbienceAddInService)ServiceManager.Services.GetService(
              typeof(IAmbienceAddInService))).GetTextDocument(projectFile);
            start = aTextDocument.StartPoint.CreateEditPoint();
            end = aTextDocument.EndPoint.CreateEditPoint();
            // EnvDTE lines and offsets count from 1, so the region must use the same numbering.
            start.MoveToLineAndOffset(region.StartLine, region.StartColumn);
            end.MoveToLineAndOffset(region.EndLine, region.EndColumn);
            return start.GetText(end);
          }
          finally
          {
            Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref start);
            Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref end);
            Win32.MemoryUtil.ReleaseComObject<TextDocument>(ref aTextDocument);
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Saves the content to project file if it is opened in the IDE
    /// otherwise saves the content to file.
    /// </summary>
    public static void SaveContentToProjectFile(string filePath, string content)
    {
      if (filePath != null)
      {
        if (content != null)
        {

          // The file is looked up as a project file first and otherwise by path; either way an
          // open text document is preferred, and a read-only file on disk is opened in the editor
          // so the text is changed there. Only when no document is available is the file written
          // through SaveContentToFile.
          AmbienceAddInService ideFileService;

            ideFileService = (AmbienceAddInService)ServiceManager.Services.
              GetService(typeof(AmbienceAddInService));

          TextDocument aTextDocument = null;
          IProjectFile aProjectFile = null;
          IProjectService aProjectService = 
            (IProjectService)ServiceManager.Services.GetService(
              typeof(IProjectService));
          aProjectFile = aProjectService.GetProjectFileByFileName((string)null, filePath);
          if (aProjectFile != null)
          {
            aTextDocument = ideFileService.GetOpenedTextDocument(aProjectFile);
            if (aTextDocument == null)
            {
              if (File.Exists(filePath) && HasAttribute(filePath, FileAttributes.ReadOnly))
              {
                Document openedDoc = ideFileService.OpenFileInActiveDocument(filePath);
                aTextDocument = ideFileService.GetOpenedTextDocument(aProjectFile);
              }
            }
          }
          else
          {
            aTextDocument = ideFileService.GetOpenedTextDocument(filePath);
            if (aTextDocument == null)
            {
              if (File.Exists(filePath) && HasAttribute(filePath, FileAttributes.ReadOnly))
              {
                Document openedDoc = ideFileService.OpenFileInActiveDocument(filePath);
                aTextDocument = ideFileService.GetOpenedTextDocument(filePath);
              }
            }
          }

          // The whole text is replaced: everything between the document's start and end points is
          // deleted and content is inserted at the start.
          if (aTextDocument != null)
          {
            EditPoint start = null;
            EditPoint end = null;
            try
            {
              start = aTextDocument.StartPoint.CreateEditPoint();
              end = aTextDocument.EndPoint.CreateEditPoint();
              ideFileService.DeleteRegionInTextDocument(start, end);
              ideFileService.InsertTextInTextDocument(start, content);
            }
            finally
            {
              Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref start);
              Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref end);
              Win32.MemoryUtil.ReleaseComObject<TextDocument>(ref aTextDocument);
            }
          }
          else
          {
            FileUtilityService.SaveContentToFile(filePath, content);
          }
        }
      }
    }

    /// <summary>
    /// Saves the content to file.
    /// </summary>
    public static void SaveContentToFile(string filePath, string content)
    {
      // A read-only file triggers a Yes/No prompt: Yes clears the flag and writes, No returns
      // without writing. A missing file is created.
      if (File.Exists(filePath))
      {
        if (HasAttribute(filePath, FileAttributes.ReadOnly))
        {
          if(((IMessageService)ServiceManager.Services.GetService(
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

      using (FileStream stream = File.Open(filePath, FileMode.OpenOrCreate,
        FileAccess.Write, FileShare.None))
      using (StreamWriter sw = new StreamWriter(stream, DefaultEncoding))
      {
        // OpenOrCreate keeps the old length, so after writing from offset 0 the file is cut at the
        // current position; otherwise an old 100-byte file rewritten with 60 bytes would keep its
        // last 40 bytes.
        sw.BaseStream.Seek(0, SeekOrigin.Begin);
        sw.Write(content);
        sw.Flush();
        stream.SetLength(stream.Position);
      }
    }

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

      // A StreamWriter that starts at position 0 writes the preamble of its encoding, so passing
      // Encoding.UTF8 produces a BOM while DefaultEncoding does not.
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
      // Only files that exist on disk are handled: the IDE service opens the file in the active
      // document, which is then saved to the same path; errors are logged, not rethrown.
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

    /// <summary>
    /// Rewrites an absolute path relative to the named project's base folder through
    /// AbsoluteToRelativePath; with no open solution or an unknown project the input comes back
    /// unchanged.
    /// </summary>
    public static string GetRelativeFilePathByProject(string absoluteFilePath,
      string projectName)
    {
      string resultPath = absoluteFilePath;
      IProjectService projectService = (IProjectService)ServiceManager.Services.
        GetService(typeof(IProjectService));
      if (projectService.CurrentOpenSolution != null)
      {
        IProject p = projectService.CurrentOpenSolution.GetProjectByProjectName(
          projectName);
        if (p != null)
        {
          resultPath = AbsoluteToRelativePath(p.BaseDirectory, 
            absoluteFilePath);
        }
      }

      return resultPath;
    }

    /// <summary>
    /// Inverse of the above through RelativeToAbsolutePath, returning the input unchanged when no
    /// project service, solution or matching project is found.
    /// </summary>
    public static string GetAbsoluteFilePathByProject(string relativeFilePath,
      string projectName)
    {
      string resultPath = relativeFilePath;
      IProjectService projectService = (IProjectService)ServiceManager.Services.
        GetService(typeof(IProjectService));
      if (projectService != null)
      {
        if (projectService.CurrentOpenSolution != null)
        {
          IProject p = projectService.CurrentOpenSolution.GetProjectByProjectName(
            projectName);
          if (p != null)
          {
            resultPath = RelativeToAbsolutePath(p.BaseDirectory,
              relativeFilePath);
          }
        }
      }

      return resultPath;
    }

    /// <summary>
    /// Copies the text of fileName into projectFile: into its editor document when one is
    /// available, opening a read-only file in the editor first, and otherwise onto disk at the
    /// project file's path. Nothing happens when an argument is null or the source file is missing
    /// or empty.
    /// </summary>
    internal static void WriteFileContentToProject(string fileName, IProjectFile projectFile)
    {
      if (fileName != null)
      {
        if (projectFile != null)
        {
          string fullName = projectFile.FullName;

          string content = string.Empty;
          GetContentFromFile(fileName, out content);
          if (content != null)
          {
            if (content.Length > 0)
            {
              IAmbienceAddInService service = (IAmbienceAddInService)
                ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

              TextDocument aTextDocument = service.GetTextDocument(projectFile);
              if (aTextDocument == null)
              {
                // Read-only files go through the editor instead of being rewritten on disk;
                // HasAttribute throws when the project file does not exist on disk.
                if (HasAttribute(fullName, FileAttributes.ReadOnly))
                {
                  Document openedDoc = service.OpenFileInActiveDocument(
                    projectFile.FullName);
                  aTextDocument = service.GetTextDocument(projectFile);
                }
              }
              if (aTextDocument != null)
              {
                EditPoint start = null;
                EditPoint end = null;
                try
                {
                  start = aTextDocument.StartPoint.CreateEditPoint();
                  end = aTextDocument.EndPoint.CreateEditPoint();
                  service.DeleteRegionInTextDocument(start, end);
                  service.InsertTextInTextDocument(start, content);
                }
                finally
                {
                  Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref start);
                  Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref end);
                  Win32.MemoryUtil.ReleaseComObject<TextDocument>(ref aTextDocument);
                }
              }
              else
              {
                SaveContentToFile(fullName, content);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Asks the shell whether fileName is open in the logical view given by the GUID, activating
    /// its window if so, then reads the text of the code window's primary view, or of the secondary
    /// view when there is no primary one. Returns an empty string when the file is not open or no
    /// text buffer is found.
    /// </summary>
    private static string GetFileContentUsingCodeModel(string fileName)
    {
      string content = string.Empty;
      IPackageService packageService = (IPackageService)ServiceManager.Services.
        GetService(typeof(IPackageService));
      IVsUIShellOpenDocument openDocumentService = (IVsUIShellOpenDocument)packageService.
        GetService(typeof(SVsUIShellOpenDocument));
      IVsWindowFrame windowFrame;
      uint itemId = 0;
      uint[] openItemIds = null;
      int isOpen;
      IVsUIHierarchy hierarchy = null;
      string viewGuid = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";
      Guid guid = new Guid(viewGuid);

      openDocumentService.IsDocumentOpen(hierarchy, itemId, fileName, ref guid,
        (uint)__VSIDOFLAGS.IDO_ActivateIfOpen, out hierarchy, openItemIds,
        out windowFrame, out isOpen);

      if (windowFrame != null)
      {
        IVsTextView textView = null;
        object docView;
        windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out docView);
        IVsCodeWindow codeWindow = docView as IVsCodeWindow;
        if (codeWindow != null)
        {
          codeWindow.GetPrimaryView(out textView);
          if (textView == null)
          {
            codeWindow.GetSecondaryView(out textView);
          }

          IVsTextLines textLines = null;
          if (textView != null)
          {
            textView.GetBuffer(out textLines);
          }
          if (textLines != null)
          {
            int lastLine, lastIndex;
            // GetLastLineIndex gives the zero-based last line and its length, used as the end of
            // the span passed to GetLineText.
            textLines.GetLastLineIndex(out lastLine, out lastIndex);
            textLines.GetLineText(1, 0, lastLine, lastIndex, out content);
          }
        }
      }

      return content;
    }

    /// <summary>
    /// Appends the whole editor text of an open document to content and returns true; it returns
    /// false, with content untouched, when there is no document or reading fails, which makes the
    /// callers read the file from disk.
    /// </summary>
    private static bool GetProjectFileContent(IProjectFile projectFile,
      StringBuilder content)
    {
      TextDocument aTextDocument = null;
      IAmbienceAddInService service = (IAmbienceAddInService)
        ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      if (service != null)
      {
        aTextDocument = service.GetTextDocument(projectFile);
      }
      if (aTextDocument != null)
      {
        EditPoint start = null;
        EditPoint end = null;
        try
        {
          start = aTextDocument.StartPoint.CreateEditPoint();
          end = aTextDocument.EndPoint.CreateEditPoint();
          // GetLines takes an exclusive end line, so end.Line + 1 includes the last line.
          content.Append(start.GetLines(start.Line, end.Line + 1));
          return true;
        }
        catch
        {
        }
        finally
        {
          Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref start);
          Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref end);
        }
      }

      return false;
    }

    /// <summary>
    /// String form of the same editor read.
    /// </summary>
    private static bool GetProjectFileContent(IProjectFile projectFile, out string content)
    {
      content = string.Empty;

      TextDocument aTextDocument = null;
      IAmbienceAddInService service = (IAmbienceAddInService)ServiceManager.Services.
        GetService(typeof(IAmbienceAddInService));
      if (service != null)
      {
        aTextDocument = service.GetTextDocument(projectFile);
      }
      if (aTextDocument != null)
      {
        EditPoint start = null;
        EditPoint end = null;
        try
        {
          start = aTextDocument.StartPoint.CreateEditPoint();
          end = aTextDocument.EndPoint.CreateEditPoint();
          content = start.GetLines(start.Line, end.Line + 1);
          return true;
        }
        catch
        {
        }
        finally
        {
          Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref start);
          Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref end);
        }
      }

      return false;
    }

    /// <summary>
    /// Same editor read keyed by file name through the concrete AmbienceAddInService.
    /// </summary>
    private static bool GetProjectFileContent(string fileName, out string content)
    {
      content = string.Empty;

      TextDocument aTextDocument = null;
      AmbienceAddInService service = (AmbienceAddInService)ServiceManager.Services.
        GetService(typeof(AmbienceAddInService));
      if (service != null)
      {
        aTextDocument = service.GetTextDocument(fileName);
      }
      if (aTextDocument != null)
      {
        EditPoint start = null;
        EditPoint end = null;
        try
        {
          start = aTextDocument.StartPoint.CreateEditPoint();
          end = aTextDocument.EndPoint.CreateEditPoint();
          content = start.GetLines(start.Line, end.Line + 1);
          return true;
        }
        catch
        {
        }
        finally
        {
          Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref start);
          Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref end);
        }
      }

      return false;
    }

    /// <summary>
    /// Reads a line and column region from the open editor document, clamped to its text. It
    /// returns true with the text, true with an empty string when the region starts past the end,
    /// and false when no IDE or document is available or any step throws, so the caller falls back
    /// to disk offsets.
    /// </summary>
    private static bool ProjectFileRegionContent(IProjectFile projectFile, 
      IRegion region, out string text)
    {
      text = null;

      string fullName = projectFile.FullName;

      TextDocument aTextDocument = null;
      IAmbienceAddInService aIdeFileService = (IAmbienceAddInService)
        ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      if (aIdeFileService != null)
      {
        if (aIdeFileService.ApplicationObject != null)
        {
          aTextDocument = aIdeFileService.GetTextDocument(projectFile);
          if (aTextDocument != null)
          {
            EditPoint start = null;
            EditPoint target = null;
            EditPoint tStart = null;
            EditPoint tEnd = null;
            try
            {
              start = aTextDocument.StartPoint.CreateEditPoint();
              target = aTextDocument.EndPoint.CreateEditPoint();

              tStart = aTextDocument.EndPoint.CreateEditPoint();
              tEnd = aTextDocument.EndPoint.CreateEditPoint();
              // tEnd marks the last line and its length; a start beyond it means the region lies
              // wholly past the text.
              tEnd.EndOfDocument();
              if (region.StartLine > tEnd.Line || 
                (region.StartLine == tEnd.Line && region.StartColumn > tEnd.LineLength))
              {
                text = string.Empty;
                return true;
              }

              start.MoveToLineAndOffset(region.StartLine, region.StartColumn);
              if (region.EndLine > tEnd.Line || 
                (region.EndLine == tEnd.Line && region.EndColumn > tEnd.LineLength))
              {
                // An end beyond the document is clamped to the document end.
                target.MoveToPoint(tEnd);
              }
              else
              {
                // The end column is checked against the length of its own line: on a line 'abc'
                // (LineLength 3), an end column of 10 moves the target to the end of that line
                // rather than failing.
                tStart.MoveToLineAndOffset(region.EndLine, 1);
                tStart.EndOfLine();
                if (region.EndColumn > tStart.LineLength)
                {
                  target.MoveToPoint(tStart);
                }
                else
                {
                  target.MoveToLineAndOffset(region.EndLine, 
                    region.EndColumn);
                }
              }

              text = start.GetText(target);
              if (text != null)
              {
                return true;
              } 
            }
            catch
            {
            }
            finally
            {
              Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref start);
              Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref target);
              Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref tStart);
              Win32.MemoryUtil.ReleaseComObject<EditPoint>(ref tEnd);
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Replaces the shared builder with one of 1 MB capacity when it is null or still at the
    /// default capacity of 16. MemoryFailPoint(1) first checks that about 1 MB is available; if
    /// anything throws, the old builder stays and the caller's append grows it as needed.
    /// </summary>
    private static void AllocateContentBuffer()
    {
      if (content == null || content.Capacity <= 16)
      {
        try
        {
          using (new System.Runtime.MemoryFailPoint(1))
          {
            content = new StringBuilder(1048576 /* 1MB */);
          }
        }
        catch (Exception)
        {
        }
      }
    }

    #region IVsWindowFrame

    /// <summary>
    /// Asks the shell whether fileName is open in the logical view given by the GUID, activating
    /// its window if so, and returns that window frame, or null when the file is not open. The
    /// hierarchy and item arguments start empty so that the document is looked up by name.
    /// </summary>
    public static IVsWindowFrame GetWindowFrameFromDocCookie(uint docCookie, string fileName)
    {
      IPackageService packageService = (IPackageService)ServiceManager.Services.
        GetService(typeof(IPackageService));
      IVsWindowFrame windowFrameFromRunningDocCookie = null;
      uint num = 0;
      uint[] pdwCookie = null;
      int result;

      //get Guid by string
      string viewGuid = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";
      IVsUIHierarchy hierarchy = null;
      Guid guid = new Guid(viewGuid);

      //function is about getting a reference to the document and setting 
      //focus on it if it is already opened - get VS document service for this
      IVsUIShellOpenDocument openDocumentService = (IVsUIShellOpenDocument)packageService.
        GetService(typeof(SVsUIShellOpenDocument));

      openDocumentService.IsDocumentOpen(hierarchy, num, fileName, ref guid,
        (uint)__VSIDOFLAGS.IDO_ActivateIfOpen, out hierarchy, pdwCookie,
        out windowFrameFromRunningDocCookie, out result);
      return windowFrameFromRunningDocCookie;
    }

    #endregion IVsWindowFrame
    #endregion methods
  }
}
