using System;
using System.IO;
using System.Management;
using System.Reflection;
using System.Resources;

namespace App.Analysis
{
    /// <summary>
    /// Hooks resource and assembly resolution so an embedded assembly can be loaded from this
    /// assembly's manifest.
    /// </summary>
    internal sealed class AssemblyResolver
    {
        private static readonly System.Reflection.Assembly context;
        static AssemblyResolver()
        {
            AppDomain currentDomain = System.AppDomain.CurrentDomain;
            // Handlers are registered before the Load below, because that Load relies on
            // OnResolveBundleAssembly to supply the bytes.
            currentDomain.ResourceResolve += new System.ResolveEventHandler(OnResolvePE32ResourceBundle);
            AppDomain.CurrentDomain.AssemblyResolve += new System.ResolveEventHandler(OnResolveBundleAssembly);

            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string resourceName = GetResourceName(executingAssembly);

            context = System.Reflection.Assembly.Load(resourceName);
        }

        public AssemblyResolver()
        {
        }

        /// <summary>
        /// Empty on purpose; calling it forces the static constructor to run.
        /// </summary>
        internal static void Initialize()
        {
        }

        private static System.Reflection.Assembly OnResolveBundleAssembly(Object sender, System.ResolveEventArgs name)
        {
            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string resourceName = GetResourceName(executingAssembly);
            // Handles only the one bundled name and returns null for everything else, so other
            // resolvers can still try.
            if (System.String.Equals(name.Name, resourceName))
            {
                Stream headers = executingAssembly.GetManifestResourceStream(resourceName);
                byte[] data = PayloadDecoder.DecodePayload(0, headers);
                return System.Reflection.Assembly.Load(data);
            }
            return null;
        }

        /// <summary>
        /// Takes the simple name from the full name and appends '&amp;'; for example "Reg,
        /// Version=..." becomes "Reg&amp;".
        /// </summary>
        private static string GetResourceName(System.Reflection.Assembly assembly)
        {
            string name = assembly.FullName;
            int index = name.IndexOf(',');
            if (index >= 0)
            {
                name = name.Substring(0, index);
            }
            return String.Concat(name, '&');
        }

        private static System.Reflection.Assembly OnResolvePE32ResourceBundle(Object sender, System.ResolveEventArgs name)
        {
            // Answers a resource request only when the loaded bundle has a manifest resource whose
            // name ends with the requested name.
            if (context != null)
            {
                foreach (string resourceName in context.GetManifestResourceNames())
                {
                    if (resourceName.EndsWith(name.Name))
                    {
                        return context;
                    }
                }
                return null;
            }
            return context;
        }
    }
}
