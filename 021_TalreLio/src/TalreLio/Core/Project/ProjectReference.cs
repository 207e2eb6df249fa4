/*
 * Models one reference of a project (assembly, project or COM) and works out its type, file path
 * and version from whichever source built it: a bare framework assembly name, a Visual Studio
 * automation reference, a project file XML node, a file path, an MSBuild item read through
 * reflection, or a web site reference. Each constructor classifies the reference and tries to find
 * the file on disk through hint paths, the assembly cache or COM interop lookup; when no file is
 * found it sets the error flag and logs. Constructors that leave _referenceResolved false defer
 * that work, so the first read of ReferencePath or Version asks the Visual Studio automation model
 * for the path once. UpdateProjectReference re-checks the stored metadata through
 * CheckProjectReference and, for project references, replaces the path with the output assembly
 * name from the project service. Versions come from file version info and are cleaned of
 * characters invalid in file names or paths.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using EnvDTE;
using ErrorReporting;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;
using VsWebSite;
using VSLangProj;

namespace TalreLio.Core.Project
{
	[Serializable]
	internal sealed class ProjectReference : IProjectReference
	{
		/// <summary>
		/// Format for an assembly file name, e.g. "System.Xml" becomes "System.Xml.dll".
		/// </summary>
		private const string _dllQualifier = "{0}.dll";

		#region Fields

		/// <summary>
		/// Full path of the referenced file, empty until resolved; for project references
		/// UpdateProjectReference replaces it with the output assembly name from the project
		/// service.
		/// </summary>
		private string _refPath = string.Empty;

		/// <summary>
		/// Starts at the enum's default and is set by the constructors; CheckProjectReference may
		/// still change it later.
		/// </summary>
		private ReferenceType _type;

		private string _identity = string.Empty;

		private IProject _project;

		private string _name = string.Empty;

		private string _assemblyName = string.Empty;

		private string _hintPath = string.Empty;

		/// <summary>
		/// Set when a non-project reference has no existing file at _refPath, or when
		/// CheckProjectReference throws; exposed through Error.
		/// </summary>
		private bool _errorLoading;

		private string _projectGuid = string.Empty;

		private string _guid = string.Empty;

		private string _versionMajor = string.Empty;

		private string _versionMinor = string.Empty;

		private string _lcid = string.Empty;

		private string _wrapperTool = string.Empty;

		private string _version = string.Empty;

		/// <summary>
		/// Filled only by the lazy web site lookup in ResolveReferencePath.
		/// </summary>
		private string _strongName = string.Empty;

		/// <summary>
		/// Left false only by the constructors that wrap automation objects; the lazy lookup sets
		/// it true before doing any work, so a failed lookup is not retried.
		/// </summary>
		private bool _referenceResolved;

		/// <summary>
		/// Never filled by this class; callers assign it through Classes.
		/// </summary>
		private ClassListDictionary _classes;

		#endregion

		#region Constructors

		/// <summary>
		/// Builds a reference from a bare assembly name such as "System.Xml". The path first points
		/// into the running runtime's directory, then to the framework install folder chosen by
		/// frameworkVersion if the file exists there; only when neither exists does it fall back to
		/// a cache lookup by name.
		/// </summary>
		public ProjectReference(string referencePath, uint frameworkVersion)
		{
			_referenceResolved = true;

			_name = referencePath;
			_refPath = string.Concat(
				FileUtilityService.EnsureTrailingSeparator(RuntimeEnvironment.GetRuntimeDirectory()), 
				string.Format(CultureInfo.InvariantCulture, _dllQualifier, referencePath));

			// Framework install root from the registry value InstallRoot, or empty when the value
			// is missing.
			string netPath = RegistryAccess.GetLMStringRegistryValue(@"Microsoft\.NETFramework", "InstallRoot", 
				string.Empty);
			string netMapping = string.Empty;

			// Only these two frameworkVersion values select the v4.0.30319 folder; any other
			// value, including zero, selects v2.0.50727.
			if(frameworkVersion == 262144 || frameworkVersion == 262149)
			{
				netMapping = Path.Combine(netPath, "v4.0.30319");
			}
			else
			{
				netMapping = Path.Combine(netPath, "v2.0.50727");
			}

			string newRefPath = Path.Combine(netMapping, string.Format(
				CultureInfo.InvariantCulture, _dllQualifier, referencePath));

			if(File.Exists(newRefPath))
			{
				_refPath = newRefPath;
			}

			if(File.Exists(_refPath))
			{
				FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(_refPath);

				// The FileVersionInfo overload picks a version string of at most 25 characters,
				// then the string overload replaces characters invalid in file names or paths with
				// '-'.
				_version = CleanupReferenceProductVersion(CleanupReferenceProductVersion(versionInfo));
			}
			else
			{
				_type = ReferenceType.Reference;

				// _hintPath is still empty here, so the static resolver skips the hint step and
				// only queries the assembly cache by name, returning an empty string on failure.
				_refPath = ResolveReferencePath(_name, _hintPath, false);
				_version = CreateSafeVersion(_refPath);
				_errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));

				if(_errorLoading)
				{
					IHandledExceptionService exceptionService = (IHandledExceptionService)
						ServiceManager.Services.GetService(typeof(IHandledExceptionService));

					exceptionService.LogHandler(string.Format(CultureInfo.InvariantCulture,
						"Error loading reference: '{0}'", _name));
				}
			}

			// Overwrites the Reference type set in the else branch, so this constructor always
			// yields File.
			_type = ReferenceType.File;
		}

		/// <summary>
		/// Wraps a VSLangProj reference and copies only its name, identity and type;
		/// _referenceResolved stays false, so path and version come later from the lazy lookup.
		/// </summary>
		public ProjectReference(IProject project, VSLangProj.Reference objectReference)
		{
			_project = project;
			_name = objectReference.Name;
			
			// Reading Identity can throw for some references; the failure is ignored, and Identity
			// then falls back to Name.
			try
			{
				_identity = objectReference.Identity;
			}
			catch(Exception) {}

			switch(objectReference.Type)
			{
				// An assembly reference with a source project becomes a project reference named by
				// the string form of that project; if reading SourceProject throws, the File type
				// stays. Other reference kinds keep the enum's default.
				case prjReferenceType.prjReferenceTypeAssembly: 
					_type = ReferenceType.File; 

					try
					{
						if(objectReference.SourceProject != null)
						{
							_type = ReferenceType.Project;
							_name = Convert.ToString(objectReference.SourceProject);
						}
					}
					catch(Exception) {}
					break;
				case prjReferenceType.prjReferenceTypeActiveX:
					_type = ReferenceType.Com; 
					break;
			}
		}

		/// <summary>
		/// Reads a reference element from a project file. The node needs an Include or assembly
		/// attribute; if both are absent, reading Value throws. The Include value seeds name, hint
		/// path and assembly name, and child elements then override them.
		/// </summary>
		public ProjectReference(IProject project, XmlNode referenceNode)
		{
			_referenceResolved = true;
			_project = project;

			if(referenceNode.Attributes["Include"] != null)
			{
				_hintPath = _name = _assemblyName = 
					referenceNode.Attributes["Include"].Value;			
			}

			if(_name == null || _name.Length == 0)
			{
				_hintPath = _name = _assemblyName = referenceNode.Attributes["assembly"].Value;
			}

			XmlDocument ownerDocument = referenceNode.OwnerDocument;
			// The root's xmlns value is bound to the prefix "ns" so the XPath queries below match
			// child elements in the document's default namespace.
			string targetNamespace = ownerDocument.DocumentElement.GetAttribute("xmlns");

			XmlNamespaceManager nsResolve = new XmlNamespaceManager(ownerDocument.NameTable);
			nsResolve.AddNamespace("ns", targetNamespace);

			XmlNode xmlNode = referenceNode.SelectSingleNode("ns:Name", nsResolve);

			if(xmlNode != null)
			{
				_name = xmlNode.InnerText;
			}

			xmlNode = referenceNode.SelectSingleNode("ns:HintPath", nsResolve);

			if(xmlNode != null)
			{
				_hintPath = xmlNode.InnerText;
			}

			xmlNode = referenceNode.SelectSingleNode("ns:Project", nsResolve);

			if(xmlNode != null)
			{
				_projectGuid = xmlNode.InnerText;
			}

			xmlNode = referenceNode.SelectSingleNode("ns:Guid", nsResolve);

			if(xmlNode != null)
			{ 
				_guid = xmlNode.InnerText;
			}

			xmlNode = referenceNode.SelectSingleNode("ns:VersionMajor", nsResolve);

			if(xmlNode != null)
			{
				_versionMajor = xmlNode.InnerText;
			}

			xmlNode = referenceNode.SelectSingleNode("ns:VersionMinor", nsResolve);

			if(xmlNode != null)
			{
				_versionMinor = xmlNode.InnerText;
			}

			xmlNode = referenceNode.SelectSingleNode("ns:Lcid", nsResolve);

			if(xmlNode != null)
			{
				_lcid = xmlNode.InnerText;
			}

			xmlNode = referenceNode.SelectSingleNode("ns:WrapperTool", nsResolve);

			if(xmlNode != null)
			{
				_wrapperTool = xmlNode.InnerText;
			}

			// Classification order: a Project element wins, then a COM Guid, then a hint path that
			// exists as given or relative to the project folder (HintPathResolved sets _refPath),
			// and otherwise a lookup by name in the assembly cache.
			if(_projectGuid != null && _projectGuid.Length > 0)
			{
				_type = ReferenceType.Project;
			}
			else if(_guid != null && _guid.Length > 0)
			{
				_type = ReferenceType.Com;
				_refPath = ResolveComReferencePath();
				_version = CreateSafeVersion(_refPath);
			}
			else if(_hintPath != null && HintPathResolved(project, _hintPath, false))
			{
				_type = ReferenceType.File;
				_version = CreateSafeVersion(_refPath);
			}
			else
			{
				_type = ReferenceType.Reference;
				_refPath = ResolveReferencePath(_name, _hintPath, false);
				_version = CreateSafeVersion(_refPath);
			}

			// Project references have no file to check, so they are never flagged as failed here.
			if(!_type.Equals(ReferenceType.Project))
			{
				_errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
			}
			
			if(_errorLoading)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));

				exceptionService.LogHandler(string.Format(CultureInfo.InvariantCulture,
					"Error loading project reference: '{0}', _refPath:'{1}'", _name,
					_refPath != null ? _refPath : string.Empty));
			}
			else if(_type == ReferenceType.File || _type == ReferenceType.Reference)
			{
				if(_name != null && _name.Length > 0)
				{
					int commaPos = _name.IndexOf(",");

					if(commaPos > 0)
					{
						_name = _name.Substring(0, commaPos);
					}
				}
			}
		}

		/// <summary>
		/// Builds a reference from a file path. A supported project file becomes a project
		/// reference to the matching project of the open solution, with an empty name if none
		/// matches; any other existing file becomes a File reference named by its file name. An
		/// empty or missing path leaves _refPath empty, so a non-project reference is flagged as
		/// failed.
		/// </summary>
		public ProjectReference(IProject project, string refPath)
		{
			_referenceResolved = true;

			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
				typeof(IProjectService));

			_project = project;

			if(refPath != null && refPath.Length > 0 && File.Exists(refPath))
			{
				if(projectService.IsSupportedProject(refPath))
				{
					_type = ReferenceType.Project;
					_project = projectService.CurrentOpenSolution.GetProjectByProjectFileName(refPath);
					_name = _project != null ? _project.Name : string.Empty;
				}
				else
				{
					_type = ReferenceType.File;
					_name = Path.GetFileName(refPath);
					_assemblyName = Path.GetFileNameWithoutExtension(refPath);
					_refPath = refPath;
					_version = CreateSafeVersion(_refPath);
				}
			}

			if(!_type.Equals(ReferenceType.Project))
			{
				_errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
			}

			if(_errorLoading)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				
				exceptionService.LogHandler(string.Format(CultureInfo.InvariantCulture,
					"Error loading project reference: '{0}', _refPath:'{1}'", _name,
					_refPath != null ? _refPath : string.Empty));
			}
		}

		/// <summary>
		/// Builds a reference from an MSBuild item reached through the reflection helper. When
		/// evaluation succeeded, Name and Project are read as evaluated metadata values; in every
		/// other case, and for all other metadata, the raw metadata is read.
		/// </summary>
		public ProjectReference(IProject project, object reference, MsBuildProjectHelper msBuildHelper, 
			bool evalSuccessful)
		{
			_referenceResolved = true;

			_project = project;
			_name = evalSuccessful ? (msBuildHelper.InvokeMethod("GetMetadataValue", reference, 
				new object[] { "Name" }) as string) : (msBuildHelper.InvokeMethod("GetMetadata", 
				reference, new object[] { "Name" }) as string);

			if(_name == null || _name.Length == 0)
			{
				// Without Name metadata the item's include text is used; if it resolves to an
				// existing file the project service supports as a project, the reference becomes a
				// project reference named after that file, e.g. "..\Lib\Lib.csproj" gives "Lib".
				_name = evalSuccessful ?
					ReflectionUtility.GetProperty("UnevaluatedInclude", reference) as string 
					: msBuildHelper.GetProperty("Include", reference) as string;
				
				if(_name != null && _name.Length > 0)
				{
					if(HintPathResolved(project, _name, false))
					{
						_hintPath = _name;
			
						if(_refPath != null && _refPath.Length > 0 &&
							((IProjectService)ServiceManager.Services.GetService(
							typeof(IProjectService))).IsSupportedProject(_refPath))
						{
							_hintPath = _refPath;
							_type = ReferenceType.Project;
							_name = Path.GetFileNameWithoutExtension(_refPath);
						}
					}
				}
			}

			// HintPath metadata is read only when the include text did not already resolve to a
			// file.
			if(_hintPath == null || _hintPath.Length == 0)
			{
				_hintPath = msBuildHelper.InvokeMethod("GetMetadata", reference, 
					new object[] { "HintPath" }) as string;
			}

			_projectGuid = evalSuccessful ? (msBuildHelper.InvokeMethod("GetMetadataValue", reference, 
				new object[] { "Project" }) as string) : (msBuildHelper.InvokeMethod("GetMetadata", 
				reference, new object[] { "Project" }) as string);

			_guid = msBuildHelper.InvokeMethod("GetMetadata", reference, new object[] { "Guid" }) as string;
			_versionMajor = msBuildHelper.InvokeMethod("GetMetadata", reference, new object[] 
				{ "VersionMajor" }) as string;

			_versionMinor = msBuildHelper.InvokeMethod("GetMetadata", reference, new object[] 
				{ "VersionMinor" }) as string;

			_lcid = msBuildHelper.InvokeMethod("GetMetadata", reference, new object[] { "Lcid" }) as string;
			_wrapperTool = msBuildHelper.InvokeMethod("GetMetadata", reference, new object[] 
				{ "WrapperTool" }) as string;

			// Same classification order as the XML constructor, skipped when the include text
			// already made this a project reference; here failed relative hint paths are logged.
			if(!_type.Equals(ReferenceType.Project))
			{
				if(_projectGuid != null && _projectGuid.Length > 0)
				{
					_type = ReferenceType.Project;
				}
				else if(_guid != null && _guid.Length > 0)
				{
					_type = ReferenceType.Com;
					_refPath = ResolveComReferencePath();
					_version = CreateSafeVersion(_refPath);
				}
				else if(_hintPath != null && _hintPath.Length > 0 && HintPathResolved(project, 
					_hintPath, true))
				{
					_type = ReferenceType.File;
					_version = CreateSafeVersion(_refPath);
				}
				else
				{
					_type = ReferenceType.Reference;
					_refPath = ResolveReferencePath(_name, _hintPath, true);

					if(_refPath == null || _refPath.Length == 0)
					{
						if(_name.IndexOf(",") > 0)
						{
							string temp = _name.Substring(0, _name.IndexOf(","));
							_refPath = ResolveReferencePath(temp, _hintPath, true);
						}
					}

					_version = CreateSafeVersion(_refPath);
				}
			}

			if(!_type.Equals(ReferenceType.Project))
			{
				_errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
			}

			if(_errorLoading)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));

				exceptionService.LogHandler(string.Format(CultureInfo.InvariantCulture,
					"Error loading project reference: '{0}', _refPath:'{1}'", _name,
					_refPath != null ? _refPath : string.Empty));
			}
			else if(_type == ReferenceType.File || _type == ReferenceType.Reference)
			{
				if(_name != null && _name.Length > 0)
				{
					int commaPos = _name.IndexOf(",");

					if(commaPos > 0)
					{
						_name = _name.Substring(0, commaPos);
					}
				}
			}
		}

		/// <summary>
		/// Wraps a web site assembly reference; as with the VSLangProj constructor, path and
		/// version are left to the lazy lookup.
		/// </summary>
		public ProjectReference(IProject project, AssemblyReference assemblyReference)
		{
			_project = project;
			_name = assemblyReference.Name;

			if(assemblyReference.ReferencedProject == null)
			{
				_type = ReferenceType.File;
			}
			else
			{
				_type = ReferenceType.Project;
				_name = Convert.ToString(assemblyReference.ReferencedProject);
			}
		}

		/// <summary>
		/// Reads a reference object through reflection by property name. ReferenceType 0 maps to
		/// File and 3 to Project, whose name becomes the referenced project name; other values keep
		/// the enum's default. The path is taken as given, so the lazy lookup only runs later if it
		/// was empty.
		/// </summary>
		public ProjectReference(IProject project, object referenceObject, uint frameworkVersion, 
			bool evalSuccessful)
		{
			_project = project;
			_name = ReflectionUtility.GetProperty("Caption", referenceObject) as string;
			_refPath = ReflectionUtility.GetProperty("ReferencedFileNameFullPath", referenceObject) 
				as string;

			object referenceType = ReflectionUtility.GetProperty("ReferenceType", referenceObject);

			if(referenceType != null)
			{
				switch((int)referenceType)
				{
					case 0:
						_type = ReferenceType.File;
						break;
					case 3:
						_type = ReferenceType.Project;
						_name = ReflectionUtility.GetProperty("ReferencedProjectName", 
							referenceObject) as string;
						break;
				}
			}
			
			if(!_type.Equals(ReferenceType.Project))
			{
				_errorLoading = (_refPath == null || _refPath.Length == 0 || !File.Exists(_refPath));
			}

			if(_errorLoading)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));

				exceptionService.LogHandler(string.Format(CultureInfo.InvariantCulture,
					"Error loading web reference: '{0}', _refPath:'{1}'", _name, 
					_refPath != null ? _refPath : string.Empty));
			}
		}

		#endregion

		#region Properties

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public ReferenceType ReferenceType
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Reading the path may first run the one-time lazy lookup through Visual Studio
		/// automation.
		/// </summary>
		public string ReferencePath
		{
			get
			{
				ResolveReferencePath();

				return _refPath;
			}
		}

		public string Identity
		{
			get
			{
				if((_identity == null) || (_identity.Length == 0))
				{
					return Name;
				}
				
				return _identity;
			}
		}

		public bool Error
		{
			get
			{
				return _errorLoading;
			}
		}

		/// <summary>
		/// Also triggers the lazy lookup, since the version is set together with the path.
		/// </summary>
		public string Version
		{
			get
			{
				ResolveReferencePath();

				return _version;
			}
		}

		public string StrongName
		{
			get
			{
				return _strongName;
			}
		}

		public ClassListDictionary Classes
		{
			get
			{
				return _classes;
			}
			set
			{
				_classes = value;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Runs at most once per instance and only while _refPath is empty. It finds the automation
		/// project for this project's file and searches its VSLangProj references by Identity, then
		/// by Name; if that yields nothing, it scans the web site references by exact,
		/// case-sensitive name. A match supplies path, version and error flag, and exceptions in
		/// either search are logged and swallowed.
		/// </summary>
		private void ResolveReferencePath()
		{
			// if project has not reference set, resolve the reference or the file path
			if(!_referenceResolved)
			{
				if(_refPath == null || _refPath.Length == 0)
				{
					// Marked resolved before any lookup, so a failing or empty lookup is not
					// repeated on later property reads.
					_referenceResolved = true;
					
					object referenceObject = null;

					// read reference or file path from dte object
					EnvDTE.Project project = GetActiveEnvDTEProject();
                
					// Without an automation project, path and version stay empty for good, because
					// the flag is already set.
					if(project == null)
					{
						// exit on error (return empty strings)
						return;
					}

					try 
					{
						// try to get the referenced file/project from VSLangProj
						VSProject vsProject = project.Object as VSProject;
                    
						if(vsProject != null)
						{
							References vsReferences = vsProject.References;
                        
							if(vsReferences != null)
							{
								// Identity falls back to Name, so the second Find only differs
								// when a real identity was read.
								referenceObject = vsReferences.Find(this.Identity);

								if(referenceObject == null)
								{
									referenceObject = vsReferences.Find(this.Name);
								}

								if(referenceObject != null)
								{
									VSLangProj.Reference reference = referenceObject 
										as VSLangProj.Reference;
                            
									if(reference != null)
									{
                                        // Path can throw for some references; the name then stands
                                        // in as the path and is accepted only if File.Exists finds
                                        // it.
                                        try
                                        {
                                            _refPath = reference.Path;
                                        }
                                        catch(Exception)
                                        {
                                            _refPath = reference.Name;
                                        }
                            
										_version = CreateSafeVersion(_refPath);
										
										// When the file yields no version, the version reported by
										// the reference is used after removing invalid characters.
										if(_version == null || _version.Length == 0)
										{
											_version = CleanupReferenceProductVersion(
												reference.Version);
										}

										if(_type != ReferenceType.Project)
										{
											_errorLoading = (_refPath == null || 
												_refPath.Length == 0 || !File.Exists(_refPath));
										}
	
										if(_errorLoading)
										{
											CultureInfo cultureInfo = CultureInfo.InvariantCulture;

											UnhandledExceptionManager.LogHandler(string.Format(cultureInfo,
												"Error loading project reference: '{0}', " +
												"_refPath:'{1}'", _name, _refPath != null ? 
												_refPath : string.Empty));
										}

										// Releases the COM reference before returning, so the web
										// site search below is skipped once a VSLangProj reference
										// was found.
										MemoryUtil.ReleaseComObject<VSLangProj.Reference>(ref reference);
										reference = null;
									
										return;
									}
								}
							}
						}
					}
					catch(Exception ex)
					{
						IHandledExceptionService exceptionService = (IHandledExceptionService)
							ServiceManager.Services.GetService(typeof(IHandledExceptionService));

						exceptionService.LogHandler("ResolveReferencePath exception: ");
						exceptionService.LogExceptionHandler(ex);
					}

					// try to get the references from vswebsite
					try 
					{
						VSWebSite vsWebSite = project.Object 
							as VSWebSite;
                    
						if(vsWebSite != null)
						{
							AssemblyReferences vsReferences = vsWebSite.References;
                        
							if(vsReferences != null)
							{
								int vsReferencesCount = 0;

								try
								{
									// generates exception "not implemented" if there's a
									// reference to a project that has not been build yet
									vsReferencesCount = vsReferences.Count;
								}
								catch(Exception) 
								{
								}

								// Automation collections are 1-based, so indexes run from 1 to
								// Count; a Count that threw leaves zero and skips the loop, and a
								// failing Item call is logged and that index skipped.
								for(int i = 1; i <= vsReferencesCount; i++)
								{
									AssemblyReference reference = null;

									try
									{
										reference = vsReferences.Item(i);
									}
									catch(Exception ex)
									{
                                        UnhandledExceptionManager.LogExceptionHandler(
											"ResolveReferencePath->VSWebSite->Item: ", ex);
									}

									if(reference != null)
									{
										// try matching the name
										if(string.Equals(reference.Name, Name))
										{
											referenceObject = reference;

											break;
										}
									}
								}

								AssemblyReference assemblyReference = referenceObject 
									as AssemblyReference;
                            
								if(assemblyReference != null)
								{
									try
									{
										_strongName = assemblyReference.StrongName;
									}
									catch(Exception) {}

									// The strong name is the cache lookup key, and FullPath is the
									// hint that wins when that file exists; an empty strong name
									// with a missing FullPath gives an empty path.
									_refPath = ResolveReferencePath(
										_strongName, assemblyReference.FullPath, true);
									
									_version = CreateSafeVersion(_refPath);

									if(_type != ReferenceType.Project)
									{
										_errorLoading = (_refPath == null || _refPath.Length == 0 
											|| !File.Exists(_refPath));
									}

									if(_errorLoading)
									{
										IHandledExceptionService exceptionService = 
											(IHandledExceptionService)ServiceManager.Services.GetService(
											typeof(IHandledExceptionService));

										exceptionService.LogHandler(string.Format(
											CultureInfo.InvariantCulture,
											"Error loading web reference: '{0}', StrongName:'{1}', " +
											"_refPath:'{2}'", _name, _strongName != null ? _strongName :
											string.Empty, _refPath != null ? _refPath : string.Empty));
									}

									// Releases the matched reference once its data has been copied
									// into the fields.
									MemoryUtil.ReleaseComObject<VsWebSite.AssemblyReference>(
										ref assemblyReference);

									assemblyReference = null;									
								}
							}
						}
					}
					catch(Exception ex)
					{
						IHandledExceptionService exceptionService = 
							(IHandledExceptionService)ServiceManager.Services.GetService(
							typeof(IHandledExceptionService));

						exceptionService.LogHandler("ResolveReferencePath exception 2: ");
						exceptionService.LogExceptionHandler(ex);
					}

					// Logs only when neither collection had a match; a match with a missing file
					// was already logged above.
					if(referenceObject == null)
					{
						IHandledExceptionService exceptionService = (IHandledExceptionService)
							ServiceManager.Services.GetService(typeof(IHandledExceptionService));

						exceptionService.LogHandler(string.Format(
							CultureInfo.InvariantCulture, 
							"Error resolving reference: '{0}', _refPath:'{1}'",
							_name, _refPath != null ? _refPath : string.Empty));
					}
				}
			}
		}
	
		/// <summary>
		/// Re-validates the stored metadata; any exception from CheckProjectReference, including
		/// its own not-found exception, is logged and turns on the error flag. Project references
		/// then take the output assembly name the project service reports for this name, whether or
		/// not the check passed.
		/// </summary>
		public void UpdateProjectReference()
		{
			try
			{
				CheckProjectReference();
			}
			catch(Exception ex)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)
					ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				
				exceptionService.LogExceptionHandler(ex);

				_errorLoading = true;
			}

			if(_type == ReferenceType.Project)
			{
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
					typeof(IProjectService));
				
                _refPath = projectService.GetOutputAssemblyName(_name);
			}
		}

		/// <summary>
		/// Returns true if any other project in the open solution has a reference with the same
		/// name, ignoring case. When this instance has a path, the other reference's path must also
		/// match, ignoring case.
		/// </summary>
		public bool UsedInOtherProjects()
		{
			int count = 0;
			ISolution openSolution = ((IProjectService)ServiceManager.Services.GetService(
				typeof(IProjectService))).CurrentOpenSolution;
			
			if(openSolution != null)
			{
				ProjectListDictionary projects = openSolution.Projects;
				int projectCount = projects.Count;

				for(int i = 0; i < projectCount; i++)
				{
					IProject testProject = projects[i];

					// Skips this reference's own project by object identity, not by name.
					if(testProject != null && !Object.ReferenceEquals(testProject, _project))
					{
						ProjectReferencesArray testReferences = testProject.ReferencedAssemblies;
				
						if(testReferences != null)
						{
							int referenceCount = testReferences.Count;
					
							for(int j = 0; j < referenceCount; j++)
							{
								IProjectReference testReference = testReferences[j];

								// References without a name never match. When this reference has a
								// path, a same-named reference with a null or different path is
								// skipped, but the scan of that project goes on.
								if(testReference.Name != null && Name != null)
								{
									if(string.Equals(Name, testReference.Name, StringComparison.OrdinalIgnoreCase))
									{
										if(_refPath != null)
										{
											// Reading the other reference's ReferencePath may run
											// its own one-time lazy lookup.
											if(testReference.ReferencePath == null)
											{
												continue;
											}
											else if(!string.Equals(_refPath, testReference.ReferencePath,
												StringComparison.OrdinalIgnoreCase))
											{
												continue;
											}
										}

										// One match per project is enough; the inner loop stops,
										// and the result only tells whether any project matched.
										count++;
										break;
									}
								}									
							}
						}
					}
				}
			}
			
			return count > 0;
		}

		/// <summary>
		/// Tries the hint path as given, then relative to the project's base directory, then
		/// relative to that directory with a trailing separator; the first existing file is stored
		/// in _refPath and true is returned. On false, _refPath keeps its old value. The project
		/// must be non-null once the first check fails.
		/// </summary>
		private bool HintPathResolved(IProject project, string hintPath, 
			bool logFailure)
		{
			if(hintPath != null && hintPath.Length > 0)
			{
				// test absolute path
				if(File.Exists(hintPath))
				{
					_refPath = hintPath;

					return true;
				}
				else
				{
					// test relative path
					string absPath = FileUtilityService.RelativeToAbsolutePath(
						project.BaseDirectory, hintPath);

					if(absPath != null && absPath.Length > 0)
					{						
						if(File.Exists(absPath))
						{
							_refPath = absPath;

							return true;
						}
					}

					if(logFailure)
					{
						UnhandledExceptionManager.LogHandler(string.Concat(
							"HintPathResolved->related hintPath not found: project path: \"", 
							project.BaseDirectory, "\"; hintPath: \"", hintPath, "\"; absPath: \"", 
							absPath, "\""));
					}

					// there seem to be visual studio projects that have a project base dir with
					// a slash or backslash at the end
					absPath = FileUtilityService.RelativeToAbsolutePath(
						FileUtilityService.EnsureTrailingSeparator(project.BaseDirectory), hintPath);

					if(absPath != null && absPath.Length > 0)
					{
						if(File.Exists(absPath))
						{
							_refPath = absPath;

							return true;
						}
					}

					if(logFailure)
					{
						UnhandledExceptionManager.LogHandler(string.Concat(
							"HintPathResolved->related hintPath (with separator) not found: project path: \"", 
							FileUtilityService.EnsureTrailingSeparator(project.BaseDirectory),
							"\"; hintPath: \"", hintPath, "\"; absPath: \"", absPath, "\""));
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the hint path only if it exists as given, without trying it relative to any
		/// project. Otherwise it queries the assembly cache with the name plus each processor
		/// architecture in turn (MSIL, x86, AMD64, IA64), then the bare name, and returns the first
		/// hit. The result is never null: a failed lookup or an empty name gives an empty string.
		/// </summary>
		private static string ResolveReferencePath(string referenceName, string hintPath, bool logFailure)
		{
			if(hintPath != null && hintPath.Length > 0)
			{
				if(File.Exists(hintPath))
				{
					return hintPath;
				}

				if(logFailure)
				{
					UnhandledExceptionManager.LogHandler(string.Concat(
						"ResolveAssemblyFullPath -> fullPath was invalid: \"", hintPath, "\""));
				}
			}
			
			if(referenceName != null && referenceName.Length > 0)
			{
				string fullName = null;

				if(fullName == null)
				{
					fullName = AssemblyCache.QueryAssemblyPath(string.Concat(referenceName, 
						", processorArchitecture=MSIL"), false);
				}

				if(fullName == null)
				{
					fullName = AssemblyCache.QueryAssemblyPath(string.Concat(referenceName, 
						", processorArchitecture=x86"), false);
				}

				if(fullName == null)
				{
					fullName = AssemblyCache.QueryAssemblyPath(string.Concat(referenceName, 
						", processorArchitecture=AMD64"), false);
				}

				if(fullName == null)
				{
					try
					{
						// Only this query passes true and only it is guarded, so an exception here
						// is logged and the bare-name query still runs.
						fullName = AssemblyCache.QueryAssemblyPath(
							string.Concat(referenceName, ", processorArchitecture=IA64"), true);
					}
					catch(Exception ex)
					{
						((IHandledExceptionService)ServiceManager.Services.GetService(
							typeof(IHandledExceptionService))).LogExceptionHandler(ex);
					}
				}

				if(fullName == null)
				{
					fullName = AssemblyCache.QueryAssemblyPath(referenceName, false);
				}

				// Logged once, after every architecture query and the bare query failed.
				if(fullName == null)
				{
					UnhandledExceptionManager.LogHandler(string.Concat(
						"ResolveAssemblyFullPath -> The given assembly name or codebase was " +
						"invalid (", referenceName, ")"));
				}

				if(fullName != null)
				{
					return fullName;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns an empty string rather than throwing when the path is empty, missing or its
		/// version info cannot be read.
		/// </summary>
		private string CreateSafeVersion(string refPath)
		{
			if(refPath != null && refPath.Length > 0 && File.Exists(refPath))
			{
				try
				{
					FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(refPath);

					return CleanupReferenceProductVersion(CleanupReferenceProductVersion(fileVersionInfo));
				}
				catch(Exception)
				{
					// Do nothing...
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Checks the stored metadata in a fixed order and returns at the first source that gives a
		/// usable reference. When none does, it throws an ArgumentNullException carrying the
		/// assembly name or, if that is empty, the name, which UpdateProjectReference catches. With
		/// no project, only an existing _refPath passes; an empty one also ends in the throw.
		/// </summary>
		private void CheckProjectReference()
		{
			if(_project == null)
			{
				if(_refPath != null && _refPath.Length > 0)
				{
					if(File.Exists(_refPath))
					{
						return;
					}

					throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture,
						"  error: Cannot find assembly reference '{0}'", _refPath));
				}
			}
			else
			{
				// Fix for HintPath pointing to non-existing file
				if(_hintPath != null && _hintPath.Length > 0)
				{
					// If hint path is an existing absolute path
					if(File.Exists(_hintPath))
					{
						// if hint path exists but is type project
						if(_type == ReferenceType.Project)
						{
							return;
						}

						// An existing hint path turns any non-project reference into a File
						// reference pointing at it.
						_type = ReferenceType.File;

						_refPath = _hintPath;

						return;
					}
					else
					{
						// test for relative path
						string fullPath = FileUtilityService.RelativeToAbsolutePath(
							FileUtilityService.EnsureTrailingSeparator(_project.BaseDirectory), _hintPath);

						// The relative form always adds a trailing separator to the base
						// directory, and a hit here sets the File type whatever the current type
						// is.
						if(File.Exists(fullPath))
						{
							_type = ReferenceType.File;

							_refPath = fullPath;

							return;
						}
					}
				}

				// A non-empty project GUID passes without any file check.
				if(_projectGuid != null)
				{
					if(_projectGuid.Length > 0)
					{
						_type = ReferenceType.Project;

						return;
					}
				}

				if(_wrapperTool != null)
				{
					// COM references need all five of wrapper tool, GUID, major version, minor
					// version and Lcid; the check passes only if the resolved interop file exists,
					// otherwise control reaches the throw.
					if(_wrapperTool.Length > 0 && 
						_guid != null && _guid.Length > 0 &&
						_versionMajor != null && _versionMajor.Length > 0 &&
						_versionMinor != null && _versionMinor.Length > 0 &&
						_lcid != null && _lcid.Length > 0)
					{
						_type = ReferenceType.Com;
						_refPath = ResolveComReferencePath();

						if(File.Exists(_refPath))
						{
							return;
						}
					}
				}
			}

			throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture,
				"  error: Cannot find assembly reference '{0}'", 
				_assemblyName.Length > 0 ? _assemblyName : _name));
		}

		/// <summary>
		/// For the wrapper tool "primary", the name that GetPrimaryInteropAssembly returns for the
		/// GUID goes through the assembly cache lookup first. Otherwise, or if that finds nothing,
		/// each project configuration in order supplies its output folder and the obj\ folder named
		/// after it, e.g. "obj\Debug", and the first non-empty path from the COM resolver is
		/// returned. Exceptions per configuration are swallowed, and the result is empty when
		/// nothing is found.
		/// </summary>
		private string ResolveComReferencePath()
		{
			string fullPath = string.Empty;

			if(string.Equals(_wrapperTool, "primary"))
			{
				fullPath = ResolveReferencePath(
					new ComReferenceResolver().GetPrimaryInteropAssembly(_guid), string.Empty, true);
			}

			if(fullPath == null || fullPath.Length == 0)
			{
				// this is needed to resolve Interop DLL's
				ArrayList projectCfgs = _project.Configurations;
				int cfgCount = projectCfgs.Count;

				for(int i = 0; i < cfgCount; i++)
				{
					IConfiguration cfg = (IConfiguration)projectCfgs[i];

					string fullRelativePath = FileUtilityService.RelativeToAbsolutePath(
						_project.BaseDirectory, cfg.OutputPath);
					string fullGacPath = FileUtilityService.RelativeToAbsolutePath(
						_project.BaseDirectory, string.Concat("obj\\", cfg.Name));

					try
					{
                        fullPath = new ComReferenceResolver().ResolveComReferenceDllPath(_project, _name, 
                            _guid, _wrapperTool, fullRelativePath, fullGacPath);
					}
					catch {}

					if(fullPath != null && fullPath.Length > 0)
					{
						return fullPath;
					}
				}
			}
			
			return fullPath;
		}

        /// <summary>
        /// Maps this reference's project to its automation project by file name; any exception,
        /// including one from a null project, is logged and null is returned.
        /// </summary>
        private EnvDTE.Project GetActiveEnvDTEProject()
        {
            try
            {
                return ProjectService.FindProjectByFileName(_project.FileName);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exceptionService = (IHandledExceptionService)
                    ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                exceptionService.LogExceptionHandler(ex);
            }

            return null;
        }

		/// <summary>
		/// Replaces each character that is invalid in a file name or path with '-', e.g. "1.0/beta"
		/// becomes "1.0-beta"; null becomes an empty string.
		/// </summary>
		private static string CleanupReferenceProductVersion(string productVersion)
		{
			if(productVersion == null)
			{
				return string.Empty;
			}
				
			char[] invalidFileChars = Path.GetInvalidFileNameChars();

			if(invalidFileChars != null && invalidFileChars.Length > 0)
			{
				foreach(char c in invalidFileChars)
				{
					if(productVersion.IndexOf(c) >= 0)
					{
						productVersion = productVersion.Replace(c, '-');
					}
				}
			}

			char[] invalidPathChars = Path.GetInvalidPathChars();

			if(invalidPathChars != null && invalidPathChars.Length > 0)
			{
				foreach(char c in invalidPathChars)
				{
					if(productVersion.IndexOf(c) >= 0)
					{
						productVersion = productVersion.Replace(c, '-');
					}
				}
			}

			return productVersion;
		}

		private string CleanupReferenceProductVersion(FileVersionInfo fileVersionInfo)
		{
			string safeVersion = fileVersionInfo.ProductVersion;

			if(safeVersion != null && safeVersion.Length > 25)
			{
				if(fileVersionInfo.FileVersion != null)
				{
					if(fileVersionInfo.FileVersion.Length > 0)
					{
						safeVersion = fileVersionInfo.FileVersion;

						return safeVersion;
					}
				}

				safeVersion = safeVersion.Substring(0, 25);
			}
			
			return safeVersion;
		}
		#endregion
	}
}
