/*
 * Builds a browsable HTML help page for one code element from the editor's code model, reusing an
 * on-disk output folder between calls. BuildHelpFile drives the whole path: it picks or creates
 * the output folder, applies a theme and stylesheet when the folder is empty, and collects
 * comments for the element's enclosing scope. It then writes the documentation, topic and
 * reflection files and runs the page generator in a separately loaded domain. Finally it returns
 * the generated page for the requested member. The output folder, the remote loader and the stored
 * editor objects are instance state shared across calls, and CleanIntermediates discards the
 * folder so the next build starts fresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui.Dialogs;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    internal partial class HelpDocumentationBuilder : TalreLio.Core.Services.AbstractService
    {
        /// <summary>
        /// Shown through the notification service when collecting comments for the chosen element
        /// yields an empty dictionary.
        /// </summary>
        private const string NoElementsFoundMessage = "No code elements found to include into the help documentation. Please make sure you are using correct help configuration and check the Scope parameters.";
        /// <summary>
        /// Format string whose placeholder takes a base name, so "MyLib" becomes
        /// "MyLib_comments.xml".
        /// </summary>
        private const string CommentsFileFormat = "{0}_comments.xml";
        /// <summary>
        /// Shown as an error when the reflection file path inside the output folder exceeds the
        /// allowed length.
        /// </summary>
        private const string LongFileNamesMessage = "We have detected one or more file names that are longer than allowed in the Windows OS. You need to turn OFF \"User modern URLs\" in the Build Help Documentation to be able to produce documentation.";
        private const string ParsingErrorsMessage = "Parsing error(s) occurred while building help documentation - see the Output window for details.\n\nDo you want to continue?";
        private const string StandardTypeNameFormat = "TalreLio.GhostDoc`{0}";
        private const string PreviewTypeNameFormat = "TalreLio.GhostDoc.Preview`{0}";
        private const string WysiwygTypeNameFormat = "TalreLio.GhostDoc.WYSIWYG`{0}";
        private const string CcPreviewTypeNameFormat = "TalreLio.GhostDoc.CCPreview`{0}";
        private const string StopHelpFileMessage = "Are you sure want to stop the building help file process?";
        private const string StopPreviewMessage = "Are you sure want to stop the building preview process?";
        /// <summary>
        /// Working folder for the whole build. It stays null until the first BuildHelpFile call
        /// assigns it, persists across later calls so intermediates can be reused, and is reset to
        /// null only after CleanIntermediates deletes it successfully.
        /// </summary>
        string defaultOutputDirectory;
        string modernOutputDirectory;
        string flatOutputDirectory;
        private string previewContent;
        /// <summary>
        /// Created lazily by GetRemoteLoader, then unloaded and cleared after every generator run,
        /// so each run gets a newly created loader.
        /// </summary>
        RemoteLoader remoteLoader = null;
        System.Windows.Forms.Timer progressTimer;
        WaitDialogForm waitDialog;
        private EnvDTE._DTE dte;
        private TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile;
        /// <summary>
        /// Editor position of the last documented member; it is set after a build and released at
        /// the start of builds not started from a documentation build.
        /// </summary>
        EnvDTE.EditPoint editPoint;
        bool isBuilding;
        XmlDocument commentsDocument;
        XmlDocument contentDocument;
        DocComments.BuildStateHandler sandboxDomain;
        DocComments.BuildStateHandler flatTocComponent;

        public HelpDocumentationBuilder()
        {
        }

        /// <summary>
        /// Static, so a single buffer with an initial capacity of 5120 characters is shared by
        /// every instance of the builder.
        /// </summary>
        private static readonly StringBuilder outputBuilder = new StringBuilder(5120);
        /// <summary>
        /// Returns the cached loader or creates one named after the dispatcher, pointing at this
        /// assembly's file and the RemoteLoader2 type name; callers must Unload it and clear the
        /// field when done.
        /// </summary>
        private RemoteLoader GetRemoteLoader()
            {
                if (remoteLoader == null)
                {
                    remoteLoader = new RemoteLoader("TalreLio.GhostDoc.Core.Remoting.Dispatcher" + " SC Loading Domain", Assembly.GetExecutingAssembly().Location, typeof(RemoteLoader2).ToString());
                }
                return remoteLoader;
            }
        /// <summary>
        /// Only reports the flag; BuildHelpFile clears it at its start and SetIsBuilding is the
        /// other writer shown.
        /// </summary>
        internal bool GetIsBuilding()
            {
                return isBuilding;
            }
        internal void SetIsBuilding(bool value)
            {
                isBuilding = value;
            }
        internal string GetOutputPath()
            {
                return defaultOutputDirectory;
            }
        internal string GetPreviewFolder()
            {
                return previewContent;
            }
        /// <summary>
        /// Deletes the output folder only when one is recorded, it exists and the
        /// CleanHelpFileIntermediates property is on (default true).
        /// </summary>
        internal void CleanIntermediates()
        {
            if (defaultOutputDirectory != null)
            {
                if (Directory.Exists(defaultOutputDirectory))
                {
                    if ((TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(
                                            TalreLio.CodeObjectModel.Reflection.IPropertyService)) as IPropertyService).GetProperty(
                                            "CleanHelpFileIntermediates", true))
                    {
                        try
                        {
                            Directory.Delete(defaultOutputDirectory, true);
                            // Cleared only after a successful delete, so the next BuildHelpFile
                            // asks for a new unique folder; if the delete throws, the old path is
                            // kept and reused.
                            defaultOutputDirectory = null;
                        }
                        catch (System.Exception)
                        {
                            //not important, just skip
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the HTML page path for the element. It returns null when no elements are found,
        /// the documentation file fails, a path is too long or the disk is full with a message
        /// service present. It returns an empty string when theming or the build precheck fails, or
        /// when another exception is swallowed before a page was chosen.
        /// </summary>
        internal string BuildHelpFile(EnvDTE._DTE dte, object currentCodeElement, TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile,
                TalreLio.CodeObjectModel.Reflection.IDoubleProgressMonitor progressMonitor, bool keepIntermediates,
                bool startFromDocBuild, bool debugMode, ApiTopicWriter.MemberSource codeLanguageUsed)
        {

            isBuilding = false;

            if (startFromDocBuild == false)
            {
                // Drops the edit point from the previous build unless this call comes from a
                // documentation build.
                ReleaseEditPoint();
            }

            string resultHtmlFile = String.Empty;
            if (defaultOutputDirectory == null)
            {
                // The argument is true when no progress monitor is passed, which is also the flag
                // used later to force the stylesheet overwrite.
                defaultOutputDirectory = GetUniqueHelpFolder(progressMonitor == null);
            }

            // With intermediates kept, an already generated page for this member is returned at
            // once, skipping all generation, after storing the editor objects and edit point as a
            // full build would.
            if (keepIntermediates)
            {
                if (defaultOutputDirectory != null)
                {
                    if (defaultOutputDirectory.Length > 0)
                    {
                        string result = GetMemberHtmlFile(currentCodeElement, defaultOutputDirectory, codeLanguageUsed);
                        if (File.Exists(result))
                        {
                            this.dte = dte;
                            this.projectFile = projectFile;
                            editPoint = CodeDomHelper.GetEditPointForMember(currentCodeElement, projectFile);
                            return result;
                        }
                    }
                }
            }

            ((SolutionLoader)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Parser.Services.ParserService))).ReleaseProgressForm();

            // Theme, read-only cleanup, stylesheet, header and footer are set up only when the
            // folder is empty, so a reused folder keeps its earlier theme files.
            if (TalreLio.Core.Services.FileUtilityService.IsDirectoryEmpty(defaultOutputDirectory))
            {
                // If the theme cannot be applied the build stops with an empty string before any
                // other file is written.
                if (!ApplyHtmlHelpTheme(defaultOutputDirectory, "FlatGray"))
                {
                    return string.Empty;
                }
                // clean up readonly files
                string[] fileNames = TalreLio.Core.Services.FileUtilityService.EnumerateFiles(defaultOutputDirectory, "*.*");
                if (fileNames != null)
                {
                    foreach (string file in fileNames)
                    {
                        // Copied theme files may carry the read-only attribute; clearing it lets
                        // later steps overwrite them.
                        File.SetAttributes(file, System.IO.FileAttributes.Normal);
                    }
                }

                //Prepare xsl transform - update stylesheet
                PrepareMainXsl(defaultOutputDirectory, (progressMonitor == null));

                ApplyHelpFileHeader(projectFile.Project, defaultOutputDirectory);

                PrepareFooter(projectFile.Project, defaultOutputDirectory, debugMode);
            }

            if (progressMonitor != null)
            {
                progressMonitor.Done();
                progressMonitor.TotalWorked();
            }
            ConfirmStopPreview();
            // The current directory is saved here because later steps may change it; the finally
            // block restores it.
            string xmlFileTemp = Directory.GetCurrentDirectory();
            try
            {
                if (!TryRunBuild(defaultOutputDirectory))
                {
                    return string.Empty;
                }

                // Collection, topic and reflection steps always use C#, while codeLanguageUsed is
                // passed separately to the documentation file, the reflection document and the
                // member page lookup.
                CodeLanguage codeLanguage = CodeLanguage.CSharp;

                if (progressMonitor != null)
                {
                    progressMonitor.BeginProgress("Building " + Path.GetFileName(projectFile.FullName) + " file documentation...", 10);
                    progressMonitor.Worked("Collecting member comments...", 1);
                }

                // Build the list of source data
                IDictionary<object, StringBuilder> memberCommentDictionary = new Dictionary<object, StringBuilder>();

                // Properties, events, variables and functions are replaced by an enclosing
                // element, so comments are collected for the containing scope rather than the
                // single member. The property case is resolved through a helper, the variable case
                // through CodeModelHelper.GetParent, and events and functions through Parent.
                object cElement = currentCodeElement;
                if (currentCodeElement is EnvDTE.CodeProperty)
                {
                    cElement = XmlCommentsHelper.GetCodeElementFromProperty((EnvDTE.CodeProperty)currentCodeElement);
                }
                else if (currentCodeElement is EnvDTE80.CodeEvent)
                {
                    cElement = ((EnvDTE80.CodeEvent)currentCodeElement).Parent;
                }
                else if (currentCodeElement is EnvDTE80.CodeVariable2)
                {
                    cElement = CodeModelHelper.GetParent((EnvDTE80.CodeVariable2)currentCodeElement);
                }
                else if (currentCodeElement is EnvDTE80.CodeFunction2)
                {
                    cElement = ((EnvDTE80.CodeFunction2)currentCodeElement).Parent;
                }

                // A stage name is recorded before each major step, so a later failure can be
                // traced to the step that was running.
                UnhandledExceptionManager.LogHandler("XmlCommentsHelper.BuildCodeElementCommentDictionary");
                HelpFileBuilder.CollectCodeElement(memberCommentDictionary, (EnvDTE.CodeElement)cElement,
                        codeLanguage, true);

                if (progressMonitor != null)
                {
                    progressMonitor.TotalWorked();
                    progressMonitor.Worked("Building member comments file...", 2);
                }
                UnhandledExceptionManager.LogHandler("BuildCodeElementCommentDictionary: " + memberCommentDictionary.Count);

                ConfirmStopPreview();
                // Pumping window messages between stages keeps the dialog and progress display
                // responsive during this long synchronous build.
                Application.DoEvents();
                if (memberCommentDictionary.Count == 0)
                {
                    if (progressMonitor != null)
                    {
                        progressMonitor.Done();
                        progressMonitor.TotalDone();
                    }

                    Application.DoEvents();

                    (TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(GrowlMessageService)) as GrowlMessageService).ShowInformation(NoElementsFoundMessage,
                            TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);

                    return null;
                }
                else
                {

                    UnhandledExceptionManager.LogHandler("XmlDocumentationFileHelper.Generate");
                    // The documentation XML is written into the output folder; if generation
                    // reports failure the build ends with null and writes no topic or reflection
                    // files.
                    if (!XmlDocumentationFileHelper.GenerateXmlDocumentationFile(Path.Combine(defaultOutputDirectory, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob121)),
                                projectFile.Project.DisplayName, memberCommentDictionary, codeLanguage, false, codeLanguageUsed, false))
                    {
                        return null;
                    }

                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalWorked();
                        progressMonitor.Worked("Building topic file...", 3);
                    }
                    ConfirmStopPreview();
                    Application.DoEvents();

                    UnhandledExceptionManager.LogHandler("HtmlTopicFileHelper.Generate");
                    // User images are copied before topics are written, so pages produced later
                    // can refer to them from the output folder.
                    XmlDocumentationFileHelper.CopyUserImageFolder(defaultOutputDirectory);
                    TopicIndexWriter htmlTopicFileHelper = new TopicIndexWriter();
                    htmlTopicFileHelper.BeginDocument();
                    htmlTopicFileHelper.AddTopics(memberCommentDictionary, codeLanguage, null);
                    htmlTopicFileHelper.SaveToFile(Path.Combine(defaultOutputDirectory, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob122)));

                    int val = 0;
                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalWorked();
                        // Rescales progress to the member count, for example 30 members give 3000
                        // / 60 = 50 units, of which 40 percent (20) is reported up front and the
                        // reflection writer continues from that offset.
                        int total = (memberCommentDictionary.Count * 100) / 60;
                        progressMonitor.BeginProgress("Building " + Path.GetFileName(projectFile.FullName) + " file documentation...", total);
                        val = (int)(total * 0.4);
                        progressMonitor.Worked("Building reflection file...", val);
                        Application.DoEvents();
                    }
                    ConfirmStopPreview();
                    Application.DoEvents();

                    ReflectionXmlWriter reflectionFileHelper = new ReflectionXmlWriter();
                    // The reflection file is built in three steps on the same path: header first,
                    // then members from the project, then the final document for the chosen
                    // display language.
                    reflectionFileHelper.WriteAssemblyHeader(Path.Combine(defaultOutputDirectory, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123)));
                    reflectionFileHelper.WriteProjectMembers((null != projectFile) ? projectFile.Project : null, memberCommentDictionary, codeLanguage, progressMonitor, val,
                            null);
                    reflectionFileHelper.WriteReflectionDocument(Path.Combine(defaultOutputDirectory, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123)), memberCommentDictionary, codeLanguageUsed);

                    // The length check runs after the reflection file is written; when it fails an
                    // error is shown, parented to the host window if one is available, and the
                    // build returns null.
                    if (IsPathTooLong(Path.Combine(defaultOutputDirectory, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123))))
                    {
                        IMessageService messageService = (TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IMessageService)) as IMessageService);
                        if (messageService != null)
                        {
                            WinWrapper winWrapper = new WinWrapper();

                            AmbienceAddInService ambienceAddinService = TalreLio.Core.Services.ServiceManager.Services.GetService(
                                    typeof(AmbienceAddInService)) as AmbienceAddInService;
                            if (ambienceAddinService != null)
                            {
                                if (null != ambienceAddinService.ApplicationObject)
                                {
                                    winWrapper.applicationObject = ambienceAddinService.ApplicationObject;
                                }
                            }

                            messageService.ShowError(winWrapper, LongFileNamesMessage,
                                    TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation");
                        }
                        return null;
                    }

                    // Uses the topic file and the reflection file together to drop topics by id
                    // before the generator runs.
                    RemoveTopicsById(Path.Combine(defaultOutputDirectory, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob122)),
                            Path.Combine(defaultOutputDirectory, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123)));
                    ConfirmStopPreview();
                    Application.DoEvents();

                    string topicsFile = Path.Combine(defaultOutputDirectory, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob122));
                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalWorked();
                        progressMonitor.Worked("Building preview files...This may take some time...", 5);
                    }

                    // Only the method's name is passed to the remote loader, which invokes it
                    // inside the separate domain with the folder, topic file, language and fixed
                    // flags.
                    MethodInfo runMethod = FindRunMethod();
                    try
                    {
                        GetRemoteLoader().Run(runMethod.Name, new object[] { defaultOutputDirectory, topicsFile, codeLanguage, null, null, null, null,
                                false, true, true, true, TalreLio.Core.Constants.Version });
                    }
                    finally
                    {
                        // The finally block unloads the domain even if the run throws, and
                        // clearing the field makes the next GetRemoteLoader create a new one.
                        GetRemoteLoader().Unload();
                        remoteLoader = null;
                    }

                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalWorked();
                    }
                    ConfirmStopPreview();
                    Application.DoEvents();

                    // Generated pages live in the "html" subfolder; if none exist, resultHtmlFile
                    // stays empty.
                    string[] htmlKeys = TalreLio.Core.Services.FileUtilityService.DirectoryGetFiles(Path.Combine(defaultOutputDirectory, "html"), "*.htm");

                    if ((htmlKeys != null) &&
                            (htmlKeys.Length > 0))
                    {
                        // The requested member's page is preferred; when it cannot be resolved,
                        // the first page found is returned instead.
                        resultHtmlFile = GetMemberHtmlFile(currentCodeElement, defaultOutputDirectory, codeLanguageUsed);
                        if ((resultHtmlFile == null) ||
                                (resultHtmlFile.Length == 0))
                        {
                            resultHtmlFile = htmlKeys[0];
                        }
                    }
                    if (progressMonitor != null)
                    {
                        progressMonitor.Done();
                    }
                }
            }

            catch (System.IO.IOException ex)
            {
                // Only disk-full failures get a message. IndexOf must be above zero, which holds
                // because the exception text starts with its type name. Without a message service,
                // or for other IO errors, execution continues to the end and returns whatever page
                // was chosen so far.
                if (ex.ToString().IndexOf("not enough space") > 0)
                {
                    IMessageService msgSrvc = (TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IMessageService)) as IMessageService);
                    if (msgSrvc != null)
                    {
                        WinWrapper winWrapper = new WinWrapper();

                        AmbienceAddInService ambienceAddinService = TalreLio.Core.Services.ServiceManager.Services.GetService(
                                typeof(AmbienceAddInService)) as AmbienceAddInService;
                        if (ambienceAddinService != null)
                        {
                            if (null != ambienceAddinService.ApplicationObject)
                            {
                                winWrapper.applicationObject = ambienceAddinService.ApplicationObject;
                            }
                        }

                        msgSrvc.ShowError(winWrapper, String.Format("There is not enough space on the disk - \"{0}\"", defaultOutputDirectory ?? string.Empty),
                                TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation");
                        return null;
                    }
                }
            }

            catch (System.ComponentModel.WarningException)
            {
            }

            catch (System.Exception ex)
            {
                // Other failures are logged and not rethrown, so the caller gets the current
                // resultHtmlFile, often the empty string.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }

            finally
            {
                try
                {
                    // The current directory is restored; any failure is ignored.
                    if (Directory.Exists(xmlFileTemp))
                    {
                        // Restoring the directory is skipped if it no longer exists, and any error
                        // here is ignored, so cleanup never masks the build result.
                        Directory.SetCurrentDirectory(xmlFileTemp);
                    }
                }
                catch (System.Exception)
                {
                    // not important, just skip
                }
            }
            // The editor objects are stored even after a failed or interrupted build, so later
            // calls use the latest environment and project.
            this.dte = dte;
            this.projectFile = projectFile;

            if (startFromDocBuild == false)
            {
                editPoint = CodeDomHelper.GetEditPointForMember(currentCodeElement, projectFile);
            }

            return resultHtmlFile;
        }
        /// <summary>
        /// Clears the read-only attribute on an existing target, then copies the installed
        /// transform over it. When overwrite is forced and the installed transform is missing, it
        /// returns without copying, keeping the current file. A failed copy is only logged.
        /// </summary>
        private void PrepareMainXsl(string destinationFolder, bool doForceOverwrite)
        {
            //Main Xslt file in destination folder
            string mainSandcastleXsltPath = Path.Combine(destinationFolder, @"Theme\transforms\main_sandcastle.xsl");
            if (File.Exists(mainSandcastleXsltPath))
            {
                File.SetAttributes(mainSandcastleXsltPath, System.IO.FileAttributes.Normal);
            }

            if (doForceOverwrite)
            {
                if (!File.Exists(Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, @"Transforms\help_transformations.xsl")))
                {
                    return;
                }
            }
            if (!SafeFileCopy(Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath,
                        @"Transforms\help_transformations.xsl"), mainSandcastleXsltPath, doForceOverwrite))
            {
                UnhandledExceptionManager.LogHandler("PrepareMainSandcastleXsl-> cannot copy main_sandcastle.xsl.");
            }
        }
    }
}
