/*
 * A panel holding one "Add..." button that lets the user pick files and append them to the code
 * review service's file list. The button is shown or hidden by comparing how many files that
 * service holds with how many project files the open solution has. The panel subscribes to the
 * theme service's change event to reapply its style set, and removes that handler when disposed.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Collections;

#endregion

namespace Singletons
{
	internal sealed class AddNewButtonPanel : UltraPanel
	{
		/// <summary>
		/// The panel's only child control; UpdateButtonState toggles its Visible flag.
		/// </summary>
		private UltraButton addNewButton;

		#region Constructors/Destructors

		public AddNewButtonPanel()
		{
			var appearance = new Infragistics.Win.Appearance();
			appearance.BackColor = Color.White;
			appearance.TextHAlign = HAlign.Left;
			appearance.TextVAlign = VAlign.Middle;

			addNewButton = new UltraButton();
			addNewButton.Appearance = appearance;
			addNewButton.Selectable = false;
			addNewButton.BackColor = Color.White;
			addNewButton.Location = new Point(20, 7);
			addNewButton.Name = "AddNewButton";
			addNewButton.Parent = this;
			addNewButton.Size = new Size(85, 26);
			addNewButton.TabIndex = 1;
			addNewButton.Text = "&Add...";
			addNewButton.Click += new EventHandler(AddNewButtonClick);
			ClientArea.Controls.Add(addNewButton);
			
			// This must run after the button is created, because it reads and sets
			// addNewButton.Visible.
			UpdateButtonState();
			IThemeService2 ts = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
			if (ts != null)
			{
				// The handler stays attached until Dispose removes it.
				ts.ThemeChanged += ThemeChangedHandler;
			}
			UpdateIcons();
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Dispose looks the service up again and detaches the handler, so the service stops
			// calling into a disposed panel.
			IThemeService2 ts = (IThemeService2)ServiceManager.Services.GetService(typeof(IThemeService2));
			if (ts != null)
			{
				ts.ThemeChanged -= ThemeChangedHandler;
			}
		}
		
		#endregion

		/// <summary>
		/// The check compares counts only, not which files they are. For example, 12 project files
		/// and 12 collected files hide the button, while 11 collected files show it. With no open
		/// solution, or a null list or collection, the button is shown.
		/// </summary>
		internal void UpdateButtonState()
		{
			bool buttonAdded = false;
			CodeReviewService drp = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
			FileCollection col = drp.GetFiles() as FileCollection;
			IProjectService pserv = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			ISolution solInfo = pserv.CurrentOpenSolution;
			if (solInfo != null)
			{
				ProjectFileListDictionary pfld = solInfo.GetAllProjectFiles();
				if (pfld != null && col != null)
				{
					if (pfld.Count == col.Count)
						buttonAdded = true;
				}
			}
			if (buttonAdded)
			{
				if (addNewButton.Visible)
					addNewButton.Visible = false;
			}
			else if (!buttonAdded)
			{
				if (!addNewButton.Visible)
					addNewButton.Visible = true;
			}
		}

		#region Buttons

		#region Buttons ; Add

		void AddNewButtonClick(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// The wrapper around the host application object becomes the owner window for the
				// modal file dialog.
				var win = new TalreLio.Core.Utils.WinWrapper();
				var ambServ = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				win.applicationObject = ambServ.ApplicationObject;
				
				using (FileSelectionDialog rulesDialog = new FileSelectionDialog())
				{
					if (rulesDialog.ShowDialog(win) == DialogResult.OK)
					{
						FileCollection fcol = rulesDialog.GetNewCollection();
						if (fcol != null)
						{
							if (fcol.Count > 0)
							{
								CodeReviewService ruleProvSer = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
								ruleProvSer.ShowSourceCodeStatusBar(true);
								FileCollection col = ruleProvSer.GetFiles() as FileCollection;
								// If the service has no collection yet, the new selection becomes
								// its list. Otherwise the selection is appended and the combined
								// list is set back.
								if (col == null)
									ruleProvSer.SetFiles(fcol);
								else
								{
									col.AddRange(fcol);
									ruleProvSer.SetFiles(col);
								}
								// Visibility is recomputed because the added files may now match
								// the project file count.
								UpdateButtonState();
							}
						}
					}
				}
			}
			finally
			{
				// The finally block restores the cursor even if the dialog or the service calls
				// throw.
				Cursor.Current = Cursors.Default;
			}
		}
		#endregion Buttons ; Add

		#endregion Buttons

		#region Method : ThemeChangedHandler ; Setups Theme

		/// <summary>
		/// Called when the theme is changed.
		/// </summary>
		void ThemeChangedHandler(object sender, System.EventArgs e)
		{
			UpdateIcons();
		}

		/// <summary>
		/// Applies the style set to the panel and the button.
		/// </summary>
		void UpdateIcons()
		{
			this.StyleSetName = "TalreLio";
			addNewButton.StyleSetName = "TalreLio";
		}

		#endregion Method : ThemeChangedHandler ; Setups Theme
	}
}
