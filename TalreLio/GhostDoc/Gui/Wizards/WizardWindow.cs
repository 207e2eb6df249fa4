using System;
using System.Windows.Forms;
using System.Drawing;

using TalreLio.Core.Workspace.Controls;
using TalreLio.Core.Win32;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.GhostDoc.Gui.Wizards
{
	/// <summary>
	/// An implementation of the Windows Vista wizard style.
	/// </summary>
	public sealed class WizardWindow : XPStyleForm
	{
		/// <summary>Used to access the Bottom panel from the subclass</summary>
		public Panel BottonPanel
		{
			// Page subclasses can add controls to the bottom button strip through this panel.
			get
			{
				return m_panel1;
			}
		}

		/// <summary>
		/// Controls whether the Cancel button is enabled
		/// </summary>
		public bool CancelButtonEnabled
		{
			get
			{
				return m_button_cancel.Enabled;
			}

			set
			{
				m_button_cancel.Enabled = value;
			}
		}

		/// <summary>
		/// Controls whether the Finish button is enabled
		/// </summary>
		public bool FinishButtonEnabled
		{
			get
			{
				return m_button_finish.Enabled;
			}

			set
			{
				m_button_finish.Enabled = value;
			}
		}

		/// <summary>
		/// Controls whether the Next button is enabled
		/// </summary>
		public bool NextButtonEnabled
		{
			get
			{
				return m_button_next.Enabled;
			}

			set
			{
				m_button_next.Enabled = value;
			}
		}

		/// <summary>
		/// Controls whether the Previous button is enabled
		/// </summary>
		public bool PrevButtonEnabled
		{
			get
			{
				return m_button_back.Enabled;
			}

			set
			{
				m_button_back.Enabled = value;
			}
		}

		/// <summary>
		/// Controls whether the Cancel button is visible
		/// </summary>
		public bool CancelButtonVisible
		{
			get
			{
				return m_button_cancel.Visible;
			}

			set
			{
				m_button_cancel.Visible = value;
				// Showing the button makes it the form's CancelButton, so Esc triggers it; hiding
				// it leaves CancelButton unchanged.
				if (value == true)
				{
					this.CancelButton = m_button_cancel;
				}
			}
		}

		/// <summary>
		/// Controls whether the Finish button is visible
		/// </summary>
		public bool FinishButtonVisible
		{
			get
			{
				return m_button_finish.Visible;
			}

			set
			{
				m_button_finish.Visible = value;
				// Showing Finish makes it the AcceptButton, so Enter triggers Finish instead of
				// Next; hiding it leaves AcceptButton unchanged.
				if (value == true)
				{
					this.AcceptButton = m_button_finish;
				}
			}
		}

		/// <summary>
		/// Controls whether the Next button is visible
		/// </summary>
		public bool NextButtonVisible
		{
			get
			{
				return m_button_next.Visible;
			}

			set
			{
				m_button_next.Visible = value;
			}
		}

		/// <summary>
		/// Controls whether the Previous button is visible
		/// </summary>
		public bool PrevButtonVisible
		{
			get
			{
				return m_button_back.Visible;
			}

			set
			{
				m_button_back.Visible = value;
			}
		}

		/// <summary>
		/// Moves one page back. On a page with no previous page nothing changes except focus. The
		/// page being left is saved only after the new page is shown and the buttons are updated,
		/// and the new page prepares its data last.
		/// </summary>
		private void m_btnPrev_Click(object sender, EventArgs e)
		{
			// Suspend layout while we're laying out the next page
			this.SuspendLayout();

			try
			{
				// If we have a current page, make it invisible and make the next page visible
				if (m_currentPage != null)
				{
					if (m_currentPage.PrevPage != null)
					{
						WizardPage pagePrev = m_currentPage;
						m_currentPage = m_currentPage.PrevPage;

						// The new page is shown before the old one is hidden, so the form is never
						// without a visible page.
						m_currentPage.Visible = true;
						pagePrev.Visible = false;

						// Don't allow anymore going back
						if (m_currentPage.PrevPage == null)
						{
							// The first page never allows Back, whatever its PrevPageEnabled says.
							m_button_back.Enabled = false;
						}
						else
						{
							PrevButtonEnabled = m_currentPage.PrevPageEnabled;
						}

						m_button_next.Text = "&Next >";

						NextButtonEnabled = m_currentPage.NextPageEnabled;
						FinishButtonEnabled = m_currentPage.FinishPageEnabled;
						pagePrev.SaveData();
						m_currentPage.PrepareData();
					}
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.HandledExceptionHandler(ex);
			}
			finally
			{
				// Resume from layout suspend
				this.ResumeLayout(false);
				m_currentPage.Focus();
			}
		}

		/// <summary>
		/// Moves one page forward only if the current page validates; a failed validation keeps the
		/// page and saves nothing. Anything thrown from the inner finally is swallowed by the outer
		/// catch.
		/// </summary>
		private void m_btnNext_Click(object sender, EventArgs e)
		{
			try
			{
				// Suspend layout while we're laying out the next page
				this.SuspendLayout();

				try
				{
					// Page can do validation before moving to the next page
					if (m_currentPage.ValidateData() == false)
					{
						return;
					}

					// If we have a current page, make it invisible and make the next page visible
					if (m_currentPage != null)
					{
						if (m_currentPage.NextPage != null)
						{
							// Suspend the layout again just to be safe
							this.SuspendLayout();

							WizardPage pageCurrent = m_currentPage;
							m_currentPage = m_currentPage.NextPage;

							m_currentPage.Visible = true;
							pageCurrent.Visible = false;

							m_button_next.Text = "&Next >";

							PrevButtonEnabled = m_currentPage.PrevPageEnabled;
							NextButtonEnabled = m_currentPage.NextPageEnabled;
							FinishButtonEnabled = m_currentPage.FinishPageEnabled;
							this.ResumeLayout(false);
							// The page being left saves before the new page prepares, so the new
							// page can read the saved values.
							pageCurrent.SaveData();

							if (pageCurrent.NextPage == null)
							{
								DialogResult = DialogResult.Retry;
								Close();
							}

							m_currentPage.PrepareData();
						}
					}
				}
				catch (Exception ex)
				{
					IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					service.HandledExceptionHandler(ex);
				}
				finally
				{
					// Resume from layout suspend
					this.ResumeLayout(false);
					m_currentPage.Focus();
				}
			}
			catch (Exception)
			{
			}
		}

		private void m_btnCancel_Click(object sender, EventArgs e)
		{
			// Cancel saves no page; only pages already left by Back or Next have saved their data.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Only the current page is validated and saved here, because earlier pages saved when they
		/// were left. On an exception the error is logged and the dialog stays open.
		/// </summary>
		private void m_btnFinish_Click(object sender, EventArgs e)
		{
			try
			{
				// Page can do validation before moving to the next page
				if (m_currentPage.ValidateData() == false)
				{
					return;
				}

				m_currentPage.SaveData();

				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				service.LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// VisibleChanged fires on both show and hide, so each show starts again at the first page.
		/// </summary>
		private void WizardForm_VisibleChanged(object sender, System.EventArgs e)
		{
			FindInitialPage();
		}

		private void WizardWindow_Activated(object sender, System.EventArgs e)
		{
			// make sure the first page is focused
			m_currentPage.Focus();
		}

		private void WizardWindow_KeyDown(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// Performs the action of the Next button
		/// </summary>
		public void ForceNextScreen()
		{
			// Goes through the same validation and saving as a click on Next.
			m_btnNext_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// The page with no PrevPage becomes current and every other page is hidden. Only direct
		/// children of the form are scanned. If several pages lack a PrevPage, the last one in
		/// Controls order wins.
		/// </summary>
		private void FindInitialPage()
		{
			this.SuspendLayout();

			// Find the first page by finding the page
			// that does not have a previous page
			foreach (Control control in this.Controls)
			{
				WizardPage page = control as WizardPage;

				if (page != null)
				{
					if (page.PrevPage == null)
					{
						m_currentPage = page;
						page.Visible = true;
					}
					else
					{
						page.Visible = false;
					}
				}
			}

			// since this wizard can be reused after it's closed
			// reset our buttons (but only if they were copied from the
			// subclassed wizard
			PrevButtonEnabled = m_currentPage.PrevPageEnabled;
			NextButtonEnabled = m_currentPage.NextPageEnabled;
			FinishButtonEnabled = m_currentPage.FinishPageEnabled;

			// Tell the initial page to prepare its data
			if (!m_bOnFormShown)
			{
				m_currentPage.PrepareData();
				m_bOnFormShown = true;
			}

			this.ResumeLayout(false);
		}

		#region Constructor

		/// <summary>
		/// Instantiate the wizard form 
		/// </summary>
		public WizardWindow()
		{
			InitializeComponent();
		}

		#endregion

		#region Windows Forms Designer Generated Controls

		private Panel m_panel1;
		private Button m_button_back;
		private Button m_button_next;
		private Button m_button_cancel;
		private Button m_button_finish;
		private Label m_bottomDivider;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			m_panel1 = new System.Windows.Forms.Panel();
			m_button_back = new System.Windows.Forms.Button();
			m_button_next = new System.Windows.Forms.Button();
			m_button_cancel = new System.Windows.Forms.Button();
			m_bottomDivider = new System.Windows.Forms.Label();
			m_button_finish = new System.Windows.Forms.Button();
			m_panel1.SuspendLayout();
			this.SuspendLayout();
			//
			//m_button_cancel
			//
			m_button_cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			m_button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			m_button_cancel.Location = new System.Drawing.Point(285, 16);
			m_button_cancel.Name = "_cancelButton";
			m_button_cancel.Size = new System.Drawing.Size(75, 25);
			m_button_cancel.TabIndex = 20;
			m_button_cancel.Text = "Cancel";
			this.m_button_cancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			//
			//m_button_back
			//
			m_button_back.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			m_button_back.Location = new System.Drawing.Point(372, 16);
			m_button_back.Name = "_backButton";
			m_button_back.Size = new System.Drawing.Size(75, 25);
			m_button_back.TabIndex = 21;
			m_button_back.Text = "< &Back";
			this.m_button_back.Click += new System.EventHandler(this.m_btnPrev_Click);
			//
			//m_button_next
			//
			m_button_next.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			m_button_next.Location = new System.Drawing.Point(448, 16);
			m_button_next.Name = "_nextButton";
			m_button_next.Size = new System.Drawing.Size(75, 25);
			m_button_next.TabIndex = 22;
			m_button_next.Text = "&Next >";
			this.m_button_next.Click += new System.EventHandler(this.m_btnNext_Click);
			//
			//m_bottomDivider
			//
			m_bottomDivider.Dock = System.Windows.Forms.DockStyle.Top;
			m_bottomDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			m_bottomDivider.Location = new System.Drawing.Point(0, 0);
			m_bottomDivider.Name = "_bottomDivider";
			m_bottomDivider.Size = new System.Drawing.Size(620, 1);
			m_bottomDivider.TabStop = false;
			//
			//m_button_finish
			//
			m_button_finish.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			m_button_finish.Location = new System.Drawing.Point(535, 16);
			m_button_finish.Name = "_finishButton";
			m_button_finish.Size = new System.Drawing.Size(75, 25);
			m_button_finish.TabIndex = 23;
			m_button_finish.Text = "&Finish";
			this.m_button_finish.Click += new System.EventHandler(this.m_btnFinish_Click);
			//
			//m_panel1
			//
			m_panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			m_panel1.Location = new System.Drawing.Point(0, 304);
			m_panel1.Name = "_bottomPanel";
			m_panel1.Size = new System.Drawing.Size(620, 56);
			m_panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
			m_button_finish,
			m_bottomDivider,
			m_button_back,
			m_button_next,
			m_button_cancel});
			m_panel1.TabStop = false;
			//
			//WizardWindow
			//
			this.AcceptButton = m_button_next;
			this.CancelButton = m_button_cancel;
			this.ClientSize = new System.Drawing.Size(620, 428);
			this.ControlBox = true;
			this.Controls.AddRange(new System.Windows.Forms.Control[] { m_panel1 });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "WizardWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WizardWindow";
			this.VisibleChanged += new System.EventHandler(this.WizardForm_VisibleChanged);
			this.Activated += new System.EventHandler(this.WizardWindow_Activated);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.WizardWindow_KeyDown);
			m_panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Clean up any resources being used

		/// <summary>
		/// Clean up any resources being used.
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

		#endregion

		private WizardPage m_currentPage; // This is set to the current page
		private bool m_bOnFormShown;
	}
}
