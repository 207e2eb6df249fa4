/*
 * Runs a multi-step wizard whose pages are WizardPage controls placed on the form and linked
 * through PrevPage and NextPage, with one page visible at a time. When the form is shown,
 * ForcePageInit picks the page without a PrevPage as the current one, hides the others and sets
 * the button states from that page's flags. Back and Next swap page visibility, refresh the
 * buttons from the new page, call SaveData on the page being left and PrepareData on the page
 * entered. Next and Finish first require ValidateData to return true. Errors are passed to the
 * exception service from ServiceManager.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Workspace;
using TalreLio.Core.Workspace.Controls;

namespace TalreLio.CodeItRight.Gui.Wizards
{
	public class WizardWindow : XPStyleForm
	{
		private Panel _bottomPanel;
		private UltraButton _backButton;
		private UltraButton _nextButton;
		private UltraButton _cancelButton;
		private Label _bottomDivider;
		private UltraButton _finishButton;
		private Container components = null;

		/// <summary>
		/// The page now shown; it stays null until ForcePageInit runs from the Shown event.
		/// </summary>
		private WizardPage CurrentPage;
		/// <summary>
		/// Set after the first page's PrepareData, so a later ForcePageInit call does not prepare
		/// that page again.
		/// </summary>
		private bool fromShown;
		
		public WizardWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gives outside code the docked bottom strip that holds the buttons and divider.
		/// </summary>
		public Panel BottonPanel
		{
			get { return _bottomPanel; }
		}

		public bool CancelButtonEnabled
		{
			get { return _cancelButton.Enabled; }
			set { _cancelButton.Enabled = value; }
		}

		public bool FinishButtonEnabled
		{
			get { return _finishButton.Enabled; }
			set { _finishButton.Enabled = value; }
		}

		public bool NextButtonEnabled
		{
			get { return _nextButton.Enabled; }
			set { _nextButton.Enabled = value; }
		}

		public bool PrevButtonEnabled
		{
			get { return _backButton.Enabled; }
			set { _backButton.Enabled = value; }
		}

		public bool CancelButtonVisible
		{
			get { return _cancelButton.Visible; }
			set 
			{ 
				_cancelButton.Visible = value; 
				// Showing Cancel also makes it the form's CancelButton, so Escape triggers it.
				// Hiding it leaves that assignment as it was.
				if (value)
					CancelButton = _cancelButton;
			}
		}

		public bool FinishButtonVisible
		{
			get { return _finishButton.Visible; }
			set 
			{ 
				_finishButton.Visible = value; 
				// Showing Finish makes it the AcceptButton in place of Next, so Enter finishes
				// instead of advancing.
				if (value)
					AcceptButton = _finishButton;
			}
		}

		public bool NextButtonVisible
		{
			get { return _nextButton.Visible; }
			set { _nextButton.Visible = value; }
		}

		public bool PrevButtonVisible
		{
			get { return _backButton.Visible; }
			set { _backButton.Visible = value; }
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			SuspendLayout();

			try
			{
				if (CurrentPage != null &&
					CurrentPage.PrevPage != null)
				{
					WizardPage temp = CurrentPage;

					CurrentPage = CurrentPage.PrevPage;

					CurrentPage.Visible = true;
					temp.Visible = false;

					// A page with no PrevPage is the start of the chain, so Back is disabled there
					// whatever that page's own flag says.
					if (CurrentPage.PrevPage == null)
						_backButton.Enabled = false;
					else
						PrevButtonEnabled = CurrentPage.PrevPageEnabled; 

					_nextButton.Text = "&Next >";
					NextButtonEnabled = CurrentPage.NextPageEnabled;
					FinishButtonEnabled = CurrentPage.FinishPageEnabled;
					// The page being left saves before the new page prepares, so PrepareData can
					// read what SaveData just stored.
					temp.SaveData();
					CurrentPage.PrepareData();
				}
			}
			catch(Exception ex)
			{
				IHandledExceptionService errorService = (IHandledExceptionService)ServiceManager.Services.
					GetService(typeof(IHandledExceptionService));
				errorService.HandledExceptionHandler(ex);
			}
			finally
			{
				ResumeLayout(false);
				bool b = CurrentPage.IsHandleCreated;
			}
		}

		private void nextButton_Click(object sender, EventArgs e)
		{
            try
            {
                SuspendLayout();

                try
                {
                    // If validation fails, the current page stays. The finally block still resumes
                    // layout.
                    if (CurrentPage.ValidateData() == false)
                        return;

                    if (CurrentPage != null &&
                        CurrentPage.NextPage != null)
                    {
                        WizardPage temp = CurrentPage;

                        CurrentPage = CurrentPage.NextPage;

                        CurrentPage.Visible = true;
                        temp.Visible = false;

                        _nextButton.Text = "&Next >";
                        PrevButtonEnabled = CurrentPage.PrevPageEnabled;
                        NextButtonEnabled = CurrentPage.NextPageEnabled;
                        FinishButtonEnabled = CurrentPage.FinishPageEnabled;
                        temp.SaveData();

                        // If the page just left has no NextPage after saving, the wizard closes
                        // with Retry.
                        if (temp.NextPage == null)
                        {
                            DialogResult = DialogResult.Retry;
                            Close();
                        }

                        CurrentPage.PrepareData();
                    }
                }
                catch (Exception ex)
                {
                    IHandledExceptionService errorService = (IHandledExceptionService)ServiceManager.Services.
                        GetService(typeof(IHandledExceptionService));
                    errorService.HandledExceptionHandler(ex);
                }
                finally
                {
                    ResumeLayout(false);
                    bool b = CurrentPage.IsHandleCreated;
                }
            }
            catch (Exception)
            {
            }
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void finishButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Only a page that validates is saved and closes the form with OK; otherwise the
				// wizard stays open. Exceptions here go to LogExceptionHandler, not
				// HandledExceptionHandler.
				if (CurrentPage.ValidateData() == true)
				{
					CurrentPage.SaveData();

					DialogResult = DialogResult.OK;
					Close();
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService errorService = (IHandledExceptionService)ServiceManager.Services.
					GetService(typeof(IHandledExceptionService));
				errorService.LogExceptionHandler(ex);
			}
		}

		private void NewWizard_Shown(object sender, EventArgs e)
		{
			ForcePageInit();
		}

		private void NewWizard_Move(object sender, EventArgs e)
		{
			// Mono moves the form while creating it, before Shown sets the first page.
			bool i = CurrentPage != null && CurrentPage.IsHandleCreated;
		}

		private void NewWizard_KeyPress(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// Lets code advance the wizard as if Next were clicked, with the same validation, save and
		/// prepare steps.
		/// </summary>
		public void ForceNextScreen()
		{
			nextButton_Click(this, EventArgs.Empty);
		}

        private void ForcePageInit()
        {
            SuspendLayout();

            // Only WizardPage children of the form are used, so the bottom panel is skipped. If
            // several pages have no PrevPage, the last one in Controls order becomes current.
            foreach (Control var in this.Controls)
            {
                WizardPage xPage = var as WizardPage;
                if (xPage == null)
                    continue;

                if (xPage.PrevPage == null)
                {
                    this.CurrentPage = xPage;
                    xPage.Visible = true;
                }
                else
                {
                    xPage.Visible = false;
                }
            }

            // The buttons take their states from the flags of the chosen first page.
            PrevButtonEnabled = this.CurrentPage.PrevPageEnabled;
            NextButtonEnabled = this.CurrentPage.NextPageEnabled;
            FinishButtonEnabled = this.CurrentPage.FinishPageEnabled;

            if (!fromShown)
            {
                this.CurrentPage.PrepareData();
                fromShown = true;
            }

            ResumeLayout(false);
        }

		/// <summary>
		/// Disposes the designer container only on an explicit dispose, then lets the base form
		/// release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the dialog: a 56-pixel panel docked at the bottom holds the buttons anchored
		/// bottom-right. Next starts as AcceptButton and Cancel as CancelButton. KeyPreview routes
		/// key presses to the form first.
		/// </summary>
		private void InitializeComponent()
		{
			this._bottomPanel = new Panel();
			this._backButton = new Infragistics.Win.Misc.UltraButton();
			this._nextButton = new Infragistics.Win.Misc.UltraButton();
			this._cancelButton = new Infragistics.Win.Misc.UltraButton();
			this._bottomDivider = new System.Windows.Forms.Label();
			this._finishButton = new Infragistics.Win.Misc.UltraButton();
			this._bottomPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// _bottomPanel
			//
			this._bottomPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
            this._finishButton,
            this._bottomDivider,
            this._backButton,
            this._nextButton,
            this._cancelButton});
			this._bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._bottomPanel.Location = new System.Drawing.Point(0, 304);
			this._bottomPanel.Name = "_bottomPanel";
			this._bottomPanel.Size = new System.Drawing.Size(620, 56);
			this._bottomPanel.TabStop = false;
			//
			// _cancelButton
			//
			this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Location = new System.Drawing.Point(285, 16);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new System.Drawing.Size(75, 25);
			this._cancelButton.TabIndex = 20;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			//
			// _backButton
			//
			this._backButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this._backButton.Location = new System.Drawing.Point(372, 16);
			this._backButton.Name = "_backButton";
			this._backButton.Size = new System.Drawing.Size(75, 25);
			this._backButton.TabIndex = 21;
			this._backButton.Text = "< &Back";
			this._backButton.Click += new System.EventHandler(this.backButton_Click);
			//
			// _nextButton
			//
			this._nextButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this._nextButton.Location = new System.Drawing.Point(448, 16);
			this._nextButton.Name = "_nextButton";
			this._nextButton.Size = new System.Drawing.Size(75, 25);
			this._nextButton.TabIndex = 22;
			this._nextButton.Text = "&Next >";
			this._nextButton.Click += new System.EventHandler(this.nextButton_Click);
			//
			// _bottomDivider
			//
			this._bottomDivider.Dock = System.Windows.Forms.DockStyle.Top;
			this._bottomDivider.Location = new System.Drawing.Point(0, 0);
			this._bottomDivider.Name = "_bottomDivider";
			this._bottomDivider.Size = new System.Drawing.Size(620, 1);
			this._bottomDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._bottomDivider.TabStop = false;
			//
			// _finishButton
			//
			this._finishButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this._finishButton.Location = new System.Drawing.Point(535, 16);
			this._finishButton.Name = "_finishButton";
			this._finishButton.Size = new System.Drawing.Size(75, 25);
			this._finishButton.TabIndex = 23;
			this._finishButton.Text = "&Finish";
			this._finishButton.Click += new System.EventHandler(this.finishButton_Click);
			//
			// WizardWindow
			//
			this.ClientSize = new System.Drawing.Size(620, 428);
			this.AcceptButton = this._nextButton;
			this.CancelButton = this._cancelButton;
			this.ControlBox = true;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this._bottomPanel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = false;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "WizardWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WizardWindow";
			this.Shown += new System.EventHandler(this.NewWizard_Shown);
			this.Move += new System.EventHandler(this.NewWizard_Move);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NewWizard_KeyPress);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6, 13);
			this._bottomPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
