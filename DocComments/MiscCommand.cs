using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// The About command (8209, as in the Pro edition): the product's name and details.
    /// </summary>
    internal class MiscCommand : CommandHandler
    {
        public MiscCommand()
        {
            CommandId = 8209u;
        }

        public override OLECMDF CommandFlags()
        {
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }

        public override void Execute(IntPtr variantIn, IntPtr variantOut)
        {
            MessageBox.Show(GetOwnerWindow(), VsPackage.OfficialNameText + Environment.NewLine + VsPackage.ProductDetailsText,
                TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
