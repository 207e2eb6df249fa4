/*
 * Toggles the stored InstantReview setting and keeps the menu label and check mark in step with
 * it. CommandStatus passes through several guards: a correcting CorrectAllCommand, two solution
 * properties, loaded projects and a running analysis. Only then does it choose the Enable or
 * Disable label. ProcessMessage flips the property and clears the existing markers. If the
 * configuration check throws FileNotFoundException, it flips the property back and shows a license
 * dialog. Otherwise it queues a review of open documents through a nested closure.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System;
using System.IO;
using System.Windows.Forms;

namespace Analysis
{
  internal sealed class EnableInstantReviewCommand : GridRuleHandlerBase
  {
    public EnableInstantReviewCommand()
    {
      this.windowHandleValue = 8791U;
    }

    public override OLECMDF CommandStatus()
    {
      // The label is reset first, so every early return leaves "Enable" showing. Only the latched
      // branch below changes it.
      NativeMethods.SetCommandText(this.objectHandleValue, "Enable Instant Review");
      CommandRegistryService service1 = (CommandRegistryService) ServiceManager.Services.GetService(typeof (CommandRegistryService));
      uint num = 8738;
      // The command registered under 8738 counts only if it is a CorrectAllCommand. While it is
      // correcting, this entry is supported but disabled.
      CorrectAllCommand correctAllCommand = service1.FindCommand(num) as CorrectAllCommand;
      if (correctAllCommand != null && correctAllCommand.IsCorrecting())
        return OLECMDF.OLECMDF_SUPPORTED;
      IPackageService service2 = (IPackageService) ServiceManager.Services.GetService(typeof (IPackageService));
      if (service2 != null)
      {
        IVsSolution service3 = (IVsSolution) service2.GetService(typeof (IVsSolution));
        // The command is hidden when the solution bool property is false or the int property is
        // zero or less.
        if (!SolutionPropertyReader.GetSolutionBoolProperty(service3) || SolutionPropertyReader.GetSolutionIntProperty(service3) <= 0)
          return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
        IProjectService service4 = (IProjectService) ServiceManager.Services.GetService(typeof (IProjectService));
        if (service4 != null && service4.HasProjects)
        {
          AnalyzeService service5 = (AnalyzeService) ServiceManager.Services.GetService(typeof (AnalyzeService));
          if (service5 != null)
          {
            if (service5.IsAnalyzing)
              return OLECMDF.OLECMDF_SUPPORTED;
            if (RunningDocumentMonitor.CanReview())
            {
              if (RunningDocumentMonitor.IsInstantReviewEnabled())
              {
                NativeMethods.SetCommandText(this.objectHandleValue, "Disable Instant Review");
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_LATCHED;
              }
              NativeMethods.SetCommandText(this.objectHandleValue, "Enable Instant Review");
              return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
            }
            return OLECMDF.OLECMDF_SUPPORTED;
          }
          // Returns zero flags when projects exist but no AnalyzeService is registered. With no
          // projects, execution falls through to plain supported.
          return default (OLECMDF);
        }
      }
      return OLECMDF.OLECMDF_SUPPORTED;
    }

    public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
    {
      IPropertyService service1 = (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));
      if (service1 != null)
      {
        // The default is true, so with nothing stored the first run writes "False". The value is
        // saved as the text of a bool.
        string str = (!service1.GetProperty<bool>("InstantReview", true)).ToString();
        UnhandledExceptionManager.LogHandler("EnableInstantReviewCommand->Run");
        service1.SetProperty("InstantReview", str);
      }
      InstantReviewMarkerService service2 = (InstantReviewMarkerService) ServiceManager.Services.GetService(typeof (InstantReviewMarkerService));
      if (service2 != null)
      {
        service2.ClearInstantReviewTextMarkers();
        Application.DoEvents();
      }
      if (service1 != null)
        service1.GetProperty<bool>("InstantReview", true);
      try
      {
        ConfigurationCache.CanConnect();
      }
      catch (FileNotFoundException)
      {
        // Inverting the stored value again undoes the earlier toggle, so a failed check leaves the
        // setting as it was.
        service1.SetProperty("InstantReview", (!service1.GetProperty<bool>("InstantReview", true)).ToString());
        using (LicenseDialog licenseDialog = new LicenseDialog())
          licenseDialog.ShowDialog(this.ApplicationWrapper());
        return;
      }
      if (service1 != null)
      {
        UiInvocationClosure closure = new UiInvocationClosure();
        closure.InvokerService = (UserInterfaceInvokerService) ServiceManager.Services.GetService(typeof (UserInterfaceInvokerService));
        // BeginInvoke runs the closure asynchronously, so this method returns before the review
        // starts. The closure then hands the work to the UI invoker.
        new UiInvocationDelegate(closure.RunOnUserInterface).BeginInvoke(null, null);
      }
    }

    private sealed class UiInvocationClosure
    {
      public UserInterfaceInvokerService InvokerService;

      public void RunOnUserInterface()
      {
        this.InvokerService.InvokeOnUserInterface(new UserInvocationHandler(UiInvocationClosure.RefreshOpenDocuments));
      }

      private static void RefreshOpenDocuments()
      {
        try
        {
          // Failures are only logged here, because no caller remains to receive them from the
          // queued call.
          RunningDocumentMonitor.GetInstance().StartReview(false);
        }
        catch (Exception ex)
        {
          UnhandledExceptionManager.LogExceptionHandler(ex);
        }
      }
    }
  }
}
