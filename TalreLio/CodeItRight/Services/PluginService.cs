/*
 * Finds analyzer plugins by loading every DLL in the application's Plugins folder and keeping a
 * constructor for each concrete IPluginAnalyzer type it finds, then runs those analyzers over a
 * project file and merges the rules they return. InitializeService sets the folder and creates the
 * factory collection, and GetPluginFactories fills that collection lazily whenever it is empty. An
 * analysis is bracketed by BeforeAnalyze, which builds the shared list of valid analyzers, and
 * AfterAnalyze, which cleans them up and drops the list; Validate and IsStyleCopAvailable read
 * that list in between. StyleCopPath locates an external install through Visual Studio services or
 * a default folder.
 */
namespace TalreLio.CodeItRight.Services
{
	using System;
	using System.Collections;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using System.IO;
	using System.Reflection;

	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;

	using TalreLio.CodeItRight.Sdk.Core.Collections;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.Core.Utils;

	public sealed class PluginService : AbstractService, IPluginService
	{
		/// <summary>
		/// Null until InitializeService runs; it is then the Plugins subfolder of the installed
		/// application path.
		/// </summary>
		private string pluginsDirectory;
		private PluginFactoryCollection _PluginFactoryCollection;
		/// <summary>
		/// Non-null only between BeforeAnalyze and AfterAnalyze, so Validate and
		/// IsStyleCopAvailable see analyzers only inside that window.
		/// </summary>
		private Collection<IPluginAnalyzer> _PluginAnalyzerCollection;
		/// <summary>
		/// Caches the resolved path; only a non-empty value stops the getter from searching again.
		/// </summary>
		private string _StyleCopPath = string.Empty;

		/// <summary>
		/// Expanded once when the type is first used, so a change to the environment variable later
		/// in the session is not seen.
		/// </summary>
		private static readonly string StyleCopDefaultAppPath = Environment.ExpandEnvironmentVariables("%PROGRAMFILES%\\StyleCop 4.7");
		private static readonly Guid StyleCopPackageGuid = new Guid("{629EB7CC-69C2-43AC-9BC9-482B0F810C4E}");
		/// <summary>
		/// Static, so every instance of the service shares one lock around building and tearing
		/// down the analyzer list.
		/// </summary>
		private static object _lockObject = new object();
		private const string DllExtension = ".dll";

		public PluginService()
		{
		}

