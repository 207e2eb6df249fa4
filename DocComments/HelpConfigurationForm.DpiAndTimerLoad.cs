/*
 * Resizes the form's list and link images and the tooltip panels to the current DPI, and defines a
 * context whose flags decide which scope and format checkboxes are re-enabled and cleared. Its
 * Schedule methods queue the matching Apply method through the user-interface invoker, so the
 * checkbox changes run there. Callers fill the fields before scheduling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocComments {
    internal partial class HelpConfigurationForm : Form {
        private void ApplyDpiScaling() {
            // A 16-pixel base size, scaled once and reused so the list icons and both link images
            // stay the same size.
            int imageSize = ControlScale.DPI(16);
            projectListView.ListView.SmallImageList.ImageSize = new Size(imageSize, imageSize);
            primaryImageLink.Image = ControlScale.ResizeImage(primaryImageLink.Image, imageSize, imageSize);
            benefitsImageLink.Image = ControlScale.ResizeImage(benefitsImageLink.Image, imageSize, imageSize);

            // Each tooltip's width and height are scaled separately from fixed base sizes.
            scopesTooltipInfo.CustomSize = new Size(ControlScale.DPI(200), ControlScale.DPI(74));
            largeTooltip.CustomSize = new Size(ControlScale.DPI(450), ControlScale.DPI(220));
            formatTooltipInfo.CustomSize = new Size(ControlScale.DPI(280), ControlScale.DPI(170));
            compactTooltip.CustomSize = new Size(ControlScale.DPI(250), ControlScale.DPI(100));
            proTooltipInfo.CustomSize = new Size(ControlScale.DPI(280), ControlScale.DPI(100));
        }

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
                    owner.chmFormatCheck.Enabled = true;
                    owner.eventScopeCheckBox.Enabled = true;
                    // The format box keeps its check only when both flags are true; with
                    // suppressReset true but no pending change it is still cleared.
                    if (!hasPendingChange || !suppressReset) {
                        owner.chmFormatCheck.Checked = false;
                    }
                    // The event scope box depends on suppressReset alone.
                    if (!suppressReset) {
                        owner.eventScopeCheckBox.Checked = false;
                    }
                    // Pumps pending messages so the enabled and checked changes are processed at
                    // once.
                    Application.DoEvents();
                } catch (Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }

            public void ApplySecondaryState() {
                try {
                    owner.methodScopeCheckBox.Enabled = true;
                    if (!keepSecondaryState) {
                        owner.methodScopeCheckBox.Checked = false;
                    }
                    Application.DoEvents();
                } catch (Exception ex) {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
        }
    }
}
