/*
 * Implements the Windows Forms editor for rule profiles and their rules, with a ribbon toolbar, a
 * rule property grid, a web browser control and a tree of rules libraries. The constructor clears
 * the profile and rule services, loads the rule filter, builds the layout, wires browser, tree and
 * profile events, binds several controls to the form's ReadOnly and Editable properties, tries to
 * load an SDK assembly, and loads the rule instances of the current profile. Edit state lives in
 * private fields behind change-guarded setters (ReadOnly, IsProfileModified, IsRuleModified,
 * PropertyGridRule, RuleInstances), and each setter calls RefreshActionsToolbars only when its
 * value actually changes, except RuleInstances, which always refreshes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Reflection;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.Notifications;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinEditors;

using App.Markers;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.RulesEngine.Services;

namespace TalreLio.CodeItRight.RuleDesigner
{
    public sealed partial class ProfilesEditorForm : System.Windows.Forms.Form
    {
        #region Constants
        /// <summary>
        /// Format string for a help topic: {0} is a base folder prefixed to the Help path, and {1}
        /// is the topic name placed before the .htm extension.
        /// </summary>
        private const string MAP_HELP_URL = "mk:@MSITStore:{0}Help\\CodeIt.Right.chm::/Html/{1}.htm";
        private const string PUBLISH_PROFILES_CAPTION = "Publish Profiles";
        private const string MESSAGE_PUBLISH_SUCCESS = "Selected profile(s) and rules libraries were published successfully.";
        internal const string RuleSupportUrl = "http://vendor.example/support/codeit.right/rules/?ruleid=";
        internal const string StyleCopDocsUrlFormat = "http://stylecop.com/docs/{0}.html";
        private const string NEW_RULE_TEXT = "<NEW RULE>";
        private const int MAX_SHOW_VERSIONS = 5;
        private const int MAX_SHOW_RECENT_RULES = 5;
        /// <summary>
        /// The tripled braces make string.Format emit literal braces around the argument, so a rule
        /// named Foo is shown as '{Foo}'.
        /// </summary>
        private const string MESSAGE_DELETE_RULE = "Are you sure you want to delete rule '{{{0}}}'?";
        private const string MESSAGE_RULE_CHANGED = "Rule '{{{0}}}' was changed.\n\nSave changes?";
        /// <summary>
        /// Same brace escaping as the rule messages: profile Bar gives "Profile '{Bar}' was
        /// changed."
        /// </summary>
        private const string MESSAGE_PROFILE_CHANGED = "Profile '{{{0}}}' was changed.\n\nSave changes?";
        internal const string DefaultProfileName = "My Profile";
        private const string PROFILE_TEMPLATE_CAPTION = "Profile Template";
        /// <summary>
        /// {0} receives the saved file path.
        /// </summary>
        private const string MESSAGE_PROFILE_TEMPLATE_SAVED = "Profile Template was saved.\n\nFile: {0}\n\nDo you want to open it?";
        #endregion

        #region Fields
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imgList16x16;
        private System.Windows.Forms.ImageList imgList24x24;
        private System.Windows.Forms.ImageList imgList_Bars_16x16_8Bit;
        private System.Windows.Forms.ToolTip toolTipMain;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabMain_Profiles;
        private System.Windows.Forms.TabPage tabMain_Import;
        private System.Windows.Forms.TabPage tabMain_Options;
        private UltraToolbarsManager toolbarMgrMain;
        private System.Windows.Forms.Panel panelDocking;
        private UltraToolbarsDockArea ultraToolbarsLeft;
        private UltraToolbarsDockArea ultraToolbarsRight;
        private UltraToolbarsDockArea ultraToolbarsTop;
        private UltraToolbarsDockArea ultraToolbarsBottom;
        private System.Windows.Forms.Panel panelRuleContainer;
        private System.Windows.Forms.Panel panelFieldContainer;
        private System.Windows.Forms.Splitter splitterMain;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.Panel panelProfilesTitle;
        private Label labelProfilesProfiles;
        private Label labelProfilesProfiles2;
        private FlatTreeView treeViewRulesLibraries;
        private UltraButton buttonProfilesProfiles2Add;
        private UltraButton buttonProfilesProfilesRemove;
        private UltraButton buttonProfilesProfilesAdd;
        private UltraPopupControlContainer popupProfilesProfilesContainer;
        private UltraDropDownButton buttonProfilesProfilesWizards;
        private UltraPopupControlContainer popupProfilesProfiles2Container;
        private UltraDropDownButton buttonProfilesProfiles2Wizards;
        private FlatTextBox textBoxProfileOwner;
        private FlatTextBox textBoxProfileId;
        private Label labelProfileOwner;
        private FlatTextBox textBoxProfilePath;
        private Label labelProfilePath;
        private FlatTextBox textBoxProfileDisplayName;
        private Label labelProfileDisplayName;
        private UltraComboEditor cboProjectType;
        private Label labelProjectType;
        private RuleScopesCheckListEx ruleScopesCheckListRuleScopes;
        private Label labelRuleScopes;
        private RuleTargetsCheckTreeEx ruleTargetsCheckTreeRuleTargets;
        private Label labelRuleTargets;
        private PropertyGrid propertyGridRule;
        private Label labelRuleOptions;
        private FlatTextBox textBoxRuleFalsePositives;
        private Label labelRuleFalsePositiveExample;
        private FlatTextBox textBoxRuleDescription;
        private Label labelRuleDescription;
        private FlatTextBox textBoxRuleProperty;
        private Label labelRuleProperty;
        private FlatTextBox textBoxRulePriority;
        private Label labelRulePriority;
        private FlatTextBox textBoxRuleCategory;
        private Label labelRuleCategory;
        private FlatTextBox textBoxRuleId;
        private Label labelRuleId;
        private FlatTextBox textBoxRuleName;
        private Label labelRuleName;
        private LinkLabel linkLabelRuleMore;
        private Label labelRuleFalseNegatives;
        private FlatTextBox textBoxRuleFalseNegatives;
        private Label labelRuleCodeFixDescription;
        private FlatTextBox textBoxRuleCodeFixDescription;
        private FlatStatusBar statusBarMain;
        private System.Windows.Forms.TextBox textBoxXml;
        private System.Windows.Forms.Label labelXml;
        private System.Windows.Forms.ErrorProvider errorProviderMain;

        private LabelTool labelToolActionsCaption;
        private LabelTool newRuleToolbarsTool;
        private LabelTool deleteRuleToolbarsTool;
        private LabelTool copyRuleToolbarsTool;
        private LabelTool saveRuleToolbarsTool;
        private LabelTool helpToolbarsTool;
        private LabelTool labelToolProfileActionsCaption;
        private LabelTool newProfileToolbarsTool;
        private LabelTool copyProfileToolbarsTool;
        private LabelTool deleteProfileToolbarsTool;

        private RuleEditorHost ruleEditorHost;
        private Label labelXmlTemplates;
        private Infragistics.Win.Misc.UltraButton buttonExportPublish;
        private Infragistics.Win.Misc.UltraButton buttonProfileTemplate;

        private BrowserHost wmpBrowser1;
        private IntPtr browserHandle;
        private IRule currentRule;
        private System.Windows.Forms.Timer timerHelp;

        /// <summary>
        /// Backing delegate for the explicit ReadOnlyChanged accessors; data bindings on the
        /// ReadOnly property listen to this event to pick up new values.
        /// </summary>
        private EventHandler readOnlyChanged;
        private EventHandler editableChanged;

        private IProfileService profileService;

        /// <summary>
        /// The form starts read-only; because the ReadOnly setter acts only on a change, the
        /// constructor calls RefreshAppearances itself to paint this initial state.
        /// </summary>
        private bool isReadOnly = true;
        private bool isProfileModified;
        private bool isRuleModified;

        /// <summary>
        /// Backing field of PropertyGridRule, kept apart from currentRule.
        /// </summary>
        private IRule selectedRule;
        private RulesCollection ruleInstances;
        private Hashtable ruleNodes;

        private bool isLoading;
        private bool ignoreRemove = true;

        private Hashtable suggestionSources = new Hashtable();

        private RuleFilter ruleFilter;
        private string cboCategoryText;
        #endregion

        #region .ctor
        public ProfilesEditorForm()
        {
            timerHelp = new System.Windows.Forms.Timer();
            // clear services before doing anything else
            profileService = (IProfileService)
                ServiceManager.Services.GetService(typeof(IProfileService));
            // The cast yields null if no IProfileService is registered, and this call would then
            // throw a NullReferenceException before the form is built.
            profileService.Clear();
            IRuleService service = (IRuleService)
                ServiceManager.Services.GetService(typeof(IRuleService));
            service.Clear();

            ruleFilter = RuleFilter.Load();

            // Every statement below touches controls such as wmpBrowser1, propertyGridRule and the
            // text boxes, so it has to come after InitializeComponent.
            InitializeComponent();
            Text = MainResources.ProfilesEditorForm;
            InitializeFormLayout();

            wmpBrowser1.DocumentComplete += wmpBrowser1_DocumentComplete;
            wmpBrowser1.NavigateError += wmpBrowser1_NavigateError;
            wmpBrowser1.NavigateComplete2 += wmpBrowser1_NavigateComplete2;
            // Reading Handle forces the browser control's window handle to be created now, and the
            // value is kept in browserHandle.
            browserHandle = wmpBrowser1.Handle;

            // The grid shows only properties that carry ConfigurablePropertyAttribute; all other
            // rule properties stay hidden.
            propertyGridRule.BrowsableAttributes = new AttributeCollection(
                new Attribute[] { new ConfigurablePropertyAttribute() });

            // The bound controls follow the form's ReadOnly value and update when ReadOnlyChanged
            // fires, so toggling ReadOnly locks or unlocks them without per-control code.
            textBoxProfilePath.TextBox.DataBindings.Add("ReadOnly", this, "ReadOnly");
            textBoxProfileDisplayName.TextBox.DataBindings.Add("ReadOnly", this, "ReadOnly");
            ruleTargetsCheckTreeRuleTargets.DataBindings.Add("ReadOnly", this, "ReadOnly");
            ruleScopesCheckListRuleScopes.DataBindings.Add("ReadOnly", this, "ReadOnly");
            // Editable has no setter, so these Enabled bindings pick up a new value only when the
            // form raises EditableChanged.
            buttonProfilesProfilesWizards.DataBindings.Add("Enabled", this, "Editable");
            buttonProfilesProfiles2Wizards.DataBindings.Add("Enabled", this, "Editable");
            propertyGridRule.DataBindings.Add("Enabled", this, "Editable");

            RefreshAppearances();
            InitializeProjectTypes();

            string libFile = Path.Combine(FileUtilityService.IdePath,
                "TalreLio.CodeItRight.Sdk.dll");
            // The SDK is optional: if the file is missing nothing is loaded, and a load failure is
            // only logged, so the form still opens.
            if (File.Exists(libFile))
            {
                try
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(libFile));
                    UnhandledExceptionManager.LogHandler("Loaded SDK: " + libFile);
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }

            // Needs a non-null CurrentProfile; going through the RuleInstances setter fills the
            // rule view and status bar instead of only storing the collection.
            RuleInstances = profileService.GetProfileRuleInstances(
                profileService.CurrentProfile.DisplayName);

            // A cancellable handler, so treeViewRulesLibraries_BeforeSelect can stop the tree from
            // changing its selection.
            treeViewRulesLibraries.TreeView.BeforeSelect +=
                new TreeViewCancelEventHandler(treeViewRulesLibraries_BeforeSelect);
            profileService.ProfileIndexChanged +=
                new EventHandler(profileService_ProfileIndexChanged);

            toolbarMgrMain.ToolbarSettings.CaptionAppearance.FontData.SizeInPoints = 9f;
            toolbarMgrMain.ToolbarSettings.DockedAppearance.FontData.SizeInPoints = 6.5f;
            toolbarMgrMain.ToolbarSettings.Appearance.FontData.Name = "Calibri";
            toolbarMgrMain.ToolbarSettings.UseLargeImages = DefaultableBoolean.True;
            toolbarMgrMain.ToolbarSettings.BorderStyleDocked = UIElementBorderStyle.Rounded4;

            // Hides the notification badge on the ribbon's application menu.
            toolbarMgrMain.Ribbon.ApplicationMenu2010.NotificationBadgeSettings.Visibility =
                NotificationBadgeVisibility.Hidden;

            timerHelp = new System.Windows.Forms.Timer();
            // Once started, the help timer ticks every 100 milliseconds and each tick runs
            // timerHelp_Tick.
            timerHelp.Interval = 100;
            timerHelp.Tick += new EventHandler(timerHelp_Tick);
        }
        #endregion

        #region Events
        public event EventHandler ReadOnlyChanged
        {
            add { readOnlyChanged += value; }
            remove { readOnlyChanged -= value; }
        }

        public event EventHandler EditableChanged
        {
            add { editableChanged += value; }
            remove { editableChanged -= value; }
        }
        #endregion

        #region Properties
        [Bindable(true)]
        public bool ReadOnly
        {
            get { return isReadOnly; }
            // Does nothing when the value is unchanged; otherwise listeners are notified first,
            // then toolbars and appearances are refreshed.
            set
            {
                if (isReadOnly != value)
                {
                    isReadOnly = value;

                    RaiseReadOnlyChanged();
                    RefreshActionsToolbars();
                    RefreshAppearances();

                    // The owner and id boxes are not among the bound controls, so their
                    // backgrounds, both the outer control and the inner TextBox, are recolored
                    // here: Control gray when read-only, Window when editable.
                    if (value)
                    {
                        textBoxProfileOwner.BackColor =
                            textBoxProfileOwner.TextBox.BackColor =
                            SystemColors.Control;
                        textBoxProfileId.BackColor =
                            textBoxProfileId.TextBox.BackColor =
                            SystemColors.Control;
                    }
                    else
                    {
                        textBoxProfileOwner.BackColor =
                            textBoxProfileOwner.TextBox.BackColor =
                            SystemColors.Window;
                        textBoxProfileId.BackColor =
                            textBoxProfileId.TextBox.BackColor =
                            SystemColors.Window;
                    }
                }
            }
        }

        /// <summary>
        /// Always the negation of ReadOnly, with no separate state of its own.
        /// </summary>
        [Bindable(true)]
        public bool Editable
        {
            get { return !ReadOnly; }
        }

        private bool IsProfileModified
        {
            get { return isProfileModified; }
            // Refreshes the toolbar only when the flag flips, so setting true twice in a row costs
            // one refresh.
            set
            {
                if (isProfileModified != value)
                {
                    isProfileModified = value;
                    RefreshActionsToolbars();
                }
            }
        }

        private bool IsRuleModified
        {
            get { return isRuleModified; }
            set
            {
                if (isRuleModified != value)
                {
                    isRuleModified = value;
                    RefreshActionsToolbars();
                }
            }
        }

        private IRule PropertyGridRule
        {
            get { return selectedRule; }
            // Compares references; assigning the rule that is already selected changes nothing.
            set
            {
                if (selectedRule != value)
                {
                    selectedRule = value;
                    RefreshActionsToolbars();
                }
            }
        }

        private RulesCollection RuleInstances
        {
            get { return ruleInstances; }
            // RefreshRuleInstances runs only for a different collection reference, but the status
            // bar and toolbars refresh on every assignment; reassigning the same collection
            // repaints them without rebuilding the rule list.
            set
            {
                if (ruleInstances != value)
                {
                    ruleInstances = value;

                    RefreshRuleInstances();
                }

                RefreshStatusBar();

                RefreshActionsToolbars();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Releases the designer component container only on an explicit dispose (disposing is
        /// true), then lets the base Form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }
        #endregion
    }
}
