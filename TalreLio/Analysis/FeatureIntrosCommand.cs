/*
 * Opens the feature introduction form as a modal dialog owned by the host application.
 * CommandStatus always reports zero flags.
 */
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using System;

namespace Analysis
{
  internal sealed class FeatureIntrosCommand : GridRuleHandlerBase
  {
    public FeatureIntrosCommand()
    {
      this.windowHandleValue = 8793U;
    }

    public override OLECMDF CommandStatus()
    {
      return default (OLECMDF);
    }

    public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
    {
      try
      {
        using (FeatureIntrosForm featureIntrosForm = new FeatureIntrosForm())
        {
          WinWrapper winWrapper = new WinWrapper();
          // The wrapper carries the add-in's application object, which serves as the dialog owner.
          // Any failure, including a missing add-in service, goes to the handled-exception
          // service.
          winWrapper.applicationObject = ((IAmbienceAddInService) ServiceManager.Services.GetService(typeof (IAmbienceAddInService))).ApplicationObject;
          featureIntrosForm.ShowDialog(winWrapper);
        }
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService))).HandledExceptionHandler(ex);
      }
    }
  }
}
