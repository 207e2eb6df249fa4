/*
 * Shows one check box per RuleScopes flag plus an "All" box, so the user can edit a flags value.
 * The Value setter checks each box whose Tag flag is fully present in the given value, and the
 * getter ORs together the Tag flags of the checked boxes. Click handlers keep two derived boxes in
 * step: "All" is checked when every flag box except Const is checked, and Const is checked when
 * Literal and Static both are. Each click then raises ValueChanged, but setting Value raises no
 * event.
 */
namespace TalreLio.CodeItRight.RuleDesigner {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using CategoryAttribute = System.ComponentModel.CategoryAttribute;
    
    
    /// <summary>
    ///    A list of check boxes for selecting the scopes of a rule.
    /// </summary>

    public sealed class RuleScopesCheckList : System.Windows.Forms.UserControl {
        /// <summary>
        ///    Required designer variable.
        /// </summary>
        private System.Windows.Forms.CheckBox m_abstractCheckBox;
        private System.Windows.Forms.CheckBox m_constCheckBox;
        private System.Windows.Forms.CheckBox m_externCheckBox;
        private System.Windows.Forms.CheckBox m_internalCheckBox;
        private System.Windows.Forms.CheckBox m_literalCheckBox;
        private System.Windows.Forms.CheckBox m_overrideCheckBox;
        private System.Windows.Forms.CheckBox m_privateCheckBox;
        private System.Windows.Forms.CheckBox m_protectedCheckBox;
        private System.Windows.Forms.CheckBox m_publicCheckBox;
        private System.Windows.Forms.CheckBox m_readonlyCheckBox;
        private System.Windows.Forms.CheckBox m_sealedCheckBox;
        private System.Windows.Forms.CheckBox m_staticCheckBox;
        private System.Windows.Forms.CheckBox m_unsafeCheckBox;
        private System.Windows.Forms.CheckBox m_withEventsCheckBox;
        private System.Windows.Forms.CheckBox m_writeonlyCheckBox;
        private System.Windows.Forms.CheckBox m_virtualCheckBox;
        private System.Windows.Forms.CheckBox m_volatileCheckBox;
		private System.Windows.Forms.CheckBox m_allCheckBox;
        /// <summary>
        /// Holds the value last set through Value or built by its getter; the getter rebuilds it
        /// from the boxes on each read, so clicks are not stored here until then.
        /// </summary>
        private RuleScopes		m_value;
		private bool			m_readOnly;
		/// <summary>
		/// True while a click handler is writing Checked on other boxes; a handler entered
		/// meanwhile skips its syncing and only raises ValueChanged.
		/// </summary>
		private bool			m_updatingValues;
        private System.ComponentModel.Container components;

        public RuleScopesCheckList() {
            InitializeComponent();
        }


