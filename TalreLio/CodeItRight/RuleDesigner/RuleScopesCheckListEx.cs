/*
 * Holds a RuleScopes value and shows it as check boxes whose Tag strings name enum members.
 * Setting Value or calling SynchronizeValueWithControls writes the value into the boxes. Clicks on
 * the boxes run the linking handlers, which share the ignoreEvents flag so that boxes changed in
 * code do not trigger further handling. OK rebuilds the value from the boxes, raises ValueChanged
 * and closes the ParentContainer popup. Cancel only closes the popup. Neither button does anything
 * until ParentContainer is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win.Misc;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Gui;

namespace TalreLio.CodeItRight.RuleDesigner
{
	/// <summary>
	/// Popup checklist that keeps a RuleScopes flags value in step with one check box per modifier
	/// and links Any, Const, Literal and Static.
	/// </summary>
	public sealed class RuleScopesCheckListEx : FramedViewControl
	{
		#region engine services

		/// <summary>
		/// Raised only from the OK click, after ruleScope has been rebuilt and before the popup
		/// closes.
		/// </summary>
		public event EventHandler ValueChanged;
		
		/// <summary>
		/// The popup host that OK and Cancel close; while it is null, both buttons are inert.
		/// </summary>
		public UltraPopupControlContainer ParentContainer
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}
		
		/// <summary>
		/// Only check boxes are disabled; the OK and Cancel buttons are UltraButtons, so they stay
		/// enabled, and the Value setter still updates the boxes.
		/// </summary>
		public bool ReadOnly 
		{
			get
			{
				return readOnly;
			}
			set
			{
				if(readOnly != value)
				{
					// Repaints are held back while every check box is enabled or disabled in one
					// pass.
					this.SuspendLayout();

					readOnly = value;
					for(int i = 0; i < MainPanel.Controls.Count; ++i)
					{
						CheckBox	checkBox = MainPanel.Controls[i] as CheckBox;
						if(checkBox != null)
						{
							checkBox.Enabled = !value;
						}
					}
					
					this.ResumeLayout(false);
				}
			}
		}
		
		/// <summary>
		/// Reads the Any box directly, so it reflects ticks the user has not yet confirmed with OK.
		/// </summary>
		public bool CheckedAll
		{
			get
			{
				return AllCheckBox.Checked;
			}
		}

		/// <summary>
		/// Returns the stored value, which changes only through this setter, UpdateValue or OK, not
		/// while boxes are merely ticked.
		/// </summary>
		public RuleScopes Value 
		{
			get
			{
				return ruleScope;
			}
			set
			{
				ruleScope = value;
				// The setter only pushes the value into the boxes and does not raise ValueChanged.
				SynchronizeValueWithControls();
			}
		}

		#endregion engine services

		#region consts

		/// <summary>
		/// Grid positions in pixels: columns are 104 apart (10, 114, 218, 322) and rows are 24
		/// apart (7 to 103).
		/// </summary>
		private const int	leftColumn 			= 10;
		private const int	rightColumn 		= 114;
		private const int	thirdColumn 		= 218;
		private const int	fourthColumn 		= 322;
		private const int	checkBoxesWidth 	= 99;
		private const int	firstRow 			= 7;
		private const int	secondRow 			= 31;
		private const int	thirdRow 			= 55;
		private const int	fourthRow 			= 79;
		private const int	fifthRow 			= 103;
		
		#endregion consts
		
		#region initialization
		#region fields
		private CheckBox			AbstractCheckBox;
		private CheckBox			ConstCheckBox;
		private CheckBox			ExternCheckBox;
		private CheckBox			InternalCheckBox;
		private CheckBox			LiteralCheckBox;
		private CheckBox			OverrideCheckBox;
		private CheckBox			PrivateCheckBox;
		private CheckBox			ProtectedCheckBox;
		private CheckBox			PublicCheckBox;
		private CheckBox			ReadonlyCheckBox;
		private CheckBox			SealedCheckBox;
		private CheckBox			StaticCheckBox;
		private CheckBox			UnsafeCheckBox;
		private CheckBox			VirtualCheckBox;
		private CheckBox			VolatileCheckBox;
		private CheckBox			WriteonlyCheckBox;
		private CheckBox			WithEventsCheckBox;
		private CheckBox			AllCheckBox;
		private UltraButton			OkButton;
		private UltraButton			CncelButton;
		private Panel				MainPanel;
		/// <summary>
		/// The stored value that the boxes are synchronized from and rebuilt into.
		/// </summary>
		private RuleScopes			ruleScope;
		private bool				readOnly;
		/// <summary>
		/// Re-entrancy guard shared by SynchronizeValueWithControls and the three CheckedChanged
		/// handlers.
		/// </summary>
		private bool				ignoreEvents;
		private UltraPopupControlContainer	parent;

		private System.ComponentModel.Container components = null;

		#endregion fields
		#region constructor

		public RuleScopesCheckListEx()
		{
			InitializeComponent();
		}
		
		#endregion constructor
		#region destructor

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion destructor
		#region initialization method

		/// <summary>
		/// A new modifier box needs a Tag naming a RuleScopes member and must be added to MainPanel
		/// so the synchronizing loops see it. It also must be added to the Any expression and the
		/// Any handler to take part in linking.
		/// </summary>
		private void InitializeComponent()
		{
			this.AbstractCheckBox = new CheckBox();
			this.ConstCheckBox = new CheckBox();
			this.ExternCheckBox = new CheckBox();
			this.InternalCheckBox = new CheckBox();
			this.LiteralCheckBox = new CheckBox();
			this.OverrideCheckBox = new CheckBox();
			this.PrivateCheckBox = new CheckBox();
			this.ProtectedCheckBox = new CheckBox();
			this.PublicCheckBox = new CheckBox();
			this.ReadonlyCheckBox = new CheckBox();
			this.SealedCheckBox = new CheckBox();
			this.StaticCheckBox = new CheckBox();
			this.UnsafeCheckBox = new CheckBox();
			this.VirtualCheckBox = new CheckBox();
			this.VolatileCheckBox = new CheckBox();
			this.WriteonlyCheckBox = new CheckBox();
			this.WithEventsCheckBox = new CheckBox();
			this.AllCheckBox = new CheckBox();
			this.OkButton = new UltraButton();
			this.CncelButton = new UltraButton();
			this.MainPanel = new Panel();
			this.SuspendLayout();
			// 
			// AbstractCheckBox
			//
			this.AbstractCheckBox.AutoSize = true;
			this.AbstractCheckBox.Location = new Point(leftColumn, secondRow);
			this.AbstractCheckBox.Name = "AbstractCheckBox";
			this.AbstractCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.AbstractCheckBox.TabIndex = 2;
			this.AbstractCheckBox.Tag = "Abstract";
			this.AbstractCheckBox.Text = "Abstract";
			this.AbstractCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// ConstCheckBox
			// 
			this.ConstCheckBox.AutoSize = true;
			this.ConstCheckBox.Location = new Point(leftColumn, thirdRow);
			this.ConstCheckBox.Name = "ConstCheckBox";
			this.ConstCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.ConstCheckBox.TabIndex = 2;
			this.ConstCheckBox.Tag = "Const";
			this.ConstCheckBox.Text = "Const";
			this.ConstCheckBox.CheckedChanged += new EventHandler(this.res60ScopeConstCheckBox_Changed);
			// 
			// ExternCheckBox
			// 
			this.ExternCheckBox.AutoSize = true;
			this.ExternCheckBox.Location = new Point(leftColumn, fourthRow);
			this.ExternCheckBox.Name = "ExternCheckBox";
			this.ExternCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.ExternCheckBox.TabIndex = 4;
			this.ExternCheckBox.Tag = "Extern";
			this.ExternCheckBox.Text = "Extern";
			this.ExternCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// InternalCheckBox
			// 
			this.InternalCheckBox.AutoSize = true;
			this.InternalCheckBox.Location = new Point(leftColumn, fifthRow);
			this.InternalCheckBox.Name = "InternalCheckBox";
			this.InternalCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.InternalCheckBox.TabIndex = 5;
			this.InternalCheckBox.Tag = "Internal";
			this.InternalCheckBox.Text = "Internal";
			this.InternalCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// LiteralCheckBox
			// 
			this.LiteralCheckBox.AutoSize = true;
			this.LiteralCheckBox.Location = new Point(rightColumn, firstRow);
			this.LiteralCheckBox.Name = "LiteralCheckBox";
			this.LiteralCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.LiteralCheckBox.TabIndex = 6;
			this.LiteralCheckBox.Tag = "Literal";
			this.LiteralCheckBox.Text = "Literal";
			this.LiteralCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// OverrideCheckBox
			// 
			this.OverrideCheckBox.AutoSize = true;
			this.OverrideCheckBox.Location = new Point(rightColumn, secondRow);
			this.OverrideCheckBox.Name = "OverrideCheckBox";
			this.OverrideCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.OverrideCheckBox.TabIndex = 7;
			this.OverrideCheckBox.Tag = "Override";
			this.OverrideCheckBox.Text = "Override";
			this.OverrideCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// PrivateCheckBox
			// 
			this.PrivateCheckBox.AutoSize = true;
			this.PrivateCheckBox.Location = new Point(rightColumn, thirdRow);
			this.PrivateCheckBox.Name = "PrivateCheckBox";
			this.PrivateCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.PrivateCheckBox.TabIndex = 8;
			this.PrivateCheckBox.Tag = "Private";
			this.PrivateCheckBox.Text = "Private";
			this.PrivateCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// ProtectedCheckBox
			// 
			this.ProtectedCheckBox.AutoSize = true;
			this.ProtectedCheckBox.Location = new Point(rightColumn, fourthRow);
			this.ProtectedCheckBox.Name = "ProtectedCheckBox";
			this.ProtectedCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.ProtectedCheckBox.TabIndex = 9;
			this.ProtectedCheckBox.Tag = "Protected";
			this.ProtectedCheckBox.Text = "Protected";
			this.ProtectedCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// PublicCheckBox
			// 
			this.PublicCheckBox.AutoSize = true;
			this.PublicCheckBox.Location = new Point(rightColumn, fifthRow);
			this.PublicCheckBox.Name = "PublicCheckBox";
			this.PublicCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.PublicCheckBox.TabIndex = 10;
			this.PublicCheckBox.Tag = "Public";
			this.PublicCheckBox.Text = "Public";
			this.PublicCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// ReadonlyCheckBox
			// 
			this.ReadonlyCheckBox.AutoSize = true;
			this.ReadonlyCheckBox.Location = new Point(thirdColumn, firstRow);
			this.ReadonlyCheckBox.Name = "ReadonlyCheckBox";
			this.ReadonlyCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.ReadonlyCheckBox.TabIndex = 11;
			this.ReadonlyCheckBox.Tag = "Readonly";
			this.ReadonlyCheckBox.Text = "Readonly";
			this.ReadonlyCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// SealedCheckBox
			// 
			this.SealedCheckBox.AutoSize = true;
			this.SealedCheckBox.Location = new Point(thirdColumn, secondRow);
			this.SealedCheckBox.Name = "SealedCheckBox";
			this.SealedCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.SealedCheckBox.TabIndex = 12;
			this.SealedCheckBox.Tag = "Sealed";
			this.SealedCheckBox.Text = "Sealed";
			this.SealedCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// StaticCheckBox
			// 
			this.StaticCheckBox.AutoSize = true;
			this.StaticCheckBox.Location = new Point(thirdColumn, thirdRow);
			this.StaticCheckBox.Name = "StaticCheckBox";
			this.StaticCheckBox.Size = new Size(70, 20);
			this.StaticCheckBox.TabIndex = 14;
			this.StaticCheckBox.Tag = "Static";
			this.StaticCheckBox.Text = "Static";
			this.StaticCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// UnsafeCheckBox
			// 
			this.UnsafeCheckBox.AutoSize = true;
			this.UnsafeCheckBox.Location = new Point(thirdColumn, fourthRow);
			this.UnsafeCheckBox.Name = "UnsafeCheckBox";
			this.UnsafeCheckBox.Size = new Size(96, 20);
			this.UnsafeCheckBox.TabIndex = 15;
			this.UnsafeCheckBox.Tag = "Unsafe";
			this.UnsafeCheckBox.Text = "Unsafe";
			this.UnsafeCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// WithEventsCheckBox
			// 
			this.WithEventsCheckBox.AutoSize = true;
			this.WithEventsCheckBox.Location = new Point(fourthColumn, secondRow);
			this.WithEventsCheckBox.Name = "WithEventsCheckBox";
			this.WithEventsCheckBox.Size = new Size(96, 20);
			this.WithEventsCheckBox.TabIndex = 18;
			this.WithEventsCheckBox.Tag = "WithEvents";
			this.WithEventsCheckBox.Text = "WithEvents";
			this.WithEventsCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// WriteonlyCheckBox
			// 
			this.WriteonlyCheckBox.AutoSize = true;
			this.WriteonlyCheckBox.Location = new Point(fourthColumn, thirdRow);
			this.WriteonlyCheckBox.Name = "WriteonlyCheckBox";
			this.WriteonlyCheckBox.Size = new Size(96, 20);
			this.WriteonlyCheckBox.TabIndex = 19;
			this.WriteonlyCheckBox.Tag = "WriteOnly";
			this.WriteonlyCheckBox.Text = "WriteOnly";
			this.WriteonlyCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// VirtualCheckBox
			// 
			this.VirtualCheckBox.AutoSize = true;
			this.VirtualCheckBox.Location = new Point(thirdColumn, fifthRow);
			this.VirtualCheckBox.Name = "VirtualCheckBox";
			this.VirtualCheckBox.Size = new Size(96, 20);
			this.VirtualCheckBox.TabIndex = 16;
			this.VirtualCheckBox.Tag = "Virtual";
			this.VirtualCheckBox.Text = "Virtual";
			this.VirtualCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// VolatileCheckBox
			// 
			this.VolatileCheckBox.AutoSize = true;
			this.VolatileCheckBox.Location = new Point(fourthColumn, firstRow);
			this.VolatileCheckBox.Name = "VolatileCheckBox";
			this.VolatileCheckBox.Size = new Size(96, 20);
			this.VolatileCheckBox.TabIndex = 17;
			this.VolatileCheckBox.Tag = "Volatile";
			this.VolatileCheckBox.Text = "Volatile";
			this.VolatileCheckBox.CheckedChanged += new EventHandler(this.null_CheckedChanged);
			// 
			// AllCheckBox
			// 
			this.AllCheckBox.AutoSize = true;
			this.AllCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			this.AllCheckBox.Location = new Point(leftColumn, firstRow);
			this.AllCheckBox.Name = "AllCheckBox";
			this.AllCheckBox.Size = new Size(checkBoxesWidth, 20);
			this.AllCheckBox.TabIndex = 1;
			this.AllCheckBox.Tag = "Any";
			this.AllCheckBox.Text = "Any";
			this.AllCheckBox.CheckedChanged += new EventHandler(this.res60ScopeNonConstCheckBox_Changed);
			// 
			// OkButton
			// 
			this.OkButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			this.OkButton.BackColor = SystemColors.Control;
			this.OkButton.Location = new Point(265, 128);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new Size(72, 25);
			this.OkButton.TabIndex = 21;
			this.OkButton.Text = "OK";
			this.OkButton.Click += new EventHandler(this.OkButton_Click);
			// 
			// CncelButton
			// 
			this.CncelButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			this.CncelButton.BackColor = SystemColors.Control;
			this.CncelButton.Location = new Point(342, 128);
			this.CncelButton.Name = "CncelButton";
			this.CncelButton.Size = new Size(72, 25);
			this.CncelButton.TabIndex = 22;
			this.CncelButton.Text = "Cancel";
			this.CncelButton.Click += new EventHandler(this.CancelButton_Click);
			//
			// MainPanel
			//
			this.MainPanel.AutoSize = true;
			this.MainPanel.AutoScroll = false;
			this.MainPanel.Controls.Add(AllCheckBox);
			this.MainPanel.Controls.Add(AbstractCheckBox);
			this.MainPanel.Controls.Add(ConstCheckBox);
			this.MainPanel.Controls.Add(ExternCheckBox);
			this.MainPanel.Controls.Add(InternalCheckBox);
			this.MainPanel.Controls.Add(LiteralCheckBox);
			this.MainPanel.Controls.Add(OverrideCheckBox);
			this.MainPanel.Controls.Add(PrivateCheckBox);
			this.MainPanel.Controls.Add(ProtectedCheckBox);
			this.MainPanel.Controls.Add(PublicCheckBox);
			this.MainPanel.Controls.Add(ReadonlyCheckBox);
			this.MainPanel.Controls.Add(SealedCheckBox);
			this.MainPanel.Controls.Add(StaticCheckBox);
			this.MainPanel.Controls.Add(UnsafeCheckBox);
			this.MainPanel.Controls.Add(WithEventsCheckBox);
			this.MainPanel.Controls.Add(WriteonlyCheckBox);
			this.MainPanel.Controls.Add(VirtualCheckBox);
			this.MainPanel.Controls.Add(VolatileCheckBox);
			this.MainPanel.Controls.Add(OkButton);
			this.MainPanel.Controls.Add(CncelButton);
			this.MainPanel.Name = "MainPanel";
			this.MainPanel.Size = new Size(394, 126);
			this.MainPanel.Location = new Point(1, 1);
			// 
			// RuleScopesCheckList
			//
			this.AutoSize = true;
			this.AutoScroll = false;
			this.Controls.Add(MainPanel);
			this.Name = "RuleScopesCheckList";
			this.BackColor = SystemColors.Window;
			this.Size = new Size(430, 137);
			this.Layout += new LayoutEventHandler(this.SizeChanged);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Hooked to the Layout event, so the control's size follows the auto-sized panel whenever
		/// layout runs.
		/// </summary>
		private void SizeChanged(Object sender, LayoutEventArgs e)
		{
			// The panel sits at (1, 1), so one extra pixel on each side frames it; a 394 by 126
			// panel gives a 396 by 128 control.
			this.Size = new Size(MainPanel.Width + 2, MainPanel.Height + 2);
		}

		#endregion initialization method
		#endregion initialization

		#region synchronization
		#region public synchronization api

		/// <summary>
		/// Call this after changing the value by any route other than the Value setter; it reads
		/// ruleScope and writes every check box in MainPanel.
		/// </summary>
		public void SynchronizeValueWithControls()
		{
			this.SuspendLayout();
			// The boxes show the value as it is: their linking handlers wait until it is set.
			ignoreEvents = true;
			
			for(int i = 0; i < MainPanel.Controls.Count; ++i)
			{
				CheckBox	checkBox = MainPanel.Controls[i] as CheckBox;
				if(checkBox != null)
				{
					// Each box's Tag must name a RuleScopes member, matched case-insensitively, or
					// Enum.Parse throws; this includes "Any" on the All box.
					RuleScopes	val = (RuleScopes)Enum.Parse(typeof(RuleScopes), checkBox.Tag as string, true);
					// A box is ticked only when every bit of its member is set in the value, so a
					// member spanning several bits stays clear while any one of them is missing.
					if((ruleScope & val) == val)
					{
						checkBox.Checked = true;
					}
					else
					{
						checkBox.Checked = false;
					}
				}
			}
			
			ignoreEvents = false;
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Stores the boxes' state in ruleScope without raising ValueChanged. For example, with Any
		/// clear and only Public and Static ticked, the result is Public | Static. A ticked Const
		/// box also ORs in Const's own bits.
		/// </summary>
		public void UpdateValue()
		{
			if(AllCheckBox.Checked)
			{
				// A ticked Any box short-circuits to RuleScopes.All without reading the other
				// boxes.
				ruleScope = RuleScopes.All;
				return;
			}
					
			else
			{
				// Starting from zero means that when no box is ticked the result is the empty
				// value.
				ruleScope = 0;
				for(int i = 0; i < MainPanel.Controls.Count; ++i)
				{
					Control		curCtrl = MainPanel.Controls[i];
					CheckBox	checkBox = curCtrl as CheckBox;
					if(checkBox != null)
					{
						RuleScopes	val = (RuleScopes)Enum.Parse(typeof(RuleScopes), checkBox.Tag as string, true);
						if(checkBox.Checked)
						{
							ruleScope |= val;
						}
					}
				}
			}
		}
		
		#endregion public synchronization api
		#region non public synchronization methods

		private void OkButton_Click(	object					sender,
										System.EventArgs		e)
		{
			// Without a parent popup, OK neither stores the value nor raises ValueChanged.
			if(parent != null)
			{
				// OK rebuilds the value from the boxes itself rather than through UpdateValue; the
				// Any box's own tag value is ORed in like any other ticked box.
				this.ruleScope = 0;
				for(int i = 0; i < MainPanel.Controls.Count; ++i)
				{
					Control		curCtrl = MainPanel.Controls[i];
					CheckBox	checkBox = curCtrl as CheckBox;
					if(checkBox != null)
					{
						RuleScopes	val = (RuleScopes)Enum.Parse(typeof(RuleScopes), checkBox.Tag as string, true);
						if(checkBox.Checked)
						{
							ruleScope |= val;
						}
					}
				}

				OnValueChanged();
				
				parent.Close();
			}
		}

		/// <summary>
		/// The stored value stays as it was, but the boxes keep the user's edits until Value is set
		/// again or SynchronizeValueWithControls runs.
		/// </summary>
		private void CancelButton_Click(	object					sender,
											System.EventArgs		e)
		{
			if(parent != null)
			{
				parent.Close();
			}
		}

		/// <summary>
		/// Skips raising when there are no subscribers.
		/// </summary>
		private void OnValueChanged()
		{
			if(ValueChanged != null)
			{
				ValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Shared handler for the single-modifier boxes. For example, unticking Public clears Any,
		/// and ticking the last missing box ticks Any.
		/// </summary>
		private void null_CheckedChanged(	object				sender,
											System.EventArgs		e)
		{
			if(!ignoreEvents)
			{
				SuspendLayout();
				// Set before the linked boxes are changed so their CheckedChanged handlers return
				// at once instead of re-entering; cleared again before ResumeLayout.
				ignoreEvents = true;
				
				CheckBox cb = AllCheckBox;
				// Any is ticked exactly when every single-modifier box except Const is ticked.
				cb.Checked = AbstractCheckBox.Checked
					&& ExternCheckBox.Checked && InternalCheckBox.Checked && LiteralCheckBox.Checked 
					&& OverrideCheckBox.Checked && PrivateCheckBox.Checked && ProtectedCheckBox.Checked 
					&& PublicCheckBox.Checked && ReadonlyCheckBox.Checked && SealedCheckBox.Checked 
					&& StaticCheckBox.Checked && UnsafeCheckBox.Checked && VirtualCheckBox.Checked 
					&& VolatileCheckBox.Checked && WithEventsCheckBox.Checked 
					&& WriteonlyCheckBox.Checked;
				
				CheckBox	conOrLit = ConstCheckBox;
				// Const mirrors Literal and Static together, for example Literal ticked with
				// Static clear leaves Const clear.
				conOrLit.Checked = LiteralCheckBox.Checked && StaticCheckBox.Checked;
			
				ignoreEvents = false;
				ResumeLayout(false);
			}
		}

		/// <summary>
		/// Handler for the Any box: copies its state to all sixteen single-modifier boxes, so
		/// unticking Any clears every box, and Const is then cleared through Literal and Static.
		/// </summary>
		private void res60ScopeNonConstCheckBox_Changed(	object				sender,
															System.EventArgs	e)
		{
			if(!ignoreEvents)
			{
				SuspendLayout();
				ignoreEvents = true;
			
				// Writes go in while ignoreEvents is true, so none of these assignments re-enters
				// null_CheckedChanged.
				AbstractCheckBox.Checked = AllCheckBox.Checked;
				ExternCheckBox.Checked = AllCheckBox.Checked;
				InternalCheckBox.Checked = AllCheckBox.Checked;
				LiteralCheckBox.Checked = AllCheckBox.Checked;
				OverrideCheckBox.Checked = AllCheckBox.Checked;
				PrivateCheckBox.Checked = AllCheckBox.Checked;
				ProtectedCheckBox.Checked = AllCheckBox.Checked;
				PublicCheckBox.Checked = AllCheckBox.Checked;
				ReadonlyCheckBox.Checked = AllCheckBox.Checked;
				SealedCheckBox.Checked = AllCheckBox.Checked;
				StaticCheckBox.Checked = AllCheckBox.Checked;
				UnsafeCheckBox.Checked = AllCheckBox.Checked;
				VirtualCheckBox.Checked = AllCheckBox.Checked;
				VolatileCheckBox.Checked = AllCheckBox.Checked;
				WithEventsCheckBox.Checked = AllCheckBox.Checked;
				WriteonlyCheckBox.Checked = AllCheckBox.Checked;
			
				CheckBox	conOrLit = ConstCheckBox;
				// Const is derived from Literal and Static after they follow Any, so it ends in
				// step with them.
				conOrLit.Checked = LiteralCheckBox.Checked && StaticCheckBox.Checked;
			
				ignoreEvents = false;
				ResumeLayout(false);
			}
		}

		/// <summary>
		/// Handler for the Const box: pushes its state into Literal and Static, then reruns the
		/// shared linking.
		/// </summary>
		private void res60ScopeConstCheckBox_Changed(	object				sender,
														System.EventArgs		e)
		{
			if(!ignoreEvents)
			{
				SuspendLayout();
				ignoreEvents = true;
			
				// Ticking Const ticks both Literal and Static; with events ignored here, the Any
				// box is recomputed once they are set.
				LiteralCheckBox.Checked = ConstCheckBox.Checked;
				StaticCheckBox.Checked = ConstCheckBox.Checked;
			
				// The flag must be cleared first, or the call below would return at once without
				// recomputing Any. Const is then rederived from Literal and Static, which already
				// match it.
				ignoreEvents = false;
				null_CheckedChanged(sender, e);
				ResumeLayout(false);
			}
		}
		#endregion non public synchronization methods
		#endregion synchronization
	}
}
