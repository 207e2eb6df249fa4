// Stand-in for a document window of Visual Studio (IVsWindowFrame, supplied by the IDE): a form that holds the window of
// the editor's pane (IVsWindowPane), sited with the window's services; shown (as the stand-in IDE's main window, never on
// screen) and closed as the IDE's frame is. Only the members the packages call; the rest throw.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public class StandInWindowFrame : IVsWindowFrame
    {
        private readonly Form form = new Form { Size = new Size(800, 600) };
        private readonly IVsWindowPane pane;
        private readonly object docData;
        private bool visible;

        /// <summary>Sites the pane and has it create its window in the frame.</summary>
        public StandInWindowFrame(string document, IVsWindowPane pane, object docData, Microsoft.VisualStudio.OLE.Interop.IServiceProvider site)
        {
            Document = document;
            this.pane = pane;
            this.docData = docData;
            pane.SetSite(site);
            IntPtr window;
            pane.CreatePaneWindow(form.Handle, 0, 0, form.ClientSize.Width, form.ClientSize.Height, out window);
            // The IDE parents the pane's window in the frame; here the managed control is put in the form.
            Control control = Control.FromHandle(window);
            if (control != null && control.Parent != form)
            {
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
            }
        }

        /// <summary>The document shown.</summary>
        public string Document { get; private set; }

        /// <summary>The pane's object (the view the editor factory created).</summary>
        public object Pane
        {
            get { return pane; }
        }

        public int Show()
        {
            visible = true;
            return 0;
        }

        public int IsVisible()
        {
            return visible ? 0 : 1;
        }

        /// <summary>Closes the document's data and the pane, and the form.</summary>
        public int CloseFrame(uint grfSaveOptions)
        {
            var data = docData as IVsPersistDocData;
            if (data != null)
            {
                data.Close();
            }
            pane.ClosePane();
            visible = false;
            form.Dispose();
            return 0;
        }

        int IVsWindowFrame.Hide() { throw new NotSupportedException(); }
        int IVsWindowFrame.ShowNoActivate() { throw new NotSupportedException(); }
        int IVsWindowFrame.SetFramePos(VSSETFRAMEPOS dwSFP, ref Guid rguidRelativeTo, int x, int y, int cx, int cy) { throw new NotSupportedException(); }
        int IVsWindowFrame.GetFramePos(VSSETFRAMEPOS[] pdwSFP, out Guid pguidRelativeTo, out int px, out int py, out int pcx, out int pcy) { throw new NotSupportedException(); }
        int IVsWindowFrame.GetProperty(int propid, out object pvar) { throw new NotSupportedException(); }
        int IVsWindowFrame.SetProperty(int propid, object var) { throw new NotSupportedException(); }
        int IVsWindowFrame.GetGuidProperty(int propid, out Guid pguid) { throw new NotSupportedException(); }
        int IVsWindowFrame.SetGuidProperty(int propid, ref Guid rguid) { throw new NotSupportedException(); }
        int IVsWindowFrame.QueryViewInterface(ref Guid riid, out IntPtr ppv) { throw new NotSupportedException(); }
        int IVsWindowFrame.IsOnScreen(out int pfOnScreen) { throw new NotSupportedException(); }
    }
}
