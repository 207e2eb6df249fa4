// Stand-in for Visual Studio's main window handle (EnvDTE.Window.HWnd of the IDE's main window): Windows Forms
// under Mono takes a dialog's owner only as a window of the process, so the handle is that of a hidden form.
using System;
using System.Windows.Forms;

namespace VisualStudio.StandIn
{
    public partial class StandInWindow
    {
        private Form mainForm;

        private IntPtr MainWindowHandle()
        {
            if (mainForm == null)
            {
                mainForm = new Form { Text = Caption, ShowInTaskbar = false };
            }
            return mainForm.Handle;
        }
    }
}
