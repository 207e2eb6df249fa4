/*
 * Shows the license dialog modally when command 8210 runs, with the window from GetWinWrapper as
 * its owner, and logs any exception instead of letting it leave the handler.
 */
using System;

namespace DocumentationMaintenance
{
  using Microsoft.VisualStudio.OLE.Interop;
  using TalreLio.GhostDoc;

  internal class EnterRegistrationCodeCommand : AddinAbstractCommand
  {
    public EnterRegistrationCodeCommand()
    {
      commandId = 8210u;
    }

    public override OLECMDF CommandFlags()
    {
      { return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED; }
    }

    public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
    {
      try
      {
        // The using block disposes the dialog once ShowDialog returns.
        using (LicenseDialog dlg = new LicenseDialog())
        {
          dlg.ShowDialog(GetWinWrapper());
        }
      }
      catch (Exception ex)
      {
        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("EnterRegistrationCodeCommandImplementation -> Execute exception", ex);
      }
    }
  }
}
