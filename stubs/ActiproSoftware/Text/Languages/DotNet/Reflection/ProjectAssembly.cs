// Stand-in for the project assemblies of ActiproSoftware.Text.Languages.DotNet (a code editor library; not served on NuGet for net48 here):
// a named assembly and the names of the assemblies it references (nothing is loaded or resolved).
using System.Collections.ObjectModel;

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public class ProjectAssembly : IProjectAssembly
    {
        private readonly ReferenceNames references = new ReferenceNames();

        public ProjectAssembly(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IAssemblyReferenceCollection AssemblyReferences
        {
            get { return references; }
        }

        private class ReferenceNames : Collection<string>, IAssemblyReferenceCollection
        {
            public IProjectAssemblyReference AddMsCorLib()
            {
                return ((IAssemblyReferenceCollection)this).Add("mscorlib");
            }

            IProjectAssemblyReference IAssemblyReferenceCollection.Add(string assemblyName)
            {
                Add(assemblyName);
                return new Reference(assemblyName);
            }

            public IProjectAssemblyReference Add(System.Reflection.Assembly assembly)
            {
                return ((IAssemblyReferenceCollection)this).Add(assembly.GetName().Name);
            }
        }

        private class Reference : IProjectAssemblyReference
        {
            public Reference(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }
    }
}
