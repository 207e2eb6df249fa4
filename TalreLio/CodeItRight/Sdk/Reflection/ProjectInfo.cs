/*
 * Represents a project by its name alone and looks everything else up again on each access. Most
 * reads go through CodeElementFactory.GetProject(this) and fall back to defaults such as null,
 * false, Unknown or Other when the project can't be resolved. The project file name is resolved
 * lazily from the open solution and cached. Property access, adding files and adding an
 * AssemblyInfo item also use the Visual Studio automation (EnvDTE) project found by that file
 * name. The two add operations poll the project service until the parser model sees the new file,
 * then log failures and rethrow them as CirCorrectException.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.Core.Services;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using EnvDTE80;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	/// <include file='Documentation/SdkRefManDoc.xml' path='Documentation/Members[@name="ProjectInfo"]/ClassInfo/*' />
	[Serializable()]
	public class ProjectInfo: ElementInfo, IProjectInfo
	{
		/// <summary>
		/// The name is the only identity that survives serialization, yet CompareTo matches on the
		/// file name resolved from it.
		/// </summary>
		private String			_name			= null;

		// This is marked [NonSerialized] as it should never need to be serialized
		[NonSerialized]
		private String			_fileName		= null;

		// Upper bound on the 500 ms polls that wait for a new file to be registered
		internal const int		MaxProjectFilePollAttempts	= 20;

		/// <summary>
		/// Initializes an instance of the class from a project
		/// </summary>
		/// <param name="project">The project to use for initialization.</param>
		/// <include file='Documentation/SdkRefManDoc.xml' path='Documentation/Members[@name="ProjectInfo"]/Constructor[4]/*' />
		public ProjectInfo(IProject project)
		{
			// The project is dereferenced directly, so a null project throws here.
			_name = project.Name;
		}

		#region Public Properties

		string IProjectInfo.Name 
		{
			get
			{
				return _name;
			}
		}

		string IProjectInfo.FileName 
		{
			get
			{
				// Routes through the private lazily cached FileName rather than the project model.
				return this.FileName;
			}
		}

		string IProjectInfo.RootNamespace
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					return project.RootNamespace;
				}
				return null;
			}
		}

		bool IProjectInfo.CaseSensitive
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					return project.CaseSensitive;
				}
				return false;
			}
		}

		ProjectInfoLanguage IProjectInfo.Language
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					// The cast maps by underlying numeric value, so ProjectLanguage members must
					// line up with ProjectInfoLanguage members; OutputType below relies on the
					// same rule.
					return (ProjectInfoLanguage)project.Language;
				}
				return (ProjectInfoLanguage)ProjectLanguage.Unknown;
			}
		}

		OutputTypeInfo IProjectInfo.OutputType
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					return (OutputTypeInfo)project.OutputType;
				}
				return (OutputTypeInfo)ProjectOutputType.Other;
			}
		}

		ISolutionInfo IProjectInfo.Solution
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				if (project != null && project.Solution != null)
				{
					return CodeElementInfoFactory.GetSolutionInfo(project.Solution);
				}
				return null;
			}
		}

		IAssemblyInfo IProjectInfo.AssemblyInfo
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					return CodeElementInfoFactory.GetAssemblyInfo(project);
				}
				return null;
			}
		}

		string IProjectInfo.DocumentationFile
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					return project.DocumentationFile;
				}
				return null;
			}
		}

		string IProjectInfo.StartupObject
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					return project.StartupObject;
				}
				return null;
			}
		}

		bool IProjectInfo.HasStrongName
		{
			get
			{
				// Attribute lookup honours the project's case sensitivity. The four branches mark
				// the key as missing only when no present key attribute has a usable first
				// argument. For example, KeyFile("") with no KeyName is missing, while KeyFile("")
				// with KeyName("k") is not.
				bool caseSensitive = ((IProjectInfo)this).CaseSensitive;
				IAttributeInfo assemblyKeyFileAttr = RuleUtilities.GetAttribute(this, 
					"System.Reflection.AssemblyKeyFileAttribute", caseSensitive) as IAttributeInfo;
				IAttributeInfo assemblyKeyNameAttr = RuleUtilities.GetAttribute(this,
					"System.Reflection.AssemblyKeyNameAttribute", caseSensitive) as IAttributeInfo;
				bool missingKeyFileOrKeyName = false;
				if (assemblyKeyFileAttr == null && assemblyKeyNameAttr == null) 
				{
					missingKeyFileOrKeyName = true;
				}
				else if (assemblyKeyFileAttr != null && !IsValid(assemblyKeyFileAttr) && assemblyKeyNameAttr == null) 
				{
					missingKeyFileOrKeyName = true;
				}
				else if (assemblyKeyFileAttr == null && assemblyKeyNameAttr != null && !IsValid(assemblyKeyNameAttr)) 
				{
					missingKeyFileOrKeyName = true;
				}
				else if (assemblyKeyFileAttr != null && !IsValid(assemblyKeyFileAttr) && assemblyKeyNameAttr != null  && !IsValid(assemblyKeyNameAttr))
				{
					missingKeyFileOrKeyName = true;
				}
				if (missingKeyFileOrKeyName) 
				{
					// A missing key attribute is forgiven when project-level signing is on and a
					// non-empty originator key file is set. For example, SignAssembly true with
					// "key.snk" yields true.
					String keyFile = ((IProjectInfo)this).AssemblyOriginatorKeyFile;
					missingKeyFileOrKeyName = !(((IProjectInfo)this).IsSigned && keyFile != null && keyFile.Length > 0);
				}
				return !missingKeyFileOrKeyName;
			}
		}

		bool IProjectInfo.IsSigned
		{
			get
			{
				var project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					return project.SignAssembly;
				}
				return false;
			}
		}

		string IProjectInfo.AssemblyOriginatorKeyFile
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					return project.AssemblyOriginatorKeyFile;
				}
				return string.Empty;
			}
		}

		bool IProjectInfo.IsAspProject
		{
			get
			{
				IProject project = CodeElementFactory.GetProject(this);
				
				if (project != null)
				{
					return project.IsAspProject;
				}
				else
				{
					// When the model has no project, a file name that is an existing directory
					// counts as an ASP project.
					String projectFile = FileName;

					if (projectFile != null && projectFile.Length > 0 && Directory.Exists(projectFile))
					{
						return true;
					}

					IProjectFileInfo[] projectFiles = ((IProjectInfo)this).GetProjectFiles();
					if (projectFiles != null)
					{
						foreach (IProjectFileInfo pf in projectFiles)
						{
							String pfile = pf.FullName;
							if (pfile != null)
							{
								if (ReservedKeywords.IsAspExtension(Path.GetExtension(pfile)))
								{
									return true;
								}
								// The extension is stripped once and the remainder tested again,
								// so a name such as Default.aspx.cs is also checked on .aspx.
								String pfExtension = Path.GetExtension(pfile);
								if (pfExtension != null 
									&& pfExtension.Length > 0 && pfExtension.Length < pfile.Length)
								{
									pfile = pfile.Substring(0, pfile.Length - pfExtension.Length);
									if (pfile != null && pfile.Length > 0 && ReservedKeywords.IsAspExtension(
										Path.GetExtension(pfile)))
									{
										return true;
									}
								}
							}
						}
					}
				}
				return false;
			}
		}

		bool IProjectInfo.IsDotNetCoreProject
		{
			get
			{
				var project = CodeElementFactory.GetProject(this);
				if (project != null)
				{
					return project.IsDotNetCoreProject;
				}
				return false;
			}
		}

		bool IProjectInfo.ReferencedAtLeastOneUnsignedAssemblyOrProject
		{
			get
			{
				// Works from the currently open solution, looked up by file name, and returns true
				// at the first unsigned reference found. Assembly references whose files don't
				// exist on disk are skipped rather than counted.
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				ISolution solution = projectService.CurrentOpenSolution;

				if (solution != null)
				{
					IProject project = solution.GetProjectByProjectFileName(FileName);
					if (project != null)
					{
						// Check referenced assemblies
						ProjectReferencesArray referencedAssemblies = project.ReferencedAssemblies;
						if (referencedAssemblies != null)
						{
							int cnt = referencedAssemblies.Count;
							for (int i = 0; i < cnt; ++i)
							{
								IProjectReference pr = referencedAssemblies[i];
								String path = pr.ReferencePath;
								if (path != null && File.Exists(path))
								{
									byte[] pubKeyBytes =
										RemoteLoaderProxy.GetAssemblyPublicKeyToken(path);
									// An assembly with a null or empty public key token is treated
									// as unsigned.
									if (pubKeyBytes == null || pubKeyBytes.Length == 0)
									{
										return true;
									}
								}
							}
						}

						// Check referenced projects
						ProjectReferenceDictionary projectReferences = project.ReferencedProjects;
						if (projectReferences != null)
						{
							foreach (IProjectReference pr in projectReferences.Values)
							{
								// Reassigning project is harmless here because the assembly pass
								// above is finished. A referenced project counts as unsigned when
								// its HasStrongName is false.
								project = solution.GetProjectByProjectName(pr.Name);
								if (project != null)
								{
									IProjectInfo pi = CodeElementInfoFactory.GetProjectInfo(project);
									if (!pi.HasStrongName)
									{
										return true;
									}
								}
							}
						}
					}
				}

				return false;
			}
		}

		#endregion	Public Properties

		#region Public Methods

		IProjectFileInfo[] IProjectInfo.GetProjectFiles()
		{
			IProject project = CodeElementFactory.GetProject(this);
			if (project != null && project.ProjectFiles != null)
			{
				// Null means the project couldn't be resolved or has no file list.
				return CodeElementInfoFactory.GetProjectFileInfoArray(project.ProjectFiles.GetArray());
			}
			return null;
		}

		object IProjectInfo.GetProperty(string propertyName)
		{
			IProject project = CodeElementFactory.GetProject(this);
			if (project != null)
			{
				// The project model is asked first, and the IDE's active configuration only when
				// the model returns null. A FileNotFoundException from that lookup ends as a null
				// result.
				var val = project.GetProperty(propertyName);
				if (val == null)
				{
					try
					{
						return GetPropertyFromProjectIDE(propertyName);
					}
					catch(FileNotFoundException)
					{
						// Do nothing: out of sync with project model in ParserService
					}
				}
				else
				{
					return val;
				}
			}
			return null;
		}

		void IProjectInfo.SetProperty(string propertyName, object value)
		{
			IProject project = CodeElementFactory.GetProject(this);
			if (project != null)
			{
				// A model property is written only when it currently has a non-null value;
				// otherwise the active configuration property in the IDE is written. A missing
				// project, configuration or property does nothing, and IDE errors surface as
				// CirCorrectException carrying only the message.
				if (project.GetProperty(propertyName) != null)
				{
					project.SetProperty(propertyName, value);
				}
				else
				{
					EnvDTE.Project dteProject = ProjectService.FindProjectByFileName(
						this.FileName);
					if (dteProject != null)
					{
						try
						{
							EnvDTE.ConfigurationManager cm = dteProject.ConfigurationManager;
							if (cm != null && cm.ActiveConfiguration != null)
							{
								EnvDTE.Property prop = cm.ActiveConfiguration.Properties.Item(propertyName);
								if (prop != null)
								{
									prop.Value = value;
								}
							}
						}
						catch(Exception ex)
						{
							throw new CirCorrectException(ex.Message);
						}
					}
				}
			}
		}

		void IProjectInfo.AddFile(string filePath)
		{
			IProject project = CodeElementFactory.GetProject(this);
			if (project != null)
			{
				IProjectService projectService = 
					(IProjectService) ServiceManager.Services.GetService(typeof(IProjectService));
				EnvDTE.ProjectItem projectItem = null;
				try
				{
					// An absent path is first created as an empty file, with the stream disposed
					// at once, so the file exists before it is added from disk.
					if (!System.IO.File.Exists(filePath))
					{
						System.IO.File.Create(filePath).Dispose();
					}
					projectItem = projectService.AddProjectItemFromFile(project, filePath, false) as
						EnvDTE.ProjectItem;
					if (projectItem != null)
					{
						// Pumping messages gives the IDE a chance to process the addition before
						// the project service is queried.
						Application.DoEvents();
						IProjectFile projectFile = projectService.GetProjectFileByFileName(
							project.Name, filePath);
						// Polls every 500 ms, pumping messages, until the parser model picks up
						// the new file or the attempt limit is reached.
						int attempts = 0;
						// The post-increment allows at most 20 sleeps of 500 ms, about 10 seconds.
						// The method then returns without error even if the file is still
						// unregistered.
						while (projectFile == null && attempts++ < MaxProjectFilePollAttempts)
						{
							Thread.Sleep(500);
							Application.DoEvents();
							projectFile = projectService.GetProjectFileByFileName(
								project.Name, filePath);
						}
					}
				}
				catch (Exception ex)
				{
					// The exception is logged first, and the rethrown CirCorrectException keeps
					// only its message.
					IHandledExceptionService hEx = (IHandledExceptionService)
						ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					hEx.LogExceptionHandler(ex);
					throw new CirCorrectException(ex.Message);
				}
				finally
				{
					// Runs on success and failure alike, releasing the COM item even when it
					// stayed null.
					MemoryUtilProxy.ReleaseComObject<EnvDTE.ProjectItem>(ref projectItem);
				}
			}
		}

		void IProjectInfo.AddAssemblyInfo()
		{
			IProject project = CodeElementFactory.GetProject(this);
			if (project != null)
			{
				try
				{
					// Every language other than Visual Basic gets the C# file name and template
					// folder.
					String defaultAssemblyInfoFileName = "AssemblyInfo.cs";
					String projectItemTemplatesSubdirectory = "CSharp";
					if (project.Language == ProjectLanguage.VisualBasic)
					{
						defaultAssemblyInfoFileName = "AssemblyInfo.vb";
						projectItemTemplatesSubdirectory = "VisualBasic";
					}
					IAmbienceAddInService aamAddInService = (IAmbienceAddInService)
						ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
					if (aamAddInService != null)
					{
						EnvDTE._DTE dte = aamAddInService.ApplicationObject;
						// If the DTE solution isn't a Solution2, the method does nothing.
						Solution2 solution = dte.Solution as Solution2;
						if (solution != null)
						{
							String assemblyInfoTemplateFile = solution.GetProjectItemTemplate(
								"AssemblyInfo", projectItemTemplatesSubdirectory);
							if (assemblyInfoTemplateFile != null 
								&& File.Exists(assemblyInfoTemplateFile))
							{
								EnvDTE.Project dteProject = GetProjectByFileName(solution, FileName);
								if (dteProject != null && dteProject.ProjectItems != null)
								{
									dteProject.ProjectItems.AddFromTemplate(assemblyInfoTemplateFile, 
										defaultAssemblyInfoFileName);
									Application.DoEvents();
									// The expected path assumes the template item lands in the
									// project's base directory under the default name.
									String assemblyInfoFullPath = 
										Path.Combine(project.BaseDirectory, defaultAssemblyInfoFileName);
									IProjectService projectService = 
										(IProjectService) ServiceManager.Services.GetService(
										typeof(IProjectService));
									IProjectFile projectFile = 
										projectService.GetProjectFileByFileName(dteProject.Name, 
										assemblyInfoFullPath);
									// Same bounded 500 ms poll as AddFile; projectFile may still
									// be null after it exits, in which case nothing is parsed.
									int attempts = 0;
									while (projectFile == null && attempts++ < MaxProjectFilePollAttempts)
									{
										Thread.Sleep(500);
										Application.DoEvents();
										projectFile = projectService.GetProjectFileByFileName(
											dteProject.Name, 
											assemblyInfoFullPath);
									}
									if (projectFile != null)
									{
										IParserService parserService = (IParserService)
											ServiceManager.Services.GetService(typeof(IParserService));
										// Parsing the registered file brings its contents into the
										// parser model.
										parserService.ParseFile(projectFile);
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					IHandledExceptionService hEx = (IHandledExceptionService)
						ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					hEx.LogExceptionHandler(ex);
					throw new CirCorrectException(ex.Message);
				}
			}
		}

		protected override int CompareTo(IElementInfo elementInfo)
		{
			IProjectInfo compValue = elementInfo as IProjectInfo;
			if (compValue != null)
			{
				// Identity is the file name compared ordinally and ignoring case, so two infos
				// whose file names both resolve to null also compare equal. Otherwise the result
				// is -1, never a positive value.
				if (String.Compare(FileName, compValue.FileName, StringComparison.OrdinalIgnoreCase) != 0)
				{
					return -1;
				}
				return 0;
			}
			return -1;
		}

		#endregion	Public functions

		#region Private Methods

		private static bool IsValid(IAttributeInfo attributeInfo)
		{
			if (attributeInfo != null)
			{
				String arg = attributeInfo.GetArgumentText(0);
				// The first argument is judged as source text: null, blank, "" or @"" is invalid.
				// A null attribute returns true, so callers test for null first.
				if (arg == null || arg.Trim().Length == 0 || arg == "\"\"" || arg == "@\"\"")
				{
					return false;
				}
			}
			return true;
		}

		private static EnvDTE.Project GetProjectByFileName(Solution2 solution, string fileName)
		{
			EnvDTE.Project retVal = null;
			EnvDTE.Projects projects = solution.Projects;
			if (projects != null)
			{
				int cnt = projects.Count;
				if (cnt > 0)
				{
					// DTE collections are 1-based, so the loop runs from 1 to Count. An item that
					// throws is skipped and the search continues.
					for(int i = 1; i <= cnt; ++i)
					{
						EnvDTE.Project p = null;
						try
						{
							p = projects.Item(i);
							if (p != null && String.Compare(p.FileName, fileName, 
								StringComparison.OrdinalIgnoreCase) == 0)
							{
								retVal = p;
								break;
							}
						}
						catch (Exception)
						{
							// Do nothing some projects may not exist in the ProjectItem
						}
					}
				}
			}
			return retVal;
		}

		private object GetPropertyFromProjectIDE(string propertyName)
		{
			// Try for properties in project configuration manager
			EnvDTE.Project project = ProjectService.FindProjectByFileName(
				this.FileName);
			if (project != null)
			{
				try
				{
					// Any exception from the configuration lookup ends as a null result.
					EnvDTE.ConfigurationManager cm = project.ConfigurationManager;
					if (cm != null && cm.ActiveConfiguration != null &&
						cm.ActiveConfiguration.Properties != null)
					{
						EnvDTE.Property prop = cm.ActiveConfiguration.Properties.Item(
							propertyName);
						if (prop != null)
						{
							return prop.Value;
						}
					}
				}
				catch (Exception)
				{
					// Do nothing - project not supporting configuration
				}
			}
			return null;
		}

		#endregion	Private Methods

		#region Private Properties
		/// <include file='Documentation/SdkRefManDoc.xml' path='Documentation/Members[@name="ProjectInfo"]/FileName/*' />
		private String FileName
		{
			get
			{
				// The file name is cached only once it has been found. While no solution is open
				// or the name is unknown, every read retries. Because _fileName is not serialized,
				// a deserialized copy resolves it again.
				if (_fileName == null && _name != null)
				{
					IProjectService service = (IProjectService)ServiceManager.Services.GetService(
						typeof(IProjectService));

					if (service.CurrentOpenSolution != null)
					{
						IProject project = 
							service.CurrentOpenSolution.GetProjectByProjectName(_name);
						if (project != null)
						{
							_fileName = project.FileName;
						}
					}
				}
				return _fileName;
			}
		}

		#endregion Private Properties
	}
}
