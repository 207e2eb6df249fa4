/*
 * Builds a compiled help file for selected projects of a solution. It gathers each project's
 * documentation comments, writes per-project comment files, and merges everything into
 * solution-wide topic, reflection and table-of-contents files inside a unique preview folder. It
 * then runs the build in a remote loader and compiles the result with HTML Help Workshop through
 * BuildChmFile. Between steps it calls ConfirmStopHelpFile, pumps the message loop and reports
 * progress, and these all share the preview folder and the member-comment dictionaries.
 */
using System;
using System.Collections.Generic;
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

namespace DocComments
{	
	internal partial class AssemblerService : AbstractService
	{
		#region ConvertToHelpWithOutput

		/// <summary>
		/// Returns the folder or path produced by BuildChmFile on success. Returns null when there
		/// is no solution, no compiler, a failed step, no APIs, a path that is too long, a
		/// WarningException or any other exception. Returns an empty string when preparing the
		/// preview folder fails. A null dummy selects command-line mode, which writes to the output
		/// view and console instead of showing dialogs; the monitor may be null.
		/// </summary>
		public string ShowCommentPreview(object dummy, object dummy1, ISolution solution, string[] selectedProjects, string sandcastlePath,
			string projectFolder, IDoubleProgressMonitor monitor, bool openAfterCompile, bool disableAggregate)
		{
            UnhandledExceptionManager.LogHandler("ShowCommentPreview started...");
			// The first argument serves only as this mode switch; dummy1 is never read.
			bool cmd_mode_ = (dummy == null);


            UnhandledExceptionManager.LogHandler("ShowCommentPreview: " + (cmd_mode_ ? "cmd mode" : "VS mode."));

		    OutputViewService outputViewService =
				(OutputViewService) ServiceManager.Services.GetService(typeof (OutputViewService));

			// A null selection is only reported here and the run continues. The per-project block
			// below is then skipped, and the method returns the preview folder without building
			// anything.
			if ((selectedProjects == null)) {
				UnhandledExceptionManager.LogHandler("ShowCommentPreview->selectedProjects is NULL.");
				if ((outputViewService != null)) {
					outputViewService.AddRow("  There is no project selected in the configuration file...\n");
				}
			}

			// This is cleared before the solution check, so a call that has no solution still
			// resets the abort state.
			isAborted = false;

			if ((solution == null)) {
				return null;
			}

			const bool generateHelpFile = true;

			string chmCompilerPath = string.Empty;
			// generateHelpFile is a constant true, so this compiler check always runs. The run
			// needs both the workshop folder and HHC.EXE inside it.
			if (generateHelpFile) {
				chmCompilerPath = XmlDocumentationTools.FindHtmlHelpWorkshop();
				if (chmCompilerPath == null || !Directory.Exists(chmCompilerPath) || !File.Exists(Path.Combine(chmCompilerPath, "HHC.EXE"))) {
					if (cmd_mode_) {
						Console.Error.WriteLine("You do not have HTML Help Workshop installed. You can download and install it from <a href=\"http://downloads.example/fwlink/hhc\">HTML Help Workshop download.</a>");
					} else {
						NotificationService ghostDocService = (NotificationService) ServiceManager.Services.GetService(typeof(NotificationService));
						ghostDocService.ShowErrorMessage("You do not have HTML Help Workshop installed. You can download and install it from <a href=\"http://downloads.example/fwlink/hhc\">HTML Help Workshop download.</a>");
					}
					return null;
				}
			}

			// The stop check runs before a new preview folder is claimed, and again at every major
			// step below.
			ConfirmStopHelpFile();
			string previewPath = GetUniqueName();

			if ((monitor != null)) {
				monitor.BeginProgress("Preparing...", 1);
			}

			if (cmd_mode_)
			    outputViewService.AddRow("  Building Help Documentation...\n");

			// The HTML help resources are extracted only into an empty folder, so a folder that is
			// already populated is reused as it is.
			if (FileUtilityService.IsDirectoryEmpty(previewPath)) {
				if (!ExtractHtmlHelpResource(previewPath)) {
					return string.Empty;
				}
			}

			if (monitor != null) {
				monitor.Done();
				monitor.TotalWorked();
			}

			ConfirmStopHelpFile();
            // This working directory is captured before the try block, because the finally block
            // restores it whatever the build steps change.
            string epPath = Directory.GetCurrentDirectory();

			try {
			    if (!TryCheckFile(previewPath))
			    {
			        return string.Empty;
			    }
				// The script variant of the reference transform is swapped in for this build. The
				// finally block swaps the original back, even when a step throws.
				FileUtilityService.SwapFiles(@"Theme\transforms\utilities_reference.xsl", @"Theme\transforms\utilities_reference_script.xsl", @"Theme\transforms\utilities_reference_original.xsl");
			    IDictionary<object, StringBuilder> globalMemberComments = new Dictionary<object, StringBuilder>();

				string[] paths = FileUtilityService.EnumerateFiles(previewPath, "*.*");
				if (paths != null) {
					foreach (string path in paths) {
						// Every file in the preview folder is made writable so the later steps can
						// overwrite the extracted resources.
						File.SetAttributes(path, FileAttributes.Normal);
					}
				}

				// One topic exporter and one reflection writer collect topics and reflection data
				// across every selected project. They are saved only after the project loop ends.
				TopicExporter topicFileHelper = new TopicExporter();
				topicFileHelper.BeginDocument();

				ReflectionXmlWriter reflectionFileHelper = new ReflectionXmlWriter();
				reflectionFileHelper.WriteAssemblyDocument(Path.Combine(previewPath, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.ReflectionFile)));

				ProjectListDictionary projects = solution.Projects;

				// Projects are visited in solution order. Only those whose name appears in
				// selectedProjects are processed.
				if (projects != null && selectedProjects != null) {
					int projectCount = projects.Count;

					for (int i = 0; i < projectCount; i++) {
						IProject project = projects[i];

						string projectName = project.Name;
						// When two projects share a display name, for example two projects both
						// called Core in different folders, matching switches to UniqueName. The
						// entries in selectedProjects must then hold unique names.
						if (solution.HasProjectNameDuplicates())
						{
							projectName = project.UniqueName;
						}

						if ((project != null)) {
							if (Array.IndexOf(selectedProjects, projectName) >= 0) {
                                ConfirmStopHelpFile();
								PrepareBodyHeader(project, previewPath);
								PrepareFooter(project, previewPath, openAfterCompile);

								// C# is the default; only Visual Basic and C++ projects change it.
								// The chosen language drives parsing, XML generation, topics and
								// reflection for this project.
								CodeLanguage codeLanguage = CodeLanguage.CSharp;
								if ((project != null)) {
									if (project.Language == ProjectLanguage.VisualBasic) {
										codeLanguage = CodeLanguage.Basic;
									} else if (project.Language == ProjectLanguage.CPlusPlus) {
										codeLanguage = CodeLanguage.CPlusPlus;
									}
								}

								// Each project runs its own five-unit progress phase: collecting
								// comments, then the comments file, topics and reflection.
								if ((monitor != null)) {
									monitor.BeginProgress("Building " + project.Name + " documentation...", 5);
								}
								if ((monitor != null)) {
									monitor.Worked("Collecting member comments...", 1);
								}
								if (cmd_mode_) {
								    outputViewService.AddRow("  Collecting member comments for \"" + projectName +
								                             "\" project...\n");
								}
								var memberComments = new Dictionary<object, StringBuilder>();
								var typeNames = new Dictionary<IType, ITypeDeclaration>();

								// Visual Basic and C# files are parsed one by one through the
								// parser service. Managed C++ is read through the Visual Studio
								// code model instead. Unmanaged C++ is only logged, so its comment
								// dictionary stays empty.
								if (codeLanguage != CodeLanguage.CPlusPlus) {
									ProjectFileListDictionary projectFiles = project.ProjectFiles;

									if ((projectFiles != null)) {
										int projectFileCount = projectFiles.Count;

										for (int j = 0; j < projectFileCount; j++) {
											IProjectFile projectFile = projectFiles[j];

											SolutionParserService solutionParserService = (SolutionParserService) ServiceManager.Services.GetService(typeof(SolutionParserService));

											IParseInformation parseInformation = solutionParserService.ParseFile(projectFile, codeLanguage == CodeLanguage.Basic ? Languages.VisualBasic : Languages.CSharp);

											if ((parseInformation != null)) {
												ICompilationUnit compilationUnit = parseInformation.CompilationUnit;

												if ((compilationUnit != null)) {
													DocumentationCollector.CollectUnitComments(memberComments, typeNames, compilationUnit, codeLanguage, false);

													UnhandledExceptionManager.LogHandler(String.Format("memberComments count: {0}", memberComments.Count));
												} else {
													UnhandledExceptionManager.LogHandler(
														String.Format("unit is NULL for file: {0}", projectFile.FullName));
												}
											}
										}

										// Namespace declarations gathered across this project's
										// files are flushed once, after the last file has been
										// collected.
										DocumentationCollector.FlushNamespaceDeclarations();
									}
								} else if ((project.IsManaged)) {

									// The code model project is looked up by the plain name, not
									// the unique name. Failures while reading it are logged and do
									// not stop the run.
									EnvDTE.Project dteProject = CodeModelHelper.FindProjectByName(project.Name);

									if (dteProject != null) {
										try {
											EnvDTE.CodeModel codeModel = dteProject.CodeModel;

											if (codeModel != null) {
												DocumentationCollector.CollectCodeElementsComments(memberComments, codeModel.CodeElements, codeLanguage, false);
											} else {
												UnhandledExceptionManager.LogHandler("CPP Project \"" + project.Name + "\": codeModel is null");
											}
										} catch (Exception exc) {
											UnhandledExceptionManager.LogExceptionHandler("ShowCommentPreview: ", exc);
										}
									} else {
										UnhandledExceptionManager.LogHandler("CPP Project \"" + project.Name + "\": dteProject is null");
									}
								}
								else {
									UnhandledExceptionManager.LogHandler("CPP Project \"" + project.Name + "\" is not managed.");
								}

								if ((monitor != null)) {
									monitor.TotalWorked();
								}

								if ((monitor != null)) {
									monitor.Worked("Building member comments file...", 2);
								}
								if (cmd_mode_) {
									outputViewService.AddRow("  Building member comments file for \"" + projectName + "\" project...\n");
								}
                                // The message loop is pumped between long steps so the host window
                                // stays responsive while the build runs on this thread.
                                Application.DoEvents();
								// The comments file is named after the project's display name plus
								// the configured comment file name. If it cannot be generated, the
								// whole run stops with null.
								if (!XmlDocumentationTools.GenerateXmlDocumentation(Path.Combine(previewPath, project.DisplayName + "_" + RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.CommentFile)),
                                                                         project.DisplayName, memberComments, codeLanguage)) {
									UnhandledExceptionManager.LogHandler("XmlDocumentationFileHelper.Generate returns FALSE.");
									return null;
								}

								if ((monitor != null)) {
									monitor.TotalWorked();
								}

                                ConfirmStopHelpFile();
								if ((monitor != null)) {
									monitor.Worked("Building topic file...", 3);
								}
								if (cmd_mode_) {
									outputViewService.AddRow("  Building topic file for \"" + projectName + "\" project...\n");
								}
								Application.DoEvents();
								topicFileHelper.AddTopics(memberComments, codeLanguage);

								if ((monitor != null)) {
									monitor.TotalWorked();
								}

								ConfirmStopHelpFile();
								if ((monitor != null)) {
									monitor.Worked("Building reflection file...", 4);
								}
								if (cmd_mode_) {
								    outputViewService.AddRow("  Building reflection file for \"" + projectName + "\" project...\n");
								}
								reflectionFileHelper.CollectProject(project, memberComments, codeLanguage);

								if ((monitor != null)) {
									monitor.TotalWorked();
								}

								Application.DoEvents();
								UnhandledExceptionManager.LogHandler("Populating global members + " + memberComments.Count);
								// Per-project comments are merged into the solution-wide
								// dictionary. When two projects share a key, the entry from the
								// first project processed is kept.
								foreach (KeyValuePair<object, StringBuilder> kv in memberComments)
								{
									if (!globalMemberComments.ContainsKey(kv.Key))
									{
										globalMemberComments[kv.Key] = kv.Value;
									}
								}

								if ((monitor != null)) {
									monitor.Done();
								}
								ConfirmStopHelpFile();
								Application.DoEvents();
							}
						}
					}

					UnhandledExceptionManager.LogHandler("globalMemberComments: " + globalMemberComments.Count);
					// If no member was collected, or only namespaces were, there is nothing to
					// document. The user is told so and the method returns null before any
					// solution files are written.
					if (globalMemberComments.Count == 0 || HasOnlyNamespaces(globalMemberComments)) {
						if ((monitor != null)) {
							monitor.Done();
							monitor.TotalDone();
						}
						Application.DoEvents();
					    if (cmd_mode_) {
					        outputViewService.AddRow("  No APIs found to document.\n");
					    } else {
					        NotificationService ghostDocService =
								(NotificationService) ServiceManager.Services.GetService(typeof (NotificationService));
							ghostDocService.ShowInformation("No APIs found to document.", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
					    }
					    return null;
					}

					// A second progress phase of four units covers the topic file, the reflection
					// file, the table of contents and the preview files.
					if ((monitor != null)) {
						monitor.BeginProgress("Preparing help documentation...", 4);
						monitor.Worked("Building solution topic file...", 1);
					}

					if (cmd_mode_)
					    outputViewService.AddRow("  Building solution topic file...\n");
                    ConfirmStopHelpFile();
					// The topic file is saved only now, after every selected project has added its
					// topics.
					topicFileHelper.SaveToFile(Path.Combine(previewPath, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.TopicFile)));
					if ((monitor != null)) {
						monitor.TotalWorked();
					}
					ConfirmStopHelpFile();
					if ((monitor != null)) {
						monitor.Worked("Building solution reflection file...", 2);
					}

					if (cmd_mode_)
					    outputViewService.AddRow("  Building solution reflection file...\n");
                    Application.DoEvents();
					// The merged comments go into the reflection file, and the following steps
					// read it from disk.
					reflectionFileHelper.WriteReflectionXml(Path.Combine(previewPath,
					                                                 RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.ReflectionFile)),
					                                    globalMemberComments);

