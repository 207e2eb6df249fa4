/*
 * Gathers static file-system helpers: locating install and IDE folders, converting between
 * absolute and relative paths, copying and deleting directory trees, and reading and writing text.
 * Reads ask the IDE for the document's text first and fall back to the bytes on disk, trying UTF-8
 * before the system default encoding. Writes replace the text through edit points when the IDE has
 * the document open or opens a read-only one, and otherwise overwrite the file. The listing
 * wrappers return null instead of throwing for denied folders and retry long paths through
 * ZetaLongPaths. Cached folder paths live in static fields, two of which UnloadService clears.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32.SafeHandles;

using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using App.PropertyFiles;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;

namespace TalreLio.Core.Services {
    public sealed partial class FileUtilityService : AbstractService {
        /// <summary>
        /// Split characters for the path converters. On Windows these are the backslash and the
        /// drive colon, so "C:\A" splits into "C", "" and "A". RelativeToAbsolutePath uses the two
        /// entries separately and treats a relative path that holds the second one as not
        /// convertible.
        /// </summary>
        private static readonly char[] pathSeparatorChars = {Path.DirectorySeparatorChar, Path.VolumeSeparatorChar};
        /// <summary>
        /// Treats a path as absolute only when it starts with a drive letter, a colon and a
        /// backslash, or with two backslashes (a UNC share). "C:\src" and "\\server\x" match;
        /// "C:src", "\src" and "src\a.cs" do not.
        /// </summary>
        private static readonly Regex absolutePathRegEx = new Regex("^(([a-zA-Z]:\\\\)|(\\\\\\\\)).*", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// One StringBuilder shared by every GetProjectFileRegionContent call for its disk
        /// fallback. It is cleared at the start of each use, so its text only holds until the next
        /// call. EnsureContentBuffer swaps it for a larger one while it still has the default
        /// capacity.
        /// </summary>
        private static StringBuilder __contentFileBuffer = new StringBuilder();

        /// <summary>
        /// Win32 CreateFile values that GetFileHandle combines: the first two form the access mask
        /// and the last two the flags-and-attributes word. Write-through and GENERIC_READ go into
        /// different arguments, so their equal bit values do not collide.
        /// </summary>
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint FILE_FLAG_WRITE_THROUGH = 0x80000000;
        private const uint FILE_FLAG_NO_BUFFERING = 0x20000000;

        /// <summary>
        /// SHFileOperation operation code and flags used by DeleteFilesFromDirectoryUsingAPI to
        /// delete without a progress window or a confirmation prompt.
        /// </summary>
        private const int FO_DELETE = 0x0003;
        private const int FOF_SILENT = 0x0004;
        private const int FOF_NOCONFIRMATION = 0x0010;

        /// <summary>
        /// The encoding SaveContentToFile writes with. It is the runtime's Encoding.Default and
        /// takes no account of the encoding the file had before.
        /// </summary>
        public static Encoding DefaultEncoding {
            get {
                return Encoding.Default;
            }
        }

        /// <summary>
        /// Plain static store with no validation; callers set it and UnloadService resets it to
        /// null.
        /// </summary>
        private static string rootPath = null;
        public static string RootPath {
            get {
                return rootPath;
            }
            set {
                rootPath = value;
            }
        }

        private static string _installedAppPath = null;
        /// <summary>
        /// Computed once and cached until UnloadService. Under VSIX the folder of this assembly is
        /// used. Otherwise the InstallDir registry value is read, with the assembly folder as its
        /// default and also as a replacement when the value is empty or names a folder that does
        /// not exist. The trailing separator is added on every read, so a cached value that already
        /// ends in one is unchanged.
        /// </summary>
        public static string InstalledAppPath {
            get {
                if((_installedAppPath == null)) {
                    if(Constants.IsVSIX) {
                        try {
                            _installedAppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        } catch(Exception) {
                        }
                    }
                    else {
                        // The assembly folder is passed as the registry default and is also
                        // applied below, so a missing value and a folder that no longer exists
                        // both end on the assembly folder.
                        _installedAppPath = RegistryAccess.GetGlobalStringRegistryValue("InstallDir", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                        try {
                            if(((string.IsNullOrEmpty(_installedAppPath)) || ((Directory.Exists(_installedAppPath) == false)))) {
                                _installedAppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            }
                        }
                        catch(Exception) {
                        }
                    }
                }
                
                if((_installedAppPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ==
                            false)) {
                    _installedAppPath = (_installedAppPath + Path.DirectorySeparatorChar);
                }
                
                return _installedAppPath;
            }
        }

        private static string idePath = null;
        /// <summary>
        /// Folder of the devenv executable taken from the registry, with a trailing separator added
        /// when it is non-empty. It is cached once non-null and is not cleared by UnloadService.
        /// While GetDirectoryName yields null, each read asks the registry again.
        /// </summary>
        public static string IdePath {
            get {
                if((idePath == null)) {
                    idePath = Path.GetDirectoryName(RegistryAccess.GetDevenvPath());
                }
                
                if((idePath != null)) {
                    if((idePath.Length > 0)) {
                        if((idePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ==
                                    false)) {
                            idePath = (idePath + Path.DirectorySeparatorChar);
                        }
                        
                    }
                }
                
                return idePath;
            }
        }

        /// <summary>
        /// Returns true for UNC paths and for paths whose root is a drive of any type other than
        /// Fixed, such as network, removable or CD drives. A root that matches no listed drive, an
        /// empty path, or an exception (which is logged) gives false. For "E:\data" the root "E:\"
        /// is compared case-insensitively with each DriveInfo.Name, which has the same form.
        /// </summary>
        public static bool IsDirectoryMappedOrNetwork(string path) {
            try {
                if((string.IsNullOrEmpty(path) == false)) {
                    if((path.Length > 2)) {
                        if((path.StartsWith(@"\\") ==
                                    true)) {
                            return true;
                        }
                    }
                    
                    string driveLetter = Path.GetPathRoot(path);
                    DriveInfo[] drives = DriveInfo.GetDrives();
                    foreach (DriveInfo drive in drives) {
                        if((string.Compare(drive.Name, driveLetter, StringComparison.CurrentCultureIgnoreCase) == 0)) {
                            if((drive.DriveType == DriveType.Fixed)) {
                                return false;
                            }
                            else {
                                return true;
                            }
                        }
                    }
                }
            }
            catch(Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler("IsDirectoryMappedOrNetwork: ", ex);
            }
            
            return false;
        }

        /// <summary>
        /// A text test only, through absolutePathRegEx; the path need not exist. A null path makes
        /// Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public static bool IsAbsolutePath(string path) {
            return absolutePathRegEx.IsMatch(path);
        }

        /// <summary>
        /// Decides from the name first and then from line lengths. A ".js" file whose name ends in
        /// ".min" counts as minified at once. Otherwise the whole file is read and the gaps between
        /// its first newlines are measured; any line longer than 300 characters marks it minified.
        /// Other extensions give false without opening the file, while a missing .js file makes
        /// File.Open throw.
        /// </summary>
        public static bool IsJSMinified(string fileName) {
            if((Path.GetExtension(fileName).ToLowerInvariant() == ".js")) {
                string ext = Path.GetFileNameWithoutExtension(fileName);
                if((string.IsNullOrEmpty(ext) == false)) {
                    if((ext.Length > 3)) {
                        // Case-insensitive, so "app.MIN.js" also counts as minified by its name.
                        if(ext.EndsWith(".min", StringComparison.CurrentCultureIgnoreCase)) {
                            return true;
                        }
                    }
                }
                
                // The text is read with StreamReader's default UTF-8 decoding and byte order mark
                // detection.
                string content = String.Empty;
                FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                try {
                    StreamReader str = new StreamReader(fileStream);
                    try {
                        content = str.ReadToEnd();
                    }
                    finally {
                        if((str != null)) {
                            str.Dispose();
                        }
                        
                    }
                }
                finally {
                    if((fileStream != null)) {
                        fileStream.Close();
                    }
                    
                }
                
                if((string.IsNullOrEmpty(content) == false)) {
                    // Scans at most 22 newline positions. idx - lastNewLineIdx is the length of
                    // each line; each gap after the first also counts the newline before it, and
                    // the first is measured from the start of the text. Example: lines of 40, 35
                    // and 412 characters give gaps 40, 36 and 413, and the third returns true. The
                    // count guard breaks only once lastNewLineCount has reached 21, so long files
                    // are not scanned to their end.
                    int idx = 0;
                    int lastNewLineIdx = 0;
                    int lastNewLineCount = 0;
                    while (((idx = content.IndexOf('\n', idx)) >= 0)) {
                        if((idx - lastNewLineIdx) > 300) {
                            return true;
                        }
                        
                        lastNewLineIdx = idx;
                        idx += 1;
                        if((lastNewLineCount > 20)) {
                            break;
                        }
                        
                        lastNewLineCount++;
                    }
                    
                    // idx is -1 only when IndexOf found no further newline, so the text after the
                    // last newline is measured too; after a break this check is skipped. A file of
                    // 500 characters with no newline at all gives 500 - 0 > 300 and counts as
                    // minified.
                    if((idx == -1)) {
                        if((content.Length - lastNewLineIdx) > 300) {
                            return true;
                        }
                        
                    }
                    
                }
                
            }
            
            return false;
        }

        /// <summary>
        /// Unlike IdePath, this resolves the devenv path for a given version on every call and
        /// caches nothing. A null, blank or missing devenv path is only logged, not rejected, and
        /// the method goes on with it.
        /// </summary>
        public static string GetIdePathByVersion(string runVersion) {
            string devenvPath = RegistryAccess.GetDevenvPath(runVersion);
            if(((devenvPath == null) || ((devenvPath.Trim().Length == 0) || (File.Exists(devenvPath) == false)))) {
                UnhandledExceptionManager.LogHandler((("GetIdePathByVersion : " + devenvPath) + (", runVersion: " + runVersion)));
            }
            
            string idePath = Path.GetDirectoryName(devenvPath);
            if((idePath != null)) {
                if((idePath.Length > 0)) {
                    if((idePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ==
                                false)) {
                        idePath = (idePath + Path.DirectorySeparatorChar);
                    }
                    
                }
                
            }
            
            // A second log covers the derived folder: an empty runVersion, an empty folder, or a
            // folder that does not exist. A null runVersion or a null folder skips this check.
            if(((runVersion != null) && (idePath != null))) {
                if(((runVersion.Length == 0) || ((idePath.Length == 0) || (Directory.Exists(idePath) == false)))) {
                    UnhandledExceptionManager.LogHandler(("GetIdePathByVersion, idePath problem : " + idePath));
                }
                
            }
            
            return idePath;
        }

        /// <summary>
        /// Returns the updates subfolder named below under IdePath, creating it when it is absent.
        /// It is null when IdePath is null or names a missing folder. CreateDirectory failures,
        /// such as denied access, are not caught.
        /// </summary>
        public static string CodeItRightUpdatesPath {
            get {
                string idePath = FileUtilityService.IdePath;
                if((idePath != null)) {
                    if((Directory.Exists(idePath) == true)) {
                        string updatesPath = Path.Combine(idePath, "CodeIt.Right Updates");
                        if((Directory.Exists(updatesPath) == false)) {
                            DirectoryInfo updatesDirInfo = Directory.CreateDirectory(updatesPath);
                        }
                        
                        return updatesPath;
                    }
                    
                }
                
                return null;
            }
        }

        /// <summary>
        /// Same as the property above but based on GetIdePathByVersion for the given version, so
        /// nothing is cached and each call may log.
        /// </summary>
        public static string GetCodeItRightUpdatesPath(string runVersion) {
            string idePath = FileUtilityService.GetIdePathByVersion(runVersion);
            if((idePath != null)) {
                if((Directory.Exists(idePath) == true)) {
                    string updatesPath = Path.Combine(idePath, "CodeIt.Right Updates");
                    if((Directory.Exists(updatesPath) == false)) {
                        DirectoryInfo updatesDirInfo = Directory.CreateDirectory(updatesPath);
                    }
                    
                    return updatesPath;
                }
                
            }
            
            return null;
        }

        private static string idePrivateAssembliesPath = null;
        /// <summary>
        /// The PrivateAssemblies subfolder beside devenv, cached once computed and never cleared by
        /// UnloadService. When the registry gives no devenv path it stays null and is looked up
        /// again on the next read.
        /// </summary>
        public static string IdePrivateAssembliesPath {
            get {
                if((idePrivateAssembliesPath == null)) {
                    string devenvPath = RegistryAccess.GetDevenvPath();
                    if((devenvPath != null)) {
                        idePrivateAssembliesPath = Path.Combine(Path.GetDirectoryName(devenvPath), "PrivateAssemblies");
                    }
                    
                }
                
                if((idePrivateAssembliesPath != null)) {
                    if((idePrivateAssembliesPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ==
                                false)) {
                        idePrivateAssembliesPath = (idePrivateAssembliesPath + Path.DirectorySeparatorChar);
                    }
                    
                }
                
                return idePrivateAssembliesPath;
            }
        }

        public override void InitializeService() {
            base.InitializeService();
        }

        /// <summary>
        /// Clears rootPath and the cached install path, so the next InstalledAppPath read
        /// recomputes it; idePath and idePrivateAssembliesPath stay cached.
        /// </summary>
        public override void UnloadService() {
            rootPath = null;
            _installedAppPath = null;
            base.UnloadService();
        }

        /// <summary>
        /// True only when every bit in attributes is set, so passing ReadOnly | Hidden needs both.
        /// File.GetAttributes throws for a missing file, so SaveContentToFile and one branch of
        /// SaveContentToProjectFile test File.Exists before calling this.
        /// </summary>
        internal static bool HasAttribute(string fileName, FileAttributes attributes) {
            return ((File.GetAttributes(fileName) & attributes) == attributes);
        }
        
        /// <summary>
        /// Clears the attribute with XOR, which toggles the bit, so the test first confirms it is
        /// set; otherwise the XOR would turn it on. The test masks with ReadOnly, so ReadOnly is
        /// the only attribute it clears.
        /// </summary>
        private static void RemoveAttribute(string fileName, FileAttributes attribute) {
            if(((File.GetAttributes(fileName) & FileAttributes.ReadOnly) ==
                        attribute)) {
                File.SetAttributes(fileName, (File.GetAttributes(fileName) ^ attribute));
            }
            
        }

        /// <summary>
        /// Copies all files from the source directory to the destination directory
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destinationPath"></param>
        public static bool CopyDirectoryFiles(string sourcePath, string destinationPath) {
            // Both paths get a trailing backslash so that the recursive call's destinationPath +
            // subDirInfo.Name forms a child path. A missing source copies nothing and still
            // returns true. Any exception, including one caused by a listing that returns null,
            // ends in false with no log.
            sourcePath = (sourcePath.EndsWith(@"\") ? sourcePath : (sourcePath + @"\"));
            destinationPath = (destinationPath.EndsWith(@"\") ? destinationPath : (destinationPath + @"\"));
            try {
                if((Directory.Exists(sourcePath) ==
                            true)) {
                    if((Directory.Exists(destinationPath) ==
                                false)) {
                        DirectoryInfo destDirInfo = Directory.CreateDirectory(destinationPath);
                    }
                    
                    // copy files
                    string[] sourceFiles = FileUtilityService.DirectoryGetFiles(sourcePath);
                    foreach (string fileName in sourceFiles) {
                        FileInfo fileInfo = new FileInfo(fileName);
                        FileInfo copiedFile = fileInfo.CopyTo(string.Format("{0}\\{1}", destinationPath, fileInfo.Name), true);
                    }
                    
                    // copy subdirectories
                    string[] sourceSubDirs = FileUtilityService.DirectoryGetDirectories(sourcePath);
                    foreach (string subDir in sourceSubDirs) {
                        DirectoryInfo subDirInfo = new DirectoryInfo(subDir);
                        // Recurses into each subfolder. The first subtree that fails makes the
                        // whole copy return false, and the files already copied stay in place.
                        if((FileUtilityService.CopyDirectoryFiles(subDir, (destinationPath + subDirInfo.Name)) ==
                                    false)) {
                            return false;
                        }
                        
                    }
                    
                }
                
                return true;
            }
            catch(Exception) {
            }
            
            return false;
        }

        /// <summary>
        /// Only files directly in the folder count, so a folder holding only subfolders is empty
        /// here. A null listing, as for a missing or denied folder, also counts as empty.
        /// </summary>
        public static bool IsDirectoryEmpty(string directory) {
            string[] nullFiles = FileUtilityService.DirectoryGetFiles(directory, "*.*");
            if(((nullFiles == null) ||
                        (nullFiles.Length == 0))) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Not a two-way swap. fileName1 is moved to tempFileName, with an existing temp file
        /// deleted first, and then fileName2 is copied over fileName1. Afterwards tempFileName
        /// holds the old fileName1 and fileName2 is unchanged. With a null tempFileName the old
        /// fileName1 is overwritten and no copy is kept. Errors are logged and not rethrown, so a
        /// failure after the move leaves fileName1 only at tempFileName.
        /// </summary>
        public static void SwapFiles(string fileName1, string fileName2, string tempFileName) {
            try {
                if((tempFileName != null)) {
                    if((File.Exists(tempFileName) ==
                                true)) {
                        File.Delete(tempFileName);
                    }
                    
                    File.Move(fileName1, tempFileName);
                }
                
                File.Copy(fileName2, fileName1, true);
            }
            catch(Exception e) {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }
            
        }

        /// <summary>
        /// Looks for basePath under the Program Files folder on each fixed drive and returns the
        /// first one that exists, or an empty string. Example: with basePath "Tools\X" on 64-bit
        /// Windows the candidate might be "C:\Program Files (x86)\Tools\X". The loop then tries the
        /// same path with each fixed drive's letter as its first character, in GetDrives order.
        /// </summary>
        public static string FindDirectory(string basePath) {
            StringBuilder pathBuilder = new StringBuilder();
            // A 64-bit process (IntPtr.Size 8) and a 32-bit process on 64-bit Windows, where
            // PROCESSOR_ARCHITEW6432 is set, both take the ProgramFiles(x86) folder.
            if((8 == IntPtr.Size ||
                        (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")) ==
                            false))) {
                // this is a program running on x64 windows
                pathBuilder.Append(Environment.GetEnvironmentVariable("ProgramFiles(x86)"));
                UnhandledExceptionManager.LogHandler(("FindDirectory, ProgramFiles(x86): \"" + (pathBuilder.ToString() + "\"")));
            }
            else {
                pathBuilder.Append(Environment.GetEnvironmentVariable("ProgramFiles"));
                UnhandledExceptionManager.LogHandler(("FindDirectory, ProgramFiles: \"" + (pathBuilder.ToString() + "\"")));
            }
            
            string combinedPath = Path.Combine(pathBuilder.ToString(), basePath);
            pathBuilder.Length = 0;
            pathBuilder.Append(combinedPath);
            UnhandledExceptionManager.LogHandler(("FindDirectory, base path: \"" + (pathBuilder.ToString() + "\"")));
            // Only the first character is replaced, which takes the Program Files path to begin
            // with a drive letter. The drive name, such as "D:\", supplies that character.
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives()) {
                if((driveInfo.DriveType == DriveType.Fixed)) {
                    pathBuilder[0] = driveInfo.Name[0];
                    if((Directory.Exists(pathBuilder.ToString()) ==
                                true)) {
                        return pathBuilder.ToString();
                    }
                    
                }
                
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Returns true if the directory "directory" exists in the filesystem, 
        /// otherwise returns false.
        /// </summary>
        public static bool DirectoryExists(string dirName) {
            // Every outcome is logged. A missing directory returns false after one of three logs:
            // attributes of -1 are logged as not existing, other attribute values (for example
            // those of a file at that path) are logged by name, and an exception while reading
            // them is logged as not accessible. An exception from the DirectoryInfo constructor,
            // such as for an invalid path, goes to the outer catch and also gives false.
            try {
                UnhandledExceptionManager.LogHandler(string.Format("Checking \"{0}\" directory on existence...", dirName));
                DirectoryInfo dirInfo = new DirectoryInfo(dirName);
                if((dirInfo.Exists == false)) {
                    try {
                        if((dirInfo.Attributes == ((FileAttributes)(-1)))) {
                            UnhandledExceptionManager.LogHandler(string.Format("The directory \"{0}\" is not exist", dirName));
                            return false;
                        }
                        else {
                            UnhandledExceptionManager.LogHandler(string.Format("The directory \"{0}\" is not exist. Attributes: {1}", dirName, Enum.GetName(typeof(FileAttributes), dirInfo.Attributes)));
                        }
                        
                    }
                    catch(Exception e) {
                        UnhandledExceptionManager.LogHandler(string.Format("The directory \"{0}\" exists but not accessible due to exception: {1}, {2}", dirName, e.Message, e.ToString()));
                    }
                    
                    return false;
                }
                
                UnhandledExceptionManager.LogHandler(string.Format("The directory \"{0}\" exists", dirName));
                return true;
            }
            catch(Exception e) {
                UnhandledExceptionManager.LogHandler(string.Format("The directory \"{0}\" initialization failed with exception: {1}, {2}", dirName, e.Message, e.ToString()));
            }
            
            return false;
        }

        /// <summary>
        /// Converts an absolute path to a relative path.<br/>
        /// Example: AbsoluteToRelativePath(@"C:\Documents\Src\Foo\", @"C:\Documents\Lib\Bar\Test.cs");<br/>
        ///          results with "..\..\Lib\Bar\Test.cs"
        /// </summary>
        public static string AbsoluteToRelativePath(string baseDirectoryPath, string absPath) {
            // Segments are compared with case-sensitive ordinal equality, so "C:\Src" and "c:\src"
            // share no prefix and the absolute path comes back unchanged. The split also breaks at
            // the colon, so "C:\A\B" gives "C", "", "A" and "B". A null for either argument gives
            // an empty string.
            if((baseDirectoryPath != null)) {
                if((absPath != null)) {
                    string[] p1 = baseDirectoryPath.Split(pathSeparatorChars);
                    string[] p2 = absPath.Split(pathSeparatorChars);
                    int p1Len = ((p1[p1.Length - 1].Length == 0) ? (p1.Length - 1) : p1.Length);
                    int i = 0;
                    // Stops at the first differing segment, so i ends as the number of leading
                    // segments in common. In the documented example the base gives C, "",
                    // Documents, Src, Foo and "", and the target gives C, "", Documents, Lib, Bar
                    // and Test.cs, so i is 3.
                    while ((i < Math.Min(p1.Length, p2.Length))) {
                        if((string.Equals(p1[i], p2[i]) ==
                                    false)) {
                            break;
                        }
                        
                        i++;
                    }
                    
                    if((i == 0)) {
                        // Cannot make a relative path, for example from "C:\foo.cs" to "D:\bar.cs"
                        return absPath;
                    }
                    
                    StringBuilder relPath = new StringBuilder();
                    // A base with a trailing separator splits into a final empty segment. For
                    // example, "C:\A\" gives ["C","","A",""]; p1Len leaves that segment out, so a
                    // target in that folder produces ".\".
                    if((i >= p1Len)) {
                        relPath.Append('.');
                        relPath.Append(Path.DirectorySeparatorChar);
                    }
                    else {
                        // Adds one "..\" for each base segment left after the common prefix. In
                        // the documented example, Src and Foo give two.
                        for (int up = i; (up < p1Len); up++) {
                            relPath.Append("..");
                            relPath.Append(Path.DirectorySeparatorChar);
                        }
                        
                    }
                    
                    // Appends every target segment from the first difference onward, so the
                    // documented example yields "..\..\" followed by "Lib\Bar\Test.cs".
                    relPath.Append(string.Join(Path.DirectorySeparatorChar.ToString(), p2, i, (p2.Length - i)));
                    return relPath.ToString();
                }
                
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Converts a relative path to an absolute path.<br/>
        /// Example: RelativeToAbsolutePath(@"C:\Documents\Src\Foo\", @"..\..\Lib\Bar\Test.cs"); results with "C:\Documents\Lib\Bar\Test.cs"
        /// </summary>
        public static string RelativeToAbsolutePath(string baseDirectoryPath, string relPath) {
            // Returns relPath unchanged when it contains the volume separator, as in "D:\x.cs",
            // where that character differs from the directory separator. Other paths are split on
            // the directory separator only and take one of three shapes: a single segment is
            // appended to the base; a path with no leading ".." is appended, dropping its first
            // segment when it starts with a dot; and leading ".." segments remove base segments.
            // Null arguments give an empty string.
            if((baseDirectoryPath != null)) {
                if((relPath != null)) {
                    if(((pathSeparatorChars[0] != pathSeparatorChars[1]) &&
                                (relPath.IndexOf(pathSeparatorChars[1]) != -1))) {
                        return relPath; // cannot convert
                    }
                    
                    string[] p1 = baseDirectoryPath.Split(pathSeparatorChars[0]);
                    string[] p2 = relPath.Split(pathSeparatorChars[0]);
                    int p1Len = ((p1[p1.Length - 1].Length == 0) ? (p1.Length - 1) : p1.Length);
                    int up;
                    // Counts the leading ".." segments; up stops at the first other segment, so
                    // "..\..\Lib\Bar\Test.cs" gives 2 and "Lib\..\x" gives 0.
                    for (up = 0; (up < p2.Length); up++) {
                        if((string.Equals(p2[up], "..") ==
                                    false)) {
                            break;
                        }
                        
                    }
                    
                    // A single segment is joined with one separator: base "C:\A" and "Test.cs"
                    // give "C:\A\Test.cs". The base is used as given, including any trailing
                    // separator.
                    if((p2.Length == 1)) {
                        return (baseDirectoryPath + (pathSeparatorChars[0] + p2[0]));
                    }
                    
                    if((up == 0)) {
                        // Example: base "C:\A" with ".\Lib\A.cs" gives "C:\A\Lib\A.cs", while
                        // "Lib\A.cs" is appended whole.
                        if(relPath.StartsWith(".", StringComparison.Ordinal)) {
                            return (baseDirectoryPath + (pathSeparatorChars[0] + string.Join(Path.DirectorySeparatorChar.ToString(), p2, 1, p2.Length - 1)));
                        }
                        else {
                            return (baseDirectoryPath + (pathSeparatorChars[0] + string.Join(Path.DirectorySeparatorChar.ToString(), p2)));
                        }
                        
                    }
                    
                    string r;
                    // Removes one trailing base segment per leading "..". Math.Max keeps the count
                    // at 0 or above when there are more ".." segments than base segments, and the
                    // result then starts with a separator. A trailing separator on the base is not
                    // counted as a segment.
                    r = string.Join(Path.DirectorySeparatorChar.ToString(), p1, 0, Math.Max(0, (p1Len - up)));
                    // In the documented example p1 is "C:", Documents, Src, Foo and an empty last
                    // segment, so p1Len is 4. Two ".." keep "C:\Documents", and the rest of p2
                    // adds "\Lib\Bar\Test.cs".
                    r = (r + (pathSeparatorChars[0] + string.Join(Path.DirectorySeparatorChar.ToString(), p2, up, (p2.Length - up))));
                    return r;
                }
                
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Sorts the array in place through CreationTimeComparer, oldest creation time first.
        /// </summary>
        public static void SortFilesByCreationTimeInDirectory(FileInfo[] files) {
            Array.Sort(files, new CreationTimeComparer());
        }

        /// <summary>
        /// Returns true if the given filename is correct.
        /// </summary>
        public static bool IsValidFileName(string fileName) {
            // The pattern is rebuilt on each call. It accepts an optional "X:\" or "\\" root, then
            // any number of folder segments each ended by a backslash, then a final name. Each
            // folder or final name must avoid \ / : * ? " | < > and may not begin or end with a
            // dot or a space, though a folder may also be "." or "..". So "C:\a\..\b.txt" is
            // valid, while "a\b\", "b." and " b" are not.
            Regex r = new Regex(@"^(([a-zA-Z]:|\\)\\)?(((\.)|(\.\.)|([^\\/:\*\?""\|<>\. ](([^\\/:\*\?""\|<>\. ])|([^\\/:\*\?""\|<>]*[^\\/:\*\?""\|<>\. ]))?))\\)*[^\\/:\*\?""\|<>\. ](([^\\/:\*\?""\|<>\. ])|([^\\/:\*\?""\|<>]*[^\\/:\*\?""\|<>\. ]))?$");
            return r.IsMatch(fileName);
        }

        internal static bool IsExistingFile(string fileName) {
            if((File.Exists(fileName) == false)) {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Not recursive; the pattern filters the folder's direct subfolders, and null comes back
        /// on denied access.
        /// </summary>
        public static string[] EnumerateDirectories(string directory, string pattern) {
            return DirectoryGetDirectories(directory, pattern);
        }

        /// <summary>
        /// Recursive by default.
        /// </summary>
        public static string[] EnumerateFiles(string directory, string pattern) {
            return EnumerateFiles(directory, pattern, true);
        }

        /// <summary>
        /// Collects the folder's own matching files first and then, depth-first, those of every
        /// subfolder. Subfolders are found with "*", so the pattern filters files only. Example:
        /// "*.cs" over A (holding x.cs) and A\B (holding y.cs) gives A\x.cs, then A\B\y.cs. Null
        /// listings are skipped and the result is never null, though a missing folder can still
        /// throw from the subfolder listing.
        /// </summary>
        public static string[] EnumerateFiles(string directory, string pattern, bool recursive) {
            StringCollection col = new StringCollection();
            string[] files = DirectoryGetFiles(directory, pattern);
            if((files != null)) {
                col.AddRange(files);
            }
            
            if(recursive) {
                string[] dirs = DirectoryGetDirectories(directory, "*");
                if((dirs != null)) {
                    foreach (string dir in dirs) {
                        col.AddRange(FileUtilityService.EnumerateFiles(dir, pattern, recursive));
                    }
                    
                }
                
            }
            
            string[] files2 = new string[col.Count];
            col.CopyTo(files2, 0);
            return files2;
        }

        /// <summary>
        /// Returns null, not an empty array, when the folder is missing (silently) or access is
        /// denied (logged). On PathTooLongException it lists again through ZetaLongPaths and
        /// converts the entries to full paths, and the result stays null if that also fails. Other
        /// exceptions, such as one for an invalid path, reach the caller.
        /// </summary>
        public static string[] DirectoryGetFiles(string directory, string pattern) {
            string[] files = null;
            try {
                files = Directory.GetFiles(directory, pattern);
            }
            catch(DirectoryNotFoundException) {
            }
            catch(UnauthorizedAccessException uaex) {
                UnhandledExceptionManager.LogHandler(("DirectoryGetFiles error: " + uaex.Message));
            }
            catch(PathTooLongException) {
                UnhandledExceptionManager.LogHandler(("DirectoryGetFiles long dir:\"" + (directory + "\"")));
                try {
                    ZetaLongPaths.ZlpDirectoryInfo dInfo = new ZetaLongPaths.ZlpDirectoryInfo(directory);
                    if((dInfo != null)) {
                        ZetaLongPaths.ZlpFileInfo[] rawFiles = dInfo.GetFiles(pattern);
                        if((rawFiles != null)) {
                            int len = rawFiles.Length;
                            files = new string[len];
                            for (int i = 0; (i < len); i++) {
                                files[i] = rawFiles[i].FullName;
                            }
                            
                        }
                        
                    }
                    
                }
                catch(Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler("DirectoryGetFiles: ", ex);
                }
                
            }
            
            return files;
        }

        /// <summary>
        /// Same fallback shape as DirectoryGetFiles, but only denied access is swallowed; a missing
        /// folder throws DirectoryNotFoundException to the caller.
        /// </summary>
        public static string[] DirectoryGetDirectories(string directory, string pattern) {
            string[] dirs = null;
            try {
                dirs = Directory.GetDirectories(directory, pattern);
            }
            catch(UnauthorizedAccessException) {
            }
            catch(PathTooLongException) {
                UnhandledExceptionManager.LogHandler(("DirectoryGetFiles long dir:\"" + (directory + "\"")));
                try {
                    ZetaLongPaths.ZlpDirectoryInfo dInfo = new ZetaLongPaths.ZlpDirectoryInfo(directory);
                    if((dInfo != null)) {
                        ZetaLongPaths.ZlpDirectoryInfo[] rawDirs = dInfo.GetDirectories(pattern);
                        if((rawDirs != null)) {
                            int len = rawDirs.Length;
                            dirs = new string[len];
                            for (int i = 0; (i < len); i++) {
                                dirs[i] = rawDirs[i].FullName;
                            }
                            
                        }
                        
                    }
                    
                }
                catch(Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler("DirectoryGetDirectories: ", ex);
                }
                
            }
            
            return dirs;
        }

        /// <summary>
        /// Passes the SearchOption to both the standard listing and the long-path retry, so
        /// AllDirectories returns every nested folder.
        /// </summary>
        public static string[] DirectoryGetDirectories(string directory, string pattern, SearchOption option) {
            string[] dirs = null;
            try {
                dirs = Directory.GetDirectories(directory, pattern, option);
            }
            catch(UnauthorizedAccessException) {
            }
            catch(PathTooLongException) {
                UnhandledExceptionManager.LogHandler(("DirectoryGetFiles long dir:\"" + (directory + "\"")));
                try {
                    ZetaLongPaths.ZlpDirectoryInfo dInfo = new ZetaLongPaths.ZlpDirectoryInfo(directory);
                    if((dInfo != null)) {
                        ZetaLongPaths.ZlpDirectoryInfo[] rawDirs = dInfo.GetDirectories(pattern, option);
                        if((rawDirs != null)) {
                            int len = rawDirs.Length;
                            dirs = new string[len];
                            for (int i = 0; (i < len); i++) {
                                dirs[i] = rawDirs[i].FullName;
                            }
                            
                        }
                        
                    }
                    
                }
                catch(Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler("DirectoryGetDirectories: ", ex);
                }
                
            }
            
            return dirs;
        }

        /// <summary>
        /// Variant without a pattern; the long-path retry lists all subfolders.
        /// </summary>
        public static string[] DirectoryGetDirectories(string directory) {
            string[] dirs = null;
            try {
                dirs = Directory.GetDirectories(directory);
            }
            catch(UnauthorizedAccessException) {
            }
            catch(PathTooLongException) {
                UnhandledExceptionManager.LogHandler(("DirectoryGetFiles long dir:\"" + (directory + "\"")));
                try {
                    ZetaLongPaths.ZlpDirectoryInfo dInfo = new ZetaLongPaths.ZlpDirectoryInfo(directory);
                    if((dInfo != null)) {
                        ZetaLongPaths.ZlpDirectoryInfo[] rawDirs = dInfo.GetDirectories();
                        if((rawDirs != null)) {
                            int len = rawDirs.Length;
                            dirs = new string[len];
                            for (int i = 0; (i < len); i++) {
                                dirs[i] = rawDirs[i].FullName;
                            }
                            
                        }
                        
                    }
                    
                }
                catch(Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler("DirectoryGetDirectories: ", ex);
                }
                
            }
            
            return dirs;
        }

        /// <summary>
        /// Lists all files directly in the folder, with the same null-on-failure rules as the
        /// pattern overload.
        /// </summary>
        public static string[] DirectoryGetFiles(string directory) {
            string[] files = null;
            try {
                files = Directory.GetFiles(directory);
            }
            catch(DirectoryNotFoundException) {
            }
            catch(UnauthorizedAccessException uaex) {
                UnhandledExceptionManager.LogHandler(("DirectoryGetFiles error: " + uaex.Message));
            }
            catch(PathTooLongException) {
                UnhandledExceptionManager.LogHandler(("DirectoryGetFiles long dir:\"" + (directory + "\"")));
                try {
                    ZetaLongPaths.ZlpDirectoryInfo dInfo = new ZetaLongPaths.ZlpDirectoryInfo(directory);
                    if((dInfo != null)) {
                        ZetaLongPaths.ZlpFileInfo[] rawFiles = dInfo.GetFiles();
                        if((rawFiles != null)) {
                            int len = rawFiles.Length;
                            files = new string[len];
                            for (int i = 0; (i < len); i++) {
                                files[i] = rawFiles[i].FullName;
                            }
                            
                        }
                        
                    }
                    
                }
                catch(Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler("DirectoryGetFiles: ", ex);
                }
                
            }
            
            return files;
        }

        /// <summary>
        /// Uses "*.*" with the given SearchOption; CopyDirectory passes AllDirectories here to see
        /// the files in every nested folder.
        /// </summary>
        public static string[] DirectoryGetFiles(string directory, SearchOption option) {
            string[] files = null;
            try {
                files = Directory.GetFiles(directory, "*.*", option);
            }
            catch(DirectoryNotFoundException) {
            }
            catch(UnauthorizedAccessException uaex) {
                UnhandledExceptionManager.LogHandler(("DirectoryGetFiles error: " + uaex.Message));
            }
            catch(PathTooLongException) {
                UnhandledExceptionManager.LogHandler(("DirectoryGetFiles long dir:\"" + (directory + "\"")));
                try {
                    ZetaLongPaths.ZlpDirectoryInfo dInfo = new ZetaLongPaths.ZlpDirectoryInfo(directory);
                    if((dInfo != null)) {
                        ZetaLongPaths.ZlpFileInfo[] rawFiles = dInfo.GetFiles(option);
                        if((rawFiles != null)) {
                            int len = rawFiles.Length;
                            files = new string[len];
                            for (int i = 0; (i < len); i++) {
                                files[i] = rawFiles[i].FullName;
                            }
                            
                        }
                        
                    }
                    
                }
                catch(Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler("DirectoryGetFiles: ", ex);
                }
                
            }
            
            return files;
        }

        /// <summary>
        /// Reads the text from the specified file using the specified encoding.
        /// The encoding is part of the ref parameter to allow encodings detection
        /// of files with XML headers
        /// </summary>
        public static string ReadWithEncoding(string filename, ref Encoding encoding) {
            // The file is read with byte order mark detection, and the ref argument is updated to
            // the encoding StreamReader ended up using. If the text then begins with an XML
            // declaration naming an encoding, that encoding is looked up and, when it is a
            // different object, the file is read again with it, detection still on. An unknown
            // encoding name makes Encoding.GetEncoding throw.
            Encoding current_encoding;
            
            string content;
            StreamReader str = new StreamReader(filename, encoding, true);
            try {
                content = str.ReadToEnd();
                encoding = str.CurrentEncoding;
            }
            finally {
                if((str != null)) {
                    str.Dispose();
                }
                
            }
            
            // ^ without Multiline anchors at the start of the text, so only a declaration at the
            // very beginning is seen; the lazy groups take the first quoted encoding value inside
            // it.
            Regex encodingFinder = new Regex("^<\\?xml.*?encoding\\s*=\\s*\"(?<Encoding>.*?)\".*?\\?>");
            Match m = encodingFinder.Match(content);
            if(m.Success) {
                current_encoding = Encoding.GetEncoding(m.Groups["Encoding"].Value);
                // The comparison is by object reference, not by code page, so any other Encoding
                // instance causes the reread.
                if(((object)(current_encoding) !=
                            (object)(encoding))) {
                    encoding = current_encoding;
                    // Reread the file using the correct encoding
                    StreamReader newStr = new StreamReader(filename, encoding, true);
                    try {
                        content = newStr.ReadToEnd();
                    }
                    finally {
                        if((newStr != null)) {
                            newStr.Dispose();
                        }
                        
                    }
                    
                }
                
            }
            
            return content;
        }

        /// <summary>
        /// Recreates the whole tree of from under to and copies every file, overwriting existing
        /// ones. Target paths are made by replacing from.FullName with to.FullName in each source
        /// path. Files whose name equals a skip entry (case-insensitive), or matches it as a Visual
        /// Basic Like pattern such as "*.pdb" or "temp?.txt", are not copied, in any subfolder.
        /// Files that raise IOException, for example because they are locked, are passed over
        /// silently.
        /// </summary>
        public static void CopyDirectory(DirectoryInfo from, DirectoryInfo to, params string[] skipFiles) {
            if(to.Exists ==
                        false) {
                to.Create();
            }
            
            if((Directory.Exists(from.FullName) ==
                        true)) {
                string[] dirs = DirectoryGetDirectories(from.FullName, "*", SearchOption.AllDirectories);
                if((dirs != null)) {
                    foreach (string dir in dirs) {
                        DirectoryInfo targetSubdir = Directory.CreateDirectory(dir.Replace(from.FullName, to.FullName));
                    }
                    
                }
                
                string[] files = null;
                try {
                    files = DirectoryGetFiles(from.FullName, SearchOption.AllDirectories);
                }
                catch(Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler("FileUtilityService->CopyDirectory: ", ex);
                }
                
                if((files != null)) {
                    foreach (string file in files) {
                        if((skipFiles != null)) {
                            bool skip = false;
                            foreach (string skipFile in skipFiles) {
                                try {
                                    // Names are compared without their folders, so a skip entry
                                    // applies at every depth. An invalid Like pattern throws, and
                                    // the exception is ignored, leaving that entry unmatched.
                                    if((string.Compare(skipFile, Path.GetFileName(file), StringComparison.CurrentCultureIgnoreCase) == 0)) {
                                        skip = true;
                                        break;
                                    }
                                    
                                    if((Microsoft.VisualBasic.CompilerServices.LikeOperator.LikeString(Path.GetFileName(file), skipFile, Microsoft.VisualBasic.CompareMethod.Text) ==
                                                true)) {
                                        skip = true;
                                        break;
                                    }
                                    
                                }
                                catch(Exception) {
                                }
                                
                            }
                            
                            if(skip) {
                                continue;
                            }
                            
                        }
                        
                        try {
                            File.Copy(file, file.Replace(from.FullName, to.FullName), true);
                        }
                        catch(IOException) {
                        }
                        
                    }
                    
                }
                
            }
            
        }

        /// <summary>
        /// Returns "" for null. Example: "C:\a" becomes "C:\a\", and "C:\a\" is returned as it is.
        /// </summary>
        internal static string EnsureTrailingSeparator(string path) {
            if((path != null)) {
                if((path.EndsWith(Path.DirectorySeparatorChar.ToString()) ==
                            false)) {
                    path = (path + Path.DirectorySeparatorChar);
                }
                
                return path;
            }
            
            return string.Empty;
        }
        
        /// <summary>
        /// Deletes the folder together with its contents.
        /// </summary>
        public static void DeleteFilesFromDirectory(DirectoryInfo directory) {
            DeleteFilesFromDirectory(directory, true);
        }

        /// <summary>
        /// Deletes each file, clearing ReadOnly first, then recurses into subfolders and finally
        /// removes the folder itself when deleteDir is true. The recursion uses the one-argument
        /// overload, so subfolders are always removed; deleteDir = false empties the whole tree but
        /// keeps the top folder. Every failure is swallowed, so a locked file stays and the call
        /// still returns normally. A null or missing folder does nothing.
        /// </summary>
        public static void DeleteFilesFromDirectory(DirectoryInfo directory, bool deleteDir) {
            try {
                if(((directory == null) 
                            || (directory.Exists == false))) {
                    return ;
                }
                
                FileInfo[] files = directory.GetFiles();
                if((files != null)) {
                    foreach (FileInfo file in files) {
                        try {
                            if((file.Exists == true)) {
                                if(((File.GetAttributes(file.FullName) & FileAttributes.ReadOnly) ==
                                            FileAttributes.ReadOnly)) {
                                    // XOR clears the bit here because the test above has just
                                    // shown that it is set.
                                    File.SetAttributes(file.FullName, (File.GetAttributes(file.FullName) ^ FileAttributes.ReadOnly));
                                }
                                
                                file.Delete();
                            }
                            
                        }
                        catch(Exception) {
                        }
                        
                    }
                    
                }
                
                DirectoryInfo[] Dirs = directory.GetDirectories();
                foreach (DirectoryInfo d in Dirs) {
                    DeleteFilesFromDirectory(d);
                }
                
                if(deleteDir) {
                    try {
                        directory.Delete(true);
                    }
                    catch(Exception) {
                    }
                    
                }
                
            }
            catch(Exception) {
            }
            
        }

        /// <summary>
        /// Builds "from\wildcard", for example "C:\tmp\*.log", and hands it to SHFileOperation as a
        /// delete. pFrom ends in two null characters because the shell reads it as a null-separated
        /// list. The result code is not checked.
        /// </summary>
        public static void DeleteFilesFromDirectoryUsingAPI(string from, string wildcard) {
            Win32Interop.SHFILEOPSTRUCT fos = new Win32Interop.SHFILEOPSTRUCT();
            fos.wFunc = FO_DELETE;
            fos.fFlags = (FOF_SILENT | FOF_NOCONFIRMATION);
            CultureInfo ci = CultureInfo.CurrentCulture;
            string format = "{0}\\{1}";
            object[] args = new object[2];
            args[0] = from;
            args[1] = wildcard;
            fos.pFrom = string.Format(ci, format, args) + '\0' + '\0';
            int result = Win32Interop.NativeMethods.SHFileOperation(ref fos);
        }

        /// <summary>
        /// Gets content of file, detecting UTF-8 content
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="content"></param>
        public static void GetContentFromFile(string filePath, StringBuilder content) {
            // Reads all bytes and then decides how to decode them. Without a leading UTF-8 byte
            // order mark (239, 187, 191), bytes that pass IsUtf8, pure ASCII included, are decoded
            // as UTF-8 directly. Otherwise the file is read again through StreamReader with the
            // system default encoding and mark detection, which handles the marked case. Example:
            // bytes 0xE9 0x78 fail IsUtf8 and are read with the default code page. A missing file
            // appends nothing.
            if((File.Exists(filePath) ==
                        true)) {
                FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                try {
                    // bad hack, but encoding detection doesnt' work correctly for multi-file projects
                    byte[] buffer = new byte[fileStream.Length];
                    int readcount = fileStream.Read(buffer, 0, ((int)(fileStream.Length)));
                    bool is_UTF8 = false;
                    if((((buffer.Length > 2) 
                                &&
                                    ((buffer[0] == 239) 
                                        &&
                                            ((buffer[1] == 187) && (buffer[2] == 191)))) && (buffer.Length != 3))) {
                        is_UTF8 = true;
                    }
                    
                    // also if(is_ASCII) it checks if it's UTF8
                    if(((is_UTF8 == false) && (FileUtilityService.IsUtf8(buffer) == true))) {
                        content.Append(Encoding.UTF8.GetString(buffer));
                    }
                    else {
                        StreamReader fileReader = new StreamReader(filePath, Encoding.Default, true);
                        try {
                            content.Append(fileReader.ReadToEnd());
                        }
                        finally {
                            if((fileReader != null)) {
                                fileReader.Dispose();
                            }
                            
                        }
                    }
                }
                finally {
                    if((fileStream != null)) {
                        fileStream.Close();
                    }
                    
                }
                
            }
            
        }

        /// <summary>
        /// Gets the file content
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="content"></param>
        public static void GetContentFromFile(string filePath, out string content) {
            // Same decoding as the StringBuilder overload; content is empty when the file is
            // missing. Before the buffer is allocated, twice the file size in whole megabytes, at
            // least 1, is passed to MemoryReservation.Reserve, and the returned MemoryFailPoint is
            // disposed once the text is read. Example: a 5 MB file passes 10, and a 300 KB file
            // passes 1.
            content = string.Empty;
            if((File.Exists(filePath) ==
                        true)) {
                FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                try {
                    int fileLen = ((int)(fileStream.Length / 1048576L * 2L));
                    if(fileLen == 0) {
                        fileLen = 1;
                    }
                    
                    MemoryFailPoint mfp = MemoryReservation.Reserve(fileLen);
                    try {
                        // bad hack, but encoding detection doesnt' work correctly for multi-file projects
                        byte[] buffer = new byte[fileStream.Length];
                        int readcount = fileStream.Read(buffer, 0, ((int)(fileStream.Length)));
                        bool is_UTF8 = false;
                        if((((buffer.Length > 2) 
                                    &&
                                        ((buffer[0] == 239) 
                                            &&
                                                ((buffer[1] == 187) && (buffer[2] == 191)))) && (buffer.Length != 3))) {
                            is_UTF8 = true;
                        }
                        
                        // also if(is_ASCII) it checks if it's UTF8
                        if(((is_UTF8 == false) && (FileUtilityService.IsUtf8(buffer) == true))) {
                            content = Encoding.UTF8.GetString(buffer);
                        }
                        else {
                            StreamReader fileReader = new StreamReader(filePath, Encoding.Default, true);
                            try {
                                content = fileReader.ReadToEnd();
                            }
                            finally {
                                if((fileReader != null)) {
                                    fileReader.Dispose();
                                }
                                
                            }
                        }
                    }
                    finally {
                        if((mfp != null)) {
                            mfp.Dispose();
                        }
                        
                    }
                    
                }
                finally {
                    if((fileStream != null)) {
                        fileStream.Close();
                    }
                    
                }
                
            }
            
        }

        /// <summary>
        /// Opens with neither the write-through nor the no-buffering flag.
        /// </summary>
        public static SafeFileHandle GetFileHandle(string filePath, FileMode mode, FileAccess access, FileShare share) {
            return GetFileHandle(filePath, mode, access, share, false, false);
        }
        
        /// <summary>
        /// Translates the .NET enums into CreateFile arguments and calls it directly. Only the
        /// exact FileShare values Read, Write and ReadWrite map to sharing bits; None and any
        /// combination with Delete or Inheritable give 0, an exclusive open. FileMode.Append throws
        /// ArgumentException. The security attributes and template handle are zero. The handle is
        /// returned without a check, so callers must test IsInvalid themselves.
        /// </summary>
        public static SafeFileHandle GetFileHandle(string filePath, FileMode mode, FileAccess access, FileShare share, bool isWriteThrough, bool isNoBuffering) {
            uint desiredAccess = 0;
            switch (access) {
                case FileAccess.ReadWrite: {
                    desiredAccess = (GENERIC_READ | GENERIC_WRITE);
                    break;
                }
                case FileAccess.Read: {
                    desiredAccess = GENERIC_READ;
                    break;
                }
                case FileAccess.Write: {
                    desiredAccess = GENERIC_WRITE;
                    break;
                }
            }
            
            uint shareMode = 0;
            switch (share) {
                case FileShare.ReadWrite: {
                    shareMode = (0x00000001 | 0x00000002);
                    break;
                }
                case FileShare.Read: {
                    shareMode = 0x00000001 /* FILE_SHARE_READ */;
                    break;
                }
                case FileShare.Write: {
                    shareMode = 0x00000002 /* FILE_SHARE_WRITE */;
                    break;
                }
            }
            
            uint creationDisposition = 0;
            switch (mode) {
                case FileMode.Append: {
                    throw new ArgumentException("Method doesn\'t support Append file mode", "mode");
                }
                case FileMode.Create: {
                    creationDisposition = 0x00000002 /*CREATE_ALWAYS*/;
                    break;
                }
                case FileMode.CreateNew: {
                    creationDisposition = 0x00000001 /*CREATE_NEW*/;
                    break;
                }
                case FileMode.Open: {
                    creationDisposition = 0x00000003 /*OPEN_EXISTING*/;
                    break;
                }
                case FileMode.OpenOrCreate: {
                    creationDisposition = 0x00000004 /*OPEN_ALWAYS*/;
                    break;
                }
                case FileMode.Truncate: {
                    creationDisposition = 0x00000005 /*TRUNCATE_EXISTING*/;
                    break;
                }
            }
            
            uint flagsAndAttributes = 0;
            if(isWriteThrough) {
                flagsAndAttributes |= FILE_FLAG_WRITE_THROUGH;
            }
            
            if(isNoBuffering) {
                flagsAndAttributes |= FILE_FLAG_NO_BUFFERING;
            }
            
            SafeFileHandle res = Win32Interop.NativeMethods.CreateFile(filePath, desiredAccess, shareMode, 0, creationDisposition, flagsAndAttributes, IntPtr.Zero);
            return res;
        }

        /// <summary>
        /// Returns the full path of the specified project item.
        /// </summary>
        public static string GetProjectItemFilePath(EnvDTE.ProjectItem projectItem) {
            // Reads the project item's FullPath property. A COMException yields null silently,
            // while other exceptions are logged through the handled-exception service. A null
            // item, property or value also yields null.
            if((projectItem != null)) {
                Property fileNameProperty = null;
                try {
                    if((projectItem.Properties != null)) {
                        fileNameProperty = projectItem.Properties.Item("FullPath");
                        if((fileNameProperty != null)) {
                            if((fileNameProperty.Value != null)) {
                                return fileNameProperty.Value.ToString();
                            }
                            
                        }
                        
                    }
                    
                }
                catch(COMException) {
                }
                catch(Exception ex) {
                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledExceptionService.LogExceptionHandler(ex);
                }
                
            }
            
            return null;
        }

        /// <summary>
        /// Returns the line content of the specified IProjectFile + offset.
        /// </summary>
        public static string GetProjectItemLineContent(IProjectFile projectFile, int offset) {
            // Finds the line containing offset in the project file's text, which is read from the
            // IDE or from disk. Example: in "ab\r\ncd", offset 1 gives "ab" and offset 5 gives
            // "cd". An offset that points at a '\n' returns the line after it, because LastIndexOf
            // includes that position. An offset outside the text, an empty text or an exception
            // gives an empty string.
            string fileBuffer = string.Empty;
            if((projectFile != null)) {
                try {
                    FileUtilityService.GetProjectItemContent(projectFile, out fileBuffer);
                    if((fileBuffer != null)) {
                        if(((fileBuffer.Length > 0) && (offset >= 0))) {
                            if((fileBuffer.Length > offset)) {
                                int startIdx = -1;
                                startIdx = (fileBuffer.LastIndexOf('\n', offset) + 1);
                                if((startIdx == -1)) {
                                    startIdx = (fileBuffer.LastIndexOf('\r', offset) + 1);
                                }
                                
                                int endIdx = -1;
                                // endIdx is the index of the next '\n', else of the next '\r', or
                                // the buffer end when there is neither. A '\r' just before it is
                                // left out, so Substring(startIdx, endIdx - startIdx) returns the
                                // line without its line ending.
                                endIdx = fileBuffer.IndexOf('\n', startIdx);
                                if((endIdx == -1)) {
                                    endIdx = fileBuffer.IndexOf('\r', startIdx);
                                    if((endIdx == -1)) {
                                        endIdx = fileBuffer.Length;
                                    }
                                }
                                if(((endIdx > startIdx) && (fileBuffer[endIdx - 1] == '\r'))) {
                                    endIdx--;
                                }
                                
                                if((((startIdx != -1) && (endIdx != -1)) 
                                            && ((endIdx - startIdx) >= 0))) {
                                    return fileBuffer.Substring(startIdx, (endIdx - startIdx));
                                }
                                
                            }
                            
                        }
                        
                    }
                    
                }
                catch(Exception ex) {
                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledExceptionService.LogExceptionHandler(ex);
                }
                
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Returns the content of the specified IProjectFile.
        /// </summary>
        public static void GetProjectItemContent(IProjectFile projectFile, StringBuilder content) {
            // Clears the builder, then takes the text from the IDE document when
            // TryGetTextDocumentContent succeeds, and otherwise reads the file from disk. A
            // FileNotFoundException on the IDE path only leads to the disk read.
            content.Length = 0;
            if((projectFile != null)) {
                if((content != null)) {
                    try {
                        if((FileUtilityService.TryGetTextDocumentContent(projectFile, content) == true)) {
                            return ;
                        }
                        
                    }
                    catch(FileNotFoundException) {
                    }
                    
                    FileUtilityService.GetContentFromFile(projectFile.FullName, content);
                }
                
            }
            
        }

        /// <summary>
        /// Returns the content of the specified IProjectFile.
        /// </summary>
        public static void GetProjectItemContent(IProjectFile projectFile, out string content) {
            // String form of the same IDE-then-disk order; content is empty when the file object
            // is null or the file is missing on disk.
            content = string.Empty;
            if((projectFile != null)) {
                try {
                    if((FileUtilityService.TryGetTextDocumentContent(projectFile, out content) == true)) {
                        return ;
                    }
                    
                }
                catch(FileNotFoundException) {
                }
                
                FileUtilityService.GetContentFromFile(projectFile.FullName, out content);
            }
            
        }

        /// <summary>
        /// Returns the content of the specified file.
        /// </summary>
        public static void GetProjectItemContent(string fileName, out string content) {
            // Looks the document up by file name through the concrete AmbienceAddInService before
            // falling back to disk.
            content = string.Empty;
            if((fileName != null)) {
                try {
                    if((FileUtilityService.TryGetTextDocumentContent(fileName, out content) == true)) {
                        return ;
                    }
                    
                }
                catch(FileNotFoundException) {
                }
                
                FileUtilityService.GetContentFromFile(fileName, out content);
            }
            
        }

        /// <summary>
        /// Returns the content of the specified IRegion in the IProjectFile using File I/O.
        /// </summary>
        public static string GetProjectFileRegionContent(IProjectFile projectFile, IRegion region) {
            // Tries the IDE first, which works in lines and columns; otherwise it reads the file
            // from disk and cuts the characters from StartOffset up to EndOffset. Example: offsets
            // 10 and 25 return the 15 characters from index 10, provided the text is at least 25
            // long. A shorter text, a negative start or an end before the start gives null. A null
            // region or any other exception is logged and gives null.
            try {
                if((projectFile != null)) {
                    string currentFileContent = string.Empty;
                    try {
                        if((FileUtilityService.TryGetTextDocumentRegionContent(projectFile, region, out currentFileContent) == true)) {
                            return currentFileContent;
                        }
                        
                    }
                    catch(FileNotFoundException) {
                    }
                    
                    if(region.StartOffset >= 0) {
                        if(region.EndOffset >= region.StartOffset) {
                            // The shared buffer is emptied before it is ensured and filled, so the
                            // file text appended next is its only content.
                            __contentFileBuffer.Length = 0;
                            FileUtilityService.EnsureContentBuffer();
                            FileUtilityService.GetContentFromFile(projectFile.FullName, __contentFileBuffer);
                            if(((region.StartOffset + (region.EndOffset - region.StartOffset)) <= __contentFileBuffer.Length)) {
                                return __contentFileBuffer.ToString(region.StartOffset, (region.EndOffset - region.StartOffset));
                            }
                            
                        }
                        
                    }
                    
                }
                
            }
            catch(Exception ex) {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
            
            return null;
        }


        /// <summary>
        /// Returns the content of the specified IRegion in the IProjectFile using IDE interface.
        /// WARNING: FOR COMMON REGIONS USE GetProjectFileRegionContent AS THIS FUNCTION IS SIGNIFICANTLY SLOWER.
        /// </summary>
        public static string GetProjectItemIDERegionContent(IProjectFile projectFile, IRegion region) {
            // Reads the region through edit points on the IDE document, with DTE's 1-based lines
            // and columns, and releases the COM objects in finally. Unlike
            // GetProjectFileRegionContent, it catches nothing, so exceptions reach the caller.
            if((projectFile != null)) {
                if((region != null)) {
                    EnvDTE.TextDocument textDocument = null;
                    EnvDTE.EditPoint startEditPoint = null;
                    EnvDTE.EditPoint endEditPoint = null;
                    try {
                        IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                        textDocument = ambienceService.GetTextDocument(projectFile);
                        startEditPoint = textDocument.StartPoint.CreateEditPoint();
                        endEditPoint = textDocument.EndPoint.CreateEditPoint();
                        startEditPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
                        endEditPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);
                        return startEditPoint.GetText(endEditPoint);
                    }
                    finally {
                        TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref startEditPoint);
                        TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref endEditPoint);
                        TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.TextDocument>(ref textDocument);
                    }
                }
                
            }
            
            return null;
        }

        /// <summary>
        /// Saves the given content to the given projectFile
        /// </summary>
        public static void SaveContentToProjectFile(string filePath, string content) {
            // Finds a text document to edit: one the IDE already has open or, when the file is
            // read-only, one opened in the editor for this write. Files outside any project are
            // looked up by path and only tested for read-only when they exist. With a document,
            // all its text is deleted and the new content inserted through the ambience service;
            // without one, SaveContentToFile writes the file directly. Null arguments do nothing.
            if((filePath != null)) {
                if((content != null)) {
                    AmbienceAddInService ambienceService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                    EnvDTE.TextDocument textDocument = null;
                    IProjectService projSrvc = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    IProjectFile projectFile = projSrvc.GetProjectFileByFileName(null, filePath);
                    if((projectFile != null)) {
                        textDocument = ambienceService.GetOpenedTextDocument(projectFile);
                        if((textDocument == null)) {
                            // Only a read-only file is opened in the editor here; a writable file
                            // that is not open is written straight to disk below.
                            if(HasAttribute(filePath, FileAttributes.ReadOnly) == true) {
                                EnvDTE.Document doc = ambienceService.OpenFileInActiveDocument(filePath);
                                textDocument = ambienceService.GetOpenedTextDocument(projectFile);
                            }
                            
                        }
                        
                    }
                    else {
                        textDocument = ambienceService.GetOpenedTextDocument(filePath);
                        if((textDocument == null)) {
                            // A new file (not written yet) has no attributes: it is written below.
                            if(File.Exists(filePath) && HasAttribute(filePath, FileAttributes.ReadOnly) == true) {
                                EnvDTE.Document doc = ambienceService.OpenFileInActiveDocument(filePath);
                                textDocument = ambienceService.GetOpenedTextDocument(filePath);
                            }
                            
                        }
                        
                    }
                    
                    if((textDocument != null)) {
                        // use IDE to set content to ensure we have a valid backup in case the user cancels code generation ...
                        // and to ensure that the file is saved. Fixes issue #1786095
                        EnvDTE.EditPoint startEditPoint = null;
                        EnvDTE.EditPoint cursorPoint = null;
                        try {
                            startEditPoint = textDocument.StartPoint.CreateEditPoint();
                            cursorPoint = textDocument.EndPoint.CreateEditPoint();
                            ambienceService.DeleteRegionInTextDocument(startEditPoint, cursorPoint);
                            ambienceService.InsertTextInTextDocument(startEditPoint, content);
                        }
                        finally {
                            TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref startEditPoint);
                            TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref cursorPoint);
                            TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.TextDocument>(ref textDocument);
                        }
                        
                    }
                    else {
                        // ... otherwise use direct IO
                        FileUtilityService.SaveContentToFile(filePath, content);
                    }
                    
                }
                
            }
            
        }

        /// <summary>
        /// Saves the given content to the given file name.
        /// </summary>
        public static void SaveContentToFile(string filePath, string content) {
            // A read-only file is written only after the user answers Yes to a prompt, which
            // clears the attribute; No returns without writing. The stream opens with OpenOrCreate
            // and no sharing, and SetLength(0) then truncates it, so a shorter new text leaves no
            // bytes of the old file behind. The text is written in DefaultEncoding, whatever
            // encoding the file had before.
            if(File.Exists(filePath) ==
                        true) {
                if(HasAttribute(filePath, FileAttributes.ReadOnly) == true) {
                    IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                    if(messageService.AskExclamation((("The file \'" + filePath) + "\' cannot be saved because it is write-protected.\n") + "Would you like to overwrite it?", "Save of Read-Only file", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes) {
                        RemoveAttribute(filePath, FileAttributes.ReadOnly);
                    }
                    else {
                        return ;
                    }
                    
                }
                
            }
            
            FileStream fileStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
            try {
                StreamWriter writer = new StreamWriter(fileStream, FileUtilityService.DefaultEncoding);
                try {
                    writer.BaseStream.SetLength(0L);
                    writer.Write(content);
                    writer.Flush();
                }
                finally {
                    writer.Close();
                    writer = null;
                }
                
            }
            finally {
                if((fileStream != null)) {
                    fileStream.Close();
                }
                
            }
            
        }

        /// <summary>
        /// Returns the input unchanged when no solution is open or no project has that name;
        /// otherwise it returns the path relative to the project's base directory, under the
        /// AbsoluteToRelativePath rules.
        /// </summary>
        public static string GetRelativeFilePathByProject(string absoluteFilePath, string projectName) {
            string relFilePath = absoluteFilePath;
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if((projectService.CurrentOpenSolution != null)) {
                IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
                if((project != null)) {
                    string projPath = project.BaseDirectory;
                    relFilePath = FileUtilityService.AbsoluteToRelativePath(projPath, absoluteFilePath);
                }
                
            }
            
            return relFilePath;
        }

        /// <summary>
        /// Inverse of the method above through RelativeToAbsolutePath; it also returns the input
        /// when the project service, the solution or the project is missing.
        /// </summary>
        public static string GetAbsoluteFilePathByProject(string relativeFilePath, string projectName) {
            string absFilePath = relativeFilePath;
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if((projectService != null)) {
                if((projectService.CurrentOpenSolution != null)) {
                    IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
                    if((project != null)) {
                        string projPath = project.BaseDirectory;
                        absFilePath = FileUtilityService.RelativeToAbsolutePath(projPath, relativeFilePath);
                    }
                    
                }
                
            }
            
            return absFilePath;
        }

        /// <summary>
        /// Copies the text of sourceFilePath into the project file. The source is read from disk,
        /// and an empty or missing source writes nothing. The target is edited through the IDE text
        /// document when GetTextDocument returns one, or after a read-only target is opened in the
        /// editor, and is otherwise written directly by SaveContentToFile.
        /// </summary>
        internal static void SaveFileContentToProject(string sourceFilePath, IProjectFile projectFile) {
            if((sourceFilePath != null)) {
                if((projectFile != null)) {
                    string destFilePath = projectFile.FullName;
                    string tempFileContents = string.Empty;
                    FileUtilityService.GetContentFromFile(sourceFilePath, out tempFileContents);
                    if((tempFileContents != null)) {
                        if((tempFileContents.Length > 0)) {
                            IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                            EnvDTE.TextDocument textDocument = ambienceService.GetTextDocument(projectFile);
                            if((textDocument == null)) {
                                if(HasAttribute(destFilePath, FileAttributes.ReadOnly) == true) {
                                    EnvDTE.Document doc = ambienceService.OpenFileInActiveDocument(projectFile.FullName);
                                    textDocument = ambienceService.GetTextDocument(projectFile);
                                }
                                
                            }
                            
                            if((textDocument != null)) {
                                // use IDE to set content to ensure we have a valid backup in case the user cancels code generation ...
                                // and to ensure that the file is saved. Fixes issue #1786095
                                EnvDTE.EditPoint startEditPoint = null;
                                EnvDTE.EditPoint cursorPoint = null;
                                try {
                                    startEditPoint = textDocument.StartPoint.CreateEditPoint();
                                    cursorPoint = textDocument.EndPoint.CreateEditPoint();
                                    ambienceService.DeleteRegionInTextDocument(startEditPoint, cursorPoint);
                                    ambienceService.InsertTextInTextDocument(startEditPoint, tempFileContents);
                                }
                                finally {
                                    TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref startEditPoint);
                                    TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref cursorPoint);
                                    TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.TextDocument>(ref textDocument);
                                }
                                
                            }
                            else {
                                // ... otherwise use direct IO
                                FileUtilityService.SaveContentToFile(destFilePath, tempFileContents);
                            }
                            
                        }
                        
                    }
                    
                }
                
            }
            
        }

        /// <summary>
        /// Finds the open document's frame by file name, with the logical view ignored, then its
        /// code window, the last active view (or the primary view) and its text buffer. The text
        /// from line index 1, column 0 to the end of the last line is returned, and a document that
        /// is not open gives an empty string. The HRESULTs are stored but never checked.
        /// </summary>
        private static string GetDocumentText(string fileName) {
            string path = string.Empty;
            IPackageService service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            IVsUIShellOpenDocument doc = ((IVsUIShellOpenDocument)(service.GetService(typeof(SVsUIShellOpenDocument))));
            IVsWindowFrame frame;
            uint itemid = 0;
            uint[] itemidData = null;
            int hr;
            int isOpen;
            IVsUIHierarchy hier = null;
            string logicalViewString = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";
            Guid logicalViewGUID = new Guid(logicalViewString);
            hr = doc.IsDocumentOpen(hier, itemid, fileName, ref logicalViewGUID, ((uint)(__VSIDOFLAGS.IDO_IgnoreLogicalView)), out hier, itemidData, out frame, out isOpen);
            if((frame != null)) {
                IVsTextView textView = null;
                object ppunkDocView;
                hr = frame.GetProperty(((int)(__VSFPROPID.VSFPROPID_DocView)), out ppunkDocView);
                IVsCodeWindow codewindow = ppunkDocView as IVsCodeWindow;
                if((codewindow != null)) {
                    hr = codewindow.GetLastActiveView(out textView);
                    if((textView == null)) {
                        hr = codewindow.GetPrimaryView(out textView);
                    }
                    
                    IVsTextLines textLines = null;
                    if((textView != null)) {
                        hr = textView.GetBuffer(out textLines);
                    }
                    
                    if((textLines != null)) {
                        int line;
                        int col;
                        hr = textLines.GetLastLineIndex(out line, out col);
                        hr = textLines.GetLineText(1, 0, line, col, out path);
                    }
                    
                }
                
            }
            
            return path;
        }

        /// <summary>
        /// Returns the frame of the document open under fileName, or null when IsDocumentOpen finds
        /// none; the lookup goes by name alone, with the logical view ignored.
        /// </summary>
        public static IVsWindowFrame GetWindowFrameFromDocCookie(uint docCookie, string fileName) {
            IVsWindowFrame windowFrame;
            IPackageService service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            uint flags = 0;
            uint[] pdwOpenDocumentFlags = null;
            int hr;
            int isOpen;
            string logicalViewString = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";
            IVsUIHierarchy hier = null;
            Guid logicalViewGUID = new Guid(logicalViewString);
            IVsUIShellOpenDocument doc = ((IVsUIShellOpenDocument)(service.GetService(typeof(SVsUIShellOpenDocument))));
            hr = doc.IsDocumentOpen(hier, flags, fileName, ref logicalViewGUID, ((uint)(__VSIDOFLAGS.IDO_IgnoreLogicalView)), out hier, pdwOpenDocumentFlags, out windowFrame, out isOpen);
            return windowFrame;
        }

        /// <summary>
        /// Checks that each byte above 127 starts a well-formed UTF-8 sequence: a lead byte of
        /// 110xxxxx, 1110xxxx or 11110xxx must be followed by one, two or three bytes of the form
        /// 10xxxxxx, which are then skipped. Any other high byte, such as a stray 10xxxxxx, fails.
        /// Examples: C3 A9 and E2 82 AC pass, while E9 78 fails because 0x78 &gt;&gt; 6 is 1. The
        /// loop ends at Count - 1, so the last byte is examined only within a sequence that starts
        /// before it.
        /// </summary>
        private static bool IsUtf8(byte[] buffer) {
            for (int Count = buffer.Length, Index = 0; (Index < (Count - 1)); Index++) {
                if((buffer[Index] > 127)) {
                    // The shifts isolate the lead pattern: b >> 5 == 6 for 110xxxxx, b >> 4 == 14
                    // for 1110xxxx and b >> 3 == 30 for 11110xxx. Each branch first makes sure the
                    // buffer still holds the continuation bytes it needs.
                    if(((buffer[Index] >> 5) == 6)) {
                        if(((Index > (buffer.Length - 2)) 
                                    ||
                                        ((buffer[Index + 1] >> 6) != 2))) {
                            return false;
                        }
                        
                        Index = (Index + 1);
                    }
                    else {
                        if(((buffer[Index] >> 4) == 14)) {
                            if(((Index > (buffer.Length - 3)) 
                                        ||
                                            (((buffer[Index + 1] >> 6) != 2) || ((buffer[Index + 2] >> 6) != 2)))) {
                                return false;
                            }
                            
                            Index = (Index + 2);
                        }
                        else {
                            if(((buffer[Index] >> 3) == 30)) {
                                if(((Index > (buffer.Length - 4)) 
                                            ||
                                                (((buffer[Index + 1] >> 6) != 2) 
                                                    || (((buffer[Index + 2] >> 6) != 2) || ((buffer[Index + 3] >> 6) != 2))))) {
                                    return false;
                                }
                                
                                Index = (Index + 3);
                            }
                            else {
                                return false;
                            }
                            
                        }
                        
                    }
                    
                }
                
            }
            
            return true;
        }
        
        /// <summary>
        /// Appends the whole text of the document that the ambience service gives for the project
        /// file. GetLines stops before its end line, so endLine + 1 includes the last line. Any
        /// error while reading returns false so that the caller reads from disk; the edit points
        /// are released either way.
        /// </summary>
        private static bool TryGetTextDocumentContent(IProjectFile projectFile, StringBuilder content) {
            EnvDTE.TextDocument textDocument = null;
            IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if((ambienceService != null)) {
                textDocument = ambienceService.GetTextDocument(projectFile);
            }
            
            if((textDocument != null)) {
                EnvDTE.EditPoint startEditPoint = null;
                EnvDTE.EditPoint endEditPoint = null;
                try {
                    try {
                        startEditPoint = textDocument.StartPoint.CreateEditPoint();
                        endEditPoint = textDocument.EndPoint.CreateEditPoint();
                        content.Append(startEditPoint.GetLines(startEditPoint.Line, (endEditPoint.Line + 1)));
                        return true;
                    }
                    catch {
                    }
                    
                }
                finally {
                    TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref startEditPoint);
                    TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref endEditPoint);
                }
                
            }
            
            return false;
        }

        /// <summary>
        /// String form of the method above, with content left empty on failure.
        /// </summary>
        private static bool TryGetTextDocumentContent(IProjectFile projectFile, out string content) {
            content = string.Empty;
            EnvDTE.TextDocument textDocument = null;
            IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if((ambienceService != null)) {
                textDocument = ambienceService.GetTextDocument(projectFile);
            }
            
            if((textDocument != null)) {
                EnvDTE.EditPoint startEditPoint = null;
                EnvDTE.EditPoint endEditPoint = null;
                try {
                    try {
                        startEditPoint = textDocument.StartPoint.CreateEditPoint();
                        endEditPoint = textDocument.EndPoint.CreateEditPoint();
                        content = startEditPoint.GetLines(startEditPoint.Line, (endEditPoint.Line + 1));
                        return true;
                    }
                    catch {
                    }
                    
                }
                finally {
                    TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref startEditPoint);
                    TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref endEditPoint);
                }
                
            }
            
            return false;
        }

        /// <summary>
        /// Gets the file content
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="content"></param>
        private static bool TryGetTextDocumentContent(string fileName, out string content) {
            // Looks the document up by name through the concrete AmbienceAddInService; otherwise
            // it works like the IProjectFile versions.
            content = string.Empty;
            EnvDTE.TextDocument textDocument = null;
            AmbienceAddInService ambienceService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
            if((ambienceService != null)) {
                textDocument = ambienceService.GetTextDocument(fileName);
            }
            
            if((textDocument != null)) {
                EnvDTE.EditPoint startEditPoint = null;
                EnvDTE.EditPoint endEditPoint = null;
                try {
                    try {
                        startEditPoint = textDocument.StartPoint.CreateEditPoint();
                        endEditPoint = textDocument.EndPoint.CreateEditPoint();
                        content = startEditPoint.GetLines(startEditPoint.Line, (endEditPoint.Line + 1));
                        return true;
                    }
                    catch {
                    }
                    
                }
                finally {
                    TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref startEditPoint);
                    TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref endEditPoint);
                }
                
            }
            
            return false;
        }

        /// <summary>
        /// Returns the region's text from the IDE document, clamping its end to the document end or
        /// the line end. A start beyond the document end returns true with an empty string, so the
        /// caller does not fall back to disk. Example: when the region's end line is "abcd",
        /// EndOfLine puts the cursor at offset 5, and an EndColumn of 9 is cut to 5. Any error, or
        /// a missing ambience service or ApplicationObject, returns false.
        /// </summary>
        private static bool TryGetTextDocumentRegionContent(IProjectFile projectFile, IRegion region, out string regionContent) {
            regionContent = null;
            string fileName = projectFile.FullName;
            EnvDTE.TextDocument textDocument = null;
            IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            if(((ambienceService != null) && (ambienceService.ApplicationObject != null))) {
                textDocument = ambienceService.GetTextDocument(projectFile);
                if((textDocument != null)) {
                    EnvDTE.EditPoint startPoint = null;
                    EnvDTE.EditPoint endEditPoint = null;
                    EnvDTE.EditPoint cursorPoint = null;
                    EnvDTE.EditPoint endPoint = null;

                    try {
                        try {
                            startPoint = textDocument.StartPoint.CreateEditPoint();
                            endPoint = textDocument.EndPoint.CreateEditPoint();
                            cursorPoint = textDocument.EndPoint.CreateEditPoint();
                            endEditPoint = textDocument.EndPoint.CreateEditPoint();

                            // endEditPoint marks the document's last position; its Line and
                            // LineCharOffset bound both ends of the region below.
                            endEditPoint.EndOfDocument();

                            if(region.StartLine > endEditPoint.Line ||
                                    (region.StartLine == endEditPoint.Line && region.StartColumn > endEditPoint.LineCharOffset))
                            {
                                regionContent = string.Empty;
                                return true;
                            }

                            startPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);

                            if(region.EndLine > endEditPoint.Line ||
                                    (region.EndLine == endEditPoint.Line && region.EndColumn > endEditPoint.LineCharOffset))
                            {
                                // cr located at end of file so just cut all
                                endPoint.MoveToPoint(endEditPoint);
                            }
                            else
                            {
                                // Moves to column 1 of the end line and then to the end of that
                                // line, giving the first offset past the line's text for the
                                // comparison below.
                                cursorPoint.MoveToLineAndOffset(region.EndLine, 1);
                                cursorPoint.EndOfLine();
                                if(region.EndColumn > cursorPoint.LineCharOffset)
                                {
                                    // region ends beyond its line end so cut up to the line end
                                    endPoint.MoveToPoint(cursorPoint);
                                }
                                else
                                {
                                    endPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);
                                }
                            }

                            regionContent = startPoint.GetText(endPoint);

                            if(regionContent != null)
                            {
                                return true;
                            }
                        }
                        catch {
                        }
                    }
                    finally {
                        TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref startPoint);
                        TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref endEditPoint);
                        TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref cursorPoint);
                        TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref endPoint);
                    }
                }
            }
            
            return false;
        }

        #region Performance
        /// <summary>
        /// Replaces the shared buffer with one of 1048576 characters only while it is null or at
        /// StringBuilder's default capacity of 16 or less, so the growth happens once.
        /// MemoryFailPoint(1) first checks that about 1 MB is available; if not, the exception is
        /// ignored and the small buffer stays, growing as text is appended.
        /// </summary>
        private static void EnsureContentBuffer() {
            if(((__contentFileBuffer == null) || (__contentFileBuffer.Capacity <= 16))) {
                try {
                    MemoryFailPoint mfb = new MemoryFailPoint(1);
                    try {
                        __contentFileBuffer = new StringBuilder(1048576);
                    }
                    finally {
                        if((mfb != null)) {
                            mfb.Dispose();
                        }
                        
                    }
                    
                }
                catch(Exception) {
                }
                
            }
            
        }
        #endregion Performance

        /// <summary>
        /// Orders FileInfo objects by CreationTime, earliest first; any other element type throws
        /// InvalidCastException.
        /// </summary>
        private sealed class CreationTimeComparer : IComparer {
            public CreationTimeComparer() {
            }
            
            public int Compare(object x, object y) {
                FileInfo f1 = ((FileInfo)(x));
                FileInfo f2 = ((FileInfo)(y));
                DateTime creationTime1 = f1.CreationTime;
                return creationTime1.CompareTo(f2.CreationTime);
            }
        }
    }
}
