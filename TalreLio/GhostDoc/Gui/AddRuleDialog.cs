using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using TalreLio.GhostDoc.MetaInfo;
using TalreLio.Core.Utils;
using TalreLio.Util.Resources;

namespace TalreLio.GhostDoc.Gui
{
  /// <summary>
  /// Dialog for adding new rules.
  /// </summary>
  public sealed class AddRuleDialog: EmptySecondaryDialogTemplate
  {
    private const int defaultImageIndex = 0;
    private const int disabledImageIndex = 1;
    // to prevent opening close/open cycles on double clicks
    private DateTime lastChange = DateTime.Now;
    /// <summary>
    /// Manager of rule meta information.
    /// </summary>
    private RuleMetaInfoManager metaInfo;
    /// <summary>
    /// Category for which metaInfo objects are displayed.
    /// </summary>
    private RuleCategory category;
    /// <summary>
    /// Selected rule.
    /// </summary>
    private Rule rule = null;
    private System.Windows.Forms.Button _btnCancel;
    private System.Windows.Forms.Label _lblCancelDivider;
    private System.Windows.Forms.Button _btnOK;
    private System.Windows.Forms.ImageList _imlRules;
    private System.Windows.Forms.TreeView _tvwRules;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Images added to the image list.
    /// </summary>
    /// <remarks>Maps an icon string to an index of the image list.</remarks>
    HybridDictionary _images = new HybridDictionary();
    /// <summary>
    /// Rules for which an instance currently exists.
    /// </summary>
    HybridDictionary _existingRules = new HybridDictionary();

    //-----------------------------------------------------------------------

    /// <summary>
    /// Creates a new instance of <c>AddRuleDialog</c>.
    /// </summary>
    public AddRuleDialog()
    {
      InitializeComponent();
      // The divider takes the form colour so it shows only as a 4-pixel gap between OK and Cancel.
      _lblCancelDivider.BackColor = this.BackColor;

      // This must be the first image so that it lands at defaultImageIndex 0; the disabled copy
      // added next is then at index 1, matching disabledImageIndex.
      int ind = _imlRules.Images.Add(Properties.Resources.Rule, Color.Lime);
      // use the default image
      // the image must be added AFTER the default image because
      // the transparent color is resolved when the image is added
      int disInd = _imlRules.Images.Add(
        ConvertToDisabled((Bitmap)_imlRules.Images[defaultImageIndex]), Color.Lime);
      ConnectToHelp("GhostDoc.chm", @"Html\Reference\GUI\addRuleDialog.htm");
      ScaleForDpi();
    }

