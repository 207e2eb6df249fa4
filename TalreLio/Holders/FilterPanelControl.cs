/*
 * Shows a ProfilesEditorForm.RuleFilter in a popup panel and writes the user's edits back into the
 * same object. SetRuleFilter stores the filter and copies its fields into radio buttons, text
 * boxes and four drop-down lists, and each list is summarised as text in a read-only box. Clicking
 * a summary box or its "..." button opens the matching popup. When that popup closes, its list
 * commits its value and the summary is rebuilt. Update copies every control back into the filter,
 * sets Result to true and closes the hosting toolbar popup; Cancel sets Result to false and closes
 * it, while Reset calls the filter's Reset and redisplays it.
 */
#region Using Directives

using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.RuleDesigner;

#endregion

namespace Holders
{
    internal sealed class FilterPanelControl : UserControl
    {
        /// <summary>
        /// Bit mask tested by GetTargetsDescription; together with AllOtherTargets it decides when
        /// a target value is shown as "Any" instead of its enum text.
        /// </summary>
        private const long AnyTypeTargets = 0x7E0;
        /// <summary>
        /// Second mask for GetTargetsDescription; a target value must contain every bit of both
        /// masks to be shown as "Any".
        /// </summary>
        private const long AllOtherTargets = 0x7FFF81E;
        /// <summary>
        /// Mask for GetLanguagesDescription: a language value holding all of these bits is shown as
        /// "Any".
        /// </summary>
        private const int AllLanguages = 31;

        /// <summary>
        /// Toolbar popup tool hosting this panel; Update and Cancel call ClosePopup on it only when
        /// it is set, so the panel still runs without it.
        /// </summary>
        Infragistics.Win.UltraWinToolbars.PopupControlContainerTool parentTool;
        #region Various controls...
        private System.Windows.Forms.Panel MainPanel;
        private System.Windows.Forms.Label label2;
        private TalreLio.CodeItRight.Gui.FlatTextBox FilterByRuleIDTextBox;
        private TalreLio.CodeItRight.Gui.FlatTextBox FilterByRuleNameTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label FilterByRuleSeverityLabel;
        private TalreLio.CodeItRight.Gui.FlatTextBox FilterByRuleSeverityTextBox;
        private TalreLio.CodeItRight.Gui.FlatTextBox FilterByRuleScopeTextBox;
        private System.Windows.Forms.Label FilterByRuleScopeLabel;
        private System.Windows.Forms.Label FilterByRuleTargetLabel;
        private TalreLio.CodeItRight.Gui.FlatTextBox FilterByRuleTargetTextBox;
        private Infragistics.Win.Misc.UltraDropDownButton SeverityButton;
        private Infragistics.Win.Misc.UltraDropDownButton ScopeButton;
        private Infragistics.Win.Misc.UltraDropDownButton TargetButton;
        private Infragistics.Win.Misc.UltraDropDownButton LanguageButton;
        private TalreLio.CodeItRight.Gui.FlatTextBox FilterByRuleLanguageTextBox;
        private System.Windows.Forms.Label FilterByRuleLanguageLabel;
        private Infragistics.Win.Misc.UltraPopupControlContainer SeveritiesPopupControlContainer;
        private Infragistics.Win.Misc.UltraPopupControlContainer ScopesPopupControlContainer;
        private Infragistics.Win.Misc.UltraPopupControlContainer TargetsPopupControlContainer;
        private Infragistics.Win.Misc.UltraPopupControlContainer LanguagesPopupControlContainer;
        /// <summary>
        /// Each of the four lists below holds a Value that UpdateValue commits; the summary boxes
        /// and UpdateButton_Click read that Value, and the scope, target and language lists also
        /// report CheckedAll.
        /// </summary>
        private RuleSeveritiesCheckListEx SeveritiesCheckList;
        private RuleScopesCheckListEx ScopesCheckList;
        private RuleTargetsCheckTreeEx TargetCheckedTreeView;
        private RuleLanguagesCheckListEx LanguagesCheckList;
        private System.Windows.Forms.RadioButton ActiveRadioButton;
        private System.Windows.Forms.RadioButton InactiveRadioButton;
        private System.Windows.Forms.RadioButton AllRadioButton;
        private Infragistics.Win.Misc.UltraButton ResetButton;
        private Infragistics.Win.Misc.UltraButton UpdateButton;
        private Infragistics.Win.Misc.UltraButton CancelButton;
        #endregion
        /// <summary>
        /// Designer component container, disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        // Information about the current filter...
        private ProfilesEditorForm.RuleFilter theFilter;
        // Track whether they clicked "set" or "cancel"
        private bool m_Result = false;

        /// <summary>
        /// Builds the child controls only; nothing from a filter is shown until SetRuleFilter is
        /// called, and the controls start at their designer defaults.
        /// </summary>
        public FilterPanelControl()
        {
            InitializeComponent();
        }

