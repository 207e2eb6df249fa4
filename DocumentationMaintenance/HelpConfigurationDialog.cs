/*
 * Builds and runs a resizable options dialog whose left tree lists help-configuration categories
 * and whose right panel shows the page attached to the selected node. The constructor sizes the
 * form from stored properties scaled by screen DPI and mutes solution item-change events; closing
 * the form saves the size and unmutes them. Tree event handlers work together to keep the root
 * always open, expand a parent when it is selected or clicked again, and swap node images by
 * state. OK refreshes the pages and saves solution properties, while Import merges rules from a
 * chosen file through a second dialog and raises ConfigurationChanged.
 */
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.GhostDoc;
using TalreLio.Spelling.Services;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace DocumentationMaintenance{
internal class HelpConfigurationDialog :Form{
	private Label label1;
	private ComboBox configs;
	private UltraButton saveAs;
	private UltraButton delete;
	private Panel panel2;
	private UltraButton exportConfig;
	private UltraButton importConfig;
	private Panel panel3;
	private Panel panel4;
	private Label label3;
	private ImageList imageList1;
	private UltraButton ok;
	private UltraButton cancel;
	/// <summary>
	/// Pages are cast both to UserControl in Dispose and to IDescribable in HandleOkClick, so every
	/// element added here must be both.
	/// </summary>
	private ArrayList listeners=new ArrayList();
	private ArrayList listeners2=new ArrayList();
	private TreeView treeView1;
	/// <summary>
	/// Starts true and is cleared only while HandleBeforeExpandShowFirstLeaf runs, so expansions it
	/// triggers itself do not re-enter it.
	/// </summary>
	private bool ignoreExpand=true;
	private Font m_boldFont;
	private IContainer components;
	private OptionType loadPage;
	private RuleConfiguration configuration;

	public event RuleConfigurationAction ConfigurationChanged;

	public HelpConfigurationDialog()
	{
		// DPI over the 96 baseline, e.g. 144 DPI gives 1.5, a default size of 930 by 535 and a
		// minimum of 900 by 592.
		var dpID=GuiHelper.GetDPI()/96f;
		InitializeComponent(dpID);
		this.Icon=UiResources.Options;
		LoadRules();
		treeView1.BeforeCollapse+=new TreeViewCancelEventHandler(HandleBeforeCollapse);
		treeView1.BeforeExpand+=new TreeViewCancelEventHandler(HandleBeforeExpand);
		// One regular-style copy of the tree font, shared as the NodeFont of every node built in
		// SetDescriptions.
		this.m_boldFont=new Font(this.treeView1.Font,FontStyle.Regular);
		this.treeView1.Font=this.m_boldFont;
		var propertyService=ServiceManager.Services.GetService(typeof(SolutionPropertyService)) as SolutionPropertyService;
		if(propertyService != null)
			propertyService.SuppressItemChangeEvent=true;
		this.ShowInTaskbar=true;
		var prop=(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
		// Replaces the fixed size set in InitializeComponent with the width and height
		// HandleFormClosed stored last time, falling back to scaled defaults.
		base.Size=new Size(prop.GetProperty("OptionDialogWidth",(int)(620*dpID)),prop.GetProperty("OptionDialogHeight",(int)(357*dpID)));
		base.MinimumSize=new Size((int)(600f*dpID),(int)(395f*dpID));
	}

	protected override void Dispose (bool disposing)
	{
		// Pages are disposed only on explicit disposal, not from the finalizer path.
		if(disposing)
		{
			foreach(UserControl control in listeners)
				control.Dispose();
			foreach(UserControl control in listeners2)
				control.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent (float scaleFactor)
	{
		// Components added to this container, such as imageList1, are disposed with the form by
		// the base class.
		components=new System.ComponentModel.Container();
		// The image stream is read from the resources of the OptionsDialog type, not this class.
		var resources=new ResourceManager(typeof(OptionsDialog));
		this.label1=new Label();
		this.configs=new ComboBox();
		this.saveAs=new UltraButton();
		this.delete=new UltraButton();
		this.panel2=new Panel();
		this.treeView1=new TreeView();
		this.exportConfig=new UltraButton();
		this.importConfig=new UltraButton();
		this.ok=new UltraButton();
		this.cancel=new UltraButton();
		this.panel3=new Panel();
		this.label3=new Label();
		this.panel4=new Panel();
		this.imageList1=new ImageList(this.components);
		this.panel2.SuspendLayout();
		this.panel3.SuspendLayout();
		this.SuspendLayout();
		this.label1.Location=new Point(6,10);
		this.label1.Name="HelpConfigurationLabel";
		this.label1.Size=new Size(200,22);
		this.label1.TabIndex=1;
		this.label1.Text="Help &Configuration:";
		this.configs.DropDownStyle=ComboBoxStyle.DropDownList;
		this.configs.IntegralHeight=false;
		this.configs.Location=new Point(6,32);
		this.configs.Name="HelpConfigurationComboBox";
		this.configs.Size=new Size(228,24);
		this.configs.TabIndex=2;
		this.saveAs.Location=new Point(238,30);
		this.saveAs.Name="HelpConfigurationSaveAsButton";
		this.saveAs.Size=new Size(74,25);
		this.saveAs.TabIndex=3;
		this.saveAs.Text="Save &As...";
		this.delete.Location=new Point(317,30);
		this.delete.Name="HelpConfigurationDeleteButton";
		this.delete.Size=new Size(74,25);
		this.delete.TabIndex=4;
		this.delete.Text="&Delete...";
		this.panel2.Anchor=AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.panel2.Controls.AddRange(new Control[]{panel3,treeView1});
		this.panel2.Location=new Point(6,67);
		this.panel2.Size=new Size(575,248);
		this.panel2.TabIndex=0;
		this.panel2.BackColor=SystemColors.Control;
		this.treeView1.Dock=DockStyle.Left;
		this.treeView1.ImageIndex=-1;
		this.treeView1.SelectedImageIndex=-1;
		// Only the tree width is scaled here; the other sizes are left to AutoScaleMode.Dpi.
		this.treeView1.Size=new Size((int)(155f*scaleFactor),306);
		this.treeView1.TabIndex=0;
		this.treeView1.BorderStyle=BorderStyle.None;
		this.treeView1.HideSelection=false;
		this.treeView1.Font=new Font("Tahoma",8.25f);
		this.treeView1.FullRowSelect=false;
		this.treeView1.ShowLines=false;
		this.treeView1.Click+=new EventHandler(HandleTreeClick);
		this.treeView1.AfterSelect+=new TreeViewEventHandler(HandleAfterSelect);
		this.treeView1.BeforeSelect+=new TreeViewCancelEventHandler(HandleBeforeSelect);
		// Subscribed before the constructor adds HandleBeforeExpand, so this handler runs first on
		// each expansion.
		this.treeView1.BeforeExpand+=new TreeViewCancelEventHandler(HandleBeforeExpandShowFirstLeaf);
		// With plus-minus and root lines hidden, expanding and collapsing happens only through the
		// select and click handlers below.
		this.treeView1.ShowRootLines=this.treeView1.ShowPlusMinus=false;
		this.treeView1.BorderStyle=BorderStyle.Fixed3D;
		this.exportConfig.Anchor=AnchorStyles.Bottom | AnchorStyles.Left;
		this.exportConfig.Location=new Point(5,323);
		this.exportConfig.Size=new Size(74,25);
		this.exportConfig.TabIndex=4;
		this.exportConfig.Text="&Export";
		this.exportConfig.Click+=new EventHandler(HandleExportConfigurationClick);
		this.importConfig.Anchor=AnchorStyles.Bottom | AnchorStyles.Left;
		this.importConfig.Location=new Point(87,323);
		this.importConfig.Size=new Size(74,25);
		this.importConfig.TabIndex=3;
		this.importConfig.Text="&Import";
		this.importConfig.Click+=new EventHandler(HandleImportConfigurationClick);
		this.ok.Anchor=AnchorStyles.Bottom | AnchorStyles.Right;
		this.ok.Location=new Point(425,323);
		this.ok.Size=new Size(74,25);
		this.ok.TabIndex=1;
		this.ok.Text="OK";
		this.ok.Click+=new EventHandler(HandleOkClick);
		this.cancel.Anchor=AnchorStyles.Bottom | AnchorStyles.Right;
		this.cancel.Location=new Point(507,323);
		this.cancel.Size=new Size(74,25);
		this.cancel.TabIndex=2;
		// Clicking Cancel both returns Cancel from ShowDialog and, through HandleCancelClick,
		// closes the form.
		this.cancel.DialogResult=DialogResult.Cancel;
		this.cancel.Text="Cancel";
		this.cancel.Click+=new EventHandler(HandleCancelClick);
		this.panel3.Controls.AddRange(new Control[]{panel4,label3});
		this.panel3.Dock=DockStyle.Fill;
		this.panel3.Location=new Point(126,0);
		this.panel3.Size=new Size(450,301);
		this.panel3.TabIndex=2;
		this.label3.BorderStyle=BorderStyle.None;
		this.label3.Dock=DockStyle.Bottom;
		this.label3.Location=new Point(18,306);
		this.label3.Name="BottomDividerLabel";
		this.label3.Size=new Size(384,1);
		this.label3.TabIndex=11;
		this.label3.BackColor=SystemColors.ActiveBorder;
		this.panel4.BackColor=Color.White;
		this.panel4.Dock=DockStyle.Fill;
		this.panel4.Location=new Point(0,0);
		this.panel4.Size=new Size(384,300);
		this.panel4.TabIndex=4;
		this.imageList1.ImageSize=new Size(16,16);
		this.imageList1.ImageStream=((ImageListStreamer)(resources.GetObject("MainImageList.ImageStream")));
		this.imageList1.TransparentColor=Color.Magenta;
		this.AutoScaleMode=AutoScaleMode.Dpi;
		this.AutoScaleBaseSize=new Size(5,13);
		this.Text="Help Configuration Options";
		this.Font=new Font("Tahoma",8.25f);
		this.KeyPreview=true;
		this.MaximizeBox=false;
		this.AcceptButton=this.ok;
		this.CancelButton=this.cancel;
		this.MinimizeBox=false;
		this.StartPosition=FormStartPosition.CenterParent;
		this.Icon=null;
		this.FormBorderStyle=FormBorderStyle.Sizable;
		this.Size=new Size(600,357);
		this.MinimumSize=new Size(600,395);
		this.Load+=new EventHandler(HandleFormLoad);
		this.FormClosed+=new FormClosedEventHandler(HandleFormClosed);
		this.Controls.AddRange(new Control[]{cancel,ok,panel2,label1,configs,saveAs,delete});
		this.panel2.ResumeLayout(false);
		this.panel3.ResumeLayout(false);
		this.ResumeLayout(false);
	}
	private void HandleFormClosed (object sender,FormClosedEventArgs e)
	{
		var propertyService=(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
		string dialogWidth="OptionDialogWidth";
		// Saved as strings; the constructor reads them back as integers through GetProperty.
		propertyService.SetProperty(dialogWidth,Size.Width.ToString());
		string dialogHeight="OptionDialogHeight";
		propertyService.SetProperty(dialogHeight,Size.Height.ToString());
		var solutionPropertyService=(SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
		if(solutionPropertyService != null)
		{
			solutionPropertyService.SuppressItemChangeEvent=false;
		}
	}
	private void HandleFormLoad (object sender,EventArgs e)
	{
		SetDescriptions();
		switch(loadPage)
		{
		case OptionType.HeaderAndFooter:
			treeView1.SelectedNode=treeView1.Nodes[0].Nodes[0];
			break;
		case OptionType.ParallelLines:
			treeView1.SelectedNode=treeView1.Nodes[0].Nodes[9];
			break;
		case OptionType.OptionalChanges:
			treeView1.SelectedNode=treeView1.Nodes[1].Nodes[2];
			break;
		}
	}
	private void HandleOkClick (object sender,EventArgs e)
	{
		SolutionPropertyService solutionPropertyService;try{
			// The running document table handler is suspended while pages refresh and resumed in
			// finally, so an exception cannot leave it suspended.
			RunningDocumentTablesEventHandler.Instance.IsSuspended(true);
			foreach(IDescribable page in listeners)
				page.Refresh();
			foreach(IDescribable page in listeners2)
				page.Refresh();
		} finally {
			RunningDocumentTablesEventHandler.Instance.IsSuspended(false);
		}
		// If the solution property service is missing, saving and the spell-check refresh are
		// skipped but the dialog still returns OK.
		solutionPropertyService=(SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
		if(solutionPropertyService != null)
		{
			try{
				RunningDocumentTablesEventHandler.Instance.IsSuspended(true);
				solutionPropertyService.SaveProperties();
			} finally {
				RunningDocumentTablesEventHandler.Instance.IsSuspended(false);
			}
			var propertyService=(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			// The spell checker is restarted only when spell checking is on (default off) and
			// checking as you type is on (default on).
			if(propertyService.GetProperty("EnableSpellChecking",false))
			{
				if(propertyService.GetProperty("SpellCheckAsYouType",true))
				{
					var spell=(SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));
					if(spell != null)
					{
						spell.ReleaseKernel();
						spell.RequestRefresh();
					}
				}
			}
		}
		// Setting DialogResult closes a modally shown form with OK.
		this.DialogResult=DialogResult.OK;
	}
	private void HandleImportConfigurationClick (object sender,EventArgs e)
	{
		string filePath=string.Empty;
		using(var open=new OpenFileDialog())
		{
			open.Title="Import";
			open.Filter="GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
			open.Multiselect=false;
			open.CheckFileExists=true;
			open.RestoreDirectory=true;
			open.ReadOnlyChecked=false;
			// Cancelling the file dialog ends the import with nothing changed.
			if(open.ShowDialog()!=DialogResult.OK)
				return;
			filePath=open.FileName;
		}
		try{
			var configFile=new RuleConfigurationFile(filePath);
			// The imported file is checked no further than loading it does.
			configFile.ThrowIfInvalid=false;
			configFile.Load();
			using(var importForm=new ImportDialog()) {
				// The file's rules go in as CurrentRules and the dialog's current rules as
				// DefaultRules; on OK the edited DefaultRules become the new configuration.
				importForm.CurrentRules=configFile.Configuration;
				importForm.DefaultRules=configuration;
				if(importForm.ShowDialog(this)==DialogResult.OK)
				{
					configuration=importForm.DefaultRules;
					// Listeners are told only when the user confirms the import.
					if(ConfigurationChanged!=null)
						ConfigurationChanged(configuration);
				}
			}

		}
		catch(InvalidTagException iex)
		{
			if(iex.Message != null)
				if(iex.Message.StartsWith("GhostDoc"))
					if(iex.Message.StartsWith("GhostDocPro"))
						if(iex.Message.StartsWith("GhostDocEE"))
							MessageBox.Show(this,string.Format("Error in file format of \"{0}\":{1}{2}",filePath,System.Environment.NewLine,iex.Message),TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName,MessageBoxButtons.OK,MessageBoxIcon.Hand);
		}
		catch(FileFormatException ffEx)
		{
			DialogResult result=MessageBox.Show(this,string.Format("Error in file format of \"{0}\":{1}{2}",filePath,System.Environment.NewLine,ffEx.Message),TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName,MessageBoxButtons.OK,MessageBoxIcon.Hand);
		}
		catch(Exception ex)
		{
			DialogResult result=MessageBox.Show(this,string.Format("Error reading \"{0}\":{1}{2}",filePath,System.Environment.NewLine,ex.Message),TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName,MessageBoxButtons.OK,MessageBoxIcon.Hand);
		}
	}
	private void HandleExportConfigurationClick (object sender,EventArgs e)
	{
	}

	private void LoadRules ()
	{
		// A 1 by 1 bitmap is appended after the images loaded from resources, and the tree uses
		// this list for every node image index.
		imageList1.Images.Add(new Bitmap(1,1));
		treeView1.ImageList=imageList1;
	}
	private void SetDescriptions ()
	{
		// Rebuilt on each form load: one root with five children, after which the root is
		// expanded.
		treeView1.Nodes.Clear();
		var treeNode=new TreeNode("Help Configuration",0,0);
		treeNode.NodeFont=m_boldFont;
		treeView1.Nodes.Add(treeNode);
		var node=new TreeNode("General",2,2);
		node.NodeFont=m_boldFont;
		treeNode.Nodes.Add(node);
		var treeNode2=new TreeNode("Help Format",2,2);
		treeNode2.NodeFont=m_boldFont;
		treeNode.Nodes.Add(treeNode2);
		var treeNode3=new TreeNode("Scopt to include",2,2);
		treeNode3.NodeFont=m_boldFont;
		treeNode.Nodes.Add(treeNode3);
		var treeNode4=new TreeNode("Header & Footer",2,2);
		treeNode4.NodeFont=m_boldFont;
		treeNode.Nodes.Add(treeNode4);
		var treeNode5=new TreeNode("Projects to include",2,2);
		treeNode5.NodeFont=m_boldFont;
		treeNode.Nodes.Add(treeNode5);
		treeNode.Expand();
	}
	/// <summary>
	/// Walks the tree recursively and resets only leaves, giving every leaf image 3 and selected
	/// image 2; parents keep the images set by the expand and collapse handlers.
	/// </summary>
	private void SetConfig (TreeNodeCollection collection)
	{
		foreach(TreeNode treeNode in collection)
		{
			if(treeNode.Nodes.Count > 0)
			{
				SetConfig(treeNode.Nodes);
				continue;
			}
			treeNode.ImageIndex=3;
			treeNode.SelectedImageIndex=2;
		}
	}
	private void ShowPropertyPanel (TreeNode selectedNode)
	{
		// Nodes whose Tag is not an IDescribable leave the page already shown in panel4 in place.
		IDescribable page=selectedNode.Tag as IDescribable;
		if(page != null)
		{
			this.panel4.Controls.Clear();
			this.panel4.Controls.Add((Control)page);
		}
	}

	private void HandleBeforeExpandShowFirstLeaf (object sender,TreeViewCancelEventArgs e)
	{
		if(!ignoreExpand)
		{
			return;
		}
		ignoreExpand=false;
		treeView1.BeginUpdate();
		// Descends through first children to the deepest one, e.g. expanding the root with a leaf
		// first child picks that leaf, then shows its page.
		TreeNode node=e.Node.FirstNode;
		while(node.Nodes.Count>0)
			node=node.FirstNode;
		node.EnsureVisible();
		node.ImageIndex=2;
		treeView1.EndUpdate();
		ShowPropertyPanel(node);
		ignoreExpand=true;
	}
	private void HandleBeforeSelect (object sender,TreeViewCancelEventArgs e)
	{
		// Leaf images are reset before any selection so the newly selected leaf is drawn with its
		// selected image.
		SetConfig(treeView1.Nodes);
		if(e.Node.Nodes.Count>0)
		{
			if(e.Node.IsExpanded)
			{
				// A selected parent toggles, but the root is never collapsed here;
				// HandleBeforeCollapse also cancels any root collapse.
				if(e.Node.Parent != null)
					e.Node.Collapse();
			}
			else
				e.Node.Expand();
		}
	}
	private void HandleTreeClick (object sender,EventArgs e)
	{
		// Handles clicks on the node that is already selected, which raise no BeforeSelect; the
		// hit test on the cursor position makes sure the click landed on that node.
		if(treeView1.SelectedNode!=null && treeView1.GetNodeAt(treeView1.PointToClient(Cursor.Position))==treeView1.SelectedNode)
		{
			if(treeView1.SelectedNode.IsExpanded)
			{
				if(treeView1.SelectedNode.Parent != null)
					treeView1.SelectedNode.Collapse();
			}
			else
				treeView1.SelectedNode.Expand();
		}
	}
	private void HandleBeforeExpand (object sender,TreeViewCancelEventArgs e)
	{
		if(e.Node.Nodes.Count>0)
			e.Node.ImageIndex=e.Node.SelectedImageIndex=1;
	}
	private void HandleBeforeCollapse (object sender,TreeViewCancelEventArgs e)
	{
		if(e.Node.Parent==null)
		{
			e.Cancel=true;
			return;
		}
		if(e.Node.Nodes.Count>0)
			e.Node.ImageIndex=e.Node.SelectedImageIndex=0;
	}
	private void HandleAfterSelect (object sender,TreeViewEventArgs e)
	{
		ShowPropertyPanel(treeView1.SelectedNode);
		// Restores OK as the Enter-key button after each selection change.
		this.AcceptButton=this.ok;
	}
	private void HandleCancelClick (object sender,EventArgs e)
	{
		base.Close();
	}
}}
