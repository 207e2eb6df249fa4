// Stand-in for ActiproSoftware.Text.Languages.VB.Implementation.VBProjectAssembly (a code editor library; not served on NuGet for net48 here): a Visual Basic project assembly.
using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace ActiproSoftware.Text.Languages.VB.Implementation
{
    public class VBProjectAssembly : ProjectAssembly
    {
        public VBProjectAssembly(string name)
            : base(name)
        {
        }
    }
}