        #region Properties...

        /// <summary>
        /// Gets and sets the parent tool...
        /// </summary>
        public Infragistics.Win.UltraWinToolbars.PopupControlContainerTool ParentTool
        {
            set { parentTool = value; }
            get { return parentTool; }
        }
        /// <summary>
        /// Gets the filter...
        /// </summary>
        public ProfilesEditorForm.RuleFilter GetRuleFilter()
        {
            // Returns the same object passed to SetRuleFilter, which UpdateButton_Click and
            // ResetButton_Click change in place.
            return theFilter;
        }
        /// <summary>
        /// Sets the filter...
        /// </summary>
        public void SetRuleFilter(ProfilesEditorForm.RuleFilter value)
        {
            // The reference must be stored before the refresh, because UpdateDisplayedFilter reads
            // theFilter and does nothing while it is null.
            theFilter = value;
            UpdateDisplayedFilter();
        }
        /// <summary>
        /// Gets the result...
        /// </summary>
        public bool Result
        {
            // True after Update, false after Cancel; it starts false, and SetRuleFilter does not
            // reset it.
            get { return m_Result; }
            set { m_Result = value; }
        }
        #endregion

        #region Control Event Handlers...
        /// <summary>
        /// Called when this control is resized...
        /// </summary>
        private void FilterPanelUserControl_Layout(object sender, LayoutEventArgs e)
        {
            // MainPanel sits at (1,1), so adding 2 to each dimension leaves a one-pixel margin on
            // every side; a 500 x 380 panel gives a 502 x 382 control.
            this.Size = new Size(MainPanel.Width + 2, MainPanel.Height + 2);
        }
        /// <summary>
        /// Called when a key is up...
        /// </summary>
        private void FilterNameTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // This handler is also attached to the parent form's KeyUp, so Return pressed in any
            // field commits the filter just as Update does.
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                UpdateButton_Click(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Called when the reset button is clicked...
        /// </summary>
        private void ResetButton_Click(object sender, EventArgs e)
        {
            // Changes the stored filter at once and then refreshes every control from it;
            // theFilter is used without a null check, so SetRuleFilter must have run first.
            theFilter.Reset();
            UpdateDisplayedFilter();
        }
        /// <summary>
        /// Called when the update button has been clicked...
        /// </summary>
        private void UpdateButton_Click(object sender, EventArgs e)
        {
            // The three radio buttons are mutually exclusive; if none is checked, Selected keeps
            // its previous value.
            if (AllRadioButton.Checked)
            {
                theFilter.Selected = ProfilesEditorForm.SelectedRuleFilter.AllRules;
            }
            else if (ActiveRadioButton.Checked)
            {
                theFilter.Selected = ProfilesEditorForm.SelectedRuleFilter.Selected;
            }
            else if (InactiveRadioButton.Checked)
            {
                theFilter.Selected = ProfilesEditorForm.SelectedRuleFilter.Unselected;
            }
            // Text comes from the inner TextBox of each FlatTextBox; the All flags come from each
            // list's CheckedAll, and severities have no such flag.
            theFilter.Id = FilterByRuleIDTextBox.TextBox.Text;
            theFilter.Name = FilterByRuleNameTextBox.TextBox.Text;
            theFilter.Severities = SeveritiesCheckList.Value;
            theFilter.Scope = ScopesCheckList.Value;
            theFilter.AllScopes = ScopesCheckList.CheckedAll;
            theFilter.Target = TargetCheckedTreeView.Value;
            theFilter.AllTargets = TargetCheckedTreeView.CheckedAll;
            theFilter.Language = LanguagesCheckList.Value;
            theFilter.AllLanguages = LanguagesCheckList.CheckedAll;
            // Result is set before ClosePopup so the value is already in place when the popup
            // closes.
            m_Result = true;
            if (ParentTool != null)
            {
                ParentTool.ClosePopup();
            }
        }
        /// <summary>
        /// Called when the cancel button has been clicked...
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // The filter is not written here, but anything Reset already changed in it stays
            // changed.
            m_Result = false;
            if (ParentTool != null)
            {
                ParentTool.ClosePopup();
            }
        }
        /// <summary>
        /// Called when this control has been added to its parent...
        /// </summary>
        private void FilterPanelUserControl_ParentChanged(object sender, EventArgs e)
        {
            // If we have a parent form, hook up the update button and the return key...
            if (this.Parent != null)
            {
                // FindForm walks up to the containing form, which may be several levels above the
                // direct parent.
                Form parentForm = this.FindForm();
                if (parentForm != null)
                {
                    // AcceptButton plus KeyPreview lets the form see Return before the focused
                    // child does, so Return triggers Update from any field.
                    parentForm.AcceptButton = UpdateButton;
                    parentForm.KeyUp += new KeyEventHandler(FilterNameTextBox_KeyUp);
                    parentForm.KeyPreview = true;
                }
            }
        }
        /// <summary>
        /// Called when the severities popup is closed...
        /// </summary>
        private void SeveritiesCheckList_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on the severities popup's Closed event, not on each check: UpdateValue commits
            // the list's selections, then the summary is rebuilt from the committed Value.
            SeveritiesCheckList.UpdateValue();
            FilterByRuleSeverityTextBox.TextBox.Text = GetSeveritiesDescription(SeveritiesCheckList.Value);
        }
        /// <summary>
        /// Called when the scopes popup is closed...
        /// </summary>
        private void ScopesCheckList_ValueChanged1(object sender, EventArgs e)
        {
            // Same sequence as for severities: commit the scopes list when its popup closes, then
            // rebuild the scope summary.
            ScopesCheckList.UpdateValue();
            FilterByRuleScopeTextBox.TextBox.Text = GetScopesDescription(ScopesCheckList.Value);
        }
        /// <summary>
        /// Called when the targets popup is closed...
        /// </summary>
        private void TargetCheckedTreeView_ValueChanged(object sender, EventArgs e)
        {
            // Commits the target tree when its popup closes; the summary may read "Any" when every
            // masked bit is set.
            TargetCheckedTreeView.UpdateValue();
            FilterByRuleTargetTextBox.TextBox.Text = GetTargetsDescription(TargetCheckedTreeView.Value);
        }
        /// <summary>
        /// Called when the languages popup is closed...
        /// </summary>
        private void LanguagesCheckList_CheckedChanged(object sender, EventArgs e)
        {
            // Commits the languages list when its popup closes, then rebuilds its summary from
            // display texts.
            LanguagesCheckList.UpdateValue();
            FilterByRuleLanguageTextBox.TextBox.Text = GetLanguagesDescription(LanguagesCheckList.Value);
        }
        /// <summary>
        /// Called when the severity textbox is clicked...
        /// </summary>
        private void SeverityButton_Click(object sender, EventArgs e)
        {
            // Also wired to the read-only summary box's Click, so clicking the text opens the same
            // popup as the button.
            SeverityButton.DropDown();
        }
        /// <summary>
        /// Called when the scope textbox is clicked...
        /// </summary>
        private void ScopeButton_Click(object sender, EventArgs e)
        {
            ScopeButton.DropDown();
        }
        /// <summary>
        /// Called when the target textbox is clicked...
        /// </summary>
        private void TargetButton_Click(object sender, EventArgs e)
        {
            TargetButton.DropDown();
        }
        /// <summary>
        /// Called when the language textbox is clicked...
        /// </summary>
        private void LanguageButton_Click(object sender, EventArgs e)
        {
            LanguageButton.DropDown();
        }
        #endregion

