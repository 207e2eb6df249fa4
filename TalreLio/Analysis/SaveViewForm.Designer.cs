namespace Analysis
{
  using System;
  using System.Windows.Forms;
  using System.Drawing;
  using TalreLio.Core;
  using TalreLio.Core.Services;
  using TalreLio.Core.Utils;
  using TalreLio.CodeObjectModel.Reflection;

  using Infragistics.Win.Misc;

  internal sealed class SaveViewForm : Form
  {
    private UltraButton btnOk;
    private UltraButton btnCancel;
    private Label lblName;
    private TalreLio.CodeItRight.Gui.FlatTextBox txtName;
    private IMessageService message =
      (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
    private string[] existingNames;

    public SaveViewForm(string[] existing, int i, int n)
    {
      this.existingNames = existing;
      this.InitializeComponent();
      this.Text = Constants.ApplicationShortName;
      this.UpdateControlLocation();
      if( i < n )
        this.txtName.TextBox.Text = "Custom View";
      else
        this.txtName.TextBox.Text = this.existingNames[i];
      this.txtName.TextBox.SelectAll();
    }

    public string NewViewName
    {
      get { return this.txtName.TextBox.Text; }
    }

    private void InitializeComponent()
    {
      btnOk = new UltraButton();
      btnCancel = new UltraButton();
      lblName = new Label();
      txtName = new TalreLio.CodeItRight.Gui.FlatTextBox();
      this.SuspendLayout();

      // btnOk
      btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnOk.Enabled = false;
      btnOk.Location = new Point(178, 67);
      btnOk.Name = "OKButton";
      btnOk.Size = new Size(74, 25);
      btnOk.TabIndex = 10;
      btnOk.Text = "OK";
      btnOk.Click += new EventHandler(this.OKButtonClick);

      // lblName
      lblName.AutoSize = true;
      lblName.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(204)));
      lblName.Location = new Point(8, 8);
      lblName.Name = "NewNameLabel";
      lblName.Size = new Size(61, 17);
      lblName.TabIndex = 1;
      lblName.Text = "&View name:";

      // btnCancel
      btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnCancel.DialogResult = DialogResult.Cancel;
      btnCancel.Location = new Point(260, 67);
      btnCancel.Name = "CancelBtn";
      btnCancel.Size = new Size(74, 25);
      btnCancel.TabIndex = 11;
      btnCancel.Text = "Cancel";
      btnCancel.Click += new EventHandler(this.CancelButtonClick);

      // txtName
      txtName.BorderColor = System.Drawing.Color.Transparent;
      txtName.Location = new Point(8, 26);
      txtName.Name = "NewNameTextBox";
      txtName.Size = new Size(326, 22);
      txtName.TabIndex = 2;
      txtName.TextBox.Text = "";
      txtName.TextBox.Validated += new EventHandler(this.Textbox_Validated);
      txtName.TextBox.TextChanged += new EventHandler(this.Textbox_Validated);
	  
	  // ----- Controls of the form
      this.AcceptButton = btnOk;
      this.CancelButton = btnCancel;
      this.ClientSize = new Size(344, 108);
      this.Controls.Add(lblName);
      this.Controls.Add(txtName);
      this.Controls.Add(btnCancel);
      this.Controls.Add(btnOk);

      // ----- Options of the form
      this.Font = new Font("Tahoma", 8.25f);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.KeyPreview = false;
      this.MaximumSize = new Size(1280, 206);
      this.MaximizeBox = false;
      this.Name = "SaveViewForm";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Save View";
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.ResumeLayout(false);
    }

    private void Textbox_Validated(object sender, EventArgs e)
    {
      this.UpdateOkButton();
    }

    void OKButtonClick(object sender, EventArgs e)
    {
      try
      {
        string name = txtName.TextBox.Text;
        if( name == null || name.Trim().Length == 0 )
        {
          this.ShowError("The View name is empty.");
          this.txtName.TextBox.Focus();
          this.txtName.TextBox.SelectAll();
          return;
        }

        if( !FileUtilityService.IsValidFileName(name + ".xml") )
        {
          this.ShowError("The View name is incorrect.");
          this.txtName.TextBox.Focus();
          this.txtName.TextBox.SelectAll();
          return;
        }

        if( this.existingNames != null )
        {
          int n = this.existingNames.Length;
          for( int i = 0; i < n; i++ )
          {
            if( String.Compare(name, this.existingNames[i], true, System.Globalization.CultureInfo.InvariantCulture) == 0 )
            {
              string message = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                "'{0}' already exists.\n\nWould you like to overwrite it?", name);
              if( !this.ShowAsk(message) )
              {
                this.txtName.TextBox.Focus();
                this.txtName.TextBox.SelectAll();
                return;
              }
            }
          }
        }

        this.txtName.TextBox.Text = name;
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
      catch( Exception ex )
      {
        IHandledExceptionService handler = (IHandledExceptionService)ServiceManager.Services.GetService(
          typeof(IHandledExceptionService));
        handler.HandledExceptionHandler(ex);
      } // catch
    }

    void CancelButtonClick(object sender, EventArgs e)
    {
      this.Close();
    }

    private void ShowError(string message)
    {
      WinWrapper wrapper = new WinWrapper();
      IAmbienceAddInService ambienceAddIn =
        (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      wrapper.applicationObject = ambienceAddIn.ApplicationObject;

      IMessageService msg = (IMessageService)ServiceManager.Services.GetService(
        typeof(IMessageService));
      msg.ShowExclamation(wrapper, message, Constants.ApplicationShortName);
    }

    private bool ShowAsk(string message)
    {
      WinWrapper wrapper = new WinWrapper();
      IAmbienceAddInService ambienceAddIn =
        (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      wrapper.applicationObject = ambienceAddIn.ApplicationObject;

      IMessageService msg = (IMessageService)ServiceManager.Services.GetService(
        typeof(IMessageService));
      return msg.AskQuestion(wrapper, message, Constants.ApplicationShortName);
    }

    private void UpdateControlLocation()
    {
      btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      lblName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      txtName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
    }

    private void UpdateOkButton()
    {
      this.btnOk.Enabled = (this.txtName.TextBox.Text.Trim().Length > 0);
    }
  }
}
