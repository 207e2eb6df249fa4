/*
 * Runs a multi-page wizard dialog. On Load it picks the WizardPage child with no previous page as
 * the starting page, shows it and hides the others. From then on, _firstPage holds the page
 * currently shown. Back and Next swap visibility along the pages' PrevPage and NextPage links,
 * save the page being left and prepare the page entered. After each move the button enabled states
 * are copied from the new page's flags. Finish validates and saves the current page and then
 * closes with OK, while Cancel closes with Cancel.
 */
using System;
using System.Windows.Forms;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Workspace.Controls;

namespace TalreLio.Core.Workspace.Wizards {
	public sealed partial class WizardWindow : XPStyleForm {
		public WizardWindow() {
			InitializeComponent();
		}

		#region Properties

		public Panel BottonPanel {
			get {
				return _bottomPanel;
			}
		}

		public bool CancelButtonEnabled {
			get {
				return _cancelButton.Enabled;
			}
			set {
				_cancelButton.Enabled = value;
			}
		}

		public bool FinishButtonEnabled {
			get {
				return _finishButton.Enabled;
			}
			set {
				_finishButton.Enabled = value;
			}
		}

		public bool NextButtonEnabled {
			get {
				return _nextButton.Enabled;
			}
			set {
				_nextButton.Enabled = value;
			}
		}

		public bool PrevButtonEnabled {
			get {
				return _backButton.Enabled;
			}
			set {
				_backButton.Enabled = value;
			}
		}

		public bool CancelButtonVisible {
			get {
				return _cancelButton.Visible;
			}
			set {
				_cancelButton.Visible = value;

				// Registering the button again keeps Esc bound to Cancel when it is shown again.
				if (value)
					CancelButton = _cancelButton;
			}
		}

		public bool FinishButtonVisible {
			get {
				return _finishButton.Visible;
			}
			set {
				_finishButton.Visible = value;

				// Showing Finish makes Enter trigger it instead of Next, which the designer set as
				// AcceptButton; hiding it again does not give Enter back to Next.
				if (value)
					AcceptButton = _finishButton;
			}
		}

		public bool NextButtonVisible {
			get {
				return _nextButton.Visible;
			}
			set {
				_nextButton.Visible = value;
			}
		}

		public bool PrevButtonVisible {
			get {
				return _backButton.Visible;
			}
			set {
				_backButton.Visible = value;
			}
		}
		#endregion

		#region Control Events

		/// <summary>
		/// With no current page, or no previous page, nothing moves; only the layout resume and the
		/// focus call run.
		/// </summary>
		void _backButton_Click(object sender, EventArgs e) {
			SuspendLayout();

			try {
				if (_firstPage != null) {
					if (_firstPage.PrevPage != null) {
						WizardPage temp = _firstPage;
						_firstPage = _firstPage.PrevPage;

						_firstPage.Visible = true;
						temp.Visible = false;

						// On the first page, Back is forced off whatever that page's
						// PrevPageEnabled flag says.
						if (_firstPage.PrevPage == null)
							_backButton.Enabled = false;
						else
							PrevButtonEnabled = _firstPage.PrevPageEnabled;

						_nextButton.Text = "&Next >";
						NextButtonEnabled = _firstPage.NextPageEnabled;
						FinishButtonEnabled = _firstPage.FinishPageEnabled;

						// The page being left saves before the page entered prepares, so
						// PrepareData can read what SaveData just stored.
						temp.SaveData();
						// Obtener la información del actual control
						_firstPage.PrepareData();
					}
				}
			}
			catch(Exception ex) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
			}
			finally {
				ResumeLayout(false);
				_firstPage.Focus();
			}
		}

		void _nextButton_Click(object sender, EventArgs e) {
			try {
				SuspendLayout();

				try {
					// A page that fails validation keeps the wizard where it is, and the finally
					// block still resumes layout and refocuses the page.
					if (!_firstPage.ValidateData())
						return;

					if (_firstPage != null) {
						if (_firstPage.NextPage != null) {
							WizardPage temp = _firstPage;
							_firstPage = _firstPage.NextPage;

							_firstPage.Visible = true;
							temp.Visible = false;

							_nextButton.Text = "&Next >";
							PrevButtonEnabled = _firstPage.PrevPageEnabled;
							NextButtonEnabled = _firstPage.NextPageEnabled;
							FinishButtonEnabled = _firstPage.FinishPageEnabled;

							temp.SaveData();

							if (temp.NextPage == null) {
								DialogResult = DialogResult.Retry;
								Close();
							}

							// Obtener la información del actual control
							_firstPage.PrepareData();
						}
					}
				}
				catch(Exception ex) {
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(ex);
				}
				finally {
					ResumeLayout(false);
					_firstPage.Focus();
				}
			}
			catch(Exception) {
			}
		}

		void _cancelButton_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}

		void _finishButton_Click(object sender, EventArgs e) {
			try {
				// Failures here go to LogExceptionHandler instead of the HandledExceptionHandler
				// that Back and Next use.
				if (_firstPage.ValidateData()) {
					_firstPage.SaveData();

					DialogResult = DialogResult.OK;
					Close();
				}
			}
			catch(Exception ex) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
			}
		}

		void WizardWindow_Load(object sender, EventArgs e) {
			Initialize();
		}

		void WizardWindow_Shown(object sender, EventArgs e) {
			_firstPage.Focus();
		}

		void WizardWindow_KeyDown(object sender, KeyEventArgs e) {
		}
		#endregion

		public void SetTooltip(Control ctrl, string caption) {
			_tooltip.SetToolTip(ctrl, caption);
		}

		/// <summary>
		/// Runs the same path as a Next click, validation included, so code can advance the wizard
		/// without the user.
		/// </summary>
		public void ForceNextScreen() {
			_nextButton_Click(this, EventArgs.Empty);
		}

		private void Initialize() {
			SuspendLayout();

			foreach(Control ctrl in Controls) {
				WizardPage page = ctrl as WizardPage;
				if (page != null) {
					// If several pages have no previous page, the last one in Controls order
					// becomes the start page.
					if (page.PrevPage == null) {
						_firstPage = page;
						page.Visible = true;
					}
					else
						page.Visible = false;
				}
			}

			PrevButtonEnabled = _firstPage.PrevPageEnabled;
			NextButtonEnabled = _firstPage.NextPageEnabled;
			FinishButtonEnabled = _firstPage.FinishPageEnabled;

			// The flag stops a second Load from preparing the start page again.
			if (!_firstPageLoaded) {
				_firstPage.PrepareData();
				_firstPageLoaded = true;
			}

			ResumeLayout(false);
		}

		#region Dispose
		/// <summary>
		/// The tooltip was created inside components, so disposing the container releases it too.
		/// </summary>
		protected override void Dispose (bool disposing) {
			if (disposing) {
				if (components != null)
					components.Dispose();
			}

			base.Dispose (disposing);
		}
		#endregion
	}
}
