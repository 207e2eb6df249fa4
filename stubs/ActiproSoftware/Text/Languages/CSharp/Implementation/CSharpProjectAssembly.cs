// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpProjectAssembly (a code editor library; not served on NuGet for net48 here): a C# project assembly.
using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpProjectAssembly : ProjectAssembly
    {
        public CSharpProjectAssembly(string name)
            : base(name)
        {
        }
    }
}