		public string StyleCopPath
		{
			get
			{
				// Sources are tried in order (extension manager, loaded package, default folder);
				// an empty result is not cached, so every call repeats the whole search until one
				// succeeds.
				if (_StyleCopPath == null || string.IsNullOrEmpty(_StyleCopPath))
				{
					try
					{
						IPackageService ps = ServiceManager.Services.GetService(typeof(IPackageService)) as IPackageService;

						if (ps != null)
						{
							// The extension manager is reached by name at run time; if its
							// assembly or type cannot be found, the exception is logged by the
							// outer catch and the next source is tried.
							Assembly am = Assembly.Load("Microsoft.VisualStudio.ExtensionManager");
							if (am != null)
							{
								Type st = am.GetType("Microsoft.VisualStudio.ExtensionManager.SVsExtensionManager");
								if (st != null)
								{
									object sm = ps.GetService(st);
									if (sm != null)
									{
										object inst = null;
										try
										{
											// A failure here only means the extension is not
											// installed, so it is swallowed and inst stays null.
											inst = ReflectionUtility.RunMethod("GetInstalledExtension", sm, new object[] { "StyleCop.629EB7CC-69C2-43AC-9BC9-482B0F810C4E" });
										}
										catch (Exception)
										{
										}

										if (inst != null)
										{
											string s = ReflectionUtility.GetProperty("InstallPath", inst) as string;
											if (!string.IsNullOrEmpty(s))
											{
												_StyleCopPath = s;
											}
										}
									}
								}
							}
						}
					}
					catch (Exception e)
					{
						UnhandledExceptionManager.LogExceptionHandler("StyleCopPath 1: ", e);
					}

					// Runs even when the extension manager already gave a path, and overwrites it
					// when the package is loaded.
					try
					{
						IPackageService ps = ServiceManager.Services.GetService(typeof(IPackageService)) as IPackageService;
						if (ps != null)
						{
							IVsShell sh = ps.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsShell)) as Microsoft.VisualStudio.Shell.Interop.IVsShell;
							if (sh != null)
							{
								Microsoft.VisualStudio.Shell.Interop.IVsPackage pkg = null;
								Guid guid = StyleCopPackageGuid;
								if (sh.IsPackageLoaded(ref guid, out pkg) == VSConstants.S_OK)
								{
									// Uses the folder holding the loaded package's assembly as the
									// install path.
									_StyleCopPath = Path.GetDirectoryName(pkg.GetType().Assembly.Location);
								}
							}
						}
					}
					catch (Exception)
					{
					}

					// Last resort: the default folder counts only if it exists on disk.
					if (string.IsNullOrEmpty(_StyleCopPath))
					{
						string d = StyleCopDefaultAppPath;

						if (!string.IsNullOrEmpty(d))
						{
							if (Directory.Exists(d))
							{
								_StyleCopPath = d;
							}
						}
					}
				}
				if (_StyleCopPath == null)
					_StyleCopPath = string.Empty;
				return _StyleCopPath;
			}
		}

		public string PluginsDirectory
		{
			get
			{
				return pluginsDirectory;
			}
		}

		public void BeforeAnalyze()
		{
			// TryEnter with no timeout returns at once; if another thread is building or tearing
			// down the list, this call only logs and leaves the list as it was.
			if (System.Threading.Monitor.TryEnter(_lockObject))
			{
				try
				{
					_PluginAnalyzerCollection = new Collection<IPluginAnalyzer>();
					// The factory count is read once before the loop; an analyzer whose IsValid is
					// false is left out of the list.
					for (int i = GetPluginFactories().Count, k = 0; k < i; k++)
					{
						IPluginAnalyzer analyzer = GetPluginFactories().GetPlugin(k);
						if (analyzer.IsValid)
						{
							this._PluginAnalyzerCollection.Add(analyzer);
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(_lockObject);
				}
			}
			else
			{
				UnhandledExceptionManager.LogHandler(@"PluginService->BeforeAnalyze-> _lockObject lock failed.");
			}
		}

		public void AfterAnalyze()
		{
			// Cleanup is called on each analyzer before the list is cleared and set to null, so
			// the next analysis must start with BeforeAnalyze again.
			if (System.Threading.Monitor.TryEnter(_lockObject))
			{
				try
				{
					if (_PluginAnalyzerCollection != null)
					{
						if (this._PluginAnalyzerCollection.Count > 0)
						{
							for (int i = this._PluginAnalyzerCollection.Count, k = 0; k < i; k++)
							{
								IPluginAnalyzer analyzer = this._PluginAnalyzerCollection[k];
								analyzer.Cleanup();
							}
							this._PluginAnalyzerCollection.Clear();
						}
					}

					this._PluginAnalyzerCollection = null;
				}
				finally
				{
					System.Threading.Monitor.Exit(_lockObject);
				}
			}
			else
			{
				UnhandledExceptionManager.LogHandler(@"PluginService->AfterAnalyze-> _lockObject lock failed.");
			}
		}

		public bool IsStyleCopAvailable
		{
			get
			{
				if (this._PluginAnalyzerCollection != null)
				{
					if (this._PluginAnalyzerCollection.Count > 0)
					{
						for (int i = this._PluginAnalyzerCollection.Count, k = 0; k < i; k++)
						{
							IPluginAnalyzer analyzer = this._PluginAnalyzerCollection[k];
							// TalreLio.CodeItRight.Plugins.StyleCop.Analyzer
							Type type = analyzer.GetType();
							if (type != null)
							{
								// Matched by full type name, ignoring case, so no reference to the
								// plugin's assembly is needed; returns the validity of the first
								// match.
								if (string.Compare(type.FullName, "TalreLio.CodeItRight.Plugins.StyleCop.Analyzer", StringComparison.OrdinalIgnoreCase) == 0)
								{
									return analyzer.IsValid;
								}
							}
						}
					}
				}
				return false;
			}
		}

		public bool IsStyleCopPathAvailable
		{
			get
			{
				// True only when the folder exists and holds all three DLLs.
				string stylecopPath = this.StyleCopPath;
				if (!string.IsNullOrEmpty(stylecopPath))
				{
					if (Directory.Exists(stylecopPath))
					{
						if (File.Exists(Path.Combine(stylecopPath, "StyleCop.dll")))
						{
							if (File.Exists(Path.Combine(stylecopPath, "StyleCop.CSharp.dll")))
							{
								if (File.Exists(Path.Combine(stylecopPath, "StyleCop.CSharp.Rules.dll")))
								{
									return true;
								}
							}
						}
					}
				}
				return false;
			}
		}

		public bool HasPlugins
		{
			get
			{
				bool result = false;

				// Asking may load the plugin assemblies, and when any factories exist they are
				// cleared again, so the next GetPluginFactories call rescans the folder.
				PluginFactoryCollection pcCollection = GetPluginFactories();
				if (pcCollection != null)
				{
					if (pcCollection.Count > 0)
					{
						result = true;
						Clear();
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Rules from all analyzers are merged in list order; an analyzer that throws is logged and
		/// skipped while the rest still run. With no analyzer list an empty IRule array is
		/// returned.
		/// </summary>
		public object Validate(IProjectFile projectFile, int startLine, int endLine)
		{
			RulesCollection validationCollection = new RulesCollection();
			if (this._PluginAnalyzerCollection != null)
			{
				if (this._PluginAnalyzerCollection.Count > 0)
				{
					for (int i = this._PluginAnalyzerCollection.Count, k = 0; k < i; k++)
					{
						try
						{
							IPluginAnalyzer analyzer = this._PluginAnalyzerCollection[k];
							// run the plugin and get all rules back
							RulesCollection pluginRules = analyzer.Run(projectFile, startLine, endLine);
							if (pluginRules != null)
							{
								if (pluginRules.Count > 0)
								{
									validationCollection.AddRange(pluginRules);
								}
							}
						}
						catch (Exception e)
						{
							UnhandledExceptionManager.LogExceptionHandler("PluginService->Validate: ", e);
						}
					}
				}
			}

			IRule[] rules = new IRule[validationCollection.Count];
			validationCollection.CopyTo(rules, 0);

			return rules;
		}

		public void Clear()
		{
			if (_PluginFactoryCollection != null)
			{
				_PluginFactoryCollection.Clear();
			}
		}

		internal PluginFactoryCollection GetPluginFactories()
		{
			// Before InitializeService the collection is null and null is returned; after Clear
			// the next call rescans pluginsDirectory.
			if (_PluginFactoryCollection != null)
			{
				if (_PluginFactoryCollection.Count == 0)
				{
					int added = AddPluginFromPath(pluginsDirectory);
				}
			}

			return _PluginFactoryCollection;
		}

		public override void InitializeService()
		{
			string applicationPath = FileUtilityService.InstalledAppPath;
			if (applicationPath != null)
			{
				// A blank or missing application folder is only logged; startup continues with
				// that path.
				if (applicationPath.Trim().Length == 0 || !Directory.Exists(applicationPath))
				{
					UnhandledExceptionManager.LogHandler(@"CodeIt.Right AppPath problem: " + applicationPath);
				}
			}
			pluginsDirectory = Path.Combine(applicationPath, "Plugins");
			_PluginFactoryCollection = new PluginFactoryCollection();
		}

		/// <summary>
		/// Only the factory collection is emptied; analyzers are cleaned up by AfterAnalyze.
		/// </summary>
		public override void UnloadService()
		{
			Clear();
		}

		// add all plugins from a path
		private int AddPluginFromPath(string path)
		{
			// The result counts DLL files found, not plugins loaded: a folder with three DLLs, one
			// of them not a managed assembly, still returns 3. A missing folder gives 0.
			int assemblyResult = 0;
			ArrayList files = new ArrayList();

			if (path != null)
			{
				if (Directory.Exists(path))
				{
					DirectoryInfo di = new DirectoryInfo(path);
					FileInfo[] fi = di.GetFiles(string.Concat("*", DllExtension));
					if (fi != null)
					{
						for (int i = fi.Length, j = 0; j < i; j++)
						{
							files.Add(fi[j].FullName);
						}
					}
				}
			}

			if (files != null)
			{
				assemblyResult = files.Count;
				for (int i = 0; i < assemblyResult; i++)
				{
					string filePath = (string)files[i];
					LoadPlugin(filePath);
				}
			}
			return assemblyResult;
		}

		private void LoadPlugin(string path)
		{
			Assembly pluginAssembly = null;
			string pluginName = null;

			try
			{
				pluginAssembly = LoadFile(path, ref pluginName);
			}
			catch (Exception ex)
			{
				// pluginName stays null when the file could not be read as a managed assembly.
				UnhandledExceptionManager.LogHandler("LoadPlugin->Failed to load assembly:" + pluginName + ", path:" + path);

				// The exception itself goes to the handled-exception service, after the path has
				// been logged above.
				IHandledExceptionService exceptionHandler = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
				exceptionHandler.LogExceptionHandler(ex);
			}

			if (pluginAssembly != null)
			{
				AppDomain currentAppDomain = AppDomain.CurrentDomain;
				// The resolver is hooked only while GetTypes runs, so dependencies of the plugin
				// can be found in the IDE and application folders. Removing a new delegate works
				// because delegates are equal when they share target and method.
				currentAppDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEventHandler);
				Type[] types = null;
				try
				{
					// If any type cannot be loaded, GetTypes throws, types stays null and no
					// plugin from this assembly is registered; the loaded assemblies are logged to
					// help trace the missing dependency.
					types = pluginAssembly.GetTypes();
				}
				catch (Exception exp)
				{
					IHandledExceptionService es = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
					es.LogExceptionHandler(exp);
					es.LogHandler(UnhandledExceptionManager.LoadedAssembliesToString(false));
				}
				currentAppDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveEventHandler);

				if (types != null)
				{
					Type ipluginType = typeof(IPluginAnalyzer);
					for (int i = types.Length, j = 0; j < i; j++)
					{
						Type typeClass = types[j];
						if (typeClass.IsClass)
						{
							if (!typeClass.IsAbstract)
							{
								if (ipluginType.IsAssignableFrom(typeClass))
								{
									// GetConstructor with an empty type array finds only a public
									// parameterless constructor; the factory keeps that
									// ConstructorInfo.
									ConstructorInfo ci = typeClass.GetConstructor(new Type[] { });

									if (ci != null)
									{
										_PluginFactoryCollection.Add(ci);
									}
									else
									{
										UnhandledExceptionManager.LogHandler(string.Format(CultureInfo.InvariantCulture, "LoadPlugin failure: Plugin type '{0}' does not have parameterless constructor", typeClass.FullName));
									}
								}
							}
						}
					}
				}
			}
		}

		// load an assembly by its file path
		private Assembly LoadFile(string path, ref string name)
		{
			Assembly plugAssembly = null;

			if (File.Exists(path))
			{
				// Reads the assembly identity from the file's metadata and loads by that identity
				// rather than by path; a file that is not a managed assembly throws here.
				AssemblyName assemblyName = AssemblyName.GetAssemblyName(path);
				name = assemblyName.FullName;
				plugAssembly = Assembly.Load(assemblyName);
			}
			else
			{
				// A missing file returns null without logging.
				return null;
			}

			if (plugAssembly == null)
			{
				UnhandledExceptionManager.LogHandler("LoadFile->Failed to loaded assembly path:" + path);
			}

			return plugAssembly;
		}

		public Assembly AssemblyResolveEventHandler(object sender, ResolveEventArgs args)
		{
			if (args != null)
			{
				string assemblyName = args.Name;
				if (assemblyName.IndexOf(',') > 0) // use the fullname version
				{
					assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(','));
				}
				assemblyName = assemblyName.ToUpper(CultureInfo.InvariantCulture);

				// check the loaded for the assembly
				foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
				{
					string shortName = ass.FullName;
					if (shortName.IndexOf(',') > 0) // use the fullname version
					{
						shortName = shortName.Substring(0, shortName.IndexOf(','));
					}
					if (assemblyName != null && shortName != null)
					{
						if (assemblyName.Length == shortName.Length)
						{
							if (string.Compare(shortName, assemblyName, true, CultureInfo.InvariantCulture) == 0)
							{
								UnhandledExceptionManager.LogHandler("AssemblyResolveEventHandler: required: " + args.Name + ", found: " + ass.FullName);
								return ass;
							}
						}
					}
				}

				// Probes in order: IDE folder, IDE private assemblies, application folder,
				// application Plugins folder; the first existing file is loaded, and null tells
				// the runtime the assembly could not be resolved.
				string dllName = Path.Combine(FileUtilityService.IdePath, assemblyName + DllExtension);

				if (!File.Exists(dllName))
				{
					dllName = Path.Combine(FileUtilityService.IdePrivateAssembliesPath, assemblyName + DllExtension);

					if (!File.Exists(dllName))
					{
						dllName = Path.Combine(FileUtilityService.InstalledAppPath, assemblyName + DllExtension);

						if (!File.Exists(dllName))
						{
							dllName = Path.Combine(Path.Combine(FileUtilityService.InstalledAppPath, "Plugins"), assemblyName + DllExtension);
						}
					}
				}

				if (File.Exists(dllName))
				{
					return Assembly.LoadFrom(dllName);
				}
			}
			return null;
		}
	}
}
