/*
 * Catches, formats, logs and reports exceptions for a Windows Forms host, and can show a report
 * dialog and send the report to a web service. AddHandler hooks Application.ThreadException, so
 * unhandled UI-thread exceptions reach GenericExceptionHandler. That handler builds a text block
 * from GetExceptionText (machine, memory, host and assembly details plus the stack) and
 * LoadedAssembliesToString. It appends the text to a log file under a named mutex, then writes it
 * to the console or shows ExceptionReportForm. BuildErrorReport reuses that text from the static
 * _exceptionString, so it must run after the handler that filled it. All state is static and
 * shared by every caller; a LogDetails setting of none makes the handlers return early, and an
 * OutOfMemoryException is logged once and rethrown rather than reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Reflection;
using System.Reflection.Emit;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;

using App.PropertyFiles;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.References;

namespace TalreLio.Core.ExceptionHandling
{
    /// <summary>
    /// Static-only manager; every member reads or writes the shared static fields below, so a call
    /// from one place changes what later calls from another place see.
    /// </summary>
    public sealed class UnhandledExceptionManager
    {
        #region Constructors and Destructors

        /// <summary>
        /// Private so no instance can be created; all members are used through the type name.
        /// </summary>
        private UnhandledExceptionManager()
        { }

        #endregion

        #region Fields

        #region Const

        /// <summary>
        /// Identifier passed as the first argument of the BeginSend call in SendStackTrace.
        /// </summary>
        private const string _ProductID = "{00000000-0000-0000-0000-000000000000}";
        /// <summary>
        /// The size limit is multiplied by 5 when LogDetails is advanced, giving 52428800 bytes.
        /// </summary>
        private const long _LogRotateSize = 10485760; // 10MB = 1024 * 1024 * 10

        #endregion

        #region Mutable

        /// <summary>
        /// A named mutex, created unowned, so every process that opens the same name serializes its
        /// writes to the log file along with the threads of this one.
        /// </summary>
        static Mutex _LogMutex = new Mutex(false, "CodeItRight Log Mutex");
        /// <summary>
        /// When true, the handlers throw the exception (or a new one built from the message)
        /// instead of logging it; exposed as ThrowExceptionOut.
        /// </summary>
        private static bool _rethrowingExceptions = false;
        /// <summary>
        /// Sends output to UserInterfaceServices.WriteToConsole instead of the Output window and
        /// dialog; set by AddHandler and IsConsoleApp.
        /// </summary>
        static bool _isConsoleApp;
        /// <summary>
        /// BuildErrorReport runs SendStackTrace only while this is true; InitializeReportingOptions
        /// resets it to true.
        /// </summary>
        static bool _sendErrorReport = true;
        /// <summary>
        /// SendStackTrace adds an attachment only when both this flag and _includeLogFile are true;
        /// InitializeReportingOptions resets both to false.
        /// </summary>
        static bool _attachLogFile;
        static bool _includeLogFile;
        /// <summary>
        /// Gates every write made through LogExceptionStringToFile.
        /// </summary>
        static bool _enableLogging = true;
        /// <summary>
        /// Stored user choice about showing the dialog; IsLogToUI forces it back to true whenever
        /// the opt-out check box is hidden.
        /// </summary>
        static bool _showExceptionToUi = true;
        /// <summary>
        /// InitializeReportingOptions always sets this true, so in AddHandler the hook is skipped
        /// whenever a message loop is already running.
        /// </summary>
        static bool _applicationExceptionsAlreadyHooked = true;
        static bool _dontShowExceptionCheckBoxVisible;
        /// <summary>
        /// Assembly whose code base, version and build date go into reports; filled lazily through
        /// MyAssembly.
        /// </summary>
        static Assembly _myAssembly;
        /// <summary>
        /// Full text uploaded by SendStackTrace: the user's comments followed by _exceptionString,
        /// built in BuildErrorReport.
        /// </summary>
        static string _reportedException = string.Empty;
        /// <summary>
        /// One-line summary shown as the dialog message, such as 'TypeName: message occured in
        /// Source.' for exceptions or the raw text for plain messages.
        /// </summary>
        static string _userProvidedMessage = string.Empty;
        /// <summary>
        /// Detailed report from the most recent GenericExceptionHandler call; the dialog details
        /// and BuildErrorReport read it later, so a newer exception overwrites what an open report
        /// would send.
        /// </summary>
        static string _exceptionString = string.Empty;
        /// <summary>
        /// Passed to ExceptionReportForm; SendStackTrace also treats it as a file path and attaches
        /// that file when it exists.
        /// </summary>
        static string _emailAddress = string.Empty;

        #endregion

        #endregion

        #region Methods and Operators

        /// <summary>
        /// Resolves the reporting assembly on first use, so report code that runs before AddHandler
        /// still gets a value.
        /// </summary>
        private static Assembly MyAssembly
        {
            get
            {
                if (_myAssembly == null) InitMyAssembly();
                return _myAssembly;
            }
        }

        private static string MyDocFilesPath
        {
            get
            {
                // A missing folder or any failure while reading the application directory yields
                // null, which LogFileName passes on so the file writers skip logging.
                try
                {
                    string appDir = Constants.ApplicationDirectory;
                    if (Directory.Exists(appDir))
                    {
                        return appDir;
                    }
                }
                catch (Exception)
                { }

                return null;
            }
        }

        public static bool IsConsoleApp
        {
            get { return UnhandledExceptionManager._isConsoleApp; }
            set { UnhandledExceptionManager._isConsoleApp = value; }
        }

        /// <summary>
        /// Log path is the application directory joined with ApplicationShortName plus '.log'; a
        /// null result makes both log writers in this class write nothing.
        /// </summary>
        public static string LogFileName
        {
            get
            {
                if (MyDocFilesPath != null)
                    return Path.Combine(MyDocFilesPath, String.Concat(Constants.ApplicationShortName, ".log"));
                return null;
            }
        }

        public static bool DontShowExceptionCheckBoxVisible
        {
            get { return _dontShowExceptionCheckBoxVisible; }
            // Setting this to false also resets _showExceptionToUi to true, so a hidden check box
            // always means the dialog is shown.
            set
            {
                _dontShowExceptionCheckBoxVisible = value;

                if (!_dontShowExceptionCheckBoxVisible)
                {
                    _showExceptionToUi = true;
                }
            }
        }

        /// <summary>
        /// Same flag as _rethrowingExceptions; when true the handlers throw instead of logging.
        /// </summary>
        public static bool ThrowExceptionOut
        {
            get { return UnhandledExceptionManager._rethrowingExceptions; }
            set { UnhandledExceptionManager._rethrowingExceptions = value; }
        }

        public static bool IsLogToUI
        {
            // A ShowExceptionToUI property of false always wins; otherwise a hidden check box
            // forces true, and only a visible one lets a stored false stand. Example: property
            // true, check box visible, user opted out, result false. The getter also writes
            // _showExceptionToUi as a side effect.
            get
            {
                // The service is looked up on each read; with no PropertyService registered the
                // property check is skipped.
                PropertyService ps = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
                if (ps != null)
                {
                    bool showExceptionToUi = ps.GetProperty("ShowExceptionToUI", true);
                    if (!showExceptionToUi)
                    {
                        return false;
                    }
                }

                if (!_dontShowExceptionCheckBoxVisible)
                {
                    _showExceptionToUi = true;
                }

                return _showExceptionToUi;
            }
            set { _showExceptionToUi = value; }
        }

        public static void AddHandler()
        {
            // Hooks the handler for a Windows Forms application rather than a console one.
            AddHandler(false);
        }

        public static void AddHandler(bool blnConsoleApp)
        {
            //Start by defaulting everything back to its original value
            InitializeReportingOptions();

            // _applicationExceptionsAlreadyHooked was just set true, so this reduces to the
            // message loop check; once Application.Run is active the method returns without
            // hooking and without updating _isConsoleApp.
            if (_applicationExceptionsAlreadyHooked)
            {
                if (Application.MessageLoop)
                    return;
            }

            InitMyAssembly();
            // Removing before adding keeps repeated AddHandler calls from subscribing
            // OnThreadException more than once.
            Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(OnThreadException);
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException);
            // CatchException sends UI-thread exceptions to ThreadException rather than ending the
            // process; Windows Forms rejects a change of this mode after the first window has been
            // created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            _isConsoleApp = blnConsoleApp;
        }

        public static void RemoveHandler()
        {
            // Only unsubscribes; the unhandled exception mode set by AddHandler stays as it is.
            Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(OnThreadException);
        }

        public static void KillApp()
        {
            // Kill ends the process immediately, so shutdown code that a normal exit would run
            // gets no chance to run.
            Process.GetCurrentProcess().Kill();
            Application.Exit();
        }

        /// <summary>
        /// Takes the comments the user typed on the report form, puts them in front of the stored
        /// _exceptionString, saves the result in _reportedException and, when sending is enabled,
        /// uploads it through SendStackTrace, which may close the form on cancel or failure. Always
        /// returns true; userComments must not be null because its Length is read.
        /// </summary>
        internal static bool BuildErrorReport(ExceptionReportForm form, string userComments)
        {
            StringBuilder stackTrace = new StringBuilder();

            // Example: comments 'crashed on save' produce a blank line, 'User Comments:', the text
            // and two more line breaks before the report; empty comments add nothing.
            if (userComments.Length > 0)
            {
                stackTrace.Append(Environment.NewLine);
                stackTrace.Append("User Comments:");

                stackTrace.Append(Environment.NewLine);
                stackTrace.Append(userComments);

                stackTrace.Append(Environment.NewLine);
                stackTrace.Append(Environment.NewLine);
            }

            stackTrace.Append(_exceptionString);

            _reportedException = stackTrace.ToString();

            if (_sendErrorReport)
            {
                UserInterfaceServices.WriteToOutputWindow("Reporting exception..." + Environment.NewLine);

                SendStackTrace(form);

                UserInterfaceServices.WriteToOutputWindow("Reporting exception..." + Environment.NewLine);
            }

            return true;
        }

        public static void GenericExceptionHandler(string userComments, System.Exception exception)
        {
            // An OutOfMemoryException is rethrown before anything else runs, so no report text or
            // dialog is built while memory is short.
            ThrowOutOfMemory(exception);

            // An AccessViolationException is always rethrown, even with logging off and rethrow
            // mode off.
            if (exception is System.AccessViolationException)
            {
                throw exception;
            }

            if (_rethrowingExceptions == true)
            {
                throw exception;
            }
            else if (NoLoggingAllowed())
            {
                return;
            }
            else
            {
                // With rethrow mode off, a null exception passes the type tests above and is
                // ignored here without logging.
                if (exception != null)
                {
                    // Exceptions raised from a method named OnValidate are dropped without
                    // logging; reading TargetSite can throw when method metadata cannot be loaded,
                    // so the lookup is guarded.
                    try
                    {
                        if (exception.TargetSite != null)
                        {
                            if (exception.TargetSite.Name != null)
                            {
                                if (String.Equals(exception.TargetSite.Name, "OnValidate"))
                                {
                                    return;
                                }
                            }
                        }
                    }
                    catch (Exception) { }

                    string className = exception.GetType().Name;

                    _userProvidedMessage = exception.Message;

                    // For ParserException the message is cut at ' FileName' unless that text is at
                    // the very start: 'Unexpected token FileName=a.cs' becomes 'Unexpected token'.
                    if (className == "ParserException")
                    {
                        if (_userProvidedMessage.IndexOf(" FileName") > 0)
                            _userProvidedMessage =
                                _userProvidedMessage.Substring(0, _userProvidedMessage.IndexOf(" FileName"));
                    }

                    // Example: an InvalidOperationException with message 'Bad state' from source
                    // 'TalreLio.Core' yields 'InvalidOperationException: Bad state occured in
                    // TalreLio.Core.'
                    _userProvidedMessage = exception.GetType().Name + ": " + _userProvidedMessage + " occured in " +
                                           exception.Source + ".";

                    // Building the report can load assemblies or types; a FileLoadException here
                    // becomes a substitute report with its fusion log and stacks, and any other
                    // failure becomes a one-line note, so the log always gets some text.
                    try
                    {
                        // GetExceptionText places the user comments in front of the exception
                        // message; the list of loaded assemblies is appended after it.
                        _exceptionString = GetExceptionText(userComments, exception);

                        _exceptionString += LoadedAssembliesToString(true);
                    }
                    catch (System.IO.FileLoadException limpinfo)
                    {
                        string fusionLog = string.Empty;
                        if (limpinfo.FusionLog != null)
                        {
                            fusionLog = limpinfo.FusionLog;
                        }
                        string limpinfostacktrace = string.Empty;
                        if (limpinfo.InnerException != null)
                        {
                            limpinfostacktrace = "Inner Exception: " + limpinfo.InnerException.Message + Environment.NewLine +
                                                 "Call Stack: " + limpinfo.InnerException.StackTrace;

                        }
                        _exceptionString ="FileLoadException '" + limpinfo.Message +
                                           "' while generating exception string: " + Environment.NewLine;
                        if (fusionLog.Length > 0)
                        {
                            _exceptionString += "FusionLog: " + fusionLog + Environment.NewLine;
                        }
                        _exceptionString += "Call Stack: " + limpinfo.StackTrace + Environment.NewLine;
                        if (limpinfostacktrace.Length > 0)
                        {
                            _exceptionString += Environment.NewLine + limpinfostacktrace + Environment.NewLine;
                        }
                    }
                    catch (System.Exception limpinfo)
                    {
                        _exceptionString = "Error '" + limpinfo.Message + "' while generating exception string";
                    }

                    // Console hosts get neither Output window messages nor the dialog.
                    if (!_isConsoleApp)
                    {
                        UserInterfaceServices.WriteToOutputWindow("Reporting exception..." + Environment.NewLine);
                    }

                    // Log failures are swallowed so the handler never raises a second exception
                    // while reporting the first.
                    try
                    {
                        if (_enableLogging == true)
                            LogExceptionStringToFile(_exceptionString);
                    }
                    catch (Exception) { }

                    //ignore the following exceptions for user prompting
                    if ((exception is System.Runtime.InteropServices.COMException) ||
                        (exception is System.ObjectDisposedException) ||
                        (exception is System.MissingMethodException))
                    {
                        // These types are still logged above, but they never prompt the user and
                        // are never written to the console.
                        return;
                    }

                    if (!_isConsoleApp)
                    {
                        UserInterfaceServices.WriteToOutputWindow("Reporting exception..." + Environment.NewLine);

                        // When IsLogToUI is false the report stays in the log only.
                        if (IsLogToUI)
                        {
                            ShowErrorReportDialog();
                        }
                    }
                    else
                    {
                        // Console hosts receive the full report text instead of a dialog.
                        UserInterfaceServices.WriteToConsole(_exceptionString);
                    }
                }
            }
        }

        public static void GenericExceptionHandler(System.Exception exception)
        {
            // OutOfMemory and rethrow mode are checked before delegating with empty comments; the
            // overload called repeats both checks.
            ThrowOutOfMemory(exception);

            if (_rethrowingExceptions == true)
            {
                throw exception;
            }
            GenericExceptionHandler(string.Empty, exception);
        }

        /// <summary>
        /// Reports a plain message as if it were an exception: it fills the same shared fields,
        /// logs, and shows the dialog or writes to the console, but never rethrows, even in rethrow
        /// mode.
        /// </summary>
        public static void GenericExceptionHandler(string message)
        {
            if (NoLoggingAllowed())
            {
                return;
            }

            // The raw message becomes the dialog summary, without the type and source wrapping
            // used for real exceptions.
            _userProvidedMessage = message;

            // Unlike the exception overload, a failure while building this text is not caught and
            // reaches the caller.
            _exceptionString = GetExceptionText(message);

            _exceptionString += LoadedAssembliesToString(true);

            if (!_isConsoleApp)
            {
                UserInterfaceServices.WriteToOutputWindow("Reporting exception..." + Environment.NewLine);
            }

            try
            {
                if (_enableLogging == true)
                    LogExceptionStringToFile(_exceptionString);
            }
            catch (Exception) { }

            if (!_isConsoleApp)
            {
                UserInterfaceServices.WriteToOutputWindow("Reporting exception..." + Environment.NewLine);

                if (IsLogToUI)
                {
                    ShowErrorReportDialog();
                }
            }
            else
            {
                UserInterfaceServices.WriteToConsole(_exceptionString);
            }
        }

        /// <summary>
        /// Writes a short timestamped entry holding only the stack trace instead of calling the
        /// full report builder; it takes the same mutex as LogExceptionStringToFile but skips
        /// rotation and the LogDetails check.
        /// </summary>
        private static void LogOutOfMemoryException(System.Exception exception)
        {
            if (LogFileName != null)
            {
                try
                {
                    try
                    {
                        // Blocks until no other thread or process holding this mutex name is
                        // writing.
                        _LogMutex.WaitOne();

                        if (File.Exists(LogFileName))
                        {
                            // The test guarantees the ReadOnly bit is set, so XOR clears only that
                            // bit and leaves the other attributes alone.
                            if ((File.GetAttributes(LogFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(LogFileName,
                                    File.GetAttributes(LogFileName) ^ FileAttributes.ReadOnly); //Removes the readonly
                            }
                        }

                        try
                        {
                            // Appends to an existing log or creates a new one; FileShare.Write
                            // lets other writers open the file at the same time.
                            FileMode fileMode = (File.Exists(LogFileName) ? FileMode.Append : FileMode.Create);
                            using (FileStream logFileStream =
                                new FileStream(LogFileName, fileMode, FileAccess.Write, FileShare.Write))
                            {
                                using (StreamWriter logFileWriter = new StreamWriter(logFileStream))
                                {
                                    logFileWriter.Write("Log Message (");
                                    logFileWriter.Write(DateTime.Now);
                                    logFileWriter.Write(") : ");
                                    logFileWriter.Write("*********** System.OutOfMemoryException ***********");
                                    logFileWriter.Write(Environment.NewLine);
                                    // Only the stack trace is recorded; the message and the
                                    // machine details are left out.
                                    logFileWriter.WriteLine("Exception Stack Trace: " + exception.StackTrace);
                                    logFileWriter.Flush();
                                    logFileWriter.Close();
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    catch (Exception) { }
                }
                finally
                {
                    // Released in finally so a failed write does not leave the mutex owned.
                    _LogMutex.ReleaseMutex();
                }
            }
        }

        public static void LogExceptionHandler(System.Exception exception)
        {
            // Thread aborts are ignored before any other check, and a LogDetails of none returns
            // before rethrow mode is even looked at.
            if (exception is ThreadAbortException)
            {
                return;
            }

            if (NoLoggingAllowed())
            {
                return;
            }

            ThrowOutOfMemory(exception);

            if (_rethrowingExceptions == true)
            {
                throw exception;
            }
            else
            {
                // Delegates with empty comments; the overload called repeats the OutOfMemory and
                // rethrow checks.
                LogExceptionHandler(string.Empty, exception);
            }
        }

        /// <summary>
        /// Logs an exception that the user programatically handled in the user interface,
        /// along with a message string the user may have passed in.
        /// </summary>
        public static void LogExceptionHandler(string userComments, System.Exception exception)
        {
            // Order: OutOfMemory first, then rethrow mode, then the LogDetails check; nothing is
            // shown to the user on this path.
            ThrowOutOfMemory(exception);

            if (_rethrowingExceptions == true)
            {
                throw exception;
            }
            else if (NoLoggingAllowed())
            {
                return;
            }

            // Text is kept in locals, so this path leaves _exceptionString and the dialog summary
            // untouched.
            string userMessage = String.Empty;
            string exceptionText = string.Empty;
            if (exception != null)
            {
                string className = exception.GetType().Name;

                userMessage = exception.Message;

                if (className == "ParserException")
                {
                    if (userMessage.IndexOf(" FileName") > 0)
                        userMessage =
                            userMessage.Substring(0, userMessage.IndexOf(" FileName"));
                }

                userMessage = exception.GetType().Name + ": " + userMessage + " occured in " +
                                       exception.Source + ".";

                try
                {
                    // Only the exception text is logged here; the loaded-assembly list that
                    // GenericExceptionHandler adds is left out.
                    exceptionText = GetExceptionText(userComments, exception);
                }
                catch (System.IO.FileLoadException limpinfo)
                {
                    string fusionLog = string.Empty;
                    if (limpinfo.FusionLog != null)
                    {
                        fusionLog = limpinfo.FusionLog;
                    }
                    string limpinfostacktrace = string.Empty;
                    if (limpinfo.InnerException != null)
                    {
                        limpinfostacktrace = "Inner Exception: " + limpinfo.InnerException.Message + Environment.NewLine +
                                             "Call Stack: " + limpinfo.InnerException.StackTrace;

                    }
                    // Same substitute text as in GenericExceptionHandler: the load failure's
                    // message, its fusion log when present, its stack, and its inner exception.
                    exceptionText = "FileLoadException '" + limpinfo.Message +
                                       "' while generating exception string: " + Environment.NewLine;
                    if (fusionLog.Length > 0)
                    {
                        exceptionText += "FusionLog: " + fusionLog + Environment.NewLine;
                    }
                    exceptionText += "Call Stack: " + limpinfo.StackTrace + Environment.NewLine;
                    if (limpinfostacktrace.Length > 0)
                    {
                        exceptionText += Environment.NewLine + limpinfostacktrace + Environment.NewLine;
                    }
                }
                catch (System.Exception limpinfo)
                {
                    exceptionText = "Error '" + limpinfo.Message + "' while generating exception string";
                }

                try
                {
                    if (_enableLogging == true)
                        LogExceptionStringToFile(exceptionText);
                }
                catch (Exception) { }

                //Handle the log of a web exception
                if (exception is WebException)
                {
                    // For a WebException the server's response body, when there is one, is logged
                    // as a second timestamped entry through LogHandler; any failure while reading
                    // it is ignored.
                    try
                    {
                        string buffer = string.Empty;

                        // Response is null when the request failed before any reply arrived, for
                        // example on a connection error.
                        WebResponse response = ((WebException)exception).Response;
                        if (response != null)
                        {
                            using (Stream stream = response.GetResponseStream())
                            {
                                using (StreamReader streamReader = new StreamReader(stream))
                                {
                                    buffer = streamReader.ReadToEnd();
                                }
                            }
                        }

                        if (buffer != null)
                        {
                            if (buffer.Length > 0)
                            {
                                LogHandler(buffer);
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        public static void LogExceptionHandler(string message)
        {
            // In rethrow mode the message is wrapped in a new Exception; otherwise it is formatted
            // by GetExceptionText(string) and only written to the log.
            if (_rethrowingExceptions == true)
            {
                throw new Exception(message);
            }
            else if (NoLoggingAllowed())
            {
                return;
            }

            string _strMessage = GetExceptionText(message);

            try
            {
                if (_enableLogging == true)
                    LogExceptionStringToFile(_strMessage);
            }
            catch (Exception) { }
        }

        public static void LogHandler(string message)
        {
            // Timestamped entry whose rotation limit follows the LogDetails setting.
            LogHandler(message, false);
        }

        /// <summary>
        /// Writes 'Log Message (&lt;current time&gt;) : &lt;message&gt;' with no trailing newline,
        /// so callers add their own line breaks; useBasicLogging true makes rotation ignore
        /// LogDetails and use the 10485760-byte limit.
        /// </summary>
        public static void LogHandler(string message, bool useBasicLogging)
        {
            if (NoLoggingAllowed())
            {
                return;
            }

            StringBuilder strMessage = new StringBuilder();
            strMessage.Append("Log Message (");
            strMessage.Append(DateTime.Now);

            strMessage.Append(") : ");
            strMessage.Append(message);

            string _logString = strMessage.ToString();

            try
            {
                if (_enableLogging == true)
                    LogExceptionStringToFile(_logString, useBasicLogging);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// This method allow to log a message to any file not only in the exception file 
        /// It eables the programmer to log messages wherever and to whichever file he wants
        /// quick logging facility for debugging
        /// </summary>
        public static void LogHandler(string message, string fileName)
        {
            if (NoLoggingAllowed())
            {
                return;
            }
            try
            {
                // Appends to fileName, creating it if needed; this path takes no mutex and does no
                // rotation, and any error such as a bad path is ignored.
                using (StreamWriter _sw = new StreamWriter(fileName, true))
                {
                    _sw.Write(message);
                    _sw.Flush();
                    _sw.Close();
                }
            }
            catch (Exception) { }
        }

        private static void InitMyAssembly()
        {
            // GetEntryAssembly is null when unmanaged code started the process; the fallback is
            // the assembly of the method calling this one, which is this class's own assembly.
            if (Assembly.GetEntryAssembly() == null)
            {
                _myAssembly = Assembly.GetCallingAssembly();
            }
            else
            {
                _myAssembly = Assembly.GetEntryAssembly();
            }
        }

        private static void InitializeReportingOptions()
        {
            // Runs on every AddHandler call and discards earlier settings, such as a false
            // _enableLogging or _showExceptionToUi.
            _sendErrorReport = true;
            _attachLogFile = false;
            _includeLogFile = false;
            _enableLogging = true;
            _showExceptionToUi = true;
            _applicationExceptionsAlreadyHooked = true;
        }

        private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs t)
        {
            // Handler for Application.ThreadException; OutOfMemory and rethrow-mode exceptions
            // thrown by the call propagate out of the event handler.
            GenericExceptionHandler(t.Exception);
        }

        /// <summary>
        /// Returns the last modified date of the assembly file, or DateTime.MaxValue
        /// when it cannot be read.
        /// </summary>
        private static DateTime CalculateFutureDate(Assembly assembly)
        {
            try
            {
                // Location is empty for assemblies loaded from memory, and GetLastWriteTime then
                // throws, so MaxValue is returned.
                return File.GetLastWriteTime(assembly.Location);
            }
            catch (Exception)
            {
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Calculates the adustment to the specified assembly's version
        /// when the Build Date/Time value is set for 'Automatic'
        /// </summary>
        private static DateTime GetAssemblyVersionAdjustedDate(Assembly assembly)
        {
            return GetAssemblyVersionAdjustedDate(assembly, false);
        }

        private static DateTime GetAssemblyVersionAdjustedDate(Assembly assembly, bool getFutureDate)
        {
            // Without getFutureDate the date is rebuilt from the version, with Build counted as
            // days and Revision as two-second steps after the base date below. Example: Build 800
            // and Revision 1800 give 800 days and 3600 seconds after it.
            Version version = assembly.GetName().Version;
            DateTime BuildDateTime;

            if (getFutureDate)
            {
                BuildDateTime = CalculateFutureDate(assembly);
            }
            else
            {
                // Build and revision information are counted from this date.
                DateTime assemblyCreationDate = DateTime.Parse("01/01/2000", CultureInfo.CurrentCulture);
                assemblyCreationDate = assemblyCreationDate.AddDays(version.Build);
                assemblyCreationDate = assemblyCreationDate.AddSeconds(version.Revision * 2);
                // Adjust for Day Light Saving Time.
                DateTime now = DateTime.Now;
                // newNow round-trips the current time through UTC; when it comes out earlier than
                // the local clock, one hour is added to the result.
                DateTime newNow = TimeZone.CurrentTimeZone.ToLocalTime(DateTime.Now.ToUniversalTime());
                if (now > newNow)
                {
                    assemblyCreationDate = assemblyCreationDate.AddHours(1);
                }

                BuildDateTime = assemblyCreationDate;

                if (BuildDateTime > DateTime.Now || (version.Build < 730) || (version.Revision == 0))
                {
                    BuildDateTime = CalculateFutureDate(assembly);
                }
            }

            return BuildDateTime;
        }

        /// <summary>
        /// Formats one frame as ' Namespace.Type.Method(name As Type, ...)' followed by a location
        /// line: file, line, column and IL offset when symbols provide a file name, otherwise the
        /// assembly file and the native offset.
        /// </summary>
        private static string SourceCodeAtExceptionSite(StackFrame sf)
        {
            if (sf == null)
            {
                return string.Empty;
            }

            MemberInfo targetMethod = sf.GetMethod();

            ParameterInfo[] arrParameters = null;
            // Reading the parameters fails when a parameter type's assembly cannot be loaded; the
            // frame is then printed with empty parentheses.
            try
            {
                arrParameters = sf.GetMethod().GetParameters();
            }
            catch (FileNotFoundException) { }
            catch (TypeLoadException) { }
            catch (System.Security.SecurityException) { }
            catch (System.IO.FileLoadException) { }

            StringBuilder builder = new StringBuilder();

            builder.Append(" ");
            try
            {
                // A method with no declaring type throws on the next Append; the caller catches
                // that and drops the frame.
                builder.Append(targetMethod.DeclaringType.Namespace);
            }
            catch { }

            builder.Append(".");
            builder.Append(targetMethod.DeclaringType.Name);

            builder.Append(".");
            builder.Append(targetMethod.Name);

            builder.Append("(");
            int parameters = 0;
            if (arrParameters != null)
            {
                foreach (ParameterInfo parameter in arrParameters)
                {
                    parameters++;
                    if (parameters > 1)
                        builder.Append(", ");

                    // Parameters appear as 'name As Type', for example '(path As String, count As
                    // Int32)'.
                    builder.Append(parameter.Name);
                    builder.Append(" As ");
                    builder.Append(parameter.ParameterType.Name);
                }
            }

            builder.Append(")");

            builder.Append(Environment.NewLine);
            builder.Append(" ");

            // No file name means no symbol information for the frame; the native offset is padded
            // to five digits, so 42 prints as 'N 00042'.
            if (sf.GetFileName() == null || sf.GetFileName().Length == 0)
            {
                builder.Append(Path.GetFileName(MyAssembly.CodeBase));
                builder.Append(": N ");
                builder.Append(String.Format(CultureInfo.InvariantCulture, "{0:#00000}", sf.GetNativeOffset()));
            }
            else
            {
                builder.Append(Path.GetFileName(sf.GetFileName()));
                builder.Append(": line ");
                builder.Append(String.Format(CultureInfo.InvariantCulture, "{0:#0000}", sf.GetFileLineNumber()));

                builder.Append(", col ");
                builder.Append(String.Format(CultureInfo.InvariantCulture, "{0:#00}", sf.GetFileColumnNumber()));

                // -1 is StackFrame.OFFSET_UNKNOWN, and in that case the IL part is left out.
                if (sf.GetILOffset() != -1)
                {
                    builder.Append(", IL ");
                    builder.Append(String.Format(CultureInfo.InvariantCulture, "{0:#0000}", sf.GetILOffset()));
                }
            }

            builder.Append(Environment.NewLine);

            return builder.ToString();
        }

        private static string SourceCodeAtExceptionSite(StackTrace callstack)
        {
            return SourceCodeAtExceptionSite(callstack, string.Empty);
        }

        /// <summary>
        /// Lists each frame under a '---- Stack Trace ----' header and leaves out frames whose
        /// declaring type name contains trimAfterClassName; an empty value keeps all frames, and a
        /// frame that fails to format is skipped without ending the list.
        /// </summary>
        private static string SourceCodeAtExceptionSite(StackTrace callstack, string trimAfterClassName)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(Environment.NewLine);
            builder.Append("---- Stack Trace ----");
            builder.Append(Environment.NewLine);

            if (callstack != null)
            {
                for (int i = 0; i <= callstack.FrameCount - 1; i++)
                {
                    StackFrame sf = callstack.GetFrame(i);
                    if (sf != null)
                    {
                        MemberInfo targetMethod = sf.GetMethod();
                        if (trimAfterClassName.Length <= 0 || targetMethod == null ||
                            targetMethod.DeclaringType.Name.IndexOf(trimAfterClassName) <= -1)
                        {
                            try
                            {
                                builder.Append(SourceCodeAtExceptionSite(sf));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }

            return builder.ToString();
        }

        private static string SourceCodeAtExceptionSite(System.Exception exception)
        {
            // The true argument asks the runtime for file and line details, which exist only for
            // frames that have symbol files.
            StackTrace stackTrace = new StackTrace(exception, true);
            return SourceCodeAtExceptionSite(stackTrace);
        }

        private static string _dontShowExceptionMessage()
        {
            // Details text for the dialog: a header line followed by the current _exceptionString.
            StringBuilder builder = new StringBuilder();

            builder.Append(Environment.NewLine);
            builder.Append("Detailed error information follows:");
            builder.Append(Environment.NewLine);

            builder.Append(_exceptionString);

            return builder.ToString();
        }

        /// <summary>
        /// Reads a property by name through late binding, as done for the package object in
        /// ShowErrorReportDialog; a null instance or any failure returns null, and each failure is
        /// written to the log.
        /// </summary>
        public static object GetProperty(String propertyName, Object instance, params Object[] parameters)
        {
            if (instance != null)
            {
                Type type = instance.GetType();

                if (type != null)
                {
                    try
                    {
                        return type.InvokeMember(propertyName, BindingFlags.GetProperty, null, instance, parameters);
                    }
                    catch (Exception ex)
                    {
                        LogHandler("Cannot get property \"" + propertyName +
                            "\" due to exception: " + ex.Message);
                    }
                }
            }

            return null;
        }

        private static void ShowErrorReportDialog()
        {

            if (!_isConsoleApp)
            {
                try
                {
                    // The named package is asked to load, and a Loaded property of false
                    // suppresses the dialog; any failure in this check is swallowed and the dialog
                    // is shown, including a missing service or a null property value that cannot
                    // be unboxed to bool.
                    bool VSLoaded = true;

                    IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(
                        typeof(IPackageService));

                    if (packageService != null)
                    {
                        Microsoft.VisualStudio.Shell.Interop.IVsShell shell =
                            (Microsoft.VisualStudio.Shell.Interop.IVsShell)packageService.GetService(
                            typeof(Microsoft.VisualStudio.Shell.Interop.IVsShell));

                        if (shell != null)
                        {
                            Microsoft.VisualStudio.Shell.Interop.IVsPackage ivsPackage = null;
                            Guid pp = new Guid("{485fbbb9-edfa-4775-94f3-79ed9d5ce70e}");
                            // A return of 0 (S_OK) means the shell loaded or found the package.
                            if (shell.LoadPackage(ref pp, out ivsPackage) == 0)
                            {
                                if (ivsPackage != null)
                                {
                                    VSLoaded = (bool)GetProperty("Loaded", ivsPackage, null);
                                    if (!VSLoaded)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // The form gets the one-line summary, the detailed text and _emailAddress, and is
                // disposed when the using block ends.
                using (ExceptionReportForm frmError = new ExceptionReportForm(_userProvidedMessage, _dontShowExceptionMessage(),
                    _emailAddress))
                {

                    WinWrapper win = null;

                    try
                    {
                        // When the host exposes an application object, it is wrapped to act as the
                        // dialog's owner window.
                        IAmbienceAddInService serv =
                            (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                        if (serv != null)
                            if (serv.ApplicationObject != null)
                            {
                                win = new WinWrapper();
                                win.applicationObject = serv.ApplicationObject;
                            }
                    }
                    catch
                    { }

                    //Set the form location according to the host window being available or not
                    if (win != null)
                    {
                        frmError.StartPosition = FormStartPosition.CenterParent;
                    }
                    else
                    {
                        frmError.StartPosition = FormStartPosition.CenterScreen;
                    }

                    try
                    {
                        // ShowDialog blocks until the form closes; a Win32Exception raised while
                        // showing it is ignored.
                        DialogResult ignore = frmError.ShowDialog(win);
                    }
                    catch (Win32Exception) { }
                }
            }
        }

        private static void LogExceptionStringToFile(string exceptionString)
        {
            LogExceptionStringToFile(exceptionString, false);
        }

        /// <summary>
        /// Appends text to the shared log under the named mutex, after clearing a read-only flag
        /// and rotating an oversized file; the text is written exactly as given, with no timestamp
        /// or newline added.
        /// </summary>
        private static void LogExceptionStringToFile(string exceptionString, bool useBasicLogging)
        {
            if (LogFileName != null)
            {
                try
                {
                    _LogMutex.WaitOne();

                    if (File.Exists(LogFileName))
                    {
                        if ((File.GetAttributes(LogFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            File.SetAttributes(LogFileName,
                                File.GetAttributes(LogFileName) ^ FileAttributes.ReadOnly); //Removes the readonly
                        }


                        FileInfo fi = new FileInfo(LogFileName);
                        long maxSizeToCheck = _LogRotateSize;
                        string detailsType = "basic";

                        IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                        // The LogDetails property is lowercased and sets the size limit;
                        // useBasicLogging or a missing service keeps 'basic'.
                        if (useBasicLogging == false && ps != null)
                        {
                            detailsType = ps.GetProperty("LogDetails", "basic");
                            if (detailsType != null)
                            {
                                if (detailsType.Length > 0)
                                {
                                    detailsType = detailsType.ToLower();
                                }
                            }
                        }

                        // Only 'advanced' changes behaviour, raising the limit to 5 × 10485760 =
                        // 52428800 bytes; any other value, 'basic' included, keeps 10485760.
                        if (String.Equals(detailsType, "advanced"))
                        {
                            maxSizeToCheck *= 5;
                        }

                        if (fi.Length > maxSizeToCheck)
                        {
                            // Advanced mode keeps the old log by renaming it in the same folder
                            // with a timestamp suffix, so App.log becomes
                            // App_<yyyy-MM-dd.HH-mm-ss.ffff>.log.
                            if (String.Equals(detailsType, "advanced"))
                            {
                                string newName = Path.GetFileNameWithoutExtension(LogFileName);
                                newName = newName + "_" + DateTime.Now.ToString("yyyy-MM-dd.HH-mm-ss.ffff") + Path.GetExtension(LogFileName);
                                newName = Path.Combine(Path.GetDirectoryName(LogFileName), newName);

                                File.Move(LogFileName, newName);
                            }
                            // After a rename the file no longer exists and File.Delete does
                            // nothing; in basic mode this removes the oversized log so writing
                            // starts fresh. The delete runs only when the property service exists.
                            if (ps != null)
                            {
                                File.Delete(LogFileName);
                            }
                        }
                    }

                    // The inner catch covers the write itself; the outer catch covers attribute
                    // changes, rotation and mutex errors, and the mutex is still released.
                    try
                    {
                        FileMode fileMode = (File.Exists(LogFileName) ? FileMode.Append : FileMode.Create);
                        using (FileStream logFileStream =
                            new FileStream(LogFileName, fileMode, FileAccess.Write, FileShare.Write))
                        {
                            using (StreamWriter logFileWriter = new StreamWriter(logFileStream))
                            {
                                logFileWriter.Write(exceptionString);
                                logFileWriter.Flush();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // just eat the exceptions from log failures. If they
                        // do anything that requires log writes with out checking
                        // enableLogging == true, it will cause infinite loops
                    }
                }
                catch (Exception) { }
                finally
                {
                    // Released in finally so a failed rotation or write does not leave the mutex
                    // owned.
                    _LogMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Uploads _reportedException through the bug reporting service, with an optional base64
        /// attachment and the configured sender address. The call starts asynchronously, but this
        /// thread polls until it completes and checks the form for a cancel request between yields;
        /// a cancel or a WebException closes the form with DialogResult.Cancel.
        /// </summary>
        private static void SendStackTrace(ExceptionReportForm form)
        {
            string attachment = string.Empty;
            // An attachment is added only when both flags are true and _emailAddress names an
            // existing file, whose bytes are then base64 encoded.
            if (_attachLogFile)
            {
                if (_includeLogFile)
                {
                    if (_emailAddress.Length > 0)
                    {
                        if (File.Exists(_emailAddress))
                        {
                            attachment = EncodeTo64(_emailAddress);
                        }
                    }
                }
            }

            string emailFrom = string.Empty;
            IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (ps != null)
            {
                // SendErrorReportEmailFrom defaults to an empty string when it is not set.
                emailFrom = ps.GetProperty("SendErrorReportEmailFrom", string.Empty);
            }

            try
            {
                form.SetSending(true);
                TalreLio.Core.com.talrelio.ws.BugReporting service = new TalreLio.Core.com.talrelio.ws.BugReporting();
                service.Proxy = ProxyHelper.GetProxy();
                IAsyncResult result = service.BeginSend(_ProductID, emailFrom, Constants.ApplicationName,
                    _reportedException, attachment, null, null);
                // Each turn Thread.Yield gives up the rest of the time slice; the loop ends only
                // when the call completes or the form reports a cancel request.
                while (!result.IsCompleted)
                {
                    Thread.Yield();
                    if (form.CancelRequested())
                    {
                        form.SetSending(false);
                        form.DialogResult = DialogResult.Cancel;
                        form.Close();
                        return;
                    }
                }

                // EndSend rethrows any failure of the call; only a WebException is handled here,
                // so other exceptions reach the caller.
                string response = service.EndSend(result);
                form.SetSending(false);
            }
            catch (WebException)
            {
                form.SetSending(false);
                form.DialogResult = DialogResult.Cancel;
                form.Close();
            }
        }

        /// <summary>
        /// Reads the file named by toEncode in 75-byte blocks; 75 is a multiple of 3, so each full
        /// block encodes to exactly 100 characters with no '=' padding, and the joined pieces match
        /// one encoding of the whole file. Example: 160 bytes give 100 + 100 + 16 characters, the
        /// last 10-byte block padded to 16. This holds while every read but the last returns a full
        /// block.
        /// </summary>
        private static string EncodeTo64(string toEncode)
        {
            StringBuilder dest = new StringBuilder();
            using (FileStream file = File.Open(toEncode, FileMode.Open, FileAccess.Read))
            {
                byte[] buffer = new byte[75];
                int bytesToRead = file.Read(buffer, 0, 75);
                while (bytesToRead > 0)
                {
                    dest.Append(Convert.ToBase64String(buffer, 0, bytesToRead));
                    bytesToRead = file.Read(buffer, 0, 75);
                }	// while...
                file.Close();
            }	// using file...

            return dest.ToString();
        }

        private static string GetUserString()
        {
            string userString = string.Empty;
            try
            {
                // SetPrincipalPolicy changes the policy for the whole application domain, not just
                // for this call.
                AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
                System.Security.Principal.WindowsIdentity usr =
                    System.Security.Principal.WindowsIdentity.GetCurrent();
                if (usr != null)
                {
                    System.Security.Principal.WindowsPrincipal prcp = new System.Security.Principal.WindowsPrincipal(usr);
                    // Roles are listed in a fixed order, for example ' Administrator; User;'; any
                    // failure returns whatever was gathered so far, often an empty string.
                    if (prcp.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))
                        userString += " Administrator;";
                    if (prcp.IsInRole(System.Security.Principal.WindowsBuiltInRole.Guest))
                        userString += " Guest;";
                    if (prcp.IsInRole(System.Security.Principal.WindowsBuiltInRole.PowerUser))
                        userString += " PowerUser;";
                    if (prcp.IsInRole(System.Security.Principal.WindowsBuiltInRole.User))
                        userString += " User;";

                }
            }
            catch (Exception) { }

            return userString;
        }

        /// <summary>
        /// Builds the environment header shared by every report: time, OS, processor, user roles,
        /// memory, runtime and host versions, product and SDK file versions, and the reporting
        /// assembly's code base, version, build date and full name. Each item is guarded on its
        /// own, so a failure prints the error text in that slot and the other items still appear.
        /// </summary>
        private static string CreateBaseInformation(bool nonDebugBuild)
        {
            StringBuilder sb = new StringBuilder();

            // Date and Time
            sb.Append("Date and Time: ");
            sb.Append(DateTime.Now);

            sb.Append(Environment.NewLine);
            sb.Append("IP Address: {0}");

            sb.Append(Environment.NewLine);
            OperatingSystem os = Environment.OSVersion;
            Version v = os.Version;

            sb.Append("OS Platform: ");
            try
            {
                sb.Append(Enum.GetName(typeof(PlatformID), os.Platform));
            }
            catch (Exception) { }

            sb.Append(Environment.NewLine);

            //Windows 64 bit OS throws underfined name = PROCESSOR_ARCHITECTURE, so try to get the information
            //from the registry. Seems that this problem is related with wow64

            bool archSucceded = false;
            sb.Append("Processor: ");
            try
            {
                // The machine-wide registry value is read first; the process environment variable
                // is used only when that read fails.
                Microsoft.Win32.RegistryKey winKey = Microsoft.Win32.Registry.LocalMachine;
                winKey = winKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment", false);

                if (winKey != null)
                {
                    object arch = winKey.GetValue("PROCESSOR_ARCHITECTURE");
                    if (arch != null)
                    {
                        sb.Append((string)arch);
                        archSucceded = true;
                    }
                }
            }
            catch (Exception) { }

            if (!archSucceded)
                try
                {
                    sb.Append(System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"));
                }
                catch (Exception) { ;}

            sb.Append(Environment.NewLine);

            if (v != null)
            {
                sb.Append("OS version: ");
                sb.Append(v.ToString());
                sb.Append(Environment.NewLine);
            }

            // get suser role
            sb.Append("Current user role: ");
            sb.Append(GetUserString());
            sb.Append(Environment.NewLine);

            // True records the physical and virtual memory figures as well as the managed heap
            // size.
            _RecordMemory(sb, nonDebugBuild);
            sb.Append(Environment.NewLine);

            sb.Append(Environment.NewLine);

            try
            {
                sb.AppendFormat("NET Framework version: {0}", Environment.Version.ToString());
            }
            catch (Exception ex)
            {
                sb.Append(ex.Message);
            }

            sb.Append(Environment.NewLine);

            try
            {
                _checkVSVersion(sb);
            }
            catch (Exception)
            {
            }

            sb.Append(Environment.NewLine);
            try
            {
                sb.AppendFormat("Visual Studio file: {0}",
                    UserInterfaceServices.MainHostPath);
            }
            catch (Exception finp)
            {
                sb.Append(finp.Message);
            }

            sb.Append(Environment.NewLine);
            try
            {
                sb.AppendFormat("Visual Studio file version: {0}",
                    UserInterfaceServices.GetMainHostPathVersion());
            }
            catch (Exception finp)
            {
                sb.Append(finp.Message);
            }

            sb.Append(Environment.NewLine);

            // VS stuff
            sb.Append(Environment.NewLine);

            sb.Append("Application Domain: ");
            try
            {
                sb.Append(AppDomain.CurrentDomain.FriendlyName);
            }
            catch (Exception ex)
            {
                sb.Append(ex.Message);
            }

            sb.Append(Environment.NewLine);

            sb.Append("Product Version: ");
            // Product and SDK versions are read from fixed file names in the install folder
            // through RemoteLoader; a missing file leaves the value blank.
            string path = Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath,
                "TalreLio.CodeItRight.dll");
            try
            {
                if (File.Exists(path))
                {
                    RemoteLoader r = new RemoteLoader();
                    sb.Append(r.GetAssemblyVersion(path, LogFileName));
                }
            }
            catch (Exception finp)
            {
                sb.Append(finp.Message);
            }
            sb.Append(Environment.NewLine);

            sb.Append("SDK Version: ");
            path = Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath,
                "TalreLio.CodeItRight.Sdk.dll");
            try
            {
                if (File.Exists(path))
                {
                    RemoteLoader r = new RemoteLoader();
                    sb.Append(r.GetAssemblyVersion(path, LogFileName));
                }
            }
            catch (Exception finp)
            {
                sb.Append(finp.Message);
            }

            sb.Append(Environment.NewLine);

            // Assembly Information
            sb.Append("Assembly Codebase: ");

            try
            {
                sb.Append(MyAssembly.CodeBase);
            }
            catch (Exception finp)
            {
                sb.Append(finp.Message);
            }

            sb.Append(Environment.NewLine);

            sb.Append("Assembly Version: ");
            try
            {
                sb.Append(MyAssembly.GetName().Version.ToString());
            }
            catch (Exception finp)
            {
                sb.Append(finp.Message);
            }

            sb.Append(Environment.NewLine);

            sb.Append("Assembly Build Date: ");
            try
            {
                // Uses the version-derived build date, or the file time when the version fails the
                // checks in GetAssemblyVersionAdjustedDate, printed in invariant culture.
                sb.Append(GetAssemblyVersionAdjustedDate(MyAssembly).ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception finp)
            {
                sb.Append(finp.Message);
            }

            sb.Append(Environment.NewLine);
            sb.Append("Assembly Full Name: ");
            try
            {
                sb.Append(MyAssembly.FullName);
            }
            catch (Exception finp)
            {
                sb.Append(finp.Message);
            }

            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);

            return sb.ToString();
        }

        /// <summary>
        /// Adds the host application's version when the add-in service and its application object
        /// are present; otherwise it adds nothing, or the error message.
        /// </summary>
        private static void _checkVSVersion(StringBuilder builder)
        {
            try
            {
                IAmbienceAddInService aav =
                    ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
                if (aav != null)
                {
                    if (aav.ApplicationObject != null)
                    {
                        builder.AppendFormat("Visual Studio version: {0}",
                            aav.ApplicationObject.Version);
                    }
                }
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }
        }

        internal static string GetExceptionText(System.Exception exception)
        {
            // Report text with no user comments; the recursion for inner exceptions uses this
            // overload.
            return GetExceptionText(string.Empty, exception);
        }

        /// <summary>
        /// Builds the full report for one exception, which must not be null: inner exceptions
        /// first, each rendered recursively with its own environment header, then this exception's
        /// header, source, type, message, target site, stack frames and any fusion log. Example:
        /// one inner exception gives '(Inner Exception)', the inner report, '(Outer Exception)',
        /// then the outer report, so the header appears twice.
        /// </summary>
        internal static string GetExceptionText(string userComments, System.Exception exception)
        {
            StringBuilder builder = new StringBuilder();

            if (exception.InnerException != null)
            {
                builder.Append("(Inner Exception)");
                builder.Append(Environment.NewLine);

                // The recursive call passes no comments, so user comments appear only at the
                // outermost level.
                builder.Append(GetExceptionText(exception.InnerException));

                builder.Append(Environment.NewLine);
                builder.Append("(Outer Exception)");
                builder.Append(Environment.NewLine);
            }

            // Basics
            builder.Append(CreateBaseInformation(true));

            builder.Append("Exception Source: ");
            try
            {
                builder.Append(exception.Source);
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            builder.Append(Environment.NewLine);
            builder.Append("Exception Type: ");
            try
            {
                builder.Append(exception.GetType().FullName);
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            builder.Append(Environment.NewLine);

            builder.Append("Exception Message: ");
            // Comments are placed directly before the message with no separator: comments 'On
            // save: ' and message 'Access denied.' print as 'On save: Access denied.'
            if (userComments != null)
            {
                if (userComments.Length > 0)
                {
                    builder.Append(userComments);
                }
            }

            try
            {
                builder.Append(exception.Message);
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            builder.Append(Environment.NewLine);

            if (exception.TargetSite != null)
            {
                builder.Append("Exception Target Site: ");
                builder.Append(exception.TargetSite.Name);
                builder.Append(Environment.NewLine);
            }

            try
            {
                builder.Append(SourceCodeAtExceptionSite(exception));
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            // For assembly loading failures, include the fusion log
            try
            {
                // BadImageFormatException, FileLoadException and FileNotFoundException each carry
                // a FusionLog with assembly binding details, and each one is appended in its own
                // guarded block.
                if (exception is BadImageFormatException)
                {
                    builder.Append("Exception Fusion Log: ");
                    builder.Append(((BadImageFormatException)exception).FusionLog);
                    builder.Append(Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            try
            {
                if (exception is System.IO.FileLoadException)
                {
                    builder.Append("Exception Fusion Log: ");
                    builder.Append(((System.IO.FileLoadException)exception).FusionLog);
                    builder.Append(Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            try
            {
                if (exception is System.IO.FileNotFoundException)
                {
                    builder.Append("Exception Fusion Log: ");
                    builder.Append(((System.IO.FileNotFoundException)exception).FusionLog);
                    builder.Append(Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            return builder.ToString();
        }

        internal static string GetExceptionText(string message)
        {
            // Report for a plain message: the environment header, a fixed 'Parser exception'
            // source label and the message, with no type, stack or newline at the end.
            StringBuilder exceptionString = new StringBuilder();

            exceptionString.Append(CreateBaseInformation(true));

            exceptionString.Append("Exception Source: ");
            exceptionString.Append("Parser exception");
            exceptionString.Append(Environment.NewLine);

            exceptionString.Append("Exception Message: ");
            exceptionString.Append(message);

            return exceptionString.ToString();
        }

        /// <summary>
        /// Lists each assembly loaded in the current domain with its name and location. Callers in
        /// this class pass true, which lists every assembly; with false, only assemblies whose
        /// lowercased name starts with 'talrelio.' and is longer than that prefix are listed.
        /// </summary>
        public static string LoadedAssembliesToString(bool loadAllAssemblies)
        {
            StringBuilder loadedAssemblies = new StringBuilder();

            loadedAssemblies.Append(Environment.NewLine);
            loadedAssemblies.Append("Loaded assemblies: ");
            loadedAssemblies.Append(Environment.NewLine);

            AppDomain dom = AppDomain.CurrentDomain;
            Assembly[] assems = dom.GetAssemblies();
            if (assems != null)
            {
                int numOfassemblies = assems.Length;
                for (int i = 0; i < numOfassemblies; i++)
                {
                    Assembly am = assems[i];

                    // Names are lowercased before the prefix checks, and the checks compare
                    // ordinally.
                    string assemName = am.GetName().Name.ToLower();

                    bool loadAssembly = loadAllAssemblies;

                    if (loadAllAssemblies == false)
                    {
                        if (assemName.Length > "talrelio.".Length)
                        {
                            if (assemName.StartsWith("talrelio.", StringComparison.Ordinal))
                            {
                                if (loadAllAssemblies == false)
                                {
                                    if (assemName.Length > "Microsoft.".Length)
                                    {
                                        if (assemName.StartsWith("Microsoft.", StringComparison.Ordinal))
                                        {
                                            loadAssembly = false;
                                            continue;
                                        }
                                    }
                                }
                                if (loadAllAssemblies == false)
                                {
                                    if (assemName.Length > "System.".Length)
                                    {
                                        if (assemName.StartsWith("System.", StringComparison.Ordinal))
                                        {
                                            loadAssembly = false;
                                            continue;
                                        }
                                    }
                                }
                                if (loadAllAssemblies == false)
                                {
                                    if (assemName.Length > "EnvDTE".Length)
                                    {
                                        if (assemName.StartsWith("EnvDTE.", StringComparison.Ordinal))
                                        {
                                            loadAssembly = false;
                                            continue;
                                        }
                                    }
                                }
                                if (loadAllAssemblies == false)
                                {
                                    if (assemName.Length > "EnvDTE".Length)
                                    {
                                        if (assemName.StartsWith("EnvDTE", StringComparison.Ordinal))
                                        {
                                            loadAssembly = false;
                                            continue;
                                        }
                                    }
                                }
                                loadAssembly = true;
                            }
                        }
                    }
                    if (loadAssembly == true)
                    {
                        loadedAssemblies.Append("\t");
                        loadedAssemblies.Append("Assembly Name: " + am.GetName().Name);

                        loadedAssemblies.Append(Environment.NewLine);
                        loadedAssemblies.Append("\t");
                        loadedAssemblies.Append("Assembly Location: ");
                        try
                        {
                            //assembly builders don't have a physical location
                            if (!(am is AssemblyBuilder))
                            {
                                // An assembly built at run time is listed with a blank location,
                                // and a failure reading Location also leaves it blank rather than
                                // ending the list.
                                loadedAssemblies.Append(am.Location);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        loadedAssemblies.Append(Environment.NewLine);
                        loadedAssemblies.Append(Environment.NewLine);
                    }
                }
            }

            return loadedAssemblies.ToString();
        }

        /// <summary>
        /// Appends memory figures in megabytes, each one bytes divided by 1048576 and rounded, so
        /// 157286400 bytes prints as '150 Mb'; when recordAllMemoryStats is false only the managed
        /// heap size is written.
        /// </summary>
        private static void _RecordMemory(StringBuilder builder, bool recordAllMemoryStats)
        {
            // general memory
            builder.Append(Environment.NewLine);
            builder.Append("Allocated Memory: ");
            try
            {
                // GetTotalMemory(false) returns the current estimate without forcing a garbage
                // collection.
                double allocated = GC.GetTotalMemory(false) / 1048576.0;

                allocated = Math.Round(allocated);
                builder.Append(allocated.ToString());
                builder.Append(" Mb");
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            if (recordAllMemoryStats == false)
            {
                return;
            }

            // physical memeory
            NativeMethods.MemoryStatus memoryStatus = new NativeMethods.MemoryStatus();

            // The structure is filled by reference and each field is converted with ToUInt64
            // before dividing.
            NativeMethods.GlobalMemoryStatus(ref memoryStatus);

            builder.Append(Environment.NewLine);
            builder.Append("Available Physical Memory: ");
            try
            {
                double available = memoryStatus.AvailablePhysical.ToUInt64() / 1048576.0;
                available = Math.Round(available);
                builder.Append(available.ToString());
                builder.Append(" Mb");
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            builder.Append(Environment.NewLine);
            builder.Append("Available Virtual Memory: ");
            try
            {
                double available = memoryStatus.AvailableVirtual.ToUInt64() / 1048576.0;
                available = Math.Round(available);
                builder.Append(available.ToString());
                builder.Append(" Mb");
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            builder.Append(Environment.NewLine);
            builder.Append("Total Physical Memory: ");
            try
            {
                double available = memoryStatus.TotalPhysical.ToUInt64() / 1048576.0;
                available = Math.Round(available);
                builder.Append(available.ToString());
                builder.Append(" Mb");
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            builder.Append(Environment.NewLine);
            builder.Append("Total Virtual Memory: ");
            try
            {
                double available = memoryStatus.TotalVirtual.ToUInt64() / 1048576.0;
                available = Math.Round(available);
                builder.Append(available.ToString());
                builder.Append(" Mb");
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }

            builder.Append(Environment.NewLine);
            builder.Append("Percentage of physical memory In use: ");
            try
            {
                // MemoryLoad is already a percentage and is printed without scaling.
                builder.Append(memoryStatus.MemoryLoad.ToString());
                builder.Append(" %");
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }
        }

        /// <summary>
        /// Attempts to preserve the stack trace across re-throws, otherwise the CLR stack trace will only reflect the rethrow line, and not the original call stack.
        /// </summary>
        private static void PreserveStackTrace(System.Exception ex)
        {
            // The runtime method is looked up by name among non-public instance members; GetMethod
            // returns null when the runtime has no such method.
            MethodInfo preserveStackTrace = typeof(System.Exception).GetMethod("InternalPreserveStackTrace",
                BindingFlags.Instance | BindingFlags.NonPublic);

            object objRes = preserveStackTrace.Invoke(ex, null);
        }

        private static void ThrowOutOfMemory(System.Exception ex)
        {
            // Other exception types pass through untouched. An OutOfMemoryException is logged once
            // per exception object, marked in its Data dictionary so that later handlers seeing
            // the same object skip the log, and then rethrown with its stack preserved.
            if (ex is System.OutOfMemoryException)
            {
                if (ex.Data != null)
                {
                    if (!ex.Data.Contains("TalreLio.OutOfMemory.Processed"))
                    {
                        LogOutOfMemoryException(ex);
                        // Only the presence of the key is checked, so a null value is enough to
                        // mark the exception as processed.
                        ex.Data.Add("TalreLio.OutOfMemory.Processed", null);
                    }
                }

                PreserveStackTrace(ex);
                throw ex;
            }
        }

        private static bool NoLoggingAllowed()
        {
            // Returns true only when the property service exists and LogDetails equals 'none'
            // ignoring case, such as 'None' or 'NONE'; a missing service, an empty value or any
            // other setting allows logging. The service is looked up on every call.
            IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

            if (ps != null)
            {
                string detailsType = ps.GetProperty("LogDetails", "basic");

                if (detailsType != null)
                {
                    if (detailsType.Length > 0)
                    {
                        if (String.Compare(detailsType, "none", StringComparison.InvariantCultureIgnoreCase) == 0) return true;
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
