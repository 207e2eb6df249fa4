// Stand-in for a C# or VB project's language object (VSLangProj.VSProject, Project.Object in the IDE): its references
// and the unique names of new items. Only the members the packages call.
using System;
using System.IO;
using System.Linq;
using EnvDTE;
using VSLangProj;

namespace VisualStudio.StandIn
{
    public class StandInVSProject : VSProject
    {
        private readonly StandInProject project;
        private StandInReferences references;

        internal StandInVSProject(StandInProject project)
        {
            this.project = project;
        }

        public Project Project { get { return project; } }

        /// <summary>The project's references, read from its file when first asked for.</summary>
        public References References { get { return references ?? (references = new StandInReferences(project)); } }

        /// <summary>A name for a new item in the project's folder: the root and the first number no file there has (Rule1.cs).</summary>
        public string GetUniqueFilename(object pDispatch, string bstrRoot, string bstrDesiredExt)
        {
            string directory = Path.GetDirectoryName(((Project)pDispatch).FullName);
            int number = 1;
            while (File.Exists(Path.Combine(directory, bstrRoot + number + bstrDesiredExt)))
            {
                number++;
            }
            return bstrRoot + number + bstrDesiredExt;
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        VSLangProj.References VSLangProj.VSProject.References { get { return References; } }
        VSLangProj.BuildManager VSLangProj.VSProject.BuildManager { get { throw new NotImplementedException(); } }
        EnvDTE.DTE VSLangProj.VSProject.DTE { get { return project.DTE; } }
        EnvDTE.Project VSLangProj.VSProject.Project { get { return Project; } }
        EnvDTE.ProjectItem VSLangProj.VSProject.WebReferencesFolder { get { throw new NotImplementedException(); } }
        string VSLangProj.VSProject.TemplatePath { get { throw new NotImplementedException(); } }
        bool VSLangProj.VSProject.WorkOffline { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        VSLangProj.Imports VSLangProj.VSProject.Imports { get { throw new NotImplementedException(); } }
        VSLangProj.VSProjectEvents VSLangProj.VSProject.Events { get { throw new NotImplementedException(); } }
        EnvDTE.ProjectItem VSLangProj.VSProject.CreateWebReferencesFolder() { throw new NotImplementedException(); }
        EnvDTE.ProjectItem VSLangProj.VSProject.AddWebReference(string bstrUrl) { throw new NotImplementedException(); }
        void VSLangProj.VSProject.Refresh() { throw new NotImplementedException(); }
        void VSLangProj.VSProject.CopyProject(string bstrDestFolder, string bstrDestUNCPath, VSLangProj.prjCopyProjectOption copyProjectOption, string bstrUsername, string bstrPassword) { throw new NotImplementedException(); }
        void VSLangProj.VSProject.Exec(VSLangProj.prjExecCommand command, int bSuppressUI, object varIn, out object pVarOut) { throw new NotImplementedException(); }
        void VSLangProj.VSProject.GenerateKeyPairFiles(string strPublicPrivateFile, string strPublicOnlyFile) { throw new NotImplementedException(); }
        string VSLangProj.VSProject.GetUniqueFilename(object pDispatch, string bstrRoot, string bstrDesiredExt) { return GetUniqueFilename(pDispatch, bstrRoot, bstrDesiredExt); }
    }
}
