/*
 * Extends the Infragistics UltraGrid with two routines: an Excel export and a setup of three fixed
 * band columns. ExportToExcel returns at once when there is no excelExporter. Otherwise it passes
 * OnCellExporting to a helper and shows a SplashForm captioned "Exporting to Excel...". It may
 * position that form from an AnalysisTabView found by walking SlotHolder059, then calls
 * StaticHolder58 with the exporter, this grid and the file name. Calls paired in finally blocks
 * run whether or not the export throws. InitializeBandColumns adds and configures "User", "Date"
 * and "Notes" columns only where Holder134 reports them absent.
 */
namespace Singletons {
internal abstract partial class ExportableGrid : Infragistics.Win.UltraWinGrid.UltraGrid
{

    internal void ExportToExcel(string fileName)
    {
        // With no exporter nothing else runs: no helper is called, no form is created and the file
        // name is ignored.
        if (excelExporter == null)
        {
            return;
        }

        // A handler of the same type, wrapping OnCellExporting, is passed to CanyonBox in the
        // outer finally, so this call is matched even when the export fails partway.
        ExporterEventBinder.Invoke(excelExporter,
            new Infragistics.Win.UltraWinGrid.ExcelExport.CellExportingEventHandler(this.OnCellExporting));
        // Matched by the DefaultSlot call with InstanceHolder0363's value in the outer finally.
        DefaultSlot.Call(
            SingletonHolder072.Call());
        try
        {
            // Created outside the inner try, so if this constructor throws, only the outer finally
            // runs.
            SplashForm reformBox = new SplashForm("Exporting to Excel...");
            try
            {
                AnalysisTabView tabView = null;
                // The two branches differ only in chain depth: here it is Call plus two Invoke
                // steps, otherwise Call plus four. Every intermediate result is null-checked, and
                // a null at any step leaves tabView null, so the form is not positioned.
                if (this is AnalysisRequiredPanel)
                {
                    if (SlotHolder059.Call(this) != null)
                    {
                        if (SlotHolder059.Invoke(
                                SlotHolder059.Call(this)) != null)
                        {
                            // The cast throws InvalidCastException if the chain ends in a non-null
                            // object that is not an AnalysisTabView; a null end result simply
                            // casts to null.
                            tabView = (AnalysisTabView)
                                SlotHolder059.Invoke(
                                    SlotHolder059.Invoke(
                                        SlotHolder059.Call(this)));
                        }
                    }
                }
                else
                {
                    if (SlotHolder059.Call(this) != null)
                    {
                        if (SlotHolder059.Invoke(
                                SlotHolder059.Call(this)) != null)
                        {
                            if (SlotHolder059.Invoke(
                                    SlotHolder059.Invoke(
                                        SlotHolder059.Call(this))) != null)
                            {
                                if (SlotHolder059.Invoke(
                                        SlotHolder059.Invoke(
                                            SlotHolder059.Invoke(
                                                SlotHolder059.Call(this)))) != null)
                                {
                                    tabView = (AnalysisTabView)
                                        SlotHolder059.Invoke(
                                            SlotHolder059.Invoke(
                                                SlotHolder059.Invoke(
                                                    SlotHolder059.Invoke(
                                                        SlotHolder059.Call(this)))));
                                }
                            }
                        }
                    }
                }

                if (tabView != null)
                {
                    // loc comes from SingletonHolder067, given this grid and a Point built from
                    // two values read from tabView.
                    System.Drawing.Point loc = SingletonHolder067.Call(this,
                        new System.Drawing.Point(
                            Holder1273.Invoke(tabView),
                            InstanceHolder422.Invoke(tabView)));
                    OutlineProvider.Invoke(reformBox,
                        global::System.Windows.Forms.FormStartPosition.Manual);
                    // Each coordinate is loc's component plus half the difference between
                    // tabView's and the form's measure; for example 100 + (600 - 200) / 2 = 300.
                    // Integer division truncates, and a form larger than the view gives a negative
                    // offset, placing it before loc.
                    StaticHolder08.Invoke(reformBox,
                        DefaultLever2.Call(ref loc) +
                        (InstanceHolder472.Invoke(tabView) -
                         InstanceHolder472.Invoke(reformBox)) / 2);
                    // Same arithmetic as the previous step, using loc's other component and the
                    // Holder0633 measures of view and form.
                    SharedProbe3.Invoke(reformBox,
                        StaticHolder45.Call(ref loc) +
                        (Holder0633.Invoke(tabView) -
                         Holder0633.Invoke(reformBox)) / 2);
                }

                SharedSpool2.Invoke(reformBox);
                // AlderSlot is called immediately before and after StaticHolder58, so the two
                // calls bracket the export.
                AlderSlot
                    .Call();
                // An exception thrown here skips the second AlderSlot call but still reaches both
                // finally blocks.
                Infragistics.Documents.Excel.Workbook workbook =
                    StaticHolder58.Invoke(excelExporter,
                        this, fileName);
                AlderSlot
                    .Call();
            }
            finally
            {
                // Runs whether the export succeeds or throws, handing the form to KnollStore.
                if (reformBox != null)
                {
                    KnollStore.Invoke(reformBox);
                }
            }
        }
        finally
        {
            // Runs last, after the inner finally, even while an exception is propagating.
            CanyonBox.Invoke(excelExporter,
                new Infragistics.Win.UltraWinGrid.ExcelExport.CellExportingEventHandler(this.OnCellExporting));
            DefaultSlot.Call(
                InstanceHolder0363.Call());
        }
    }

