/*
 * Opens the feature introduction form as a modal dialog when the command runs, and passes any
 * exception to the handled-exception service so it does not escape to the caller.
 */
using System;

using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;

namespace Singletons
{
    /// <summary>
    /// Shows the feature introduction dialog.
    /// </summary>
    internal sealed class FeatureIntroCommand : CommandStatusHandler
    {
        public FeatureIntroCommand()
        {
            this.CommandId = 8793u;
        }

        #region Implementation of CommandStatusHandler

        public override OLECMDF GetStatus() {
            // Returning 0 sets none of the OLECMDF flags, so this handler reports no status for
            // the command.
            return 0;
        }

        public override void Execute(IntPtr pvaIn, IntPtr pvaOut)
        {
            try {
                using(FeatureIntrosForm form = new FeatureIntrosForm()) {
                    WinWrapper owner = new WinWrapper();
                    IAmbienceAddInService addIn = (IAmbienceAddInService)ServiceManager.Services.GetService(
                        typeof(IAmbienceAddInService));
                    // The wrapper is given the add-in's application object, and ShowDialog takes
                    // that wrapper as the dialog's owner.
                    owner.applicationObject = addIn.ApplicationObject;
                    form.ShowDialog(owner);
                }
            }
            catch(Exception ex) {
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(
                    typeof(IHandledExceptionService));
                exceptionService.HandledExceptionHandler(ex);
            }
        }

        #endregion
    }
}
