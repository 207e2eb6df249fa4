namespace DocComments {
    using EnvDTE;
    using EnvDTE80;
    using ICSharpCode.SharpZipLib.Zip;
    using Microsoft.VisualStudio.Shell.Interop;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.Core.Win32;
    using TalreLio.GhostDoc;
    using TalreLio.GhostDoc.Gui.Dialogs;
    using TalreLio.GhostDoc.Platform;
    using TalreLio.Parser.Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    // This class provides methods for generating CHM help file.
    internal partial class AssemblerService : AbstractService {
        // This method creates new wait dialog form.
        internal void ShowWaitDialog(IWin32Window owner) {
            // Replaces any dialog already held in the field without closing it.
            waitDialog = new WaitDialogForm();

            // Set caption text to loading text.
            waitDialog.Caption = "Loading...";

            // If form has owner.
            if (owner != null) {
                // Get placement of the active view.
                PopupPlacement.Rect bounds = WindowHelper.GetActiveViewHandle();

                // Show wait dialog form.
                waitDialog.ShowWindow(owner, bounds.Left,
                    bounds.Top, bounds.Width,
                    bounds.Height);
            }
            else {
                // Show wait dialog form.
                waitDialog.Show();
            }
        }

        // This method sets caption text in the wait dialog.
        internal void SetWaitDialogCaption(string caption) {
            // If wait dialog exist.
            if (waitDialog != null) {
                // Set caption text.
                waitDialog.Caption = caption;
            }
        }

        // This method initializes close timer of the wait dialog.
        internal void StartProgressTimer() {
            // Create new timer instance.
            progressTimer = new System.Windows.Forms.Timer();

            // Add event handler.
            progressTimer.Tick += new EventHandler(OnProgressTimerTick);

            // Set ticker interval.
            progressTimer.Interval = 1000;

            // Enable timer.
            progressTimer.Enabled = true;
        }

        // This method creates Help file in specified path.
        private string BuildChmFile(ISolution solution,
            string outputDirectory, string helpName, IDoubleProgressMonitor monitor, string projectFilePath, string workingDirectory, string helpTitle, bool writeToOutput, ref int step) {
            if (monitor != null) {
                // The step counter is passed by ref, so the caller continues numbering from here.
                // A call made with step 3 reports steps 3 and 4 and leaves step at 5.
                monitor.Worked("Building HTML help index file...", step++);
            }

            if (writeToOutput) {
                OutputViewService outputView = (OutputViewService)ServiceManager.Services.GetService(
                    typeof(OutputViewService));
                outputView.AddRow("  Building HTML help index file...\n");
            }

            GC.Collect();

            // Create help index file
            if (!HelpCompiler.CreateIndexFile(solution, workingDirectory)) {
                // Null tells the caller the build failed. A null is also returned when the copy to
                // the output folder fails.
                return null;
            }

            // Invoke GC to close file stream
            ConfirmStopHelpFile();

            // Create help files project
            string projectFile = HelpCompiler.CreateProjectFile(
                "Help1x.hhp", solution.DisplayName, helpTitle);

            if (monitor != null) {
                monitor.Worked("Compiling HTML help file...", step++);
            }

            if (writeToOutput) {
                OutputViewService compileOutputView = (OutputViewService)ServiceManager.Services.GetService(
                    typeof(OutputViewService));
                compileOutputView.AddRow("  Compiling HTML help file...\n");
            }

            GC.Collect();

            // Compiles the project file path passed in, not the projectFile created above.
            HelpCompiler.Compile(projectFilePath);

            if (monitor != null) {
                // Marks the whole task done before the result file is copied.
                monitor.TotalWorked();
            }

            GC.Collect();

            // Invoke GC to close file streams
            ConfirmStopHelpFile();

            // Copy built chm file to output folder
            if (!CopyFileWithRetry(string.Concat(solution.DisplayName, ".chm"), Path.Combine(outputDirectory, string.Concat(solution.DisplayName, ".chm")), monitor == null)) {
                workingDirectory = null;
            }

            // On success, returns the working directory so the caller can use the generated files.
            return workingDirectory;
        }

        // This method initializes GhostDoc file generator service.
        public override void InitializeService() {
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            // Intermediate folders are removed on each solution close as well as when the service
            // unloads.
            projectService.SolutionClosed += new SolutionEventHandler(OnSolutionClosed);
        }

        // This method clears all backed up objects.
        public override void UnloadService() {
            CleanIntermediateFiles();
        }

        // This method handles SolutionClosed event of the ProjectService.
        private void OnSolutionClosed(object sender, SolutionEventArgs e) {
            CleanIntermediateFiles();
        }

        // This method handles Tick event of the closeTimer.
        private void OnProgressTimerTick(object sender, EventArgs e) {
            // Disabling and unhooking the handler first makes this a one-shot timer. A tick queued
            // later does nothing further.
            progressTimer.Enabled = false;

            // Remove event handler.
            progressTimer.Tick -= new EventHandler(OnProgressTimerTick);

            // If WaitDialog still exists.
            if (waitDialog != null) {
                // Close WaitDialog.
                waitDialog.Close();
                // Clearing the field means a later SetWaitDialogCaption call does nothing.
                GC.Collect();

                // Clear object.
                waitDialog = null;
            }
        }

        // This method returns true if the specified dictionary only contains namespaces.
        private bool HasOnlyNamespaces(IDictionary<object, System.Text.StringBuilder> items) {
            // An empty dictionary returns true. Only the true result is logged.
            foreach (object key in items.Keys) {
                // Both the parser's namespace interface and the EnvDTE CodeNamespace count as
                // namespaces.
                if (!(key is INamespace) && !(key is CodeNamespace)) {
                    return false;
                }
            }

            UnhandledExceptionManager.LogHandler("HasOnlyNamespaces: true");
            return true;
        }

        // This method clears all backed up objects.
        private void CleanIntermediateFiles() {
            // Any exception ends the method silently. Fields after the failing step keep their
            // values.
            try {
                // Each directory field is reset to null even when cleaning is turned off. A later
                // close or unload then never deletes that folder.
                if (defaultOutputDirectory != null) {
                    IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(
                        typeof(IPropertyService));
                    // The setting defaults to true, so intermediate files are deleted unless the
                    // user turned this off.
                    bool clean = propertyService.GetProperty("CleanHelpFileIntermediates", true);

                    if (clean) {
                        FileUtilityService.DeleteFilesFromDirectory(new DirectoryInfo(defaultOutputDirectory));
                    }

                    defaultOutputDirectory = null;
                }

                if (documentDirectory != null) {
                    IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(
                        typeof(IPropertyService));
                    bool clean = propertyService.GetProperty("CleanHelpFileIntermediates", true);

                    if (clean) {
                        FileUtilityService.DeleteFilesFromDirectory(new DirectoryInfo(documentDirectory));
                    }

                    documentDirectory = null;
                }

                if (flatMainOutputDirectory != null) {
                    IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(
                        typeof(IPropertyService));
                    bool clean = propertyService.GetProperty("CleanHelpFileIntermediates", true);

                    if (clean) {
                        FileUtilityService.DeleteFilesFromDirectory(new DirectoryInfo(flatMainOutputDirectory));
                    }

                    flatMainOutputDirectory = null;
                }

                if (commentsDocument != null) {
                    commentsDocument = null;
                }

                if (buildStateHandler != null) {
                    buildStateHandler = null;
                }
            }
            catch (Exception) {
            }
        }

        // This method returns an unique directory name.
        internal static string GetUniqueName() {
            return GetUniqueName(false, false);
        }

        // This method returns an unique directory name.
        internal static string GetUniqueName(bool isPreview, bool isWysiwyg) {
            // Numbering starts at 1 and increases until a name that does not yet exist in the temp
            // folder is found. The directory is created before the method returns, so the same
            // name is not handed out twice while it exists.
            int index = 1;
            string path = string.Empty;

            // Get preview build folder.
            if (isPreview) {
                // Create new  unique directory name.
                do {
                    // Generate new unique directory name.
                    path = Path.Combine(Path.GetTempPath(), string.Format(CultureInfo.InvariantCulture, GhostDocPreviewTypeNameFormat, (index++).ToString()));
                } while (Directory.Exists(path));
            }
                // Get WYSIWYG folder.
            else if (isWysiwyg) {
                // Create new  unique directory name.
                do {
                    // Generate new unique directory name.
                    path = Path.Combine(Path.GetTempPath(), string.Format(CultureInfo.InvariantCulture, GhostDocWysiwygTypeNameFormat, (index++).ToString()));
                } while (Directory.Exists(path));
            }
                // Get build folder.
            else {
                // Create new  unique directory name.
                do {
                    // Generate new unique directory name.
                    path = Path.Combine(Path.GetTempPath(), string.Format(CultureInfo.InvariantCulture, GhostDocTypeNameFormat, (index++).ToString()));
                } while (Directory.Exists(path));
            }

            // Create output folder and return path of the created folder.
            DirectoryInfo directory = Directory.CreateDirectory(path);
            // The path of the new, empty directory is returned.
            return path;
        }

        // This method extracts Help files.
        private static bool ExtractHtmlHelpResource(string targetDirectory) {
            return ExtractHtmlHelpResource(targetDirectory, null);
        }

        // This method extracts Help files.
        private static bool ExtractHtmlHelpResource(string targetDirectory, string subFolder) {
            bool result = false;

            // Get help stream
            Stream stream = new MemoryStream(Resources2.HtmlHelp);

            // Extract help zip
            result = ExtractZipArchive(targetDirectory, stream);

            return result;
        }

        // This method copies the WYSIWYG artifacts.
        private static bool ExtractWysiwygResource(string targetDirectory, string subFolder) {
            bool result = false;

            // Get help stream
            Stream stream = new MemoryStream(Resources2.HtmlHelpWYSIWYG);

            // Extract help zip
            result = ExtractZipArchive(targetDirectory, stream);

            return result;
        }

        // This method extracts all files to the specified directory.
        private static bool ExtractZipArchive(string targetDirectory, Stream stream) {
            return ExtractZipArchive(targetDirectory, stream, false);
        }

        // This method extracts all files to the specified directory.
        private static bool ExtractZipArchive(string targetDirectory, Stream stream, bool skipAssemblies) {
            try {
                using (ZipInputStream zipStream = new ZipInputStream(stream)) {
                    ZipEntry entry;

                    // Iterate through entries.
                    while ((entry = zipStream.GetNextEntry()) != null) {
                        // Copy directory name and file name.
                        string directoryName = Path.GetDirectoryName(entry.Name);
                        string fileName = Path.GetFileName(entry.Name);

                        // Check if it is a dotNET assembly.
                        bool isAssembly = false;
                        if (skipAssemblies) {
                            // Only matches when skipAssemblies is set. The extension test is
                            // case-insensitive, so ".DLL" is skipped too.
                            if (Path.GetExtension(fileName).ToLower(CultureInfo.InvariantCulture) == ".dll") {
                                isAssembly = true;
                            }
                        }

                        // Extract file.
                        if (!isAssembly && fileName != null) {
                            // If file has name.
                            if (fileName.Length > 0) {
                                // Create directory.
                                string filePath = Path.Combine(targetDirectory, entry.Name);
                                string fileDirectory = Path.GetDirectoryName(filePath);

                                if (!Directory.Exists(fileDirectory)) {
                                    DirectoryInfo createdFileDirectory = Directory.CreateDirectory(fileDirectory);
                                }

                                // Delete file if exist.
                                if (File.Exists(filePath)) {
                                    // The read-only flag is cleared first so the delete can
                                    // succeed. Failures in both steps are ignored. If the file is
                                    // still there, File.Create below throws and the whole
                                    // extraction returns false.
                                    FileAttributes attributes = File.GetAttributes(filePath);

                                    // If file is read-only.
                                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                                        try {
                                            // Remove read-only flag.
                                            File.SetAttributes(filePath, attributes ^ FileAttributes.ReadOnly);
                                        }
                                        catch (Exception) {
                                        }
                                    }

                                    try {
                                        File.Delete(filePath);
                                    }
                                    catch (Exception) {
                                    }
                                }

                                // Write file content to the disk.
                                using (FileStream fileStream = File.Create(filePath)) {
                                    int size = 2048;
                                    byte[] buffer = new byte[2048];

                                    do {
                                        // Read returns 0 at the end of the current entry, not at
                                        // the end of the archive. This ends the copy for this
                                        // entry only.
                                        size = zipStream.Read(buffer, 0, buffer.Length);
                                        if (size > 0) {
                                            fileStream.Write(buffer, 0, size);
                                        }
                                    } while (size > 0);
                                }

                                // After a file entry is written, the directory branch below is
                                // skipped. Only entries with an empty file name, such as
                                // "images/", reach it.
                                continue;
                            }
                        }

                        // Extract directory.
                        if (!isAssembly && directoryName != null) {
                            // If directory has name.
                            if (directoryName.Length > 0) {
                                // Create directory.
                                string directoryPath = Path.Combine(targetDirectory, directoryName);

                                if (!Directory.Exists(directoryPath)) {
                                    DirectoryInfo createdDirectory = Directory.CreateDirectory(directoryPath);
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex) {
                // Any failure stops extraction part way, so files written before it stay on disk.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }

            return false;
        }

        // This method gets member's html file.
        private static string GetHtmlFileName(object codeObject, string outputDirectory) {
            string htmlFile = null;
            XmlDocument reflectionDocument = new XmlDocument();
            // With a null resolver, external DTDs and entities referenced by reflection.xml are
            // not fetched while it is loaded.
            reflectionDocument.XmlResolver = null;

            try {
                // If loading fails, the error is only logged and the document stays empty. The
                // XPath lookup then finds nothing, so the derived file name is used.
                reflectionDocument.Load(new StreamReader(Path.Combine(outputDirectory, "reflection.xml"), Encoding.UTF8));
            }
            catch (Exception ex) {
                UnhandledExceptionManager.LogExceptionHandler("GetMemberFileName ", ex);
            }

            string fileName = GetHtmlFileName(codeObject, reflectionDocument);

            if (fileName != null) {
                if (fileName.Length > 0) {
                    // Make file path absolute.
                    if (File.Exists(fileName = Path.Combine(Path.Combine(outputDirectory, "html"), fileName))) {
                        htmlFile = fileName;
                    }
                }
            }

            return htmlFile;
        }

        // This method gets member's html file.
        private static string GetHtmlFileName(object codeObject, XmlDocument reflectionDocument) {
            string reflectionName = DocComments.TopicWriter.GetReflectionName(codeObject, CodeLanguage.CPlusPlus);

            if (reflectionName != null) {
                if (reflectionName.Length > 0) {
                    string fileName = string.Empty;
                    // Looks up the api whose id equals the reflection name. If no such element
                    // exists or its name attribute is empty, the name is derived from the
                    // reflection name instead. Either way ".htm" is appended, so a file name
                    // "T_Foo" becomes "T_Foo.htm".
                    XmlElement fileElement = reflectionDocument.SelectSingleNode(string.Concat("/reflection/apis/api[@id='", reflectionName, "']/file")) as XmlElement;

                    if (fileElement != null) {
                        fileName = fileElement.GetAttribute("name");
                    }

                    if (string.IsNullOrEmpty(fileName)) {
                        return string.Concat(ReflectionUtility.GetReflectionFileName(reflectionName), ".htm");
                    }

                    return string.Concat(fileName, ".htm");
                }
            }

            // An empty result means no reflection name was available. The caller treats it the
            // same as a missing file.
            return string.Empty;
        }

        // This method performs clean after returning from Edit-Options command.
        private void ReleaseComObjects() {
            dte = null;
            projectFile = null;

            if (editPoint != null) {
                // Releases the COM reference to the edit point before the field is cleared.
                MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
                editPoint = null;
            }
        }

        // This method gets object from cursor position.
        private static object GetObjectAtCursor(EditPoint point, IProjectFile file, ICompilationUnit unit) {
            int line = point.Line;
            int column = point.LineCharOffset;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            object codeObject = parserService.GetObjectFromCursorPosition(file, line, column, true);

            if (codeObject is IClassBase) {
                IClassBase classBase = (IClassBase)codeObject;
                if (classBase.TypeDeclarations != null) {
                    if (classBase.TypeDeclarations.Count > 0) {
                        // A type may be declared in several files. The declaration belonging to
                        // the file under the cursor is picked, keyed by its full path.
                        codeObject = classBase.TypeDeclarations[file.FullName];
                    }
                }
            }

            return codeObject;
        }

        // This method forces GC and asks whether to stop the preview build.
        private void ConfirmStopPreview() {
            try {
                GC.Collect();
            }
            catch (Exception) {
            }

            // Only asks when an abort was requested. The user's answer is handled by the parser
            // service.
            if (isAborted) {
                SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(ParserService));
                parserService.AskToContinue(StopBuildPreviewPrompt);
            }
        }

        // This method forces GC to close unclosed file streams and asks whether to stop the help file build.
        private void ConfirmStopHelpFile() {
            try {
                // Forces collection so file streams still held by dropped objects can be finalized
                // before the next step reads or copies them.
                GC.Collect();
            }
            catch (Exception) {
            }

            if (isAborted) {
                SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(ParserService));
                parserService.AskToContinue(StopBuildHelpPrompt);
            }
        }

        // This method returns names of the projects that have a comments file.
        private string[] GetProjectsWithComments(ProjectListDictionary projects) {
            // A null project list gives null, not an empty array.
            if (projects != null) {
                Collection<string> names = new Collection<string>();

                int count = projects.Count;
                for (int index = 0; index < count; index++) {
                    IProject project = projects[index];

                    // The comments file name is built from the project's display name.
                    if (File.Exists(string.Format(CultureInfo.CurrentCulture, CommentsFileFormat, project.DisplayName))) {
                        names.Add(project.DisplayName);
                    }
                }

                string[] result = new string[names.Count];

                // Returns the names in the same order as the project list.
                names.CopyTo(result, 0);

                return result;
            }

            return null;
        }
    }
}
