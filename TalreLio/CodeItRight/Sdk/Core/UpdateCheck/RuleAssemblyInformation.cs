/*
 * Describes one rule assembly by its source file, name, cache value and expected size, and stages
 * it into a temporary file. From there it is copied into the rules directory and into a dated
 * archive folder. One of the Download overloads must run first, because Install and Archive both
 * copy from the temp path that Download records, and Dispose deletes that file. Progress and
 * failures are written to a rule update log kept in the same folder as the exception manager's log
 * file. Caught exceptions are handed to the exception manager itself.
 */
namespace TalreLio.CodeItRight.Sdk.Core.UpdateCheck
{
    using System;
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;
    using TalreLio.Core.ExceptionHandling;
    using static TalreLio.Core.Constants;
    using TalreLio.Core.Services;

    [Serializable]
    public sealed class RuleAssemblyInformation : IDisposable
    {
        /// <summary>
        /// Source path of the assembly; Install may cut it down to a bare file name, and the change
        /// persists for later calls.
        /// </summary>
        private string _file;
        private string _name;
        private string _cache;
        /// <summary>
        /// Expected byte count of the staged file, compared by Download(ZipInputStream); it stays 0
        /// when the size string does not parse.
        /// </summary>
        private long _size;
        /// <summary>
        /// Path of the staged copy; null until a Download runs and again after Dispose.
        /// </summary>
        private string _tempFile;

        private const string ruleUpdateLogFile = "CodeIt.Right.RuleUpdate.log";
        /// <summary>
        /// Limit in bytes for the rule update log; once the log is longer than this, WriteEvent
        /// deletes it and logging starts over.
        /// </summary>
        private const long maxLogFileSize = 10485760;

        public RuleAssemblyInformation(string file, string name)
        {
            _file = file;
            _name = name;
        }

