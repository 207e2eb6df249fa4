/*
 * Catches, records and reports exceptions for the host process. AddHandler and
 * InitUnhandledExceptionManager reset the static settings and hook either the WinForms thread
 * event or the AppDomain event, and both hooks feed GenericExceptionHandler; callers can also call
 * the GenericExceptionHandler, LogExceptionHandler and LogHandler entry points directly.
 * GenericExceptionHandler builds a text report of machine details, the exception chain, stack
 * frames and loaded assemblies into shared static fields, appends it to a size-limited log file
 * guarded by a named mutex, and then shows ErrorReportForm or writes to the console. The form
 * later calls BuildUserReport, which reads those same static fields and submits them through the
 * BugReporting web service. Most steps swallow their own failures so reporting raises no second
 * error, while OutOfMemoryException, AccessViolationException and the ThrowExceptionOut mode make
 * the handlers rethrow.
 */
namespace TalreLio.Core.ExceptionHandling
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using ErrorReporting;
    using Microsoft.Win32;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core;
    using TalreLio.Core.com.talrelio.ws;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.References;
    using RemoteLoader = TalreLio.References.RemoteLoader;
    using IVsPackage = Microsoft.VisualStudio.Shell.Interop.IVsPackage;
    using IVsShell = Microsoft.VisualStudio.Shell.Interop.IVsShell;

    /// <summary>
    /// Static-only holder: the private constructor blocks instances, and every setting and the
    /// current report live in static fields, so every thread and caller shares one configuration
    /// and one "latest" report.
    /// </summary>
    public sealed class UnhandledExceptionManager
    {
        /// <summary>
        /// Identifier passed as the first argument of BugReporting.BeginSend in sendReport.
        /// </summary>
        private const string BUG_REPORT_ID = "{00000000-0000-0000-0000-000000000000}";

        /// <summary>
        /// Base size limit for the log file, 10,485,760 bytes; writeLog multiplies it by five when
        /// the LogDetails property is "advanced".
        /// </summary>
        private const long MAXLOGSIZE = 0xa00000L;

        /// <summary>
        /// sendReport reads and encodes the attachment file only when this flag and
        /// _attachmentEnabled are both true; initVariables sets both to false.
        /// </summary>
        private static bool _sendAttachment;

        private static bool _attachmentEnabled;

        private static bool _isConsoleApp;

        private static Assembly _entryAssembly;

        private static bool _dontShowExceptionCheckBoxVisible;

        /// <summary>
        /// Named system mutex, so every process that opens a mutex under this name takes turns
        /// writing the log; it is created unowned, and writeLog and logOutOfMemory wait on it and
        /// release it in finally.
        /// </summary>
        private static Mutex _logMutex = new Mutex(false, "CodeItRight Log Mutex");

        /// <summary>
        /// When true, the exception entry points rethrow the exception they were given instead of
        /// logging it, and LogExceptionHandler(string) throws a new exception carrying the message.
        /// </summary>
        private static bool _throwException = false;

        /// <summary>
        /// initVariables resets this flag and the ones below to these same defaults, so anything
        /// set before AddHandler or InitUnhandledExceptionManager is overwritten by those calls.
        /// </summary>
        private static bool _logToFile = true;

        private static bool _sendReport = true;

        private static bool _logToUI = true;

        private static bool _logExceptionToOutputWindow = false;

        private static bool _ignoreDebugErrors = true;

        /// <summary>
        /// Passed to ErrorReportForm and checked by sendReport; an empty name means no attachment
        /// is sent.
        /// </summary>
        private static string _attachmentFileName = string.Empty;

        /// <summary>
        /// _exceptionMessage and _exceptionDetails hold the most recent report.
        /// GenericExceptionHandler fills them before showDialog reads them, and BuildUserReport
        /// reads _exceptionDetails later, so a second exception handled in between replaces what an
        /// open form will submit.
        /// </summary>
        private static string _exceptionMessage = string.Empty;

        private static string _exceptionDetails = string.Empty;

        /// <summary>
        /// Final text submitted by sendReport; BuildUserReport sets it just before sending.
        /// </summary>
        private static string _reportText = string.Empty;

        private UnhandledExceptionManager()
        {
        }

        /// <summary>
        /// Fills _entryAssembly lazily on first use; formatStackFrame and workStationDetailInfo
        /// read the assembly through this method.
        /// </summary>
        private static Assembly getEntryAssembly()
        {
            if (_entryAssembly == null)
            {
                initEntryAssembly();
            }
            return _entryAssembly;
        }

        private static string getApplicationDirectory()
        {
            // Any failure while reading or checking the configured directory is treated as
            // "missing", so the result is null.
            try
            {
                string applicationDirectory = Constants.ApplicationDirectory;
                if (Directory.Exists(applicationDirectory))
                {
                    return applicationDirectory;
                }
            }
            catch (Exception)
            {
            }
            // A null here makes LogFileName null, which makes writeLog and logOutOfMemory return
            // without writing anything.
            return null;
        }

        public static bool IsConsoleApp
        {
            get
            {
                return _isConsoleApp;
            }
            set
            {
                _isConsoleApp = value;
            }
        }

        /// <summary>
        /// Recomputed on every access, including the directory check. For a short name "App" the
        /// result is "App.log" inside the application directory, or null when that directory does
        /// not exist.
        /// </summary>
        public static string LogFileName
        {
            get
            {
                string applicationDirectory = getApplicationDirectory();
                if (applicationDirectory != null)
                {
                    return Path.Combine(applicationDirectory, Constants.ApplicationShortName + ".log");
                }
                return null;
            }
        }

        /// <summary>
        /// Hiding the checkbox forces _logToUI back to true, so the dialog can be switched off only
        /// while the checkbox is visible.
        /// </summary>
        public static bool DontShowExceptionCheckBoxVisible
        {
            get
            {
                return _dontShowExceptionCheckBoxVisible;
            }
            set
            {
                _dontShowExceptionCheckBoxVisible = value;
                if (!_dontShowExceptionCheckBoxVisible)
                {
                    _logToUI = true;
                }
            }
        }

        public static bool ThrowExceptionOut
        {
            get
            {
                return _throwException;
            }
            set
            {
                _throwException = value;
            }
        }

        /// <summary>
        /// The getter checks in this order: the ShowExceptionToUI property (default true) can veto
        /// first; then the checkbox rule may reset _logToUI to true before it is returned. Example:
        /// ShowExceptionToUI set to false gives false whatever _logToUI holds.
        /// </summary>
        public static bool IsLogToUI
        {
            get
            {
                PropertyService propertyService = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
                if (propertyService != null)
                {
                    if (!propertyService.GetProperty("ShowExceptionToUI", true))
                    {
                        return false;
                    }
                    propertyService = null;
                }
                if (!_dontShowExceptionCheckBoxVisible)
                {
                    _logToUI = true;
                }
                return _logToUI;
            }
            set
            {
                _logToUI = value;
            }
        }

        public static bool IsLogToOutputWindow
        {
            get
            {
                return _logExceptionToOutputWindow;
            }
            set
            {
                _logExceptionToOutputWindow = value;
            }
        }

        /// <summary>
        /// Forwards in GUI mode, so the dialog rather than the console is used for output.
        /// </summary>
        public static void AddHandler()
        {
            AddHandler(false);
        }

        public static void AddHandler(bool blnConsoleApp)
        {
            // Settings are reset first, so the debugger check below always sees _ignoreDebugErrors
            // as true.
            initVariables();
            // With a debugger attached nothing is hooked, so exceptions reach the debugger
            // instead; _isConsoleApp also keeps its previous value in that case.
            if (_ignoreDebugErrors)
            {
                if (Debugger.IsAttached)
                {
                    return;
                }
            }
            initEntryAssembly();
            // Removing before adding keeps a single subscription even when AddHandler runs more
            // than once.
            Application.ThreadException -= new ThreadExceptionEventHandler(onThreadException);
            Application.ThreadException += new ThreadExceptionEventHandler(onThreadException);
            // CatchException sends exceptions from WinForms message loops to ThreadException
            // instead of the default WinForms error dialog; WinForms rejects this mode change once
            // windows exist, so the call has to come early.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            _isConsoleApp = blnConsoleApp;
        }

        /// <summary>
        /// Start of a program without a message loop: the defaults are set and exceptions that
        /// escape every thread are logged.
        /// </summary>
        public static void InitUnhandledExceptionManager()
        {
            // Unlike AddHandler, this method does no debugger check, so the AppDomain event is
            // hooked even while debugging.
            initVariables();
            initEntryAssembly();
            // The same remove-then-add pattern keeps one subscription across repeated calls.
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(onUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(onUnhandledException);
        }

        /// <summary>
        /// Undoes only the ThreadException subscription; the AppDomain handler added by
        /// InitUnhandledExceptionManager stays attached.
        /// </summary>
        public static void RemoveHandler()
        {
            Application.ThreadException -= new ThreadExceptionEventHandler(onThreadException);
        }

        public static void KillApp()
        {
            // Kill ends the process at once, without running normal shutdown code.
            Process.GetCurrentProcess().Kill();
            Application.Exit();
        }

        /// <summary>
        /// Called with the form after the user confirms. Non-empty comments go first under a "User
        /// Comments:" heading, followed by the stored _exceptionDetails. Every path that returns
        /// gives true; send failures other than WebException pass up to the caller.
        /// </summary>
        internal static bool BuildUserReport(ErrorReportForm form, string userComments)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (userComments.Length > 0)
            {
                stringBuilder.Append(Environment.NewLine);
                stringBuilder.Append("User Comments:").Append(Environment.NewLine);
                stringBuilder.Append(userComments).Append(Environment.NewLine).Append(Environment.NewLine);
            }
            stringBuilder.Append(_exceptionDetails);
            _reportText = stringBuilder.ToString();
            if (_sendReport)
            {
                // sendReport blocks in a polling loop, so the wait cursor covers the whole
                // submission.
                Cursor.Current = Cursors.WaitCursor;
                sendReport(form);
                Cursor.Current = Cursors.Default;
            }
            return true;
        }

        /// <summary>
        /// Main reporting path. Gates run in order (out-of-memory, access violation,
        /// ThrowExceptionOut, LogDetails "none", an OnValidate target); then the message and
        /// details are built into the shared fields, written to the log, and shown in the dialog or
        /// on the console.
        /// </summary>
        public static void GenericExceptionHandler(string userComments, Exception exception)
        {
            // An OutOfMemoryException is logged briefly and rethrown here, before any report
            // building that would need more memory.
            handleOutOfMemory(exception);
            // Access violations are rethrown whatever the settings are.
            if (exception is AccessViolationException)
            {
                throw exception;
            }
            if (_throwException)
            {
                throw exception;
            }
            // LogDetails set to "none" skips everything below, including the dialog.
            if (!isLogDetailsCurrentlyEnabled())
            {
                return;
            }
            if (exception != null)
            {
                // Exceptions raised in a method named OnValidate are dropped silently; reading
                // TargetSite can itself throw, which is why this check is wrapped in a try.
                try
                {
                    if (exception.TargetSite != null)
                    {
                        if (exception.TargetSite.Name != null)
                        {
                            if (exception.TargetSite.Name.Trim() == "OnValidate")
                            {
                                return;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                string first = exception.GetType().Name;
                _exceptionMessage = exception.Message;
                // ParserException messages are cut before " FileName". Example: "Bad token
                // FileName x.cs" becomes "Bad token"; an index of 0 or -1 leaves the message
                // unchanged.
                if (first == "ParserException")
                {
                    if (_exceptionMessage.IndexOf(" FileName") > 0)
                    {
                        _exceptionMessage = _exceptionMessage.Substring(0, _exceptionMessage.IndexOf(" FileName"));
                    }
                }
                // Short text passed as the first argument of ErrorReportForm. Example: an
                // InvalidOperationException with message "Oops" from source "Core" gives
                // "InvalidOperationException: Oops occured in Core."
                _exceptionMessage = exception.GetType().Name + ": " + _exceptionMessage + " occured in " + exception.Source + ".";
                try
                {
                    // Passing true lists every loaded assembly, not only the product's own.
                    _exceptionDetails = BuildExceptionReport(userComments, exception);
                    _exceptionDetails += LoadedAssembliesToString(true);
                }
                catch (FileLoadException e)
                {
                    // If building the report fails to load an assembly, the details fall back to
                    // that failure's message, fusion log and stack trace, plus its inner
                    // exception's message and trace when there is one.
                    string text = string.Empty;
                    if (e.FusionLog != null)
                    {
                        text = e.FusionLog;
                    }
                    string str = string.Empty;
                    if (e.InnerException != null)
                    {
                        str = "Inner Exception: " + e.InnerException.Message + Environment.NewLine + "Call Stack: " + e.InnerException.StackTrace;
                    }
                    _exceptionDetails = "FileLoadException '" + e.Message + "' while generating exception string: " + Environment.NewLine;
                    if (text.Length > 0)
                    {
                        _exceptionDetails = _exceptionDetails + "FusionLog: " + text + Environment.NewLine;
                    }
                    _exceptionDetails = _exceptionDetails + "Call Stack: " + e.StackTrace + Environment.NewLine;
                    if (str.Length > 0)
                    {
                        _exceptionDetails = _exceptionDetails + Environment.NewLine + str + Environment.NewLine;
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure leaves a one-line description as the whole details text.
                    _exceptionDetails = "Error '" + ex.Message + "' while generating exception string";
                }
                if (!_isConsoleApp)
                {
                    Cursor.Current = Cursors.WaitCursor;
                }
                try
                {
                    // A logging failure is swallowed so the dialog or console output still
                    // happens.
                    if (_logToFile)
                    {
                        writeLog(_exceptionDetails);
                    }
                }
                catch (Exception)
                {
                }
                // These three exception types are written only to the log, with no dialog and no
                // console output.
                if (exception is COMException || exception is ObjectDisposedException || exception is MissingMethodException)
                {
                    return;
                }
                if (!_isConsoleApp)
                {
                    Cursor.Current = Cursors.Default;
                    // IsLogToUI is evaluated here at call time, so changing the ShowExceptionToUI
                    // property turns the dialog off without a restart.
                    if (IsLogToUI)
                    {
                        showDialog();
                        return;
                    }
                }
                else
                {
                    // In console mode the full details go to standard output in place of the
                    // dialog.
                    Console.WriteLine(_exceptionDetails);
                }
            }
        }

        /// <summary>
        /// Applies the out-of-memory and ThrowExceptionOut gates early, then forwards with empty
        /// user comments.
        /// </summary>
        public static void GenericExceptionHandler(Exception exception)
        {
            handleOutOfMemory(exception);
            if (_throwException)
            {
                throw exception;
            }
            GenericExceptionHandler(string.Empty, exception);
        }

        /// <summary>
        /// Reports a plain message instead of an exception, using the "Parser exception" form of
        /// BuildExceptionReport, then logs and shows it the same way; this overload does not check
        /// _throwException.
        /// </summary>
        public static void GenericExceptionHandler(string message)
        {
            if (!isLogDetailsCurrentlyEnabled())
            {
                return;
            }
            _exceptionMessage = message;
            _exceptionDetails = BuildExceptionReport(message);
            _exceptionDetails = _exceptionDetails + LoadedAssembliesToString(true);
            if (!_isConsoleApp)
            {
                Cursor.Current = Cursors.WaitCursor;
            }
            try
            {
                if (_logToFile)
                {
                    writeLog(_exceptionDetails);
                }
            }
            catch (Exception)
            {
            }
            if (!_isConsoleApp)
            {
                Cursor.Current = Cursors.Default;
                if (IsLogToUI)
                {
                    showDialog();
                    return;
                }
            }
            else
            {
                Console.WriteLine(_exceptionDetails);
            }
        }

        /// <summary>
        /// Writes a short fixed entry holding only the stack trace and skips the full report; there
        /// is no size check or log rotation here, unlike writeLog.
        /// </summary>
        private static void logOutOfMemory(Exception ex)
        {
            if (LogFileName == null)
            {
                return;
            }
            try
            {
                // The release in finally pairs with this wait, so the mutex is freed even when a
                // file operation throws.
                _logMutex.WaitOne();
                if (File.Exists(LogFileName))
                {
                    // The read-only attribute is cleared so that opening the file for writing does
                    // not fail.
                    if ((File.GetAttributes(LogFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(LogFileName, File.GetAttributes(LogFileName) & ~FileAttributes.ReadOnly);
                    }
                }
                try
                {
                    FileMode mode = File.Exists(LogFileName) ? FileMode.Append : FileMode.Create;
                    // FileShare.Write lets other writers open the file at the same time; the mutex
                    // is what puts them in order.
                    FileStream fileStream = new FileStream(LogFileName, mode, FileAccess.Write, FileShare.Write);
                    try
                    {
                        StreamWriter streamWriter = new StreamWriter(fileStream);
                        try
                        {
                            streamWriter.Write("Log Message (");
                            streamWriter.Write(DateTime.Now);
                            streamWriter.Write(") : ");
                            streamWriter.Write("*********** System.OutOfMemoryException ***********");
                            streamWriter.Write(Environment.NewLine);
                            streamWriter.WriteLine("Exception Stack Trace: " + ex.StackTrace);
                            streamWriter.WriteLine();
                            streamWriter.Close();
                        }
                        finally
                        {
                            if (streamWriter != null)
                            {
                                ((IDisposable)streamWriter).Dispose();
                            }
                        }
                    }
                    finally
                    {
                        if (fileStream != null)
                        {
                            ((IDisposable)fileStream).Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _logMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// For an OutOfMemoryException this logs once per exception object, using a marker key in
        /// Data, so a caller that catches the rethrown exception and passes it in again does not
        /// cause a second entry. It then rethrows. Other exceptions pass through untouched.
        /// </summary>
        private static void handleOutOfMemory(Exception ex)
        {
            if (ex is OutOfMemoryException)
            {
                if (ex.Data != null)
                {
                    if (!ex.Data.Contains("TalreLio.OutOfMemory.Processed"))
                    {
                        logOutOfMemory(ex);
                        ex.Data.Add("TalreLio.OutOfMemory.Processed", null);
                    }
                }
                // Captures the current trace first, because throw ex would otherwise reset the
                // stack trace to this method.
                preserveStackTrace(ex);
                throw ex;
            }
        }

        /// <summary>
        /// A ThreadAbortException is ignored completely; otherwise the same gates as the
        /// two-argument overload apply before forwarding with empty comments.
        /// </summary>
        public static void LogExceptionHandler(Exception exception)
        {
            if (exception is ThreadAbortException)
            {
                return;
            }
            if (!isLogDetailsCurrentlyEnabled())
            {
                return;
            }
            handleOutOfMemory(exception);
            if (_throwException)
            {
                throw exception;
            }
            LogExceptionHandler(string.Empty, exception);
        }

        /// <summary>
        /// Log-only variant. It builds the same report as GenericExceptionHandler but uses locals
        /// instead of the shared static fields, leaves the cursor and the dialog alone, and omits
        /// the loaded-assembly list.
        /// </summary>
        public static void LogExceptionHandler(string userComments, Exception exception)
        {
            handleOutOfMemory(exception);
            if (_throwException)
            {
                throw exception;
            }
            if (!isLogDetailsCurrentlyEnabled())
            {
                return;
            }
            string text = string.Empty;
            string text2 = string.Empty;
            if (exception != null)
            {
                string typeName = exception.GetType().Name;
                text = exception.Message;
                if (typeName == "ParserException")
                {
                    if (text.IndexOf(" FileName") > 0)
                    {
                        text = text.Substring(0, text.IndexOf(" FileName"));
                    }
                }
                text = exception.GetType().Name + ": " + text + " occured in " + exception.Source + ".";
                try
                {
                    text2 = BuildExceptionReport(userComments, exception);
                }
                catch (FileLoadException e)
                {
                    string text3 = string.Empty;
                    if (e.FusionLog != null)
                    {
                        text3 = e.FusionLog;
                    }
                    string str = string.Empty;
                    if (e.InnerException != null)
                    {
                        str = "Inner Exception: " + e.InnerException.Message + Environment.NewLine + "Call Stack: " + e.InnerException.StackTrace;
                    }
                    text2 = "FileLoadException '" + e.Message + "' while generating exception string: " + Environment.NewLine;
                    if (text3.Length > 0)
                    {
                        text2 = text2 + "FusionLog: " + text3 + Environment.NewLine;
                    }
                    text2 = text2 + "Call Stack: " + e.StackTrace + Environment.NewLine;
                    if (str.Length > 0)
                    {
                        text2 = text2 + Environment.NewLine + str + Environment.NewLine;
                    }
                }
                catch (Exception ex)
                {
                    text2 = "Error '" + ex.Message + "' while generating exception string";
                }
                try
                {
                    if (_logToFile)
                    {
                        writeLog(text2);
                    }
                }
                catch (Exception)
                {
                }
                // For a WebException, the server's response body, if there is one, is read and
                // logged as a separate LogHandler entry; a null or empty body writes nothing, and
                // failures while reading it are ignored.
                if (exception is WebException)
                {
                    try
                    {
                        string text4 = string.Empty;
                        WebResponse response = ((WebException)exception).Response;
                        if (response != null)
                        {
                            Stream responseStream = response.GetResponseStream();
                            try
                            {
                                StreamReader streamReader = new StreamReader(responseStream);
                                try
                                {
                                    text4 = streamReader.ReadToEnd();
                                }
                                finally
                                {
                                    if (streamReader != null)
                                    {
                                        ((IDisposable)streamReader).Dispose();
                                    }
                                }
                            }
                            finally
                            {
                                if (responseStream != null)
                                {
                                    ((IDisposable)responseStream).Dispose();
                                }
                            }
                        }
                        if (text4 != null)
                        {
                            if (text4.Length > 0)
                            {
                                LogHandler(text4);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Logs a plain message. When ThrowExceptionOut is set, it instead throws an
        /// ExecutionEngineException carrying the message. The report also goes to the output window
        /// when IsLogToOutputWindow is true.
        /// </summary>
        public static void LogExceptionHandler(string message)
        {
            if (_throwException)
            {
                throw new ExecutionEngineException(message);
            }
            if (!isLogDetailsCurrentlyEnabled())
            {
                return;
            }
            string text = BuildExceptionReport(message);
            try
            {
                if (_logToFile)
                {
                    writeLog(text);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                if (_logExceptionToOutputWindow)
                {
                    writeToOutputWindow(text);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses normal logging, so the LogDetails property decides the size limit and whether a
        /// backup is made.
        /// </summary>
        public static void LogHandler(string message)
        {
            LogHandler(message, false);
        }

        /// <summary>
        /// Prefixes the local time, for example "Log Message (&lt;time&gt;) : disk full".
        /// useBasicLogging makes writeLog use the base size limit and skip backups whatever
        /// LogDetails says.
        /// </summary>
        public static void LogHandler(string message, bool useBasicLogging)
        {
            if (!isLogDetailsCurrentlyEnabled())
            {
                return;
            }
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Log Message (");
            stringBuilder.Append(DateTime.Now);
            stringBuilder.Append(") : ");
            stringBuilder.Append(message);
            string logdata = stringBuilder.ToString();
            try
            {
                if (_logToFile)
                {
                    writeLog(logdata, useBasicLogging);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends the message and a newline to the given file. It bypasses the mutex, the size
        /// limit and the time prefix, and ignores every failure, including a bad path.
        /// </summary>
        public static void LogHandler(string message, string fileName)
        {
            if (!isLogDetailsCurrentlyEnabled())
            {
                return;
            }
            try
            {
                StreamWriter streamWriter = new StreamWriter(fileName, true);
                try
                {
                    streamWriter.Write(message);
                    streamWriter.Write(Environment.NewLine);
                    streamWriter.Flush();
                }
                finally
                {
                    if (streamWriter != null)
                    {
                        ((IDisposable)streamWriter).Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When the process has no managed entry assembly, GetEntryAssembly returns null and the
        /// calling method's assembly is stored instead.
        /// </summary>
        private static void initEntryAssembly()
        {
            if (Assembly.GetEntryAssembly() == null)
            {
                _entryAssembly = Assembly.GetCallingAssembly();
                return;
            }
            _entryAssembly = Assembly.GetEntryAssembly();
        }

        /// <summary>
        /// Restores the default flags; both public setup methods call it first.
        /// </summary>
        private static void initVariables()
        {
            _sendReport = true;
            _sendAttachment = false;
            _attachmentEnabled = false;
            _logToFile = true;
            _logToUI = true;
            _logExceptionToOutputWindow = false;
            _ignoreDebugErrors = true;
        }

        private static void onThreadException(object sender, ThreadExceptionEventArgs ex)
        {
            // WinForms thread exceptions go straight into the full reporting path.
            GenericExceptionHandler(ex.Exception);
        }

        private static void onUnhandledException(object sender, UnhandledExceptionEventArgs ex)
        {
            // ExceptionObject is cast to Exception before entering the full reporting path.
            GenericExceptionHandler((Exception)ex.ExceptionObject);
        }

        /// <summary>
        /// DateTime.MaxValue marks a failed lookup, for example an assembly that has no file
        /// location.
        /// </summary>
        private static DateTime getFileDate(Assembly asm)
        {
            try
            {
                return File.GetLastWriteTime(asm.Location);
            }
            catch (Exception)
            {
                return DateTime.MaxValue;
            }
        }

        private static DateTime getAssemblyBuildDate(Assembly c)
        {
            return getAssemblyBuildDate(c, false);
        }

        /// <summary>
        /// When fromFileDate is true, returns the file's last write time; otherwise derives the
        /// date from the version numbers and falls back to the file time when the result looks
        /// implausible.
        /// </summary>
        private static DateTime getAssemblyBuildDate(Assembly c, bool fromFileDate)
        {
            Version version = c.GetName().Version;
            DateTime result;
            if (fromFileDate)
            {
                result = getFileDate(c);
            }
            else
            {
                // Derivation follows the automatic version scheme: Build counts days from this
                // base and Revision counts two-second units since midnight. Example: Build 1000
                // and Revision 3600 give the base plus 1000 days plus 7200 seconds, which is 02:00
                // on that day.
                DateTime dateTime = DateTime.Parse("01/01/2000", CultureInfo.InvariantCulture);
                dateTime = dateTime.AddDays(version.Build);
                result = dateTime.AddSeconds((version.Revision * 2));
                DateTime now = DateTime.Now;
                TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
                dateTime = DateTime.Now;
                // One hour is added when the current time, not the build time, falls within
                // daylight saving.
                if (TimeZone.IsDaylightSavingTime(now, currentTimeZone.GetDaylightChanges(dateTime.Year)))
                {
                    result = result.AddHours(1.0);
                }
                // Falls back to the file's write time when the derived date lies in the future,
                // Build is under 730, or Revision is 0; those values are treated as not coming
                // from the automatic scheme.
                if (result > DateTime.Now || version.Build < 730 || version.Revision == 0)
                {
                    result = getFileDate(c);
                }
            }
            return result;
        }

        private static string formatStackFrame(StackFrame s)
        {
            if (s == null)
            {
                return string.Empty;
            }
            MemberInfo method = s.GetMethod();
            ParameterInfo[] array = null;
            try
            {
                // Parameter types can live in assemblies that fail to load; those failures leave
                // out the parameter list instead of losing the whole frame.
                array = s.GetMethod().GetParameters();
            }
            catch (FileNotFoundException)
            {
            }
            catch (TypeLoadException)
            {
            }
            catch (SecurityException)
            {
            }
            catch (FileLoadException)
            {
            }
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(" ");
            try
            {
                // If reading the namespace throws, it is left out and the line starts with the
                // dot.
                stringBuilder.Append(method.DeclaringType.Namespace);
            }
            catch (Exception)
            {
            }
            stringBuilder.Append(".");
            stringBuilder.Append(method.DeclaringType.Name);
            stringBuilder.Append(".");
            stringBuilder.Append(method.Name);
            stringBuilder.Append("(");
            int num = 0;
            if (array != null)
            {
                foreach (ParameterInfo parameterInfo in array)
                {
                    num++;
                    if (num > 1)
                    {
                        stringBuilder.Append(", ");
                    }
                    stringBuilder.Append(parameterInfo.Name);
                    stringBuilder.Append(" As ");
                    stringBuilder.Append(parameterInfo.ParameterType.Name);
                }
            }
            stringBuilder.Append(")");
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append(" ");
            // Without file information, typically when no symbols are available, the line shows
            // the entry assembly's file name and the native offset padded to five digits, so 42
            // becomes "00042".
            if (s.GetFileName() == null || s.GetFileName().Length == 0)
            {
                stringBuilder.Append(Path.GetFileName(getEntryAssembly().CodeBase));
                stringBuilder.Append(": N ");
                stringBuilder.Append(string.Format(CultureInfo.CurrentCulture, "{0:#00000}", new object[] { s.GetNativeOffset() }));
            }
            else
            {
                stringBuilder.Append(Path.GetFileName(s.GetFileName()));
                stringBuilder.Append(": line ");
                stringBuilder.Append(string.Format(CultureInfo.CurrentCulture, "{0:#0000}", new object[] { s.GetFileLineNumber() }));
                stringBuilder.Append(", col ");
                stringBuilder.Append(string.Format(CultureInfo.CurrentCulture, "{0:#00}", new object[] { s.GetFileColumnNumber() }));
                // An IL offset of -1 means unknown, and the IL part is then left out.
                if (s.GetILOffset() != -1)
                {
                    stringBuilder.Append(", IL ");
                    stringBuilder.Append(string.Format(CultureInfo.CurrentCulture, "{0:#0000}", new object[] { s.GetILOffset() }));
                }
            }
            stringBuilder.Append(Environment.NewLine);
            return stringBuilder.ToString();
        }

        private static string formatStackTrace(StackTrace t)
        {
            return formatStackTrace(t, string.Empty);
        }

        /// <summary>
        /// A frame is kept unless ignoreNamespace is non-empty and the frame's declaring type name,
        /// not its namespace, contains it; frames without a method are kept. Each frame is
        /// formatted in its own try, so a frame that fails to format is dropped and the rest still
        /// print.
        /// </summary>
        private static string formatStackTrace(StackTrace t, string ignoreNamespace)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("---- Stack Trace ----");
            stringBuilder.Append(Environment.NewLine);
            if (t != null)
            {
                for (int i = 0; i <= t.FrameCount - 1; i++)
                {
                    StackFrame frame = t.GetFrame(i);
                    if (frame != null)
                    {
                        MemberInfo method = frame.GetMethod();
                        if (ignoreNamespace.Length <= 0 || (method == null || method.DeclaringType.Name.IndexOf(ignoreNamespace) <= -1))
                        {
                            try
                            {
                                stringBuilder.Append(formatStackFrame(frame));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            return stringBuilder.ToString();
        }

        private static string formatStackTrace(Exception ex)
        {
            // Passing true asks for file, line and column data wherever symbols are available.
            return formatStackTrace(new StackTrace(ex, true));
        }

        private static string formatStackTrace()
        {
            // Trace of the current thread; with "ExceptionManager" as the filter, frames from any
            // type whose name contains it, such as this class, are dropped.
            return formatStackTrace(new StackTrace(true), "ExceptionManager");
        }

        /// <summary>
        /// Builds the details argument for ErrorReportForm: a heading line followed by the stored
        /// _exceptionDetails.
        /// </summary>
        private static string buildDetailsText()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Detailed error information follows:");
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append(_exceptionDetails);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reads a property by name through late binding on the runtime type of instance. Returns
        /// null when instance is null or the read fails; a failure is also logged through
        /// LogHandler.
        /// </summary>
        public static object GetProperty(string propertyName, object instance, params object[] parameters)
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
                        LogHandler("Cannot get property \"" + propertyName + "\" due to exception: " + ex.Message);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Console mode returns at once. The package check can suppress the dialog; otherwise the
        /// form is shown modally and disposed whatever happens.
        /// </summary>
        private static void showDialog()
        {
            if (_isConsoleApp)
            {
                return;
            }
            try
            {
                // When the IDE shell reports the package with this GUID as loaded (a zero result
                // with a non-null object) and its Loaded property is false, no dialog is shown. If
                // GetProperty returns null, the bool cast throws and the catch lets the dialog go
                // ahead.
                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null)
                {
                    IVsShell vsShell = (IVsShell)packageService.GetService(typeof(IVsShell));
                    if (vsShell != null)
                    {
                        IVsPackage vsPackage = null;
                        Guid packageGuid = new Guid("{f646ea44-feb2-4168-802a-80c9b64bb8bb}");
                        if (vsShell.IsPackageLoaded(ref packageGuid, out vsPackage) == 0 && vsPackage != null)
                        {
                            if (!(bool)GetProperty("Loaded", vsPackage, null))
                            {
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // The form receives the short message, the detailed text and the attachment name.
            ErrorReportForm form = new ErrorReportForm(_exceptionMessage, buildDetailsText(), _attachmentFileName);
            try
            {
                WinWrapper winWrapper = null;
                try
                {
                    // When the add-in service exposes an application object, a WinWrapper holding
                    // it becomes the dialog owner and the dialog centers on it; otherwise the
                    // owner is null and the dialog centers on the screen.
                    IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    if (ambienceAddInService != null)
                    {
                        if (ambienceAddInService.ApplicationObject != null)
                        {
                            winWrapper = new WinWrapper();
                            winWrapper.applicationObject = ambienceAddInService.ApplicationObject;
                        }
                    }
                }
                catch
                {
                }
                if (winWrapper != null)
                {
                    form.StartPosition = FormStartPosition.CenterParent;
                }
                else
                {
                    form.StartPosition = FormStartPosition.CenterScreen;
                }
                try
                {
                    // Modal: this call returns only after the form closes, by which time
                    // BuildUserReport may already have run.
                    form.ShowDialog(winWrapper);
                    return;
                }
                catch (Win32Exception)
                {
                    // A Win32Exception while showing the form is ignored; the finally block still
                    // disposes the form.
                    return;
                }
            }
            finally
            {
                if (form != null)
                {
                    form.Dispose();
                }
            }
        }

        /// <summary>
        /// Uses normal logging, so the LogDetails property decides the size limit and backups.
        /// </summary>
        private static void writeLog(string message)
        {
            writeLog(message, false);
        }

        /// <summary>
        /// Adds one output-window row holding the text from the "Exception Source: Parser
        /// exception" marker up to, but not including, "Stack Trace :". Nothing is added when the
        /// service is missing, either marker is absent, or the second marker does not come after
        /// the first. Example: "x Exception Source: Parser exception abc Stack Trace : y" adds
        /// "Exception Source: Parser exception abc ".
        /// </summary>
        private static void writeToOutputWindow(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                OutputViewService outputViewService = ServiceManager.Services.GetService(typeof(OutputViewService)) as OutputViewService;
                if (outputViewService != null)
                {
                    int start = message.IndexOf("Exception Source: Parser exception");
                    if (start >= 0)
                    {
                        int end = message.IndexOf("Stack Trace :", start);
                        if (end > start)
                        {
                            outputViewService.AddRow(message.Substring(start, end - start));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends a message under the mutex, first rotating the log if it has grown past its
        /// limit. Every failure is swallowed, and the mutex is released in finally.
        /// </summary>
        private static void writeLog(string message, bool useBasicLogging)
        {
            if (LogFileName == null)
            {
                return;
            }
            try
            {
                _logMutex.WaitOne();
                if (File.Exists(LogFileName))
                {
                    if ((File.GetAttributes(LogFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(LogFileName, File.GetAttributes(LogFileName) & ~FileAttributes.ReadOnly);
                    }
                    FileInfo fileInfo = new FileInfo(LogFileName);
                    // LogDetails "advanced", in any letter case, raises the limit fivefold to
                    // 52,428,800 bytes; useBasicLogging or a missing property service keeps the
                    // 10,485,760-byte base.
                    long maxSize = MAXLOGSIZE;
                    string logDetails = "basic";
                    IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                    if (!useBasicLogging && propertyService != null)
                    {
                        logDetails = propertyService.GetProperty("LogDetails", "basic");
                        if (logDetails != null)
                        {
                            if (logDetails.Length > 0)
                            {
                                logDetails = logDetails.ToLower();
                            }
                        }
                    }
                    if (logDetails == "advanced")
                    {
                        maxSize *= 5L;
                    }
                    // When the file is over the limit, advanced mode first copies it to
                    // "<name>_<yyyy-MM-dd.HH-mm-ss.ffff><ext>" in the same folder. Example: a
                    // 11,000,000-byte log in basic mode is simply deleted and this message starts
                    // a new file. The deletion happens only when a property service exists.
                    if (fileInfo.Length > maxSize)
                    {
                        if (logDetails == "advanced")
                        {
                            string backupName = Path.GetFileNameWithoutExtension(LogFileName);
                            DateTime now = DateTime.Now;
                            backupName = backupName + "_" + now.ToString("yyyy-MM-dd.HH-mm-ss.ffff") + Path.GetExtension(LogFileName);
                            backupName = Path.Combine(Path.GetDirectoryName(LogFileName), backupName);
                            File.Copy(LogFileName, backupName);
                        }
                        if (propertyService != null)
                        {
                            File.Delete(LogFileName);
                        }
                    }
                }
                try
                {
                    // Create is chosen when the deletion above has just removed the file, and
                    // Append otherwise.
                    FileMode mode = File.Exists(LogFileName) ? FileMode.Append : FileMode.Create;
                    FileStream fileStream = new FileStream(LogFileName, mode, FileAccess.Write, FileShare.Write);
                    try
                    {
                        StreamWriter streamWriter = new StreamWriter(fileStream);
                        try
                        {
                            streamWriter.Write(message);
                            streamWriter.WriteLine();
                        }
                        finally
                        {
                            if (streamWriter != null)
                            {
                                ((IDisposable)streamWriter).Dispose();
                            }
                        }
                    }
                    finally
                    {
                        if (fileStream != null)
                        {
                            ((IDisposable)fileStream).Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _logMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Sends _reportText, with the optional Base64 attachment and the sender address from the
        /// SendErrorReportEmailFrom property, asynchronously, while keeping the form responsive and
        /// cancellable.
        /// </summary>
        private static void sendReport(ErrorReportForm form)
        {
            string attachment = string.Empty;
            if (_sendAttachment)
            {
                if (_attachmentEnabled)
                {
                    if (_attachmentFileName.Length > 0)
                    {
                        if (File.Exists(_attachmentFileName))
                        {
                            attachment = readFileAsBase64(_attachmentFileName);
                        }
                    }
                }
            }
            string emailFrom = string.Empty;
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (propertyService != null)
            {
                emailFrom = propertyService.GetProperty("SendErrorReportEmailFrom", string.Empty);
            }
            try
            {
                // IsSubmitting is set back to false on success, on cancel and on a WebException;
                // other exceptions leave it true and pass up.
                form.IsSubmitting = true;
                BugReporting bugReporting = new BugReporting();
                bugReporting.Proxy = ProxyHelper.GetProxy();
                IAsyncResult result = bugReporting.BeginSend(BUG_REPORT_ID, emailFrom, Constants.ApplicationName, _reportText, attachment, null, null);
                // Polls the asynchronous send and pumps window messages so the form repaints and
                // its cancel action can set CancelRequested; cancelling closes the form without
                // calling EndSend.
                while (!result.IsCompleted)
                {
                    Application.DoEvents();
                    if (form.CancelRequested)
                    {
                        form.IsSubmitting = false;
                        form.DialogResult = DialogResult.Cancel;
                        form.Close();
                        return;
                    }
                }
                // EndSend raises any error from the send itself; a WebException closes the form as
                // a cancel.
                bugReporting.EndSend(result);
                form.IsSubmitting = false;
            }
            catch (WebException)
            {
                form.IsSubmitting = false;
                form.DialogResult = DialogResult.Cancel;
                form.Close();
            }
        }

        /// <summary>
        /// Base64-encodes the whole file in 75-byte reads and concatenates the pieces. Because 75
        /// is a multiple of 3, a full 75-byte chunk encodes to exactly 100 characters with no
        /// padding, while a final 5-byte chunk becomes 8 characters ending in "=".
        /// </summary>
        private static string readFileAsBase64(string filename)
        {
            StringBuilder stringBuilder = new StringBuilder();
            FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            try
            {
                byte[] array = new byte[75];
                int num = fileStream.Read(array, 0, 75);
                while (num > 0)
                {
                    stringBuilder.Append(Convert.ToBase64String(array, 0, num));
                    num = fileStream.Read(array, 0, 75);
                }
                fileStream.Close();
            }
            finally
            {
                if (fileStream != null)
                {
                    ((IDisposable)fileStream).Dispose();
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Lists the built-in Windows roles of the current user in fixed order, for example "
        /// Administrator; User;", or an empty string on failure. Setting the principal policy
        /// changes it for the whole AppDomain.
        /// </summary>
        private static string getUserRoles()
        {
            string text = string.Empty;
            try
            {
                AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                WindowsIdentity current = WindowsIdentity.GetCurrent();
                if (current != null)
                {
                    WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
                    if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
                    {
                        text += " Administrator;";
                    }
                    if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Guest))
                    {
                        text += " Guest;";
                    }
                    if (windowsPrincipal.IsInRole(WindowsBuiltInRole.PowerUser))
                    {
                        text += " PowerUser;";
                    }
                    if (windowsPrincipal.IsInRole(WindowsBuiltInRole.User))
                    {
                        text += " User;";
                    }
                }
            }
            catch (Exception)
            {
            }
            return text;
        }

        /// <summary>
        /// Builds the machine and application block placed at the top of each report. Each item is
        /// wrapped so that a failure shows its message in place of the value; envVars controls
        /// whether detailed memory figures are included.
        /// </summary>
        private static string workStationDetailInfo(bool envVars)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Date and Time: ");
            stringBuilder.Append(DateTime.Now);
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("IP Address: {0}");
            stringBuilder.Append(Environment.NewLine);
            OperatingSystem oSVersion = Environment.OSVersion;
            Version version = oSVersion.Version;
            stringBuilder.Append("OS Platform: ");
            try
            {
                stringBuilder.Append(Enum.GetName(typeof(PlatformID), oSVersion.Platform));
            }
            catch (Exception)
            {
            }
            stringBuilder.Append(Environment.NewLine);
            bool flag = false;
            stringBuilder.Append("Processor: ");
            try
            {
                // The processor architecture is read from the machine environment key in the
                // registry; when the key or the value is missing, or reading fails, the process
                // environment variable is used instead.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment", false);
                if (registryKey != null)
                {
                    object value = registryKey.GetValue("PROCESSOR_ARCHITECTURE");
                    if (value != null)
                    {
                        stringBuilder.Append((string)value);
                        flag = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (!flag)
            {
                try
                {
                    stringBuilder.Append(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"));
                }
                catch (Exception)
                {
                }
            }
            stringBuilder.Append(Environment.NewLine);
            if (version != null)
            {
                stringBuilder.Append("OS version: ");
                stringBuilder.Append(version.ToString());
                stringBuilder.Append(Environment.NewLine);
            }
            stringBuilder.Append("Current user role: ");
            stringBuilder.Append(getUserRoles());
            stringBuilder.Append(Environment.NewLine);
            // Passes envVars on as detailedInfo; every caller shown here passes true.
            allocatedMemoryInfo(stringBuilder, envVars);
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append(Environment.NewLine);
            try
            {
                stringBuilder.AppendFormat("NET Framework version: {0}", Environment.Version.ToString());
            }
            catch (Exception ex)
            {
                stringBuilder.Append(ex.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            try
            {
                // Adds the IDE version when the add-in service exposes an application object.
                envVarString(stringBuilder);
            }
            catch (Exception)
            {
            }
            stringBuilder.Append(Environment.NewLine);
            try
            {
                stringBuilder.AppendFormat("Visual Studio file: {0}", Application.ExecutablePath);
            }
            catch (Exception ex2)
            {
                stringBuilder.Append(ex2.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            try
            {
                stringBuilder.AppendFormat("Visual Studio file version: {0}", Application.ProductVersion);
            }
            catch (Exception ex3)
            {
                stringBuilder.Append(ex3.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Application Domain: ");
            try
            {
                stringBuilder.Append(AppDomain.CurrentDomain.FriendlyName);
            }
            catch (Exception ex4)
            {
                stringBuilder.Append(ex4.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Product Version: ");
            // The version of this package file, as returned by RemoteLoader, is appended only when
            // the file exists under the installed path; otherwise the line stays empty.
            string item = Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.GhostDoc.Package.dll");
            try
            {
                if (File.Exists(item))
                {
                    RemoteLoader remoteLoader = new RemoteLoader();
                    stringBuilder.Append(remoteLoader.GetAssemblyVersion(item, LogFileName));
                }
            }
            catch (Exception ex5)
            {
                stringBuilder.Append(ex5.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Assembly Codebase: ");
            try
            {
                stringBuilder.Append(getEntryAssembly().CodeBase);
            }
            catch (Exception ex6)
            {
                stringBuilder.Append(ex6.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Assembly Version: ");
            try
            {
                stringBuilder.Append(getEntryAssembly().GetName().Version.ToString());
            }
            catch (Exception ex7)
            {
                stringBuilder.Append(ex7.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Assembly Build Date: ");
            try
            {
                StringBuilder stringBuilder2 = stringBuilder;
                // Uses the version-derived build date, which falls back to the file date when the
                // derivation looks implausible.
                DateTime dateTime = getAssemblyBuildDate(getEntryAssembly());
                stringBuilder2.Append(dateTime.ToString(CultureInfo.CurrentCulture));
            }
            catch (Exception ex8)
            {
                stringBuilder.Append(ex8.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Assembly Full Name: ");
            try
            {
                stringBuilder.Append(getEntryAssembly().FullName);
            }
            catch (Exception ex9)
            {
                stringBuilder.Append(ex9.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append(Environment.NewLine);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Appends the IDE version only when the add-in service and its application object exist;
        /// on failure the exception's message is appended instead.
        /// </summary>
        private static void envVarString(StringBuilder message)
        {
            try
            {
                IAmbienceAddInService ambienceAddInService = ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
                if (ambienceAddInService != null)
                {
                    if (ambienceAddInService.ApplicationObject != null)
                    {
                        message.AppendFormat("Visual Studio version: {0}", ambienceAddInService.ApplicationObject.Version);
                    }
                }
            }
            catch (Exception ex)
            {
                message.Append(ex.Message);
            }
        }

        internal static string BuildExceptionReport(Exception ex)
        {
            return BuildExceptionReport(string.Empty, ex);
        }

        /// <summary>
        /// Full report for one exception and its inner chain, used by both the Generic and the Log
        /// handlers.
        /// </summary>
        internal static string BuildExceptionReport(string userComments, Exception ex)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Inner exceptions are reported first, recursively, each with its own machine block.
            // Example: A wrapping B wrapping C yields C, then B, then A, with inner and outer
            // markers around each level. userComments reach only the outermost report.
            if (ex.InnerException != null)
            {
                stringBuilder.Append("(Inner Exception)");
                stringBuilder.Append(Environment.NewLine);
                stringBuilder.Append(BuildExceptionReport(ex.InnerException));
                stringBuilder.Append(Environment.NewLine);
                stringBuilder.Append("(Outer Exception)");
                stringBuilder.Append(Environment.NewLine);
            }
            stringBuilder.Append(workStationDetailInfo(true));
            stringBuilder.Append("Exception Source: ");
            try
            {
                stringBuilder.Append(ex.Source);
            }
            catch (Exception ex2)
            {
                stringBuilder.Append(ex2.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Exception Type: ");
            try
            {
                stringBuilder.Append(ex.GetType().FullName);
            }
            catch (Exception ex3)
            {
                stringBuilder.Append(ex3.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Exception Message: ");
            // Comments are placed directly in front of the exception message, with no separator.
            if (userComments != null && userComments.Length > 0)
            {
                stringBuilder.Append(userComments);
            }
            try
            {
                stringBuilder.Append(ex.Message);
            }
            catch (Exception ex4)
            {
                stringBuilder.Append(ex4.Message);
            }
            stringBuilder.Append(Environment.NewLine);
            if (ex.TargetSite != null)
            {
                stringBuilder.Append("Exception Target Site: ");
                stringBuilder.Append(ex.TargetSite.Name);
                stringBuilder.Append(Environment.NewLine);
            }
            try
            {
                stringBuilder.Append(formatStackTrace(ex));
            }
            catch (Exception ex5)
            {
                stringBuilder.Append(ex5.Message);
            }
            try
            {
                // The fusion log is added for the assembly-loading exception types, which carry
                // binding details.
                if (ex is BadImageFormatException)
                {
                    stringBuilder.Append("Exception Fusion Log: ");
                    stringBuilder.Append(((BadImageFormatException)ex).FusionLog);
                    stringBuilder.Append(Environment.NewLine);
                }
            }
            catch (Exception ex6)
            {
                stringBuilder.Append(ex6.Message);
            }
            try
            {
                if (ex is FileLoadException)
                {
                    stringBuilder.Append("Exception Fusion Log: ");
                    stringBuilder.Append(((FileLoadException)ex).FusionLog);
                    stringBuilder.Append(Environment.NewLine);
                }
            }
            catch (Exception ex7)
            {
                stringBuilder.Append(ex7.Message);
            }
            try
            {
                if (ex is FileNotFoundException)
                {
                    stringBuilder.Append("Exception Fusion Log: ");
                    stringBuilder.Append(((FileNotFoundException)ex).FusionLog);
                    stringBuilder.Append(Environment.NewLine);
                }
            }
            catch (Exception ex8)
            {
                stringBuilder.Append(ex8.Message);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Report for a plain message. The fixed "Parser exception" source is the text
        /// writeToOutputWindow searches for; there is no stack trace and no trailing newline.
        /// </summary>
        internal static string BuildExceptionReport(string message)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(workStationDetailInfo(true));
            stringBuilder.Append("Exception Source: ");
            stringBuilder.Append("Parser exception");
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Exception Message: ");
            stringBuilder.Append(message);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Lists each chosen assembly as a tab-indented "Assembly Name:" line and an "Assembly
        /// Location:" line, then a blank line. With loadAllAssemblies true, every assembly in the
        /// AppDomain is listed.
        /// </summary>
        public static string LoadedAssembliesToString(bool loadAllAssemblies)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("Loaded assemblies: ");
            stringBuilder.Append(Environment.NewLine);
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies != null)
            {
                int num = assemblies.Length;
                for (int i = 0; i < num; i++)
                {
                    Assembly assembly = assemblies[i];
                    string shortAssemblyName = assembly.GetName().Name.ToLower();
                    bool flag = loadAllAssemblies;
                    // When not loading all of them, only assemblies whose lowercase name has the
                    // "talrelio." prefix plus at least one more character are listed.
                    if (!loadAllAssemblies && shortAssemblyName.Length > "talrelio.".Length && shortAssemblyName.StartsWith("talrelio.", StringComparison.Ordinal))
                    {
                        flag = true;
                    }
                    if (flag)
                    {
                        stringBuilder.Append("\t");
                        stringBuilder.Append("Assembly Name: " + assembly.GetName().Name);
                        stringBuilder.Append(Environment.NewLine);
                        stringBuilder.Append("\t");
                        stringBuilder.Append("Assembly Location: ");
                        try
                        {
                            // Dynamic assemblies built with AssemblyBuilder have no file, so their
                            // location is left blank.
                            if (!(assembly is AssemblyBuilder))
                            {
                                stringBuilder.Append(assembly.Location);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        stringBuilder.Append(Environment.NewLine);
                        stringBuilder.Append(Environment.NewLine);
                    }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Appends the managed heap size and, when detailedInfo is true, system memory figures,
        /// each converted from bytes to rounded megabytes.
        /// </summary>
        private static void allocatedMemoryInfo(StringBuilder message, bool detailedInfo)
        {
            message.Append(Environment.NewLine);
            message.Append("Allocated Memory: ");
            try
            {
                // Passing false reads the managed heap size without forcing a collection. The
                // bytes are divided by 1,048,576, so 52,428,800 bytes prints "50 Mb"; Math.Round
                // rounds halves to even, so 2.5 prints "2".
                double num = GC.GetTotalMemory(false) / 1048576.0;
                num = Math.Round(num);
                message.Append(num.ToString());
                message.Append(" Mb");
            }
            catch (Exception ex)
            {
                message.Append(ex.Message);
            }
            if (!detailedInfo)
            {
                return;
            }
            // GlobalMemoryStatus fills the structure through a native Windows call; the four sizes
            // below use the same megabyte conversion.
            NativeMethods.MemoryStatus memoryStatus = default(NativeMethods.MemoryStatus);
            NativeMethods.GlobalMemoryStatus(ref memoryStatus);
            message.Append(Environment.NewLine);
            message.Append("Available Physical Memory: ");
            try
            {
                double num2 = memoryStatus.AvailablePhysical.ToUInt64() / 1048576.0;
                num2 = Math.Round(num2);
                message.Append(num2.ToString());
                message.Append(" Mb");
            }
            catch (Exception ex2)
            {
                message.Append(ex2.Message);
            }
            message.Append(Environment.NewLine);
            message.Append("Available Virtual Memory: ");
            try
            {
                double num3 = memoryStatus.AvailableVirtual.ToUInt64() / 1048576.0;
                num3 = Math.Round(num3);
                message.Append(num3.ToString());
                message.Append(" Mb");
            }
            catch (Exception ex3)
            {
                message.Append(ex3.Message);
            }
            message.Append(Environment.NewLine);
            message.Append("Total Physical Memory: ");
            try
            {
                double num4 = memoryStatus.TotalPhysical.ToUInt64() / 1048576.0;
                num4 = Math.Round(num4);
                message.Append(num4.ToString());
                message.Append(" Mb");
            }
            catch (Exception ex4)
            {
                message.Append(ex4.Message);
            }
            message.Append(Environment.NewLine);
            message.Append("Total Virtual Memory: ");
            try
            {
                double num5 = memoryStatus.TotalVirtual.ToUInt64() / 1048576.0;
                num5 = Math.Round(num5);
                message.Append(num5.ToString());
                message.Append(" Mb");
            }
            catch (Exception ex5)
            {
                message.Append(ex5.Message);
            }
            message.Append(Environment.NewLine);
            message.Append("Percentage of physical memory In use: ");
            try
            {
                // MemoryLoad is already a percentage and is printed as it is.
                message.Append(memoryStatus.MemoryLoad.ToString());
                message.Append(" %");
            }
            catch (Exception ex6)
            {
                message.Append(ex6.Message);
            }
        }

        /// <summary>
        /// Invokes the non-public InternalPreserveStackTrace on Exception through reflection, so
        /// the stack trace captured so far survives the following throw ex.
        /// </summary>
        private static void preserveStackTrace(Exception ex)
        {
            MethodBase methodBase = typeof(Exception).GetMethod("InternalPreserveStackTrace", BindingFlags.Instance | BindingFlags.NonPublic);
            methodBase.Invoke(ex, null);
        }

        /// <summary>
        /// Only an explicit "none", in any letter case, disables logging; a missing service, a null
        /// or empty value, or any other value such as "basic" leaves it on.
        /// </summary>
        private static bool isLogDetailsCurrentlyEnabled()
        {
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (propertyService != null)
            {
                string text = propertyService.GetProperty("LogDetails", "basic");
                if (text != null && text.Length > 0 && string.Compare(text, "none", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
