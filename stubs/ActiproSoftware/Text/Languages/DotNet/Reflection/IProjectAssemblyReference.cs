// Stand-in for ActiproSoftware.Text.Languages.DotNet.Reflection.IProjectAssemblyReference (a code editor library; not served on NuGet for net48 here): an assembly a project assembly references.
namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public interface IProjectAssemblyReference
    {
        string Name { get; }
    }
}
