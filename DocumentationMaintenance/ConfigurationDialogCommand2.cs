using System;

namespace DocumentationMaintenance
{
  using Microsoft.VisualStudio.OLE.Interop;
  using TalreLio.Core.Services;
  using TalreLio.CodeObjectModel.Reflection;
  using TalreLio.GhostDoc;

  /// <summary>
  /// Represents the open GhostDoc configuration dialog command implementation.
  /// </summary>
  internal class ConfigurationDialogCommand2 : AddinAbstractCommand
  {
    private System.Threading.Mutex mutex;
    private bool mutexCreated;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationDialogCommand2"/> class.
    /// </summary>
    public ConfigurationDialogCommand2()
    {
      commandId = 8200u;
    }

    /// <summary>
    /// Gets the command flags.
    /// </summary>
    public override OLECMDF CommandFlags()
    {
      { return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED; }
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="pvaIn">The command input.</param>
    /// <param name="pvaOut">The command output.</param>
    public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
    {
      // Named after this type's full name so other IDE processes see it; this thread owns it only
      // if this call created it.
      mutex = new System.Threading.Mutex(true, GetType().FullName, out mutexCreated);

      if (!mutexCreated)
      {
        // Another instance holds the lock; only the handle is closed, since releasing an unowned
        // mutex throws.
        mutex.Close();
        mutex = null;
        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
          string.Concat("The configuration dialog is already open for", Environment.NewLine,
          "a different instance of Visual Studio"));
        return;
      }
      try
      {
        var service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
        if (service != null)
        {
          if (service.ServiceProvider != null)
          {
            ((VsPackage)service.Package).ShowConfigurationDialog(true);
            ((VsPackage)service.Package).LoadConfiguration();
          }
        }
      }
      finally
      {
        // Runs even if the dialog throws, so the lock is not left held; release applies only to an
        // owned mutex.
        if (mutexCreated)
        {
          mutex.ReleaseMutex();
          mutexCreated = false;
        }
        mutex.Close();
        mutex = null;
      }
    }
  }
}
