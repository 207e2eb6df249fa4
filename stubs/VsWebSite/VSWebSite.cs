// Stand-in for VsWebSite.Interop (the IDE's web-site project automation, not served on NuGet).
// Only the members the project calls; the IDE supplies the real objects.

namespace VsWebSite
{
    public interface VSWebSite
    {
        EnvDTE.Project Project { get; }

        AssemblyReferences References { get; }

        AssemblyReferences AssemblyReferences { get; }

        VSWebSiteEvents VSWebSiteEvents { get; }
    }
}
