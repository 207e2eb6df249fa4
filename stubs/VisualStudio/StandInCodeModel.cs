// Stand-in for a Visual Studio project's code model (EnvDTE.CodeModel, Project.CodeModel in the IDE): its language,
// C# or VB by the project file. Only the members the packages call.
using System;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInCodeModel : CodeModel
    {
        private readonly StandInProject project;

        internal StandInCodeModel(StandInProject project)
        {
            this.project = project;
        }

        /// <summary>The code model's language GUID (vsCMLanguageCSharp or vsCMLanguageVB).</summary>
        public string Language
        {
            get
            {
                return project.FullName.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase)
                    ? CodeModelLanguageConstants.vsCMLanguageVB : CodeModelLanguageConstants.vsCMLanguageCSharp;
            }
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        string EnvDTE.CodeModel.Language { get { return Language; } }
        EnvDTE.DTE EnvDTE.CodeModel.DTE { get { return project.DTE; } }
        EnvDTE.Project EnvDTE.CodeModel.Parent { get { return project; } }
        EnvDTE.CodeElements EnvDTE.CodeModel.CodeElements { get { throw new NotImplementedException(); } }
        bool EnvDTE.CodeModel.IsCaseSensitive { get { throw new NotImplementedException(); } }
        EnvDTE.CodeType EnvDTE.CodeModel.CodeTypeFromFullName(string Name) { throw new NotImplementedException(); }
        EnvDTE.CodeNamespace EnvDTE.CodeModel.AddNamespace(string Name, object Location, object Position) { throw new NotImplementedException(); }
        EnvDTE.CodeClass EnvDTE.CodeModel.AddClass(string Name, object Location, object Position, object Bases, object ImplementedInterfaces, EnvDTE.vsCMAccess Access) { throw new NotImplementedException(); }
        EnvDTE.CodeInterface EnvDTE.CodeModel.AddInterface(string Name, object Location, object Position, object Bases, EnvDTE.vsCMAccess Access) { throw new NotImplementedException(); }
        EnvDTE.CodeFunction EnvDTE.CodeModel.AddFunction(string Name, object Location, EnvDTE.vsCMFunction Kind, object Type, object Position, EnvDTE.vsCMAccess Access) { throw new NotImplementedException(); }
        EnvDTE.CodeVariable EnvDTE.CodeModel.AddVariable(string Name, object Location, object Type, object Position, EnvDTE.vsCMAccess Access) { throw new NotImplementedException(); }
        EnvDTE.CodeStruct EnvDTE.CodeModel.AddStruct(string Name, object Location, object Position, object Bases, object ImplementedInterfaces, EnvDTE.vsCMAccess Access) { throw new NotImplementedException(); }
        EnvDTE.CodeEnum EnvDTE.CodeModel.AddEnum(string Name, object Location, object Position, object Bases, EnvDTE.vsCMAccess Access) { throw new NotImplementedException(); }
        EnvDTE.CodeDelegate EnvDTE.CodeModel.AddDelegate(string Name, object Location, object Type, object Position, EnvDTE.vsCMAccess Access) { throw new NotImplementedException(); }
        EnvDTE.CodeAttribute EnvDTE.CodeModel.AddAttribute(string Name, object Location, string Value, object Position) { throw new NotImplementedException(); }
        void EnvDTE.CodeModel.Remove(object Element) { throw new NotImplementedException(); }
        bool EnvDTE.CodeModel.IsValidID(string Name) { throw new NotImplementedException(); }
        EnvDTE.CodeTypeRef EnvDTE.CodeModel.CreateCodeTypeRef(object Type) { throw new NotImplementedException(); }
    }
}
