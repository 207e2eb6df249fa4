/*
 * Fills the theme combo box from an embedded help archive, scales icon and tooltip sizes with
 * ControlScale.DPI, and holds helpers that run work on the UI thread. FolderBrowserNative shows a
 * folder dialog while a 10 ms timer polls for the dialog window and sends messages to a nested
 * child control. If that fails ten times, it sends keystrokes instead. InvokeState posts checkbox
 * updates to the UI thread through UserInterfaceInvokerService and caches its handler delegate.
 * GenerationContext sends keystrokes once, on its timer's first tick.
 */
namespace DocumentationMaintenance {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using DevComponents.DotNetBar;
    using ICSharpCode.SharpZipLib.Zip;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.GhostDoc.Gui;
    using TalreLio.Spelling.Services;

    internal partial class HelpConfigurationForm : Form {
        // Methods
        private void LoadThemes() {
            // The combo box is disabled while the list is built and is enabled again only if at
            // least one theme was found.
            this.themeComboBox.Enabled = false;
            System.IO.Stream themeArchive = null;
            themeArchive = new MemoryStream(UiResources.HtmlHelp);
            if (themeArchive != null) {
                List<string> list = new List<string>();
                // CodePage is set on the static ZipStrings type before any entry name is read, so
                // it also applies to every later SharpZipLib use in the process.
                ZipStrings.CodePage = 850;
                ZipInputStream stream2 = new ZipInputStream(themeArchive);
                try {
                    ZipEntry entry;
                    // GetNextEntry returns null after the last entry, which ends the loop; only
                    // entry names are inspected and entry data is never read.
                    while ((entry = stream2.GetNextEntry()) != null) {
                        string directory = Path.GetDirectoryName(entry.Name);
                        string str2 = Path.GetFileName(entry.Name);
                        // Both comparisons are ordinal and case-sensitive, and a nested path
                        // yields a longer directory, so "Theme/Blue.theme" adds "Blue" while
                        // "Theme/Sub/Blue.theme" and "theme/Blue.THEME" are skipped.
                        if (string.Equals(directory, "Theme")) {
                            if (string.Equals(Path.GetExtension(str2), ".theme")) {
                                list.Add(Path.GetFileNameWithoutExtension(str2));
                            }
                        }
                    }
                }
                finally {
                    if (stream2 != null) {
                        stream2.Dispose();
                    }
                }
                // The names are sorted before they are added, so the combo box order does not
                // depend on the order of entries in the archive.
                list.Sort();
                foreach (string text in list) {
                    this.themeComboBox.Items.Add(text);
                }
            }
            if (this.themeComboBox.Items.Count > 0) {
                // The default is FlatGray when it is listed, otherwise the first item.
                int index = this.themeComboBox.FindStringExact("FlatGray");
                if (index < 0) {
                    index = 0;
                }
                // The active configuration's saved theme overrides the default, but a saved name
                // that is not listed falls back to index 0, not to FlatGray; for example, a saved
                // "Ocean" selects the first item even when FlatGray exists.
                string str3 = (this.configurations != null) ? this.configurations._helpConfigurations[this.configurations.ActiveConfiguration].Theme : null;
                if (!string.IsNullOrEmpty(str3)) {
                    index = this.themeComboBox.FindStringExact(str3);
                    if (index < 0) {
                        index = 0;
                    }
                }
                this.themeComboBox.SelectedIndex = index;
                this.themeComboBox.Enabled = true;
            }
        }

        private void ApplyListViewSize(ListView view, int width, int height) {
            // SmallImageList must already be assigned; its image size is changed in place.
            view.SmallImageList.ImageSize = new Size(width, height);
        }

        private void ApplyDpiScaling() {
            // The icon size and every tooltip size below are computed by passing the fixed base
            // values through ControlScale.DPI.
            int iconSize = ControlScale.DPI(0x10);
            this.projectListView.ListView.SmallImageList.ImageSize = new Size(iconSize, iconSize);
            this.previewTooltip.CustomSize = new Size(ControlScale.DPI(200), ControlScale.DPI(0x4a));
            this.detailTooltip.CustomSize = new Size(ControlScale.DPI(450), ControlScale.DPI(220));
            this.hintTooltip.CustomSize = new Size(ControlScale.DPI(280), ControlScale.DPI(170));
            this.languageTooltipInfo.CustomSize = new Size(ControlScale.DPI(250), ControlScale.DPI(100));
            this.errorTooltip.CustomSize = new Size(ControlScale.DPI(280), ControlScale.DPI(100));
        }

