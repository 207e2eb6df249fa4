/*
 * Represents one source file of a project and answers questions about its name, location, text and
 * exclusion state. Its name and full path come either from local fields or, when SqlService.UseDB
 * is set, from a database record identified by the id returned at construction. The
 * project-dependent members Key and RelativeFilePath need Project assigned first; without it they
 * fall back to the full path. Reading text, exclusion checks and parse cleanup are delegated to
 * FileUtilityService and services looked up through ServiceManager.
 */
using System;
using System.IO;
using System.Text;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TalreLio.Core.Project
{
    [Serializable]
    internal sealed class ProjectFile : IProjectFile
    {
        /// <summary>
        /// Database record id; it stays 0 unless the three-argument constructor runs in database
        /// mode.
        /// </summary>
        int _id = 0;
        IProject _project = null;
        int _lines = default;
        int _emptyLines = default;
        string _fileName = string.Empty;
        string _fullFileName = string.Empty;

        public ProjectFile()
        {
        }

        public ProjectFile(string path)
        {
            _fullFileName = path;
            // Only the file-name part is kept here, so "C:\src\a.cs" yields Name "a.cs" in
            // non-database mode.
            _fileName = Path.GetFileName(path);
        }

        public ProjectFile(IProject project, string fileName, string path) : this()
        {
            _project = project;

            // In database mode the names go only into the record, so _fileName and _fullFileName
            // stay empty and every later Name or FullName read goes through SqlService.
            if (SqlService.UseDB)
            {
                _id = SqlService.CreateProjectFileRecord(fileName, path);
            }
            else
            {
                _fileName = fileName;
                _fullFileName = path;
            }
        }

        #region IProjectFile Members

        public IProject Project
        {
            get { return _project; }

            set { _project = value; }
        }

        public string Key
        {
            get
            {
                // Prefixes the project name so equal paths in different projects give distinct
                // keys, e.g. project "Core" and "C:\src\a.cs" give "Core::C:\src\a.cs".
                return _project != null
                       ?
                       string.Concat(
                           _project.Name, 
                           "::", 
                           FullName)
                       :
                       FullName;
            }
        }

        public int Lines
        {
            get { return _lines; }

            set { _lines = value; }
        }

        public int EmptyLines
        {
            get { return _emptyLines; }

            set { _emptyLines = value; }
        }

        public string Name
        {
            // Reads the same source as the constructor wrote to: the local field, or the database
            // record for _id.
            get { return SqlService.UseDB == false ? _fileName : SqlService.GetStringValue(_id, "ProjectFile.Get.Name"); }
        }

        public string FullName
        {
            get
            {
                return SqlService.UseDB == false
                       ?
                       _fullFileName
                       :
                       SqlService.GetStringValue(_id, "ProjectFile.Get.FullName");
            }

            set
            {
                if (SqlService.UseDB == false)
                {
                    _fullFileName = value;
                }
                else
                {
                    SqlService.SetStringValue(_id, "ProjectFile.Set.FullName", value);
                }
            }
        }

        public string RelativeFilePath
        {
            get
            {
                if (_project != null)
                {
                    string relativeFileName = FileUtilityService.AbsoluteToRelativePath(
                        _project.BaseDirectory, 
                        FullName);

                    if (relativeFileName != null)
                    {
                        // A relative path such as ".\src\a.cs" is trimmed to "src\a.cs"; a null
                        // result from the conversion is returned as null rather than falling back
                        // to FullName.
                        if (relativeFileName.Length > 2)
                        {
                            if (relativeFileName.StartsWith(".\\", StringComparison.Ordinal))
                            {
                                relativeFileName = relativeFileName.Substring(2);
                            }
                        }
                    }

                    return relativeFileName;
                }

                return FullName;
            }
        }

        public IScript Script { get; set; }

        public TagCollection Tags { get; set; }

        public bool Match(string pattern)
        {
            // Uses the Visual Basic Like operator with text comparison, so the match ignores case
            // and supports wildcards such as * and ?.
            bool match = LikeOperator.LikeString(FullName, pattern, CompareMethod.Text);

            if (match)
            {
                UnhandledExceptionManager.LogHandler(
                    string.Format(
                        "File \"{0}\" was removed as it matches to \"{1}\" ignore file pattern.", 
                        FullName, 
                        pattern));
            }

            return match;
        }

        public bool IsIgnoredByPatterns()
        {
            ISolutionPropertyService service =
                (ISolutionPropertyService)
                ServiceManager.Services.GetService(typeof(ISolutionPropertyService));

            if (service != null)
            {
                string patterns = service.GetProperty("ExcludeFilePatterns", string.Empty);

                if (!string.IsNullOrEmpty(patterns))
                {
                    // Patterns are stored as one '|'-separated string, e.g.
                    // "*.designer.cs|*.g.cs"; empty segments from doubled or trailing separators
                    // are dropped.
                    string[] parts = patterns.Split(
                        new[] { '|' }, 
                        StringSplitOptions.RemoveEmptyEntries);

                    if (parts != null && parts.Length > 0)
                    {
                        for (int i = 0, count = parts.Length; i < count; i++)
                        {
                            // Stops at the first matching pattern, so only that pattern is logged
                            // by Match.
                            if (Match(parts[i])) return true;
                        }
                    }
                }
            }

            // A missing property service or an empty pattern list means the file is never treated
            // as excluded.
            return false;
        }

        public string GetText()
        {
            var sb = new StringBuilder();
            // Both GetText overloads fill a StringBuilder through the same helper; this one
            // returns a new string, the other appends into the caller's builder.
            FileUtilityService.GetProjectItemContent(this, sb);

            return sb.ToString();
        }

        public void GetText(StringBuilder sb)
        {
            FileUtilityService.GetProjectItemContent(this, sb);
        }

        public void Clear()
        {
            IParserService service =
                (IParserService)
                ServiceManager.Services.GetService(typeof(IParserService));

            if (service != null)
            {
                // Removes this file's parse data; when no parser service is registered the call
                // does nothing.
                service.RemoveProjectFileFromParseInformation(this);
            }
        }

        public override string ToString()
        {
            return FullName;
        }
        #endregion
    }
}
