// Stand-in for VsWebSite.Interop (the IDE's web-site project automation, not served on NuGet).
// Only the members the project calls; the IDE supplies the real objects.

namespace VsWebSite
{
    public interface AssemblyReference
    {
        string Name { get; }

        string FullPath { get; }

        string StrongName { get; }

        EnvDTE.Project ReferencedProject { get; }

        EnvDTE.Project Project { get; }

        string HintPath { get; }
    }
}
