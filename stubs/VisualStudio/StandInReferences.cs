// Stand-in for a C# or VB project's references (VSLangProj.References, supplied by the IDE): the assemblies the
// project file references (Reference items, with their HintPath) and those added since (the project file on disk is
// not changed). Only the members the packages call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using EnvDTE;
using VSLangProj;

namespace VisualStudio.StandIn
{
    public class StandInReferences : References
    {
        private readonly StandInProject project;
        private readonly List<StandInReference> items = new List<StandInReference>();

        internal StandInReferences(StandInProject project)
        {
            this.project = project;
            string directory = Path.GetDirectoryName(project.FullName);
            foreach (XElement reference in project.Document.Descendants().Where(e => e.Name.LocalName == "Reference" && e.Attribute("Include") != null))
            {
                string hintPath = reference.Elements().Where(e => e.Name.LocalName == "HintPath").Select(e => e.Value).FirstOrDefault();
                items.Add(new StandInReference(this, new AssemblyName((string)reference.Attribute("Include")),
                    hintPath == null ? string.Empty : Path.GetFullPath(Path.Combine(directory, hintPath.Replace('\\', Path.DirectorySeparatorChar)))));
            }
        }

        public Project ContainingProject { get { return project; } }

        public int Count { get { return items.Count; } }

        /// <summary>A reference by its position (from 1) or its name; null when the project has none of that name.</summary>
        public Reference Item(object index)
        {
            return index is int ? items[(int)index - 1] : items.FirstOrDefault(r => string.Equals(r.Name, (string)index, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds a reference to the assembly file (or gives the project's reference to it when it has one).</summary>
        public Reference Add(string bstrPath)
        {
            string path = Path.GetFullPath(bstrPath);
            StandInReference reference = items.Find(r => string.Equals(r.Path, path, StringComparison.OrdinalIgnoreCase));
            if (reference == null)
            {
                reference = new StandInReference(this, AssemblyName.GetAssemblyName(path), path);
                items.Add(reference);
            }
            return reference;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        VSLangProj.Reference VSLangProj.References.Item(object index) { return Item(index); }
        System.Collections.IEnumerator VSLangProj.References.GetEnumerator() { return GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        VSLangProj.Reference VSLangProj.References.Find(string bstrIdentity) { throw new NotImplementedException(); }
        VSLangProj.Reference VSLangProj.References.Add(string bstrPath) { return Add(bstrPath); }
        VSLangProj.Reference VSLangProj.References.AddActiveX(string bstrTypeLibGuid, int lMajorVer, int lMinorVer, int lLocaleId, string bstrWrapperTool) { throw new NotImplementedException(); }
        VSLangProj.Reference VSLangProj.References.AddProject(EnvDTE.Project pProject) { throw new NotImplementedException(); }
        EnvDTE.DTE VSLangProj.References.DTE { get { return project.DTE; } }
        object VSLangProj.References.Parent { get { return project.Object; } }
        EnvDTE.Project VSLangProj.References.ContainingProject { get { return ContainingProject; } }
        int VSLangProj.References.Count { get { return Count; } }
    }
}
