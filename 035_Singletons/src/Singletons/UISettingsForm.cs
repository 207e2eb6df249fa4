/*
 * Lets the user edit marker appearance per severity level and for correct code, and pick the style
 * and skin libraries used for the active violation grid. The constructor fills the marker list
 * from the SeverityLevel enum and the style list from the Styles folder, then selects first
 * entries; each selection raises its change handler. MarkersComboBox_SelectedIndexChanged loads
 * the stored settings for the chosen marker into the controls, and each control handler writes its
 * value back through IPropertyService under a key made of the marker name plus a suffix, then
 * redraws the markers. All handlers find the "Correct" entry by its position as the last combo
 * item, so that entry must stay last.
 */
namespace Singletons
{
    using System;
    using System.IO;

    using DevExpress.Skins;

    using Infragistics.Win.UltraWinGrid;

    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.Core.ExceptionHandling;

    sealed partial class UISettingsForm
    {
        /// <summary>
        /// Builds the marker, style library and skin library lists and sets starting values. The
        /// order matters because each SelectedIndex or Value assignment below raises its change
        /// handler while the constructor is still running.
        /// </summary>
        public UISettingsForm()
        {
            this.InitializeComponent();

            // These two handlers are attached here, after InitializeComponent, so the radius and
            // thickness assignments further down already raise them and write values through the
            // property service before any marker is selected.
            this.radiusNumericUpDown.ValueChanged += this.RadiusNumericUpDown_ValueChanged;
            this.borderThicknessNumericUpDown.ValueChanged += this.BorderThicknessNumericUpDown_ValueChanged;

            // Adds one entry per SeverityLevel value, in enum order, skipping NotSet and any value
            // without an ElementAttribute. The entry text is the attribute's Text, which the
            // handlers later match back to a severity by ordinal string comparison.
            foreach (TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel severity in System.Enum.GetValues(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel)))
            {
                if (severity != TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.NotSet)
                {
                    TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute marker = TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute.GetElementAttributeByName(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), severity.ToString());
                    
                    if (marker != null)
                    {
                        this.markersComboBox.Items.Add(marker.Text);
                    }
                }
            }

            // Added after all severities so it is always the last item; every handler treats
            // SelectedIndex == Items.Count - 1 as "Correct".
            this.markersComboBox.Items.Add("Correct");

            // Starting swatch colours only; selecting index 0 just below replaces them with the
            // stored or default colours of the first marker.
            this.backColorPictureBox.BackColor = System.Drawing.Color.FromArgb(197, 89, 89);
            this.borderColorPictureBox.BackColor = System.Drawing.SystemColors.ButtonFace;

            // Both controls start at 0, so 3 and 1 are real changes and each raises its
            // ValueChanged handler. With nothing selected yet, GetSelectedMarkerName finds no
            // matching text and the keys get the "NotSet" prefix.
            this.radiusNumericUpDown.Value = 3;
            this.borderThicknessNumericUpDown.Value = 1;
            // Raises MarkersComboBox_SelectedIndexChanged, which reloads every control from the
            // stored settings of the first marker.
            this.markersComboBox.SelectedIndex = 0;

