// Stand-in for Visual Studio's extension manager (Microsoft.VisualStudio.ExtensionManager: the SVsExtensionManager
// service, IVsExtensionManager, IInstalledExtension, NotInstalledException; an assembly of the IDE, not served on
// NuGet): the extensions installed in the IDE's folder, each a folder under <IDE folder>/Extensions holding its
// extension.vsixmanifest, found by the Id of the manifest's Identity (Identifier in a version 1 manifest); an
// extension's install path is its folder. Only the members the packages call.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.VisualStudio.ExtensionManager
{
    /// <summary>The service type under which the IDE offers its extension manager.</summary>
    [Guid("316f4be6-8f2e-4c6d-9c93-0b8a0b1d6f42")]
    public interface SVsExtensionManager
    {
    }

    public interface IInstalledExtension
    {
        string InstallPath { get; }
    }

    public interface IVsExtensionManager
    {
        IInstalledExtension GetInstalledExtension(string identifier);
    }

    /// <summary>An extension asked for by an identifier no installed extension has.</summary>
    public class NotInstalledException : Exception
    {
        public NotInstalledException(string message) : base(message)
        {
        }
    }

    public class StandInExtensionManager : IVsExtensionManager, SVsExtensionManager
    {
        private readonly string extensions;

        /// <param name="installDirectory">The IDE's folder, whose Extensions folder holds the installed extensions.</param>
        public StandInExtensionManager(string installDirectory)
        {
            extensions = Path.Combine(installDirectory, "Extensions");
        }

        public IInstalledExtension GetInstalledExtension(string identifier)
        {
            if (Directory.Exists(extensions))
            {
                foreach (string manifest in Directory.GetFiles(extensions, "extension.vsixmanifest", SearchOption.AllDirectories))
                {
                    XElement identity = XDocument.Load(manifest).Descendants().FirstOrDefault(e => e.Name.LocalName == "Identity" || e.Name.LocalName == "Identifier");
                    if (identity != null && (string)identity.Attribute("Id") == identifier)
                    {
                        return new InstalledExtension(Path.GetDirectoryName(manifest));
                    }
                }
            }
            throw new NotInstalledException("Extension " + identifier + " is not installed.");
        }

        private sealed class InstalledExtension : IInstalledExtension
        {
            public InstalledExtension(string installPath)
            {
                InstallPath = installPath;
            }

            public string InstallPath { get; private set; }
        }
    }
}
