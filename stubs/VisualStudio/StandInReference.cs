// Stand-in for a project's reference (VSLangProj.Reference, supplied by the IDE): an assembly by its name, version
// and public key token, and its file. Only the members the packages call.
using System;
using System.Linq;
using System.Reflection;
using EnvDTE;
using VSLangProj;

namespace VisualStudio.StandIn
{
    public class StandInReference : Reference
    {
        private readonly StandInReferences collection;
        private readonly AssemblyName assemblyName;

        internal StandInReference(StandInReferences collection, AssemblyName assemblyName, string path)
        {
            this.collection = collection;
            this.assemblyName = assemblyName;
            Path = path;
        }

        public string Name { get { return assemblyName.Name; } }

        /// <summary>The referenced file; empty when the project file gives no path.</summary>
        public string Path { get; private set; }

        public string Version { get { return assemblyName.Version == null ? string.Empty : assemblyName.Version.ToString(); } }

        /// <summary>The public key token in hexadecimal (empty for an assembly without a strong name).</summary>
        public string PublicKeyToken
        {
            get { return string.Concat((assemblyName.GetPublicKeyToken() ?? new byte[0]).Select(b => b.ToString("x2"))); }
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        string VSLangProj.Reference.Name { get { return Name; } }
        string VSLangProj.Reference.Path { get { return Path; } }
        string VSLangProj.Reference.Version { get { return Version; } }
        string VSLangProj.Reference.PublicKeyToken { get { return PublicKeyToken; } }
        string VSLangProj.Reference.Identity { get { return Name; } }
        EnvDTE.DTE VSLangProj.Reference.DTE { get { return collection.ContainingProject.DTE; } }
        VSLangProj.References VSLangProj.Reference.Collection { get { return collection; } }
        EnvDTE.Project VSLangProj.Reference.ContainingProject { get { return collection.ContainingProject; } }
        void VSLangProj.Reference.Remove() { throw new NotImplementedException(); }
        VSLangProj.prjReferenceType VSLangProj.Reference.Type { get { throw new NotImplementedException(); } }
        string VSLangProj.Reference.Description { get { throw new NotImplementedException(); } }
        string VSLangProj.Reference.Culture { get { throw new NotImplementedException(); } }
        int VSLangProj.Reference.MajorVersion { get { throw new NotImplementedException(); } }
        int VSLangProj.Reference.MinorVersion { get { throw new NotImplementedException(); } }
        int VSLangProj.Reference.RevisionNumber { get { throw new NotImplementedException(); } }
        int VSLangProj.Reference.BuildNumber { get { throw new NotImplementedException(); } }
        bool VSLangProj.Reference.StrongName { get { throw new NotImplementedException(); } }
        EnvDTE.Project VSLangProj.Reference.SourceProject { get { throw new NotImplementedException(); } }
        bool VSLangProj.Reference.CopyLocal { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        object VSLangProj.Reference.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        object VSLangProj.Reference.ExtenderNames { get { throw new NotImplementedException(); } }
        string VSLangProj.Reference.ExtenderCATID { get { throw new NotImplementedException(); } }
    }
}