        public RuleAssemblyInformation(string file, string name, string cache, string sizeString)
            : this(file, name)
        {
            _cache = cache;

            try
            {
                // Any parse failure (null, empty, non-numeric or out-of-range text) is swallowed
                // and leaves _size at 0, so Download(ZipInputStream) then succeeds only for an
                // empty stream.
                _size = Int64.Parse(sizeString, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            }
            catch
            {
            }
        }
        #region Properties
        public string File
        {
            get
            {
                return _file;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
        }
        public string Cache
        {
            get
            {
                return _cache;
            }
        }
        public long Size
        {
            get
            {
                return _size;
            }
        }
        public string DownloadedTempFile
        {
            get
            {
                return _tempFile;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Stages the source file by copying it to a fresh temp file; when the copy throws, for
        /// example because the source is missing, it logs and returns false.
        /// </summary>
        public bool Download()
        {
            // GetTempFileName already creates an empty file at this path, which is why the copy
            // below must be allowed to overwrite.
            _tempFile = Path.GetTempFileName();
            string dir = Path.GetDirectoryName(_tempFile);

            try
            {
                System.IO.File.Copy(_file, _tempFile, true);

                return true;
            }
            catch (Exception e)
            {
                LogException(e);
                WriteEvent("Could not install file: \"" + _file + "\" to: \"" + _tempFile + "\"");
            }

            return false;
        }
        /// <summary>
        /// Writes the stream's remaining bytes to a fresh temp file and reports success only when
        /// the written length equals the expected size from the constructor.
        /// </summary>
        public bool Download(ZipInputStream inputStream)
        {
            _tempFile = Path.GetTempFileName();

            // OpenOrCreate opens the empty file that GetTempFileName has just created.
            using (FileStream fileStream = System.IO.File.Open(_tempFile, FileMode.OpenOrCreate, FileAccess.Write))
            {
                int size = 2048;
                byte[] data = new byte[2048];
                while (true)
                {
                    // Reads in chunks of up to 2048 bytes; a return of 0 marks the end of the data
                    // and ends the loop.
                    size = inputStream.Read(data, 0, data.Length);
                    if (size > 0)
                    {
                        fileStream.Write(data, 0, size);
                    }
                    else
                    {
                        break;
                    }
                }

                // Example: with a size string of "4096", a stream yielding 4096 bytes returns
                // true, while 4000 bytes logs the failure and returns false, leaving the partial
                // file at _tempFile for Dispose to delete.
                if (fileStream.Length == _size)
                {
                    WriteEvent("Installed file: \"" + _file + "\" to: \"" + _tempFile + "\"");

                    return true;
                }
                else
                {
                    WriteEvent("Could not install file: \"" + _file + "\" to: \"" + _tempFile + "\", size = " + _size);
                    
                    fileStream.Close();
                }
            }

            return false;
        }
        /// <summary>
        /// Copies the staged file into rulesDirectory, overwriting any existing copy; returns false
        /// when the target would fall outside that directory or when the copy throws.
        /// </summary>
        public bool Install(string rulesDirectory)
        {
            // Without admin rights only the file name is kept, so a _file of "Sub\Rule.dll"
            // installs as rulesDirectory\Rule.dll.
            if (!Property.IsAdmin())
                _file = Path.GetFileName(_file);

            try
            {
                string targetFile = Path.Combine(rulesDirectory, _file);
                // Rejects targets that resolve outside rulesDirectory, such as a _file of
                // "..\Other.dll" or an absolute path, because Path.Combine returns an absolute
                // second argument unchanged.
                if (!IsInsideDirectory(rulesDirectory, targetFile))
                {
                    WriteEvent("Could not install file: \"" + _tempFile + "\" to: \"" + targetFile + "\"");

                    return false;
                }

                // overwrite it with new copy
                WriteEvent("Installing file: \"" + _tempFile + "\" to: \"" + targetFile + "\"");
                System.IO.File.Copy(_tempFile, targetFile, true);
            }
            catch (Exception e)
            {
                LogException(e);
                
                return false;
            }

            return true;
        }
        public void Archive(string date)
        {
            string installPath = FileUtilityService.InstalledAppPath;

            if (Directory.Exists(installPath))
            {
                string updatesFolder = Path.Combine(installPath, "Updates");
                if (!Directory.Exists(updatesFolder))
                    Directory.CreateDirectory(updatesFolder);
                string dateFolder = Path.Combine(updatesFolder, date);
                if (!Directory.Exists(dateFolder))
                    Directory.CreateDirectory(dateFolder);
                if (Directory.Exists(dateFolder))
                {
                    // Only the file name is kept, so the archived copy sits directly in the date
                    // folder whatever path _file holds.
                    string assemblyName = Path.GetFileName(_file);
                    try
                    {
                        // copy individual new files to dateFolder
                        WriteEvent("Installing file: \"" + _tempFile + "\" to: \"" + Path.Combine(dateFolder, assemblyName) + "\"");
                        System.IO.File.Copy(_tempFile, Path.Combine(dateFolder, assemblyName), true);
                    }
                    catch (Exception e)
                    {
                        LogException(e);
                    }
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Resolves both paths to full form and compares them by case-insensitive prefix; a null or
        /// empty directory stands for the current directory.
        /// </summary>
        static bool IsInsideDirectory(string directory, string path)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            // The trailing separator stops a sibling such as C:\RulesOld\a.dll from matching a
            // base of C:\Rules.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                basePath += Path.DirectorySeparatorChar;

            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        static void LogException(Exception e)
        {
            UnhandledExceptionManager.LogExceptionHandler(e);
        }
        static void WriteEvent(string message)
        {
            string logPath = Path.Combine(Path.GetDirectoryName(UnhandledExceptionManager.LogFileName), ruleUpdateLogFile);
            string logFile = logPath;
            try
            {
                if (System.IO.File.Exists(logFile))
                {
                    // Clears the read-only flag so that the file can be deleted or written; XOR
                    // removes the flag here because the check has just shown it is set.
                    if ((System.IO.File.GetAttributes(logFile) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        System.IO.File.SetAttributes(logFile, System.IO.File.GetAttributes(logFile) ^ FileAttributes.ReadOnly);
                    FileInfo info = new FileInfo(logFile);
                    if (info.Length > maxLogFileSize)
                        System.IO.File.Delete(logFile);
                }
            }
            catch (Exception)
            {
            }
            UnhandledExceptionManager.LogHandler(message, logFile);
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Deletes the staged temp file and clears the field, so a second Dispose does nothing; a
        /// failed delete is logged, not thrown.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_tempFile != null)
                {
                    try
                    {
                        System.IO.File.Delete(_tempFile);
                    }
                    catch (Exception e)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(e);
                    }
                    _tempFile = null;
                }
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
