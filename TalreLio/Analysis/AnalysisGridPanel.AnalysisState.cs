/*
 * Lays out the batch-correction controls over the grid's group-by area, fills the severity
 * dropdown, filters rows by a severity threshold and copies correction text to the clipboard.
 * OnAnalysisStateChanged and GetGroupByBoxWidth both find the group-by box by hit-testing the
 * point one pixel inside its expected top-left corner, just below the caption when one is shown.
 * The box's height then decides whether the controls are shown, and where they sit vertically.
 * PopulateSeverityCombo selects the stored SeverityThreshold, and HandleSeverityChanged saves any
 * new choice under that same property and rebuilds the Severity column filter from it.
 */
namespace Analysis
{
    #region Using directives

    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win.UltraWinGrid;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeObjectModel.Reflection;
    using Infragistics.Win;
    using TalreLio.Core.Services;
    using TalreLio.Core.Win32;

    #endregion

    internal sealed partial class AnalysisGridPanel : RuleGridBase
    {
        /// <summary>
        /// Does nothing unless the panel has a parent and a grandparent, the grid has a layout, and
        /// the great-grandparent is an AnalyzeFilesPanel.
        /// </summary>
        protected override void OnAnalysisStateChanged(bool suspendPainting)
        {
            if (this.Parent == null
             || this.Parent.Parent == null)
            {
                return;
            }

            if (this.DisplayLayout == null) { return; }

            AnalyzeFilesPanel analyzeFilesPanel = this.Parent.Parent.Parent as AnalyzeFilesPanel;
            if (analyzeFilesPanel != null)
            {
                // LockWindowUpdate freezes redrawing of the AnalyzeFilesPanel window while
                // controls move. The finally block passes IntPtr.Zero to unlock it, so the lock is
                // released even when layout throws.
                if (suspendPainting)
                {
                    bool bResult
                        = NativeMethods.LockWindowUpdate(analyzeFilesPanel.Handle);
                }

                try
                {
                    // Smallest allowed left edge for the control row: one sixth of the primary
                    // screen width, e.g. 1920 / 6 = 320.
                    int iMargin = Screen.PrimaryScreen.Bounds.Width / 6;
                    int iWidth = this.Width;

                    int iGroupHeight = 0;

                    // Band 0 header height, despite the variable name; it is used to centre the
                    // analysis label vertically.
                    int iGroupTitleWidth
                        = this.DisplayLayout.Bands[0].Header.Height;

                    int letter_height = this.analysisLabel.Height;
                    // Measures one capital letter in the label's font to get a text line height
                    // that replaces the label's own height.
                    using (Graphics gr = this.CreateGraphics())
                    {
                        SizeF letter_sizef = gr.MeasureString("A", this.analysisLabel.Font);
                        letter_height = (int)Math.Round(letter_sizef.Height);
                    }

                    // Centres the label horizontally. The integer divisions run before the float
                    // cast, so the rounding changes nothing: a header of 25 and a letter height of
                    // 15 give 12 - 7 - 2 = 3.
                    this.analysisLabel.Location
                        = new Point(
                        this.Width / 2
                        - this.analysisLabel.Width / 2,
                        (int)Math.Round((float)(iGroupTitleWidth / 2
                        - letter_height / 2
                        - 2)));

                    GroupByBox groupByBox
                        = this.DisplayLayout.GroupByBox;

                    int animation_start = 0;
                    Point uielementPoint = System.Drawing.Point.Empty;

                    // With a visible caption, the group-by box starts below the caption header, so
                    // both the hit-test point and the controls' top are shifted down by that
                    // header height.
                    if (this.DisplayLayout.CaptionVisible == Infragistics.Win.DefaultableBoolean.True)
                    {
                        animation_start = this.DisplayLayout.Bands[0].Header.Height;

                        uielementPoint = new Point(1, animation_start + 1);
                    }
                    else
                    {
                        uielementPoint = new Point(1, 1);
                    }

                    // If the element at this point is not a GroupByBoxUIElement, iGroupHeight
                    // stays 0 and the controls below are hidden.
                    UIElement groupByUiElement
                        = this
                        .DisplayLayout
                        .UIElement
                        .ElementFromPoint(uielementPoint);

                    if (groupByUiElement != null)
                    {
                        GroupByBoxUIElement groupByBoxElem = groupByUiElement as GroupByBoxUIElement;

                        if (groupByBoxElem != null)
                        {
                            iGroupHeight = groupByBoxElem.Rect.Height;
                        }
                    }

                    // A box under 30 pixels tall is treated as too small to hold the controls, so
                    // all four batch controls are hidden. Visible is checked before each
                    // assignment so unchanged controls are not touched.
                    if (iGroupHeight < 30)
                    {
                        if (this.batchCorrectionCheckBox.Visible)
                        {
                            this.batchCorrectionCheckBox.Visible
                                = false;
                        }

                        if (this.applyAllButton.Visible)
                        {
                            this.applyAllButton.Visible
                                = false;
                        }

                        if (this.addButton.Visible)
                        {
                            this.addButton.Visible
                                = false;
                        }

                        if (this.clearAllButton.Visible)
                        {
                            this.clearAllButton.Visible
                                = false;
                        }
                    }
                    else
                    {
                        // Once the box is tall enough, the checkbox is always shown. The other
                        // three controls are shown only when AllowBatchCorrectionAction is true,
                        // and its default is false. Controls that are already visible are not
                        // hidden here when the property is false.
                        if (!this.batchCorrectionCheckBox.Visible)
                        {
                            this.batchCorrectionCheckBox.Visible
                                = true;
                        }

                        IPropertyService propertySvc = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                        bool bAllow = propertySvc.GetProperty("AllowBatchCorrectionAction", false);
                        if (!this.applyAllButton.Visible)
                        {
                            if (bAllow)
                            {
                                this.applyAllButton.Visible
                                    = true;
                            }
                        }

                        if (!this.addButton.Visible)
                        {
                            if (bAllow)
                            {
                                this.addButton.Visible
                                    = true;
                            }
                        }

                        if (!this.clearAllButton.Visible)
                        {
                            if (bAllow)
                            {
                                this.clearAllButton.Visible
                                    = true;
                            }
                        }

                        if (bAllow)
                        {
                            // The CanCorrect column is unhidden when batch correction is allowed;
                            // this branch never hides it again.
                            this.DisplayLayout.Bands[0].Columns["CanCorrect"].Hidden = false;
                        }
                    }

                    // Estimated width of the control row: control widths plus fixed gaps. Hidden
                    // controls still count.
                    int iSpan
                        = this.batchCorrectionCheckBox.Width
                        + 20
                        + this.applyAllButton.Width
                        + 20
                        + this.addButton.Width
                        + 5
                        + this.clearAllButton.Width
                        + this.captionLabel.Width
                        + 5
                        + this.batchCorrectionCheckBox.Width
                        + 30;

                    // Right-aligns the row 70 pixels from the right edge, clamped to iMargin. With
                    // a width of 1200, a span of 600 and a margin of 320, the left edge is 530.
                    // With a width of 800 it would be 130, so it is clamped to 320.
                    int iLeft = iWidth - 70 - iSpan;
                    if (iLeft < iMargin) { iLeft = iMargin; }

                    // Centres the buttons vertically in the group-by box, below any caption: a box
                    // of 40, buttons of 24 and a caption of 20 give 8 + 20 = 28.
                    int iTop
                        = (iGroupHeight - this.applyAllButton.Height)
                        / 2 + animation_start;

                    // Each control is placed to the right of the one before it, so these
                    // assignments must keep this order. The small extra Y offsets line up the
                    // label and checkbox text with the buttons.
                    this.captionLabel.Location
                        = new Point(iLeft, iTop + 3 + 4);

                    this.categoryEditor.Location
                        = new Point(
                        this.captionLabel.Left
                        + this.captionLabel.Width
                        + 5, iTop + 3);

                    this.batchCorrectionCheckBox.Location
                        = new Point(
                        this.categoryEditor.Left
                        + this.categoryEditor.Width
                        + 30, iTop + 3 + 2);

                    this.applyAllButton.Location
                        = new Point(
                        this.batchCorrectionCheckBox.Left
                        + this.batchCorrectionCheckBox.Width
                        + 20, iTop);

                    this.addButton.Location
                        = new Point(
                        this.applyAllButton.Left
                        + this.applyAllButton.Width
                        + 20, iTop);

                    this.clearAllButton.Location
                        = new Point(
                        this.addButton.Left
                        + this.addButton.Width
                        + 5, iTop);
                }
                catch (Exception ex)
                {
                    // Layout errors are logged through the handled-exception service and not
                    // rethrown.
                    IHandledExceptionService excSvc
                        = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                    excSvc.LogExceptionHandler(ex);
                }
                finally
                {
                    if (suspendPainting)
                    {
                        bool bResult
                            = NativeMethods.LockWindowUpdate(IntPtr.Zero);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the height of the group-by box element found by the same hit test as
        /// OnAnalysisStateChanged, scaled by DPI / 96. It returns 0 when there is no layout or no
        /// such element; for example, 40 pixels at 144 DPI gives 60.
        /// </summary>
        internal int GetGroupByBoxWidth()
        {
            if (this.DisplayLayout == null)
            {
                return 0;
            }

            int width = 0;

            GroupByBox groupByBox
                = this.DisplayLayout.GroupByBox;
            int iOffset = 0;

            Point uielementPoint = System.Drawing.Point.Empty;
            if (this.DisplayLayout.CaptionVisible == Infragistics.Win.DefaultableBoolean.True)
            {
                iOffset = this.DisplayLayout.Bands[0].Header.Height;

                uielementPoint = new Point(1, iOffset + 1);
            }
            else
            {
                uielementPoint = new Point(1, 1);
            }

            // Unlike OnAnalysisStateChanged, this guards against a missing layout UI element,
            // leaving width at 0.
            if (this.DisplayLayout.UIElement != null)
            {
                UIElement groupByUiElement
                    = this.DisplayLayout.UIElement.ElementFromPoint(uielementPoint);

                if (groupByUiElement != null)
                {
                    GroupByBoxUIElement groupByBoxElem = groupByUiElement as GroupByBoxUIElement;

                    if (groupByBoxElem != null)
                    {
                        width = groupByBoxElem.Rect.Height;
                    }
                }
            }

            int dpi = GuiHelper.GetDPI();
            float factor = dpi / 96f;

            return (int)Math.Round((float)(width * factor));
        }

        private void PopulateSeverityCombo()
        {
            // Walks the enum values from last to first, so the items appear in reverse declaration
            // order. None and any value without an ElementAttribute are skipped.
            Array arrValue = Enum.GetValues(typeof(SeverityLevel));
            int i = arrValue.Length;
            for (int n = i - 1; n >= 0; --n)
            {
                object severityLevel = arrValue.GetValue(n);
                if ((SeverityLevel)severityLevel == SeverityLevel.None)
                {
                    continue;
                }
                ElementAttribute severityAttribute = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), severityLevel.ToString());
                if (severityAttribute != null)
                {
                    string text = severityAttribute.Text;
                    ValueListItem val = new ValueListItem();
                    val.DataValue = severityLevel;
                    // The leading space separates the display text from the image drawn to its
                    // left.
                    val.DisplayText = " " + text;
                    val.Appearance.ImageHAlign = Infragistics.Win.HAlign.Left;
                    val.Appearance.ImageVAlign = Infragistics.Win.VAlign.Middle;
                    val.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
                    val.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
                    // The image is picked by the numeric enum value, so severityImages needs an
                    // image at every such index.
                    val.Appearance.Image = this.severityImages.Images[(int)severityLevel];
                    int j = this.categoryEditor.Items.Add(val);
                }
            }
            IPropertyService propertySvc = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (propertySvc != null)
            {
                // The initial selection comes from the stored SeverityThreshold, defaulting to
                // Error.
                this.categoryEditor.Value
                    = (SeverityLevel)propertySvc.GetProperty("SeverityThreshold", (Enum)SeverityLevel.Error);
            }
        }

        private void HandleLayoutChanged(object sender, EventArgs e)
        {
            // Focuses the grid before refreshing it; the Focus result is not used.
            bool focused = this.Focus();
            this.RefreshGrid();
        }

        private void HandleSeverityChanged(object sender, EventArgs e)
        {
            IPropertyService propertySvc = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // Saves the threshold as the enum's name, then reads the selected value again as a
            // number for the comparisons below.
            propertySvc.SetProperty("SeverityThreshold", this.categoryEditor.Value.ToString());
            int SeverityThreshold = (int)this.categoryEditor.Value;

            UltraGridBand band = this.DisplayLayout.Bands[0];
            // The filter is rebuilt only when the band already has column filters. Otherwise the
            // threshold is saved but the rows are not refiltered, and the correction state and
            // violations are not refreshed.
            if (band.ColumnFilters != null)
            {
                if (band.ColumnFilters.Count > 0)
                {
                    // Replaces the Severity conditions with one Equals condition per enum value at
                    // or above the threshold, matched against its display text and joined with Or.
                    // If the threshold's numeric value were 2, every level whose value is 2 or
                    // more would pass.
                    band.ColumnFilters["Severity"].FilterConditions.Clear();
                    Array arrValue = Enum.GetValues(typeof(SeverityLevel));
                    int i = arrValue.Length;
                    for (int n = 0; n < i; ++n)
                    {
                        if ((int)arrValue.GetValue(n) >= SeverityThreshold)
                        {
                            ElementAttribute severityAttribute = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), arrValue.GetValue(n).ToString());
                            if (severityAttribute != null)
                            {
                                FilterCondition fc = band.ColumnFilters["Severity"].FilterConditions.Add(
                                    FilterComparisionOperator.Equals,
                                    severityAttribute.Text);
                            }
                        }
                    }
                    band.ColumnFilters["Severity"].LogicalOperator = FilterLogicalOperator.Or;
                    // After refiltering, the correction state is recomputed and the violations are
                    // refreshed through ViolationViewGridService.
                    this.ComputeCorrectionState();
                    ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                    violationViewGridService.RefreshViolations();
                }
            }
        }

        /// <summary>
        /// Copies the text from BuildCorrectionText to the clipboard when it is neither null nor
        /// empty. Passing true asks that the data stay on the clipboard after the application
        /// exits, and any failure, including one from the clipboard, is logged.
        /// </summary>
        internal void ApplySavedFilter()
        {
            try
            {
                string text = BuildCorrectionText();

                if (text != null)
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        Clipboard.SetDataObject(text, true);
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService excSvc
                    = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                excSvc.LogExceptionHandler(ex);
            }
        }
    }
}