    /// <summary>
    /// Each of the three blocks follows one pattern. It asks Holder134 whether the band's Holder021
    /// value has the key, and only on false creates a column with that key as both arguments and
    /// configures it. A key already reported present is left untouched, settings included, so
    /// repeat calls add nothing.
    /// </summary>
    protected internal void InitializeBandColumns(Infragistics.Win.UltraWinGrid.UltraGridBand band)
    {
        if (!Holder134.Invoke(
                Holder021.Invoke(band), "User"))
        {
            Infragistics.Win.UltraWinGrid.UltraGridColumn column =
                SingletonHolder055.Invoke(
                    Holder021.Invoke(band), "User", "User");
            // Each new column gets a string type handle from InstanceHolder0802 before its display
            // settings are applied.
            SharedSpool.Invoke(column,
                InstanceHolder0802.Call(typeof(string).TypeHandle));
            Holder0853.Invoke(column,
                Infragistics.Win.AutoCompleteMode.Append);
            Holder044.Invoke(column, false);
            InstanceHolder502.Invoke(column,
                Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.False);
            InstanceHolder0782.Invoke(
                Holder0242.Invoke(column), Infragistics.Win.HAlign.Left);
            InstanceHolder0673.Invoke(
                Holder0242.Invoke(column), Infragistics.Win.VAlign.Middle);
            InstanceHolder0013.Invoke(
                Holder1052.Invoke(column), true);
            PrairieSlot.Invoke(
                Holder1052.Invoke(column), "User");
            Holder0192.Invoke(column, "User");
            // The "User" column uses 50 and 30 here and 124 below, with left horizontal alignment.
            InstanceHolder1303.Invoke(column, 50);
            InstanceHolder0382.Invoke(column, 30);
            StaticHolder32.Invoke(
                Holder1052.Invoke(column), 124);
            AlphaSetter.Invoke(
                SingletonHolder046.Invoke(
                    Holder1052.Invoke(column)),
                Infragistics.Win.Alpha.Transparent);
        }

        if (!Holder134.Invoke(
                Holder021.Invoke(band), "Date"))
        {
            // Same steps as the "User" block, with the AutoCompleteMode call made later; it
            // differs in using Center alignment and the numbers 60, 50 and 125.
            Infragistics.Win.UltraWinGrid.UltraGridColumn column =
                SingletonHolder055.Invoke(
                    Holder021.Invoke(band), "Date", "Date");
            SharedSpool.Invoke(column,
                InstanceHolder0802.Call(typeof(string).TypeHandle));
            Holder044.Invoke(column, false);
            InstanceHolder502.Invoke(column,
                Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.False);
            InstanceHolder0782.Invoke(
                Holder0242.Invoke(column),
                Infragistics.Win.HAlign.Center);
            InstanceHolder0673.Invoke(
                Holder0242.Invoke(column), Infragistics.Win.VAlign.Middle);
            InstanceHolder0013.Invoke(
                Holder1052.Invoke(column), true);
            PrairieSlot.Invoke(
                Holder1052.Invoke(column), "Date");
            Holder0853.Invoke(column,
                Infragistics.Win.AutoCompleteMode.Append);
            Holder0192.Invoke(column, "Date");
            InstanceHolder1303.Invoke(column, 60);
            InstanceHolder0382.Invoke(column, 50);
            StaticHolder32.Invoke(
                Holder1052.Invoke(column), 125);
            AlphaSetter.Invoke(
                SingletonHolder046.Invoke(
                    Holder1052.Invoke(column)),
                Infragistics.Win.Alpha.Transparent);
        }

        if (!Holder134.Invoke(
                Holder021.Invoke(band), "Notes"))
        {
            // Same steps as the "User" block, differing only in key and caption and in the numbers
            // 100 and 126.
            Infragistics.Win.UltraWinGrid.UltraGridColumn column =
                SingletonHolder055.Invoke(
                    Holder021.Invoke(band), "Notes", "Notes");
            SharedSpool.Invoke(column,
                InstanceHolder0802.Call(typeof(string).TypeHandle));
            Holder0853.Invoke(column,
                Infragistics.Win.AutoCompleteMode.Append);
            Holder044.Invoke(column, false);
            InstanceHolder502.Invoke(column,
                Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.False);
            InstanceHolder0782.Invoke(
                Holder0242.Invoke(column), Infragistics.Win.HAlign.Left);
            InstanceHolder0673.Invoke(
                Holder0242.Invoke(column), Infragistics.Win.VAlign.Middle);
            InstanceHolder0013.Invoke(
                Holder1052.Invoke(column), true);
            PrairieSlot.Invoke(
                Holder1052.Invoke(column), "Notes");
            Holder0192.Invoke(column, "Notes");
            InstanceHolder1303.Invoke(column, 100);
            InstanceHolder0382.Invoke(column, 30);
            StaticHolder32.Invoke(
                Holder1052.Invoke(column), 126);
            AlphaSetter.Invoke(
                SingletonHolder046.Invoke(
                    Holder1052.Invoke(column)),
                Infragistics.Win.Alpha.Transparent);
        }
    }
}
}