        /// <summary>
        ///    Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if( components != null ) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        [Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Category("Appearance")]
		[Description("Determines whether the user can change the check box values.")]
		[DefaultValue(false)]
		public bool ReadOnly {
			set 
			{
				// Acts only on a change; disabled boxes take no user clicks, so no handler runs,
				// while Value can still be set in code.
				if (m_readOnly != value)
				{
					SuspendLayout();
					m_readOnly = value; 

					for (int i = Controls.Count; --i >= 0; ) 
					{
						CheckBox cb = Controls[i] as CheckBox;

						if (cb != null) cb.Enabled = !value;
					}

					ResumeLayout(false);
				}
			}
			get { return m_readOnly; }
		}        

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Category("Appearance")]
		[Description("The scopes selected for the rule.")]
		public RuleScopes Value 
		{
			set 
			{
				SuspendLayout();
				// Stored before the loop because every box is compared against it; no ValueChanged
				// is raised for this assignment.
				m_value = value;
				bool allChecked = true;

				for (int i = Controls.Count; --i >= 0; ) 
				{
					CheckBox cb = Controls[i] as CheckBox;

					if (cb != null) 
					{
						// Each check box's Tag must name a RuleScopes member; matching ignores
						// case. A Tag that names no member throws here. The "All" box carries the
						// Abstract tag, but after the loop it is set from the other boxes, Const
						// excepted.
						RuleScopes scope = (RuleScopes)Enum.Parse(typeof(RuleScopes), cb.Tag.ToString(), true);

						// A box is checked only when every bit of its Tag's flag is in the value,
						// not just some of them.
						if ((m_value & scope) == scope)
						{
							cb.Checked = true;
						}
						else
						{
							cb.Checked = false;
						}

						// Example: a value holding every flag except Const leaves allChecked true,
						// so All ends up checked whether or not Const is set.
						if (cb != m_allCheckBox && cb != m_constCheckBox && !cb.Checked) allChecked = false;
					}
				}

				// Runs after the loop, so it replaces whatever the All box got from its Abstract
				// tag inside the loop.
				m_allCheckBox.Checked = allChecked;
				ResumeLayout(false);
			}
			get 
			{
				// Starts from zero, so with nothing checked the result is 0. A checked All box
				// adds the Abstract flag through its tag, and a checked Const box adds Const.
				m_value = 0;

				for (int i = Controls.Count; --i >= 0; ) 
				{
					Control ctrl = Controls[i];
					CheckBox cb = ctrl as CheckBox;

					if (cb != null) 
					{
						RuleScopes scope = (RuleScopes)Enum.Parse(typeof(RuleScopes), cb.Tag.ToString(), true);

						if (cb.Checked)
						{
							m_value |= scope;
						}
					}
				}

				return m_value; 
			}
		}

        [Category("Behavior")]
        [Description("Occurs when Value is changed.")]
        public event EventHandler ValueChanged; 

