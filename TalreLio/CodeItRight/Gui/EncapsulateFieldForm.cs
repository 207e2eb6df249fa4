/*
 * A modal dialog that gathers the settings for wrapping a field in a property: a property name, an
 * optional new field name, an access modifier, a read-only choice and whether to update references
 * in the enclosing type. The constructor fills the controls from the given property and field, and
 * it already writes accessors, and sometimes the modifier, onto the property. Text changes in the
 * two name boxes and the update-references box all go to CalculateButtons, which decides whether
 * OK is enabled. OKButtonClick checks both names through NameValidator, then writes the name,
 * modifier and accessors onto the property and keeps the field name for FieldName.
 */
namespace TalreLio.CodeItRight.Gui {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using TalreLio.Core.Services;
  using TalreLio.CodeItRight.Gui.Utils;
  using TalreLio.CodeObjectModel.Reflection;
  using Infragistics.Win.Misc;
  using Support;
  
  /// <summary>
  /// The property passed in is changed in place, both by the constructor and by OK. Cancel does not
  /// undo the constructor's changes: the SetGetSet call and any switch from protected to public
  /// stay on the object.
  /// </summary>
  public sealed class EncapsulateFieldForm : Form {
    /// <summary>
    /// These values are passed to SetGetSet. The constructor and OKButtonClick must use the same
    /// pair.
    /// </summary>
    private const int GetAccessorOnly    = 1;
    private const int GetAndSetAccessors = 4;

    private UltraButton   okButton;
    private UltraButton   cancelButton;
    private Label         fieldNameLabel;
    private FlatTextBox   fieldNameTextBox;
    private Label         locationLabel;
    private FlatTextBox   locationTextBox;
    private Label         propertyNameLabel;
    private FlatTextBox   propertyNameTextBox;
    private CheckBox      cbMakeReadOnly;
    private CheckBox      cbUpdateReferences;
    private GroupBox      propertyModifierGroupBox;
    private RadioButton   internalModifierRadioButton;
    private RadioButton   protectedInternalModifierRadioButton;
    private RadioButton   privateModifierRadioButton;
    private RadioButton   protectedModifierRadioButton;
    private RadioButton   publicModifierRadioButton;
    /// <summary>
    /// Resolved once in the constructor and passed to every NameValidator call in OKButtonClick.
    /// </summary>
    private IMessageService    messageService;
    /// <summary>
    /// Read for its name, its parent type and its project file. The form never assigns to it.
    /// </summary>
    private IField              field;
    private IVirtualProperty              property;
    /// <summary>
    /// Written only in OKButtonClick, after every name check has passed.
    /// </summary>
    private string             specifiedFieldName;

    /// <summary>
    /// Passes an empty field name, so the field name box starts empty. If the user leaves it empty,
    /// FieldName ends up empty.
    /// </summary>
    public EncapsulateFieldForm(IVirtualProperty property, IField field) : this(property, field, String.Empty)
    {
    }
    