        #region Methods...
        /// <summary>
        /// Updates the displayed filter options...
        /// </summary>
        private void UpdateDisplayedFilter()
        {
            // With no filter set, every control keeps whatever it already shows.
            if (theFilter != null)
            {
                // Reset the selected radio button
                AllRadioButton.Checked = theFilter.Selected == ProfilesEditorForm.SelectedRuleFilter.AllRules;
                ActiveRadioButton.Checked = theFilter.Selected == ProfilesEditorForm.SelectedRuleFilter.Selected;
                InactiveRadioButton.Checked = theFilter.Selected == ProfilesEditorForm.SelectedRuleFilter.Unselected;
                FilterByRuleIDTextBox.TextBox.Text = theFilter.Id;
                FilterByRuleNameTextBox.TextBox.Text = theFilter.Name;
                // Update the severities...
                SeveritiesCheckList.Value = theFilter.Severities;
                // Values go into the lists first and the summaries are built from each list's
                // Value, so every box shows what its list holds after the assignment.
                ScopesCheckList.Value = theFilter.Scope;
                TargetCheckedTreeView.Value = theFilter.Target;
                LanguagesCheckList.Value = theFilter.Language;
                // Update the textboxes...
                FilterByRuleSeverityTextBox.TextBox.Text = GetSeveritiesDescription(SeveritiesCheckList.Value);
                FilterByRuleScopeTextBox.TextBox.Text = GetScopesDescription(ScopesCheckList.Value);
                FilterByRuleTargetTextBox.TextBox.Text = GetTargetsDescription(TargetCheckedTreeView.Value);
                FilterByRuleLanguageTextBox.TextBox.Text = GetLanguagesDescription(LanguagesCheckList.Value);
            }
        }
        /// <summary>
        /// Gets the scopes description...
        /// </summary>
        private string GetScopesDescription(RuleScopes scope)
        {
            // Make it more readable format
            string tmpString = scope.ToString();
            // Split the string
            string[] values = tmpString.Split(new char[] { ',' });
            // A flags enum formats as comma-separated names, so splitting, trimming and sorting
            // gives an alphabetical list; a ToString result of "B, A" becomes "A, B".
            if (values != null)
            {
                int valuesLength = values.Length;
                for (int i = 0; i < valuesLength; i++)
                {
                    // Trim the space...
                    values[i] = values[i].Trim();
                }
                // Sort it...
                values = SortArray(values);
                // Now, build the string back up...
                StringBuilder tmpBuff = new StringBuilder(valuesLength);
                // Each name gets a trailing ", " that is cut off afterwards; the StringBuilder
                // argument only sets the initial capacity.
                for (int i = 0; i < valuesLength; i++)
                {
                    tmpBuff.Append(values[i].Trim() + ", ");
                }
                // Trim the last 2 characters...
                if (tmpBuff.ToString().Length > 2)
                {
                    // Removes the final ", "; a buffer of two characters or fewer gives an empty
                    // string.
                    return tmpBuff.ToString().Substring(0, tmpBuff.ToString().Length - 2);
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the severities description...
        /// </summary>
        private string GetSeveritiesDescription(string[] severities)
        {
            // Joins the severities in the given order without sorting; an empty array gives an
            // empty string, and a null array throws.
            StringBuilder tmpBuff = new StringBuilder();
            for (int i = 0; i < severities.Length; i++)
            {
                tmpBuff.Append(severities[i]);
                // The separator goes only between items, so no trailing trim is needed here.
                if (i < (severities.Length - 1))
                {
                    tmpBuff.Append(", ");
                }
            }
            return tmpBuff.ToString();
        }
        /// <summary>
        /// Gets the targets description...
        /// </summary>
        private string GetTargetsDescription(RuleTargets target)
        {
            // Returns "Any" only when every bit of both masks is set; otherwise the enum's own
            // ToString text is returned unsorted, unlike scopes and languages.
            if (((long)target & AnyTypeTargets) == AnyTypeTargets)
            {
                if (((long)target & AllOtherTargets) == AllOtherTargets)
                {
                    return "Any";
                }
            }
            return target.ToString();
        }
        /// <summary>
        /// Gets the languages description...
        /// </summary>
        private string GetLanguagesDescription(Languages language)
        {
            // All language bits present gives "Any"; otherwise each flag name is replaced by the
            // Text of its ElementTextAttribute before sorting.
            if (((int)language & AllLanguages) == AllLanguages)
            {
                return "Any";
            }
            else
            {
                // Make it more readable format
                string tmpString = language.ToString();
                // Split the string
                string[] values = tmpString.Split(new char[] { ',' });
                if (values != null)
                {
                    int valuesLength = values.Length;
                    for (int i = 0; i < valuesLength; i++)
                    {
                        // Get the element...
                        ElementTextAttribute textAttribute = ElementTextAttribute.GetElementTextAttributeByName(typeof(Languages), values[i].Trim());
                        // The display text is looked up by the trimmed member name, so the sort
                        // that follows orders the display texts, not the member names.
                        values[i] = textAttribute.Text;
                    }
                    // Sort it...
                    values = SortArray(values);
                    // Now, build the string back up...
                    StringBuilder tmpBuff = new StringBuilder(valuesLength);
                    for (int i = 0; i < valuesLength; i++)
                    {
                        // Same joining as for scopes: append each text with ", " and then strip
                        // the last two characters.
                        tmpBuff.Append(values[i].Trim() + ", ");
                    }
                    // Trim the last 2 characters...
                    if (tmpBuff.ToString().Length > 2)
                    {
                        return tmpBuff.ToString().Substring(0, tmpBuff.ToString().Length - 2);
                    }
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Sorts an array...
        /// </summary>
        private static string[] SortArray(string[] array)
        {
            // Sorts a clone so the caller's array keeps its order; Array.Sort here uses the
            // default string comparer, which is culture-sensitive.
            string[] array2 = (string[])array.Clone();
            System.Array.Sort(array2);
            return array2;
        }
        #endregion

        #region Boilerplate...
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal; base.Dispose then
            // disposes the child controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.FilterByRuleIDTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.FilterByRuleNameTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.FilterByRuleSeverityLabel = new System.Windows.Forms.Label();
            this.FilterByRuleSeverityTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.FilterByRuleScopeTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.FilterByRuleScopeLabel = new System.Windows.Forms.Label();
            this.FilterByRuleTargetLabel = new System.Windows.Forms.Label();
            this.FilterByRuleTargetTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.FilterByRuleLanguageLabel = new System.Windows.Forms.Label();
            this.FilterByRuleLanguageTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
            this.SeverityButton = new Infragistics.Win.Misc.UltraDropDownButton();
            this.ScopeButton = new Infragistics.Win.Misc.UltraDropDownButton();
            this.TargetButton = new Infragistics.Win.Misc.UltraDropDownButton();
            this.LanguageButton = new Infragistics.Win.Misc.UltraDropDownButton();
            this.SeveritiesCheckList = new TalreLio.CodeItRight.RuleDesigner.RuleSeveritiesCheckListEx();
            this.ScopesCheckList = new TalreLio.CodeItRight.RuleDesigner.RuleScopesCheckListEx();
            this.TargetCheckedTreeView = new TalreLio.CodeItRight.RuleDesigner.RuleTargetsCheckTreeEx();
            this.LanguagesCheckList = new TalreLio.CodeItRight.RuleDesigner.RuleLanguagesCheckListEx();
            this.SeveritiesPopupControlContainer = new Infragistics.Win.Misc.UltraPopupControlContainer();
            this.ScopesPopupControlContainer = new Infragistics.Win.Misc.UltraPopupControlContainer();
            this.TargetsPopupControlContainer = new Infragistics.Win.Misc.UltraPopupControlContainer();
            this.LanguagesPopupControlContainer = new Infragistics.Win.Misc.UltraPopupControlContainer();
            this.AllRadioButton = new System.Windows.Forms.RadioButton();
            this.ActiveRadioButton = new System.Windows.Forms.RadioButton();
            this.InactiveRadioButton = new System.Windows.Forms.RadioButton();
            this.ResetButton = new Infragistics.Win.Misc.UltraButton();
            this.UpdateButton = new Infragistics.Win.Misc.UltraButton();
            this.CancelButton = new Infragistics.Win.Misc.UltraButton();
            this.MainPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 34);
            this.label2.Name = "FilterByRuleNameLabel";
            this.label2.Size = new System.Drawing.Size(167, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "&Name and Title substring:";
            // 
            // FilterByRuleIDTextBox
            // 
            this.FilterByRuleIDTextBox.Location = new System.Drawing.Point(10, 96);
            this.FilterByRuleIDTextBox.Name = "FilterByRuleIDTextBox";
            this.FilterByRuleIDTextBox.Size = new System.Drawing.Size(481, 20);
            this.FilterByRuleIDTextBox.TabIndex = 7;
            // 
            // FilterByRuleNameTextBox
            // 
            this.FilterByRuleNameTextBox.Location = new System.Drawing.Point(10, 51);
            this.FilterByRuleNameTextBox.Name = "FilterByRuleNameTextBox";
            this.FilterByRuleNameTextBox.Size = new System.Drawing.Size(481, 20);
            this.FilterByRuleNameTextBox.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 79);
            this.label1.Name = "FilterByRuleIDLabel";
            this.label1.Size = new System.Drawing.Size(150, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Rule &ID substring:";
            // 
            // FilterByRuleSeverityLabel
            // 
            this.FilterByRuleSeverityLabel.AutoSize = true;
            this.FilterByRuleSeverityLabel.Location = new System.Drawing.Point(7, 124);
            this.FilterByRuleSeverityLabel.Name = "FilterByRuleSeverityLabel";
            this.FilterByRuleSeverityLabel.Size = new System.Drawing.Size(48, 13);
            this.FilterByRuleSeverityLabel.TabIndex = 8;
            this.FilterByRuleSeverityLabel.Text = "Se&verity:";
            // 
            // FilterByRuleSeverityTextBox
            // 
            this.FilterByRuleSeverityTextBox.Location = new System.Drawing.Point(10, 141);
            this.FilterByRuleSeverityTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FilterByRuleSeverityTextBox.TextBox.ReadOnly = true;
            this.FilterByRuleSeverityTextBox.TextBox.Multiline = false;
            this.FilterByRuleSeverityTextBox.Name = "FilterByRuleSeverityTextBox";
            this.FilterByRuleSeverityTextBox.Size = new System.Drawing.Size(432, 22);
            this.FilterByRuleSeverityTextBox.TextBox.Click += new System.EventHandler(this.SeverityButton_Click);
            this.FilterByRuleSeverityTextBox.TabIndex = 9;
            // 
            // FilterByRuleScopeTextBox
            // 
            this.FilterByRuleScopeTextBox.Location = new System.Drawing.Point(10, 188);
            this.FilterByRuleScopeTextBox.TextBox.ReadOnly = true;
            this.FilterByRuleScopeTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FilterByRuleScopeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FilterByRuleScopeTextBox.TextBox.Multiline = true;
            this.FilterByRuleScopeTextBox.TextBox.WordWrap = true;
            this.FilterByRuleScopeTextBox.Name = "FilterByRuleScopeTextBox";
            this.FilterByRuleScopeTextBox.Size = new System.Drawing.Size(432, 35);
            this.FilterByRuleScopeTextBox.TextBox.Click += new System.EventHandler(this.ScopeButton_Click);
            this.FilterByRuleScopeTextBox.TabIndex = 12;
            // 
            // FilterByRuleScopeLabel
            // 
            this.FilterByRuleScopeLabel.AutoSize = true;
            this.FilterByRuleScopeLabel.Location = new System.Drawing.Point(7, 171);
            this.FilterByRuleScopeLabel.Name = "FilterByRuleScopeLabel";
            this.FilterByRuleScopeLabel.Size = new System.Drawing.Size(41, 13);
            this.FilterByRuleScopeLabel.TabIndex = 11;
            this.FilterByRuleScopeLabel.Text = "S&cope:";
            // 
            // FilterByRuleTargetLabel
            // 
            this.FilterByRuleTargetLabel.AutoSize = true;
            this.FilterByRuleTargetLabel.Location = new System.Drawing.Point(7, 231);
            this.FilterByRuleTargetLabel.Name = "FilterByRuleTargetLabel";
            this.FilterByRuleTargetLabel.Size = new System.Drawing.Size(41, 13);
            this.FilterByRuleTargetLabel.TabIndex = 15;
            this.FilterByRuleTargetLabel.Text = "&Target:";
            // 
            // FilterByRuleTargetTextBox
            // 
            this.FilterByRuleTargetTextBox.Location = new System.Drawing.Point(10, 248);
            this.FilterByRuleTargetTextBox.TextBox.ReadOnly = true;
            this.FilterByRuleTargetTextBox.TextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FilterByRuleTargetTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FilterByRuleTargetTextBox.TextBox.Multiline = true;
            this.FilterByRuleTargetTextBox.TextBox.WordWrap = true;
            this.FilterByRuleTargetTextBox.Name = "FilterByRuleTargetTextBox";
            this.FilterByRuleTargetTextBox.Size = new System.Drawing.Size(432, 35);
            this.FilterByRuleTargetTextBox.TextBox.Click += new System.EventHandler(this.TargetButton_Click);
            this.FilterByRuleTargetTextBox.TabIndex = 16;
            // 
            // FilterByRuleLanguageLabel
            // 
            this.FilterByRuleLanguageLabel.AutoSize = true;
            this.FilterByRuleLanguageLabel.Location = new System.Drawing.Point(7, 291);
            this.FilterByRuleLanguageLabel.Name = "FilterByRuleLanguageLabel";
            this.FilterByRuleLanguageLabel.Size = new System.Drawing.Size(41, 13);
            this.FilterByRuleLanguageLabel.TabIndex = 19;
            this.FilterByRuleLanguageLabel.Text = "&Languages and markups:";
            // 
            // FilterByRuleLanguageTextBox
            // 
            this.FilterByRuleLanguageTextBox.Location = new System.Drawing.Point(10, 308);
            this.FilterByRuleLanguageTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FilterByRuleLanguageTextBox.TextBox.ReadOnly = true;
            this.FilterByRuleLanguageTextBox.TextBox.Multiline = false;
            this.FilterByRuleLanguageTextBox.Name = "FilterByRuleLanguageTextBox";
            this.FilterByRuleLanguageTextBox.Size = new System.Drawing.Size(432, 22);
            this.FilterByRuleLanguageTextBox.TextBox.Click += new System.EventHandler(this.LanguageButton_Click);
            this.FilterByRuleLanguageTextBox.TabIndex = 20;
            // 
            // SeverityButton
            // 
            this.SeverityButton.Style = Infragistics.Win.Misc.SplitButtonDisplayStyle.DropDownButtonOnly;
            this.SeverityButton.Location = new System.Drawing.Point(446, 141);
            this.SeverityButton.PopupItemKey = "SeveritiesCheckList";
            this.SeverityButton.PopupItemProvider = this.SeveritiesPopupControlContainer;
            this.SeverityButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
            this.SeverityButton.Name = "SeverityButton";
            this.SeverityButton.Size = new System.Drawing.Size(45, 20);
            this.SeverityButton.SupportThemes = false;
            this.SeverityButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.SeverityButton.TabIndex = 10;
            this.SeverityButton.Text = "...";
            // 
            // SeveritiesPopupControlContainer
            // 
            this.SeveritiesPopupControlContainer.PopupControl = this.SeveritiesCheckList;
            this.SeveritiesPopupControlContainer.Closed += new System.EventHandler(this.SeveritiesCheckList_CheckedChanged);
            // 
            // SeveritiesCheckList
            // 
            this.SeveritiesCheckList.AutoScroll = false;
            this.SeveritiesCheckList.Location = new System.Drawing.Point(100, 155);
            this.SeveritiesCheckList.Name = "SeveritiesCheckList";
            this.SeveritiesCheckList.Size = new System.Drawing.Size(222, 70);
            this.SeveritiesCheckList.TabIndex = 14;
            this.SeveritiesCheckList.ParentContainer = this.SeveritiesPopupControlContainer;
            // 
            // ScopeButton
            // 
            this.ScopeButton.Style = Infragistics.Win.Misc.SplitButtonDisplayStyle.DropDownButtonOnly;
            this.ScopeButton.Location = new System.Drawing.Point(446, 188);
            this.ScopeButton.PopupItemKey = "ScopesCheckList";
            this.ScopeButton.PopupItemProvider = this.ScopesPopupControlContainer;
            this.ScopeButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
            this.ScopeButton.Name = "ScopeButton";
            this.ScopeButton.Size = new System.Drawing.Size(45, 20);
            this.ScopeButton.SupportThemes = false;
            this.ScopeButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.ScopeButton.TabIndex = 13;
            this.ScopeButton.Text = "...";
            // 
            // ScopesPopupControlContainer
            // 
            this.ScopesPopupControlContainer.PopupControl = this.ScopesCheckList;
            this.ScopesPopupControlContainer.Closed += new System.EventHandler(this.ScopesCheckList_ValueChanged1);
            // 
            // ScopesCheckList
            // 
            this.ScopesCheckList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.ScopesCheckList.Location = new System.Drawing.Point(100, 155);
            this.ScopesCheckList.Name = "chklistScopes";
            this.ScopesCheckList.ParentContainer = this.ScopesPopupControlContainer;
            this.ScopesCheckList.Size = new System.Drawing.Size(422, 132);
            this.ScopesCheckList.TabIndex = 14;
            // 
            // TargetButton
            // 
            this.TargetButton.Style = Infragistics.Win.Misc.SplitButtonDisplayStyle.DropDownButtonOnly;
            this.TargetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.TargetButton.Location = new System.Drawing.Point(446, 248);
            this.TargetButton.PopupItemKey = "TargetCheckedTreeView";
            this.TargetButton.PopupItemProvider = this.TargetsPopupControlContainer;
            this.TargetButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
            this.TargetButton.Name = "TargetButton";
            this.TargetButton.Size = new System.Drawing.Size(45, 20);
            this.TargetButton.SupportThemes = false;
            this.TargetButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.TargetButton.TabIndex = 17;
            this.TargetButton.Text = "...";
            // 
            // TargetsPopupControlContainer
            // 
            this.TargetsPopupControlContainer.PopupControl = this.TargetCheckedTreeView;
            this.TargetsPopupControlContainer.Closed += new System.EventHandler(this.TargetCheckedTreeView_ValueChanged);
            // 
            // TargetCheckedTreeView
            // 
            this.TargetCheckedTreeView.AutoScroll = true;
            this.TargetCheckedTreeView.AvailableValues = 0;
            this.TargetCheckedTreeView.BackColor = System.Drawing.SystemColors.Control;
            this.TargetCheckedTreeView.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TargetCheckedTreeView.Location = new System.Drawing.Point(100, 197);
            this.TargetCheckedTreeView.Name = "TargetCheckedTreeView";
            this.TargetCheckedTreeView.Size = new System.Drawing.Size(400, 481);
            this.TargetCheckedTreeView.TabIndex = 18;
            this.TargetCheckedTreeView.Value = 0;
            this.TargetCheckedTreeView.ParentContainer = this.TargetsPopupControlContainer;
            // 
            // LanguageButton
            // 
            this.LanguageButton.Style = Infragistics.Win.Misc.SplitButtonDisplayStyle.DropDownButtonOnly;
            this.LanguageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.LanguageButton.Location = new System.Drawing.Point(446, 308);
            this.LanguageButton.PopupItemKey = "LanguagesCheckList";
            this.LanguageButton.PopupItemProvider = this.LanguagesPopupControlContainer;
            this.LanguageButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
            this.LanguageButton.Name = "LanguageButton";
            this.LanguageButton.Size = new System.Drawing.Size(45, 20);
            this.LanguageButton.SupportThemes = false;
            this.LanguageButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.LanguageButton.TabIndex = 21;
            this.LanguageButton.Text = "...";
            // 
            // LanguagesPopupControlContainer
            // 
            this.LanguagesPopupControlContainer.PopupControl = this.LanguagesCheckList;
            this.LanguagesPopupControlContainer.Closed += new System.EventHandler(this.LanguagesCheckList_CheckedChanged);
            // 
            // LanguagesCheckList
            // 
            this.LanguagesCheckList.Location = new System.Drawing.Point(100, 163);
            this.LanguagesCheckList.Name = "LanguagesCheckList";
            this.LanguagesCheckList.ParentContainer = this.LanguagesPopupControlContainer;
            this.LanguagesCheckList.Size = new System.Drawing.Size(218, 58);
            this.LanguagesCheckList.TabIndex = 14;
            // 
            // AllRadioButton
            // 
            this.AllRadioButton.AutoSize = true;
            this.AllRadioButton.Location = new System.Drawing.Point(10, 8);
            this.AllRadioButton.Name = "AllRadioButton";
            this.AllRadioButton.Size = new System.Drawing.Size(150, 13);
            this.AllRadioButton.TabIndex = 0;
            this.AllRadioButton.Checked = true;
            this.AllRadioButton.Text = "All Rules";
            // 
            // ActiveRadioButton
            // 
            this.ActiveRadioButton.AutoSize = true;
            this.ActiveRadioButton.Location = new System.Drawing.Point(140, 8);
            this.ActiveRadioButton.Name = "ActiveRadioButton";
            this.ActiveRadioButton.Size = new System.Drawing.Size(150, 13);
            this.ActiveRadioButton.TabIndex = 1;
            this.ActiveRadioButton.Text = "Active Rules";
            // 
            // InactiveRadioButton
            // 
            this.InactiveRadioButton.AutoSize = true;
            this.InactiveRadioButton.Location = new System.Drawing.Point(270, 8);
            this.InactiveRadioButton.Name = "InactiveRadioButton";
            this.InactiveRadioButton.Size = new System.Drawing.Size(150, 13);
            this.InactiveRadioButton.TabIndex = 2;
            this.InactiveRadioButton.Text = "Inactive Rules";
            // 
            // ResetButton
            // 
            this.ResetButton.Location = new System.Drawing.Point(9, 347);
            this.ResetButton.Name = "ResetButton";
            this.ResetButton.Size = new System.Drawing.Size(74, 25);
            this.ResetButton.TabIndex = 23;
            this.ResetButton.Text = "&Reset";
            this.ResetButton.Click += new System.EventHandler(this.ResetButton_Click);
            // 
            // UpdateButton
            // 
            this.UpdateButton.Location = new System.Drawing.Point(337, 347);
            this.UpdateButton.Name = "UpdateButton";
            this.UpdateButton.Size = new System.Drawing.Size(74, 25);
            this.UpdateButton.TabIndex = 23;
            this.UpdateButton.Text = "&Update";
            this.UpdateButton.Click += new System.EventHandler(this.UpdateButton_Click);
            // 
            // CancelButton
            // 
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(417, 347);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(74, 25);
            this.CancelButton.TabIndex = 24;
            this.CancelButton.Text = "&Cancel";
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // MainPanel
            // 
            this.MainPanel.AutoSize = true;
            this.MainPanel.AutoScroll = false;
            this.MainPanel.Location = new System.Drawing.Point(1, 1);
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.Size = new System.Drawing.Size(500, 380);
            this.MainPanel.Controls.Add(this.AllRadioButton);
            this.MainPanel.Controls.Add(this.ActiveRadioButton);
            this.MainPanel.Controls.Add(this.InactiveRadioButton);
            this.MainPanel.Controls.Add(this.FilterByRuleLanguageTextBox);
            this.MainPanel.Controls.Add(this.FilterByRuleLanguageLabel);
            this.MainPanel.Controls.Add(this.FilterByRuleTargetTextBox);
            this.MainPanel.Controls.Add(this.FilterByRuleTargetLabel);
            this.MainPanel.Controls.Add(this.FilterByRuleScopeTextBox);
            this.MainPanel.Controls.Add(this.FilterByRuleScopeLabel);
            this.MainPanel.Controls.Add(this.FilterByRuleSeverityTextBox);
            this.MainPanel.Controls.Add(this.FilterByRuleSeverityLabel);
            this.MainPanel.Controls.Add(this.FilterByRuleNameTextBox);
            this.MainPanel.Controls.Add(this.label2);
            this.MainPanel.Controls.Add(this.FilterByRuleIDTextBox);
            this.MainPanel.Controls.Add(this.label1);
            this.MainPanel.Controls.Add(this.SeverityButton);
            this.MainPanel.Controls.Add(this.ScopeButton);
            this.MainPanel.Controls.Add(this.TargetButton);
            this.MainPanel.Controls.Add(this.LanguageButton);
            this.MainPanel.Controls.Add(this.ResetButton);
            this.MainPanel.Controls.Add(this.UpdateButton);
            this.MainPanel.Controls.Add(this.CancelButton);
            // 
            // FilterPanelUserControl
            // 
            this.AutoSize = true;
            this.AutoScroll = false;
            this.Controls.Add(this.MainPanel);
            this.Name = "FilterPanelUserControl";
            this.Size = new System.Drawing.Size(499, 465);
            this.ParentChanged += new System.EventHandler(this.FilterPanelUserControl_ParentChanged);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.FilterPanelUserControl_Layout);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
    }
}
