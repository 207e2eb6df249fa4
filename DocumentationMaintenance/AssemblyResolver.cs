namespace DocumentationMaintenance
{
	using System;
	using System.Reflection;

	internal class AssemblyResolver
	{
		private static readonly Assembly actions_assembly;

		/// <summary>
		/// Runs once, on first use of the type; the empty EnsureInitialized exists so calling it
		/// triggers this constructor.
		/// </summary>
		static AssemblyResolver()
		{
			AppDomain.CurrentDomain.AssemblyResolve += OnResolve;
			AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += OnReflectionOnlyResolve;

			var asm = Assembly.GetExecutingAssembly();
			var actions_file = CreateResourceName(asm);
			// The same name is used here as a file path.
			actions_assembly = Assembly.LoadFrom(actions_file);
		}

		public AssemblyResolver()
		{
		}

		internal static void EnsureInitialized()
		{
		}

		private static string CreateResourceName(Assembly asm)
		{
		    var name = asm.FullName;
			var comma = name.IndexOf(',');
			if (comma >= 0)
				name = name.Substring(0, comma);
			// The name is the simple assembly name plus '&', so "Foo, Version=..." gives "Foo&".
			return name + '&';
		}

		private static Assembly OnResolve(object sender, ResolveEventArgs e)
		{
			// Only requests whose name equals one of that assembly's resource names are answered,
			// and that assembly itself is returned.
			if (actions_assembly != null)
				foreach (var name in actions_assembly.GetManifestResourceNames())
					if (name == e.Name)
						return actions_assembly;

			return null;
		}

		private static Assembly OnReflectionOnlyResolve(object sender, ResolveEventArgs e)
		{
			var asm = Assembly.GetExecutingAssembly();
			var resource_name = CreateResourceName(asm);

			// Reflection-only requests starting with the resource name are served from the
			// embedded resource, unpacked from offset 0.
			if (!e.Name.StartsWith(resource_name))
				return null;

			var stream = asm.GetManifestResourceStream(resource_name);
			byte[] bytes = PackedStreamReader.ReadPackedStream(0, stream);

			return Assembly.Load(bytes);
		}
	}
}
