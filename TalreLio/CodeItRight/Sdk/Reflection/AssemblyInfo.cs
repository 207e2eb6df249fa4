using System;
using System.IO;
using System.Diagnostics;
using System.Collections;

using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

using EnvDTE;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	/// <summary>
	/// This class represents an assembly in the Visual Studio IDE. Members implementing the 
	/// <see cref="AssemblyInfo"/> interface expose functionality
	/// to traverse the assembly contents and change assembly contents and behavior.
	/// </summary>
	[Serializable]
	public class AssemblyInfo : ElementInfo, IAssemblyInfo
	{
		#region private members

		string  _name;

		[NonSerialized]
		string _fileName;

		#endregion

		#region ctors

		/// <summary>
		/// Constructs a new <see cref="AssemblyInfo"/> instance from a <see cref="TalreLio.CodeObjectModel.Reflection.IProject"/>.
		/// </summary>
		/// <param name="project"></param>
		public AssemblyInfo(IProject project)
		{
			_name     = project.Name;
			_fileName = project.FileName;
		}

		#endregion

		#region IAssemblyInfo Members

		/// <summary>
		/// Gets the assembly name of the assembly.
		/// </summary>
		public string Name { get { return _name; } }

		/// <summary>
		/// Gets the full path of the assembly.
		/// </summary>
		public string FileName 
		{ 
			get 
			{ 
				if (_fileName == null && _name != null)
				{
					IProjectService projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
					if (projectService.CurrentOpenSolution != null)
					{
						IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(_name);
						if (project != null) 
							_fileName = project.FileName;
					}
				}
				return _fileName; 
			}
		}

		/// <summary>
		/// Gets all attribute section infos in the assembly.
		/// </summary>
		/// <returns>An attribute section info array containing all attribute sections in the current assembly.</returns>
		IAttributeSectionInfo[] IAssemblyInfo.GetAttributes()
		{
			IProjectService projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
			ISolution solution = projectService.CurrentOpenSolution;

			if (solution != null)
			{
                IProject project = solution.GetProjectByProjectName(_name);
                if (project == null)
                    return null;
                IDictionary assemblyAttributes = project.AssemblyAttributes;

                AttributeSectionCollection items = new AttributeSectionCollection();

                foreach (AttributeSectionCollection section in assemblyAttributes.Values)
                {
                    if (section != null)
                        items.AddRange(section);
                }

				if (items != null)
					return CodeElementInfoFactory.GetAttributeSectionInfoArray(items.GetArray());
			}
		
			return null;
		}

        void IAssemblyInfo.AddAttribute(string attributeName, string[] arguments)
        {
            AddAttribute(this, AttributeTargets.Assembly, attributeName, arguments);
        }

		/// <summary>
		/// Adds an assembly attribute to the assemblyInfo.cs or main file of the assembly. 
		/// This attribute specifies the key pair used to sign the assembly, such as a shared assembly.
		/// </summary>
		/// <param name="snkFilePath">The file path of the file containing the key used to add the strong name to the assembly.</param>
		void IAssemblyInfo.Sign(string snkFilePath)
		{
			IProjectService projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
			ISolution solution = projectService.CurrentOpenSolution;

			if (solution != null)
			{
                IProject project = solution.GetProjectByProjectName(_name);
                if (project == null)
                    return;

				if (!File.Exists(snkFilePath))
				{
					if (snkFilePath.Length > 0 && snkFilePath[0] == '.')
					{
						#region intelli path checks

						if (project.ActiveConfiguration != null)
						{
							string outputPath = project.ActiveConfiguration.OutputPath;

							if (outputPath != null) 
							{
								string binDirectory = Path.Combine(project.BaseDirectory, outputPath);            
												
								if (binDirectory != null && Directory.Exists(binDirectory))
								{
									snkFilePath = Path.Combine(binDirectory, snkFilePath);
								}
							}
						}

						#endregion
					}

					if (!File.Exists(snkFilePath)) 
						GenerateNewSnkFile(snkFilePath);
				}

                if (File.Exists(snkFilePath))
                {
                    project.SetAssemblyOriginatorKeyFile(snkFilePath);
                    project.SetSignAssembly(true);

                    ProjectItem item = null;

                    try
                    {
                        item = projectService.AddProjectItemFromFile(project, snkFilePath, false)
                            as ProjectItem;
                    }
                    catch (Exception)
                    {
                        // its ok to catch all exceptions here, because this stuff is stupidly
                        // implemented by Microsoft itself.
                    }
                    finally
                    {
                        MemoryUtilProxy.ReleaseComObject(ref item);
                    }
                }
            }
		}

		/// <summary>
		/// Gets all type infos in the assembly.
		/// </summary>
		/// <returns>A type info array containing all classes, enums and delegates in the current assembly.</returns>
		ITypeInfo[] IAssemblyInfo.GetTypes()
		{
			IParserService parserService =  ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
			ClassBaseCollection items = new ClassBaseCollection();

			#region Classes

			ClassListDictionary classes = parserService.Classes;
			if (classes != null)
			{
				int classesCount = classes.Count;
                for (int i = 0; i < classesCount; ++i)
				{
					IClassBase currentClass = classes[i];

                    TypeDeclarationListDictionary typeDeclarations = currentClass.TypeDeclarations;

					if (typeDeclarations != null)
					{
						int typeDeclarationsCount = typeDeclarations.Count;
						for (int j = 0; j < typeDeclarationsCount; ++j)
						{
							ITypeDeclaration typeDeclaration = typeDeclarations[j];
							if (typeDeclaration.ProjectFile != null &&
								typeDeclaration.ProjectFile.Project != null &&
								typeDeclaration.ProjectFile.Project.Name == _name)
							{
								items.Add(currentClass);
								break;
							}
						}
					}
				}
			}

			#endregion

			#region Enums

			EnumListDictionary enums = parserService.Enums;
			if (enums != null)
			{
				int enumsCount = enums.Count;
				for (int i = 0; i < enumsCount; ++i)
				{
					IEnum currentEnum = enums[i];

					TypeDeclarationListDictionary typeDeclarations = currentEnum.TypeDeclarations;

					if (typeDeclarations != null)
					{
						int typeDeclarationsCount = typeDeclarations.Count;
						for (int j = 0; j < typeDeclarationsCount; ++j)
						{
							ITypeDeclaration typeDeclaration = typeDeclarations[j];
							if (typeDeclaration.ProjectFile != null &&
								typeDeclaration.ProjectFile.Project != null &&
								typeDeclaration.ProjectFile.Project.Name == _name)
							{
								items.Add(currentEnum);
								break;
							}
						}
					}
				}
			}

			#endregion

			#region Delegates

			DelegateListDictionary delegates = parserService.Delegates;
			if (delegates != null)
			{
				int delegatesCount = delegates.Count;
				for (int i = 0; i < delegatesCount; ++i)
				{
					IDelegate currentDelegate = delegates[i];

                    TypeDeclarationListDictionary typeDeclarations = currentDelegate.TypeDeclarations;

					if (typeDeclarations != null)
					{
						int typeDeclarationsCount = typeDeclarations.Count;
						for (int j = 0; j < typeDeclarationsCount; ++j)
						{
							ITypeDeclaration typeDeclaration = typeDeclarations[j];
							if (typeDeclaration.ProjectFile != null &&
								typeDeclaration.ProjectFile.Project != null &&
								typeDeclaration.ProjectFile.Project.Name == _name)
							{
								items.Add(currentDelegate);
								break;
							}
						}
					}
				}
			}
			#endregion

			if (items != null)
			{
				IType[] types = items.GetArray();
				return CodeElementInfoFactory.GetTypeInfoArray(types);
			}

			return null;
		}

		#endregion

		#region IComparable Members

		/// <summary>
		/// Compares the inpunt element info with the current element info.
		/// </summary>
		/// <param name="elementInfo">The element info to compare with the current element info.</param>
		/// <returns>
		/// Returns a value that indicates the relative order of the two elements being 
		/// compared. The return value has the following meanings: 
		/// Value -1 - elementInfo is not equal to the current element info.
		/// Valueotherwise - elementInfo is equal to the current element info.
		/// </returns>
		protected override int CompareTo(IElementInfo elementInfo)
		{
			IAssemblyInfo assemblyInfo = elementInfo as IAssemblyInfo;

			if (assemblyInfo != null)
			{
				if (this._name != assemblyInfo.Name) 
					return -1;

				if (this.FileName != assemblyInfo.FileName) 
					return -1;

				return 0;
			}

			return -1;
		}

		#endregion

		#region private methods

		void GenerateNewSnkFile(string filePath)
		{
            NativeMethods.GenerateKey(1024, filePath);

			if (!File.Exists(filePath) && filePath.IndexOf('"') < 0) 
			{
				try
				{
					ProcessStartInfo start = new ProcessStartInfo();

					start.UseShellExecute = true; 
					start.FileName        = GetSnFilePath();
					start.Arguments       = "-k \"" + filePath + "\"";
					start.WindowStyle     = ProcessWindowStyle.Hidden;

					System.Diagnostics.Process snExecuteProcess = new System.Diagnostics.Process(); 
					snExecuteProcess.StartInfo = start;
					snExecuteProcess.Start();
					snExecuteProcess.WaitForExit();
				}
				catch (Exception ex)
				{
                    IHandledExceptionService handledExceptionService = ServiceManager.Services
                        .GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                    handledExceptionService.LogExceptionHandler(ex);
                    throw new CirCorrectException("Unable to generate new key pair and write it to the specified file.");
				}
			}
		}

		static string GetSnFilePath()
		{
            string devEnvPath = TalreLio.Core.Utils.RegistryAccess.GetDevenvPath();
			string devEnvDir  = Path.GetDirectoryName(devEnvPath);

			if (Directory.Exists(devEnvDir))
			{
				DirectoryInfo di = new DirectoryInfo(devEnvDir);

				try
				{
					di = Directory.GetParent(di.FullName);
				}
				catch (Exception ex)
				{
                    IHandledExceptionService handledExceptionService = ServiceManager.Services
                        .GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                    handledExceptionService.LogExceptionHandler(ex);					
				}

				try
				{
					di = Directory.GetParent(di.FullName);
				}
				catch (Exception ex)
				{
                    IHandledExceptionService handledExceptionService = ServiceManager.Services
                        .GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                    handledExceptionService.LogExceptionHandler(ex);
				}

				string sdkBinDir = Path.Combine(di.FullName, "Sdk");
				sdkBinDir        = Path.Combine(sdkBinDir, "v2.0");
				sdkBinDir        = Path.Combine(sdkBinDir, "Bin");

				if (Directory.Exists(sdkBinDir) && File.Exists(Path.Combine(sdkBinDir, "sn.exe")))
				{
					return Path.Combine(sdkBinDir, "sn.exe");
				}
			}

			return "sn.exe";
		}

		#endregion
	}
}
