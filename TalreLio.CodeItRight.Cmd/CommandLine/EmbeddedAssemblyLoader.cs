/*
 * Loads an assembly that is embedded as a manifest resource of the executing assembly, and answers
 * resource lookups from it. The static constructor hooks AppDomain ResourceResolve and
 * AssemblyResolve, then loads a name made of the executing assembly's simple name plus '&'. When
 * normal probing fails for that name, ResolveAssembly reads the resource of the same name into
 * bytes and loads them. Prime has an empty body, so calling it only forces the static constructor
 * to run first.
 */
using System;
using System.Reflection;
using System.IO;

namespace CommandLine
{
		internal sealed class EmbeddedAssemblyLoader
		{
			// Fields
			private static readonly Assembly resourceAssembly;
			
			// Methods
			static EmbeddedAssemblyLoader ()
			{
				// Both handlers are attached before the Load below, so the resolve it triggers can
				// be answered.
				AppDomain.CurrentDomain.ResourceResolve += new System.ResolveEventHandler (ResolveResource);
				AppDomain.CurrentDomain.AssemblyResolve += new System.ResolveEventHandler (ResolveAssembly);
				System.Reflection.Assembly executing = Assembly.GetExecutingAssembly ();
				string embeddedName = GetEmbeddedName (executing);
				resourceAssembly = Assembly.Load (embeddedName);
			}
			
			public EmbeddedAssemblyLoader ()
			{
			}
			
			internal static void Prime ()
			{
			}
			
			private static System.Reflection.Assembly ResolveAssembly (object sender, System.ResolveEventArgs args)
			{
				System.Reflection.Assembly executing = Assembly.GetExecutingAssembly ();
				string embeddedName = GetEmbeddedName (executing);
				if (args.Name.Equals (embeddedName)) {
					System.IO.Stream stream = executing.GetManifestResourceStream (embeddedName);
					byte[] data = new BinaryReader (stream).ReadBytes ((int)stream.Length);
					return Assembly.Load (data);
				}
				return null;
			}
			
			private static string GetEmbeddedName (System.Reflection.Assembly assembly)
			{
				string name = assembly.FullName;
				int comma = name.IndexOf (',');
				if (comma >= 0) {
					name = name.Substring (0, comma);
				}
				return name + '&';
			}
			
			private static System.Reflection.Assembly ResolveResource (object sender, System.ResolveEventArgs args)
			{
				// Returns the embedded assembly only when it holds a resource with exactly the
				// requested name, and null otherwise.
				if ((object)resourceAssembly != null) {
					foreach (string resourceName in resourceAssembly.GetManifestResourceNames ()) {
						if (resourceName == args.Name) {
							return resourceAssembly;
						}
					}
					return null;
				} else {
					return resourceAssembly;
				}
			}
			
		}

}
