/*
 * A Windows Forms editor for analysis profiles and the rules inside them. The constructor clears
 * the profile and rule services, loads the saved rule filter and builds the designer controls. It
 * then binds several controls to the form's own ReadOnly and Editable properties and loads the
 * current profile's rules through the Rules property. ReadOnly, Modified, IsImported, CurrentRule
 * and Rules are the form's shared state. Their setters act only when the value really changes, and
 * then refresh the command states, so the toolbar follows every edit of that state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;

namespace TalreLio.CodeItRight.RuleDesigner
{
		public sealed partial class ProfilesEditorForm : Form
		{
				#region Constants
				/// <summary>
				/// The text "Help" follows {0} directly with no separator, so whatever fills {0}
				/// must already end with a path separator.
				/// </summary>
				private const string HelpFileUrlFormat = "mk:@MSITStore:{0}Help\\CodeIt.Right.chm::/Html/{1}.htm";
				private const string PublishCaption = "Publish Profiles";
				private const string PublishSuccessMessage = "Selected profile(s) and rules libraries were published successfully.";
				internal const string RuleSupportUrl = "http://support.example/rules/?ruleid=";
				internal const string StyleCopDocUrlFormat = "http://stylecop.com/docs/{0}.html";
				private const string NewRuleLabel = "<NEW RULE>";
				private const int TreeIndentLevel = 5;
				private const int TreeIndentStep = 5;
				/// <summary>
				/// In a format string, "{{" and "}}" turn into literal braces, so with the argument
				/// Foo this gives 'Foo' wrapped in braces, like '{Foo}'. The two prompts below use
				/// the same pattern.
				/// </summary>
				private const string DeleteConfirmFormat = "Are you sure you want to delete rule '{{{0}}}'?";
				private const string RuleChangedPrompt = "Rule '{{{0}}}' was changed.\n\nSave changes?";
				private const string ProfileChangedPrompt = "Profile '{{{0}}}' was changed.\n\nSave changes?";
				internal const string DefaultProfileName = "My Profile";
				private const string ProfileTemplateCaption = "Profile Template";
				private const string TemplateSavedPrompt = "Profile Template was saved.\n\nFile: {0}\n\nDo you want to open it?";
				#endregion

				#region Fields
				private System.ComponentModel.IContainer components;
				private ImageList imageList;
				private ImageList imageList2;
				private ImageList imageListTabs;
				private ToolTip toolTip;
				private TabControl editorTabs;
				private TabPage generalTabPage;
				private TabPage rulesTabPage;
				private TabPage targetsTabPage;
				private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager;
				private System.Windows.Forms.Panel mainPanel;
				private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea dockAreaTop;
				private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea dockAreaBottom;
				private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea dockAreaLeft;
				private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea dockAreaRight;
				private System.Windows.Forms.Panel leftPanel;
				private System.Windows.Forms.Panel rightPanel;
				private System.Windows.Forms.Splitter splitter;
				private System.Windows.Forms.Panel treePanel;
				private System.Windows.Forms.Panel profileDetailsPanel;
				private System.Windows.Forms.Panel ruleDetailsPanel;
				private System.Windows.Forms.Label profileLabel;
				private System.Windows.Forms.Label infoLabel;
				private TalreLio.CodeItRight.Gui.FlatTreeView profileTree;
				private Infragistics.Win.Misc.UltraButton addRuleButton;
				private Infragistics.Win.Misc.UltraButton deleteRuleButton;
				private Infragistics.Win.Misc.UltraButton cancelButton;
				private Infragistics.Win.Misc.UltraPopupControlContainer scopesPopupContainer;
				private Infragistics.Win.Misc.UltraDropDownButton scopesDropDown;
				private Infragistics.Win.Misc.UltraPopupControlContainer targetsPopupContainer;
				private Infragistics.Win.Misc.UltraDropDownButton targetsDropDown;
				private TalreLio.CodeItRight.Gui.FlatTextBox nameTextBox;
				private TalreLio.CodeItRight.Gui.FlatTextBox descriptionTextBox;
				private System.Windows.Forms.Label nameLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox filterTextBox;
				private System.Windows.Forms.Label descriptionLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox profileDescriptionTextBox;
				private System.Windows.Forms.Label severityLabel;
				private Infragistics.Win.UltraWinEditors.UltraComboEditor severityCombo;
				private System.Windows.Forms.Label scopesLabel;
				private TalreLio.CodeItRight.RuleDesigner.RuleScopesCheckListEx scopesCheckList;
				private System.Windows.Forms.Label targetsLabel;
				private TalreLio.CodeItRight.RuleDesigner.RuleTargetsCheckTreeEx targetsCheckTree;
				private System.Windows.Forms.Label propertiesLabel;
				private System.Windows.Forms.PropertyGrid propertyGrid;
				private System.Windows.Forms.Label ruleNameLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox idBox;
				private System.Windows.Forms.Label ruleDescriptionLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox captionBox;
				private System.Windows.Forms.Label ruleCategoryLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox ruleCategoryTextBox;
				private System.Windows.Forms.Label ruleIdLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox categoryBox;
				private System.Windows.Forms.Label ruleSourceLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox languagesBox;
				private System.Windows.Forms.Label ruleAuthorLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox authorBox;
				private System.Windows.Forms.Label ruleVersionLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox emailBox;
				private System.Windows.Forms.Label ruleLinkLabel;
				private System.Windows.Forms.LinkLabel helpLink;
				private System.Windows.Forms.Label ruleLinkTextLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox modifiedDateBox;
				private System.Windows.Forms.Label ruleNotesLabel;
				private TalreLio.CodeItRight.Gui.FlatTextBox assemblyBox;
				private TalreLio.CodeItRight.Gui.FlatStatusBar statusBar;
				private System.Windows.Forms.TextBox autoCorrectBox;
				private System.Windows.Forms.Label filterLabel;
				private ErrorProvider errorProvider;

				private Infragistics.Win.UltraWinToolbars.LabelTool profileLabelTool;
				private Infragistics.Win.UltraWinToolbars.LabelTool ruleLabelTool;
				private Infragistics.Win.UltraWinToolbars.LabelTool filterTotalNumberLabel;
				private Infragistics.Win.UltraWinToolbars.LabelTool filterSelectedLabel;
				private Infragistics.Win.UltraWinToolbars.LabelTool filterIdLabel;
				private Infragistics.Win.UltraWinToolbars.LabelTool filterNameLabel;
				private Infragistics.Win.UltraWinToolbars.LabelTool filterSeverityLabel;
				private Infragistics.Win.UltraWinToolbars.LabelTool filterScopeLabel;
				private Infragistics.Win.UltraWinToolbars.LabelTool authorLabelTool;
				private Infragistics.Win.UltraWinToolbars.LabelTool filterLanguageLabel;
				private Holders.FilterPanelControl popupDialog;
				private System.Windows.Forms.Label helpLabel;
				private Infragistics.Win.Misc.UltraButton okButton;
				private Infragistics.Win.Misc.UltraButton cancelButton2;
				private BorderlessWebBrowser helpBrowser;
				private IntPtr helpBrowserHandle;
				private IRule currentRule2;
				private System.Windows.Forms.Timer refreshTimer;
				/// <summary>
				/// Holds the delegates for the ReadOnlyChanged event.
				/// </summary>
				private EventHandler profilesChanged;
				/// <summary>
				/// Holds the delegates for the EditableChanged event.
				/// </summary>
				private EventHandler editableChangedHandler;
				private IProfileService profileService;
				private bool readOnly;
				private bool isModified;
				private bool isImported;
				private IRule currentRule;
				private RulesCollection rules;
				private Hashtable ruleByName;
				private bool isLoading;
				private bool isInitialized;
				private Hashtable categoryNodes;
				private RuleFilter ruleFilter;
				private string savedWorkingDirectory;
				#endregion

				#region public ProfilesEditorForm()
				public ProfilesEditorForm()
				{
						refreshTimer = new System.Windows.Forms.Timer();
						// The form starts read-only. The field is set directly, so the ReadOnly
						// setter and its events do not run here, and ApplyReadOnlyState is called
						// explicitly further down instead.
						readOnly = true;
						isInitialized = true;
						categoryNodes = new Hashtable();
			
						// Services are looked up by type from the global registry and cast. Both
						// the profile and rule services are cleared before the designer is built.
						profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
			
						profileService.Clear();
						IRuleService context = (IRuleService)ServiceManager.Services.GetService(typeof(IRuleService));
			
						context.Clear();
			
						// The filter is loaded before InitializeComponent, but RefreshFilterLabels
						// must wait until InitializeComponent has created the toolbar labels it
						// writes to.
						ruleFilter = RuleFilter.Load();
			
						InitializeComponent();
						this.Icon = Holders.ImageResources.ProfilesEditorForm;
						RefreshFilterLabels();
			
						// The browser handlers can only be attached after InitializeComponent has
						// created helpBrowser. Reading Handle afterwards forces the control's
						// window handle to be created now.
						helpBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(OnDocumentCompleted);
						helpBrowser.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(OnNavigateError);
						helpBrowser.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(OnNavigateComplete);
						helpBrowserHandle = helpBrowser.Handle;
						
						// The PropertyGrid shows only properties marked with
						// ConfigurablePropertyAttribute; every other rule property is hidden.
						propertyGrid.BrowsableAttributes = new AttributeCollection(new Attribute[]
						{
								new ConfigurablePropertyAttribute()
						});
			
						// These bindings make each control's ReadOnly follow the form's ReadOnly.
						// Under the WinForms PropertyNameChanged convention, a binding refreshes
						// when the source raises ReadOnlyChanged or EditableChanged, which is why
						// the form exposes those events.
						Binding roRuleName = filterTextBox.TextBox.DataBindings.Add("ReadOnly", this, "ReadOnly");
			
						Binding roRuleDescription = profileDescriptionTextBox.TextBox.DataBindings.Add("ReadOnly", this, "ReadOnly");
			
						Binding roTargets = targetsCheckTree.DataBindings.Add("ReadOnly", this, "ReadOnly");
			
						Binding roScopes = scopesCheckList.DataBindings.Add("ReadOnly", this, "ReadOnly");
			
						// Editable has no setter, so these Enabled bindings only ever flow from
						// the form to the controls. While the form is read-only, the drop-downs
						// and the property grid are disabled.
						Binding enCaptureRules = scopesDropDown.DataBindings.Add("Enabled", this, "Editable");
			
						Binding enCaptureRules2 = targetsDropDown.DataBindings.Add("Enabled", this, "Editable");
			
						Binding enProperties = propertyGrid.DataBindings.Add("Enabled", this, "Editable");
			
						// The readOnly field was set without going through the setter, so the
						// read-only look has to be applied here by hand.
						ApplyReadOnlyState();
			
						FillSeverityCombo();
			
						// The SDK assembly is looked for in the IDE folder and loaded only if the
						// file exists. A load failure is logged and swallowed, so the constructor
						// keeps going either way.
						string codeItRightSdkPath = Path.Combine(FileUtilityService.IdePath, "TalreLio.CodeItRight.Sdk.dll");
						if (File.Exists(codeItRightSdkPath))
						{
								try
								{
										Assembly thisAssembly = Assembly.LoadFile(codeItRightSdkPath);
										UnhandledExceptionManager.LogHandler("Loaded SDK: " + codeItRightSdkPath);
								}
								catch (Exception ex)
								{
										UnhandledExceptionManager.LogExceptionHandler(ex);
								}
						}
			
						// Assigning Rules runs its setter. The tree is repopulated when the
						// collection is new, and the first rule is selected and command states
						// refreshed in every case.
						Rules = profileService.GetProfileRuleInstances(profileService.CurrentProfile.DisplayName);
						// BeforeCheck is hooked only after the first Rules assignment, so any node
						// checks made while the tree is first filled do not reach
						// TreeViewBeforeCheck.
						this.profileTree.TreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewBeforeCheck);
			
						// Whenever the profile service reports a different profile index,
						// ReloadProfileRules runs.
						profileService.ProfileIndexChanged += new EventHandler(ReloadProfileRules);
						refreshTimer = new System.Windows.Forms.Timer();
						// The timer ticks every 100 ms and calls ResetBrowser, but it is not
						// started here.
						refreshTimer.Interval = 100;
						refreshTimer.Tick += new EventHandler(ResetBrowser);
				}
				#endregion

				#region Events
				public event EventHandler ReadOnlyChanged
				{
						add { profilesChanged += value; }
						remove { profilesChanged -= value; }
				}

				public event EventHandler EditableChanged
				{
						add { editableChangedHandler += value; }
						remove { editableChangedHandler -= value; }
				}
				#endregion

				#region public bool ReadOnly
				[Bindable(true)]
				public bool ReadOnly
				{
						get { return this.readOnly; }
						set
						{
								// Assigning the current value does nothing: no events fire,
								// commands are not updated and the colors stay as they are.
								if (this.readOnly != value)
								{
										readOnly = value;
										RaiseChangedEvents();
										UpdateCommandStates();
										ApplyReadOnlyState();
						
										// Both the wrapper and its inner TextBox are recolored so
										// they look the same: the Control color when read-only and
										// the Window color when editable.
										if (value)
										{
												nameTextBox.TextBox.BackColor = SystemColors.Control;
												nameTextBox.BackColor = SystemColors.Control;
												descriptionTextBox.TextBox.BackColor = SystemColors.Control;
												descriptionTextBox.BackColor = SystemColors.Control;
										}
										else
										{
												nameTextBox.TextBox.BackColor = SystemColors.Window;
												nameTextBox.BackColor = SystemColors.Window;
												descriptionTextBox.TextBox.BackColor = SystemColors.Window;
												descriptionTextBox.BackColor = SystemColors.Window;
										}
								}
						}
				}
				#endregion

				#region public bool Editable
				[Bindable(true)]
				public bool Editable
				{
						// Always the opposite of the readOnly field, so it changes exactly when
						// ReadOnly changes.
						get { return !readOnly; }
				}
				#endregion

				#region private bool Modified
				private bool Modified
				{
						get { return isModified; }
						set
						{
								// Command states are refreshed only on a real change. For example,
								// setting true twice updates the toolbar once.
								if (isModified != value)
								{
										isModified = value;
										UpdateCommandStates();
								}
						}
				}
				#endregion
				
				#region private bool IsImported
				private bool IsImported
				{
						get { return isImported; }
						set
						{
								// As with Modified, only a real change refreshes the command
								// states.
								if (isImported != value)
								{
										isImported = value;
										UpdateCommandStates();
								}
						}
				}
				#endregion

				#region private IRule CurrentRule
				private IRule CurrentRule
				{
						get { return currentRule; }
						set
						{
								// Compares references, so assigning the same rule object again
								// does not refresh the commands.
								if (currentRule != value)
								{
										currentRule = value;
										UpdateCommandStates();
								}
						}
				}
				#endregion
				
				#region private RulesCollection Rules
				private RulesCollection Rules
				{
						get { return rules; }
						set
						{
								// Repopulating happens only for a different collection reference.
								// SelectFirstRule and UpdateCommandStates run on every assignment,
								// so assigning the same collection again still moves the selection
								// back to the first rule.
								if (rules != value)
								{
										rules = value;
										PopulateRules();
								}
			
								SelectFirstRule();
								UpdateCommandStates();
						}
				}
				#endregion

				#region Dispose()

				/// <summary>
				/// Clean up any resources being used.
				/// </summary>
				protected override void Dispose(bool disposing)
				{
						// When disposing is true, the designer components are released. When it is
						// false, only the base class cleanup runs.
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
		}
}
