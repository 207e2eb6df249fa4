/*
 * Handles events for a help-configuration dialog. The help link is opened through the shell, with
 * failures logged through a shared service. The project list's inner ListView gets an item-check
 * handler, and checkbox rows are sized and placed to suit the screen DPI. In ApplyDpiLayout each
 * control's size is set before the next control is placed, because every position is computed from
 * the right edge of the control before it.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.GhostDoc.Gui;
using System;
using System.Drawing;
using System.Windows.Forms;
using SD = System.Diagnostics;

namespace DocComments
{
    partial class HelpConfigurationForm : Form
    {
        #region Event Handlers

        void OnGeneralChanged(object sender, EventArgs e)
        {

        }

        void OnStyleChanged(object sender, EventArgs e)
        {

        }

        void OnHelpLinkClicked(object sender, EventArgs e)
        {
            try
            {
                // The target is the LinkData of the clicked LinkLabel's first link, unescaped.
                // UseShellExecute with the "open" verb lets the operating system choose the
                // handler, so a URL opens in the default browser.
                var sdi = new SD.ProcessStartInfo();
                sdi.UseShellExecute = true;
                sdi.FileName = StringHelpers.Unescape(Convert.ToString(((LinkLabel)sender).Links[0].LinkData));
                sdi.Verb = "open";
                sdi.WindowStyle = SD.ProcessWindowStyle.Normal;
                var p = SD.Process.Start(sdi);
            }
            catch (Exception ex)
            {
                // Any failure here, whether a bad cast, bad link data or no handler for the
                // target, is logged through the registered service instead of escaping the event
                // handler.
                var exceptionHandler = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionHandler.LogExceptionHandler(ex);
            }
        }

        void OnAboutClicked(object sender, EventArgs e)
        {

        }

        void OnPreviewChanged(object sender, EventArgs e)
        {
        }

        void OnIconClicked(object sender, EventArgs e)
        {

        }

        void OnAdvancedToggled(object sender, EventArgs e)
        {
        }

        void OnDefaultsClicked(object sender, EventArgs e)
        {

        }

        void OnApplyClicked(object sender, EventArgs e)
        {

        }

        void BindItemCheckHandler(object sender, EventArgs e)
        {
            // Each run of this method adds one more subscription of OnProjectItemChecking to the
            // inner ListView's ItemCheck event.
            projectListView.ListView.ItemCheck += OnProjectItemChecking;
        }

        void ApplyDpiLayout(object sender, EventArgs e)
        {
            // The Graphics object is used only to measure checkbox text, and the finally block
            // disposes it even if a layout step throws.
            Graphics graphics = CreateGraphics();

            try
            {
                int dpi = GuiHelper.GetDPI();
                // Sizes scale from a 96 DPI baseline. At 144 DPI the factor is 1.5, so padding is
                // (int)22.5 = 22 pixels added to each measured text width.
                float scaleFactor = dpi / 96.0f;
                int padding = (int)(15f * scaleFactor);
                SizeF textSize;

                // adjust size of controls
                int rowHeight = chmFormatCheck.Height;

                // Each first-row checkbox is as wide as its text plus padding and as tall as
                // chmFormatCheck, so the whole row shares one height.
                textSize = graphics.MeasureString(chmFormatCheck.Text, chmFormatCheck.Font);
                chmFormatCheck.Size = new Size((int)textSize.Width + padding, rowHeight);

                textSize = graphics.MeasureString(methodScopeCheckBox.Text, methodScopeCheckBox.Font);
                methodScopeCheckBox.Size = new Size((int)textSize.Width + padding, chmFormatCheck.Height);

                textSize = graphics.MeasureString(helpViewerCheckBox.Text, helpViewerCheckBox.Font);
                helpViewerCheckBox.Size = new Size((int)textSize.Width + padding, chmFormatCheck.Height);

                textSize = graphics.MeasureString(eventScopeCheckBox.Text, eventScopeCheckBox.Font);
                eventScopeCheckBox.Size = new Size((int)textSize.Width + padding, chmFormatCheck.Height);

                textSize = graphics.MeasureString(codeSampleCheckBox.Text, codeSampleCheckBox.Font);
                codeSampleCheckBox.Size = new Size((int)textSize.Width + padding, chmFormatCheck.Height);

                // adjust position of controls
                firstIconBox.Location = new Point(enableCheckBox.Left + enableCheckBox.Width, firstIconBox.Top);

                int rowTop = chmFormatCheck.Location.Y;
                // The first row is chained left to right at chmFormatCheck's top. Each box starts
                // 5 pixels after the previous box's right edge, except the code-sample box, which
                // gets a 55-pixel gap.
                methodScopeCheckBox.Location = new Point(chmFormatCheck.Left + chmFormatCheck.Width + 5, rowTop);
                helpViewerCheckBox.Location = new Point(methodScopeCheckBox.Left + methodScopeCheckBox.Width + 5, chmFormatCheck.Location.Y);
                eventScopeCheckBox.Location = new Point(helpViewerCheckBox.Left + helpViewerCheckBox.Width + 5, chmFormatCheck.Location.Y);
                codeSampleCheckBox.Location = new Point(eventScopeCheckBox.Left + eventScopeCheckBox.Width + 55, chmFormatCheck.Location.Y);
                // The icon sits flush against the code-sample box and moves 2 pixels down from
                // wherever its top is when this runs.
                codeSampleIconPictureBox.Location = new Point(codeSampleCheckBox.Left + codeSampleCheckBox.Width, codeSampleIconPictureBox.Top + 2);

                // At 144 DPI the margin is 10 * 144 / 96 = 15. The combo box is right-aligned
                // inside generalGroupBox with that margin, and the label is then placed to the
                // combo's left.
                int comboMargin = (int)Math.Round((float)(10 * dpi / 96), 0, MidpointRounding.AwayFromZero);
                patternComboBox.Location = new Point(generalGroupBox.Width - comboMargin - patternComboBox.Width, patternComboBox.Location.Y);

                int labelGap = (int)Math.Round((float)(5 * dpi / 96), 0, MidpointRounding.AwayFromZero);
                labelPrefix.Location = new Point(patternComboBox.Left - labelPrefix.Width - labelGap, labelPrefix.Location.Y);

                // Every option in the second row gets the width measured from notesCheckBox's text
                // plus 10 scaled pixels. codeCheckBox gets twice that width.
                padding = (int)(10f * scaleFactor);
                textSize = graphics.MeasureString(notesCheckBox.Text, notesCheckBox.Font);
                int optionWidth = (int)textSize.Width + padding;
                int optionHeight = includeCheckBox.Height;

                includeCheckBox.Size = new Size(optionWidth, optionHeight);
                examplesCheckBox.Size = new Size(optionWidth, includeCheckBox.Height);
                linkCheckBox.Size = new Size(optionWidth, includeCheckBox.Height);
                scopePropertiesCheck.Size = new Size(optionWidth, includeCheckBox.Height);
                scopeEventsCheck.Size = new Size(optionWidth, includeCheckBox.Height);
                codeCheckBox.Size = new Size(optionWidth * 2, includeCheckBox.Height);

                optionsPanel.Width = generalGroupBox.Width;
                helpLinkLabel.Location = new Point(proLabel.Left + proLabel.Width - 3, proLabel.Top);
                notesCheckBox.Size = new Size(optionWidth + 10, imageFolderTextBox.Height);

                // These options sit at a fixed y of 22, with unscaled 10-pixel gaps, each starting
                // after the previous option's right edge.
                includeCheckBox.Location = new Point(includeCheckBox.Location.X, 22);
                examplesCheckBox.Location = new Point(includeCheckBox.Location.X + includeCheckBox.Width + 10, 22);
                linkCheckBox.Location = new Point(examplesCheckBox.Location.X + examplesCheckBox.Width + 10, 22);
                scopePropertiesCheck.Location = new Point(linkCheckBox.Location.X + linkCheckBox.Width + 10, 22);
                scopeEventsCheck.Location = new Point(scopePropertiesCheck.Location.X + scopePropertiesCheck.Width + 10, 22);
                codeCheckBox.Location = new Point(scopeEventsCheck.Location.X + scopeEventsCheck.Width + 10, 22);

                // The advanced row sits at two-thirds of the group box height. For example, a
                // height of 90 gives a y of 60.
                int advancedRow = (int)Math.Round(advancedGroupBox.Height / 3f * 2f);

                notesCheckBox.Location = new Point(includeCheckBox.Location.X, advancedRow);

                int textBoxGap = (int)Math.Round((float)(5 * dpi / 96), 0, MidpointRounding.AwayFromZero);
                // Boxes on the advanced row are placed 2 pixels above advancedRow and labels 3
                // pixels below it, so each label sits 5 pixels lower than the box beside it. Every
                // gap scales with DPI like comboMargin.
                imageFolderTextBox.Location = new Point(notesCheckBox.Location.X + notesCheckBox.Width + textBoxGap, advancedRow - 2);

                int iconGap = (int)Math.Round((float)(2 * dpi / 96), 0, MidpointRounding.AwayFromZero);
                contentIconBox.Location = new Point(imageFolderTextBox.Left + imageFolderTextBox.Width + iconGap, advancedRow - 2);

                int languageGap = (int)Math.Round((float)(14 * dpi / 96), 0, MidpointRounding.AwayFromZero);
                languageLabel.Location = new Point(contentIconBox.Left + contentIconBox.Width + languageGap, advancedRow + 3);
                languageComboBox.Location = new Point(languageLabel.Left + languageLabel.Width + languageGap, advancedRow - 2);

                int codeLabelGap = (int)Math.Round((float)(6 * dpi / 96), 0, MidpointRounding.AwayFromZero);
                codeLabel.Location = new Point(languageComboBox.Left + languageComboBox.Width + codeLabelGap, advancedRow + 3);

                int codeComboGap = (int)Math.Round((float)(4 * dpi / 96), 0, MidpointRounding.AwayFromZero);
                codeComboBox.Location = new Point(codeLabel.Left + codeLabel.Width + codeComboGap, advancedRow - 2);
            }
            finally
            {
                // Releases the device context taken by CreateGraphics.
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
        }

        void OnFormClosing(object sender, EventArgs e)
        {
            // Button state is refreshed once more as the form starts to close.
            UpdateButtonState();
        }

        #endregion
    }
}
