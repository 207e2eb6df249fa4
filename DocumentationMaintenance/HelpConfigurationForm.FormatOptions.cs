/*
 * Sizes and places the form's format and visibility controls from measured caption widths scaled
 * to the screen DPI. It also handles two format check boxes by storing their state in the help
 * configuration selected in formatComboBox. The layout handler measures each caption with a
 * graphics object from the form. It then chains controls left to right, so each position depends
 * on the width set just before it. The change handlers call ValidateHelpFormatOptions first, and
 * only store the flag and call UpdateButtonState when it returns false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.Win32;
using TalreLio.GhostDoc.Gui;

namespace DocumentationMaintenance
{
    internal partial class HelpConfigurationForm : Form
    {
        /// <summary>
        /// The steps must run in this order because each Location reads the Left and Width of the
        /// control placed before it. Sizes must therefore be set before the row that uses them is
        /// placed.
        /// </summary>
        private void ApplyDpiLayout(object sender, EventArgs e)
        {
            // graph is disposed in the finally block, so it is released even if a measurement
            // throws.
            var graph = CreateGraphics();
            try
            {
                int dpi = GuiHelper.GetDPI();
                // 96 DPI is the standard baseline, so dpiRatio is 1.0 at 96 DPI and 1.5 at 144
                // DPI, where offset becomes (int)(15 * 1.5) = 22.
                float dpiRatio = dpi / 96f;
                int offset = (int)(15.0f * dpiRatio);

                // Each width is the measured caption width plus offset, truncated to int. All five
                // boxes take htmlHelpCheckBox's height rather than their own.
                int first = (int)graph.MeasureString(htmlHelpCheckBox.Text, htmlHelpCheckBox.Font).Width + offset;
                htmlHelpCheckBox.Size = new Size(first, htmlHelpCheckBox.Height);
                int second = (int)graph.MeasureString(autoStartCheckBox.Text, autoStartCheckBox.Font).Width + offset;
                autoStartCheckBox.Size = new Size(second, htmlHelpCheckBox.Height);
                int third = (int)graph.MeasureString(msHelpViewerCheckBox.Text, msHelpViewerCheckBox.Font).Width + offset;
                msHelpViewerCheckBox.Size = new Size(third, htmlHelpCheckBox.Height);
                int fourth = (int)graph.MeasureString(websiteCheckBox.Text, websiteCheckBox.Font).Width + offset;
                websiteCheckBox.Size = new Size(fourth, htmlHelpCheckBox.Height);
                int fifth = (int)graph.MeasureString(chmCheck.Text, chmCheck.Font).Width + offset;
                chmCheck.Size = new Size(fifth, htmlHelpCheckBox.Height);

                actionPictureBox.Location = new Point(actionButton.Left + actionButton.Width + 2,
                    actionPictureBox.Height);
                // The next four boxes follow htmlHelpCheckBox on its Y with 5-pixel gaps, and
                // chmCheck gets a 55-pixel gap. These gaps are not DPI-scaled.
                autoStartCheckBox.Location = new Point(htmlHelpCheckBox.Left + htmlHelpCheckBox.Width + 5, htmlHelpCheckBox.Location.Y);
                msHelpViewerCheckBox.Location = new Point(autoStartCheckBox.Left + autoStartCheckBox.Width + 5, htmlHelpCheckBox.Location.Y);
                websiteCheckBox.Location = new Point(msHelpViewerCheckBox.Left + msHelpViewerCheckBox.Width + 5, htmlHelpCheckBox.Location.Y);
                chmCheck.Location = new Point(websiteCheckBox.Left + websiteCheckBox.Width + 55, htmlHelpCheckBox.Location.Y);
                helpIcon.Location = new Point(chmCheck.Left + chmCheck.Width, helpIcon.Height + 2);

                // themeComboBox is right-aligned inside formatGroupBox, and formatLabel is then
                // placed to its left, so the combo must move first. 10 * dpi / 96 is integer
                // division before the float cast: at 120 DPI it yields 12, not 12.5, so the
                // rounding call leaves 12.
                themeComboBox.Location = new Point(
                    formatGroupBox.Width - (int)Math.Round((float)(10 * dpi / 96), 0, MidpointRounding.AwayFromZero) - themeComboBox.Width,
                    themeComboBox.Location.Y);
                formatLabel.Location = new Point(
                    themeComboBox.Left - formatLabel.Width - (int)Math.Round((float)(5 * dpi / 96), 0, MidpointRounding.AwayFromZero),
                    formatLabel.Location.Y);

                // All visibility boxes share one width: enableTagsCheckBox's caption plus a
                // 10-based offset, which is 15 at 144 DPI. inheritedFromReferencesCheckBox gets
                // twice that width.
                offset = (int)(10.0f * dpiRatio);
                int tagWidth = (int)graph.MeasureString(enableTagsCheckBox.Text, enableTagsCheckBox.Font).Width + offset;
                publicCheckBox.Size = new Size(tagWidth, publicCheckBox.Height);
                internalCheckBox.Size = new Size(tagWidth, publicCheckBox.Height);
                protectedCheckBox.Size = new Size(tagWidth, publicCheckBox.Height);
                privateCheckBox.Size = new Size(tagWidth, publicCheckBox.Height);
                inheritedCheckBox.Size = new Size(tagWidth, publicCheckBox.Height);
                inheritedFromReferencesCheckBox.Size = new Size(tagWidth * 2, publicCheckBox.Height);
                enableTagsCheckBox.Size = new Size(tagWidth + 10, tagListTextBox.Height);

                // The first row sits at a fixed Y of 22 and keeps publicCheckBox's current X. Each
                // following box starts 10 pixels past the previous box's right edge.
                publicCheckBox.Location = new Point(publicCheckBox.Location.X, 22);
                internalCheckBox.Location = new Point(publicCheckBox.Location.X + publicCheckBox.Width + 10, 22);
                protectedCheckBox.Location = new Point(internalCheckBox.Location.X + internalCheckBox.Width + 10, 22);
                privateCheckBox.Location = new Point(protectedCheckBox.Location.X + protectedCheckBox.Width + 10, 22);
                inheritedCheckBox.Location = new Point(privateCheckBox.Location.X + privateCheckBox.Width + 10, 22);
                inheritedFromReferencesCheckBox.Location = new Point(inheritedCheckBox.Location.X + inheritedCheckBox.Width + 10, 22);

                // The second row's Y is two thirds of languageGroup's height, so a height of 60
                // gives 40.
                int secondRow = (int)Math.Round(languageGroup.Height / 3.0f * 2.0f);

                this.enableTagsCheckBox.Location = new Point(this.publicCheckBox.Location.X, secondRow);
                // Text boxes, picture boxes and combos sit 2 pixels above secondRow and labels 3
                // pixels below it. Each X follows the previous control's right edge plus a
                // DPI-scaled gap computed with the same integer division as above.
                this.tagListTextBox.Location = new Point(this.enableTagsCheckBox.Location.X + this.enableTagsCheckBox.Width + (int)Math.Round((float)(5 * dpi / 96), 0, MidpointRounding.AwayFromZero), secondRow - 2);

                this.outputPathPictureBox.Location = new Point(this.tagListTextBox.Left + this.tagListTextBox.Width + (int)Math.Round((float)(2 * dpi / 96), 0, MidpointRounding.AwayFromZero), secondRow - 2);
                this.configurationLabel.Location = new Point(this.outputPathPictureBox.Left + this.outputPathPictureBox.Width + (int)Math.Round((float)(14 * dpi / 96), 0, MidpointRounding.AwayFromZero), secondRow + 3);
                this.autoGeneratedDocsComboBox.Location = new Point(this.configurationLabel.Left + this.configurationLabel.Width + (int)Math.Round((float)(14 * dpi / 96), 0, MidpointRounding.AwayFromZero), secondRow - 2);
                this.localeLabel.Location = new Point(this.autoGeneratedDocsComboBox.Left + this.autoGeneratedDocsComboBox.Width + (int)Math.Round((float)(6 * dpi / 96), 0, MidpointRounding.AwayFromZero), secondRow + 3);
                this.codePageComboBox.Location = new Point(this.localeLabel.Left + this.localeLabel.Width + (int)Math.Round((float)(4 * dpi / 96), 0, MidpointRounding.AwayFromZero), secondRow - 2);
            }
            finally
            {
                if (graph != null)
                {
                    graph.Dispose();
                }
            }
        }

        /// <summary>
        /// Only recomputes button state and touches no configuration.
        /// </summary>
        private void OnRefreshRequested(object sender, EventArgs e)
        {
            UpdateButtonState();
        }

        private void OnHtmlHelpChanged(object sender, EventArgs e)
        {
            // Both checks run on every change, including unchecking, though their results are only
            // used when the box is checked.
            bool hasHtmlHelpWorkshop = XmlDocumentationFileHelper.IsHtmlHelpWorkshopInstalled();
            bool hasNetFramework = IsDotNet4PolicyInstalled();

            if (htmlHelpCheckBox.Checked)
            {
                if (!hasHtmlHelpWorkshop || !hasNetFramework)
                {
                    // The handler is detached while the box is cleared so that setting Checked to
                    // false does not re-enter this method. It is attached again right after.
                    htmlHelpCheckBox.CheckedChanged -= OnHtmlHelpChanged;
                    htmlHelpCheckBox.Checked = false;
                    htmlHelpCheckBox.CheckedChanged += OnHtmlHelpChanged;

                    // Only one message is shown. When IsHtmlHelpWorkshopInstalled returns false,
                    // its message is shown even if the framework check also failed.
                    if (!hasHtmlHelpWorkshop)
                    {
                        using (var form = new CustomMessageBoxWithLinkLabel(
                            "You do not have HTML Help Workshop installed.\n" +
                            "You can download and install it from:", "HTML Help Workshop download.", 
                            "http://go.microsoft.com/fwlink/?LinkId=14188"))
                        {
                            form.ShowDialog(this);
                        }
                    }
                    else if (!hasNetFramework)
                    {
                        using (var form = new CustomMessageBoxWithLinkLabel(
                            "Microsoft .NET Framework 4 must be installed on this computer in order to build help file " +
                            "of the format you selected.\n\n" +
                            "You can download and install it from:", 
                            "Microsoft .NET Framework download.", 
                            "http://www.microsoft.com/download/details.aspx?id=17851"))
                        {
                            form.ShowDialog(this);
                        }
                    }

                    // Returning here leaves the stored configuration and the button state
                    // unchanged.
                    return;
                }
            }

            // A true result from ValidateHelpFormatOptions ends the handler before anything is
            // stored or refreshed.
            if (ValidateHelpFormatOptions(htmlHelpCheckBox))
            {
                return;
            }

            // SelectedIndex is -1 when no format is selected, so the guard skips the write.
            // Otherwise the index is used directly as the position in _helpConfigurations.
            if (configurations != null && configurations._helpConfigurations != null)
            {
                if (formatComboBox.SelectedIndex >= 0)
                {
                    configurations._helpConfigurations[formatComboBox.SelectedIndex].HtmlFormats.HtmlHelp = htmlHelpCheckBox.Checked;
                }
            }
            // Runs after the flag is stored, so the button state reflects the new value.
            UpdateButtonState();
        }

        /// <summary>
        /// Follows the same flow as the HTML help handler but without the install checks.
        /// autoStartCheckBox's value is stored as VSIntelliSenseFile.
        /// </summary>
        private void OnIntelliSenseChanged(object sender, EventArgs e)
        {
            if (ValidateHelpFormatOptions(autoStartCheckBox))
            {
                return;
            }

            if (configurations != null && configurations._helpConfigurations != null)
            {
                if (formatComboBox.SelectedIndex >= 0)
                {
                    configurations._helpConfigurations[formatComboBox.SelectedIndex].HtmlFormats.VSIntelliSenseFile = autoStartCheckBox.Checked;
                }
            }
            UpdateButtonState();
        }
    }
}
