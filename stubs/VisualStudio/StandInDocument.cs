// Stand-in for Visual Studio's open document (EnvDTE.Document, supplied by the IDE): a file on disk opened in
// the stand-in editor, its text a stand-in text document, saved back to the file. Only the members the packages call.
using System;
using System.IO;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInDocument : Document
    {
        private readonly StandInDte dte;
        private readonly StandInTextDocument text;
        private readonly StandInWindow window;

        internal StandInDocument(StandInDte dte, string fullName, ProjectItem projectItem)
        {
            this.dte = dte;
            FullName = System.IO.Path.GetFullPath(fullName);
            ProjectItem = projectItem;
            text = new StandInTextDocument(this, File.ReadAllText(FullName));
            window = new StandInWindow(this, vsWindowType.vsWindowTypeDocument);
            Saved = true;
        }

        public string FullName { get; private set; }

        public string Name { get { return System.IO.Path.GetFileName(FullName); } }

        public string Path { get { return System.IO.Path.GetDirectoryName(FullName) + System.IO.Path.DirectorySeparatorChar; } }

        public DTE DTE { get { return dte; } }

        public Documents Collection { get { return dte.Documents; } }

        public ProjectItem ProjectItem { get; private set; }

        public Window ActiveWindow { get { return window; } }

        public string Kind { get { return "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}"; } }

        public string Type { get { return "Text"; } }

        public bool ReadOnly { get { return false; } set { } }

        public bool Saved { get; set; }

        /// <summary>The IDE's language name of the file: CSharp, Basic, C/C++, or the extension's.</summary>
        public string Language
        {
            get
            {
                switch (System.IO.Path.GetExtension(FullName).ToLowerInvariant())
                {
                    case ".cs": return "CSharp";
                    case ".vb": return "Basic";
                    case ".cpp": case ".h": return "C/C++";
                    case ".js": return "JavaScript";
                    default: return "Plain Text";
                }
            }
            set { }
        }

        public object Selection { get { return text.Selection; } }

        public object Object(string ModelKind)
        {
            return text;
        }

        public Window NewWindow()
        {
            return window;
        }

        public void Activate()
        {
            dte.ActivateDocument(this);
        }

        public vsSaveStatus Save(string FileName)
        {
            text.Save(string.IsNullOrEmpty(FileName) ? FullName : FileName);
            Saved = true;
            return vsSaveStatus.vsSaveSucceeded;
        }

        public void Close(vsSaveChanges Save)
        {
            if (Save == vsSaveChanges.vsSaveChangesYes)
            {
                this.Save(null);
            }
            dte.CloseDocument(this);
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.DTE EnvDTE.Document.DTE { get { return DTE; } }
        string EnvDTE.Document.Kind { get { return Kind; } }
        EnvDTE.Documents EnvDTE.Document.Collection { get { return Collection; } }
        EnvDTE.Window EnvDTE.Document.ActiveWindow { get { return ActiveWindow; } }
        string EnvDTE.Document.FullName { get { return FullName; } }
        string EnvDTE.Document.Name { get { return Name; } }
        string EnvDTE.Document.Path { get { return Path; } }
        bool EnvDTE.Document.ReadOnly { get { return ReadOnly; } set { ReadOnly = value; } }
        bool EnvDTE.Document.Saved { get { return Saved; } set { Saved = value; } }
        EnvDTE.Windows EnvDTE.Document.Windows { get { throw new NotImplementedException(); } }
        EnvDTE.ProjectItem EnvDTE.Document.ProjectItem { get { return ProjectItem; } }
        void EnvDTE.Document.Activate() { Activate(); }
        void EnvDTE.Document.Close(EnvDTE.vsSaveChanges Save) { Close(Save); }
        EnvDTE.Window EnvDTE.Document.NewWindow() { return NewWindow(); }
        bool EnvDTE.Document.Redo() { throw new NotImplementedException(); }
        bool EnvDTE.Document.Undo() { throw new NotImplementedException(); }
        EnvDTE.vsSaveStatus EnvDTE.Document.Save(string FileName) { return Save(FileName); }
        object EnvDTE.Document.Selection { get { return Selection; } }
        object EnvDTE.Document.Object(string ModelKind) { return Object(ModelKind); }
        object EnvDTE.Document.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        object EnvDTE.Document.ExtenderNames { get { throw new NotImplementedException(); } }
        string EnvDTE.Document.ExtenderCATID { get { throw new NotImplementedException(); } }
        void EnvDTE.Document.PrintOut() { throw new NotImplementedException(); }
        int EnvDTE.Document.IndentSize { get { throw new NotImplementedException(); } }
        string EnvDTE.Document.Language { get { return Language; } set { throw new NotImplementedException(); } }
        int EnvDTE.Document.TabSize { get { throw new NotImplementedException(); } }
        void EnvDTE.Document.ClearBookmarks() { throw new NotImplementedException(); }
        bool EnvDTE.Document.MarkText(string Pattern, int Flags) { throw new NotImplementedException(); }
        bool EnvDTE.Document.ReplaceText(string FindText, string ReplaceText, int Flags) { throw new NotImplementedException(); }
        string EnvDTE.Document.Type { get { return Type; } }
    }
}
