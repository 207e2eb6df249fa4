/*
 * Runs the code-analysis command-line tool as a NAnt build step and turns its exit code into build
 * success or failure. NAnt fills the string properties from the task's XML attributes. ExecuteTask
 * then turns each non-empty one into a quoted switch, passing every value through EscapeArgument,
 * and starts the tool in a hidden window, waiting for it to finish. A zero exit code logs success,
 * a negative code is mapped to an error message, and a positive code is reported as a violation
 * count. Every error path goes through LogError, which logs and then throws BuildException, so the
 * task stops at the first failure.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Globalization;

using NAnt.Core;
using NAnt.Core.Attributes;

using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.NAntBuild
{
    /// <summary>
    /// The build file uses this as the CirBuildTask element, and each property below maps to an
    /// attribute of that element.
    /// </summary>
    [TaskName("CirBuildTask")]
    public class CirBuildTask : Task
    {
        /// <summary>
        /// These hold the raw attribute values and stay null when an attribute is left out;
        /// ExecuteTask treats null and empty alike and passes no switch for them.
        /// </summary>
        string _solution;
        string _project;
        string _outputHtmlFile;
        string _outputXmlFile;
        string _outputXslFile;
        string _profileName;
        string _crDataFile;
        string _severityThreshold;
        string _metrics;
        string _sendTo;
        string _mailSubject;
        string _ruleupdate;
        string _projectConfiguration;

        /// <summary>
        /// NAnt sets this from the Solution attribute before ExecuteTask runs; since the attribute
        /// is optional, the value may stay null.
        /// </summary>
        [TaskAttribute("Solution", Required=false)]
        public string Solution
        {
            get { return _solution; }
            set { _solution = value; }
        }

        [TaskAttribute("Project", Required=false)]
        public string Project
        {
            get { return _project; }
            set { _project = value; }
        }

        [TaskAttribute("OutputHtmlFile", Required=false)]
        public string OutputHtmlFile
        {
            get { return _outputHtmlFile; }
            set { _outputHtmlFile = value; }
        }

        [TaskAttribute("OutputXmlFile", Required=false)]
        public string OutputXmlFile
        {
            get { return _outputXmlFile; }
            set { _outputXmlFile = value; }
        }

        [TaskAttribute("OutputXslFile", Required=false)]
        public string OutputXslFile
        {
            get { return _outputXslFile; }
            set { _outputXslFile = value; }
        }

        [TaskAttribute("ProfileName", Required=false)]
        public string ProfileName
        {
            get { return _profileName; }
            set { _profileName = value; }
        }

        [TaskAttribute("CrDataFile", Required=false)]
        public string CrDataFile
        {
            get { return _crDataFile; }
            set { _crDataFile = value; }
        }

        [TaskAttribute("SeverityThreshold", Required=false)]
        public string SeverityThreshold
        {
            get { return _severityThreshold; }
            set { _severityThreshold = value; }
        }

        [TaskAttribute("Metrics", Required=false)]
        public string Metrics
        {
            get { return _metrics; }
            set { _metrics = value; }
        }

        [TaskAttribute("SendTo", Required=false)]
        public string SendTo
        {
            get { return _sendTo; }
            set { _sendTo = value; }
        }

        [TaskAttribute("MailSubject", Required=false)]
        public string MailSubject
        {
            get { return _mailSubject; }
            set { _mailSubject = value; }
        }

        /// <summary>
        /// The value is passed through unchanged as /ruleupdate; the task does not check what it
        /// contains.
        /// </summary>
        [TaskAttribute("Ruleupdate", Required=false)]
        public string Ruleupdate
        {
            get { return _ruleupdate; }
            set { _ruleupdate = value; }
        }

        [TaskAttribute("ProjectConfiguration", Required=false)]
        public string ProjectConfiguration
        {
            get { return _projectConfiguration; }
            set { _projectConfiguration = value; }
        }

        public CirBuildTask()
	        : base()
        {
            // With FailOnError set to true, the BuildException thrown by LogError fails the build
            // rather than only being logged.
            FailOnError = true;
            Verbose = true;
        }

        protected override void ExecuteTask()
        {
            Log(Level.Info, "CodeIt.Right NAnt Task: starting...");
            // The log names the project first when both are set, while the argument builder below
            // passes only the solution in that case. The log check also trims, so a
            // whitespace-only value is not logged but is still passed.
            if (_project != null && _project.Trim().Length > 0)
            {
                Log(Level.Info, "CodeIt.Right NAnt Task: project: \"" + _project + "\"");
            }
            else if (_solution != null && _solution.Trim().Length > 0)
            {
                Log(Level.Info, "CodeIt.Right NAnt Task: solution: \"" + _solution + "\"");
            }

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.UseShellExecute = true;
            // With UseShellExecute set to true, the working directory is where the bare executable
            // name below is looked up, so the tool must sit in the installed application folder.
            psi.WorkingDirectory = FileUtilityService.InstalledAppPath;
            psi.FileName = "TalreLio.CodeItRight.Cmd.exe";

            StringBuilder sb = new StringBuilder();
            // /quiet comes first on every command line, and each later switch carries its own
            // leading space, so plain appends keep the switches apart.
            sb.Append("/quiet");
            // Solution and project are exclusive: a non-empty solution wins, and the project is
            // then not passed at all.
            if (_solution != null && _solution.Length > 0)
            {
                // Each value is escaped and then wrapped in double quotes, so a path with spaces
                // reaches the tool as one argument.
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /solution:\"{0}\"", EscapeArgument(_solution)));
            }
            else if (_project != null && _project.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /project:\"{0}\"", EscapeArgument(_project)));
            }
            if (_outputHtmlFile != null && _outputHtmlFile.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /outHtml:\"{0}\"", EscapeArgument(_outputHtmlFile)));
            }
            if (_outputXmlFile != null && _outputXmlFile.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /out:\"{0}\"", EscapeArgument(_outputXmlFile)));
            }
            if (_outputXslFile != null && _outputXslFile.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /outXsl:\"{0}\"", EscapeArgument(_outputXslFile)));
            }
            if (_profileName != null && _profileName.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /profile:\"{0}\"", EscapeArgument(_profileName)));
            }
            if (_crDataFile != null && _crDataFile.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /crData:\"{0}\"", EscapeArgument(_crDataFile)));
            }
            if (_severityThreshold != null && _severityThreshold.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /severityThreshold:\"{0}\"", EscapeArgument(_severityThreshold)));
            }
            if (_metrics != null && _metrics.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /metrics:\"{0}\"", EscapeArgument(_metrics)));
            }
            if (_sendTo != null && _sendTo.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /sendto:\"{0}\"", EscapeArgument(_sendTo)));
            }
            if (_mailSubject != null && _mailSubject.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /mailSubject:\"{0}\"", EscapeArgument(_mailSubject)));
            }
            if (_ruleupdate != null && _ruleupdate.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /ruleupdate:\"{0}\"", EscapeArgument(_ruleupdate)));
            }
            if (_projectConfiguration != null && _projectConfiguration.Length > 0)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, " /projectConfiguration:\"{0}\"", EscapeArgument(_projectConfiguration)));
            }

            psi.Arguments = sb.ToString();
            // A hidden window keeps the console tool from showing a window during the build.
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            Process cir = new Process();
            cir.StartInfo = psi;
            // If Start throws, for example because the executable is missing, the catch block
            // calls LogError, which throws. ExitCode is therefore never read on a process that did
            // not start.
            try
            {
                Log(Level.Info, "CodeIt.Right NAnt Task: run analysis...");
                cir.Start();
                cir.WaitForExit();
            }
            catch (Exception ex)
            {
                LogError("CodeIt.Right NAnt Task: " + ex.Message, ex.Source, ex.StackTrace);
            }

            // Negative codes mean the tool itself failed, positive codes give the number of
            // violations found, and zero means a clean run.
            int exitCode = cir.ExitCode;
            if (exitCode < 0)
            {
                // Only -1 to -8 have their own messages. Any other negative code is reported as a
                // generic tool failure.
                switch (exitCode)
                {
                    case -1:
                        {
                            LogError("CodeIt.Right NAnt Task: incorrect command line switch");
                            break;
                        }
                    case -2:
                        {
                            LogError("CodeIt.Right NAnt Task: incorrect command line argument");
                            break;
                        }
                    case -3:
                        {
                            LogError("CodeIt.Right NAnt Task: initialization exception");
                            break;
                        }
                    case -4:
                        {
                            LogError("CodeIt.Right NAnt Task: analysis exception");
                            break;
                        }
                    case -5:
                        {
                            LogError("CodeIt.Right NAnt Task: metrics exception");
                            break;
                        }
                    case -6:
                        {
                            LogError("CodeIt.Right NAnt Task: output exception");
                            break;
                        }
                    case -7:
                        {
                            LogError("CodeIt.Right NAnt Task: evaluation expired");
                            break;
                        }
                    case -8:
                        {
                            LogError("CodeIt.Right NAnt Task: unknown exception");
                            break;
                        }
                    default:
                        {
                            LogError("CodeIt.Right NAnt Task: tool failed with exit code " + exitCode.ToString(CultureInfo.InvariantCulture));
                            break;
                        }
                }
            }
            else if (exitCode > 0)
            {
                // An exit code of 12, for example, logs "total violations 12" and fails the build,
                // so a single violation is enough to break it.
                LogError("CodeIt.Right NAnt Task: total violations " + exitCode.ToString() +
                    ". Please review \"" + _outputXmlFile + "\" file for details.");
            }

            // Reached only when the exit code is zero, because every
            // LogError call throws.
            Log(Level.Info, "CodeIt.Right NAnt Task: succeeded");
        }

        /// <summary>
        /// Escapes a value for Windows command-line parsing inside surrounding double quotes, so
        /// the tool receives the exact text. Callers pass only non-empty values, and an empty
        /// string comes back empty.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            StringBuilder escaped = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                // Backslashes are only counted here, because whether they must be doubled depends
                // on the character that follows them.
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // Before a quote, each pending backslash is doubled and one more escapes the
                    // quote itself: the input a\"b comes out as a\\\"b.
                    escaped.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Before any other character, backslashes are literal and are written out as
                    // counted.
                    escaped.Append('\\', backslashes);
                }
                escaped.Append(ch);
                // The count restarts after each non-backslash character, so only a run directly
                // before a quote or the end is doubled.
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they cannot escape the closing quote added by
            // the caller: C:\dir\ becomes C:\dir\\.
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        /// <summary>
        /// Logs the message at Error level, formatting it with any extra arguments, and then always
        /// throws a BuildException with a fixed text. Every call therefore ends ExecuteTask, and no
        /// code after a LogError call runs.
        /// </summary>
        private void LogError(string message, params object[] args)
        {
            Log(Level.Error, message, args);
            throw new BuildException("CodeIt.Right analysis failed");
        }

    }
}
