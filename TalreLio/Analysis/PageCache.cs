/*
 * Adds a panel with one button that lets the user pick files in an ExcludeFilesForm dialog and
 * adds them to the file list held by ViolationViewGridService. The button is hidden when the open
 * solution's project file count equals the service's file count, and shown otherwise. This check
 * runs at construction and after each successful add. A ThemeService subscription restyles the
 * button whenever the theme changes, and the subscription is removed on dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TalreLio.Core;
using TalreLio.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Collections;

namespace Analysis
{
    internal sealed class PageCache : Panel
    {
        Infragistics.Win.Misc.UltraButton closeButton;

        /// <summary>
        /// Builds and wires the button, sets its first visibility, then subscribes to theme changes
        /// and applies the current theme once.
        /// </summary>
        public PageCache()
		{
            Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
            appearance.TextHAlign = Infragistics.Win.HAlign.Left;
            appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            appearance.ForeColor = System.Drawing.SystemColors.ControlText;

            closeButton = new Infragistics.Win.Misc.UltraButton();

            closeButton.Appearance = appearance;
            closeButton.BackColor = System.Drawing.SystemColors.Control;
            closeButton.Location = new System.Drawing.Point(20, 7);
            closeButton.Name = "AddNewButton";
            closeButton.Parent = this;
            closeButton.Size = new System.Drawing.Size(85, 26);
            closeButton.TabIndex = 1;
            // The ampersand makes Alt+A the keyboard mnemonic for this button.
            closeButton.Text = "&Add...";
            closeButton.Click += delegate(object sender, EventArgs e)
            {
                try
                {
                    // The finally block restores the default cursor even if the service lookup or
                    // the dialog throws.
                    Cursor.Current = Cursors.WaitCursor;

                    WinWrapper wrapper = new WinWrapper();
                    // The wrapper carries the host application object and is passed as the owner
                    // window of the modal dialog.
                    wrapper.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;

                    using (ExcludeFilesForm dialog = new ExcludeFilesForm())
                    {
                        if (dialog.ShowDialog(wrapper) == DialogResult.OK)
                        {
                            FileCollection files = dialog.GetSelectedFiles();

                            if (files != null)
                            {
                                if (files.Count > 0)
                                {
                                    ViolationViewGridService queue = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                                    // Refresh suppression is switched on before Files is
                                    // reassigned below; this code does not switch it back off.
                                    queue.IsRefreshSuppressed = true;

                                    // If the current Files is not a FileCollection, including
                                    // null, the new selection replaces it outright. Otherwise the
                                    // selection is appended, with no duplicate filtering here, and
                                    // the same collection is assigned back so the setter runs.
                                    FileCollection currentFiles = queue.Files as FileCollection;
                                    if (currentFiles == null)
                                    {
                                        queue.Files = files;
                                    }
                                    else
                                    {
                                        currentFiles.AddRange(files);

                                        queue.Files = currentFiles;
                                    }

                                    // Recomputes visibility now that the queue count has changed.
                                    UpdateButtonState();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            };

            this.Controls.Add(closeButton);

            UpdateButtonState();

            ThemeService theme = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            if (theme != null)
                theme.ThemeChanged += new EventHandler(ThemeChangedHandler);

            // The handler ignores its arguments, so passing nulls just applies the theme styling
            // right away.
            ThemeChangedHandler(null, null);
        }

        protected override void Dispose(bool disposing)
        {
            // Removing a freshly created delegate works because delegate removal matches on target
            // and method, so this detaches the handler added in the constructor.
            base.Dispose(disposing);

            ThemeService theme = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            if (theme != null)
                theme.ThemeChanged -= new EventHandler(ThemeChangedHandler);
        }

        internal void UpdateButtonState()
        {
            // Only counts are compared, not paths. For example, 10 project files and 10 queued
            // files hide the button even if the lists differ. Without an open solution, or when
            // either list is null, the button stays visible.
            bool pathsMatch = false;

            ViolationViewGridService queue = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

            FileCollection queueFileList = (queue.Files as FileCollection);

            IProjectService service = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ProjectFileListDictionary openSolutionFiles = null;
            
            ISolution solution = service.CurrentOpenSolution;
            if (solution != null)
            {
                openSolutionFiles = solution.GetAllProjectFiles();
                if (openSolutionFiles != null && queueFileList != null)
                {
                    if (openSolutionFiles.Count == queueFileList.Count)
                        pathsMatch = true;
                }
            }

            // Visible is written only when it would actually change.
            if (pathsMatch)
            {
                if(closeButton.Visible)
                    closeButton.Visible = false;
            }
            else
            {
                if (!closeButton.Visible)
                    closeButton.Visible = true;
            }
        }

        private void ThemeChangedHandler(object sender, EventArgs e)
        {

            // Styling is applied only when Constants.Version equals one of these four strings; for
            // any other value the button keeps its default look.
            if (Constants.Version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0" || Constants.Version == "15.0")
            {
                // Turning off application styling lets the explicit hot-track colors and button
                // style set below take effect.
                closeButton.UseAppStyling = false;

                ThemeService theme = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

                // Unlike the constructor, this lookup is not checked for null before the theme is
                // used.
                closeButton.HotTrackAppearance.ForeColor = theme.GetPlainTextForeColor();

                closeButton.HotTrackAppearance.BackColor = theme.GetButtonFaceColor();

                closeButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            }
        }
	}
}