        private void ShowAndRefresh() {
            // This runs as a UI callback queued by QueueFormSetup, so any exception is logged
            // instead of propagating; DoEvents pumps pending messages so the enabled state shows
            // at once.
            try {
                this.autoStartCheckBox.Enabled = true;
                Application.DoEvents();
            }
            catch (Exception exception) {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
        }

        // Nested Types
        private static class FolderBrowserNative {
            // Fields
            private const string BrowseTitle = "Browse For Folder";
            private const int TreeItemId = 0;
            private const int ShellViewItemId = 100;
            private const int SetStatusTextMessage = 0x1100;
            private const int EnableOkMessage = 0x110B;
            private const int SetSelectionMessage = 0x110A;
            private const int SetExpandedMessage = 0x110C;
            private const int SetSelectionPathMessage = 0x1114;
            private const int NoneFlag = 0;
            private const int SingleFlag = 1;
            private const int ReturnOnlyFlag = 4;
            private const int ExpandFlag = 5;
            private const int SelectFlag = 6;
            private const int ItemIdFlag = 9;

            // Methods
            [DllImport("user32.dll")]
            private static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);
            public static DialogResult ShowBrowseDialog(FolderBrowserDialog dialog, IWin32Window owner = null) {
                // The timer is started before ShowDialog because ShowDialog blocks until the
                // dialog closes, and this Windows Forms timer keeps ticking inside the dialog's
                // message loop.
                BrowseFolderState state = new BrowseFolderState();
                DialogResult ok = DialogResult.Cancel;
                // Ten retries at a 10 ms interval bound the polling before the fallback runs.
                state.RetriesLeft = 10;
                state.PollTimer = new Timer();
                try {
                    state.PollTimer.Tick += new EventHandler(state.OnPollTick);
                    state.PollTimer.Interval = 10;
                    state.PollTimer.Start();
                    ok = dialog.ShowDialog(owner);
                }
                finally {
                    // Disposing here stops further ticks once the dialog closes, whether polling
                    // succeeded, gave up, or ShowDialog threw.
                    if (state.PollTimer != null) {
                        state.PollTimer.Dispose();
                    }
                }
                return ok;
            }

            [DllImport("user32.dll", SetLastError=true)]
            private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
            [DllImport("user32.dll", CharSet=CharSet.Auto)]
            private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

            // Nested Types
            private sealed class BrowseFolderState {
                // Fields
                public int RetriesLeft;
                public Timer PollTimer;

                // Methods
                public void OnPollTick(object sender, EventArgs e) {
                    // Each tick uses one retry; after the count reaches zero, the next tick takes
                    // the fallback branch.
                    if (this.RetriesLeft > 0) {
                        IntPtr windowHandle;
                        int num = this.RetriesLeft - 1;
                        this.RetriesLeft = num;
                        // The window is located by caption only, using the same text as
                        // BrowseTitle.
                        if ((windowHandle = FolderBrowserNative.FindWindow(null, "Browse For Folder")) != IntPtr.Zero) {
                            // The handler walks two child levels with IDs 0 and then 0x64; a zero
                            // handle at any step leaves the work to the next tick.
                            IntPtr ptr2 = FolderBrowserNative.GetDlgItem(windowHandle, 0);
                            if (ptr2 != IntPtr.Zero) {
                                IntPtr ptr3 = FolderBrowserNative.GetDlgItem(ptr2, 0x64);
                                if (ptr3 != IntPtr.Zero) {
                                    // The reply to the first message is passed as lParam of the
                                    // second; a zero reply means nothing is sent and polling
                                    // continues.
                                    IntPtr wParam = FolderBrowserNative.SendMessage(ptr3, 0x110A, new IntPtr(9), IntPtr.Zero);
                                    if (wParam != IntPtr.Zero) {
                                        FolderBrowserNative.SendMessage(ptr3, 0x1114, IntPtr.Zero, wParam);
                                        // On success the counter is cleared and the timer stopped,
                                        // so the fallback keystrokes are never sent.
                                        this.RetriesLeft = 0;
                                        this.PollTimer.Stop();
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else {
                        this.PollTimer.Stop();
                        // SendKeys sends to whichever window has keyboard focus when this tick
                        // runs.
                        SendKeys.Send("{TAB}{TAB}{DOWN}{DOWN}{UP}{UP}");
                    }
                }
            }
        }

        /// <summary>
        /// Carries the form, the invoker and the flags that a queued UI-thread callback needs.
        /// </summary>
        private sealed class InvokeState {
            // Fields
            public HelpConfigurationForm Owner;
            public UserInterfaceInvokerService Invoker;
            public UserInvocationHandler Handler;
            public bool KeepOpen;
            public bool Suppressed;

            // Methods
            internal void ScheduleUpdate() {
                UserInterfaceInvokerService invoker = this.Invoker;
                UserInvocationHandler handler = this.Handler;
                if (handler == null) {
                    // The delegate is created on the first call and cached in Handler, so later
                    // calls reuse the same instance.
                    handler = this.ApplyUpdate;
                    this.Handler = handler;
                }
                invoker.InvokeOnUserInterface(handler);
            }

            internal void ApplyUpdate() {
                try {
                    this.Owner.htmlHelpCheckBox.Enabled = true;
                    this.Owner.websiteCheckBox.Enabled = true;
                    // htmlHelpCheckBox stays checked only when KeepOpen and Suppressed are both
                    // true, and websiteCheckBox stays checked whenever Suppressed is true; with
                    // KeepOpen true and Suppressed false, both are cleared.
                    if (!this.KeepOpen || !this.Suppressed) {
                        this.Owner.htmlHelpCheckBox.Checked = false;
                    }
                    if (!this.Suppressed) {
                        this.Owner.websiteCheckBox.Checked = false;
                    }
                    // Exceptions are logged rather than rethrown because this runs as a queued
                    // invoker callback.
                    Application.DoEvents();
                }
                catch (Exception exception) {
                    UnhandledExceptionManager.LogExceptionHandler(exception);
                }
            }

            internal void QueueFormSetup() {
                // Unlike ScheduleUpdate, this caches nothing and builds a new delegate on each
                // call.
                this.Invoker.InvokeOnUserInterface(new UserInvocationHandler(this.Owner.ShowAndRefresh));
            }
        }

        private sealed class GenerationContext {
            // Fields
            public Timer PollTimer;

            // Methods
            public void OnTimerTick(object sender, EventArgs e) {
                // The timer is stopped first so that the keystrokes are sent only once, even if
                // further ticks arrive.
                this.PollTimer.Stop();
                SendKeys.Send("{TAB}{TAB}{RIGHT}");
            }
        }
    }
}
