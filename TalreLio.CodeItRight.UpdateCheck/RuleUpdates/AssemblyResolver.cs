using System;
using System.IO;
using System.Reflection;

namespace RuleUpdates
{
    internal sealed class AssemblyResolver
    {
        private static readonly Assembly EmbeddedAssembly;
        /// <summary>
        /// Registers the resolve hooks before loading the embedded assembly, so the load can be
        /// satisfied by them.
        /// </summary>
        static AssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.TypeResolve += CurrentDomain_TypeResolve;

            var codeItRightAssembly = Assembly.GetExecutingAssembly();
            var codeItRightEmbeddedMainName = GetAssemblyName(codeItRightAssembly);

            // The load goes through the resolve handlers because the name ends in '&' and matches
            // no assembly on disk.
            EmbeddedAssembly = Assembly.Load(codeItRightEmbeddedMainName);
        }

        /// <summary>
        /// Empty on purpose; calling it just forces the static constructor to run.
        /// </summary>
        internal static void Initialize()
        {
        }

        private static Assembly CurrentDomain_TypeResolve(object sender, ResolveEventArgs args)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var codeItRightEmbeddedMainName = GetAssemblyName(assembly);

            // Only the '&'-suffixed name derived from this assembly is served from the embedded
            // resource.
            if (args.Name.Equals(codeItRightEmbeddedMainName))
            {
                Stream stream = assembly.GetManifestResourceStream(codeItRightEmbeddedMainName);
                // The resource is stored encoded and must be decoded to raw assembly bytes before
                // loading.
                byte[] buffer = AssemblyResourceDecoder.DecodeResource(0, stream);
                return Assembly.Load(buffer);
            }

            return null;
        }


        /// <summary>
        /// Gets the name of the embedded main assembly from the assembly
        /// </summary>
        private static string GetAssemblyName(Assembly assembly)
        {
            string assemblyName = assembly.FullName;
            int commaIndex = assemblyName.IndexOf(',');

            if (commaIndex >= 0)
            {
                assemblyName = assemblyName.Substring(0, commaIndex);
            }

            return assemblyName + '&';
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Answers a request only if the embedded assembly lists a manifest resource with
            // exactly the requested name.
            if (EmbeddedAssembly != null)
            {
                foreach (var resourceName in EmbeddedAssembly.GetManifestResourceNames())
                {
                    if (resourceName == args.Name)
                    {
                        return EmbeddedAssembly;
                    }
                }

                return null;
            }

            // Reached only while the embedded assembly is still loading, so it returns null.
            return EmbeddedAssembly;
        }
    }
}
