/*
 * Shows a message dialog with an information icon, a plain message and a clickable link label
 * whose target address is kept in the label's Tag. The constructor builds the controls, fills in
 * the texts, then calls SizeForm. SizeForm places the link below the message, measures the link
 * text, and sizes the form and the centred OK button to fit. Clicking the link asks the shell to
 * open the address.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Utils;

#endregion

namespace TalreLio.GhostDoc.Gui;

public sealed class CustomMessageBoxWithLinkLabel : Form
{
    private const string OK_STRING = "OK";

    private Button OkButton;

    private PictureBox InfoPictureBox;

    private Label WarningLabel;

    private LinkLabel WarningLabel2;

    private ImageList InfoImageList;

    private IContainer components;

    public CustomMessageBoxWithLinkLabel(string label1Text, string linklabelText, string url)
    {
        InitializeComponent();

        // icon for the information
        InfoPictureBox.Image = InfoImageList.Images[3];

        WarningLabel.Text = label1Text;
        WarningLabel2.Text = linklabelText;
        // Tag carries the address that the click handler opens.
        WarningLabel2.Tag = url;
        Text = Platform.GhostDoc.VersionIndependentName;
        Icon = Properties.Resources.App;

        // Must run after the texts are set, because the layout is measured from them.
        SizeForm();
    }

    /// <summary>
    /// Only the container holding the image list is disposed here; the base form disposes the
    /// controls in its Controls collection.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls with fixed design-time positions, which SizeForm later overrides; the OK
    /// button is also the CancelButton, so Escape closes the dialog with DialogResult.OK.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ResourceManager(typeof(CustomMessageBox));
        OkButton = new Button();
        InfoPictureBox = new PictureBox();
        WarningLabel = new Label();
        WarningLabel2 = new LinkLabel();
        InfoImageList = new ImageList(components);

        SuspendLayout();

        // 
        // OkButton
        // 
        OkButton.DialogResult = DialogResult.OK;
        OkButton.Location = new Point(138, 88);
        OkButton.Name = "OkButton";
        OkButton.Size = new Size(74, 25);
        OkButton.TabIndex = 12;
        OkButton.Text = OK_STRING;

        // 
        // InfoPictureBox
        // 
        InfoPictureBox.Location = new Point(10, 12);
        InfoPictureBox.Name = "InfoPictureBox";
        InfoPictureBox.Size = new Size(36, 30);
        InfoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        InfoPictureBox.TabIndex = 1;
        InfoPictureBox.TabStop = false;

        // 
        // WarningLabel
        // 
        WarningLabel.AutoSize = true;
        WarningLabel.Location = new Point(68, 14);
        WarningLabel.Name = "WarningLabel";
        WarningLabel.Size = new Size(288, 68);
        WarningLabel.TabIndex = 2;

        // 
        // WarningLabel2
        // 
        WarningLabel2.Location = new Point(68, 94);
        WarningLabel2.Name = "WarningLabel2";
        WarningLabel2.Font = new Font(Font, FontStyle.Regular);
        WarningLabel2.ForeColor = Color.Brown;
        WarningLabel2.Size = new Size(288, 68);
        WarningLabel2.TabIndex = 3;
        WarningLabel2.LinkClicked += Button1_LinkClicked;

        // 
        // InfoImageList
        // 
        InfoImageList.ImageSize = new Size(32, 32);
        InfoImageList.ImageStream = (ImageListStreamer)resources.GetObject("InfoImageList.ImageStream");
        InfoImageList.TransparentColor = Color.Magenta;
        AutoScroll = true;
        CancelButton = OkButton;
        ClientSize = new Size(490, 124);
        Controls.Add(WarningLabel);
        Controls.Add(WarningLabel2);
        Controls.Add(InfoPictureBox);
        Controls.Add(OkButton);
        Font = new Font("Tahoma", 8.25f);

        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "CustomMessageBox2";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Text";

        AutoScaleMode = AutoScaleMode.Font;
        AutoScaleDimensions = new SizeF(6f, 13f);

        ResumeLayout(false);
    }

    private void Button1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        try
        {
            // UseShellExecute lets the shell choose the handler for the address; a null url makes
            // Tag.ToString throw, and that is caught below too.
            Process.Start(new ProcessStartInfo
            {
                UseShellExecute = true, 
                FileName = WarningLabel2.Tag.ToString(), 
                WindowStyle = ProcessWindowStyle.Normal
            });
        }
        catch (Exception exception)
        {
            // A failure to open the address is logged, not rethrown, so the dialog stays usable.
            UnhandledExceptionManager.LogExceptionHandler(exception);
        }
    }

    private void SizeForm()
    {
        // WarningLabel auto-sizes, so its height already reflects the message set above.
        WarningLabel2.Top = WarningLabel.Top + WarningLabel.Height + ControlScale.DPI(12);

        using (var graphics = CreateGraphics())
        {
            // The text wraps at the link label's current width before the padding is added.
            SizeF sizeOfNewText = graphics.MeasureString(WarningLabel2.Text, WarningLabel2.Font, WarningLabel2.Width);
            WarningLabel2.Size = new Size(
                (int)sizeOfNewText.Width + ControlScale.DPI(20),
                (int)sizeOfNewText.Height + ControlScale.DPI(11));
        }

        int activeFormWidth = WarningLabel2.Left + WarningLabel2.Width + ControlScale.DPI(20);

        // The form fits whichever label is wider, plus a DPI-scaled right margin.
        if (WarningLabel.Width > WarningLabel2.Width)
        {
            activeFormWidth = WarningLabel.Left + WarningLabel.Width + ControlScale.DPI(20);
        }

        // Centres the button, e.g. a 490-wide form and a 74-wide button give x = 245 - 37 = 208.
        OkButton.Location = new Point(
            activeFormWidth / 2 - OkButton.Width / 2, 
            WarningLabel2.Top + WarningLabel2.Height + ControlScale.DPI(20));

        // The height ends a scaled 10 below the OK button, so the form grows with the measured
        // link text.
        ClientSize = new Size(activeFormWidth, OkButton.Top + OkButton.Height + ControlScale.DPI(10));
    }
}
