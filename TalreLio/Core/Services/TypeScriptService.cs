/*
 * Starts a Node.js child process that serves a local HTTP endpoint, then posts text to it and
 * returns the response body. GetAST first calls CreateInstance. Under a lock, it launches node
 * with an embedded server script and waits up to a minute for a stdout line that starts with the
 * marker prefix. GetUrl turns that line into m_ServerUri. InvokeInternal then POSTs a
 * JSON-serialized ServiceRequest: the first request carries the embedded GetAST.js under a cache
 * key, and later requests name only that key. InitializeIfNotInitialized picks the working
 * directory where typescript.js is found and can install it through npm; UnloadService drops the
 * process so the next call starts a new one.
 */
namespace TalreLio.Core.Services
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Text;
    using System.Threading;

    using ErrorReporting;

    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Utils;

    public sealed partial class TypeScriptService : AbstractService
    {
        /// <summary>
        /// Marker that OutputReceivedHandler looks for at the start of each stdout line; its length
        /// also fixes where GetUrl starts parsing.
        /// </summary>
        private const string CEvent = "[{E44ABC63-F3C8-4618-8B0B-67E16A6DDF80} ";

        /// <summary>
        /// Sent as CacheKeyName together with the script on the first request, and afterwards alone
        /// as Script, so it is the name every later request uses.
        /// </summary>
        private const string SyntaxKindCacheFileName = "TalreLio.GetAST.Cache";

        /// <summary>
        /// Text of the embedded GetAST.js, read once by GetAST_Exe and then kept.
        /// </summary>
        private static string ms_GetASTExe;

        /// <summary>
        /// Serializer instance created through reflection on first use and shared by all instances
        /// of the service.
        /// </summary>
        private static object ms_JavaScriptSerializerObject;

        /// <summary>
        /// Guards starting and replacing the node process in CreateInstance.
        /// </summary>
        private readonly object m_NodeJSServerProcessLocker = new object();

        /// <summary>
        /// Written by GetUrl on the stdout reader's thread and read by InvokeInternal on caller
        /// threads, hence volatile; it stays null until a ready line has been parsed.
        /// </summary>
        private volatile Uri m_ServerUri;

        /// <summary>
        /// Reader around the running node process; CreateInstance replaces it and UnloadService
        /// disposes it.
        /// </summary>
        private ProcessOutputReader m_NodeJSServerProcess;

        /// <summary>
        /// Null until the first GetAST request; after that it holds the cache key, and GetAST
        /// switches to the Mode 0 request.
        /// </summary>
        private string m_InvokeFunction;

        /// <summary>
        /// Working directory for node and npm, set by InitializeIfNotInitialized: either a
        /// typescript lib folder or the TalreLio\TypeScript folder whose node_modules holds the
        /// package.
        /// </summary>
        private string m_NodeTypeScriptPath;

        private static object JavaScriptSerializerObject
        {
            get
            {
                if (ms_JavaScriptSerializerObject == null)
                {
                    // The serializer type is reached only through reflection, both here and in the
                    // ReflectionUtility.RunMethod calls that use it.
                    Assembly asm = Assembly.Load("System.Web.Extensions, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");

                    if (asm != null)
                    {
                        Type jsSerType = asm.GetType("System.Web.Script.Serialization.JavaScriptSerializer");

                        if (jsSerType != null)
                        {
                            ms_JavaScriptSerializerObject = asm.CreateInstance("System.Web.Script.Serialization.JavaScriptSerializer");
                            // Raising MaxJsonLength to int.MaxValue lifts the serializer's default
                            // size cap, so large file content or exception objects can still be
                            // serialized.
                            ReflectionUtility.SetProperty("MaxJsonLength", ms_JavaScriptSerializerObject, int.MaxValue);
                        }
                    }
                }

                return ms_JavaScriptSerializerObject;
            }
        }

        private static string GetAST_Exe
        {
            get
            {
                if (ms_GetASTExe == null)
                {
                    // Reads the GetAST.js resource embedded in this assembly; the text goes to the
                    // server in the first request only.
                    using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalreLio.Core.Resources.GetAST.js")))
                    {
                        ms_GetASTExe = reader.ReadToEnd();
                    }
                }

                return ms_GetASTExe;
            }
        }

        public string GetSyntaxKind()
        {
            // Passes the literal text "SyntaxKind" as the content, so it takes the same path and
            // request format as any file.
            return GetAST("SyntaxKind");
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public string GetAST(string fileContent)
        {
            // Makes sure the node server is running and m_ServerUri is set before any request;
            // this can block while node starts or npm installs.
            this.CreateInstance();

            // The first call sends the full script with a cache key; each later call refers to
            // that key only.
            if (this.m_InvokeFunction == null)
            {
                return this.InvokeScript(fileContent);
            }
            else
            {
                return this.CallInvokeFunction(fileContent);
            }
        }

        public override void InitializeService()
        {
            // Passing false keeps npm from running at service start; the install is left to
            // CreateProcess, which passes true.
            this.InitializeIfNotInitialized(false);
            UnhandledExceptionManager.LogHandler(string.Format("TypeScriptService.InitializeService: working directory \"{0}\"", this.m_NodeTypeScriptPath ?? string.Empty));
        }

        public override void UnloadService() 
        {
            if (this.m_NodeJSServerProcess != null)
            {
                // Leaving the field null makes CreateInstance start a new node process on the next
                // GetAST.
                this.m_NodeJSServerProcess.Dispose();
                this.m_NodeJSServerProcess = null;
            }
        }

        /// <summary>
        /// Chooses the working directory that holds typescript.js. It checks in this order: the
        /// ESLint copy under LocalApplicationData, then TalreLio\TypeScript under ApplicationData.
        /// When installTS is true and the file is still missing, it runs "npm install typescript"
        /// there. As a last fallback it uses the global npm modules folder. With installTS false it
        /// only sets the path, creates the folder and logs nothing.
        /// </summary>
        public void InitializeIfNotInitialized(bool installTS)
        { 
            // First candidate; when it exists, its lib folder becomes the working directory and
            // none of the other steps run.
            string typeScriptJsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft\\TypeScript\\ESLint\\node_modules\\typescript\\lib\\typescript.js");

            if (!File.Exists(typeScriptJsPath))
            {
                if (installTS)
                {
                    UnhandledExceptionManager.LogHandler(string.Format("InitializeIfNotInitialized: cannot find typescript.js at \"{0}\".", typeScriptJsPath));
                }

                this.m_NodeTypeScriptPath = Path.Combine(Path.Combine(Path.GetTempPath(), "TalreLio"), "TypeScript");

                // This runs even when installTS is false: the parent TalreLio folder under the
                // temp path is handed to DeleteFilesFromDirectory, and any error there is ignored.
                if (Directory.Exists(this.m_NodeTypeScriptPath))
                {
                    try
                    {
                        FileUtilityService.DeleteFilesFromDirectory(Directory.GetParent(this.m_NodeTypeScriptPath), true);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Second candidate, under the roaming application data folder; the folder is
                // created even when no install will follow.
                this.m_NodeTypeScriptPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalreLio"), "TypeScript");

                if (!Directory.Exists(this.m_NodeTypeScriptPath))
                {
                    DirectoryInfo directoryInfo = Directory.CreateDirectory(this.m_NodeTypeScriptPath);
                }

                // Unlike the other branches, the working directory here is the folder above
                // node_modules, which is where npm install puts the package.
                string typeScriptModulePath = Path.Combine(Path.Combine(this.m_NodeTypeScriptPath, "node_modules\\typescript\\lib"), "typescript.js");

                if (!File.Exists(typeScriptModulePath))
                {
                    if (installTS)
                    {
                        UnhandledExceptionManager.LogHandler("TypeScriptService.InitializeService: run \"npm install typescript\"");

                        try
                        {
                            Process npmProcess = new System.Diagnostics.Process();

                            // FindNpmCmd returns a full path or the bare npm.cmd; with
                            // UseShellExecute true, the shell looks up a bare name, and the window
                            // stays hidden.
                            npmProcess.StartInfo.FileName = this.FindNpmCmd();
                            npmProcess.StartInfo.Arguments = "install typescript";
                            npmProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            npmProcess.StartInfo.UseShellExecute = true;
                            npmProcess.StartInfo.WorkingDirectory = this.m_NodeTypeScriptPath;
                            bool start = npmProcess.Start();
                            // Blocks with no timeout until npm exits, so CreateInstance holds its
                            // lock for the whole install.
                            npmProcess.WaitForExit();

                            // A missing package folder is only logged; the code goes on either
                            // way.
                            if (!Directory.Exists(Path.Combine(this.m_NodeTypeScriptPath, "node_modules\\typescript")))
                            {
                                UnhandledExceptionManager.LogHandler("TypeScriptService.InitializeService: failed to install typescript library.");
                            }
                        }
                        catch (Exception exception)
                        {
                            UnhandledExceptionManager.LogHandler("TypeScriptService.InitializeService: ", exception.ToString());
                        }

                        // If the install left no typescript.js, the global npm folder is tried; if
                        // that is missing too, the working directory stays TalreLio\TypeScript.
                        if (!File.Exists(typeScriptModulePath))
                        {
                            typeScriptJsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "npm\\node_modules\\typescript\\lib\\typescript.js");

                            if (File.Exists(typeScriptJsPath))
                            {
                                // Here the working directory becomes the lib folder, as in the
                                // first branch.
                                this.m_NodeTypeScriptPath = Path.GetDirectoryName(typeScriptJsPath);
                                UnhandledExceptionManager.LogHandler(string.Format("InitializeIfNotInitialized: found typescript.js only at \"{0}\".", typeScriptJsPath));

                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // The lib folder itself becomes the working directory, e.g.
                // ...\ESLint\node_modules\typescript\lib.
                string typeScriptModuleDirectory = Path.GetDirectoryName(typeScriptJsPath);

                if (installTS)
                {
                    UnhandledExceptionManager.LogHandler(string.Format("InitializeIfNotInitialized: typescript.js exists at \"{0}\".", typeScriptModuleDirectory));
                }

                this.m_NodeTypeScriptPath = typeScriptModuleDirectory;            
            }
        }

        private string CallInvokeFunction(string c)
        {
            // Mode 0 request: Script carries only the cache key set by InvokeScript, and the file
            // content is the one argument.
            ServiceRequest postData = new ServiceRequest
            {
                Mode = 0,
                Script = this.m_InvokeFunction,
                Arguments = new string[] { c }
            };

            return this.InvokeInternal(postData);
        }        

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private string InvokeScript(string c)
        {
            // Set before the request is sent, so GetAST takes the Mode 0 path from the next call
            // on.
            this.m_InvokeFunction = SyntaxKindCacheFileName;

            // Mode 2 request: it carries the whole GetAST.js text and the key under which later
            // Mode 0 calls name it.
            ServiceRequest function = new ServiceRequest
            {
                Mode = 2,
                CacheKeyName = this.m_InvokeFunction,
                Script = GetAST_Exe,
                Arguments = new string[] { c }
            };

            return this.InvokeInternal(function);
        }

        private string InvokeInternal(object c)
        {
            string result = null;

            // Needs m_ServerUri to hold the address from GetUrl. Creating the request and
            // serializing the body happen outside the try, so exceptions there reach the GetAST
            // caller instead of becoming null.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.m_ServerUri);
            request.Method = "POST";
            request.ContentType = "application/json";

            // Serialize is called by name on the reflected serializer; the JSON property names are
            // those of ServiceRequest.
            string data = ReflectionUtility.RunMethod("Serialize", JavaScriptSerializerObject, new object[] { c }) as string;
            byte[] postBytes = Encoding.ASCII.GetBytes(data);
            // ContentLength must match the bytes written below; at one byte per character it
            // equals the length of the JSON text.
            request.ContentLength = postBytes.Length;

            try
            {
                using (Stream postStream = request.GetRequestStream())
                {
                    postStream.Write(postBytes, 0, postBytes.Length);
                }

                // The whole response body is returned as text, without parsing.
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        result = reader.ReadToEnd();

                        if (result == null)
                        {
                            UnhandledExceptionManager.LogHandler("TypeScriptService.InvokeInternal: result: NULL");
                        }
                    }
                }
            }
            catch (WebException exception)
            {
                // Each logging step is wrapped on its own so that a failure in one does not stop
                // the next or escape the handler.
                try
                {
                    UnhandledExceptionManager.LogHandler("InvokeInternal.WebException: Message = " + exception);
                }
                catch (Exception)
                {
                }

                try
                {
                    var exceptionData = ReflectionUtility.RunMethod("Serialize", JavaScriptSerializerObject, new object[] { exception }) as string;

                    UnhandledExceptionManager.LogHandler("InvokeInternal.WebException serialized exception: " + exceptionData);
                }
                catch (Exception)
                {
                }

                // An HTTP error status comes with a response, whose body is logged; with no
                // response, as on a refused connection, the exception itself is logged.
                if (exception.Response != null)
                {
                    UnhandledExceptionManager.LogHandler("InvokeInternal.WebException ex.Response != null");

                    var exResponse = exception.Response;

                    try
                    {
                        using (StreamReader reader = new StreamReader(exception.Response.GetResponseStream()))
                        {
                            string exceptionResponse = reader.ReadToEnd();

                            UnhandledExceptionManager.LogHandler("InvokeInternal.WebException response: ", exceptionResponse ?? "");
                        }
                    }
                    catch (Exception ur)
                    {
                        UnhandledExceptionManager.LogHandler("InvokeInternal.WebException cannot obtain WebException response due to: " + ur);
                    }
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("InvokeInternal.WebException ex.Response is null");
                    UnhandledExceptionManager.LogExceptionHandler("InvokeInternal.WebException: ", exception);
                }
            }
            catch (Exception exception)
            {
                // Any other failure is logged too; in each failure case the method returns null
                // instead of throwing.
                UnhandledExceptionManager.LogHandler("InvokeInternal.Exception");
                UnhandledExceptionManager.LogExceptionHandler("InvokeInternal: ", exception);
            }

            if (result == null)
            {
                UnhandledExceptionManager.LogHandler("TypeScriptService.InvokeInternal: final result: NULL");
            }

            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [SuppressMessage("Microsoft.Reliability", "CA2002:DoNotLockOnObjectsWithWeakIdentity")]
        private void CreateInstance()
        {
            // The lock is skipped only when a reader exists and its ExitEventFired is true; with
            // no reader, or the flag false, control goes on to create a new process.
            if (this.m_NodeJSServerProcess != null)
            {
                if (this.m_NodeJSServerProcess.ExitEventFired)
                {
                    return;
                }
            }

            lock (this.m_NodeJSServerProcessLocker)
            {
                // Same check again under the lock, so a thread that waited here does not replace a
                // process another thread has just set up.
                if (this.m_NodeJSServerProcess != null)
                {
                    if (this.m_NodeJSServerProcess.ExitEventFired)
                    {
                        return;
                    }
                }

                EventWaitHandle eventHandle = null;

                // The loop ends only through the return after a ready signal; a 60-second timeout
                // or any exception leads to another attempt with a new process.
                while (true)
                {
                    try
                    {
                        if (this.m_NodeJSServerProcess != null)
                        {
                            // The previous reader is disposed before each new start, including the
                            // one from a failed attempt.
                            this.m_NodeJSServerProcess.Dispose();
                        }

                        // Manual-reset and initially unset; OutputReceivedHandler sets it when it
                        // sees the ready line.
                        eventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

                        // Assigned before the wait because OutputReceivedHandler checks this field
                        // and ignores the marker while it is null.
                        this.m_NodeJSServerProcess = this.CreateProcess(eventHandle);

                        // 60000 ms gives node up to one minute to start and print its address.
                        if (eventHandle.WaitOne(60000))
                        {
                            this.m_NodeJSServerProcess.Start();

                            return;
                        }

                        this.m_NodeJSServerProcess.Dispose();
                    }
                    catch (Exception exception)
                    {
                        UnhandledExceptionManager.LogExceptionHandler("cifnc: ", exception);
                    }
                    finally
                    {
                        // Runs on every pass, including the successful return, so each attempt's
                        // handle is closed once its wait is over.
                        if (eventHandle != null)
                        {
                            eventHandle.Close();
                        }
                    }
                }
            }
        }

        private ProcessOutputReader CreateProcess(EventWaitHandle readyEvent)
        {
            // Runs the install-capable initialization before every launch, so the working
            // directory has a typescript.js where one can be found or installed.
            this.InitializeIfNotInitialized(true);

            string serverScript = null;

            // The server script is embedded in this assembly and passed on the command line, so no
            // script file is written.
            using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalreLio.Core.Resources.NodeJSServerScript.js")))
            {
                serverScript = reader.ReadToEnd();
            }

            var procInfo = this.CreateProcessInfo(serverScript);

            ProcessOutputReader result = new ProcessOutputReader(this.CreateProcessEx(procInfo));

            // The lambda captures this attempt's event, so only this process's ready line can
            // release the wait in CreateInstance.
            result.AddOutputHandler((process, data) => this.OutputReceivedHandler(process, data, readyEvent));
            result.AddErrorHandler((process, data) => this.ErrorReceivedHandler(process, data));

            // Reading starts here, before CreateInstance stores the reader and begins waiting.
            result.BeginOutputRead();
            result.BeginErrorRead();

            return result;
        }

        private string FindNode()
        {
            string executableFileName = "node.exe";
            string programFiles = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "nodejs\\node.exe");
            // Climbs three folders above the directory of IdePath; e.g. with IdePath
            // R\A\B\C\x.exe, the folder checked is R\MSBuild\Microsoft\VisualStudio\NodeJs.
            string programFilesNodeJs = Path.Combine(Directory.GetParent(Directory.GetParent(Directory.GetParent(Path.GetDirectoryName(FileUtilityService.IdePath)).FullName).FullName).FullName, "MSBuild\\Microsoft\\VisualStudio\\NodeJs");

            // Search order: that folder, then ProgramFiles\nodejs, then the bare name.
            if (Directory.Exists(programFilesNodeJs) && File.Exists(Path.Combine(programFilesNodeJs, executableFileName)))
            {
                executableFileName = Path.Combine(programFilesNodeJs, executableFileName);
            }
            else if (File.Exists(programFiles))
            {
                executableFileName = programFiles;
            }
            else
            {
                // The bare name is resolved from the PATH, and without an extension it also finds
                // a node that has none.
                executableFileName = "node";
            }

            UnhandledExceptionManager.LogHandler("Find node.exe at \"" + executableFileName + "\"");

            return executableFileName;
        }

        private string FindNpmCmd()
        {
            string executableFileName = "npm.cmd";
            string programFiles = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "nodejs\\npm.cmd");
            // Same search as FindNode; if neither file exists, the bare npm.cmd is kept.
            string programFilesNodeJs = Path.Combine(Directory.GetParent(Directory.GetParent(Directory.GetParent(Path.GetDirectoryName(FileUtilityService.IdePath)).FullName).FullName).FullName, "MSBuild\\Microsoft\\VisualStudio\\NodeJs");

            if (Directory.Exists(programFilesNodeJs) && File.Exists(Path.Combine(programFilesNodeJs, executableFileName)))
            {
                executableFileName = Path.Combine(programFilesNodeJs, executableFileName);
            }
            else if (File.Exists(programFiles))
            {
                executableFileName = programFiles;
            }

            UnhandledExceptionManager.LogHandler("Find npm.cmd at \"" + executableFileName + "\"");

            return executableFileName;
        }

        /// <summary>
        /// Runs the server script with "node -e" in the folder that holds the typescript package,
        /// with all three streams redirected: the output reader reads stdout and stderr, and
        /// closing stdin stops the server.
        /// </summary>
        private ProcessStartInfo CreateProcessInfo(string serverScript)
        {
            // EncodeString escapes the script and double quotes wrap it, so node receives it as a
            // single -e argument.
            ProcessStartInfo processInfo = new ProcessStartInfo(this.FindNode(), "-e \"" + this.EncodeString(serverScript) + "\"");
            // Uses the folder set by InitializeIfNotInitialized, which CreateProcess has just
            // refreshed.
            processInfo.WorkingDirectory = this.m_NodeTypeScriptPath;
            processInfo.UseShellExecute = false;
            processInfo.CreateNoWindow = true;
            processInfo.RedirectStandardInput = true;
            processInfo.RedirectStandardOutput = true;
            processInfo.RedirectStandardError = true;

            return processInfo;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private Process CreateProcessEx(ProcessStartInfo processInformation)
        {
            try
            {
                Process process = Process.Start(processInformation);

                // Makes the Process raise Exited; if the start fails, the failure is logged and
                // null is passed on to ProcessOutputReader.
                process.EnableRaisingEvents = true;

                return process;
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("NodeJSService.CreateProcess: ", exception);
            }

            return null;
        }

        private void OutputReceivedHandler(object sender, string data, EventWaitHandle are)
        {
            // The marker is acted on only while a reader is stored and its ExitEventFired is
            // false.
            if (this.m_NodeJSServerProcess != null)
            {
                if (!this.m_NodeJSServerProcess.ExitEventFired)
                {
                    if (data.StartsWith(CEvent))
                    {
                        // The address is parsed before the signal, so m_ServerUri is set when
                        // CreateInstance resumes.
                        this.GetUrl(data);

                        are.Set();
                    }
                }
            }

            // Every stdout line is logged, the ready line included.
            UnhandledExceptionManager.LogHandler("orh: " + data);
        }

        private void ErrorReceivedHandler(object sender, string data)
        {
            // Standard error is only logged; it never signals readiness or failure.
            UnhandledExceptionManager.LogHandler("erh: " + data);
        }

        private void GetUrl(string value)
        {
            // Parsing starts five characters past the marker prefix.
            int index = CEvent.Length + 5;
            StringBuilder uriString = new StringBuilder("http://");

            for (int i = index; i < value.Length; i++)
            {
                char c = value[i];

                if (c == ':')
                {
                    uriString.Append("[::1]");
                    i += 2;
                }
                else if (c == ' ')
                {
                    uriString.Append(':');
                    i += 7;
                }
                else if (c == ']')
                {
                    this.m_ServerUri = new Uri(uriString.ToString());
                    break;
                }
                else
                {
                    uriString.Append(c);
                }
            }
        }

        /// <summary>
        /// Escapes text for one double-quoted command-line argument. Backslashes are counted and
        /// written only once the next character shows how: before a quote or at the end they are
        /// doubled, elsewhere they are kept literal.
        /// </summary>
        private string EncodeString(string value)
        {
            StringBuilder result = new StringBuilder();
            int backSlashes = 0;

            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];

                if (c == '\\')
                {
                    backSlashes++;

                    // Trailing backslashes are doubled because the caller appends a closing quote;
                    // e.g. c:\d\ becomes c:\d\\ and is read back as c:\d\.
                    if (i == value.Length - 1)
                    {
                        for (int j = 0; j < backSlashes; j++)
                        {
                            result.Append('\\').Append('\\');
                        }
                    }
                }
                else if (c == '"')
                {
                    // n backslashes before a quote become 2n, followed by an escaped quote; e.g.
                    // a\"b becomes a\\\"b and is read back as a\"b.
                    for (int j = 0; j < backSlashes; j++)
                    {
                        result.Append('\\').Append('\\');
                    }

                    backSlashes = 0;

                    result.Append('\\').Append('"');
                }
                else
                {
                    // Backslashes not followed by a quote are read literally, so they are written
                    // unchanged.
                    for (int j = 0; j < backSlashes; j++)
                    {
                        result.Append('\\');
                    }

                    backSlashes = 0;

                    result.Append(c);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Serialized to JSON as the request body, so these property names are the keys the server
        /// script receives; Arguments holds the file content as its only item.
        /// </summary>
        private sealed class ServiceRequest
        {
            /// <summary>
            /// Either 0 or 2, as set by CallInvokeFunction and InvokeScript.
            /// </summary>
            public int Mode { get; set; }

            public string Script { get; set; }

            public string CacheKeyName { get; set; }

            public object[] Arguments { get; set; }
        }
    }
}
