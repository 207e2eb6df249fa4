/*
 * Lets the user pick which rule updates to publish on a wizard page. When the page is prepared
 * with an empty grid, it scans each subfolder of the installed application's Updates folder for an
 * UpdateConfig.xml, turns its root attributes into RuleUpdateInfo rows and binds them to the grid.
 * A row is checked by pressing and releasing the mouse on its checkbox, or with the Space key.
 * Checking a row whose SDK version folder already exists under the shared Updates folder first
 * asks whether to overwrite it. Clicking a description opens its URL through the shell, and on
 * save the checked rows are handed to the owning PublishWizard.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Gui.Wizards;
using TalreLio.CodeItRight.RuleDesigner.Wizards;

#pragma warning disable 1591
namespace Holders
{
	#region RuleUpdatesPage
	/// <summary>
	/// Wizard page listing the rule updates that can be published.
	/// </summary>
	internal sealed class RuleUpdatesPage : CommonPage
	{
		#region Constants

		/// <summary>
		/// Shown by BeforeCellUpdate when a row is about to be checked while a folder named after
		/// its SDK version already exists in the shared Updates folder.
		/// </summary>
		private const string RulePublishMessage =
			"This rule update has already been published into the target directory.\n\nDo you want to overwrite the existing published rule update?";

		#endregion

		#region Controls

		private System.Windows.Forms.Label InfoLabel;
		/// <summary>
		/// Bound in UpdateRuleData to an ArrayList of RuleUpdateInfo objects, which SaveData reads
		/// back to find the checked rows.
		/// </summary>
		private Infragistics.Win.UltraWinGrid.UltraGrid RuleUpdateUltraGrid;

		#endregion

		#region LastMouseDownCell

		/// <summary>
		/// Checkbox cell under the latest left-button press, or null; MouseUp compares against it
		/// to decide whether to toggle.
		/// </summary>
		private Infragistics.Win.UltraWinGrid.UltraGridCell lastMouseDownCell = null;

		#endregion

		#region Construction & Destruction

		public RuleUpdatesPage()
		{
			// This call is required by the Windows Form Designer.
			this.InitializeComponent();

			// Caption the wizard uses for this page.
			this.PageCaption = "Rule Updates";
		}

		#region InitializeComponent
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.InfoLabel = new Label();
			this.RuleUpdateUltraGrid = new UltraGrid();
			((System.ComponentModel.ISupportInitialize) (this.RuleUpdateUltraGrid)).BeginInit();
			this.CenterPanel.SuspendLayout();
			// 
			// InfoLabel
			// 
			this.InfoLabel.Location = new System.Drawing.Point(13, 12);
			this.InfoLabel.Name = "InfoLabel";
			this.InfoLabel.Size = new System.Drawing.Size(318, 24);
			this.InfoLabel.TabIndex = 1;
			this.InfoLabel.Text = "Select Rule Updates to publish from the list:";
			// 
			// RuleUpdateUltraGrid
			// 
			this.RuleUpdateUltraGrid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.RuleUpdateUltraGrid.Cursor = Cursors.Default;
			this.RuleUpdateUltraGrid.Font = new System.Drawing.Font("Tahoma", 8.25f);
			this.RuleUpdateUltraGrid.Location = new System.Drawing.Point(13, 38);
			this.RuleUpdateUltraGrid.Name = "RuleUpdateUltraGrid";
			this.RuleUpdateUltraGrid.Size = new System.Drawing.Size(419, 321);
			this.RuleUpdateUltraGrid.TabIndex = 2;
			this.RuleUpdateUltraGrid.InitializeLayout +=
				new InitializeLayoutEventHandler(this.RuleUpdateUltraGrid_InitializeLayout);
			this.RuleUpdateUltraGrid.MouseDown += new MouseEventHandler(this.RuleUpdateUltraGrid_MouseDown);
			this.RuleUpdateUltraGrid.MouseUp += new MouseEventHandler(this.RuleUpdateUltraGrid_MouseUp);
			this.RuleUpdateUltraGrid.BeforeCellUpdate +=
				new BeforeCellUpdateEventHandler(this.RuleUpdateUltraGrid_BeforeCellUpdate);
			this.RuleUpdateUltraGrid.InitializeRow +=
				new InitializeRowEventHandler(this.RuleUpdateUltraGrid_InitializeRow);
			this.RuleUpdateUltraGrid.KeyUp += new KeyEventHandler(this.RuleUpdateUltraGrid_KeyUp);
			// 
			// CenterPanel
			// 
			this.CenterPanel.Controls.Add(this.RuleUpdateUltraGrid);
			this.CenterPanel.Controls.Add(this.InfoLabel);
			this.CenterPanel.Location = new Point(175, 0);
			this.CenterPanel.Name = "CenterPanel";
			this.CenterPanel.Size = new Size(445, 394);
			// 
			// RuleUpdatesPage
			// 
			this.Name = "RuleUpdatesPage";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			((System.ComponentModel.ISupportInitialize) (this.RuleUpdateUltraGrid)).EndInit();
			this.CenterPanel.ResumeLayout(false);
		}
		#endregion

		#endregion

		#region Event handling

		#region RuleUpdateUltraGrid

		#region BeforeCellUpdate

		/// <summary>
		/// Guards only the Checked column. The cell still holds its old value here, so false means
		/// the row is about to be checked; unchecking never prompts. The cast requires the cell to
		/// hold a bool.
		/// </summary>
		private void RuleUpdateUltraGrid_BeforeCellUpdate(object sender, BeforeCellUpdateEventArgs e)
		{
			UltraGridCell cell = e.Cell;
			if (cell.Column.Key == "Checked")
			{
				// cell value will be modified
				if (!((bool) cell.Value))
				{
					// will be enabled, check if
					// published version is newer
					RuleUpdateInfo info =
						(RuleUpdateInfo) cell.Row.ListObject;

					if (info != null)
					{
						// A folder named after the SDK version in the shared Updates folder counts
						// as already published, and only then is the overwrite question asked. If
						// no message service is registered, the change goes through without a
						// prompt.
						if (this.SdkRuleNewer(info.SdkVersion))
						{
							IMessageService msrv =
								(IMessageService) ServiceManager.Services.GetService(
								typeof (IMessageService));
							if (msrv != null)
							{
								// A false answer cancels the edit, so the checkbox stays
								// unchecked.
								if (!msrv.AskQuestion(this,
									RulePublishMessage, Constants.ApplicationShortName, 
									MessageBoxButtons.YesNoCancel))
								{
									// cancel update
									e.Cancel = true;
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region MouseDown / MouseUp

		/// <summary>
		/// Toggles only when the left button is pressed and released over the same checkbox cell.
		/// Pressing on a checkbox and releasing elsewhere leaves it unchanged. Cells that are not
		/// AllowEdit are never flipped.
		/// </summary>
		private void RuleUpdateUltraGrid_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				UltraGridCell cell = this.GetCell(
					new Point(e.X, e.Y));
				if (cell != null)
				{
					if (cell == this.lastMouseDownCell)
					{
						if (cell.Activation == Activation.AllowEdit)
						{
							// set enable / disable
							cell.Value = !Convert.ToBoolean(
								cell.Value);

							// Clearing the saved cell means a further MouseUp without a new press
							// does not toggle again.
							this.lastMouseDownCell = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// KeyData must equal Keys.Space exactly, so Space with Shift, Ctrl or Alt is ignored. The
		/// active row's Checked cell is flipped even when another column has focus.
		/// </summary>
		private void RuleUpdateUltraGrid_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Space)
			{
				// get row for selected cell
				UltraGridRow row = this.RuleUpdateUltraGrid.ActiveRow;
				if (row != null)
				{
					// get cell to update
					UltraGridCell checkedCell =
						row.Cells["Checked"];

					// keyboard key toggles checkbox state
					checkedCell.Value = !(bool) checkedCell.Value;

					// mark event as handled
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Records the left-pressed checkbox cell for MouseUp. A press with any button on a
		/// Description cell also opens that update's URL.
		/// </summary>
		private void RuleUpdateUltraGrid_MouseDown(object sender, MouseEventArgs e)
		{
			UltraGridCell selectedCell = this.GetCell(
				new Point(e.X, e.Y));

			// save cell for later use
			if (e.Button == MouseButtons.Left)
			{
				// Stored even when null, so a left press outside a checkbox cancels a pending
				// toggle.
				this.lastMouseDownCell = selectedCell;
			}

			// GetCell finds only cells under a checkbox, so cells in other columns, such as
			// Description, need a plain hit test.
			if (selectedCell == null)
			{
				// look up the cell under the pointer for columns without a checkbox
				UIElement element = this.RuleUpdateUltraGrid.DisplayLayout.UIElement.ElementFromPoint(
					new Point(e.X, e.Y));
				if (element != null)
				{
					selectedCell = element.GetContext(typeof(UltraGridCell)) as UltraGridCell;
				}
			}

			if (selectedCell != null)
			{
				if (selectedCell.Column.Key == "Description")
				{
					// user clicked on column with description
					// -> start publish page to view description
					RuleUpdateInfo info = selectedCell.Row.ListObject as RuleUpdateInfo;

					if (info != null)
					{
						try
						{
							ProcessStartInfo start =
								new ProcessStartInfo();
							// With shell execute the URL is handed to the shell, which opens it
							// with its registered handler, such as the default browser.
							start.UseShellExecute = true;
							start.FileName = info.Url;
							start.WindowStyle = ProcessWindowStyle.Normal;

							Process process = Process.Start(start);
						}
						catch (InsufficientMemoryException)
						{
							// Memory exhaustion is rethrown. Any other failure to start, such as a
							// bad URL, is logged and the click is ignored.
							throw;
						}
						catch (OutOfMemoryException)
						{
							throw;
						}
						catch (Exception ex)
						{
							IHandledExceptionService exsvc =
								(IHandledExceptionService) ServiceManager.Services.GetService(
								typeof (IHandledExceptionService));

							exsvc.LogExceptionHandler(ex);
						}
					}
				}
			}
		}

		#endregion

		#region InitializeRow

		/// <summary>
		/// Runs for each bound row. The Checked cell is made editable per row, while the
		/// Description column is activate-only (see InitializeLayout), so its cells react to clicks
		/// but cannot be edited.
		/// </summary>
		private void RuleUpdateUltraGrid_InitializeRow(object sender, InitializeRowEventArgs e)
		{
			// checkbox can be edited
			UltraGridCell checkedCell = e.Row.Cells["Checked"];
			checkedCell.Activation = Activation.AllowEdit;

			// description shows the url as tooltip
			UltraGridCell descriptionCell = e.Row.Cells["Description"];
			if (descriptionCell != null)
			{
				RuleUpdateInfo info = e.Row.ListObject as RuleUpdateInfo;
				if (info != null)
				{
					descriptionCell.ToolTipText = info.Url;
				}
			}
		}

		#endregion

		#region InitializeLayout

		/// <summary>
		/// Configures the single band built from RuleUpdateInfo. Four properties are hidden; the
		/// rest are shown in the order Checked, Description, Date and Status, sorted by Date in
		/// descending order, and the first row is selected.
		/// </summary>
		private void RuleUpdateUltraGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			UltraGridLayout layout = e.Layout;
			UltraGridBand band = layout.Bands[0];

			this.RuleUpdateUltraGrid.SupportThemes = true;
			// tab leaves the grid
			layout.TabNavigation = TabNavigation.NextControl;
			// show scrollbars when needed
			layout.Scrollbars = Scrollbars.Automatic;
			// single scroll region only
			layout.MaxColScrollRegions = 1;
			layout.MaxRowScrollRegions = 1;

			// column properties
			UltraGridColumn column = null;

			// Do not show url
			column = band.Columns["Url"];
			// Hidden columns stay in the bound objects, so code can still read them; Url feeds the
			// tooltip and the link, and SdkVersion the overwrite check.
			column.Hidden = true;
			// Do not show directory
			column = band.Columns["Directory"];
			column.Hidden = true;
			// Do not show sdk version
			column = band.Columns["SdkVersion"];
			column.Hidden = true;
			// Do not show publish state
			column = band.Columns["IsPublished"];
			column.Hidden = true;

			// checkbox to select publish update
			column = band.Columns["Checked"];
			// center cell content
			column.CellAppearance.TextHAlign = HAlign.Center;
			column.CellAppearance.TextVAlign = VAlign.Middle;
			// no header text
			column.Header.Caption = string.Empty;
			// size
			column.Width = 30;
			column.MaxWidth = 20;
			column.Header.Fixed = true;
			// allow resizing
			column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;

			// description column
			column = band.Columns["Description"];
			// allow resizing
			column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
			column.Format = "g";
			// align cell content
			column.CellAppearance.TextHAlign = HAlign.Left;
			column.CellAppearance.TextVAlign = VAlign.Middle;
			// header
			column.Header.Caption = "Description";
			column.Header.Appearance.TextHAlign = HAlign.Center;
			column.Header.Appearance.TextHAlign = HAlign.Center;
			column.Header.Fixed = true;
			column.Width = 180;
			column.MaxWidth = 100;
			// Keeps description text read-only; clicks on it are handled in MouseDown.
			column.Activation = Activation.ActivateOnly;

			// show description as link
			column.CellAppearance.Cursor = Cursors.Hand;
			column.CellAppearance.FontData.Underline = DefaultableBoolean.True;
			column.CellAppearance.ForeColor = Color.Blue;

			// date column
			column = band.Columns["Date"];
			// allow resizing
			column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
			column.Format = "MM/dd/yyyy";
			// align cell content
			column.CellAppearance.TextHAlign = HAlign.Left;
			column.CellAppearance.TextVAlign = VAlign.Middle;
			// header
			column.Header.Caption = "Date";
			column.Header.Appearance.TextHAlign = HAlign.Center;
			column.Header.Appearance.TextHAlign = HAlign.Center;
			column.Header.Fixed = true;
			column.Width = 80;
			column.MaxWidth = 60;

			// status column
			column = band.Columns["Status"];
			// allow resizing
			column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
			column.Format = "g";
			// align cell content
			column.CellAppearance.TextHAlign = HAlign.Left;
			column.CellAppearance.TextVAlign = VAlign.Middle;
			// header
			column.Header.Caption = "Status";
			column.Header.Appearance.TextHAlign = HAlign.Center;
			column.Header.Appearance.TextHAlign = HAlign.Center;
			column.Header.Fixed = true;
			column.Width = 80;
			column.MaxWidth = 60;

			// set order for columns
			band.Columns["Checked"].Header.VisiblePosition = 1;
			band.Columns["Description"].Header.VisiblePosition = 2;
			band.Columns["Date"].Header.VisiblePosition = 3;
			band.Columns["Status"].Header.VisiblePosition = 4;

			// fill all space
			layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;

			this.RuleUpdateUltraGrid.SyncWithCurrencyManager = true;
			layout.ScrollStyle = ScrollStyle.Immediate;

			band.Override.CellAppearance.BorderColor = SystemColors.ControlLight;
			band.Override.RowAppearance.BorderColor = SystemColors.Control;

			// selection and click behaviour
			layout.Override.AllowUpdate = DefaultableBoolean.True;
			layout.Override.SelectTypeCell = SelectType.None;
			layout.Override.SelectTypeCol = SelectType.None;
			layout.Override.SelectTypeGroupByRow = SelectType.None;
			layout.Override.SelectTypeRow = SelectType.Single;
			layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
			layout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
			layout.Override.BorderStyleRow = UIElementBorderStyle.Dotted;
			// disable deleting rows
			layout.Override.AllowDelete = DefaultableBoolean.False;
			// A cell click selects the whole row instead of entering edit mode; checkbox toggling
			// is handled in MouseUp and KeyUp.
			layout.Override.CellClickAction = CellClickAction.RowSelect;

			// apply styles
			Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
			appearance.BackColor = SystemColors.Window;
			appearance.BorderColor = SystemColors.ControlDark;
			layout.Appearance = appearance;

			layout.Override.HeaderAppearance.FontData.Bold = DefaultableBoolean.True;
			layout.Override.AllowColSizing = AllowColSizing.Free;
			layout.RowConnectorStyle = RowConnectorStyle.Dotted;
			layout.RowConnectorColor = SystemColors.ControlDark;
			layout.Override.RowFilterMode = RowFilterMode.AllRowsInBand;

			// no filtering
			this.RuleUpdateUltraGrid.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;

			foreach (UltraGridColumn col in band.Columns)
			{
				col.Header.Appearance.ImageBackgroundAlpha = Infragistics.Win.Alpha.Transparent;
			}

			// sort by date, newest first
			int index = band.SortedColumns.Add("Date", true, false);

			// The first row is made active and selected, so the list opens with a highlighted row
			// and Space has a row to act on right away.
			if (this.RuleUpdateUltraGrid.Rows != null)
			{
				if (this.RuleUpdateUltraGrid.Rows.Count > 0)
				{
					this.RuleUpdateUltraGrid.Selected.Rows.Clear();
					this.RuleUpdateUltraGrid.Selected.Cells.Clear();
					this.RuleUpdateUltraGrid.Selected.Columns.Clear();

					// set active row
					UltraGridRow row = this.RuleUpdateUltraGrid.Rows[0];
					if (row != null)
					{
						this.RuleUpdateUltraGrid.ActiveRow = row;

						this.RuleUpdateUltraGrid.ActiveRow.Selected = true;
					}
				}
			}
		}
		#endregion

		#endregion

		#endregion

		#region Public Interface

		#region CommonPage Members

		/// <summary>
		/// Loads updates only when hosted by a PublishWizard and the grid has no rows, so returning
		/// to the page keeps the user's check marks. If no updates were found, the scan runs again
		/// on each visit.
		/// </summary>
		public override void PrepareData()
		{
			PublishWizard wr = this.Window as PublishWizard;
			if (wr != null)
			{
				if (this.RuleUpdateUltraGrid.Rows.Count == 0)
				{
					this.UpdateRuleData();
				}
			}
		}

		public override bool ValidateData()
		{
			// The page never blocks the wizard; an empty selection is accepted.
			return true;
		}

		/// <summary>
		/// Passes the checked rows to the wizard as an array, in data-source order rather than the
		/// grid's sorted order. With none checked, an empty array is passed. Nothing is saved if
		/// the grid was never bound to an ArrayList.
		/// </summary>
		public override void SaveData()
		{
			PublishWizard wr = this.Window as PublishWizard;
			if (wr != null)
			{
				// get existing updates
				ArrayList updates = this.RuleUpdateUltraGrid.DataSource as ArrayList;
				if (updates != null)
				{
					// collect checked updates
					ArrayList checkedUpdates = new ArrayList();

					int updateCount = updates.Count;
					for (int i = 0; i < updateCount; i++)
					{
						RuleUpdateInfo info = (RuleUpdateInfo) updates[i];
						// use only checked updates to publish
						if (info.Checked)
						{
							checkedUpdates.Add(info);
						}
					}

					RuleUpdateInfo[] finalUpdates = new RuleUpdateInfo[checkedUpdates.Count];
					checkedUpdates.CopyTo(finalUpdates, 0);

					// save updates
					wr.SetUpdates(finalUpdates);
				}
			}
		}

		#endregion

		#region private Methods

		#region UpdateRuleData

		/// <summary>
		/// Each direct subfolder of the installed application's Updates folder is one candidate
		/// update; subfolders A and B, each with a valid UpdateConfig.xml, give two rows. The grid
		/// is bound even if the list is empty, and stays unbound if either folder is missing.
		/// </summary>
		private void UpdateRuleData()
		{
			string appDir = FileUtilityService.InstalledAppPath;

			// only if directory exits
			if (Directory.Exists(appDir))
			{
				string updateDir = Path.Combine(appDir, "Updates");
				if (Directory.Exists(updateDir))
				{
					DirectoryInfo rootPath = new DirectoryInfo(updateDir);
					DirectoryInfo[] childPaths = rootPath.GetDirectories();

					if (childPaths != null)
					{
						int childArray = childPaths.Length;
						ArrayList list = new ArrayList(childArray);
						for (int i = 0; i < childArray; i++)
						{
							string rulesSubFolder = childPaths[i].FullName;
							this.PrepareUpdates(list, rulesSubFolder);
						}

						this.RuleUpdateUltraGrid.DataSource = list;
					}
				}
			}
		}

		#endregion

		#region PrepareUpdates

		/// <summary>
		/// Reads the sdkVersion, url, description and date attributes of the root CirRuleUpdate
		/// element in UpdateConfig.xml. A folder without the file, or missing any of the four
		/// attributes, adds nothing to the list.
		/// </summary>
		private void PrepareUpdates(ArrayList list, string currentFolder)
		{
			if (Directory.Exists(currentFolder))
			{
				try
				{
					string infoFile = Path.Combine(currentFolder, "UpdateConfig.xml");
					if (File.Exists(infoFile))
					{
						XmlDocument doc = new XmlDocument();
						// With no resolver, external DTDs or entities referenced by the file are
						// not fetched.
						doc.XmlResolver = null;
						doc.Load(infoFile);
						if (doc != null)
						{
							// read version, etc. and add to the control's data source
							XmlNode sdkVersionNode = doc.SelectSingleNode("CirRuleUpdate/@sdkVersion");
							XmlNode urlNode = doc.SelectSingleNode("CirRuleUpdate/@url");
							XmlNode descriptionNode = doc.SelectSingleNode("CirRuleUpdate/@description");
							XmlNode dateNode = doc.SelectSingleNode("CirRuleUpdate/@date");

							if (sdkVersionNode != null && urlNode != null && descriptionNode != null && dateNode != null)
							{
								// The row's published flag is the result of the same
								// folder-existence check that BeforeCellUpdate uses.
								bool publish = this.SdkRuleNewer(sdkVersionNode.InnerText);

								// The date attribute must be eight digits in yyyyMMdd form; it is
								// stored as a short date string in the current culture. A
								// malformed date throws, is caught below, and that folder is
								// skipped.
								RuleUpdateInfo updt = new RuleUpdateInfo(
									true, sdkVersionNode.InnerText,
									descriptionNode.InnerText,
									DateTime.ParseExact(dateNode.InnerText, "yyyyMMdd",
									System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat).ToShortDateString(),
									urlNode.InnerText, currentFolder, publish);

								// add to collection
								list.Add(updt);
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Errors are caught per folder, so one broken update is logged and the rest
					// still load.
					UnhandledExceptionManager.LogExceptionHandler(ex);
				}
			}
		}

		#endregion

		#region SdkRuleNewer

		/// <summary>
		/// Compares no version numbers. It returns true only when a folder named exactly after
		/// sdkVersion exists under the shared Updates folder, and false when that folder or its
		/// parents are missing.
		/// </summary>
		private bool SdkRuleNewer(string sdkVersion)
		{
			string sharedFolder = Constants.Folder.SharedFolder;
			if (Directory.Exists(sharedFolder))
			{
				string updatesFolder = Path.Combine(sharedFolder, "Updates");
				if (Directory.Exists(updatesFolder))
				{
					return Directory.Exists(Path.Combine(updatesFolder, sdkVersion));
				}
			}

			return false;
		}

		#endregion

		#region GetCell

		/// <summary>
		/// Hit-tests the grid and returns a cell only when the point lies on or inside a checkbox
		/// element. Any other point, including blank space in a Checked cell, gives null.
		/// </summary>
		private UltraGridCell GetCell(Point point)
		{
			UIElement element = this.RuleUpdateUltraGrid.DisplayLayout.UIElement.ElementFromPoint(point);
			if (element != null)
			{
				CheckBoxUIElement control = element.GetAncestor(typeof(CheckBoxUIElement)) as CheckBoxUIElement;
				if (control != null)
				{
					UltraGridCell cell = control.GetContext(typeof(UltraGridCell), true) as UltraGridCell;
					if (cell != null)
					{
						return cell;
					}
				}
			}

			return null;
		}
		#endregion

		#endregion

		#endregion
	}
	#endregion
}
#pragma warning restore 1591
