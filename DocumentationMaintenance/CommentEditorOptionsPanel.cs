/*
 * Shows the comment editor settings as check boxes and a character-limit box. It fills them from
 * the user settings service when constructed and writes them back as strings through the property
 * service when Refresh is called. The constructor must build the controls before Initialize reads
 * settings into them. When the panel loads, OnLoad restacks the rows from their measured sizes
 * with DPI-scaled gaps and places each hint icon beside its check box; each icon's tooltip is
 * attached in InitializeComponent. The keep-single-line check box decides whether the character
 * limit can be edited.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
  /// <summary>
  /// Implements IDescribable through Description2, which returns the fixed display name below.
  /// </summary>
  internal class CommentEditorOptionsPanel : UserControl, IDescribable
  {
    private const string DisplayNameText = "Comment Editor";

    private CheckBox useWYSIWYGForDocumentThisCheckBox;
    private CheckBox useAlternativeEditorLoadMethodCheckBox;
    private CheckBox dontCacheCommentEditorCheckBox;
    private CheckBox keepSingleLineCheckBox;
    private NumericUpDown maxLineCharsNumericUpDown;
    private Label charactersLabel;
    private CheckBox replacePwithParaCheckBox;
    private CheckBox replaceHardSpacesCheckBox;
    private PictureBox useAlternativeEditorLoadMethodPictureBox;
    private PictureBox dontCacheCommentEditorPictureBox;
    private DevComponents.DotNetBar.SuperTooltipInfo useAlternativeTooltip;
    private DevComponents.DotNetBar.SuperTooltipInfo dontCacheTooltip;
    private DevComponents.DotNetBar.SuperTooltip superTooltip;
    private Container components;

    // properties
    /// <summary>
    /// 	<para>Returns the display name of this component.</para>
    /// </summary>
    /// <returns>
    /// 	<para>Returns the display name of this component.</para>
    /// </returns>
    public string Description2()
    {
      {
        return DisplayNameText;
      }
    }
    /// <summary>
    /// 	<para>Clean up any resources being used.</para>
    /// </summary>
    /// <param name="disposing"><para>True if managed resources should be disposed; otherwise, false.</para></param>
    protected override void Dispose(bool disposing)
    {
      // The null check lets disposal run when no designer components were ever created.
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      useWYSIWYGForDocumentThisCheckBox = new CheckBox();
      useAlternativeEditorLoadMethodCheckBox = new CheckBox();
      keepSingleLineCheckBox = new CheckBox();
      charactersLabel = new Label();
      maxLineCharsNumericUpDown = new NumericUpDown();
      replacePwithParaCheckBox = new CheckBox();
      replaceHardSpacesCheckBox = new CheckBox();
      dontCacheCommentEditorCheckBox = new CheckBox();
      useAlternativeEditorLoadMethodPictureBox = new PictureBox();
      dontCacheCommentEditorPictureBox = new PictureBox();
      useAlternativeTooltip = new DevComponents.DotNetBar.SuperTooltipInfo();
      dontCacheTooltip = new DevComponents.DotNetBar.SuperTooltipInfo();
      superTooltip = new DevComponents.DotNetBar.SuperTooltip();
      SuspendLayout();
      // 
      // useWYSIWYGForDocumentThisCheckBox
      // 
      useWYSIWYGForDocumentThisCheckBox.AutoSize = true;
      useWYSIWYGForDocumentThisCheckBox.Location = new System.Drawing.Point(18, 18);
      useWYSIWYGForDocumentThisCheckBox.Name = "UseWYSIWYGForDocumentThisCheckBox";
      useWYSIWYGForDocumentThisCheckBox.Size = new System.Drawing.Size(159, 20);
      useWYSIWYGForDocumentThisCheckBox.TabIndex = 1;
      useWYSIWYGForDocumentThisCheckBox.Text = "&Use Comment Editor for \"Document This\"";
      useWYSIWYGForDocumentThisCheckBox.ThreeState = true;
      // 
      // useAlternativeEditorLoadMethodCheckBox
      // 
      useAlternativeEditorLoadMethodCheckBox.AutoSize = true;
      useAlternativeEditorLoadMethodCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
      useAlternativeEditorLoadMethodCheckBox.Location = new System.Drawing.Point(18, 38);
      useAlternativeEditorLoadMethodCheckBox.Name = "UseAlternativeEditorLoadMethodCheckBox";
      useAlternativeEditorLoadMethodCheckBox.Size = new System.Drawing.Size(400, 22);
      useAlternativeEditorLoadMethodCheckBox.TabIndex = 2;
      useAlternativeEditorLoadMethodCheckBox.Text = "Use &alternative Comment Editor load method";
      // 
      // useAlternativeEditorLoadMethodPictureBox
      // 
      useAlternativeEditorLoadMethodPictureBox.Location = new System.Drawing.Point(300, 38);
      useAlternativeEditorLoadMethodPictureBox.Name = "UseAlternativeEditorLoadMethodPictureBox";
      useAlternativeEditorLoadMethodPictureBox.Size = new System.Drawing.Size(16, 16);
      useAlternativeEditorLoadMethodPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
      useAlternativeEditorLoadMethodPictureBox.Image = UiResources.Hint;
      // 
      // useAlternativeTooltip
      // 
      useAlternativeTooltip.FooterVisible = false;
      useAlternativeTooltip.HeaderText = " ";
      useAlternativeTooltip.HeaderVisible = true;
      useAlternativeTooltip.BodyText = "<p>When checked, GhostDoc uses an alternative method to browse in the Comment Edi" +
          "tor.</p>";
      superTooltip.SetSuperTooltip(useAlternativeEditorLoadMethodPictureBox, useAlternativeTooltip);
      // 
      // dontCacheCommentEditorCheckBox
      // 
      dontCacheCommentEditorCheckBox.AutoSize = true;
      dontCacheCommentEditorCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
      dontCacheCommentEditorCheckBox.Location = new System.Drawing.Point(18, 58);
      dontCacheCommentEditorCheckBox.Margin = new Padding(6);
      dontCacheCommentEditorCheckBox.Name = "DontCacheCommentEditorCheckBox";
      dontCacheCommentEditorCheckBox.Size = new System.Drawing.Size(223, 15);
      dontCacheCommentEditorCheckBox.TabIndex = 3;
      dontCacheCommentEditorCheckBox.Text = "Do not cache Comment Editor window";
      dontCacheCommentEditorCheckBox.ThreeState = false;
      // 
      // dontCacheCommentEditorPictureBox
      // 
      dontCacheCommentEditorPictureBox.Location = new System.Drawing.Point(300, 58);
      dontCacheCommentEditorPictureBox.Name = "DontCacheCommentEditorPictureBox";
      dontCacheCommentEditorPictureBox.Size = new System.Drawing.Size(16, 16);
      dontCacheCommentEditorPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
      dontCacheCommentEditorPictureBox.Image = UiResources.Hint;
      // 
      // dontCacheTooltip
      // 
      dontCacheTooltip.FooterVisible = false;
      dontCacheTooltip.HeaderText = " ";
      dontCacheTooltip.HeaderVisible = true;
      dontCacheTooltip.BodyText = "<p>Turn this on when have issues with Comment Editor dialog - out of the window," +
          " blank screen, etc.</p>";
      superTooltip.SetSuperTooltip(dontCacheCommentEditorPictureBox, dontCacheTooltip);
      // 
      // superTooltip
      // 
      superTooltip.Enabled = true;
      superTooltip.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      superTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      // 
      // keepSingleLineCheckBox
      // 
      keepSingleLineCheckBox.AutoSize = true;
      keepSingleLineCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
      keepSingleLineCheckBox.Location = new System.Drawing.Point(18, 20);
      keepSingleLineCheckBox.Margin = new Padding(6);
      keepSingleLineCheckBox.Name = "KeepSingleLineCheckBox";
      keepSingleLineCheckBox.Size = new System.Drawing.Size(159, 34);
      keepSingleLineCheckBox.TabIndex = 4;
      keepSingleLineCheckBox.Text = "&Keep single line when under";
      keepSingleLineCheckBox.ThreeState = false;
      keepSingleLineCheckBox.CheckedChanged += new System.EventHandler(KeepSingleLineChanged);
      // 
      // charactersLabel
      // 
      charactersLabel.AutoSize = true;
      charactersLabel.ForeColor = System.Drawing.SystemColors.ControlText;
      charactersLabel.Location = new System.Drawing.Point(230, 21);
      charactersLabel.Margin = new Padding(6, 0, 6, 0);
      charactersLabel.Name = "CharactersLabel";
      charactersLabel.Size = new System.Drawing.Size(57, 13);
      charactersLabel.TabIndex = 5;
      charactersLabel.Text = "characters";
      // 
      // maxLineCharsNumericUpDown
      // 
      maxLineCharsNumericUpDown.AutoSize = true;
      maxLineCharsNumericUpDown.Enabled = false;
      maxLineCharsNumericUpDown.Location = new System.Drawing.Point(181, 20);
      maxLineCharsNumericUpDown.Margin = new Padding(6);
      maxLineCharsNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
      maxLineCharsNumericUpDown.Name = "MaxLineCharsNumericUpDown";
      maxLineCharsNumericUpDown.Size = new System.Drawing.Size(39, 17);
      maxLineCharsNumericUpDown.TabIndex = 6;
      maxLineCharsNumericUpDown.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
      // 
      // replacePwithParaCheckBox
      // 
      replacePwithParaCheckBox.AutoSize = true;
      replacePwithParaCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
      replacePwithParaCheckBox.Location = new System.Drawing.Point(18, 45);
      replacePwithParaCheckBox.Margin = new Padding(6);
      replacePwithParaCheckBox.Name = "ReplacePwithParaCheckBox";
      replacePwithParaCheckBox.Size = new System.Drawing.Size(151, 15);
      replacePwithParaCheckBox.TabIndex = 7;
      replacePwithParaCheckBox.Text = "Replace <p> &with <para>";
      replacePwithParaCheckBox.ThreeState = false;
      // 
      // replaceHardSpacesCheckBox
      // 
      replaceHardSpacesCheckBox.AutoSize = true;
      replaceHardSpacesCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
      replaceHardSpacesCheckBox.Location = new System.Drawing.Point(18, 70);
      replaceHardSpacesCheckBox.Margin = new Padding(6);
      replaceHardSpacesCheckBox.Name = "ReplaceHardSpacesCheckBox";
      replaceHardSpacesCheckBox.Size = new System.Drawing.Size(223, 15);
      replaceHardSpacesCheckBox.TabIndex = 8;
      replaceHardSpacesCheckBox.Text = "Replace &hard spaces (&&nbsp;) with space";
      replaceHardSpacesCheckBox.ThreeState = false;
      // 
      // CommentEditorOptionsPanel
      // 
      Controls.Add(useWYSIWYGForDocumentThisCheckBox);
      Controls.Add(useAlternativeEditorLoadMethodCheckBox);
      Controls.Add(useAlternativeEditorLoadMethodPictureBox);
      Controls.Add(dontCacheCommentEditorCheckBox);
      Controls.Add(dontCacheCommentEditorPictureBox);
      Controls.Add(keepSingleLineCheckBox);
      Controls.Add(charactersLabel);
      Controls.Add(maxLineCharsNumericUpDown);
      Controls.Add(replacePwithParaCheckBox);
      Controls.Add(replaceHardSpacesCheckBox);
      Dock = DockStyle.Fill;
      Font = new System.Drawing.Font("Tahoma", 8.25F);
      Name = "CommentEditorPanel";
      Load += new System.EventHandler(OnLoad);
      Size = new System.Drawing.Size(424, 280);
      AutoScaleMode = AutoScaleMode.Font;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScroll = false;
    }

    /// <summary>
    /// Runs once the controls have real sizes. Each row's Top is the previous control's Top plus
    /// its measured Height plus a DPI-scaled gap; for example, the second row starts at 18 + 20 +
    /// DPI(4). The designer locations are only starting points, and a new row needs its own line
    /// here to join the stack.
    /// </summary>
    private void OnLoad(object sender, System.EventArgs e)
    {
      useAlternativeEditorLoadMethodCheckBox.Top = useWYSIWYGForDocumentThisCheckBox.Top + useWYSIWYGForDocumentThisCheckBox.Height + ControlScale.DPI(4);
      dontCacheCommentEditorCheckBox.Top = useAlternativeEditorLoadMethodCheckBox.Top + useAlternativeEditorLoadMethodCheckBox.Height + ControlScale.DPI(4);
      keepSingleLineCheckBox.Top = dontCacheCommentEditorCheckBox.Top + dontCacheCommentEditorCheckBox.Height + ControlScale.DPI(10);
      // The limit box and its label share the keep-single-line row, each placed to the right of
      // the control before it.
      maxLineCharsNumericUpDown.Location = new System.Drawing.Point(keepSingleLineCheckBox.Left + keepSingleLineCheckBox.Width + ControlScale.DPI(4), keepSingleLineCheckBox.Top);
      charactersLabel.Location = new System.Drawing.Point(maxLineCharsNumericUpDown.Left + maxLineCharsNumericUpDown.Width + ControlScale.DPI(4), maxLineCharsNumericUpDown.Top + ControlScale.DPI(1));
      replacePwithParaCheckBox.Top = keepSingleLineCheckBox.Top + keepSingleLineCheckBox.Height + ControlScale.DPI(4);
      replaceHardSpacesCheckBox.Top = replacePwithParaCheckBox.Top + replacePwithParaCheckBox.Height + ControlScale.DPI(4);
      // Each hint icon sits just right of its auto-sized check box and takes that box's Top, so it
      // moves with the row.
      useAlternativeEditorLoadMethodPictureBox.Left = useAlternativeEditorLoadMethodCheckBox.Left + useAlternativeEditorLoadMethodCheckBox.Width + ControlScale.DPI(2);
      useAlternativeEditorLoadMethodPictureBox.Top = useAlternativeEditorLoadMethodCheckBox.Top;
      useAlternativeTooltip.CustomSize = new System.Drawing.Size(ControlScale.DPI(360), ControlScale.DPI(80));
      dontCacheCommentEditorPictureBox.Left = dontCacheCommentEditorCheckBox.Left + dontCacheCommentEditorCheckBox.Width + ControlScale.DPI(2);
      dontCacheCommentEditorPictureBox.Top = dontCacheCommentEditorCheckBox.Top;
      dontCacheTooltip.CustomSize = new System.Drawing.Size(ControlScale.DPI(360), ControlScale.DPI(80));
    }

    private void KeepSingleLineChanged(object sender, System.EventArgs e)
    {
      // The limit box is editable only while the box is checked. Its value is kept while disabled
      // and is still saved by Refresh.
      maxLineCharsNumericUpDown.Enabled = keepSingleLineCheckBox.Checked;
    }

    /// <summary>
    /// Declared with new, so it hides Control.Refresh. A call made through a Control reference runs
    /// the base method and saves nothing.
    /// </summary>
    public new void Refresh()
    {
      IPropertyService propertyService =
        (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

      propertyService.SetProperty(
        "UseWYSIWYGForDocumentThis", useWYSIWYGForDocumentThisCheckBox.Checked.ToString());
      propertyService.SetProperty(
        "UseAlternativeEditorLoadMethod", useAlternativeEditorLoadMethodCheckBox.Checked.ToString());
      propertyService.SetProperty(
        "DontCacheCommentEditor", dontCacheCommentEditorCheckBox.Checked.ToString());
      propertyService.SetProperty(
        "WYSIWYGKeepSingleLine", keepSingleLineCheckBox.Checked.ToString());
      // The box holds whole numbers, so the limit is stored as an integer string such as "200".
      propertyService.SetProperty(
        "WYSIWYGKeepSingleLineLineChars",
        Convert.ToInt32(maxLineCharsNumericUpDown.Value).ToString());
      propertyService.SetProperty(
        "WYSIWYGReplacePwithPara", replacePwithParaCheckBox.Checked.ToString());
      propertyService.SetProperty(
        "WYSIWYGReplaceHardSpaces", replaceHardSpacesCheckBox.Checked.ToString());
    }

    // constructors
    public CommentEditorOptionsPanel()
    {
      InitializeComponent();
      Initialize();
    }
    // initialize
    private void Initialize()
    {
      XmlUserSettingsService propertyService =
        (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));

      // These defaults apply when a key has no stored value: every option is on except the
      // alternative load method, and the limit is 200.
      useWYSIWYGForDocumentThisCheckBox.Checked =
        propertyService.GetProperty("UseWYSIWYGForDocumentThis", true);
      useAlternativeEditorLoadMethodCheckBox.Checked =
        propertyService.GetProperty("UseAlternativeEditorLoadMethod", false);
      dontCacheCommentEditorCheckBox.Checked =
        propertyService.GetProperty("DontCacheCommentEditor", true);
      keepSingleLineCheckBox.Checked =
        propertyService.GetProperty("WYSIWYGKeepSingleLine", true);
      // The box's range is 0 to 1000. A stored value outside that range makes the Value setter
      // throw ArgumentOutOfRangeException.
      maxLineCharsNumericUpDown.Value =
        Convert.ToInt32(propertyService.GetProperty("WYSIWYGKeepSingleLineLineChars", 200));
      replacePwithParaCheckBox.Checked =
        propertyService.GetProperty("WYSIWYGReplacePwithPara", true);
      replaceHardSpacesCheckBox.Checked =
        propertyService.GetProperty("WYSIWYGReplaceHardSpaces", true);

      // Called directly because assigning Checked raises CheckedChanged only when the value
      // changes. If the stored value is false no event fires, so this call keeps the limit box in
      // step either way.
      KeepSingleLineChanged(this, EventArgs.Empty);
    }
  }
}
