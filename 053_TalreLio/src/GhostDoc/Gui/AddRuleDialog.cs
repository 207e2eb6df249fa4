/*
 * Shows the rule types that a RuleMetaInfoManager offers for a category as a flat list in a tree
 * view, and on OK creates an instance of the chosen type. The caller sets MetaInfo and Category
 * and calls ReportExistingRule before showing the dialog. OnLoad then calls Populate, which greys
 * out single-instance types already reported and leaves their nodes without a Tag. OnClosing turns
 * OK into Cancel when the selection has no Tag; otherwise it activates the type and exposes the
 * result through Rule. Icons are cached in the image list by name, and their disabled copies use a
 * prefixed key.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;

using Sentinels;
using TalreLio.GhostDoc.MetaInfo;
using TalreLio.Util.Resources;
using TalreLio.Core.Utils;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Represents a dialog for adding a rule.
	/// </summary>
	public sealed class AddRuleDialog :
		EmptySecondaryDialogTemplate
	{
		// constants
			private const int	ImageIndexDefault	=	0;
			/// <summary>
			/// Index 1 holds the greyed copy of the default icon that the constructor adds right
			/// after index 0, so both constants depend on that order.
			/// </summary>
			private const int	ImageIndexDisabled	=	1;	
		// constants
		// fields
			private RuleMetaInfoManager			c_ruleMetaInfo;			
			private RuleCategory				c_category;
			private Rule						c_rule		= null;
			private Button						c_btnCancel;
			private Label						c_lblCancelDivider;			
			private Button						c_btnOK;
			private ImageList					c_imlImages;
			private TreeView					c_tvwRules;
			private System.ComponentModel.IContainer components;
			/// <summary>
			/// Time of the load or of a blocked collapse; a double-click less than half a second
			/// later is ignored.
			/// </summary>
			private DateTime					m_lastDoubleClick		= DateTime.Now;
			/// <summary>
			/// Maps an icon name, or "Disabled_" plus the name, to its index in c_imlImages so that
			/// each image is added only once.
			/// </summary>
			private HybridDictionary			m_imageIndices			= new HybridDictionary();
			/// <summary>
			/// Rule types reported as already present, stored with the type as both key and value.
			/// </summary>
			private HybridDictionary			m_reportedRuleTypes		= new HybridDictionary();
		// fields

		// Constructors 
		/// <summary>
		/// Creates a new instance of the <see cref="AddRuleDialog"/> class.
		/// </summary>
		public AddRuleDialog()
		{
			this.InitializeComponent();

			c_lblCancelDivider.BackColor	=	BackColor;
			c_imlImages.Images.Add(AppIconResource.Rule, Color.White);
			// The default icon goes to index 0 and its greyed copy to index 1, matching
			// ImageIndexDefault and ImageIndexDisabled.
			c_imlImages.Images.Add(ConvertToDisabled((Bitmap) c_imlImages.Images[0]), Color.White);
			ConnectToHelp("GhostDoc.chm", "Html\\Reference\\GUI\\addRuleDialog.htm");
			InitResources();
		}
		
		// Constructors

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddRuleDialog));
			this.c_btnCancel = new System.Windows.Forms.Button();
			this.c_lblCancelDivider = new System.Windows.Forms.Label();
			this.c_btnOK = new System.Windows.Forms.Button();
			this.c_imlImages = new System.Windows.Forms.ImageList(this.components);
			this.c_tvwRules = new System.Windows.Forms.TreeView();
			this.ButtonPanel.SuspendLayout();
			this.WorkspacePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.c_btnOK,
            this.c_lblCancelDivider,
            this.c_btnCancel});
			this.ButtonPanel.DockPadding.Top = 6;
			this.ButtonPanel.Name = "ButtonPanel";
			this.ButtonPanel.Size = new System.Drawing.Size(300, 29);
			this.ButtonPanel.Controls.SetChildIndex(this.c_btnOK, 0);
			this.ButtonPanel.Controls.SetChildIndex(this.c_lblCancelDivider, 0);
			this.ButtonPanel.Controls.SetChildIndex(this.c_btnCancel, 0);
			// 
			// WorkspacePanel
			// 
			this.WorkspacePanel.Controls.Add(this.c_tvwRules);
			this.WorkspacePanel.Name = "WorkspacePanel";
			this.WorkspacePanel.Size = new System.Drawing.Size(300, 227);
			// 
			// c_btnCancel
			// 
			this.c_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.c_btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnCancel.Location = new System.Drawing.Point(144, 6);
			this.c_btnCancel.Name = "c_btnCancel";
			this.c_btnCancel.TabIndex = 3;
			this.c_btnCancel.Text = "Cancel";
			// 
			// c_lblCancelDivider
			// 
			this.c_lblCancelDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
			this.c_lblCancelDivider.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_lblCancelDivider.Location = new System.Drawing.Point(140, 6);
			this.c_lblCancelDivider.Name = "c_lblCancelDivider";
			this.c_lblCancelDivider.Size = new System.Drawing.Size(4, 23);
			this.c_lblCancelDivider.TabIndex = 4;
			// 
			// c_btnOK
			// 
			this.c_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.c_btnOK.Dock = System.Windows.Forms.DockStyle.Right;
			this.c_btnOK.Location = new System.Drawing.Point(65, 6);
			this.c_btnOK.Name = "c_btnOK";
			this.c_btnOK.TabIndex = 5;
			this.c_btnOK.Text = "OK";
			// 
			// c_imlImages
			// 
			this.c_imlImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.c_imlImages.ImageSize = new System.Drawing.Size(16, 16);
			this.c_imlImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// c_tvwRules
			// 
			this.c_tvwRules.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c_tvwRules.ImageList = this.c_imlImages;
			this.c_tvwRules.Location = new System.Drawing.Point(0, 0);
			this.c_tvwRules.Name = "c_tvwRules";
			this.c_tvwRules.ShowLines = false;
			this.c_tvwRules.ShowPlusMinus = false;
			this.c_tvwRules.ShowRootLines = false;
			this.c_tvwRules.Size = new System.Drawing.Size(300, 227);
			this.c_tvwRules.TabIndex = 1;
			this.c_tvwRules.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnRuleCollapse);
			this.c_tvwRules.DoubleClick += new System.EventHandler(this.OnDoubleClick);
			// 
			// AddRuleDialog
			// 
			this.CancelButton = this.c_btnCancel;			
			this.ClientSize = new System.Drawing.Size(312, 268);
			this.DoubleBuffered = false;
			this.DockPadding.All = 6;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(280, 100);
			this.Name = "AddRuleDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Rule";			
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ButtonPanel.ResumeLayout(false);
			this.WorkspacePanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		protected override void Dispose(
			bool disposing )
		{
			// components owns the image list, so disposing it releases the images too.
			if (disposing && components != null)
				components.Dispose();

			base.Dispose( disposing );
		}

		/// <summary>
		/// Gets the selected <see cref="Rule"/>.
		/// </summary>
		/// <value>The selected rule, or null</value>
		public Rule Rule
		{ 
			get { return c_rule; }
		}

		/// <summary>
		/// Gets or sets a reference to <see cref="RuleMetaInfoManager"/>.
		/// </summary>
		public RuleMetaInfoManager MetaInfo
		{ 
			get { return c_ruleMetaInfo; }
			set { c_ruleMetaInfo = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="RuleCategory"/>.
		/// </summary>
		/// <remarks>
		/// If the category is set, only rules that could be added to the
		/// category are displayed in the view; otherwise all rule types are
		/// displayed.
		/// </remarks>
		public RuleCategory Category
		{ 
			get { return c_category; }
			set { c_category = value; }
		}

		/// <summary>
		/// Used to indicate that an instance of the rule's type is already
		/// present in the ruleset.
		/// </summary>
		/// <param name="rule">
		/// An instance of a type which is already present in the ruleset. Rule
		/// types that allow a single instance are shown disabled.
		/// </param>
		public void ReportExistingRule( Rule rule )	
		{
			// Only the type is recorded, so reporting a second instance of the same type changes
			// nothing.
			Type ruleType = rule.GetType();
			if (!m_reportedRuleTypes.Contains(ruleType))
				m_reportedRuleTypes.Add(ruleType, ruleType);
		}

		protected override void OnLoad( EventArgs e )
		{			
			base.OnLoad( e );

			// add available rules to treeview
				Populate();
			// add available rules to treeview
			
			// select first enabled node in rules treeview
				int i = 0;
				while (i < c_tvwRules.Nodes.Count)
				{
					// Disabled nodes are recognised only by their GrayText colour; if every node
					// is disabled, nothing is selected.
					if (c_tvwRules.Nodes[i].ForeColor != SystemColors.GrayText)
					{
						c_tvwRules.SelectedNode = c_tvwRules.Nodes[i];
						break;
					}

					i++;
				}
			// select first enabled node in rules treeview

			// reset selection and help button tab order
				c_rule					= null;
				// Places the help button right after Cancel in the tab order.
				SetHelpButtonTabIndex(c_btnCancel.TabIndex + 1);

				// Restarts the half-second window so that a double-click right after the dialog
				// opens does not close it.
				m_lastDoubleClick		= DateTime.Now;
			// reset selection and help button tab order

			this.c_tvwRules.Focus();
		}

		protected override void OnClosing( System.ComponentModel.CancelEventArgs e )
		{			
			base.OnClosing( e );

			if (e.Cancel)
			{
				return;
			}

			if (DialogResult == DialogResult.OK)
			{
				// OK with nothing selected is turned into Cancel, so Rule stays null.
				if( c_tvwRules.SelectedNode == null)
					DialogResult		=	DialogResult.Cancel;
				else
				{
					RuleMetaInfo metaInfo	=
						c_tvwRules.SelectedNode.Tag as RuleMetaInfo;

					// Disabled nodes carry no Tag, so choosing one also cancels. CreateInstance
					// needs a public parameterless constructor, and the as-cast yields null if the
					// type is not a Rule.
					if (metaInfo == null)
						DialogResult		=	DialogResult.Cancel;
					else
						c_rule					=
							Activator.CreateInstance( metaInfo.RuleType ) as
							Rule;

				}
			}
		}

		private void OnRuleCollapse(object sender, TreeViewCancelEventArgs e)
		{
			// A collapse on a disabled node is cancelled and the timestamp is reset, so a
			// DoubleClick arriving within half a second is ignored and does not close the dialog.
			if (e.Node.ForeColor == SystemColors.GrayText)
			{
				e.Cancel = true;
				m_lastDoubleClick = DateTime.Now;				
			}
		}

		private void OnDoubleClick(object sender, EventArgs e)
		{
			TimeSpan clickDiff =	DateTime.Now - m_lastDoubleClick;
			// For example, a double-click 0.3 seconds after load returns here without closing.
			if (clickDiff.TotalSeconds < 0.5)				
				return;

			if (c_tvwRules.SelectedNode != null)
			{
				// Setting DialogResult closes the modal dialog, and OnClosing then decides whether
				// a rule is created.
				DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// Converts the specified colored image to a disabled image.
		/// </summary>
		/// <param name="source">The source image.</param>
		/// <returns>A disabled version of the colored <paramref name="source"/>
		/// image.</returns>
		public Bitmap ConvertToDisabled(
			Bitmap source )
		{
			Bitmap target = new Bitmap(source.Width, source.Height, PixelFormat.Format24bppRgb);
			
			for( int y = 0; y < target.Height; y++ ) 
			{
				for( int x = 0; x < target.Width; x++ ) 
				{
					Color currColor = source.GetPixel(x, y);
					
					// Fully transparent source pixels are written as Color.Transparent rather than
					// grey.
					if( currColor.A == 0 )
						target.SetPixel(x, y, Color.Transparent);
					else
					{
						// The weighted sum is divided by 3 and offset by 170, which keeps the gray
						// value between 170 and 255. White gives 255 / 3 + 170 = 255, and black
						// gives 0 + 170 = 170.
						int	gray = (int) (((currColor.R * 0.3) + (currColor.G * 0.59) + (currColor.B * .11)) / 3) + 170;
						target.SetPixel(x, y, Color.FromArgb(gray, gray, gray));
					}
				}
			}
			
			return target;			
		}

		// private methods 
			private void Populate()
			{
				c_tvwRules.Nodes.Clear();

				RuleMetaInfoCollection rules   =
					c_ruleMetaInfo.GetMetaInfoCollection(c_category);
				
				TreeNode ruleNode;
				int		 imageIndex;
				foreach (RuleMetaInfo metaInfo in rules)
				{
					// A type is greyed out only if it was reported and allows a single instance;
					// types allowing several instances stay enabled.
					if (m_reportedRuleTypes.Contains(metaInfo.RuleType) &&
						metaInfo.Multiplicity == Multiplicity.Single)
					{
						imageIndex			=	GetDisabledImageIndex(metaInfo);
						ruleNode			=	new TreeNode(
							metaInfo.Name, imageIndex, imageIndex);
						ruleNode.ForeColor	=	SystemColors.GrayText;
					}
					else
					{
						imageIndex		=	GetImageIndex(metaInfo);
						ruleNode		=	new TreeNode(
							metaInfo.Name, imageIndex, imageIndex);

						// Only enabled nodes get a Tag, and OnClosing relies on this to reject
						// disabled selections.
						ruleNode.Tag	=	metaInfo;
					}

					c_tvwRules.Nodes.Add(ruleNode);						
				}
			}

			private int GetImageIndex(RuleMetaInfo metaInfo)
			{
				if (metaInfo.Icon == null)
					return ImageIndexDefault;

				// The HybridDictionary indexer returns null for a missing key, which marks an icon
				// that is not yet loaded.
				object index = m_imageIndices[metaInfo.Icon];
				if (index != null)
				{
					return (int) index;
				}

				// The icon is read from the resources of the assembly that defines the rule type.
				// It is appended to the list, so its index equals the count taken before adding
				// it.
				Image				image		=
					EmbeddedResources.GetImage(
					Assembly.GetAssembly(metaInfo.RuleType),
					metaInfo.Icon);

				int count	=	c_imlImages.Images.Count;
				c_imlImages.Images.Add(image);
				m_imageIndices.Add(metaInfo.Icon, count);
				return count;
			}
			
			private int GetDisabledImageIndex(RuleMetaInfo metaInfo)
			{
				if (metaInfo.Icon == null)
					return ImageIndexDisabled;

				// The prefix keeps disabled entries separate from colour entries in the same
				// cache.
				string iconName = "Disabled_" + metaInfo.Icon;
				object index	= m_imageIndices[iconName];
				if (index != null)
				{
					return (int) index;
				}

				// GetImageIndex loads the colour icon first if needed, so a new disabled icon can
				// add two images to the list.
				Image	image	=
					ConvertToDisabled(
					(Bitmap) c_imlImages.Images[GetImageIndex(metaInfo)]);

				int count	=	c_imlImages.Images.Count;
				c_imlImages.Images.Add(image);
				m_imageIndices.Add(iconName, count);
				return count;
			}
		// private methods
		
		private void InitResources()
		{
			// support high resolution screen
			this.c_tvwRules.ItemHeight = TalreLio.Core.Utils.ControlScale.DPI(16);
			// The field is reassigned to the returned list and the tree view is pointed at it
			// again; images added later by Populate go into that list.
			this.c_imlImages = TalreLio.Core.Utils.ControlScale.ResizeImageList(this.c_imlImages, 16);
			this.c_tvwRules.ImageList = this.c_imlImages;
		}
	}
}