        /// <summary>
        ///    Required method for Designer support - do not modify
        ///    the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this.m_allCheckBox = new System.Windows.Forms.CheckBox();
			this.m_abstractCheckBox = new System.Windows.Forms.CheckBox();
			this.m_constCheckBox = new System.Windows.Forms.CheckBox();
			this.m_externCheckBox = new System.Windows.Forms.CheckBox();
			this.m_internalCheckBox = new System.Windows.Forms.CheckBox();
			this.m_literalCheckBox = new System.Windows.Forms.CheckBox();
			this.m_overrideCheckBox = new System.Windows.Forms.CheckBox();
			this.m_privateCheckBox = new System.Windows.Forms.CheckBox();
			this.m_protectedCheckBox = new System.Windows.Forms.CheckBox();
			this.m_publicCheckBox = new System.Windows.Forms.CheckBox();
			this.m_readonlyCheckBox = new System.Windows.Forms.CheckBox();
			this.m_sealedCheckBox = new System.Windows.Forms.CheckBox();
			this.m_staticCheckBox = new System.Windows.Forms.CheckBox();
			this.m_unsafeCheckBox = new System.Windows.Forms.CheckBox();
			this.m_withEventsCheckBox = new System.Windows.Forms.CheckBox();
			this.m_writeonlyCheckBox = new System.Windows.Forms.CheckBox();
			this.m_virtualCheckBox = new System.Windows.Forms.CheckBox();
			this.m_volatileCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_abstractCheckBox
			// 
			this.m_abstractCheckBox.Location = new System.Drawing.Point(0, 24);
			this.m_abstractCheckBox.Name = "AbstractCheckBox";
			this.m_abstractCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_abstractCheckBox.TabIndex = 2;
			this.m_abstractCheckBox.Tag = "Abstract";
			this.m_abstractCheckBox.Text = "Abstract";
			this.m_abstractCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_constCheckBox
			// 
			this.m_constCheckBox.Location = new System.Drawing.Point(0, 48);
			this.m_constCheckBox.Name = "ConstCheckBox";
			this.m_constCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_constCheckBox.TabIndex = 2;
			this.m_constCheckBox.Tag = "Const";
			this.m_constCheckBox.Text = "Const";
			this.m_constCheckBox.Click += new System.EventHandler(this.OnConstCheckBoxClick);
			// 
			// m_externCheckBox
			// 
			this.m_externCheckBox.Location = new System.Drawing.Point(0, 72);
			this.m_externCheckBox.Name = "ExternCheckBox";
			this.m_externCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_externCheckBox.TabIndex = 4;
			this.m_externCheckBox.Tag = "Extern";
			this.m_externCheckBox.Text = "Extern";
			this.m_externCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_internalCheckBox
			// 
			this.m_internalCheckBox.Location = new System.Drawing.Point(0, 96);
			this.m_internalCheckBox.Name = "InternalCheckBox";
			this.m_internalCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_internalCheckBox.TabIndex = 5;
			this.m_internalCheckBox.Tag = "Internal";
			this.m_internalCheckBox.Text = "Internal";
			this.m_internalCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_literalCheckBox
			// 
			this.m_literalCheckBox.Location = new System.Drawing.Point(104, 0);
			this.m_literalCheckBox.Name = "LiteralCheckBox";
			this.m_literalCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_literalCheckBox.TabIndex = 6;
			this.m_literalCheckBox.Tag = "Literal";
			this.m_literalCheckBox.Text = "Literal";
			this.m_literalCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_overrideCheckBox
			// 
			this.m_overrideCheckBox.Location = new System.Drawing.Point(104, 24);
			this.m_overrideCheckBox.Name = "OverrideCheckBox";
			this.m_overrideCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_overrideCheckBox.TabIndex = 7;
			this.m_overrideCheckBox.Tag = "Override";
			this.m_overrideCheckBox.Text = "Override";
			this.m_overrideCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_privateCheckBox
			// 
			this.m_privateCheckBox.Location = new System.Drawing.Point(104, 48);
			this.m_privateCheckBox.Name = "PrivateCheckBox";
			this.m_privateCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_privateCheckBox.TabIndex = 8;
			this.m_privateCheckBox.Tag = "Private";
			this.m_privateCheckBox.Text = "Private";
			this.m_privateCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_protectedCheckBox
			// 
			this.m_protectedCheckBox.Location = new System.Drawing.Point(104, 72);
			this.m_protectedCheckBox.Name = "ProtectedCheckBox";
			this.m_protectedCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_protectedCheckBox.TabIndex = 9;
			this.m_protectedCheckBox.Tag = "Protected";
			this.m_protectedCheckBox.Text = "Protected";
			this.m_protectedCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_publicCheckBox
			// 
			this.m_publicCheckBox.Location = new System.Drawing.Point(104, 96);
			this.m_publicCheckBox.Name = "PublicCheckBox";
			this.m_publicCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_publicCheckBox.TabIndex = 10;
			this.m_publicCheckBox.Tag = "Public";
			this.m_publicCheckBox.Text = "Public";
			this.m_publicCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_readonlyCheckBox
			// 
			this.m_readonlyCheckBox.Location = new System.Drawing.Point(208, 0);
			this.m_readonlyCheckBox.Name = "ReadonlyCheckBox";
			this.m_readonlyCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_readonlyCheckBox.TabIndex = 11;
			this.m_readonlyCheckBox.Tag = "Readonly";
			this.m_readonlyCheckBox.Text = "Readonly";
			this.m_readonlyCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_sealedCheckBox
			// 
			this.m_sealedCheckBox.Location = new System.Drawing.Point(208, 24);
			this.m_sealedCheckBox.Name = "SealedCheckBox";
			this.m_sealedCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_sealedCheckBox.TabIndex = 12;
			this.m_sealedCheckBox.Tag = "Sealed";
			this.m_sealedCheckBox.Text = "Sealed";
			this.m_sealedCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_staticCheckBox
			// 
			this.m_staticCheckBox.Location = new System.Drawing.Point(208, 48);
			this.m_staticCheckBox.Name = "StaticCheckBox";
			this.m_staticCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_staticCheckBox.TabIndex = 14;
			this.m_staticCheckBox.Tag = "Static";
			this.m_staticCheckBox.Text = "Static";
			this.m_staticCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_unsafeCheckBox
			// 
			this.m_unsafeCheckBox.Location = new System.Drawing.Point(208, 72);
			this.m_unsafeCheckBox.Name = "UnsafeCheckBox";
			this.m_unsafeCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_unsafeCheckBox.TabIndex = 15;
			this.m_unsafeCheckBox.Tag = "Unsafe";
			this.m_unsafeCheckBox.Text = "Unsafe";
			this.m_unsafeCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_withEventsCheckBox
			// 
			this.m_withEventsCheckBox.Location = new System.Drawing.Point(312, 24);
			this.m_withEventsCheckBox.Name = "WithEventsCheckBox";
			this.m_withEventsCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_withEventsCheckBox.TabIndex = 18;
			this.m_withEventsCheckBox.Tag = "WithEvents";
			this.m_withEventsCheckBox.Text = "WithEvents";
			this.m_withEventsCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_writeonlyCheckBox
			// 
			this.m_writeonlyCheckBox.Location = new System.Drawing.Point(312, 48);
			this.m_writeonlyCheckBox.Name = "WriteonlyCheckBox";
			this.m_writeonlyCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_writeonlyCheckBox.TabIndex = 19;
			this.m_writeonlyCheckBox.Tag = "WriteOnly";
			this.m_writeonlyCheckBox.Text = "WriteOnly";
			this.m_writeonlyCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_virtualCheckBox
			// 
			this.m_virtualCheckBox.Location = new System.Drawing.Point(208, 96);
			this.m_virtualCheckBox.Name = "VirtualCheckBox";
			this.m_virtualCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_virtualCheckBox.TabIndex = 16;
			this.m_virtualCheckBox.Tag = "Virtual";
			this.m_virtualCheckBox.Text = "Virtual";
			this.m_virtualCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_volatileCheckBox
			// 
			this.m_volatileCheckBox.Location = new System.Drawing.Point(312, 0);
			this.m_volatileCheckBox.Name = "VolatileCheckBox";
			this.m_volatileCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_volatileCheckBox.TabIndex = 17;
			this.m_volatileCheckBox.Tag = "Volatile";
			this.m_volatileCheckBox.Text = "Volatile";
			this.m_volatileCheckBox.Click += new System.EventHandler(this.OnCheckBoxClick);
			// 
			// m_allCheckBox
			// 
			this.m_allCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.m_allCheckBox.Location = new System.Drawing.Point(0, 0);
			this.m_allCheckBox.Name = "AllCheckBox";
			this.m_allCheckBox.Size = new System.Drawing.Size(99, 20);
			this.m_allCheckBox.Tag = "Abstract";
			this.m_allCheckBox.TabIndex = 1;
			this.m_allCheckBox.Text = "All";
			this.m_allCheckBox.Click += new System.EventHandler(this.OnAllCheckBoxClick);
			// 
			// RuleScopesCheckList
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.m_allCheckBox);
			this.Controls.Add(this.m_abstractCheckBox);
			this.Controls.Add(this.m_constCheckBox);
			this.Controls.Add(this.m_externCheckBox);
			this.Controls.Add(this.m_internalCheckBox);
			this.Controls.Add(this.m_literalCheckBox);
			this.Controls.Add(this.m_overrideCheckBox);
			this.Controls.Add(this.m_privateCheckBox);
			this.Controls.Add(this.m_protectedCheckBox);
			this.Controls.Add(this.m_publicCheckBox);
			this.Controls.Add(this.m_readonlyCheckBox);
			this.Controls.Add(this.m_sealedCheckBox);
			this.Controls.Add(this.m_staticCheckBox);
			this.Controls.Add(this.m_unsafeCheckBox);
			this.Controls.Add(this.m_withEventsCheckBox);
			this.Controls.Add(this.m_writeonlyCheckBox);
			this.Controls.Add(this.m_virtualCheckBox);
			this.Controls.Add(this.m_volatileCheckBox);
			this.Name = "RuleScopesCheckList";
			this.Size = new System.Drawing.Size(416, 120);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ResumeLayout(false);

		}

		private void OnValueChanged()
		{
			// Skipped when no handler is attached.
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Changes the values of the "All" and "Const" checkboxes depending on the checked items in the list.
		/// </summary>
		private void OnCheckBoxClick(object sender, EventArgs e)
		{
			if (!m_updatingValues)
			{   
				SuspendLayout();

				m_updatingValues = true;
				
				// All is checked only when all sixteen flag boxes other than Const are checked;
				// unchecking any one of them clears All.
				m_allCheckBox.Checked = (
					m_abstractCheckBox.Checked &&
					m_externCheckBox.Checked &&
					m_internalCheckBox.Checked &&
					m_literalCheckBox.Checked &&
					m_overrideCheckBox.Checked &&
					m_privateCheckBox.Checked &&
					m_protectedCheckBox.Checked &&
					m_publicCheckBox.Checked &&
					m_readonlyCheckBox.Checked &&
					m_sealedCheckBox.Checked &&
					m_staticCheckBox.Checked &&
					m_unsafeCheckBox.Checked &&
					m_virtualCheckBox.Checked &&
					m_volatileCheckBox.Checked &&
					m_withEventsCheckBox.Checked &&
					m_writeonlyCheckBox.Checked);

				// Example: with Literal already checked, checking Static checks Const; unchecking
				// either one clears it.
				m_constCheckBox.Checked = (m_literalCheckBox.Checked && m_staticCheckBox.Checked);
				m_updatingValues = false;
				ResumeLayout(false);
			}

			// Outside the guard, so it fires even when the syncing above was skipped.
			OnValueChanged();
		}

		/// <summary>
		/// Checks or unchecks all the items dependending on the status of "All".
		/// </summary>
		private void OnAllCheckBoxClick(object sender, EventArgs e)
		{
			if (!m_updatingValues)
			{
				SuspendLayout();

				m_updatingValues = true;

				// Every flag box except Const copies All's new state; Const is derived afterwards
				// from Literal and Static.
				m_abstractCheckBox.Checked		= m_allCheckBox.Checked;
				m_externCheckBox.Checked		= m_allCheckBox.Checked;
				m_internalCheckBox.Checked		= m_allCheckBox.Checked;
				m_literalCheckBox.Checked		= m_allCheckBox.Checked;
				m_overrideCheckBox.Checked		= m_allCheckBox.Checked;
				m_privateCheckBox.Checked		= m_allCheckBox.Checked;
				m_protectedCheckBox.Checked		= m_allCheckBox.Checked;
				m_publicCheckBox.Checked		= m_allCheckBox.Checked;
				m_readonlyCheckBox.Checked		= m_allCheckBox.Checked;
				m_sealedCheckBox.Checked		= m_allCheckBox.Checked;
				m_staticCheckBox.Checked		= m_allCheckBox.Checked;
				m_unsafeCheckBox.Checked		= m_allCheckBox.Checked;
				m_virtualCheckBox.Checked		= m_allCheckBox.Checked;
				m_volatileCheckBox.Checked		= m_allCheckBox.Checked;
				m_withEventsCheckBox.Checked	= m_allCheckBox.Checked;
				m_writeonlyCheckBox.Checked		= m_allCheckBox.Checked;
				// Since Literal and Static now match All, checking All checks Const and unchecking
				// All clears it.
				m_constCheckBox.Checked			= (m_literalCheckBox.Checked && m_staticCheckBox.Checked);

				m_updatingValues = false;
				ResumeLayout(false);
			}
            
            OnValueChanged();
		}

		/// <summary>
		/// Checks or unchecks "Literal" and "Static" depending on the status of "Const".
		/// </summary>
		private void OnConstCheckBoxClick(object sender, EventArgs e)
		{
			if (!m_updatingValues)
			{
				SuspendLayout();

				m_updatingValues = true;

				// Const sets both of its parts to its own state; the All box is not recomputed
				// here.
				m_literalCheckBox.Checked		= m_constCheckBox.Checked;
				m_staticCheckBox.Checked		= m_constCheckBox.Checked;

				m_updatingValues = false;
				ResumeLayout(false);
			}

			OnValueChanged();
		}
    }
}