    /// <summary>
    /// InitializeComponent must run before any control is touched. AllControls must come after it
    /// so its anchors replace the designer's anchors.
    /// </summary>
    public EncapsulateFieldForm(IVirtualProperty property, IField field, string fieldName)
    {      
      this.field = field;
      this.property = property;
      
      // The result is cast directly. The service is used only later, when OK validates names.
      messageService = (IMessageService) ServiceManager.Services.GetService(typeof(IMessageService));
      
      InitializeComponent();
      
      // The form's Text is set here and then also passed to NameValidator on each OK click.
      Text = String.Format(System.Globalization.CultureInfo.CurrentUICulture, "Encapsulate Field - {0}", new object[]{field.Name});
      AllControls();

      // Both text boxes are filled after InitializeComponent has wired TextChanged, so each
      // assignment re-runs CalculateButtons. OK becomes enabled once the property name is set
      // below.
      fieldNameTextBox.TextBox.Text = fieldName;
      // The location box is read-only. It only shows the enclosing type's name as this service
      // formats it.
      IAmbienceAddInService ambience = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      // The field is cast to IMember here and in OKButtonClick, so an IField that does not
      // implement IMember throws InvalidCastException.
      locationTextBox.TextBox.Text = ambience.GetFullNameWithoutGlobal(field.Parent.FullyQualifiedName);
      
      // The modifier captions replace the designer's texts with the wording that the ambience of
      // the field's project file returns.
      AmbienceReflectionDecorator ambienceDecorator = AmbienceService.CurrentAmbience(field.ProjectFile);
      
      publicModifierRadioButton.Text = ambienceDecorator.GetModifierString(MemberModifiers.Public);
      internalModifierRadioButton.Text = ambienceDecorator.GetModifierString(MemberModifiers.Internal);
      protectedModifierRadioButton.Text = ambienceDecorator.GetModifierString(MemberModifiers.Protected);
      protectedInternalModifierRadioButton.Text = ambienceDecorator.GetModifierString(MemberModifiers.Internal | MemberModifiers.Protected);
      privateModifierRadioButton.Text = ambienceDecorator.GetModifierString(MemberModifiers.Private);
      
      // The sealed check only happens when the parent is an IClassInterface. Any other parent
      // leaves all five modifier buttons enabled.
      IClassInterface classInterface = field.Parent as IClassInterface;
      if (classInterface != null) {
              if (classInterface.IsSealed) {
                      protectedModifierRadioButton.Enabled = false;
                      protectedInternalModifierRadioButton.Enabled = false;
                      if (property.IsProtected) {
                              // A sealed type cannot have protected members, so a protected
                              // property is switched to public before the radio buttons are chosen
                              // below. The public button then ends up checked.
                              property.Modifiers = MemberModifiers.Public;
                      }
              }
      }
      
      // The first match wins, so protected internal is tested before protected and internal.
      // Reordering could check a narrower button for a combined modifier.
      if (property.IsPublic) {
              publicModifierRadioButton.Checked = true;
      } else if (property.IsProtectedInternal) {
              protectedInternalModifierRadioButton.Checked = true;
      } else if (property.IsProtected) {
              protectedModifierRadioButton.Checked = true;
      } else if (property.IsInternal) {
              internalModifierRadioButton.Checked = true;
      } else {
              privateModifierRadioButton.Checked = true;
              // Update references is checked by default only when the property falls through to
              // private.
              cbUpdateReferences.Checked = true;
      }

      // If the property name is empty here, OK stays disabled until the user types a property name.
      propertyNameTextBox.TextBox.Text = property.Name;
      
      // The property's accessors are synced with the check box from the start. OK applies them
      // again from the box's final state.
      if (!property.CanSet) {
              cbMakeReadOnly.Checked        = true;
              property.SetGetSet(GetAccessorOnly);
      } else {
              cbMakeReadOnly.Checked        = false;
              cbMakeReadOnly.Enabled        = true;
              property.SetGetSet(GetAndSetAccessors);
      }
    }

    /// <summary>
    /// The setter lets the caller override the default chosen in the constructor.
    /// </summary>
    public bool UpdateLocalReferences {
      get {
        return cbUpdateReferences.Checked;
      }
      set {
        cbUpdateReferences.Checked=value;
      }
    }
    
    /// <summary>
    /// Returns the same object the constructor received, with whatever changes the constructor and
    /// OK made to it.
    /// </summary>
    public IVirtualProperty Property {
      get {
        return property;
      }
    }
    
    /// <summary>
    /// This is null until OK succeeds. After that it holds the field name the user typed, which may
    /// be empty.
    /// </summary>
    public string FieldName {
      get {
        return specifiedFieldName;
      }
    }
    
