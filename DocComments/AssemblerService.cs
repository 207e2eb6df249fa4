/*
 * Builds an HTML help page for one code element. BuildHelpFromProject re-resolves the remembered
 * edit point and hands the element to BuildDocumentation or BuildHelpCore. BuildHelpCore gathers
 * the XML comments of the element, or of its parent for members, and writes comment, topic and
 * reflection files into an output directory kept in a field. It then runs a method of
 * NonExpiringRemoteObject through a RemoteLoader to produce the HTML, and returns the path of the
 * page. After each build, the DTE, project file and edit point are stored, so BuildHelpFromProject
 * returns null until BuildHelpCore has run once.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.Gui.Dialogs;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using EnvDTE80;
using TalreLio.Parser.Services;
using System.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace DocComments
{
	partial class AssemblerService : AbstractService
	{
		private const string CommentsFileFormat = "{0}_comments.xml";
		private const string LongFileNameWarning = "We have detected one or more file names that are longer than allowed in the Windows OS. You need to turn OFF \"User modern URLs\" in the Build Help Documentation to be able to produce documentation.";
		private const string GhostDocTypeNameFormat = "TalreLio.GhostDoc`{0}";
		private const string GhostDocPreviewTypeNameFormat = "TalreLio.GhostDoc.Preview`{0}";
		private const string GhostDocWysiwygTypeNameFormat = "TalreLio.GhostDoc.WYSIWYG`{0}";
		private const string StopBuildHelpPrompt = "Are you sure want to stop the building help file process?";
		private const string StopBuildPreviewPrompt = "Are you sure want to stop the building preview process?";

		/// <summary>
		/// Assigned lazily by BuildHelpCore and reused by every later build.
		/// ReleaseIntermediateFiles resets it to null only after a successful delete, so a failed
		/// delete leaves later builds reusing the same directory.
		/// </summary>
		private string defaultOutputDirectory;
		private string documentDirectory;
		private string flatMainOutputDirectory;
		private string lastDocumentNote;
        
        /// <summary>
        /// Cached by GetRemoteLoader; BuildHelpCore unloads it and sets it to null after each run,
        /// so every build gets a fresh loader.
        /// </summary>
        private RemoteLoader remoteLoader;
		private System.Windows.Forms.Timer progressTimer;
		private WaitDialogForm waitDialog;
		/// <summary>
		/// Together with projectFile and editPoint, stored at the end of BuildHelpCore and read by
		/// BuildHelpFromProject to rebuild for the same element.
		/// </summary>
		private _DTE dte;
		private IProjectFile projectFile;
		private EditPoint editPoint;
		/// <summary>
		/// Reset to false at the start of every BuildHelpCore call.
		/// </summary>
		private bool isAborted;
		private XmlDocument commentsDocument;
		private BuildStateHandler buildStateHandler;
		private BuildStateHandler flatMainSectionProcessor;

		public AssemblerService()
		{
		}

        /// <summary>
        /// Shared by all instances because it is static; the initial capacity of 1024 * 5 is 5120
        /// characters, and it grows beyond that as needed.
        /// </summary>
        private static readonly StringBuilder fileTextBuilder = new StringBuilder(1024 * 5);

		private RemoteLoader GetRemoteLoader()
		{
			// Created on first use; the loader domain is named after the current domain's friendly
			// name plus a suffix, and the remote type is NonExpiringRemoteObject.
			if (remoteLoader == null)
			{
				remoteLoader = new RemoteLoader(AppDomain.CurrentDomain.FriendlyName + " SC Loading Domain", 
					          OSHelper.GetAssemblyPath(), 
					          typeof(NonExpiringRemoteObject).ToString());
			}
			return remoteLoader;
		}

		/// <summary>
		/// The public instance methods declared on NonExpiringRemoteObject, in declaration order,
		/// which their metadata tokens follow; GetMethods returns them in no particular order, and
		/// the remote method is picked by position.
		/// </summary>
		private static MethodInfo[] GetRemoteMethodsInDeclarationOrder()
		{
			MethodInfo[] methods = typeof(NonExpiringRemoteObject).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			Array.Sort(methods, delegate(MethodInfo left, MethodInfo right) { return left.MetadataToken.CompareTo(right.MetadataToken); });
			return methods;
		}

		internal bool GetIsAborted()
		{
			return isAborted;
		}

		internal void SetIsAborted(bool value)
		{
			isAborted = value;
		}

		internal string GetHelpDirectory()
		{
			return defaultOutputDirectory;
		}

		internal string GetOutputPath()
		{
			return lastDocumentNote;
		}

		internal void ReleaseIntermediateFiles()
		{
			// Both checks matter: the field is null after a successful delete, and the directory
			// may already be gone from disk.
			if(defaultOutputDirectory!= null)
			{
				if(Directory.Exists(defaultOutputDirectory))
				{
					// Read the project setting to see if 
					// we need to remove the intermediate files
					IPropertyService properService = (IPropertyService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService)));
					// The setting defaults to true, so intermediates are deleted unless it is
					// turned off.
					bool allowDelete = properService.GetProperty("CleanHelpFileIntermediates", true);
					if(allowDelete)
					{
						try
						{
							// Recursive delete; any failure, such as a locked file, is swallowed
							// and the field keeps its value, so a later call retries the same
							// directory.
							Directory.Delete(defaultOutputDirectory, true);
							defaultOutputDirectory = null;
						}
						catch(Exception)
						{}
					}
				}
			}
		}


		/// <summary>
		/// Builds help documentation for the code element at the remembered edit point
		/// </summary>
		internal string BuildHelpFromProject(IDoubleProgressMonitor monitor, bool showStatus)
		{
			// Only an earlier BuildHelpCore call sets editPoint, so before the first build this
			// returns null.
			if (this.editPoint != null)
			{
				ICompilationUnit unit = null;
				IParserService parserService = (IParserService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService)));
				if (parserService != null)
				{
					// unit stays null when no parser service is registered, which sends the build
					// down the BuildHelpCore path below.
					unit = parserService.GetCompilationUnitFromProjectFile(this.projectFile);
				}

				object codeObject = GetObjectAtCursor(this.editPoint, this.projectFile, unit);
				if (codeObject != null)
				{
					if (unit != null)
					{
						// Both paths pass reuseExisting false and the dummy flag true, so
						// BuildHelpCore neither calls ReleaseComObjects nor moves the remembered
						// edit point.
						return this.BuildDocumentation(this.dte, 
						                               codeObject, 
						                               unit, 
						                               monitor, 
						                               false, 
						                               true, 
						                               showStatus);
					}
                
					return this.BuildHelpCore(this.dte, 
						                      codeObject, 
						                      this.projectFile, 
						                      monitor, 
						                      false, 
						                      true, 
						                      showStatus);
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the path of the page. It returns an empty string when resource extraction or
		/// TryCheckFile fails, when an exception is caught before a page is found, or when no .htm
		/// is produced. It returns null when no comments are found, the XML comment file fails, or
		/// the reflection path is too long.
		/// </summary>
		internal string BuildHelpCore(_DTE dte, object codeObject, IProjectFile projectFile, IDoubleProgressMonitor monitor, bool reuseExisting, bool dummyParentObjForProgressName, bool displayProgres)
		{
            this.isAborted = false;

            // Only direct callers, which pass false, trigger ReleaseComObjects.
            if (!dummyParentObjForProgressName)
            {
                ReleaseComObjects();
            }

			string helpFileOutputPath = string.Empty;

			if (defaultOutputDirectory == null)
			{
				defaultOutputDirectory = GetUniqueName();
			}

            // With reuseExisting set, an already generated page for this element is returned
            // without rebuilding; the state is still remembered as at the end of a full build.
            if (reuseExisting && defaultOutputDirectory != null)
            {
                if (defaultOutputDirectory.Length > 0)
                {
                    string existingFileName = GetHtmlFileName(codeObject, defaultOutputDirectory);
                    if (File.Exists(existingFileName))
                    {
						this.dte = dte;
						this.projectFile = projectFile;
						this.editPoint = CodeModelHelper.GetDeclarationStartPoint(codeObject, projectFile);
						return existingFileName;
                    }
                }
            }
            
			SolutionParserService parser = (SolutionParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ParserService));
            parser.CloseProgress();

            // Template resources are extracted only into an empty directory, so later builds into
            // the same directory overwrite just the generated files.
            if (FileUtilityService.IsDirectoryEmpty(defaultOutputDirectory))
            {
				if (!ExtractHtmlHelpResource(defaultOutputDirectory, "FlatGray"))
				{
					return string.Empty;
				}

				string [] deleteList = FileUtilityService.EnumerateFiles(defaultOutputDirectory, "*.*");
				if (deleteList != null)
				{
					foreach(string fileName in deleteList)
					{
						// Extracted files are set to Normal, clearing read-only, so they can be
						// overwritten by later builds and removed by the recursive delete in
						// ReleaseIntermediateFiles.
						File.SetAttributes(fileName, FileAttributes.Normal);
					}
				}

                PrepareFooter(projectFile.Project, defaultOutputDirectory, displayProgres);
            }

            if (monitor != null)
            {
                ((IProgressMonitor)monitor).Done();
                monitor.TotalWorked();
            }

            ConfirmStopPreview();

            // Saved here and restored in the outer finally, whatever happens in the build steps.
            string currentDirectory = Directory.GetCurrentDirectory();
            try
            {
                try
                {
					if (!TryCheckFile(defaultOutputDirectory))
					{
						return string.Empty;
					}

					CodeLanguage language = CodeLanguage.CSharp;

					if (monitor != null)
					{
                        ((IProgressMonitor)monitor).BeginProgress(string.Concat("Building ", Path.GetFileName(projectFile.FullName), " file documentation..."), 5);
                    
                        ((IProgressMonitor)monitor).Worked("Collecting member comments...", 1);                    
					}

					IDictionary<object, StringBuilder> codeElementComments = new Dictionary<object, StringBuilder>();			
					object codeObj = codeObject;

					// Properties, events, variables and functions are replaced by their parent, so
					// comments for the whole containing element are collected; any other element
					// is used as is and must cast to CodeElement.
					if (codeObject is CodeProperty)
					{
						codeObj = (codeObject as CodeProperty).Parent;
					}
					else if (codeObject is CodeEvent)
					{
						codeObj = (codeObject as CodeEvent).Parent;
					}
					else if (codeObject is CodeVariable2)
					{
						codeObj = (codeObject as CodeVariable2).Parent;
					}
                    else if (codeObject is CodeFunction2)
                    {
                        codeObj = (codeObject as CodeFunction2).Parent;
                    }
                    UnhandledExceptionManager.LogHandler("XmlCommentsHelper.BuildCodeElementCommentDictionary");
					DocumentationCollector.CollectCodeElementComments(codeElementComments, (CodeElement)codeObj, language, true);

					if (monitor != null)
					{
						monitor.TotalWorked();
                    
						((IProgressMonitor)monitor).Worked("Building member comments file...", 2);
					}
                    UnhandledExceptionManager.LogHandler("BuildCodeElementCommentDictionary: " + String.Format("{0}", codeElementComments.Count));
                    ConfirmStopPreview();
                    Application.DoEvents();
                    // With nothing to document, progress is closed, the user is told, and null is
                    // returned before any file is written.
                    if (codeElementComments.Count == 0) 
                    {
                        if (monitor != null)
                        {
                            ((IProgressMonitor)monitor).Done();
                            monitor.TotalDone();
                        }
                        Application.DoEvents();
                        NotificationService dialogService = (NotificationService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(NotificationService)));
                        dialogService.ShowInformation("No APIs found to document.", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
                        return null;
                    }
                    UnhandledExceptionManager.LogHandler("XmlDocumentationFileHelper.Generate");
					// Build member comments file
					if (!XmlDocumentationTools.GenerateXmlDocumentation(Path.Combine(defaultOutputDirectory, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.Comments)), projectFile.Project.DisplayName, codeElementComments, language))
					{
						return null;
					}

					if (monitor != null)
					{
						monitor.TotalWorked();

						((IProgressMonitor)monitor).Worked("Building topic file...", 3);
					}
                    ConfirmStopPreview();
                    Application.DoEvents();
                    UnhandledExceptionManager.LogHandler("HtmlTopicFileHelper.Generate");                                
                    // Build topic files
					TopicExporter topicHelper = new TopicExporter();
					topicHelper.BeginDocument();
					topicHelper.AddTopics(codeElementComments, language);
					topicHelper.SaveToFile(Path.Combine(defaultOutputDirectory, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.Topics)));

					if (monitor != null)
					{
						monitor.TotalWorked();
						
						((IProgressMonitor)monitor).Worked("Building reflection file...", 4);
					}
                    ConfirmStopPreview();
                    Application.DoEvents();
                    // Build reflection file
					ReflectionXmlWriter reflectionHelper = new ReflectionXmlWriter();
					reflectionHelper.WriteAssemblyDocument(Path.Combine(defaultOutputDirectory, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.Reflection)));
					reflectionHelper.CollectProject((projectFile != null) ? projectFile.Project : null, codeElementComments, language);
					reflectionHelper.WriteReflectionXml(Path.Combine(defaultOutputDirectory, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.Reflection)), codeElementComments);

					// When the reflection path is too long, an error is shown, owned by the
					// add-in's application window when one is available, and the build stops with
					// null.
					if (IsPathTooLong(Path.Combine(defaultOutputDirectory, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.Reflection))))
					{
						IMessageService messageService = (IMessageService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IMessageService)));
						if (messageService != null)
						{
							WinWrapper owner = new WinWrapper();
							AmbienceAddInService addInService = (AmbienceAddInService)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(AmbienceAddInService)));
							if (addInService != null)
							{
								if (addInService.ApplicationObject != null)
								{
									owner.applicationObject = addInService.ApplicationObject;
								}
							}
							messageService.ShowError(owner, LongFileNameWarning, string.Concat(TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, " - Build Help Documentation"));
						}
						return null;
					}

					RemoveUnlistedTopics(Path.Combine(defaultOutputDirectory, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.Topics)), Path.Combine(defaultOutputDirectory, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.Reflection)));
                    ConfirmStopPreview();
                    Application.DoEvents();

					string helpPath = Path.Combine(defaultOutputDirectory, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.Topics));

					if (monitor != null)
					{
						monitor.TotalWorked();

						((IProgressMonitor)monitor).Worked("Building preview files...", 5);
					}

                    // Copies lightweight_gd.css over lightweight.css; the third argument is true
                    // only when no monitor is given.
                    bool adjustCSS = CopyFileWithRetry(Path.Combine(defaultOutputDirectory, "Styles\\lightweight_gd.css"),
                                                       Path.Combine(defaultOutputDirectory, "Styles\\lightweight.css"),
                                                       monitor == null);
				    try
				    {
                        // The remote method takes eleven positional arguments: output directory,
                        // topics path, language, then false at index 7 and true at 8 to 10, while
                        // 3 to 6 stay null.
                        object[] arguments = new object[11];
                        arguments[0] = defaultOutputDirectory;
                        arguments[1] = helpPath;
                        arguments[2] = language;
                        arguments[7] = false;
                        arguments[8] = true;
                        arguments[9] = true;
                        arguments[10] = true;

                        // Index 1 is the second public method declared on NonExpiringRemoteObject,
                        // so reordering that class's methods changes which one runs; its result is
                        // not used.
                        MethodInfo[] remoteMethods = GetRemoteMethodsInDeclarationOrder();
                        object result = this.GetRemoteLoader().Run(
							    remoteMethods[1].Name,
							    arguments);
                    }
				    finally
				    {						
						// Runs even when the remote call throws, so a failed build never leaves a
						// loader behind for the next one.
						GetRemoteLoader().Unload();
						remoteLoader = null;
				    }

					if (monitor != null)
					{
						monitor.TotalWorked();
					}
					ConfirmStopPreview();
					Application.DoEvents();
                    // Determine the output file name to return
					string[] helpFiles = FileUtilityService.DirectoryGetFiles(Path.Combine(defaultOutputDirectory, "html"), "*.htm");
					if(helpFiles != null && helpFiles.Length > 0)
					{
						helpFileOutputPath = GetHtmlFileName(codeObject, defaultOutputDirectory);
                        
                        if (helpFileOutputPath == null || helpFileOutputPath.Length == 0)
						{
							helpFileOutputPath = helpFiles[0];
						}
					}
					// progress completed.
					if (monitor != null)
					{
						((IProgressMonitor)monitor).Done();
					}
				}
				catch(WarningException)
				{
				}
				catch (Exception exception)
				{
					UnhandledExceptionManager.LogExceptionHandler(exception);
				}                
			}
			finally
			{
				Directory.SetCurrentDirectory(currentDirectory);
			}
            
			// Remember the setting for iterative comment generation
			this.dte = dte;
			this.projectFile = projectFile;
            if (!dummyParentObjForProgressName)
            {
                this.editPoint = CodeModelHelper.GetDeclarationStartPoint(codeObject, projectFile);
            }

			return helpFileOutputPath;
		}
	}
}
