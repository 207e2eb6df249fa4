/*
 * Builds a command line from the task's string properties, starts the analysis executable from the
 * installed application directory, waits for it to finish, and turns its exit code into the
 * MSBuild result. Each property that is null or empty is left out. Any other value becomes a
 * switch whose value is escaped by EscapeArgument and wrapped in double quotes. Negative exit
 * codes -1 to -8 are logged as errors, a positive code is logged as a count of violations, and
 * only an exit code of zero makes the task succeed. All properties must be set before Execute
 * runs, since they are only read there.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Text;
using Microsoft.Build.Utilities;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.MSBuild
{
    /// <summary>
    /// MSBuild sets these string properties from the task's attributes in the project file; an
    /// attribute that is not given leaves its field null, which Execute treats the same as an empty
    /// string.
    /// </summary>
    public class CirBuildTask : Task
    {
        private string _solution;
        private string _project;
        private string _outputHtmlFile;
        private string _outputXmlFile;
        private string _outputXslFile;
        private string _profileName;
        private string _crDataFile;
        private string _severityThreshold;
        private string _metrics;
        private string _sendTo;
        private string _mailSubject;
        private string _ruleupdate;
        private string _projectConfiguration;

        public string Solution
        {
            get { return _solution; }
            set { _solution = value; }
        }

        public string Project
        {
            get { return _project; }
            set { _project = value; }
        }

        public string OutputHtmlFile
        {
            get { return _outputHtmlFile; }
            set { _outputHtmlFile = value; }
        }

        public string OutputXmlFile
        {
            get { return _outputXmlFile; }
            set { _outputXmlFile = value; }
        }

        public string OutputXslFile
        {
            get { return _outputXslFile; }
            set { _outputXslFile = value; }
        }

        public string ProfileName
        {
            get { return _profileName; }
            set { _profileName = value; }
        }

        public string CrDataFile
        {
            get { return _crDataFile; }
            set { _crDataFile = value; }
        }

        public string SeverityThreshold
        {
            get { return _severityThreshold; }
            set { _severityThreshold = value; }
        }

        public string Metrics
        {
            get { return _metrics; }
            set { _metrics = value; }
        }

        public string SendTo
        {
            get { return _sendTo; }
            set { _sendTo = value; }
        }

        public string MailSubject
        {
            get { return _mailSubject; }
            set { _mailSubject = value; }
        }

        public string Ruleupdate
        {
            get { return _ruleupdate; }
            set { _ruleupdate = value; }
        }

        public string ProjectConfiguration
        {
            get { return _projectConfiguration; }
            set { _projectConfiguration = value; }
        }

        public override bool Execute()
        {
            ProcessStartInfo crProcessStartParameters = new ProcessStartInfo();
            crProcessStartParameters.UseShellExecute = true;
            // With UseShellExecute set to true, the working directory is also where the relative
            // FileName below is looked up, so the executable must sit in the installed application
            // path.
            crProcessStartParameters.WorkingDirectory = FileUtilityService.InstalledAppPath;
            crProcessStartParameters.FileName = "TalreLio.CodeItRight.Cmd.exe";

            StringBuilder sCommandParameter = new StringBuilder();
            // Every run starts with /quiet; the optional switches below each begin with a space so
            // they join onto it.
            sCommandParameter.Append("/quiet");

            // Solution takes precedence: the project switch is added only when the solution is
            // null or empty, so the two are never passed together.
            if (_solution != null && _solution.Length > 0)
            {
                // The escaped value goes inside literal quotes, so a path with spaces, such as
                // C:\My Code\App.sln, stays one argument.
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /solution:\"{0}\"", EscapeArgument(_solution)));
            }
            else if (_project != null && _project.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /project:\"{0}\"", EscapeArgument(_project)));
            }

            if (_outputHtmlFile != null && _outputHtmlFile.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /outHtml:\"{0}\"", EscapeArgument(_outputHtmlFile)));
            }

            if (_outputXmlFile != null && _outputXmlFile.Length > 0)
            {
                // The XML output goes to the /out switch, and the violation warning after the run
                // names this same file.
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /out:\"{0}\"", EscapeArgument(_outputXmlFile)));
            }

            if (_outputXslFile != null && _outputXslFile.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /outXsl:\"{0}\"", EscapeArgument(_outputXslFile)));
            }

            if (_profileName != null && _profileName.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /profile:\"{0}\"", EscapeArgument(_profileName)));
            }

            if (_crDataFile != null && _crDataFile.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /crData:\"{0}\"", EscapeArgument(_crDataFile)));
            }

            if (_severityThreshold != null && _severityThreshold.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /severityThreshold:\"{0}\"", EscapeArgument(_severityThreshold)));
            }

            if (_metrics != null && _metrics.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /metrics:\"{0}\"", EscapeArgument(_metrics)));
            }

            if (_sendTo != null && _sendTo.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /sendto:\"{0}\"", EscapeArgument(_sendTo)));
            }

            if (_mailSubject != null && _mailSubject.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /mailSubject:\"{0}\"", EscapeArgument(_mailSubject)));
            }

            if (_ruleupdate != null && _ruleupdate.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /ruleupdate:\"{0}\"", EscapeArgument(_ruleupdate)));
            }

            if (_projectConfiguration != null && _projectConfiguration.Length > 0)
            {
                sCommandParameter.Append(string.Format(CultureInfo.InvariantCulture, " /projectConfiguration:\"{0}\"", EscapeArgument(_projectConfiguration)));
            }

            // The switches appear in a fixed order, which is the order of the checks above and not
            // the order the attributes were set.
            crProcessStartParameters.Arguments = sCommandParameter.ToString();
            crProcessStartParameters.WindowStyle = ProcessWindowStyle.Hidden;

            Process crProcess = new Process
                                    {
                                        StartInfo = crProcessStartParameters
                                    };

            // If the process cannot be started, for example because the executable is missing, or
            // waiting fails, the exception message is logged and the task fails without reading an
            // exit code.
            try
            {
                crProcess.Start();
                crProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                Log.LogError("CodeIt.Right MsBuild Task: " + ex.Message, ex.Source, ex.StackTrace);
                return false;
            }
            
            // ExitCode is only valid once the process has exited, which is why it is read after
            // WaitForExit.
            int iExitCode = crProcess.ExitCode;

            // A negative code outside -1 to -8 matches no case and logs nothing, but the task
            // still fails at the return below.
            switch (iExitCode)
            {
                case -1:
                    Log.LogError("CodeIt.Right MsBuild Task: incorrect command line switch");
                    break;
                case -2:
                    Log.LogError("CodeIt.Right MsBuild Task: incorrect command line argument");
                    break;
                case -3:
                    Log.LogError("CodeIt.Right MsBuild Task: initialization exception");
                    break;
                case -4:
                    Log.LogError("CodeIt.Right MsBuild Task: analysis exception");
                    break;
                case -5:
                    Log.LogError("CodeIt.Right MsBuild Task: metrics exception");
                    break;
                case -6:
                    Log.LogError("CodeIt.Right MsBuild Task: output exception");
                    break;
                case -7:
                    Log.LogError("CodeIt.Right MsBuild Task: evaluation expired");
                    break;
                case -8:
                    Log.LogError("CodeIt.Right MsBuild Task: unknown exception");
                    break;
            }

            // A positive exit code is a violation count: for example, 12 logs a warning with
            // "total violations 12", and the task still returns false.
            if ( iExitCode > 0 )
            {
                Log.LogWarning("CodeIt.Right MsBuild Task: total violations " + iExitCode + ". Please review \"" + _outputXmlFile + "\" file for details.");
            }

            return iExitCode == 0;
        }

        /// <summary>
        /// Escapes a value for use between double quotes, using the usual Windows rule that
        /// backslashes are literal except in runs that come before a double quote.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            StringBuilder escaped = new StringBuilder();
            // Counts pending backslashes, which are not written until the next character shows
            // whether they come before a quote.
            int backslashes = 0;
            foreach (char character in value)
            {
                if (character == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (character == '"')
                {
                    // Before a quote, n backslashes become 2n+1: the doubled run stands for the
                    // original backslashes, and the extra one escapes the quote. For example, a\"b
                    // becomes a\\\"b.
                    escaped.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Before any other character, the backslashes are written back unchanged.
                    escaped.Append('\\', backslashes);
                }

                backslashes = 0;
                escaped.Append(character);
            }

            // Trailing backslashes are doubled so that they do not escape the closing quote added
            // by the caller. For example, C:\dir\ becomes C:\dir\\. An empty value returns an
            // empty string.
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }
    }
}
