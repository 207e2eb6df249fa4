/*
 * Builds help documentation from the selected projects of an open solution and returns the folder
 * or file path the last output step produced, or null or an empty string when the build stops. For
 * each selected project it parses the source files (or reads the development environment's code
 * model for managed C++ projects), collects member comments, writes a per-project comments XML
 * file, and adds the members to a shared topic index and a shared reflection writer. After the
 * loop it saves the solution topic and reflection files, builds a TOC through an XSL transform,
 * and runs a remote loader. Each enabled output format (HTML Help 1, Help Viewer, website) is then
 * compiled in turn, each step taking the path the previous one returned. ConfirmStopHelpFile is
 * called between stages, and a progress monitor and an output pane report progress when present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Spelling.Services;
using Constants = TalreLio.Core.Constants;
using Platform = TalreLio.GhostDoc.Platform;
using CodeLanguage = TalreLio.GhostDoc.CodeLanguage;
using ProjectLanguage = TalreLio.CodeObjectModel.Reflection.ProjectLanguage;

namespace DocumentationMaintenance
{
    internal partial class HelpDocumentationBuilder : AbstractService
    {
		/// <summary>
		/// A null obj selects command mode, which writes progress lines to the output pane. A null
		/// selectedProjects is only logged here, and the project loop further down is then skipped.
		/// The result is null on most failures. It is an empty string when theming or TryRunBuild
		/// fails. Otherwise it is the path returned by the last enabled compile step, or the help
		/// folder when only the IntelliSense format is enabled.
		/// </summary>
		public string ShowCommentPreview(object obj, object doc, ISolution openSolution,
			string[] selectedProjects, string projectSbProjPath, string commentsSbProj,
			IDoubleProgressMonitor monitor, bool refreshProj,
			bool buildProj, ApiTopicWriter.MemberSource memberSource)
		{
			UnhandledExceptionManager.LogHandler("ShowCommentPreview started...");
			var projectRelatedFiles = new List<IProjectFile>();
			bool cmdMode = (obj == null);
			UnhandledExceptionManager.LogHandler("ShowCommentPreview: " + (cmdMode == false ? "VS mode." : "cmd mode"));

			OutputViewService outputWindowPane = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
			if (selectedProjects == null)
			{
				UnhandledExceptionManager.LogHandler("ShowCommentPreview->selectedProjects is NULL.");
				if (outputWindowPane != null)
					outputWindowPane.AddRow("  There is no project selected in the configuration file...\n");
			}	

			// The building flag is cleared before any early return, so a missing solution or tool
			// leaves it false.
			isBuilding = false;

			if (openSolution == null) return null;

			SolutionPropertyService solutionProperties = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));

			// Only HTML Help 1 is enabled by default. The other three formats default to off
			// unless set in the solution properties.
			bool isHtmlHelp1 = solutionProperties.GetProperty("HelpFileFormatHtmlHelp1", true);			
			bool isVSIntelliSenseFile = solutionProperties.GetProperty("HelpFileFormatVSIntelliSenseFile", false);				
			bool isMsHelpViewerFileFormat = solutionProperties.GetProperty("HelpFileFormatMSHelpViewer", false);
			bool isWebsiteFileFormat = solutionProperties.GetProperty("HelpFileFormatWebSite", false);
			string compilerPath = string.Empty;

			// The HTML Help compiler is checked only when HTML Help 1 output is requested, and its
			// absence ends the build with null. Its path is read on the next line in every case
			// that gets past this check.
			if ((isHtmlHelp1 == true) && (XmlDocumentationFileHelper.IsHtmlHelpWorkshopInstalled() == false))
			{
				if (cmdMode == true)
				{
					MessageBox.Show(
						"You do not have HTML Help Workshop installed. You can download and install it " +
						"from <a href=\"http://vendor.example/fwlink/hhc\">HTML Help Workshop download.</a>");
				}
				else
				{
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(
						"You do not have HTML Help Workshop installed. You can download and install it " +
						"from <a href=\"http://vendor.example/fwlink/hhc\">HTML Help Workshop download.</a>");
				}

				return null;
			}
			compilerPath = XmlDocumentationFileHelper.GetHtmlHelpWorkshopPath();
						
			ConfirmStopHelpFile();

			// When no monitor is given, true is passed, and the same monitor-is-null flag is also
			// passed to PrepareMainXsl and SafeFileCopy.
			string path = GetUniqueHelpFolder(monitor == null);
			
			if (monitor != null)
				monitor.BeginProgress("Preparing...", 1);

			if (cmdMode == true)
				outputWindowPane.AddRow("  Building Help Documentation...\n");

			// The theme is copied only into an empty folder, so a reused folder keeps its existing
			// theme files. A failed theme copy returns an empty string rather than null.
			if (FileUtilityService.IsDirectoryEmpty(path))
			{
				if (!ApplyHtmlHelpTheme(path))
					return string.Empty;
			}
			PrepareMainXsl(path, (monitor == null));

			if (monitor != null)
			{
				monitor.Done();
				monitor.TotalWorked();
			}

			ConfirmStopHelpFile();

			// GetTempFileName creates a real empty file, which the finally block deletes. Any
			// error during that delete is swallowed.
			string tempFilePath = Path.GetTempFileName();
			IDictionary<object, StringBuilder> globalMemberComments;
			string[] dirs;
			TopicIndexWriter topicIndexWriter;
			ReflectionXmlWriter reflectionXmlWriter;
			ProjectListDictionary projects;

			try
			{
				if (!TryRunBuild(path))
				{
					return string.Empty;
				}					

				// The script variant of utilities_reference.xsl is swapped in for this build. The
				// finally block swaps the original back, whether the build succeeds, returns early
				// or throws.
				FileUtilityService.SwapFiles("Theme\\transforms\\utilities_reference.xsl",
					"Theme\\transforms\\utilities_reference_script.xsl",
					"Theme\\transforms\\utilities_reference_original.xsl");

				// Collects members from all projects for the solution-wide reflection file. When
				// two projects share a key, the first project's comment is kept.
				globalMemberComments = new Dictionary<object, StringBuilder>();
				
				XmlDocumentationFileHelper.CopyUserImageFolder(path);

				// Every file in the folder is reset to normal attributes so that read-only theme
				// files can be overwritten by later steps.
				dirs = FileUtilityService.EnumerateFiles(path, "*.*");
				if (dirs != null)
				{
					foreach (string file in dirs)
						File.SetAttributes(file, FileAttributes.Normal);
				}

				topicIndexWriter = new TopicIndexWriter();
				topicIndexWriter.BeginDocument();

				reflectionXmlWriter = new ReflectionXmlWriter();
				// The reflection writer is opened once for the whole solution. Each project adds
				// its members to it, and WriteReflectionDocument later writes it to this same
				// path.
				reflectionXmlWriter.WriteAssemblyHeader(Path.Combine(path, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123)));

				projects = openSolution.Projects;				
				if (projects != null && selectedProjects != null)
				{
					int projectsCount = projects.Count;
				
					string fileNameComments;
					string pathAndFileNameOfResultCommentsFile;
					TalreLio.GhostDoc.CodeLanguage projectLanguage;
					string projectName;
					IProject project;
					ProjectFileListDictionary docFiles;
					for (int i = 0; i < projectsCount; i++)
					{						
						project = projects[i];

						projectName = project.Name;
						// When two projects share a display name, selection is matched against
						// UniqueName instead, so the configured names must use that form in such
						// solutions.
						if (openSolution.HasProjectNameDuplicates())
						{
							projectName = project.UniqueName;
						}

						if (project == null || Array.IndexOf(selectedProjects, projectName) < 0)
						{
							continue;
						}
						
						ConfirmStopHelpFile();

						ApplyHelpFileHeader(project, path);
						PrepareFooter(project, path, refreshProj);

						// Any language other than Visual Basic or C++ is documented as C#.
						projectLanguage = CodeLanguage.CSharp;
						if (project != null)
						{
							if (project.Language == TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic)
							{
								projectLanguage = CodeLanguage.Basic;
							}
							else if (project.Language == TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CPlusPlus)
							{
								projectLanguage = CodeLanguage.CPlusPlus;
							}
						}	
					
						if (monitor != null)
							monitor.BeginProgress("Building " + project.Name + " documentation...", 10);

						if (monitor != null)
							monitor.Worked("Collecting member comments...", 1);

						if (cmdMode == true)
							outputWindowPane.AddRow("  Collecting member comments for \"" + projectName + "\" project...\n");
						
						IDictionary<object, System.Text.StringBuilder> perProjectMemberComments = new Dictionary<object, System.Text.StringBuilder>();

						// These caches are fresh for each project but shared by all files within
						// it, so types split across files are gathered together.
						IDictionary<IType, ITypeDeclaration> types = new Dictionary<IType, ITypeDeclaration>();							
						IDictionary<string, object> unitCache = new Dictionary<string, object>();

						if (projectLanguage != CodeLanguage.CPlusPlus)
						{
							docFiles = project.ProjectFiles;
							if (docFiles != null)
							{
								int fileCount = docFiles.Count;

								for (int j = 0; j < fileCount; j++)
								{
									IProjectFile file = docFiles[j];
									UnhandledExceptionManager.IsLogToOutputWindow = true;
									SolutionLoader parserService = (SolutionLoader)ServiceManager.Services.GetService(typeof(SolutionLoader));
									UnhandledExceptionManager.IsLogToOutputWindow = true;
									IParseInformation info = parserService.ParseFile(file, Languages.Ambience);
									if (info != null)
									{
										ICompilationUnit unit = info.CompilationUnit;
										if (unit != null)
										{
											bool errorsDuringCompile = unit.ErrorsDuringCompile;
											// Build comment file for this project
											HelpFileBuilder.CollectFileDocumentation(perProjectMemberComments, types, unitCache, unit, projectLanguage, false);

											UnhandledExceptionManager.LogHandler(
												string.Format("memberComments count: {0}", perProjectMemberComments.Count));
										}
										else
										{
											UnhandledExceptionManager.LogHandler(
												string.Format("unit is NULL for file: {0}", file.FullName));
										}
									}
								}

								// The namespace cache is cleared after each project so that
								// namespaces from one project do not carry over into the next.
								HelpFileBuilder.ClearNamespaceCache();
							}							
						}
						else
						{
							// C++ projects are not parsed. Managed ones are read from the
							// environment's code model, while unmanaged ones are only logged and
							// leave perProjectMemberComments empty. Exceptions from the code model
							// are logged and do not stop the build.
							if (project.IsManaged == true)
							{
								EnvDTE.Project dteProject = CodeDomHelper.FindProjectByName(project.Name);

								if (dteProject != null)
								{
									try
									{
										EnvDTE.CodeModel codeModel = dteProject.CodeModel;
										if (codeModel != null)
										{
											HelpFileBuilder.CollectCodeElements(perProjectMemberComments, codeModel.CodeElements, projectLanguage, false);
										}
										else
										{
											UnhandledExceptionManager.LogHandler(
												"CPP Project \"" + project.Name + "\": codeModel is null");
										}

									}
									catch (Exception ex)
									{
										UnhandledExceptionManager.LogExceptionHandler("ShowCommentPreview: ", ex);
									}
								}
								else
								{
									UnhandledExceptionManager.LogHandler(
										"CPP Project \"" + project.Name + "\": dteProject is null");
								}
							}
							else
							{
								UnhandledExceptionManager.LogHandler(
									"CPP Project \"" + project.Name + "\" is not managed.");
							}
						}

						if (monitor != null)
							monitor.TotalWorked();

						if (monitor != null)
							monitor.Worked("Building member comments file...", 2);

						if (cmdMode == true)
							outputWindowPane.AddRow("  Building member comments file for \"" + projectName
														+ "\" project...\n");

						Application.DoEvents();
						
						// Writes the per-project comments XML file into the help folder, named
						// from the project's display name plus a suffix. A false result aborts the
						// whole build with null, even if later projects are still pending.
						if (!XmlDocumentationFileHelper.GenerateXmlDocumentationFile(Path.Combine(path, project.DisplayName + "_" + BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob121)), project.DisplayName, perProjectMemberComments, projectLanguage, isMsHelpViewerFileFormat, memberSource, false))
						{
							UnhandledExceptionManager.LogHandler("XmlDocumentationFileHelper.Generate returns FALSE.");
							return null;
						}

						if (monitor != null)
							monitor.TotalWorked();

						if (isVSIntelliSenseFile == true)
						{							
							// The IntelliSense file is copied next to the project file, named
							// after the assembly. When AssemblyName is null, the comments file
							// name with any "_comments.xml" part removed is used before ".xml" is
							// added.
							fileNameComments = project.DisplayName + "_" + BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob121);
							pathAndFileNameOfResultCommentsFile = Path.Combine(projectSbProjPath,
								(project.AssemblyName ?? fileNameComments.Replace("_comments.xml", string.Empty))
								+ ".xml");
						
							bool docGenerated = SafeFileCopy(
								Path.Combine(path, fileNameComments),
								pathAndFileNameOfResultCommentsFile,
								(monitor == null));

							HelpFileBuilder.RemoveEmptyXmlMembers(pathAndFileNameOfResultCommentsFile);

							// When IntelliSense is the only enabled format, the project skips
							// topic and reflection building. The check after the loop then returns
							// the help folder.
							if (isHtmlHelp1 == false &&
								isMsHelpViewerFileFormat == false &&
								isWebsiteFileFormat == false)
							{
								// Do not continue to build docs.
								continue;
							}
						}

						ConfirmStopHelpFile();

						if (monitor != null)
						{
							monitor.Worked("Building topic file...", 3);
							Application.DoEvents();
						}

						if (cmdMode == true)
							outputWindowPane.AddRow("  Building topic file for \"" + projectName + "\" project...\n");

						Application.DoEvents();

						// Topics from every project accumulate in the one index writer, which is
						// saved once after the loop.
						topicIndexWriter.AddTopics(perProjectMemberComments, projectLanguage, memberSource);

						if (monitor != null)
							monitor.TotalWorked();

						ConfirmStopHelpFile();

						// Precalculate the amount of work that will be done in this step
						int precalculatedWork = 0;
						if (monitor != null)
						{
							// The step size scales with the member count, and 40% of it is
							// reserved before writing the reflection data. For example, 30 members
							// give 3000/60 = 50 units, of which 20 are marked worked at once and
							// the remaining 30 are left for WriteProjectMembers.
							int work = (perProjectMemberComments.Count) * 100 / 60;
							monitor.BeginProgress("Building " + project.Name + " documentation...", work);

							// Make room for 40% of the progress bar
							precalculatedWork = (int)(work * 0.4);

							monitor.Worked("Building reflection file...", precalculatedWork);
							Application.DoEvents();
						}

						if (cmdMode == true)
							outputWindowPane.AddRow("  Building reflection file for \"" + projectName
														+ "\" project...\n");

						reflectionXmlWriter.WriteProjectMembers(project, perProjectMemberComments, projectLanguage,
														monitor, precalculatedWork, memberSource);

						if (monitor != null)
							monitor.TotalWorked();

						Application.DoEvents();

						// Populate master doc dictionary
						string msg = "Populating global members + ";
						msg = msg + perProjectMemberComments.Count.ToString();
						UnhandledExceptionManager.LogHandler(msg);
						
						// Merges into the global dictionary without replacing keys that are
						// already present, so the first project to contribute a member wins.
						foreach (KeyValuePair<object, StringBuilder> kvp in perProjectMemberComments)
						{
							if (!globalMemberComments.ContainsKey(kvp.Key))
							{
								globalMemberComments.Add(kvp.Key, kvp.Value);
							}
						}

						if (monitor != null)
							monitor.Done();

						ConfirmStopHelpFile();
						Application.DoEvents();
					}

					if (isVSIntelliSenseFile == true &&
						isHtmlHelp1 == false &&
						isMsHelpViewerFileFormat == false &&
						isWebsiteFileFormat == false)
					{
						return path;
					}

					// The parsing-errors prompt is shown only when projectRelatedFiles is
					// non-empty. Answering anything but Yes activates the output pane and ends
					// with null.
					if (projectRelatedFiles.Count > 0)
					{
						IMessageService service = (IMessageService)ServiceManager.Services.GetService(
													typeof(IMessageService));
						if (service != null)
						{
							DialogResult r = service.AskExclamation(ParsingErrorsMessage,
								Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation",
								MessageBoxButtons.YesNo);

							if (r != DialogResult.Yes)
							{
								if (outputWindowPane != null)
									outputWindowPane.Activate();

								if (monitor != null)
								{
									monitor.Done();
									monitor.TotalDone();
								}

								Application.DoEvents();
								return null;
							}
						}
					}
					string msgGlobal = "globalMemberComments: ";
					msgGlobal = msgGlobal + globalMemberComments.Count.ToString();
					UnhandledExceptionManager.LogHandler(msgGlobal);
					// A solution with no members, or with only namespaces, stops here with an
					// informational message instead of producing an empty help file.
					if (globalMemberComments.Count == 0 || HasOnlyNamespaces(globalMemberComments))
					{
						if (monitor != null)
						{
							monitor.Done();
							monitor.TotalDone();
						}

						Application.DoEvents();

						if (cmdMode == true)
							outputWindowPane.AddRow("  No code elements found to include into the help documentation. Please make sure you are using correct help configuration and check the Scope parameters.\n");
						else
							((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowInformation(NoElementsFoundMessage, Platform.GhostDoc.VersionIndependentName);

						return null;
					}

					if (monitor != null)
					{
						monitor.BeginProgress("Preparing help documentation...", 4);

						monitor.Worked("Building solution topic file...", 1);
						Application.DoEvents();
					}

					if (cmdMode == true)
						outputWindowPane.AddRow("  Building solution topic file...\n");

					ConfirmStopHelpFile();

					// The topic index is written once here, and its path is reused as
					// topicFilePath and by RemoveTopicsById further down.
					topicIndexWriter.SaveToFile(Path.Combine(path, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob122)));

					if (monitor != null)
						monitor.TotalWorked();

					ConfirmStopHelpFile();
					if (monitor != null)
						monitor.Worked("Building solution reflection file...", 2);

					if (cmdMode == true)
						outputWindowPane.AddRow("  Building solution reflection file...\n");

					Application.DoEvents();
					
					reflectionXmlWriter.WriteReflectionDocument(Path.Combine(path, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123)), globalMemberComments, memberSource);

					// The over-length check runs after the reflection file has been written. When
					// the path is too long, an error is shown with the environment's application
					// object as owner (when one is available), and the build returns null.
					if (IsPathTooLong(Path.Combine(path, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123))))
					{
						IMessageService messageService =
							(IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
						if (messageService != null)
						{
							WinWrapper wrapper = new WinWrapper();
							AmbienceAddInService aas = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
							if (aas != null)
							{
								if (aas.ApplicationObject != null)
								{
									wrapper.applicationObject = aas.ApplicationObject;
								}
							}
							messageService.ShowError(wrapper, LongFileNamesMessage,
								Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation");
						}

						return null;
					}

					RemoveTopicsById(Path.Combine(path, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob122)),
						Path.Combine(path, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123)));
					
					// Dividing by 1048576 reports the managed heap size in whole megabytes for the
					// log.
					long memTotal = GC.GetTotalMemory(false) / 1048576L;
					UnhandledExceptionManager.LogHandler("SandcastleService.ShowCommentPreview: memTotal 1 = " + memTotal.ToString() + "Mb");

					string topicFilePath = Path.Combine(path, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob122));
					// The help file name is read from the global members before the dictionary and
					// the parser cache are cleared to free memory, so this call must stay ahead of
					// the Clear calls.
					string helpFileName = GetHelpFileName(globalMemberComments, topicFilePath);

					((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).Clear(true, false);
					globalMemberComments.Clear();
					globalMemberComments = null;

					if (monitor != null)
						monitor.TotalWorked();

					ConfirmStopHelpFile();
					if (monitor != null)
						monitor.Worked("Building solution TOC file...This may take some time...", 3);

					if (cmdMode == true)
						outputWindowPane.AddRow("  Building solution TOC file...\n");

					Application.DoEvents();

					// Transforms the reflection file with CreateVSToc.xsl into the TOC file that
					// later steps use.
					HelpFileGenerator.TransformFile(Path.Combine(path, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob124)),
						Path.Combine(path, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123)),
						"Theme\\transforms\\CreateVSToc.xsl");

					ConfirmStopHelpFile();
					if (monitor != null)
						monitor.Worked("Building preview files...This may take some time...", 4);

					if (cmdMode == true)
						outputWindowPane.AddRow("  Building preview files...\n");

					memTotal = GC.GetTotalMemory(false) / 1048576L;
					UnhandledExceptionManager.LogHandler("SandcastleService.ShowCommentPreview: memTotal 2 = " + memTotal.ToString() + "Mb");

					UnhandledExceptionManager.LogHandler("Folder: " + path);

					string helpFormatList = BuildHelpFormatList(isHtmlHelp1, isVSIntelliSenseFile,
						isMsHelpViewerFileFormat, isWebsiteFileFormat);
					// The Run method is looked up by reflection, and only its name is passed to
					// the remote loader. A name other than "Run" is logged but still used.
					MethodInfo runMI = FindRunMethod();
					bool formatLangCSharp = true;
					bool formatLangVB = true;
					bool formatLangCPP = true;
					if (solutionProperties != null)
					{
						formatLangCSharp = solutionProperties.GetProperty("HelpFileSyntaxLanguageCSharp", true);
						formatLangVB = solutionProperties.GetProperty("HelpFileSyntaxLanguageVBNET", true);
						formatLangCPP = solutionProperties.GetProperty("HelpFileSyntaxLanguageCPlusPlus", true);
					}
					try
					{
						if (runMI.Name != "Run")
						{
							UnhandledExceptionManager.LogHandler("ShowCommentPreview: runMI.Name != \"Run\" but equals \"" + runMI.Name + "\"");
						}

						// A failure inside the remote run is logged and does not stop the build.
						// The finally block always unloads the loader and clears the field, so
						// each build starts from an unloaded state.
						object result = GetRemoteLoader().Run(runMI.Name, true, new object[] { 
							path, topicFilePath, default(CodeLanguage), GetProjectNames(projects),
							helpFormatList,
							null, null, buildProj, formatLangCSharp, formatLangVB, formatLangCPP,
							Constants.Version });
						UnhandledExceptionManager.LogHandler("RemoteLoaderProcessor.Run finished.");
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("RemoteLoaderProcessor.Run ERROR: ", ex);
					}
					finally
					{
						GetRemoteLoader().Unload();
						remoteLoader = null;
					}

					if (monitor != null)
						monitor.TotalWorked();
					
					if (monitor != null)
					{
						monitor.Done();
						monitor.TotalWorked();
					}

					// Four units cover the shared preparation, and each enabled format adds its
					// own share. For example, HTML Help 1 plus website gives 4 + 2 + 3 = 9 units,
					// with workDone starting at 4 and advanced by the compile steps through ref.
					int workDone = 0;
					if (monitor != null)
					{
						int totalWork = 4;
						if (isHtmlHelp1 == true)
							totalWork += 2;
						if (isVSIntelliSenseFile == true)
							totalWork += 2;
						if (isMsHelpViewerFileFormat == true)
							totalWork += 1;
						if (isWebsiteFileFormat == true)
							totalWork += 3;

						monitor.BeginProgress("Generating help documentation...", totalWork);

						workDone += 4;
						monitor.Worked(workDone);
					}

					if (cmdMode == true)
						outputWindowPane.AddRow("  Generating help documentation...\n");

					// Create HTML Help 1 file format.
					if (isHtmlHelp1 == true)
					{
						// The compile steps run in a fixed order, and each receives the path
						// returned by the one before it. A null from any of them ends the build
						// with null.
						path = CompileChmHelp(openSolution, projectSbProjPath,
												commentsSbProj, monitor, compilerPath, path, helpFileName, cmdMode, ref workDone);
						if (path == null)
							return null;
					}

					// Create MS Help Viewer file format.
					if (isMsHelpViewerFileFormat == true)
					{
						path = CompileHelpViewerFile(openSolution, projectSbProjPath,
												commentsSbProj, monitor, path, helpFileName, cmdMode, ref workDone);
						if (path == null)
							return null;
					}

					// Create MSDN Website file format.
					if (isWebsiteFileFormat == true)
					{
						path = BuildWebSite(openSolution, projectSbProjPath,
												commentsSbProj, monitor, path, cmdMode, ref workDone, helpFileName);
						if (path == null)
							return null;
					}

					if (monitor != null)
					{
						monitor.Done();
						monitor.TotalWorked();

						Application.DoEvents();
					}
				}
			}
			catch (System.IO.IOException ioEx)
			{
				// An out-of-space message shows an error. Any other IOException goes to the
				// generic handler. Both end the build with null.
				if (ioEx.Message.IndexOf("not enough space") > 0)
				{
					IMessageService messageService =
						(IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
					if (messageService != null)
					{
						WinWrapper wrapper = new WinWrapper();
						AmbienceAddInService aas = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
						if (aas != null)
						{
							if (aas.ApplicationObject != null)
							{
								wrapper.applicationObject = aas.ApplicationObject;
							}
						}
						messageService.ShowError(wrapper, string.Format("There is not enough space on the disk - \"{0}\"",
							(path == null ? string.Empty : path)),
							Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation");
					}
				}
				else
				{
					UnhandledExceptionManager.GenericExceptionHandler(ioEx);
				}
				return null;
			}
			catch (WarningException)
			{
				path = null;
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
				return null;
			}
			finally
			{
				// Restores utilities_reference.xsl from the saved original copy. The null third
				// argument is passed here, whereas the earlier swap passed a third file to keep
				// the original.
				FileUtilityService.SwapFiles("Theme\\transforms\\utilities_reference.xsl",
					"Theme\\transforms\\utilities_reference_original.xsl",
					null);

				try
				{
					if (File.Exists(tempFilePath))
					{
						File.Delete(tempFilePath);
					}							
				}
				catch (Exception)
				{
				}
			}

			// Reaches here either with the last path from the format steps or with null after a
			// WarningException.
			return path;
        }
    }
}