    /// <summary>
    /// Builds the controls and wires the handlers. OK starts disabled, and only the two name boxes
    /// and the update-references box are wired to recalculate it. The maximum width is the right
    /// edge of the primary screen's working area. Both the maximum and minimum heights are the
    /// form's current height, so the user can only resize it horizontally.
    /// </summary>
    private void InitializeComponent()
    {
      okButton = new Infragistics.Win.Misc.UltraButton();
      cancelButton = new Infragistics.Win.Misc.UltraButton();
      this.fieldNameLabel = new System.Windows.Forms.Label();
      this.fieldNameTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
      this.locationLabel = new System.Windows.Forms.Label();
      this.locationTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
      this.propertyNameLabel = new System.Windows.Forms.Label();
      this.propertyNameTextBox = new TalreLio.CodeItRight.Gui.FlatTextBox();
      this.cbMakeReadOnly = new System.Windows.Forms.CheckBox();
      this.cbUpdateReferences = new System.Windows.Forms.CheckBox();
      this.propertyModifierGroupBox = new System.Windows.Forms.GroupBox();
      this.internalModifierRadioButton = new System.Windows.Forms.RadioButton();
      this.protectedInternalModifierRadioButton = new System.Windows.Forms.RadioButton();
      this.privateModifierRadioButton = new System.Windows.Forms.RadioButton();
      this.protectedModifierRadioButton = new System.Windows.Forms.RadioButton();
      this.publicModifierRadioButton = new System.Windows.Forms.RadioButton();
      this.propertyModifierGroupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // okButton
      // 
      okButton.Enabled = false;
      okButton.Location = new System.Drawing.Point(237, 282);
      okButton.Name = "OKButton";
      okButton.Size = new System.Drawing.Size(74, 25);
      okButton.TabIndex = 19;
      okButton.Text = "OK";
      okButton.Click += new System.EventHandler(this.OKButtonClick);
      // 
      // fieldNameLabel
      // 
      this.fieldNameLabel.AutoSize = true;
      this.fieldNameLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.fieldNameLabel.Location = new System.Drawing.Point(8, 8);
      this.fieldNameLabel.Name = "FieldNameLabel";
      this.fieldNameLabel.Size = new System.Drawing.Size(63, 21);
      this.fieldNameLabel.TabIndex = 1;
      this.fieldNameLabel.Text = "&Field name:";
      // 
      // cancelButton
      // 
      cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      cancelButton.Location = new System.Drawing.Point(317, 282);
      cancelButton.Name = "CancelBtn";
      cancelButton.Size = new System.Drawing.Size(74, 25);
      cancelButton.TabIndex = 20;
      cancelButton.Text = "Cancel";
      cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
      // 
      // fieldNameTextBox
      // 
      this.fieldNameTextBox.BackColor = System.Drawing.SystemColors.Window;
      this.fieldNameTextBox.Location = new System.Drawing.Point(8, 26);
      this.fieldNameTextBox.Name = "FieldNameTextBox";
      this.fieldNameTextBox.Size = new System.Drawing.Size(383, 22);
      this.fieldNameTextBox.TabIndex = 2;
      this.fieldNameTextBox.TextBox.Text = "";
      this.fieldNameTextBox.TextBox.TextChanged += new System.EventHandler(this.AnythingChanged);
      // 
      // locationLabel
      // 
      this.locationLabel.AutoSize = true;
      this.locationLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.locationLabel.Location = new System.Drawing.Point(8, 55);
      this.locationLabel.Name = "LocationLabel";
      this.locationLabel.Size = new System.Drawing.Size(50, 21);
      this.locationLabel.TabIndex = 3;
      this.locationLabel.Text = "&Location:";
      // 
      // locationTextBox
      // 
      this.locationTextBox.Location = new System.Drawing.Point(8, 73);
      this.locationTextBox.TextBox.BackColor = System.Drawing.SystemColors.Control;
      this.locationTextBox.Name = "LocationTextBox";
      this.locationTextBox.TextBox.ReadOnly = true;
      this.locationTextBox.Size = new System.Drawing.Size(383, 22);
      this.locationTextBox.TabIndex = 4;
      this.locationTextBox.TextBox.Text = "";
      // 
      // propertyNameLabel
      // 
      this.propertyNameLabel.AutoSize = true;
      this.propertyNameLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.propertyNameLabel.Location = new System.Drawing.Point(8, 102);
      this.propertyNameLabel.Name = "PropertyNameLabel";
      this.propertyNameLabel.Size = new System.Drawing.Size(82, 21);
      this.propertyNameLabel.TabIndex = 5;
      this.propertyNameLabel.Text = "Property &name:";
      // 
      // propertyNameTextBox
      // 
      this.propertyNameTextBox.BackColor = System.Drawing.SystemColors.Window;
      this.propertyNameTextBox.Location = new System.Drawing.Point(8, 120);
      this.propertyNameTextBox.Name = "PropertyNameTextBox";
      this.propertyNameTextBox.Size = new System.Drawing.Size(383, 22);
      this.propertyNameTextBox.TabIndex = 6;
      this.propertyNameTextBox.TextBox.Text = "";
      this.propertyNameTextBox.TextBox.TextChanged += new System.EventHandler(this.AnythingChanged);
      // 
      // cbMakeReadOnly
      // 
      cbMakeReadOnly.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
      | System.Windows.Forms.AnchorStyles.Right));
      cbMakeReadOnly.Checked = true;
      cbMakeReadOnly.CheckState = System.Windows.Forms.CheckState.Checked;
      cbMakeReadOnly.Location = new System.Drawing.Point(8, 228);
      cbMakeReadOnly.Name = "MakePropertyReadOnlyCheckBox";
      cbMakeReadOnly.Size = new System.Drawing.Size(295, 22);
      cbMakeReadOnly.TabIndex = 13;
      cbMakeReadOnly.Text = "&Make the property read-only";
      // 
      // cbUpdateReferences
      // 
      cbUpdateReferences.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
      | System.Windows.Forms.AnchorStyles.Right));
      cbUpdateReferences.Location = new System.Drawing.Point(8, 254);
      cbUpdateReferences.Name = "UpdateEnclosingTypeReferencesCheckBox";
      cbUpdateReferences.Size = new System.Drawing.Size(295, 22);
      cbUpdateReferences.TabIndex = 14;
      cbUpdateReferences.Text = "&Update references in immediately enclosing type";
      cbUpdateReferences.CheckedChanged += new System.EventHandler(this.RecalculateButtons);
      // 
      // propertyModifierGroupBox
      // 
      propertyModifierGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
                    this.internalModifierRadioButton,
                    this.protectedInternalModifierRadioButton,
                    this.privateModifierRadioButton,
                    this.protectedModifierRadioButton,
                    this.publicModifierRadioButton});
      propertyModifierGroupBox.Location = new System.Drawing.Point(8, 149);
      propertyModifierGroupBox.Name = "PropertyModifierGroupBox";
      propertyModifierGroupBox.Size = new System.Drawing.Size(384, 71);
      propertyModifierGroupBox.TabIndex = 7;
      propertyModifierGroupBox.TabStop = false;
      propertyModifierGroupBox.Text = "Property &modifier:";
      // 
      // internalModifierRadioButton
      // 
      this.internalModifierRadioButton.Location = new System.Drawing.Point(10, 44);
      this.internalModifierRadioButton.Name = "InternalModifierRadioButton";
      this.internalModifierRadioButton.Size = new System.Drawing.Size(106, 21);
      this.internalModifierRadioButton.TabIndex = 11;
      this.internalModifierRadioButton.Text = "&internal";
      // 
      // protectedInternalModifierRadioButton
      // 
      this.protectedInternalModifierRadioButton.Location = new System.Drawing.Point(122, 44);
      this.protectedInternalModifierRadioButton.Name = "ProtectedInternalModifierRadioButton";
      this.protectedInternalModifierRadioButton.Size = new System.Drawing.Size(216, 21);
      this.protectedInternalModifierRadioButton.TabIndex = 12;
      this.protectedInternalModifierRadioButton.Text = "pro&tected internal";
      // 
      // privateModifierRadioButton
      // 
      this.privateModifierRadioButton.Location = new System.Drawing.Point(234, 20);
      this.privateModifierRadioButton.Name = "PrivateModifierRadioButton";
      this.privateModifierRadioButton.Size = new System.Drawing.Size(106, 21);
      this.privateModifierRadioButton.TabIndex = 10;
      this.privateModifierRadioButton.Text = "pri&vate";
      // 
      // protectedModifierRadioButton
      // 
      this.protectedModifierRadioButton.Location = new System.Drawing.Point(122, 20);
      this.protectedModifierRadioButton.Name = "ProtectedModifierRadioButton";
      this.protectedModifierRadioButton.Size = new System.Drawing.Size(106, 21);
      this.protectedModifierRadioButton.TabIndex = 9;
      this.protectedModifierRadioButton.Text = "prote&cted";
      // 
      // publicModifierRadioButton
      // 
      this.publicModifierRadioButton.Location = new System.Drawing.Point(10, 20);
      this.publicModifierRadioButton.Name = "PublicModifierRadioButton";
      this.publicModifierRadioButton.Size = new System.Drawing.Size(106, 21);
      this.publicModifierRadioButton.TabIndex = 8;
      this.publicModifierRadioButton.Text = "p&ublic";
      // 
      // IncapsulateFieldForm
      // 
      this.AcceptButton = okButton;
      this.CancelButton = cancelButton;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.ClientSize = new System.Drawing.Size(400, 314);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                    propertyModifierGroupBox,
                    cbUpdateReferences,
                    cbMakeReadOnly,
                    this.propertyNameLabel,
                    this.locationLabel,
                    this.fieldNameLabel,
                    this.propertyNameTextBox,
                    this.locationTextBox,
                    this.fieldNameTextBox,
                    cancelButton,
                    okButton});
      this.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "IncapsulateFieldForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "EncapsulateFieldForm";
      this.Load += new System.EventHandler(this.EncapsulateFieldForm_Load);
      propertyModifierGroupBox.ResumeLayout(false);
      System.Drawing.Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
      this.MaximumSize = new System.Drawing.Size(workingArea.Right, this.Size.Height);
      this.MinimumSize = this.Size;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Like the other handlers, this only recomputes OK's enabled state.
    /// </summary>
    void FieldNameLabelItemSelected(PreviewDataSourceRow row)
    {
      CalculateButtons();
    }
    
    /// <summary>
    /// Selecting the field name on load lets the user type a new name at once.
    /// </summary>
    void EncapsulateFieldForm_Load(object sender, EventArgs e)
    {
      fieldNameTextBox.SelectText();
    }
    
    /// <summary>
    /// Wired to TextChanged on both the field name box and the property name box.
    /// </summary>
    void AnythingChanged(object sender, EventArgs e)
    {
      CalculateButtons();
    }
    
    void OKButtonClick(object sender, EventArgs e)
    {
      // Any exception from validation or from updating the property goes to the handled-exception
      // service. Close is then skipped, so the dialog stays open without an OK result.
      try {
        string proposedProperty = propertyNameTextBox.TextBox.Text;
        string desiredFieldName = fieldNameTextBox.TextBox.Text;
        
        // The name is passed by ref, so validation may rewrite it. The possibly adjusted value is
        // what gets shown and applied below.
        bool canRename = NameValidator.ValidateName(ref proposedProperty, field, Text, messageService, field.ProjectFile.Project.CaseSensitive, null, false, false);        
        if (canRename == false) {
          propertyNameTextBox.SelectText();
          return;
        }
        
        // An empty field name, or one equal to the current field name, is not validated. FieldName
        // then returns that value unchanged, so an empty string means the field keeps its name.
        if (desiredFieldName.Length > 0 && desiredFieldName != field.Name) {
                // A field name equal to the property name is refused without a message from this
                // method; only the focus moves back to the field box.
                if (desiredFieldName == proposedProperty) {
                        fieldNameTextBox.SelectText();
                        return;
                }

                // The equality checks above use plain case-sensitive string comparison, whatever
                // the project's CaseSensitive setting is. For example, with property name Count, a
                // field name of count is not stopped there and goes on to ValidateName.
                bool canRenameField = NameValidator.ValidateName(ref desiredFieldName, field, Text, messageService, field.ProjectFile.Project.CaseSensitive, null, false, false);        
                if (canRenameField == false) {
                        fieldNameTextBox.SelectText();
                        return;
                }
        }
        
        // This echoes the validated property name back into the box so it matches what is applied
        // to the property.
        propertyNameTextBox.TextBox.Text = proposedProperty;
        property.FullyQualifiedName      = proposedProperty;
        // A field name equal to the current field name skipped validation, and it is stored here
        // unchanged, just like an empty one.
        specifiedFieldName               = desiredFieldName;

        // The access modifier and accessors are applied only after both names pass validation. If
        // either check fails, the property keeps the state the constructor gave it.
        RefactorDialogUtility.ApplyAccessModifier(
          publicModifierRadioButton.Checked, 
          protectedInternalModifierRadioButton.Checked,
          protectedModifierRadioButton.Checked, 
          internalModifierRadioButton.Checked, 
          privateModifierRadioButton.Checked, 
          property);
          
        // Only the check box's final state counts. If a property had a setter and the user checked
        // read-only, this passes GetAccessorOnly and overrides the GetAndSetAccessors set in the
        // constructor.
        if (cbMakeReadOnly.Checked) {
          property.SetGetSet(GetAccessorOnly);

        } else {
          property.SetGetSet(GetAndSetAccessors);
        }
        
        // The dialog result is set to OK only on this path. Cancel, closing the window, a failed
        // validation or an exception never produce DialogResult.OK.
        DialogResult  = DialogResult.OK;
        Close();
      } catch (Exception ex) {
        // The service is looked up only when an exception occurs, and its result is cast directly.
        IHandledExceptionService heService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        heService.HandledExceptionHandler(ex);
      }
      	
    }
    
    void CancelButtonClick(object sender, EventArgs e)
    {
      // The designer gives cancelButton DialogResult.Cancel, so the form closes with that result.
      // Changes the constructor made to the property stay in place.
      Close();
    }

    /// <summary>
    /// Wired to cbUpdateReferences.CheckedChanged. CalculateButtons reads only the two text boxes,
    /// so toggling that box never changes OK's state.
    /// </summary>
    void RecalculateButtons(object sender, EventArgs e)
    {
      CalculateButtons();
    }

    /// <summary>
    /// Each control is anchored to a single edge, with neither Left nor Right set. On a horizontal
    /// resize the controls keep their width and shift by half the change instead of stretching. The
    /// buttons behave the same way along the bottom edge.
    /// </summary>
    void RightControls()
    {
      cancelButton.Anchor = AnchorStyles.Bottom;
      okButton.Anchor = AnchorStyles.Bottom;
      fieldNameLabel.Anchor = AnchorStyles.Top;
      fieldNameTextBox.Anchor = AnchorStyles.Top;
      locationLabel.Anchor = AnchorStyles.Top;
      locationTextBox.Anchor = AnchorStyles.Top;
      propertyNameLabel.Anchor = AnchorStyles.Top;
      propertyNameTextBox.Anchor = AnchorStyles.Top;
      cbMakeReadOnly.Anchor = AnchorStyles.Top;
      cbUpdateReferences.Anchor = AnchorStyles.Top;
      propertyModifierGroupBox.Anchor = AnchorStyles.Top;
      internalModifierRadioButton.Anchor = AnchorStyles.Top;
      protectedInternalModifierRadioButton.Anchor = AnchorStyles.Top;
      privateModifierRadioButton.Anchor = AnchorStyles.Top;
      protectedModifierRadioButton.Anchor = AnchorStyles.Top;
      publicModifierRadioButton.Anchor = AnchorStyles.Top;
    }
    
    /// <summary>
    /// This sets the resize anchors used at runtime, overriding those from InitializeComponent. The
    /// modifier buttons keep a fixed left position.
    /// </summary>
    void AllControls()
    {
      // The buttons stay at the bottom-right corner, while the labels, text boxes, check boxes and
      // group box stretch with the width. For example, widening the form by 100 moves OK from x
      // 237 to 337 and makes each text box 483 wide instead of 383.
      cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      okButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      fieldNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      fieldNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      locationLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      locationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      propertyNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      propertyNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      cbMakeReadOnly.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      cbUpdateReferences.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      propertyModifierGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      protectedInternalModifierRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      privateModifierRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      protectedModifierRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      publicModifierRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      internalModifierRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
    }
    
    void CalculateButtons()
    {
      // Examples: field box empty and property "Value" enables OK; field box of two spaces has
      // length 2 but trims to 0, so OK is disabled; property box " " is disabled whatever the
      // field box holds.
      UltraButton anyOKButton = okButton;
      // An empty field name keeps the field's name. TrimEnd makes a name of only spaces count as
      // missing, but leading spaces still pass. This is the only place that enables OK, which
      // starts disabled.
      anyOKButton.Enabled = ((fieldNameTextBox.TextBox.Text.Length == 0 || fieldNameTextBox.TextBox.Text.TrimEnd().Length>0) &&
                             (propertyNameTextBox.TextBox.Text.TrimEnd().Length>0));
    }
  }
}
