// Stand-in for ActiproSoftware.Text.Languages.DotNet.Reflection.IAssemblyReferenceCollection (a code editor library; not served on NuGet for net48 here):
// the assemblies a project assembly references, by name.
using System.Reflection;

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public interface IAssemblyReferenceCollection
    {
        /// <summary>Adds the core library (mscorlib).</summary>
        IProjectAssemblyReference AddMsCorLib();

        IProjectAssemblyReference Add(string assemblyName);

        IProjectAssemblyReference Add(Assembly assembly);
    }
}
