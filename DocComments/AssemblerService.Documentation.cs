/*
 * Builds an HTML help preview for one code element and adds edit and delete links to highlighted
 * code titles in a generated page. BuildDocumentation either returns a page already in the output
 * directory or builds a new one in order: it collects member comments, writes XML comments, writes
 * a topic file and a reflection file, prunes topics, then has a remotely loaded method render HTML
 * pages. Calls share instance state through defaultOutputDirectory, remoteLoader, dte, projectFile
 * and editPoint. The topic and reflection files must both exist before pruning and rendering run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Platform;
using TalreLio.Parser.Services;
using EnvDTE;
using EnvDTE80;
using System.Xml;

namespace DocComments
{
    using Directory = System.IO.Directory;
    using File = System.IO.File;

    internal partial class AssemblerService : AbstractService
    {
        /// <summary>
        /// Appends an edit link and a delete link to every div whose class is highlight-title. Each
        /// link's href carries the title's parent id, so a parent with id "c3" gets "edit:code:c3"
        /// and "remove:code:c3". Every such parent must have an id attribute.
        /// </summary>
        private void AddCodeTagLinks(XmlDocument document)
        {
            var titleNodes = document.SelectNodes("//div[@class='highlight-title']");
            // SelectNodes can return null, so a document with no title nodes is left unchanged.
            if (titleNodes != null)
            {
                foreach (XmlNode titleNode in titleNodes)
                {
                    var parentNode = titleNode.ParentNode;

                    // The markup is concatenated onto InnerXml and reparsed as XML, so each title
                    // attribute renders as "Edit <c> tag" and "Delete <c> tag".
                    titleNode.InnerXml = titleNode.InnerXml + string.Format(" <a class=\"IconEditEncoded\" title=\"Edit &lt;c&gt; tag\" href=\"edit:code:{0}\"></a><a class=\"IconDeleteEncoded\" title=\"Delete &lt;c&gt; tag\" href=\"remove:code:{0}\"></a>", 
                        parentNode.Attributes["id"].Value);
                }
            }
        }

        /// <summary>
        /// Returns the path of the page for codeElement. It returns an empty string if the theme
        /// cannot be extracted or TryCheckFile fails. It returns null if there is nothing to
        /// document, XML generation fails, the path is too long, or an exception is reported. With
        /// reuseExisting, an existing page is returned without rebuilding.
        /// </summary>
        internal string BuildDocumentation(_DTE dte, object codeElement, ICompilationUnit compilationUnit, IDoubleProgressMonitor progressMonitor, bool reuseExisting, bool keepComObjects, bool includeFooter)
        {
            this.isAborted = false;

            if (!keepComObjects)
            {
                // Without keepComObjects, COM objects held from an earlier call are released, and
                // editPoint is refreshed at the end.
                this.ReleaseComObjects();
            }

            string result = string.Empty;

            // The output directory is chosen once and kept on the instance, so later calls can
            // reuse pages built into it.
            if (this.defaultOutputDirectory == null)
            {
                this.defaultOutputDirectory = GetUniqueName();
            }

            this.ConfirmStopPreview();

            if (reuseExisting && this.defaultOutputDirectory != null && this.defaultOutputDirectory.Length > 0)
            {
                // The reuse path records the same dte, project file and edit point as a full
                // build, so later edit actions still target this element.
                string existingFile = GetHtmlFileName(codeElement, this.defaultOutputDirectory);

                if (File.Exists(existingFile))
                {
                    this.dte = dte;
                    this.projectFile = compilationUnit.ProjectFile;
                    this.editPoint = CodeModelHelper.GetDeclarationStartPoint(codeElement, compilationUnit.ProjectFile);

                    return existingFile;
                }
            }

            SolutionParserService parserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(ParserService));
            // The parser's progress display is closed before this method drives its own monitor.
            parserService.CloseProgress();

            // Only an empty directory is seeded with the "FlatGray" theme and the footer, so a
            // reused directory keeps its files.
            if (FileUtilityService.IsDirectoryEmpty(this.defaultOutputDirectory))
            {
                if (!ExtractHtmlHelpResource(this.defaultOutputDirectory, "FlatGray"))
                {
                    return string.Empty;
                }

                string[] extractedFiles = FileUtilityService.EnumerateFiles(this.defaultOutputDirectory, "*.*");
                if (extractedFiles != null)
                {
                    foreach (string extractedFile in extractedFiles)
                    {
                        // Setting attributes to Normal clears read-only flags on the extracted
                        // files, so later steps can overwrite them.
                        File.SetAttributes(extractedFile, FileAttributes.Normal);
                    }
                }

                if (compilationUnit.ProjectFile != null)
                {
                    this.PrepareFooter(compilationUnit.ProjectFile.Project, this.defaultOutputDirectory, includeFooter);
                }
            }

            if (progressMonitor != null)
            {
                progressMonitor.Done();
                progressMonitor.TotalWorked();
            }

            // The working directory is saved here and restored in the outer finally on every exit,
            // including the early returns inside.
            string currentDirectory = Directory.GetCurrentDirectory();
            try
            {
                try
                {
                    if (!this.TryCheckFile(this.defaultOutputDirectory))
                    {
                        return string.Empty;
                    }

                    // Language defaults to C# and switches to Basic only when the project is known
                    // to be Visual Basic.
                    CodeLanguage language = CodeLanguage.CSharp;
                    if (compilationUnit.Project != null && compilationUnit.Project.Language == ProjectLanguage.VisualBasic)
                    {
                        language = CodeLanguage.Basic;
                    }

                    // The comments map, keyed by code object, is filled by the collector and then
                    // read by the XML, topic and reflection steps.
                    IDictionary<object, StringBuilder> comments = new Dictionary<object, StringBuilder>();
                    IDictionary<IType, ITypeDeclaration> typeDeclarations = new Dictionary<IType, ITypeDeclaration>();

                    if (progressMonitor != null)
                    {
                        // The progress bar covers five steps, and Worked advances it at each stage
                        // below.
                        progressMonitor.BeginProgress("Building" + (compilationUnit.ProjectFile != null ? " " + Path.GetFileName(compilationUnit.ProjectFile.FullName) : string.Empty) + " file documentation...", 5);
                        progressMonitor.Worked("Collecting member comments...", 1);
                    }

                    DocumentationCollector.CollectUnitComments(comments, typeDeclarations, compilationUnit, language, true);

                    DocumentationCollector.FlushNamespaceDeclarations();
                    this.ConfirmStopPreview();

                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalWorked();
                        progressMonitor.Worked("Building member comments file...", 2);
                    }

                    // DoEvents between stages keeps the IDE's UI responsive during the build.
                    Application.DoEvents();

                    // An empty comment map means the unit has no documentable APIs; the user is
                    // told so and null is returned.
                    if (comments.Count == 0)
                    {
                        if (progressMonitor != null)
                        {
                            progressMonitor.Done();
                            progressMonitor.TotalDone();
                        }
                        Application.DoEvents();

                        NotificationService notificationService = (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
                        notificationService.ShowInformation("No APIs found to document.", GhostDoc.VersionIndependentName);

                        return null;
                    }

                    if (!XmlDocumentationTools.GenerateXmlDocumentation(RegistryValueNames.GetValueName(RegistryValueNames.ValueNameKeys.XmlComments), compilationUnit.Project.DisplayName, comments, language))
                    {
                        return null;
                    }

                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalWorked();
                        progressMonitor.Worked("Building topic file...", 3);
                    }

                    this.ConfirmStopPreview();
                    Application.DoEvents();

                    var topicExporter = new TopicExporter();
                    topicExporter.BeginDocument();
                    // Topics are built from the same comment map and saved under the configured
                    // topics file name in the output directory.
                    topicExporter.AddTopics(comments, language);
                    topicExporter.SaveToFile(Path.Combine(this.defaultOutputDirectory, RegistryValueNames.GetValueName(RegistryValueNames.ValueNameKeys.Topics)));

                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalWorked();
                        progressMonitor.Worked("Building reflection file...", 4);
                    }

                    this.ConfirmStopPreview();
                    Application.DoEvents();

                    var reflectionWriter = new ReflectionXmlWriter();
                    // The reflection file is started, filled with the project's collected members,
                    // then written to the same path.
                    reflectionWriter.WriteAssemblyDocument(Path.Combine(this.defaultOutputDirectory, RegistryValueNames.GetValueName(RegistryValueNames.ValueNameKeys.Reflection)));
                    reflectionWriter.CollectProject(compilationUnit.Project, comments, language);
                    reflectionWriter.WriteReflectionXml(Path.Combine(this.defaultOutputDirectory, RegistryValueNames.GetValueName(RegistryValueNames.ValueNameKeys.Reflection)), comments);

                    // If the reflection path is too long, an error is shown and null is returned.
                    // The dialog is owned by the IDE window when the add-in service exposes one.
                    if (this.IsPathTooLong(Path.Combine(this.defaultOutputDirectory, RegistryValueNames.GetValueName(RegistryValueNames.ValueNameKeys.Reflection))))
                    {
                        IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

                        if (messageService != null)
                        {
                            WinWrapper ownerWindow = new WinWrapper();

                            AmbienceAddInService addInService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                            if (addInService != null)
                            {
                                if (addInService.ApplicationObject != null)
                                {
                                    ownerWindow.applicationObject = addInService.ApplicationObject;
                                }
                            }

                            messageService.ShowError(ownerWindow, LongFileNameWarning, GhostDoc.VersionIndependentName + " - Build Help Documentation");
                        }

                        return null;
                    }

                    // Runs only after both files exist, since it reads the reflection file to
                    // prune the topics file.
                    this.RemoveUnlistedTopics(Path.Combine(this.defaultOutputDirectory, RegistryValueNames.GetValueName(RegistryValueNames.ValueNameKeys.Topics)), Path.Combine(this.defaultOutputDirectory, RegistryValueNames.GetValueName(RegistryValueNames.ValueNameKeys.Reflection)));

                    Application.DoEvents();

                    string topicFile = Path.Combine(this.defaultOutputDirectory, RegistryValueNames.GetValueName(RegistryValueNames.ValueNameKeys.Topics));

                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalWorked();
                        progressMonitor.Worked("Building preview files...", 5);
                    }

                    // Copies lightweight_gd.css over lightweight.css. The last argument is true
                    // only when no progress monitor was passed.
                    bool styleCopied = CopyFileWithRetry(Path.Combine(this.defaultOutputDirectory, "Styles\\lightweight_gd.css"),  Path.Combine(this.defaultOutputDirectory, "Styles\\lightweight.css"), progressMonitor == null);

                    // The render method is picked by position: index 1 is the second method in
                    // declaration order.
                    MethodInfo[] remoteMethods = GetRemoteMethodsInDeclarationOrder();

                    try
                    {
                        // Passes the output directory, the topic file and the language, then four
                        // nulls and four flags (false, true, true, true).
                        this.GetRemoteLoader().Run(remoteMethods[1].Name, true, new object[] { this.defaultOutputDirectory, topicFile, language, null, null, null, null, false, true, true, true });
                    } 
                    finally 
                    {
                        // The loader is always unloaded and cleared, so the next GetRemoteLoader
                        // call starts a fresh one.
                        this.GetRemoteLoader().Unload();

                        this.remoteLoader = null;
                    }

                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalWorked();
                    }

                    this.ConfirmStopPreview();
                    Application.DoEvents();

                    // The page for codeElement is preferred. If no name is found for it, the first
                    // .htm file is used; if the html folder is empty, result stays empty.
                    string[] htmlFiles = FileUtilityService.DirectoryGetFiles(Path.Combine(this.defaultOutputDirectory, "html"), "*.htm");
                    if (htmlFiles != null && htmlFiles.Length > 0)
                    {
                        result = GetHtmlFileName(codeElement, this.defaultOutputDirectory);
                        if (result == null || result.Length == 0)
                        {
                            result = htmlFiles[0];
                        }
                    }

                    if (progressMonitor != null)
                    {
                        progressMonitor.Done();
                    }
                }
                catch (WarningException)
                {
                } 
                catch (Exception ex)
                {
                    // Other exceptions go to the generic handler and return null. A
                    // WarningException, caught above, instead falls through and returns whatever
                    // result held.
                    UnhandledExceptionManager.GenericExceptionHandler(ex);
                    return null;
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(currentDirectory);
            }

            // The IDE, project file and edit point are stored for later edit actions. editPoint is
            // recomputed only when COM objects were released at the start.
            this.dte = dte;
            this.projectFile = compilationUnit.ProjectFile;
            if (!keepComObjects)
            {
                this.editPoint = CodeModelHelper.GetDeclarationStartPoint(codeElement, compilationUnit.ProjectFile);
            }

            return result;
        }
    }
}
