namespace TalreLio.Util.Resources
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;

    /// <summary>Provides access to embedded text and image resources.</summary>
    public sealed class EmbeddedResources
    {
        private EmbeddedResources()
        {
        }

        /// <summary>Returns the name of the resource given its partial name.</summary>
        /// <param name="assembly">The assembly in which the resource lives.</param>
        /// <param name="partialName">The partial name of the resource.</param>
        /// <returns>The full name of the specified resource.</returns>
        private static String FindResourceNameByPartialName(Assembly assembly, String partialName)
        {
            // Manifest names are usually "Namespace.Folder.File.ext", so a partial name is matched
            // as a dot-separated suffix.
            String[] s = assembly.GetManifestResourceNames();
            // Prefixing the dot keeps "logo.png" from matching "mylogo.png"; both sides are
            // lowered with the invariant culture so the match ignores case.
            String rs = String.Concat(".", partialName.ToLower(CultureInfo.InvariantCulture));
            // The first match in manifest order wins; several resources sharing the same suffix
            // are not told apart.
            foreach (String s1 in s)
            {
                if (s1.ToLower(CultureInfo.InvariantCulture).EndsWith(rs))
                {
                    return s1;
                }
            }
            // No match yields null, which GetText passes on and GetImage turns into an exception.
            return null;
        }

        /// <summary>Returns the string resource with the specified name in
        /// the specified assembly.</summary>
        /// <param name="resourceAssembly">The assembly, in which the resource
        /// lives.</param>
        /// <param name="name">The name of the resource.</param>
        public static String GetText(Assembly resourceAssembly, String name)
        {
            String resourceName = EmbeddedResources.FindResourceNameByPartialName(resourceAssembly, name);
            if (resourceName == null)
            {
                return null;
            }
            String result = null;
            using (Stream stream = resourceAssembly.GetManifestResourceStream(resourceName))
            {
                // Text resources are always read as UTF-8; a leading byte order mark is still
                // detected by the reader.
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    result = reader.ReadToEnd();
                }
            }
            return result;
        }

        /// <summary>Returns the image resource with the specified name in
        /// the specified assembly.</summary>
        /// <param name="resourceAssembly">The assembly, in which the resource
        /// lives.</param>
        /// <param name="name">The name of the resource.</param>
        public static Image GetImage(Assembly resourceAssembly, String name)
        {
            String resourceName = EmbeddedResources.FindResourceNameByPartialName(resourceAssembly, name);
            if (resourceName == null)
            {
                // Only reachable with a non-null assembly if the search found nothing, because the
                // search itself dereferences the assembly.
                String[] resources = null;
                if (resourceAssembly != null)
                {
                    // Each diagnostic lookup is guarded on its own so that a failure in one still
                    // lets the others fill the message.
                    try
                    {
                        resources = resourceAssembly.GetManifestResourceNames();
                    }
                    catch (Exception)
                    {
                    }
                    String location = null;
                    try
                    {
                        location = resourceAssembly.Location;
                    }
                    catch (Exception)
                    {
                    }
                    String codeBase = null;
                    try
                    {
                        codeBase = resourceAssembly.CodeBase;
                    }
                    catch (Exception)
                    {
                    }

                    // Lists every resource name separated by ";" so a misspelled partial name can
                    // be spotted.
                    throw new ArgumentOutOfRangeException("name", String.Format("Specified resource \"{0}\" not found in the assembly \"{1}\", location:  \"{2}\", resources: \"{3}\"", name, location == null ? "null" : location, codeBase == null ? "null" : codeBase, resources == null ? "null" : String.Join(";", resources)));
                }
                throw new ArgumentOutOfRangeException("name", String.Format("Specified resource \"{0}\" not found in the unknown assembly", name));
            }
            // The stream is left open because Image.FromStream needs it for the image's lifetime.
            Stream s = resourceAssembly.GetManifestResourceStream(resourceName);
            Image result = Image.FromStream(s);
            return result;
        }
    }
}
