/*
 * Shows rule statistics as a DevExpress pivot grid whose field layout is chosen by a report name
 * read from the property service when the grid is built. RefreshGrid clears all fields and groups,
 * then either builds one of two fixed layouts or, for any other non-empty name, restores a saved
 * XML layout from the report folder. When asked, it then resizes the name and count fields to
 * their content through ConfigureFieldLayout. A display-text handler shows Month values as names
 * of the Month enum. The grid subscribes to the theme service's ThemeChanged event in the
 * constructor and unsubscribes in Dispose.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraPivotGrid;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Controls;
using DevExpress.XtraEditors;

namespace Analysis
{
    internal sealed class PivotReportForm : ThemedPivotGrid
    {
        /// <summary>
        /// Folder searched for saved layouts; a custom report name N maps to the file N.xml inside
        /// it.
        /// </summary>
        private string reportFolder;
        /// <summary>
        /// Selects the layout in RefreshGrid: either one of the two built-in names or the base name
        /// of a saved XML layout.
        /// </summary>
        private string reportName;

        /// <summary>
        /// The report name is read once here, so a later change to the stored property has no
        /// effect on this instance.
        /// </summary>
        public PivotReportForm(string aReportRootDir)
		{
			reportFolder = aReportRootDir;
			
			IPropertyService propService = 
				(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			
			// Falls back to the built-in "Statistics by Rule" layout when no report name has been
			// stored.
			reportName = propService.GetProperty("EEStatisticsDefaultReportName", "Statistics by Rule");

            OptionsView.ShowDataHeaders = true;
            OptionsView.ShowFilterHeaders = true;
            // Every field value passes through this handler, so Month columns show enum names
            // instead of raw values.
            FieldValueDisplayText += new PivotFieldDisplayTextEventHandler(pivotGridControl1_FieldCreateDisplayText);
            ThemeService ts = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            // Without a theme service the grid simply gets no ThemeChanged notifications.
            if (ts != null) ts.ThemeChanged += new EventHandler(HandleSkinChanged);
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            ThemeService ts = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
            // Removing a newly created delegate works because delegate equality compares target
            // and method, so it matches the one added in the constructor.
            if (ts != null) ts.ThemeChanged -= new EventHandler(HandleSkinChanged);
        }

        /// <summary>
        /// Writes the current reportName back under the same key the constructor reads it from.
        /// </summary>
        public override void OnSkinNameChanged()
        {
            IPropertyService propService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            propService.SetProperty("EEStatisticsDefaultReportName", reportName);
        }

        /// <summary>
        /// Looks fields up by their Name, not their FieldName, so only layouts that use these names
        /// get resized. Missing fields are skipped, which keeps this safe after a saved layout
        /// lacking them.
        /// </summary>
        internal void ConfigureFieldLayout()
        {
            PivotGridFieldCollection fields = Fields;
            if (fields != null)
            {
                PivotGridField fld = fields.GetFieldByName("nameField");
                if (fld != null)
                {
                    BestFit(fld);
                }
                fld = fields.GetFieldByName("violationsField");
                if (fld != null)
                {
                    BestFit(fld);
                }
                fld = fields.GetFieldByName("fixesField");
                if (fld != null)
                {
                    BestFit(fld);
                }
                fld = fields.GetFieldByName("failedField");
                if (fld != null)
                {
                    BestFit(fld);
                }
            }
        }

        /// <summary>
        /// firstTime freezes window painting for the whole rebuild, and resetContent adds a
        /// best-fit pass once the rebuild ends.
        /// </summary>
        public override void RefreshGrid(bool firstTime, bool resetContent)
        {
            if (firstTime)
                NativeMethods.LockWindowUpdate(Handle);
            try
            {
                // Batches all field changes into one update, so the grid does not recalculate
                // after every Fields.Add.
                BeginUpdate();

                try
                {
                    // Both built-in layouts add fields from scratch, so removing the old ones
                    // first prevents duplicates when RefreshGrid runs again.
                    Fields.Clear();
                    Groups.Clear();
                    // Header and value fonts are reset on every refresh. In the default branch a
                    // restored full layout may then replace them.
                    Appearance.FieldHeader.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(1)));
                    Appearance.FieldValue.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(1)));
                    // Matching is exact and case-sensitive. Any other string, including a
                    // differently cased built-in name, falls to the default branch and is treated
                    // as a saved layout file.
                    switch (reportName)
                    {
                        // Rows nest as Category, then RuleId, then Name. Columns split by Year,
                        // then Month, both descending. The three counts fill the data area.
                        case "Statistics by Rule":
                            {
                                PivotGridField fld1 = new PivotGridField();
                                fld1.Area = PivotArea.RowArea;
                                fld1.AreaIndex = 0;
                                fld1.Caption = "Category";
                                fld1.FieldName = "Category";
                                fld1.Name = "categoryField";
                                fld1.Width = 100;
                                Fields.Add(fld1);

                                PivotGridField fld2 = new PivotGridField();
                                fld2.Width = 80;
                                fld2.Area = PivotArea.RowArea;
                                fld2.AreaIndex = 1;
                                fld2.Caption = "RuleID";
                                fld2.FieldName = "RuleId";
                                fld2.Name = "ruleIdField";
                                Fields.Add(fld2);

                                PivotGridField fld3 = new PivotGridField();
                                fld3.Area = PivotArea.RowArea;
                                fld3.AreaIndex = 2;
                                fld3.Caption = "Rule Name";
                                fld3.FieldName = "Name";
                                fld3.Name = "nameField";
                                Fields.Add(fld3);

                                PivotGridField fld4 = new PivotGridField();
                                // The same Year column is used twice: as a filter field
                                // ("yearField") here and as a column field ("yearColumnField")
                                // below. Each needs its own PivotGridField with a distinct Name.
                                fld4.Area = PivotArea.FilterArea;
                                fld4.AreaIndex = 0;
                                fld4.Caption = "Year";
                                fld4.FieldName = "Year";
                                fld4.SortOrder = PivotSortOrder.Descending;
                                fld4.Name = "yearField";
                                Fields.Add(fld4);

                                PivotGridField fld5 = new PivotGridField();
                                fld5.Area = PivotArea.FilterArea;
                                // Filter-area indexes here are 0, 2 and 6, not consecutive.
                                fld5.AreaIndex = 2;
                                fld5.Caption = "Rule Title";
                                fld5.FieldName = "Title";
                                fld5.Name = "titleField";
                                Fields.Add(fld5);

                                PivotGridField fld6 = new PivotGridField();
                                fld6.Area = PivotArea.FilterArea;
                                fld6.AreaIndex = 6;
                                fld6.Caption = "Solution Name";
                                fld6.FieldName = "ProjectName";
                                fld6.Name = "projectNameField";
                                fld6.Width = 120;
                                Fields.Add(fld6);

                                PivotGridField fld7 = new PivotGridField();
                                fld7.Area = PivotArea.ColumnArea;
                                fld7.AreaIndex = 0;
                                fld7.Caption = "Year";
                                fld7.FieldName = "Year";
                                fld7.SortOrder = PivotSortOrder.Descending;
                                fld7.Name = "yearColumnField";
                                Fields.Add(fld7);

                                PivotGridField fld8 = new PivotGridField();
                                fld8.Area = PivotArea.ColumnArea;
                                fld8.AreaIndex = 1;
                                fld8.Caption = "Month";
                                fld8.FieldName = "Month";
                                fld8.SortOrder = PivotSortOrder.Descending;
                                fld8.Name = "monthField";
                                Fields.Add(fld8);

                                // The data-area order 0, 1, 2 sets the order of the Violations,
                                // Fixes and Failed cells under each column value.
                                PivotGridField fld9 = new PivotGridField();
                                fld9.Area = PivotArea.DataArea;
                                fld9.AreaIndex = 0;
                                fld9.Caption = "Violations";
                                fld9.FieldName = "Violations";
                                // This Name, like fixesField, failedField and nameField, must
                                // match the lookups in ConfigureFieldLayout for best-fit to apply.
                                fld9.Name = "violationsField";
                                Fields.Add(fld9);

                                PivotGridField fld10 = new PivotGridField();
                                fld10.Area = PivotArea.DataArea;
                                fld10.AreaIndex = 1;
                                fld10.Caption = "Fixes";
                                fld10.FieldName = "Fixes";
                                fld10.Name = "fixesField";
                                Fields.Add(fld10);

                                PivotGridField fld11 = new PivotGridField();
                                fld11.Area = PivotArea.DataArea;
                                fld11.AreaIndex = 2;
                                fld11.Caption = "Failed";
                                fld11.FieldName = "Failed";
                                fld11.Name = "failedField";
                                Fields.Add(fld11);
                            }
                            break;
                        // Same fields and names as the rule layout, but ProjectName moves from the
                        // filter area to the outermost row. Rows nest as solution, Category,
                        // RuleId, Name, so the rule rows repeat under each solution.
                        case "Statistics by Solution":
                            {
                                PivotGridField fld1 = new PivotGridField();
                                fld1.Area = PivotArea.RowArea;
                                fld1.AreaIndex = 0;
                                fld1.Caption = "Solution Name";
                                fld1.FieldName = "ProjectName";
                                fld1.Name = "projectNameField";
                                fld1.Width = 120;
                                Fields.Add(fld1);

                                PivotGridField fld2 = new PivotGridField();
                                fld2.Area = PivotArea.RowArea;
                                fld2.AreaIndex = 1;
                                fld2.Caption = "Category";
                                fld2.FieldName = "Category";
                                fld2.Name = "categoryField";
                                fld2.Width = 100;
                                Fields.Add(fld2);

                                PivotGridField fld3 = new PivotGridField();
                                fld3.Width = 80;
                                fld3.Area = PivotArea.RowArea;
                                fld3.AreaIndex = 2;
                                fld3.Caption = "RuleID";
                                fld3.FieldName = "RuleId";
                                fld3.Name = "ruleIdField";
                                Fields.Add(fld3);

                                PivotGridField fld4 = new PivotGridField();
                                fld4.Area = PivotArea.RowArea;
                                fld4.AreaIndex = 3;
                                fld4.Caption = "Rule Name";
                                fld4.FieldName = "Name";
                                fld4.Name = "nameField";
                                Fields.Add(fld4);

                                PivotGridField fld5 = new PivotGridField();
                                fld5.Area = PivotArea.FilterArea;
                                fld5.AreaIndex = 0;
                                fld5.Caption = "Year";
                                fld5.FieldName = "Year";
                                fld5.SortOrder = PivotSortOrder.Descending;
                                fld5.Name = "yearField";
                                Fields.Add(fld5);

                                PivotGridField fld6 = new PivotGridField();
                                fld6.Area = PivotArea.FilterArea;
                                fld6.AreaIndex = 2;
                                fld6.Caption = "Rule Title";
                                fld6.FieldName = "Title";
                                fld6.Name = "titleField";
                                Fields.Add(fld6);

                                PivotGridField fld7 = new PivotGridField();
                                fld7.Area = PivotArea.ColumnArea;
                                fld7.AreaIndex = 0;
                                fld7.Caption = "Year";
                                fld7.FieldName = "Year";
                                fld7.SortOrder = PivotSortOrder.Descending;
                                fld7.Name = "yearColumnField";
                                Fields.Add(fld7);

                                PivotGridField fld8 = new PivotGridField();
                                fld8.Area = PivotArea.ColumnArea;
                                fld8.AreaIndex = 1;
                                fld8.Caption = "Month";
                                fld8.FieldName = "Month";
                                fld8.SortOrder = PivotSortOrder.Descending;
                                fld8.Name = "monthField";
                                Fields.Add(fld8);

                                PivotGridField fld9 = new PivotGridField();
                                fld9.Area = PivotArea.DataArea;
                                fld9.AreaIndex = 0;
                                fld9.Caption = "Violations";
                                fld9.FieldName = "Violations";
                                fld9.Name = "violationsField";
                                Fields.Add(fld9);

                                PivotGridField fld10 = new PivotGridField();
                                fld10.Area = PivotArea.DataArea;
                                fld10.AreaIndex = 1;
                                fld10.Caption = "Fixes";
                                fld10.FieldName = "Fixes";
                                fld10.Name = "fixesField";
                                Fields.Add(fld10);

                                PivotGridField fld11 = new PivotGridField();
                                fld11.Area = PivotArea.DataArea;
                                fld11.AreaIndex = 2;
                                fld11.Caption = "Failed";
                                fld11.FieldName = "Failed";
                                fld11.Name = "failedField";
                                Fields.Add(fld11);
                            }
                            break;
                        // Any other name is treated as a saved layout. Fields stay cleared if the
                        // name is null or empty, the file is missing, or restoring fails.
                        default:
                            if (reportName != null)
                            {
                                if (reportName.Length > 0)
                                {
                                    // The data source is detached before the saved layout is
                                    // applied, and nothing in this method sets it again.
                                    DataSource = null;
                                    // Example: with reportName "Weekly" the file looked for is
                                    // "Weekly.xml" inside reportFolder.
                                    string absLayoutFileName = Path.Combine(
                                        reportFolder, String.Concat(reportName, ".xml"));
                                    if (File.Exists(absLayoutFileName))
                                    {
                                        try
                                        {
                                            // FullLayout restores every saved layout option, not
                                            // only the fields.
                                            RestoreLayoutFromXml(absLayoutFileName, OptionsLayoutBase.FullLayout);
                                        }
                                        catch (Exception exc)
                                        {
                                            // Restore errors are logged and swallowed, so the
                                            // refresh still applies skin colors and calls
                                            // EndUpdate.
                                            IHandledExceptionService b = (IHandledExceptionService)
                                                ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                            b.LogExceptionHandler(exc);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    // Colors are applied on every path, including when the default branch restored
                    // nothing.
                    ApplySkinColors();
                }
                finally
                {
                    // Runs even if building fields throws, so the grid never stays stuck in update
                    // mode.
                    EndUpdate();
                }

                // Best-fit runs after EndUpdate, on the finished set of fields. Without
                // resetContent, widths stay as set above or as restored.
                if (resetContent)
                    ConfigureFieldLayout();
            }
            finally
            {
                // Unlocks painting only if this call locked it, so nested or later refreshes leave
                // other locks alone.
                if (firstTime)
                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Compares FieldName rather than Name, so any field bound to "Month" is renamed, including
        /// fields from a restored layout.
        /// </summary>
        void pivotGridControl1_FieldCreateDisplayText(object sender, DevExpress.XtraPivotGrid.PivotFieldDisplayTextEventArgs e)
        {
            if (e.Field != null)
            {
                if (String.Equals(e.Field.FieldName, "Month"))
                    e.DisplayText = Enum.GetName(typeof(Month), e.Value);
            }
        }
	}
}
