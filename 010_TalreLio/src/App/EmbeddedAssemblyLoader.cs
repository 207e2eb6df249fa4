namespace App
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// This class is responsible for resolving unknown assemblies
    /// by providing a custom <see cref="AppDomain.AssemblyResolve"/> handler.
    /// </summary>
    internal class EmbeddedAssemblyLoader
    {
        #region Static Fields

        /// <summary>
        /// The single assembly that is resolved as "known" assembly.
        /// </summary>
        static readonly Assembly SingleAssembly;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="EmbeddedAssemblyLoader"/> class.
        /// </summary>
        static EmbeddedAssemblyLoader()
        {
            // Setup event handling
            AppDomain.CurrentDomain.AssemblyResolve += HandleResolveEvents;
            // This handler is added before SingleAssembly is assigned below, so a reflection-only
            // request that arrives first gets null back.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += ReflectionOnlyResolver;

            // Get own assembly
            var me = Assembly.GetExecutingAssembly();
            var meName = GetLanguageAgnosticName(me);

            // Declare that we can resolve this assembly when asked
            SingleAssembly = Assembly.ReflectionOnlyLoad(meName);
        }

        #endregion

        /// <summary>
        /// Makes sure the static initialization has run.
        /// </summary>
        internal static void EnsureInitialized()
        {
        }

        /// <summary>
        /// The language neutral method to get attribute.
        /// </summary>
        /// <param name="assembly">
        /// The assembly.
        /// </param>
        /// <returns>
        /// String which is language independent.
        /// </returns>
        static string GetLanguageAgnosticName(Assembly assembly)
        {
            // Get the name string
            string retval = assembly.FullName;

            // Cut the postfix if present
            int commaPos = retval.IndexOf(',');
            // A FullName without a comma is kept whole before the suffix is added.
            if (commaPos >= 0)
            {
                retval = retval.Substring(0, commaPos);
            }

            // Return the result
            return retval + '&';
        }

        /// <summary>
        /// The resolve event handlers.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        /// <returns>
        /// Resolved assembly.
        /// </returns>
        static Assembly HandleResolveEvents(object sender, ResolveEventArgs args)
        {
            Assembly me = Assembly.GetExecutingAssembly();
            string meName = GetLanguageAgnosticName(me);

            // Ordinal, case-sensitive match. The same string names both the requested assembly and
            // the manifest resource it is read from.
            if (args.Name.Equals(meName))
            {
                // Load stream
                Stream dllStream = me.GetManifestResourceStream(meName);

                // Decode embedded DLL
                byte[] buf = ResourceDecoder.DecryptAndInflate(0, dllStream);

                // Return an actual assembly
                return Assembly.Load(buf);
            }

            // Returning null leaves every other request to the runtime's normal probing or to
            // other handlers.
            return null;
        }

        /// <summary>
        /// The reflection only resolver.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        /// <returns>
        /// Resolved assembly.
        /// </returns>
        static Assembly ReflectionOnlyResolver(object sender, ResolveEventArgs args)
        {
            if (SingleAssembly != null)
            {
                foreach (string resourceName in SingleAssembly.GetManifestResourceNames())
                {
                    // A reflection-only request is answered only when its name exactly equals one
                    // of SingleAssembly's manifest resource names.
                    if (resourceName == args.Name)
                    {
                        return SingleAssembly;
                    }
                }

                return null;
            }

            // This is reached only while SingleAssembly is null, so it always returns null.
            return SingleAssembly;
        }
    }
}
