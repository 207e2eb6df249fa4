#region

using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using StepNavigationControl = Sentinels.StepNavigationControl;

#endregion

namespace TalreLio.GhostDoc.Gui.Wizards
{
  /// <summary>
  /// This page has a fixed image pane on the left and a filling centre panel. Derived content
  /// belongs in CenterPanel, not directly in Controls.
  /// </summary>
  public sealed class CommonPage : WizardPage
  {
    private PictureBox picLeftPane;
    /// <summary>
    /// The step list is a child of the left picture box and starts hidden.
    /// </summary>
    private StepNavigationControl stepNavigation;
    /// <summary>
    /// centerPanel is added before picLeftPane, so the left pane docks first and the panel fills
    /// only the space that remains.
    /// </summary>
    private Panel centerPanel;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private Container components;

    /// <summary>
    /// The common wizard page.
    /// </summary>
    public CommonPage()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Gets reference to the central panel where original content of the wizard page
    /// can be placed.
    /// </summary>
    /// <value>Central panel.</value>
    protected internal Panel CenterPanel
    {
      get
      {
        return centerPanel;
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Visual Studio component designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ResourceManager resources = new ResourceManager(typeof(CommonPage));
      this.picLeftPane = new PictureBox();
      this.stepNavigation = new StepNavigationControl();
      this.centerPanel = new Panel();
      this.centerPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // stepNavigation
      // 
      this.stepNavigation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
        System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.stepNavigation.Location = new System.Drawing.Point(17, 124);
      this.stepNavigation.Name = "StepNavigation";
      this.stepNavigation.Size = new System.Drawing.Size(150, 240);
      this.stepNavigation.Visible = false;
      // 
      // picLeftPane
      // 
      this.picLeftPane.Dock = DockStyle.Left;
      this.picLeftPane.BackgroundImage = (System.Drawing.Bitmap)resources.GetObject("picLeftPane.BackgroundImage");
      this.picLeftPane.SizeMode = PictureBoxSizeMode.Normal;
      this.picLeftPane.Name = "picLeftPane";
      this.picLeftPane.Size = new System.Drawing.Size(175, 400);
      this.picLeftPane.TabStop = false;
      this.picLeftPane.Controls.AddRange(new Control[] { stepNavigation });
      // 
      // centerPanel
      // 
      this.centerPanel.Dock = DockStyle.Fill;
      this.centerPanel.BackColor = System.Drawing.Color.FromArgb(243, 242, 238);
      this.centerPanel.Name = "_centerPanel";
      this.centerPanel.TabStop = false;
      // 
      // CommonPage
      // 
      this.Controls.AddRange(new Control[] { centerPanel, picLeftPane });
      this.Name = "CommonPage";
      this.Size = new System.Drawing.Size(620, 394);

      this.centerPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
