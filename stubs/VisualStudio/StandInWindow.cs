// Stand-in for a Visual Studio window (EnvDTE.Window, supplied by the IDE): the main window (never shown), a
// document's editor window or a tool window (Solution Explorer, its object the tree). Only the members the packages call.
using System;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public partial class StandInWindow : Window
    {
        private readonly StandInDocument document;
        private readonly object toolObject;
        private readonly string toolCaption;

        internal StandInWindow(StandInDocument document, vsWindowType type)
        {
            this.document = document;
            Type = type;
        }

        internal StandInWindow(string objectKind, string caption, object toolObject)
        {
            Type = vsWindowType.vsWindowTypeToolWindow;
            ObjectKind = objectKind;
            toolCaption = caption;
            this.toolObject = toolObject;
        }

        /// <summary>A tool window's kind (its GUID, as the IDE's window kind constants give it).</summary>
        public string ObjectKind { get; private set; }

        public vsWindowType Type { get; private set; }

        public Document Document { get { return document; } }

        public object Selection { get { return document == null ? null : document.Selection; } }

        public ProjectItem ProjectItem { get { return document == null ? null : document.ProjectItem; } }

        public Project Project { get { return ProjectItem == null ? null : ProjectItem.ContainingProject; } }

        public object Object { get { return document == null ? toolObject : document.Object(null); } }

        public string Caption { get { return document == null ? toolCaption ?? "Visual Studio" : document.Name; } set { } }

        public string Kind { get { return document == null ? "Tool" : "Document"; } }

        /// <summary>The stand-in shows no window: the main window's handle is a hidden form's (owner of the packages' dialogs), an editor window has none.</summary>
        public IntPtr HWnd { get { return Type == vsWindowType.vsWindowTypeMainWindow ? MainWindowHandle() : IntPtr.Zero; } }

        public bool Visible { get { return false; } set { } }

        public int Left { get { return 0; } set { } }

        public int Top { get { return 0; } set { } }

        public int Width { get { return 0; } set { } }

        public int Height { get { return 0; } set { } }

        public void Activate()
        {
            if (document != null)
            {
                document.Activate();
            }
        }

        public void Close(vsSaveChanges SaveChanges)
        {
            if (document != null)
            {
                document.Close(SaveChanges);
            }
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.Windows EnvDTE.Window.Collection { get { throw new NotImplementedException(); } }
        bool EnvDTE.Window.Visible { get { return Visible; } set { Visible = value; } }
        int EnvDTE.Window.Left { get { return Left; } set { Left = value; } }
        int EnvDTE.Window.Top { get { return Top; } set { Top = value; } }
        int EnvDTE.Window.Width { get { return Width; } set { Width = value; } }
        int EnvDTE.Window.Height { get { return Height; } set { Height = value; } }
        EnvDTE.vsWindowState EnvDTE.Window.WindowState { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        void EnvDTE.Window.SetFocus() { throw new NotImplementedException(); }
        EnvDTE.vsWindowType EnvDTE.Window.Type { get { return Type; } }
        void EnvDTE.Window.SetKind(EnvDTE.vsWindowType eKind) { throw new NotImplementedException(); }
        EnvDTE.LinkedWindows EnvDTE.Window.LinkedWindows { get { throw new NotImplementedException(); } }
        EnvDTE.Window EnvDTE.Window.LinkedWindowFrame { get { throw new NotImplementedException(); } }
        void EnvDTE.Window.Detach() { throw new NotImplementedException(); }
        void EnvDTE.Window.Attach(System.IntPtr lWindowHandle) { throw new NotImplementedException(); }
        System.IntPtr EnvDTE.Window.HWnd { get { return HWnd; } }
        string EnvDTE.Window.Kind { get { return Kind; } }
        string EnvDTE.Window.ObjectKind { get { return ObjectKind; } }
        object EnvDTE.Window.Object { get { return Object; } }
        object EnvDTE.Window.get_DocumentData(string bstrWhichData) { throw new NotImplementedException(); }
        EnvDTE.ProjectItem EnvDTE.Window.ProjectItem { get { return ProjectItem; } }
        EnvDTE.Project EnvDTE.Window.Project { get { return Project; } }
        EnvDTE.DTE EnvDTE.Window.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.Document EnvDTE.Window.Document { get { return Document; } }
        object EnvDTE.Window.Selection { get { return Selection; } }
        bool EnvDTE.Window.Linkable { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        void EnvDTE.Window.Activate() { Activate(); }
        void EnvDTE.Window.Close(EnvDTE.vsSaveChanges SaveChanges) { Close(SaveChanges); }
        string EnvDTE.Window.Caption { get { return Caption; } set { Caption = value; } }
        void EnvDTE.Window.SetSelectionContainer(ref object[] Objects) { throw new NotImplementedException(); }
        bool EnvDTE.Window.IsFloating { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        bool EnvDTE.Window.AutoHides { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        void EnvDTE.Window.SetTabPicture(object Picture) { throw new NotImplementedException(); }
        EnvDTE.ContextAttributes EnvDTE.Window.ContextAttributes { get { throw new NotImplementedException(); } }
    }
}
