/*
 * A popup check list of rule severities: an "Any" box plus five severity boxes, whose selection is
 * held as a string array of the boxes' Tag values. Setting Value pushes that array into the boxes
 * through SynchronizeValueWithControls, and the two check handlers keep "Any" and the five boxes
 * consistent, with groupCheckBoxHandling stopping them from setting each other in a loop. OK
 * rebuilds the array from the boxes, raises ValueChanged and closes ParentContainer, while Cancel
 * only closes it. UpdateValue rebuilds the array without raising the event or closing anything.
 */
namespace TalreLio.CodeItRight.RuleDesigner
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	
	using Infragistics.Win.Misc;
	using TalreLio.CodeItRight.Gui;
	
	public sealed class RuleSeveritiesCheckListEx : FramedViewControl
	{
		///-------------------------------------------------------------------
		private const int CHECK_X = 10;
		
		///-------------------------------------------------------------------
		private const int CHECK_Y_SPACE = 7;

		///-------------------------------------------------------------------
		public event EventHandler ValueChanged;
		
		///-------------------------------------------------------------------
		private CheckBox NoneCheckBox;
		
		///-------------------------------------------------------------------
		private CheckBox InformationCheckBox;
		
		///-------------------------------------------------------------------
		private CheckBox WarningCheckBox;

		///-------------------------------------------------------------------
		private CheckBox CriticalWarningCheckBox;

		///-------------------------------------------------------------------
		private CheckBox ErrorCheckBox;

		///-------------------------------------------------------------------
		private CheckBox CriticalErrorCheckBox;
		
		///-------------------------------------------------------------------
		private Panel MainPanel;
		
		///-------------------------------------------------------------------
		private UltraButton OkButton;
		
		///-------------------------------------------------------------------
		private UltraButton CncelButton;
		
		///-------------------------------------------------------------------
		private bool groupCheckBoxHandling;
		
		///-------------------------------------------------------------------
		private UltraPopupControlContainer parentContainerField;
		
		///-------------------------------------------------------------------
		private System.ComponentModel.Container components;
		
		///-------------------------------------------------------------------
		private string[] valueField = new string[] { "Any" };
		
		///===================================================================
		public RuleSeveritiesCheckListEx()
		{
			InitializeComponent();
		}
		
		///-------------------------------------------------------------------
		public UltraPopupControlContainer ParentContainer
		{
			get { return parentContainerField; }
			set { parentContainerField = value; }
		}
		
		///-------------------------------------------------------------------
		public string[] Value
		{
			get { return valueField; }
			set
			{
				valueField = value;
				// Assigning Value updates the check boxes at once but does not raise ValueChanged;
				// in this class only the OK button raises that event.
				SynchronizeValueWithControls();
			}
		}

		///-------------------------------------------------------------------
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

		#region Component Designer generated code
		///-------------------------------------------------------------------
		private void InitializeComponent()
		{
			this.NoneCheckBox = new CheckBox();
			this.InformationCheckBox = new CheckBox();
			this.WarningCheckBox = new CheckBox();
			this.CriticalWarningCheckBox = new CheckBox();
			this.ErrorCheckBox = new CheckBox();
			this.CriticalErrorCheckBox = new CheckBox();
			this.OkButton = new UltraButton();
			this.CncelButton = new UltraButton();
			this.MainPanel = new Panel();
			this.SuspendLayout();
			// 
			// NoneCheckBox
			// 
			this.NoneCheckBox.AutoSize = true;
			this.NoneCheckBox.Checked = true;
			this.NoneCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.NoneCheckBox.Location = new System.Drawing.Point(10, 7);
			this.NoneCheckBox.Name = "NoneCheckBox";
			this.NoneCheckBox.Size = new System.Drawing.Size(99, 20);
			this.NoneCheckBox.TabIndex = 1;
			this.NoneCheckBox.Tag = "Any";
			this.NoneCheckBox.Text = "Any";
			this.NoneCheckBox.CheckStateChanged += new System.EventHandler(this.NoneCheckBoxCheckedChanged);
			// 
			// InformationCheckBox
			// 
			this.InformationCheckBox.AutoSize = true;
			this.InformationCheckBox.Checked = true;
			this.InformationCheckBox.Location = new System.Drawing.Point(10, 31);
			this.InformationCheckBox.Name = "InformationCheckBox";
			this.InformationCheckBox.Size = new System.Drawing.Size(99, 20);
			this.InformationCheckBox.TabIndex = 2;
			this.InformationCheckBox.Tag = "Information";
			this.InformationCheckBox.Text = "Information";
			this.InformationCheckBox.CheckStateChanged += new System.EventHandler(this.AnyCheckBoxCheckedChanged);
			// 
			// WarningCheckBox
			// 
			this.WarningCheckBox.AutoSize = true;
			this.WarningCheckBox.Checked = true;
			this.WarningCheckBox.Location = new System.Drawing.Point(10, 55);
			this.WarningCheckBox.Name = "WarningCheckBox";
			this.WarningCheckBox.Size = new System.Drawing.Size(99, 20);
			this.WarningCheckBox.TabIndex = 2;
			this.WarningCheckBox.Tag = "Warning";
			this.WarningCheckBox.Text = "Warning";
			this.WarningCheckBox.CheckStateChanged += new System.EventHandler(this.AnyCheckBoxCheckedChanged);
			// 
			// CriticalWarningCheckBox
			// 
			this.CriticalWarningCheckBox.AutoSize = true;
			this.CriticalWarningCheckBox.Checked = true;
			this.CriticalWarningCheckBox.Location = new System.Drawing.Point(114, 7);
			this.CriticalWarningCheckBox.Name = "CriticalWarningCheckBox";
			this.CriticalWarningCheckBox.Size = new System.Drawing.Size(105, 20);
			this.CriticalWarningCheckBox.TabIndex = 4;
			this.CriticalWarningCheckBox.Tag = "Critical Warning";
			this.CriticalWarningCheckBox.Text = "Critical Warning";
			this.CriticalWarningCheckBox.CheckStateChanged += new System.EventHandler(this.AnyCheckBoxCheckedChanged);
			// 
			// ErrorCheckBox
			// 
			this.ErrorCheckBox.AutoSize = true;
			this.ErrorCheckBox.Checked = true;
			this.ErrorCheckBox.Location = new System.Drawing.Point(114, 31);
			this.ErrorCheckBox.Name = "ErrorCheckBox";
			this.ErrorCheckBox.Size = new System.Drawing.Size(99, 20);
			this.ErrorCheckBox.TabIndex = 5;
			this.ErrorCheckBox.Tag = "Error";
			this.ErrorCheckBox.Text = "Error";
			this.ErrorCheckBox.CheckStateChanged += new System.EventHandler(this.AnyCheckBoxCheckedChanged);
			// 
			// CriticalErrorCheckBox
			// 
			this.CriticalErrorCheckBox.AutoSize = true;
			this.CriticalErrorCheckBox.Checked = true;
			this.CriticalErrorCheckBox.Location = new System.Drawing.Point(114, 55);
			this.CriticalErrorCheckBox.Name = "CriticalErrorCheckBox";
			this.CriticalErrorCheckBox.Size = new System.Drawing.Size(99, 20);
			this.CriticalErrorCheckBox.TabIndex = 6;
			this.CriticalErrorCheckBox.Tag = "Critical Error";
			this.CriticalErrorCheckBox.Text = "Critical Error";
			this.CriticalErrorCheckBox.CheckStateChanged += new System.EventHandler(this.AnyCheckBoxCheckedChanged);
			// 
			// OkButton
			// 
			this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.OkButton.BackColor = System.Drawing.SystemColors.Control;
			this.OkButton.Location = new System.Drawing.Point(82, 90);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new System.Drawing.Size(72, 25);
			this.OkButton.TabIndex = 21;
			this.OkButton.Text = "OK";
			this.OkButton.Click += new System.EventHandler(this.OkButtonClick);
			// 
			// CncelButton
			// 
			this.CncelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.CncelButton.BackColor = System.Drawing.SystemColors.Control;
			this.CncelButton.Location = new System.Drawing.Point(158, 90);
			this.CncelButton.Name = "CncelButton";
			this.CncelButton.Size = new System.Drawing.Size(72, 25);
			this.CncelButton.TabIndex = 22;
			this.CncelButton.Text = "Cancel";
			this.CncelButton.Click += new System.EventHandler(this.CancelButtonClick);
			// 
			// MainPanel
			// 
			this.MainPanel.AutoSize = true;
			this.MainPanel.CausesValidation = false;
			this.MainPanel.Location = new System.Drawing.Point(1, 1);
			this.MainPanel.Name = "MainPanel";
			this.MainPanel.Size = new System.Drawing.Size(220, 79);
			this.MainPanel.Controls.Add(this.NoneCheckBox);
			this.MainPanel.Controls.Add(this.InformationCheckBox);
			this.MainPanel.Controls.Add(this.WarningCheckBox);
			this.MainPanel.Controls.Add(this.CriticalWarningCheckBox);
			this.MainPanel.Controls.Add(this.ErrorCheckBox);
			this.MainPanel.Controls.Add(this.CriticalErrorCheckBox);
			// 
			// RuleSeveritiesCheckList
			// 
			this.AutoSize = true;
			this.CausesValidation = false;
			this.Controls.Add(this.MainPanel);
			this.Name = "RuleSeveritiesCheckList";
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Size = new System.Drawing.Size(222, 85);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.RuleSeveritiesCheckListLayout);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);
		}
		#endregion
		
		///-------------------------------------------------------------------
		void RuleSeveritiesCheckListLayout(object sender, LayoutEventArgs e)
		{
			// The panel sits at (1, 1), so two extra pixels each way leave a one-pixel frame
			// around it on every side.
			Size = new Size(MainPanel.Width + 2, MainPanel.Height + 2);
		}
		
		///-------------------------------------------------------------------
		public void SynchronizeValueWithControls()
		{
			SuspendLayout();
			// Each box is checked only if its Tag appears in valueField; every box here has a Tag,
			// so Tag.ToString() has a value to compare.
			int numberOfCheckBoxes = MainPanel.Controls.Count;
			for (int i = 0; i < numberOfCheckBoxes; i++)
			{
				CheckBox cb = MainPanel.Controls[i] as CheckBox;
				if (cb != null)
				{
					// The "Any" box comes first in the panel, so changing it sets all five boxes
					// before the loop reaches them and overwrites each one from the array.
					if (Array.IndexOf<string>(valueField, cb.Tag.ToString()) >= 0)
					{
						cb.Checked = true;
					}
					else
					{
						cb.Checked = false;
					}
				}
			}
			// For { "Any" } the loop checks "Any", then clears each of the five, and each clear
			// unchecks "Any" again; setting it here re-checks all five, so the boxes end up all
			// checked.
			if (valueField.Length == 1)
			{
				if (valueField[0].Equals("Any"))
				{
					NoneCheckBox.Checked = true;
				}
			}
			ResumeLayout(false);
		}
		
		///-------------------------------------------------------------------
		public void UpdateValue()
		{
			// When "Any" is checked the result is { "Any" } whatever the other boxes show; with
			// nothing checked it becomes { "None" }, otherwise the checked Tags in panel order.
			if (NoneCheckBox.Checked)
			{
				valueField = new string[] { "Any" };
				return;
			}
			int numberOfCheckBoxes = MainPanel.Controls.Count;
			Collection<string> selectedSeverities = new Collection<string>();
			for (int i = 0; i < numberOfCheckBoxes; i++)
			{
				Control control = MainPanel.Controls[i];
				CheckBox cb = control as CheckBox;
				if (cb != null)
				{
					if (cb.Checked)
					{
						selectedSeverities.Add(cb.Tag.ToString());
					}
				}
			}
			if (selectedSeverities.Count == 0)
			{
				valueField = new string[] { "None" };
				return;
			}
			valueField = new string[selectedSeverities.Count];
			selectedSeverities.CopyTo(valueField, 0);
		}
		
		///-------------------------------------------------------------------
		void CancelButtonClick(object sender, EventArgs e)
		{
			if (parentContainerField != null)
			{
				parentContainerField.Close();
			}
		}
		
		///-------------------------------------------------------------------
		void OkButtonClick(object sender, EventArgs e)
		{
			if (parentContainerField != null)
			{
				int numberOfCheckBoxes = MainPanel.Controls.Count;
				Collection<string> selectedSeverities = new Collection<string>();
				for (int i = 0; i < numberOfCheckBoxes; i++)
				{
					Control control = MainPanel.Controls[i];
					CheckBox cb = control as CheckBox;
					if (cb != null)
					{
						if (cb.Checked)
						{
							// A checked "Any" box ends the scan at once with { "Any" }; since it
							// is first in the panel, no severity is collected before this test.
							if (cb.Tag.ToString() == "Any")
							{
								valueField = new string[] { "Any" };
								OnValueChanged();
								parentContainerField.Close();
								return;
							}
						}
					}
					if (cb != null)
					{
						if (cb.Checked)
						{
							selectedSeverities.Add(cb.Tag.ToString());
						}
					}
				}
				// The array keeps the panel order, for example Warning and Error checked gives {
				// "Warning", "Error" }; no "None" entry is made here, unlike UpdateValue.
				valueField = new string[selectedSeverities.Count];
				selectedSeverities.CopyTo(valueField, 0);
				OnValueChanged();
				parentContainerField.Close();
			}
		}
		
		///-------------------------------------------------------------------
		private void OnValueChanged()
		{
			if (ValueChanged != null)
			{
				ValueChanged(this, EventArgs.Empty);
			}
		}
		
		///-------------------------------------------------------------------
		void AnyCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			// OK is enabled only while at least one of the five severity boxes is checked.
			OkButton.Enabled = InformationCheckBox.Checked ||
				WarningCheckBox.Checked || CriticalWarningCheckBox.Checked ||
				ErrorCheckBox.Checked || CriticalErrorCheckBox.Checked;
			// The flag is set while NoneCheckBoxCheckedChanged updates the five boxes, so their
			// events adjust OK here but do not set "Any" back in the middle of that update.
			if (!groupCheckBoxHandling)
			{
				SuspendLayout();
				groupCheckBoxHandling = true;
				// "Any" is checked exactly when all five boxes are; clearing one of them clears
				// it.
				NoneCheckBox.Checked = InformationCheckBox.Checked &&
					WarningCheckBox.Checked && CriticalWarningCheckBox.Checked &&
					ErrorCheckBox.Checked && CriticalErrorCheckBox.Checked;
				groupCheckBoxHandling = false;
				ResumeLayout(false);
			}
		}
		
		///-------------------------------------------------------------------
		void NoneCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			// Checking or clearing "Any" copies its state to all five boxes; the flag stops each
			// of those changes from setting "Any" again through AnyCheckBoxCheckedChanged.
			if (!groupCheckBoxHandling)
			{
				SuspendLayout();
				groupCheckBoxHandling = true;
				InformationCheckBox.Checked = NoneCheckBox.Checked;
				WarningCheckBox.Checked = NoneCheckBox.Checked;
				CriticalWarningCheckBox.Checked = NoneCheckBox.Checked;
				ErrorCheckBox.Checked = NoneCheckBox.Checked;
				CriticalErrorCheckBox.Checked = NoneCheckBox.Checked;
				groupCheckBoxHandling = false;
				ResumeLayout(false);
			}
		}
	}
}