					// If the reflection file's path is too long, the run shows a warning and gives
					// up with null. The host application object is handed to the error dialog when
					// it is available.
					if (IsPathTooLong(Path.Combine(previewPath, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.ReflectionFile)))) {
						IMessageService ms = (IMessageService) ServiceManager.Services.GetService(typeof (IMessageService));

						if (ms != null) {
							WinWrapper ww = new WinWrapper();
                            AmbienceAddInService ambienceAddInService =
								(AmbienceAddInService)
								ServiceManager.Services.GetService(typeof (AmbienceAddInService));

							if ((ambienceAddInService != null)) {
								if (ambienceAddInService.ApplicationObject != null) {
									ww.applicationObject = ambienceAddInService.ApplicationObject;
								}
							}
							ms.ShowError(ww, LongFileNameWarning,
							                   TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation");
						}

						return null;
					}

					// Topics that have no entry in the finished reflection file are removed from
					// the topic file.
					RemoveUnlistedTopics(Path.Combine(previewPath, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.TopicFile)), Path.Combine(previewPath, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.ReflectionFile)));

					// Managed heap size is logged in megabytes, since 1048576 is 1024 times 1024
					// bytes.
					long memTotal = GC.GetTotalMemory(false) / 1048576;
					UnhandledExceptionManager.LogHandler("SandcastleService.ShowCommentPreview: memTotal 1 = " + memTotal + "Mb");

					string topicFile = Path.Combine(previewPath, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.TopicFile));
					// The namespace help file must be resolved here, while the merged comments
					// still exist, because the dictionary is cleared and dropped two steps later.
					string namespaceHelpFile = ResolveNamespaceHelpFile(globalMemberComments, topicFile);

					IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
					// Parsed data is cleared from the parser service to free memory before the
					// heavy build steps.
					parserService.Clear(true, false);

					globalMemberComments.Clear();
					globalMemberComments = null;

					if ((monitor != null)) {
						monitor.TotalWorked();
					}
					ConfirmStopHelpFile();
					if ((monitor != null)) {
						monitor.Worked("Building solution TOC file...", 3);
					}
					if (cmd_mode_) {
					    outputViewService.AddRow("  Building solution TOC file...\n");
					}
					Application.DoEvents();
                    // The table of contents is produced by running the reflection file through the
                    // CreateVSToc transform.
                    SandcastleUtils.BuildVS_solutionTOC(Path.Combine(previewPath, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.TocFile)), Path.Combine(previewPath, RegistryValueNames.GetName(RegistryValueNames.ValueNameKeys.ReflectionFile)), "Theme\\transforms\\CreateVSToc.xsl");
					ConfirmStopHelpFile();

					if ((monitor != null)) {
						monitor.Worked("Building preview files...", 4);
					}
					if (cmd_mode_) {
					    outputViewService.AddRow("  Building preview files...\n");
					}
					memTotal = GC.GetTotalMemory(false)/1048576;
					UnhandledExceptionManager.LogHandler("SandcastleService.ShowCommentPreview: memTotal 2 = " + memTotal + "Mb");

					UnhandledExceptionManager.LogHandler("Folder: " + previewPath);
					// With generateHelpFile true, the first output format is the only one
					// requested.
					string arguments = BuildOutputFormats(generateHelpFile, false, false, false);

					// The remote call is made by method name, so it depends on the second method
					// in declaration order being Run. A mismatch is only logged, and the call
					// still goes ahead with whatever name is found there.
					MethodInfo[] mis = GetRemoteMethodsInDeclarationOrder();
					CopyFileWithRetry(Path.Combine(previewPath, "Styles\\lightweight_gd.css"), Path.Combine(previewPath, "Styles\\lightweight.css"), monitor == null);
					try {
						if (mis[1].Name != "Run") {
							UnhandledExceptionManager.LogHandler("ShowCommentPreview: mis[1].Name != \"Run\"");
						}
						RemoteLoader loader = GetRemoteLoader();
					    // Eleven arguments are passed in a fixed order: preview folder, topic
					    // file, unknown language, projects with comments, formats, two nulls, the
					    // aggregate flag and three true flags.
					    loader.Run(mis[1].Name, true, new object[] { previewPath, topicFile, CodeLanguage.Unknown, GetProjectsWithComments(projects), arguments, null, null, disableAggregate, true, true, true });
					}
					finally {
						// The loader is always unloaded, and the field is cleared so it no longer
						// points to the unloaded loader.
						GetRemoteLoader().Unload();
						remoteLoader = null;
					}
					if ((monitor != null)) {
						monitor.TotalWorked();
					}

					if ((monitor != null)) {
						monitor.Done();
						monitor.TotalWorked();
					}
					// The last progress phase has 4 plus 2 units, which gives 6 because
					// generateHelpFile is true. Four units are marked worked here, and w is passed
					// by reference so BuildChmFile can continue counting from 4.
					int w = 0;
					if ((monitor != null)) {
						int i = 4;
						if (generateHelpFile) {
							i += 2;
						}
						monitor.BeginProgress("Generating help documentation...", i);
						w += 4;
						monitor.Worked(w);
					}
					if (cmd_mode_) {
						outputViewService.AddRow("  Generating help documentation...\n");
					}

					if (generateHelpFile) {
						// The preview path is replaced by BuildChmFile's result. A null result
						// means compilation failed and is returned as it is.
						previewPath = BuildChmFile(solution, sandcastlePath, projectFolder,
						                              monitor, chmCompilerPath, previewPath, namespaceHelpFile, cmd_mode_,
						                              ref w);
						if ((previewPath == null)) {
							return null;
						}
					}

					if ((monitor != null)) {
						monitor.Done();
						monitor.TotalWorked();
						Application.DoEvents();
					}
				}
			} catch (WarningException) {
				// A WarningException from any step ends the run quietly with a null result; no
				// error handler is called.
				previewPath = null;
            } catch (Exception exc) {
                // Any other exception is passed to the generic handler, and the method returns
                // null.
                UnhandledExceptionManager.GenericExceptionHandler(exc);
				return null;
			} finally {
                // Runs on every exit from the try block: it puts back the original reference
                // transform and restores the saved working directory.
                FileUtilityService.SwapFiles(@"Theme\transforms\utilities_reference.xsl", @"Theme\transforms\utilities_reference_original.xsl", null);
				Directory.SetCurrentDirectory(epPath);
			}

		    // When selectedProjects or the solution's project list is null, this is the unique
		    // preview folder with no build done. Otherwise it is the path returned by
		    // BuildChmFile.
		    return previewPath;
        }


		#endregion
    }
}