            // The grid is shown in the property grid only when both the service and its active
            // grid exist; otherwise the property grid stays empty.
            CodeReviewService codeReviewService = (CodeReviewService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeReviewService));
            if (codeReviewService != null)
            {
                if (codeReviewService.GetActiveViolationGrid() != null)
                {
                    this.activeViolationGridPropertyGrid.SelectedObject = codeReviewService.GetActiveViolationGrid();
                }
            }

            // "Default" is at index 0 and stays selected unless a file named exactly "TalreLio.isl"
            // is found. The match is case-sensitive and ordinal. If several files match, the last
            // one wins.
            int selectedStyleLibraryIndex = 0;
            this.styleLibraryComboBox.Items.Add("Default");

            // The folder is the "Styles" subfolder of the installed application path; if it does
            // not exist only "Default" is offered.
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, "Styles"));
            if (dir.Exists)
            {
                // Only files matching "*.isl" are listed, each added without its extension, in the
                // order GetFiles returns them.
                System.IO.FileInfo[] fis = dir.GetFiles("*.isl");
                if (fis != null)
                {
                    foreach (System.IO.FileInfo selectedStyleLibraryFile in fis)
                    {
                        this.styleLibraryComboBox.Items.Add(Path.GetFileNameWithoutExtension(selectedStyleLibraryFile.Name));

                        if (String.Equals(Path.GetFileNameWithoutExtension(selectedStyleLibraryFile.Name), "TalreLio"))
                        {
                            selectedStyleLibraryIndex = this.styleLibraryComboBox.Items.Count - 1;
                        }
                    }
                }
            }

            // Changing from the initial -1 raises StyleLibraryComboBox_SelectedIndexChanged, so
            // the chosen library is loaded, or cleared for "Default", as the form opens.
            this.styleLibraryComboBox.SelectedIndex = selectedStyleLibraryIndex;

            try
            {
                // "Default" is always index 0, so the skin handler can tell it apart from the skin
                // names added after it.
                this.skinLibraryComboBox.Items.Add("Default");

                // A null default manager is only logged here; the foreach below then throws, the
                // catch logs that too, and the list keeps just "Default" with no selection made.
                if (SkinManager.Default == null)
                {
                    UnhandledExceptionManager.LogHandler("SkinManager.Default == null");
                }

                // Adds each skin's name in the order SkinManager returns them.
                foreach (SkinContainer currentSkin in SkinManager.Default.Skins)
                {
                    this.skinLibraryComboBox.Items.Add(currentSkin.SkinName);
                }

                // Raises SkinLibraryComboBox_SelectedIndexChanged with "Default" selected.
                this.skinLibraryComboBox.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // Any exception from the skin setup is logged and swallowed, so the form still
                // opens.
                UnhandledExceptionManager.LogExceptionHandler("SkinManager.Default: ", ex);
            }
        }

        /// <summary>
        /// Opens a colour dialog seeded with the current swatch. Only on OK does it update the
        /// swatch, store the colour and redraw; Cancel leaves everything as it was.
        /// </summary>
        void BackColorButton_Click(
            object _textEditor,
            System.EventArgs _e)
        {
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();

            dialog.Color = this.backColorPictureBox.BackColor;

            System.Windows.Forms.DialogResult result = dialog.ShowDialog(this);

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.backColorPictureBox.BackColor = dialog.Color;

                string color = this.GetSelectedMarkerName();

                TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

                // The key is the marker name plus "MarkerBackColor", for example
                // "CorrectMarkerBackColor". The colour is stored as an HTML string, so an ARGB
                // colour of 197, 89, 89 is written as "#C55959".
                propertyService.SetProperty(color + "MarkerBackColor",
                                            System.Drawing.ColorTranslator.ToHtml(this.backColorPictureBox.BackColor));

                // Redraws with the new value; without this the change shows only after the next
                // refresh elsewhere.
                this.RefreshMarkers();
            }
        }

        /// <summary>
        /// Same flow as BackColorButton_Click but for the border swatch.
        /// </summary>
        void BorderColorButton_Click(
            object _textEditor,
            System.EventArgs _e)
        {
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();

            dialog.Color = this.borderColorPictureBox.BackColor;

            System.Windows.Forms.DialogResult result = dialog.ShowDialog(this);

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.borderColorPictureBox.BackColor = dialog.Color;

                string color = this.GetSelectedMarkerName();

                TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

                // Stored under marker name plus "MarkerBorderColor";
                // MarkersComboBox_SelectedIndexChanged reads the same key back with
                // ColorTranslator.FromHtml.
                propertyService.SetProperty(color + "MarkerBorderColor",
                                            System.Drawing.ColorTranslator.ToHtml(this.borderColorPictureBox.BackColor));

                this.RefreshMarkers();
            }
        }

        /// <summary>
        /// Writes the radius under marker name plus "MarkerRectRadius" and redraws. It also runs
        /// when MarkersComboBox_SelectedIndexChanged loads a different radius, writing the loaded
        /// value back under the new marker's key.
        /// </summary>
        void RadiusNumericUpDown_ValueChanged(
            object _textEditor,
            System.EventArgs _e)
        {
            string color = this.GetSelectedMarkerName();

            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

            propertyService.SetProperty(color + "MarkerRectRadius",
                                        this.radiusNumericUpDown.Value);

            this.RefreshMarkers();
        }

        /// <summary>
        /// Same as RadiusNumericUpDown_ValueChanged for the "MarkerBorderThickness" key, which
        /// range 0 to 10 set in the designer bounds.
        /// </summary>
        void BorderThicknessNumericUpDown_ValueChanged(
            object _textEditor,
            System.EventArgs _e)
        {
            string color = this.GetSelectedMarkerName();

            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

            propertyService.SetProperty(color + "MarkerBorderThickness",
                                        this.borderThicknessNumericUpDown.Value);

            this.RefreshMarkers();
        }

        /// <summary>
        /// Stores the opacity, ranged 0 to 1 in steps of 0.1, under marker name plus
        /// "MarkerOpacity", then redraws.
        /// </summary>
        void OpacityNumericUpDown_ValueChanged(
            object _textEditor,
            System.EventArgs _e)
        {
            string color = this.GetSelectedMarkerName();

            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

            propertyService.SetProperty(color + "MarkerOpacity",
                                        this.opacityNumericUpDown.Value);

            this.RefreshMarkers();
        }

        /// <summary>
        /// Used by every marker handler except the report colour button, which redraws the grid
        /// instead.
        /// </summary>
        void RefreshMarkers()
        {
            // Styles are reset before the refresh request, so the refresh runs after the reset
            // rather than before it.
            MarkerStyleProvider.Instance().ResetStyles();

            MarkerAdornmentManager.Instance().OnRefreshRequested();
        }

        /// <summary>
        /// Reapplies marker colours to the active violation grid. Nothing happens when the grid has
        /// no rows.
        /// </summary>
        void RenderMarkerGrid()
        {
            CodeReviewService codeReviewService =
                (CodeReviewService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeReviewService));

            if (codeReviewService.GetActiveViolationGrid() != null)
            {
                if (codeReviewService.GetActiveViolationGrid().Rows != null)
                {
                    if (codeReviewService.GetActiveViolationGrid().Rows.Count > 0)
                    {
                        codeReviewService.GetActiveViolationGrid().ApplyMarkerColors();

                        // FireInitializeRow makes the grid raise InitializeRow for its rows again;
                        // the true argument extends this to descendant rows.
                        codeReviewService.GetActiveViolationGrid().Rows.Refresh(Infragistics.Win.UltraWinGrid.RefreshRow.FireInitializeRow, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the prefix used in every property key: "Correct" for the last item, otherwise
        /// the SeverityLevel name whose ElementAttribute Text equals the combo text.
        /// </summary>
        string GetSelectedMarkerName()
        {
            // Identifies "Correct" by position, not text, so a severity whose attribute Text were
            // also "Correct" would still resolve to its own severity name.
            if (this.markersComboBox.SelectedIndex == this.markersComboBox.Items.Count - 1)
            {
                return "Correct";
            }
            else
            {
                TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel severity = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.NotSet;
                // The first enum value whose attribute Text matches exactly wins. If none matches,
                // for example while nothing is selected and Text is empty, the result is "NotSet".
                string value = this.markersComboBox.Text;

                System.Array severities = System.Enum.GetValues(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel));
                for (int i = 0; i < severities.Length; i++)
                {
                    object currentSeverity = severities.GetValue(i);
                    TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute marker = TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute.GetElementAttributeByName(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), currentSeverity.ToString());
                    if (marker != null)
                    {
                        if (String.Equals(marker.Text, value))
                        {
                            severity = (TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel)currentSeverity;
                            break;
                        }
                    }
                }
                return severity.ToString();
            }
        }

        /// <summary>
        /// Loads the selected marker's stored settings into the controls, with defaults for unset
        /// keys. Each numeric and checkbox assignment that changes a value raises that control's
        /// handler, which writes the value back under the new marker's key and redraws.
        /// </summary>
        void MarkersComboBox_SelectedIndexChanged(
            object _textEditor,
            System.EventArgs _e)
        {
            TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel severity = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.NotSet;

            string value = this.markersComboBox.Text;

            System.Array severities = System.Enum.GetValues(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel));
            int severitiesLength = severities.Length;

            string markerBackColorString = "";
            string markerBackColorString2 = "";
            string colorString = "";

            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService =
                (TalreLio.CodeObjectModel.Reflection.IPropertyService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

            // Both branches assign values that must lie in the designer ranges: radius and
            // thickness 0 to 10, opacity 0 to 1, offsets -5 to 5. NumericUpDown.Value throws for
            // anything outside them, and the (bool) casts need a stored bool.
            if (this.markersComboBox.SelectedIndex == this.markersComboBox.Items.Count - 1)
            {
                // correct
                this.backColorPictureBox.BackColor = System.Drawing.ColorTranslator.FromHtml(propertyService.GetProperty("CorrectMarkerBackColor", System.Drawing.ColorTranslator.ToHtml(System.Drawing.SystemColors.ButtonFace)));
                // Defaults for "Correct" differ from the severity branch: ButtonFace background, a
                // fixed HTML border colour, radius 0, thickness 1 and opacity 0. The report colour
                // swatch is not reloaded for "Correct" and keeps its previous colour.
                this.borderColorPictureBox.BackColor = System.Drawing.ColorTranslator.FromHtml(propertyService.GetProperty("CorrectMarkerBorderColor", "#5CCC5C"));

                this.radiusNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty("CorrectMarkerRectRadius", 0));
                this.borderThicknessNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty("CorrectMarkerBorderThickness", 1));
                this.opacityNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty("CorrectMarkerOpacity", 0));

                this.doNotInvertFontColorCheckBox.Checked = (bool)propertyService.GetProperty("CorrectDoNotInvertFontColor", false);

                this.topOffsetNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty("CorrectTopOffset", 0));
                this.bottomOffsetNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty("CorrectBottomOffset", 0));
            }
            else
            {
                // Finds the severity and its attribute's default colour strings by the same text
                // match as GetSelectedMarkerName. If nothing matches, keys use "NotSet" and the
                // colour defaults stay empty strings.
                for (int i = 0; i < severitiesLength; i++)
                {
                    object currentSeverity = severities.GetValue(i);
                    TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute marker = TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute.GetElementAttributeByName(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), currentSeverity.ToString());
                    if (marker != null)
                    {
                        if (String.Equals(marker.Text, value))
                        {
                            severity = (TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel)currentSeverity;
                            markerBackColorString = marker.MarkerBackColorString;
                            // Both back and border colour fall back to the attribute's
                            // MarkerBackColorString when no value is stored.
                            markerBackColorString2 = marker.MarkerBackColorString;
                            colorString = marker.ColorString;

                            break;
                        }
                    }
                }

                this.backColorPictureBox.BackColor = System.Drawing.ColorTranslator.FromHtml(propertyService.GetProperty(severity.ToString() + "MarkerBackColor", markerBackColorString));
                this.borderColorPictureBox.BackColor = System.Drawing.ColorTranslator.FromHtml(propertyService.GetProperty(severity.ToString() + "MarkerBorderColor", markerBackColorString2));

                // Severity defaults are radius 3 and thickness 0, so a new severity marker shows a
                // rounded shape with no border until the user changes it.
                this.radiusNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty(severity.ToString() + "MarkerRectRadius", 3));
                this.borderThicknessNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty(severity.ToString() + "MarkerBorderThickness", 0));

                // Opacity defaults to 0.3 for severity markers, against 0 for "Correct".
                this.opacityNumericUpDown.Value = Convert.ToDecimal((object)propertyService.GetProperty(severity.ToString() + "MarkerOpacity", (object)0.3M));
                this.doNotInvertFontColorCheckBox.Checked = (bool)propertyService.GetProperty(severity.ToString() + "DoNotInvertFontColor", false);

                this.topOffsetNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty(severity.ToString() + "TopOffset", 0));
                this.bottomOffsetNumericUpDown.Value = Convert.ToDecimal(propertyService.GetProperty(severity.ToString() + "BottomOffset", 0));

                // Report colour is read only for severity markers; its default is the attribute's
                // ColorString.
                this.reportColorPictureBox.BackColor = System.Drawing.ColorTranslator.FromHtml(propertyService.GetProperty(severity.ToString() + "ReportColor", colorString));
            }
        }

        /// <summary>
        /// Stores the checkbox under "CorrectDoNotInvertFontColor" or severity name plus
        /// "DoNotInvertFontColor". The inline lookup gives the same prefix as
        /// GetSelectedMarkerName.
        /// </summary>
        void DoNotInvertFontColorCheckBox_CheckedChanged(
            object _textEditor,
            System.EventArgs _e)
        {
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService =
                (TalreLio.CodeObjectModel.Reflection.IPropertyService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

            if (this.markersComboBox.SelectedIndex == this.markersComboBox.Items.Count - 1)
            {
                propertyService.SetProperty("CorrectDoNotInvertFontColor", this.doNotInvertFontColorCheckBox.Checked);
            }
            else
            {
                TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel severity = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.NotSet;

                string value = this.markersComboBox.Text;

                System.Array severities = System.Enum.GetValues(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel));
                for (int i = 0; i < severities.Length; i++)
                {
                    object currentSeverity = severities.GetValue(i);
                    TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute marker = TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute.GetElementAttributeByName(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), currentSeverity.ToString());
                    if (marker != null)
                    {
                        if (String.Equals(marker.Text, value))
                        {
                            severity = (TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel)currentSeverity;
                            break;
                        }
                    }
                }

                propertyService.SetProperty(severity.ToString() + "DoNotInvertFontColor", this.doNotInvertFontColorCheckBox.Checked);
            }

            this.RefreshMarkers();
        }

        /// <summary>
        /// Stores the top offset, ranged -5 to 5 pixels, under "CorrectTopOffset" or severity name
        /// plus "TopOffset", then redraws.
        /// </summary>
        void TopOffsetNumericUpDown_ValueChanged(
            object _textEditor,
            System.EventArgs _e)
        {
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService =
                (TalreLio.CodeObjectModel.Reflection.IPropertyService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

            if (this.markersComboBox.SelectedIndex == this.markersComboBox.Items.Count - 1)
            {
                propertyService.SetProperty("CorrectTopOffset", this.topOffsetNumericUpDown.Value);
            }
            else
            {
                TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel severity = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.NotSet;

                string value = this.markersComboBox.Text;

                System.Array severities = System.Enum.GetValues(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel));
                for (int i = 0; i < severities.Length; i++)
                {
                    object currentSeverity = severities.GetValue(i);
                    TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute marker = TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute.GetElementAttributeByName(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), currentSeverity.ToString());

                    if (marker != null)
                    {
                        if (String.Equals(marker.Text, value))
                        {
                            severity = (TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel)currentSeverity;
                            break;
                        }
                    }
                }

                propertyService.SetProperty(severity.ToString() + "TopOffset", this.topOffsetNumericUpDown.Value);
            }

            this.RefreshMarkers();
        }

        /// <summary>
        /// Stores the bottom offset, ranged -5 to 5 pixels, under "CorrectBottomOffset" or severity
        /// name plus "BottomOffset", then redraws.
        /// </summary>
        void BottomOffsetNumericUpDown_ValueChanged(
            object _textEditor,
            System.EventArgs _e)
        {
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService =
                (TalreLio.CodeObjectModel.Reflection.IPropertyService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

            if (this.markersComboBox.SelectedIndex == this.markersComboBox.Items.Count - 1)
            {
                // This key is spelled "CorrectBottomOffset". The reader in
                // MarkersComboBox_SelectedIndexChanged uses "CorrectBottomOffset".
                propertyService.SetProperty("CorrectBottomOffset", this.bottomOffsetNumericUpDown.Value);
            }
            else
            {
                TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel severity = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.NotSet;

                string value = this.markersComboBox.Text;

                System.Array severities = System.Enum.GetValues(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel));
                for (int i = 0; i < severities.Length; i++)
                {
                    object currentSeverity = severities.GetValue(i);
                    TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute marker = TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute.GetElementAttributeByName(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), currentSeverity.ToString());

                    if (marker != null)
                    {
                        if (String.Equals(marker.Text, value))
                        {
                            severity = (TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel)currentSeverity;
                            break;
                        }
                    }
                }

                propertyService.SetProperty(severity.ToString() + "BottomOffset", this.bottomOffsetNumericUpDown.Value);
            }

            this.RefreshMarkers();
        }

        /// <summary>
        /// Loads or clears the style library for the active violation grid, with a wait cursor
        /// meanwhile. For example, an entry "Dark" loads "Styles\Dark.isl" under the app path and
        /// selects it with the "Default" style set.
        /// </summary>
        void StyleLibraryComboBox_SelectedIndexChanged(
            object _textEditor,
            System.EventArgs _e)
        {
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // Index 0 is "Default". It clears the skin library and turns app styling off on the
            // grid. Any other entry loads the matching .isl file from the Styles folder under the
            // name "TalreLio".
            if (this.styleLibraryComboBox.SelectedIndex > 0)
            {
                if (String.Equals(this.styleLibraryComboBox.Text, "TalreLio"))
                {
                    // Every library is loaded under the same name, so a later selection replaces
                    // the earlier one in place.
                    StyleLibraryManager.LoadSkinLibrary(Path.Combine(Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, "Styles"), "TalreLio.isl"), true, "TalreLio");
                    
                    IThemeService2 themeService = (IThemeService2)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IThemeService2));

                    // Only the file named "TalreLio" is selected with the current theme from
                    // IThemeService2. Other libraries are selected with the "Default" style set.
                    StyleLibraryManager.SelectSkinLibrary("TalreLio", themeService.CurrentTheme);
                }
                else
                {
                    StyleLibraryManager.LoadSkinLibrary(Path.Combine(Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, "Styles"), this.styleLibraryComboBox.Text + ".isl"), true, "TalreLio");
                    
                    StyleLibraryManager.SelectSkinLibrary("TalreLio", "Default");
                }

                // App styling is turned on for the grid only after a library is loaded and
                // selected.
                SetUseAppStyling(true);
            }
            else
            {
                // Clearing first, then turning app styling off, returns the grid to its own
                // appearance.
                StyleLibraryManager.ClearSkinLibrary();
                SetUseAppStyling(false);
            }

            this.Cursor = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Sets UseAppStyling on the active violation grid; does nothing when the service or the
        /// grid is missing.
        /// </summary>
        void SetUseAppStyling(bool enabled)
        {
            CodeReviewService codeReviewService =
                (CodeReviewService)
                TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeReviewService));

            if (codeReviewService != null)
            {
                if (codeReviewService.GetActiveViolationGrid() != null)
                {
                    codeReviewService.GetActiveViolationGrid().UseAppStyling = enabled;
                }
            }
        }

        /// <summary>
        /// Same dialog flow as the other colour buttons, but it redraws the violation grid rather
        /// than the editor markers.
        /// </summary>
        void ReportColorButton_Click(
            object _textEditor,
            System.EventArgs _e)
        {
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();

            dialog.Color = this.reportColorPictureBox.BackColor;

            System.Windows.Forms.DialogResult result = dialog.ShowDialog(this);

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.reportColorPictureBox.BackColor = dialog.Color;

                string color = this.GetSelectedMarkerName();

                TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService = (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));

                // Stored under marker name plus "ReportColor" as an HTML string; with "Correct"
                // selected the key is "CorrectReportColor".
                propertyService.SetProperty(color + "ReportColor",
                                            System.Drawing.ColorTranslator.ToHtml(this.reportColorPictureBox.BackColor));

                // Resets marker styles before RenderMarkerGrid so ApplyMarkerColors runs after the
                // reset.
                MarkerStyleProvider.Instance().ResetStyles();

                // render marker grid
                this.RenderMarkerGrid();
            }
        }

        /// <summary>
        /// Passes the chosen skin name to the analysis tab view that holds the active grid.
        /// Exceptions are logged and swallowed, so a failed skin change leaves the form open.
        /// </summary>
        void SkinLibraryComboBox_SelectedIndexChanged(
            object _textEditor,
            System.EventArgs _e)
        {
            string value = this.skinLibraryComboBox.Text;

            try
            {
                // SetSkinStyle is called only for "Default"; other names reach only ApplyText
                // below.
                if (String.Equals(value, "Default"))
                {
                    DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(value);
                }

                CodeReviewService codeReviewService =
                    (CodeReviewService)
                    TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeReviewService));

                if (codeReviewService != null)
                {
                    if (codeReviewService.GetActiveViolationGrid() != null)
                    {
                        if (codeReviewService.GetActiveViolationGrid().Parent != null)
                        {
                            if (codeReviewService.GetActiveViolationGrid().Parent.Parent != null)
                            {
                                // The tab view is looked up three parents above the grid; if any
                                // level is missing or is not an AnalysisTabView, nothing is
                                // applied.
                                AnalysisTabView analysisTabView = codeReviewService.GetActiveViolationGrid().Parent.Parent.Parent as AnalysisTabView;
                                if (analysisTabView != null)
                                {
                                    analysisTabView.ApplyText(value);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs with the handler name as prefix; the selection stays on the new item even
                // though it was not applied.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("SkinLibraryComboBox_SelectedIndexChanged: ", ex);
            }
        }
    }
}
