// Stand-in for ActiproSoftware.Text.Languages.DotNet.Reflection.IProjectAssembly (a code editor library; not served on NuGet for net48 here):
// the assembly a .NET language resolves a document's names against, and the assemblies it references.
namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public interface IProjectAssembly
    {
        IAssemblyReferenceCollection AssemblyReferences { get; }
    }
}
