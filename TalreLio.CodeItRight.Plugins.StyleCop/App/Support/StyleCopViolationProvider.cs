namespace App.Support
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;

	using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;

	/// <summary>
	/// Runs the style checker, bound late by reflection, over one file's text and collects its
	/// violations as adapters.
	/// </summary>
	internal sealed class StyleCopViolationProvider : IViolationSource
	{
		private readonly IDisplayItem _settings;

		private readonly List<ViolationEventArgsAdapter> _violations = new List<ViolationEventArgsAdapter>();

		private string _workFolder;

		public StyleCopViolationProvider(IDisplayItem settings)
		{
			_settings = settings;
		}

		public bool IsEnabled
		{
			get { return StyleCopTypeLoader.GetInstance(_settings.Title).IsLoaded; }
		}

		public IEnumerable<ViolationEventArgsAdapter> GetViolations(string sourceFile, string settingsFile, string projectFolder)
		{
			// sourceFile holds the file's text and settingsFile its name, as Analyzer passes them;
			// the text is checked from a copy in a work folder.
			var loader = StyleCopTypeLoader.GetInstance(_settings.Title);
			_violations.Clear();
			if (!loader.IsLoaded)
			{
				return _violations;
			}

			if (_workFolder == null)
			{
				_workFolder = Path.Combine(Path.GetTempPath(), "StyleCopPlugin_" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(_workFolder);
			}

			var path = Path.Combine(_workFolder, Path.GetFileName(settingsFile));
			File.WriteAllText(path, sourceFile);

			var settingsPath = _settings.Summary;
			if (settingsPath == null || !File.Exists(settingsPath))
			{
				settingsPath = null;
			}

			var core = loader.StyleCop;
			var addIns = new List<string> { loader.Folder };
			var consoleType = core.GetType("StyleCop.StyleCopConsole", true);
			var console = Activator.CreateInstance(consoleType, settingsPath, false, null, addIns, true);
			var configuration = Activator.CreateInstance(core.GetType("StyleCop.Configuration", true), new object[] { new string[0] });
			var projectType = core.GetType("StyleCop.CodeProject", true);
			var project = Activator.CreateInstance(projectType, 0, _workFolder, configuration, 0.0);
			var coreObject = consoleType.GetProperty("Core").GetValue(console, null);
			var environment = coreObject.GetType().GetProperty("Environment").GetValue(coreObject, null);
			environment.GetType().GetMethod("AddSourceCode", new[] { projectType, typeof(string), typeof(object) }).Invoke(environment, new object[] { project, path, null });

			var encountered = consoleType.GetEvent("ViolationEncountered");
			var handler = Delegate.CreateDelegate(encountered.EventHandlerType, this, typeof(StyleCopViolationProvider).GetMethod("OnViolation", BindingFlags.Instance | BindingFlags.NonPublic));
			encountered.AddEventHandler(console, handler);

			var projects = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(projectType));
			projects.Add(project);
			consoleType.GetMethod("Start", new[] { typeof(IList<>).MakeGenericType(projectType), typeof(bool) })
				.Invoke(console, new object[] { projects, true });

			return _violations.OrderBy(v => v.LineNumber).ToList();
		}

		public void Execute()
		{
			// Ends the run: the work folder and its copies go.
			_violations.Clear();
			if (_workFolder != null && Directory.Exists(_workFolder))
			{
				Directory.Delete(_workFolder, true);
			}

			_workFolder = null;
		}

		private void OnViolation(object sender, EventArgs e)
		{
			_violations.Add(ViolationEventArgsAdapter.Create(e));
		}

		/// <summary>
		/// Loads the style checker's assemblies from its folder and tells its code element types
		/// apart.
		/// </summary>
		internal sealed class StyleCopTypeLoader
		{
			private static StyleCopTypeLoader _instance;

			private readonly Assembly _csharp;

			private StyleCopTypeLoader(string folder)
			{
				Folder = folder;
				var core = Path.Combine(folder, "StyleCop.dll");
				var csharp = Path.Combine(folder, "StyleCop.CSharp.dll");
				if (File.Exists(core) && File.Exists(csharp))
				{
					StyleCop = Assembly.LoadFrom(core);
					_csharp = Assembly.LoadFrom(csharp);
				}
			}

			public string Folder { get; private set; }

			public Assembly StyleCop { get; private set; }

			public bool IsLoaded
			{
				get { return StyleCop != null && _csharp != null; }
			}

			public static StyleCopTypeLoader GetInstance()
			{
				return GetInstance(null);
			}

			public static StyleCopTypeLoader GetInstance(string folder)
			{
				// The configured folder wins; without one the StyleCop folder beside the plug-in is used.
				if (string.IsNullOrEmpty(folder) || !File.Exists(Path.Combine(folder, "StyleCop.dll")))
				{
					// CodeBase names the plug-in's own folder even when the assembly runs from a shadow copy.
					folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(StyleCopTypeLoader).Assembly.CodeBase).LocalPath), "StyleCop");
				}

				if (_instance == null || (!_instance.IsLoaded && _instance.Folder != folder))
				{
					_instance = new StyleCopTypeLoader(folder);
				}

				return _instance;
			}

			public bool IsNamespaceDeclaration(Type type)
			{
				return Is(type, "Namespace");
			}

			public bool IsTypeDeclaration(Type type)
			{
				return Is(type, "ClassBase") || Is(type, "Delegate");
			}

			public bool IsMemberDeclaration(Type type)
			{
				return Is(type, "Field") || Is(type, "Method") || Is(type, "Property") || Is(type, "Constructor") || Is(type, "Destructor")
					|| Is(type, "Indexer") || Is(type, "Event") || Is(type, "Accessor") || Is(type, "EnumItem");
			}

			public bool IsUsingDirective(Type type)
			{
				return Is(type, "UsingDirective");
			}

			public bool IsExternAliasDirective(Type type)
			{
				return Is(type, "ExternAliasDirective");
			}

			public bool IsAssemblyAttribute(Type type)
			{
				return Is(type, "AssemblyOrModuleAttribute");
			}

			public bool IsEmptyElement(Type type)
			{
				return Is(type, "EmptyElement");
			}

			public bool IsDocumentRoot(Type type)
			{
				return Is(type, "DocumentRoot");
			}

			private bool Is(Type type, string name)
			{
				var elementType = type == null || _csharp == null ? null : _csharp.GetType("StyleCop.CSharp." + name);
				return elementType != null && elementType.IsAssignableFrom(type);
			}
		}
	}
}
