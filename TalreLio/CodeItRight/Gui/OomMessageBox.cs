/*
 * Shows a dialog saying the process lacks memory and cannot continue, with a link to further help.
 * The constructor builds the controls, sets the icon, message and caption, and then calls
 * LocalizeDialog. LocalizeDialog moves the labels, link and button to fit the sizes the labels
 * actually take, and sizes the dialog around them. Clicking the link opens its target through the
 * shell, and any launch failure is logged through the handled-exception service.
 */
namespace TalreLio.CodeItRight.Gui
{
    using TalreLio.Core;
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using Support;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win.Misc;

    public sealed class OomMessageBox : Form
{
    // Fields
    private const string Message = "Memory available to the process is insufficient at this time,\npossibly due to virtual address space fragmentation. \nCodeIt.Right cannot continue.";
    private const string OkText = "OK";

    private UltraButton buttonOk;
    private PictureBox infoPictureBox;
    private Label label1;
    private Label label2;
    private Label label3;
    private LinkLabel link1;
    private ImageList oomImageList;
    private IContainer components;

    // Methods
    public OomMessageBox()
    {
        InitializeComponent();
        // Uses the fourth image of the list loaded from the resource stream, so that stream must
        // hold at least four images or the indexer throws.
        infoPictureBox.Image = oomImageList.Images[3];
        label1.Text = Message;
        Text = TalreLio.Core.Constants.ApplicationShortName;
        Icon = ImageResources.App;
        LocalizeDialog();
    }

    /// <summary>
    /// The components container owns oomImageList, so disposing it also frees the image list; the
    /// base call disposes the form and its controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The image stream comes from CustomMessageBox's resources, not this form's; the designer
    /// positions of label2, link1, label3 and the button are overridden by LocalizeDialog.
    /// </summary>
    private void InitializeComponent()
    {
		//
		// components
		//
		this.components = new System.ComponentModel.Container();
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomMessageBox));
		this.buttonOk = new Infragistics.Win.Misc.UltraButton();
		this.infoPictureBox = new System.Windows.Forms.PictureBox();
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.link1 = new System.Windows.Forms.LinkLabel();
		this.oomImageList = new System.Windows.Forms.ImageList(this.components);
		//
		// buttonOk
		//
		this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.buttonOk.Location = new System.Drawing.Point(138, 88);
		this.buttonOk.Name = "OkButton";
		this.buttonOk.Size = new System.Drawing.Size(74, 25);
		this.buttonOk.TabIndex = 12;
		this.buttonOk.Text = OkText;
		//
		// infoPictureBox
		//
		this.infoPictureBox.Location = new System.Drawing.Point(10, 12);
		this.infoPictureBox.Name = "InfoPictureBox";
		this.infoPictureBox.Size = new System.Drawing.Size(36, 30);
		this.infoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
		this.infoPictureBox.TabIndex = 1;
		this.infoPictureBox.TabStop = false;
		//
		// label1
		//
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(68, 14);
		this.label1.Name = "WarningLabel";
		this.label1.Size = new System.Drawing.Size(288, 68);
		this.label1.TabIndex = 2;
		//
		// label2
		//
		this.label2.AutoSize = true;
		this.label2.Location = new System.Drawing.Point(68, 94);
		this.label2.Name = "WarningLabel2";
		this.label2.Size = new System.Drawing.Size(288, 68);
		this.label2.TabIndex = 3;
		this.label2.Text = "Please visit";
		//
		// link1
		//
		this.link1.AutoSize = true;
		this.link1.Location = new System.Drawing.Point(68, 94);
		this.link1.Name = "WarningLink";
		this.link1.Size = new System.Drawing.Size(288, 68);
		this.link1.TabIndex = 4;
		this.link1.Text = "Avoiding Out of Memory Exceptions in Visual Studio";
		this.link1.Links[0].LinkData = "http://vendor.example/support/AvoidingOOM.aspx";
		this.link1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Link_LinkClicked);
		//
		// label3
		//
		this.label3.AutoSize = true;
		this.label3.Location = new System.Drawing.Point(158, 94);
		this.label3.Name = "WarningLabel2";
		this.label3.Size = new System.Drawing.Size(288, 68);
		this.label3.TabIndex = 5;
		this.label3.Text = "for information on how to resolve this issue.";
		//
		// oomImageList
		//
		this.oomImageList.ImageSize = new System.Drawing.Size(32, 32);
		this.oomImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream"));
		this.oomImageList.TransparentColor = System.Drawing.Color.Transparent;
		//
		// OomMessageBox
		//
		this.AcceptButton = this.buttonOk;
		this.ClientSize = new System.Drawing.Size(490, 124);
		this.Controls.AddRange(new System.Windows.Forms.Control[] {
										this.label1,
										this.label2,
										this.link1,
										this.label3,
										this.infoPictureBox,
										this.buttonOk});
		this.Font = new System.Drawing.Font("Tahoma", 8.25F);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "OomMessageBox";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Text";
		this.AutoScaleMode = AutoScaleMode.Font;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.TopMost = false;
    }

    /// <summary>
    /// Shell execution lets the system's default handler open the target; an exception is logged,
    /// not rethrown, so the dialog stays usable.
    /// </summary>
    private void Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        try
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.UseShellExecute = true;
            // The URL is read from the first link's LinkData, which is set in InitializeComponent.
            info.FileName = (string)((LinkLabel)sender).Links[0].LinkData;
            info.WindowStyle = ProcessWindowStyle.Normal;
            Process.Start(info);
        }
        catch (Exception exc)
        {
            IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            exceptionService.LogExceptionHandler(exc);
        }
    }

    /// <summary>
    /// Returns the same constant shown in label1.
    /// </summary>
    public string GetMessage()
    {
        return Message;
    }

    private void LocalizeDialog()
    {
        // Layout is computed after the text is set, so AutoSize labels already report their real
        // sizes; label2, link1 and label3 flow below label1 with a 12-pixel gap.
        label2.Top = label1.Top + label1.Height + 12;

        label2.Left = 68;
        // The link starts 2 pixels before the end of "Please visit" so the two read as one
        // sentence.
        link1.Left = label2.Left + label2.Width - 2;

        // Matches label2's top so the link stays on the same line.
        link1.Top = label1.Top + label1.Height + 12;

        int lineOffset = 25;
        using (Graphics graphics = CreateGraphics())
        {
            SizeF size = graphics.MeasureString(label2.Text, label2.Font);
            // The second line sits one text height plus 11 pixels below label1; the 25-pixel
            // default applies only if measuring is skipped.
            lineOffset = (int)size.Height + 11;
        }
        label3.Left = label2.Left;
        // A measured height of 13.6 truncates to 13, giving lineOffset 24, which puts label3 12
        // pixels below label2's top.
        label3.Top = label1.Top + label1.Height + lineOffset;

        // The button is centred on the width that the final line computes, 20 pixels below label3.
        buttonOk.Location = new Point((link1.Left + link1.Width + 20) / 2 - buttonOk.Width / 2, label3.Top + label3.Height + 20);
        // The dialog width follows the end of the link plus a 20-pixel margin, so it grows with
        // longer text.
        ClientSize = new Size(link1.Left + link1.Width + 20, buttonOk.Top + buttonOk.Height + 10);
    }
    }
}
