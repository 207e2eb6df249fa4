using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocComments {
    internal partial class HelpConfigurationForm : Form {
        private void ApplyDpiScaling() {
            // One DPI-scaled square size is shared by the list view images and both link images,
            // so all three stay the same size.
            int imageSize = ControlScale.DPI(16);
            Holder126.Invoke(InstanceHolder0383.Invoke(projectListView.ListView), new Size(imageSize, imageSize));
            primaryImageLink.Image = (Image) ControlScale.ResizeImage(primaryImageLink.Image, imageSize, imageSize);
            benefitsImageLink.Image = (Image) ControlScale.ResizeImage(benefitsImageLink.Image, imageSize, imageSize);

            // Each tooltip has its own base width and height, and each axis is scaled through
            // ControlScale.DPI separately.
            SharedHolder048.Invoke(scopesTooltipInfo, new Size(ControlScale.DPI(200), ControlScale.DPI(74)));
            SharedHolder048.Invoke(largeTooltip, new Size(ControlScale.DPI(450), ControlScale.DPI(220)));
            SharedHolder048.Invoke(formatTooltipInfo, new Size(ControlScale.DPI(280), ControlScale.DPI(170)));
            SharedHolder048.Invoke(compactTooltip, new Size(ControlScale.DPI(250), ControlScale.DPI(100)));
            SharedHolder048.Invoke(proTooltipInfo, new Size(ControlScale.DPI(280), ControlScale.DPI(100)));
        }

        /// <summary>
        /// The handlers read these fields when they run on the interface thread, not when they are
        /// scheduled, so set the fields before calling a Schedule method.
        /// </summary>
        private sealed class TimerLoadContext {
            public bool suppressReset;
            public bool hasPendingChange;
            public UserInterfaceInvokerService uiInvoker;
            public bool keepSecondaryState;
            public HelpConfigurationForm owner;

            public void ScheduleApplyPrimary() {
                uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(ApplyPrimaryState));
            }

            public void ScheduleApplySecondary() {
                uiInvoker.InvokeOnUserInterface(new UserInvocationHandler(ApplySecondaryState));
            }

            public void ApplyPrimaryState() {
                try {
                    SingletonHolder112.Invoke(owner.chmFormatCheck, true);
                    SingletonHolder112.Invoke(owner.eventScopeCheckBox, true);
                    // chmFormatCheck gets the false call unless both hasPendingChange and
                    // suppressReset are true. eventScopeCheckBox depends on suppressReset alone.
                    if (!hasPendingChange || !suppressReset) {
                        IndigoBadgerHolder.Invoke(owner.chmFormatCheck, false);
                    }
                    if (!suppressReset) {
                        IndigoBadgerHolder.Invoke(owner.eventScopeCheckBox, false);
                    }
                    SingletonHolder0232.Invoke();
                } catch (Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }

            public void ApplySecondaryState() {
                try {
                    SingletonHolder112.Invoke(owner.methodScopeCheckBox, true);
                    if (!keepSecondaryState) {
                        IndigoBadgerHolder.Invoke(owner.methodScopeCheckBox, false);
                    }
                    SingletonHolder0232.Invoke();
                } catch (Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
        }
    }
}
