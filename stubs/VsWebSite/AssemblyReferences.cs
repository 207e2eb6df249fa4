// Stand-in for VsWebSite.Interop (the IDE's web-site project automation, not served on NuGet).
// Only the members the project calls; the IDE supplies the real objects.
using System.Collections;

namespace VsWebSite
{
    public interface AssemblyReferences : IEnumerable
    {
        int Count { get; }

        AssemblyReference Item(object index);
    }
}