    //-----------------------------------------------------------------------

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddRuleDialog));
      this._btnCancel = new System.Windows.Forms.Button();
      this._lblCancelDivider = new System.Windows.Forms.Label();
      this._btnOK = new System.Windows.Forms.Button();
      this._imlRules = new System.Windows.Forms.ImageList(this.components);
      this._tvwRules = new System.Windows.Forms.TreeView();
      this.ButtonPanel.SuspendLayout();
      this.WorkspacePanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // ButtonPanel
      // 
      this.ButtonPanel.Controls.Add(this._btnOK);
      this.ButtonPanel.Controls.Add(this._lblCancelDivider);
      this.ButtonPanel.Controls.Add(this._btnCancel);
      this.ButtonPanel.DockPadding.Top = 6;
      this.ButtonPanel.Name = "ButtonPanel";
      this.ButtonPanel.Size = new System.Drawing.Size(300, 29);
      this.ButtonPanel.Controls.SetChildIndex(this._btnCancel, 0);
      this.ButtonPanel.Controls.SetChildIndex(this._lblCancelDivider, 0);
      this.ButtonPanel.Controls.SetChildIndex(this._btnOK, 0);
      // 
      // WorkspacePanel
      // 
      this.WorkspacePanel.Controls.Add(this._tvwRules);
      this.WorkspacePanel.Name = "WorkspacePanel";
      this.WorkspacePanel.Size = new System.Drawing.Size(300, 227);
      // 
      // _btnCancel
      // 
      this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
      this._btnCancel.Location = new System.Drawing.Point(144, 6);
      this._btnCancel.Name = "c_btnCancel";
      this._btnCancel.TabIndex = 3;
      this._btnCancel.Text = "Cancel";
      // 
      // _lblCancelDivider
      // 
      this._lblCancelDivider.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)),
                                                                       ((System.Byte)(224)),
                                                                       ((System.Byte)(192)));
      this._lblCancelDivider.Dock = System.Windows.Forms.DockStyle.Right;
      this._lblCancelDivider.Location = new System.Drawing.Point(140, 6);
      this._lblCancelDivider.Name = "c_lblCancelDivider";
      this._lblCancelDivider.Size = new System.Drawing.Size(4, 23);
      this._lblCancelDivider.TabIndex = 4;
      // 
      // _btnOK
      // 
      this._btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this._btnOK.Dock = System.Windows.Forms.DockStyle.Right;
      this._btnOK.Location = new System.Drawing.Point(65, 6);
      this._btnOK.Name = "c_btnOK";
      this._btnOK.TabIndex = 5;
      this._btnOK.Text = "OK";
      // 
      // _imlRules
      // 
      this._imlRules.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
      this._imlRules.ImageSize = new System.Drawing.Size(16, 16);
      this._imlRules.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // _tvwRules
      // 
      this._tvwRules.Dock = System.Windows.Forms.DockStyle.Fill;
      this._tvwRules.ImageList = this._imlRules;
      this._tvwRules.Location = new System.Drawing.Point(0, 0);
      this._tvwRules.Name = "c_tvwRules";
      this._tvwRules.ShowLines = false;
      this._tvwRules.ShowPlusMinus = false;
      this._tvwRules.ShowRootLines = false;
      this._tvwRules.Size = new System.Drawing.Size(300, 227);
      this._tvwRules.TabIndex = 1;
      this._tvwRules.DoubleClick += new System.EventHandler(_tvwRule_DoubleClick);
      this._tvwRules.BeforeSelect += new TreeViewCancelEventHandler(_tvwRule_BeforeSelect);
      // 
      // AddRuleDialog
      // 
      this.CancelButton = this._btnCancel;
      this.ClientSize = new System.Drawing.Size(312, 268);
      this.ControlBox = false;
      this.DockPadding.All = 6;
      this.Font = new System.Drawing.Font("Tahoma", (System.Single)(8.25), System.Drawing.FontStyle.Regular,
                                          System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimumSize = new System.Drawing.Size(280, 100);
      this.Name = "AddRuleDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Add Rule";
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      this.ButtonPanel.ResumeLayout(false);
      this.WorkspacePanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    
    #endregion

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Raises the <see cref="Form.Load"/> event.
    /// </summary>
    /// <param name="e">An <see cref="EventArgs"/> containing the event data.</param>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // create nodes
      createNodes();

      // select first active node
      for(int i = 0; i < _tvwRules.Nodes.Count; i++)
      {
        // Greyed nodes are skipped; if every rule is greyed, nothing is selected and OK later
        // turns into Cancel.
        if (_tvwRules.Nodes[i].ForeColor != SystemColors.GrayText)
        {
          _tvwRules.SelectedNode = _tvwRules.Nodes[i];
          break;
        }
      }

      // reset the selected rule
      rule = null;

      // move help button right of cancel button
      SetHelpButtonTabIndex(_btnCancel.TabIndex + 1);
      // Prevent opening again because the dialog result was not set.
      lastChange = DateTime.Now;
      _tvwRules.Select();
    }

    /// <summary>
    /// Raises the <see cref="Form.Closing"/> event.
    /// </summary>
    /// <param name="e">An <see cref="System.ComponentModel.CancelEventArgs"/> containing the event data.</param>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing (e);

      if(e.Cancel)
      {
        return;
      }

      // dialog was closed with OK
      if(DialogResult == DialogResult.OK)
      {
        if(_tvwRules.SelectedNode == null)
        {
          // With nothing selected, the result becomes Cancel and Rule stays null.
          DialogResult = DialogResult.Cancel;
          return;
        }

        // create rule instance
        RuleMetaInfo selectedRuleMetaInfo = _tvwRules.SelectedNode.Tag as RuleMetaInfo;
        // Only enabled nodes carry a RuleMetaInfo Tag, and greyed ones can never be selected. The
        // rule type needs a public parameterless constructor, or creation throws.
        rule = Activator.CreateInstance(selectedRuleMetaInfo.Type) as Rule;
      }
    }
    /// <summary>
    /// Handles the BeforeSelect event of the rule tree.
    /// </summary>
    private void _tvwRule_BeforeSelect(object sender, TreeViewCancelEventArgs e)
    {
      if (e.Node.ForeColor == SystemColors.GrayText)
      {
        // Greyed nodes can never become the selection.
        e.Cancel = true;
        // When a user double clicks on an already created rule, the event might be
        // considered a double click on the next previously created rule, that is below
        // this one, because it is not selectable. To prevent this from happening, the
        // dialog will not close even if the result is ok.
        lastChange = DateTime.Now;
      }
    }
    /// <summary>
    /// Handles the DoubleClick event of the rule tree.
    /// </summary>
    private void _tvwRule_DoubleClick(object sender, EventArgs e)
    {
      // Double clicks within half a second of loading, or of a click on a greyed node, are
      // ignored, so one double click cannot both open and close the dialog or pick a neighbouring
      // rule.
      if ((DateTime.Now - lastChange).TotalSeconds < 0.5)
      {
        return;
      }

      if (_tvwRules.SelectedNode != null)
      {
        DialogResult = DialogResult.OK;
      }
    }

    /// <summary>
    /// Convert a bitmap to a disabled look.
    /// </summary>
    /// <param name="source">Source bitmap.</param>
    /// <returns>Disabled bitmap.</returns>
    public Bitmap ConvertToDisabled(Bitmap source)
    {
      Bitmap target = new Bitmap(
        source.Width, source.Height, PixelFormat.Format24bppRgb);
      for(int y = 0; y < target.Height; y++)
      {
        for(int x = 0; x < target.Width; x++)
        {
          Color c = source.GetPixel(x, y);
          // Only fully transparent pixels are kept apart; partly transparent ones are greyed with
          // their alpha ignored.
          if (c.A == 0)
          {
            target.SetPixel(x, y, Color.Transparent);
          }
          else
          {
            // Weighted brightness divided by 3 and lifted by 170 keeps every pixel light: black
            // gives 170, white gives 255 / 3 + 170 = 255, so the value never leaves 0..255.
            int gray = (int) (c.R * 0.3 + c.G * 0.59 + c.B * 0.11) / 3 + 170;
            target.SetPixel(x, y, Color.FromArgb(gray, gray, gray));
          }
        }
      }
      return target;
    }

    /// <summary>
    /// Parses rule types and create tree nodes.
    /// </summary>
    private void createNodes()
    {
      _tvwRules.Nodes.Clear();

      // MetaInfo and Category must be set, and every existing rule reported, before the dialog
      // loads, since the nodes are built only here.
      foreach(RuleMetaInfo cur in this.metaInfo[category])
      {            
        TreeNode node;
        int newImage;

        // mark the rule as disabled if the rule is single instanced
        // and an instance for this specific rule type already exists
        if (_existingRules.Contains(cur.Type) &&
          cur.Multiplicity == Multiplicity.SingleInstance)
        {
          // Greyed nodes get no Tag, so they can never yield a rule.
          newImage = stringToDisabledImageIndex(cur.Type.Assembly, cur.Icon, disabledImageIndex);

          node = new TreeNode(cur.DisplayText,
            newImage, newImage);
          node.ForeColor = SystemColors.GrayText;
        }
        else
        {
          newImage = stringToImageIndex(cur.Type.Assembly, cur.Icon, defaultImageIndex);

          node = new TreeNode(cur.DisplayText,
            newImage, newImage);
          node.Tag = cur;
        }

        _tvwRules.Nodes.Add(node);
      }
    }

    /// <summary>
    /// Converts an icon file path to an image index.
    /// </summary>
    /// <param name="assembly">Assembly that holds the icon resource.</param>
    /// <param name="icon">Icon file path.</param>
    /// <param name="defaultIndex">Used if a value is null.</param>
    /// <returns>Image index.</returns>
    int stringToImageIndex(Assembly assembly, string icon, int defaultIndex)
    {
      // Rules without an icon share the image at defaultIndex.
      if (icon == null)
      {
        return defaultIndex;
      }

      // Each icon path is loaded once; later rules with the same path reuse its index.
      object index = _images[icon];
      if (index != null)
      {
        return (int) index;
      }

      Image img = EmbeddedResources.GetImage(assembly, icon);

      // Images are only appended, so the count before Add is the index the new image gets.
      int imgIndex = _imlRules.Images.Count;
      _imlRules.Images.Add(img);
      _images.Add(icon, imgIndex);
      return imgIndex;
    }

    /// <summary>
    /// Converts an icon file path to an image index that references a disabled image
    /// </summary>
    /// <param name="assembly">Assembly that holds the icon resource.</param>
    /// <param name="icon">Icon file path.</param>
    /// <param name="defaultIndex">Used if a value is null.</param>
    /// <returns>Image index.</returns>
    int stringToDisabledImageIndex(Assembly assembly, string icon, int defaultIndex)
    {
      if (icon == null)
      {
        return defaultIndex;
      }

      // The prefix keeps disabled copies apart from normal images in the same map.
      string key = "Disabled_" + icon;
      object index = _images[key];
      if (index != null)
      {
        return (int) index;
      }

      // Greys the enabled image, loading it first if needed, so a single call may append two
      // images.
      Bitmap converted = ConvertToDisabled(
              (Bitmap) _imlRules.Images[stringToImageIndex(assembly, icon, defaultImageIndex)]);
      int imgIndex = _imlRules.Images.Count;
      _imlRules.Images.Add(converted);
      _images.Add(key, imgIndex);
      return imgIndex;
    }

    /// <summary>
    /// Gets the selected rule instance.
    /// </summary>
    /// <value>Selected rule.</value>
    public Rule Rule
    {
      get
      { 
        return rule; 
      }
    }

    /// <summary>
    /// Gets or sets the meta information manager.
    /// </summary>
    /// <value>Meta information manager.</value>
    public RuleMetaInfoManager MetaInfo
    {
      get { return metaInfo; }
      set { metaInfo = value; }
    }

    /// <summary>
    /// Gets or sets the displayed rule category.
    /// </summary>
    public RuleCategory Category
    {
      get
      {
        return this.category;
      }
      set
      {
        this.category = value; 
      }
    }

    /// <summary>
    /// Reports an existing Rule instance that will be disabled in this dialog.
    /// </summary>
    /// <param name="rule">Existing Rule instance.</param>
    public void ReportExistingRule(Rule rule)
    {
      // Keyed by exact runtime type, so a subclass counts apart from its base; repeat reports are
      // ignored and a null rule throws.
      Type ruleType = rule.GetType();
      if (!_existingRules.Contains(ruleType))
      {
        // use as both key and value
        _existingRules.Add(ruleType, ruleType);
      }
    }

    private void ScaleForDpi()
    {
      _tvwRules.ItemHeight = ControlScale.DPI(16);
      // The tree is pointed at the returned list, and images added later by the lookup methods go
      // into that same field.
      _imlRules = ControlScale.ResizeImageList(_imlRules, 16);
      _tvwRules.ImageList = _imlRules;
    }
  }
}
