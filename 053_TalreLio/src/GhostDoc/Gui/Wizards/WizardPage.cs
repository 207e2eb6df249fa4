#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace TalreLio.GhostDoc.Gui.Wizards
{
  /// <summary>
  /// Represents a common wizard page with default features.
  /// </summary>
  /// <remarks>
  /// You can override any of the protected or public methods and
  /// use the PrepareData(), ValidateData() and SaveData() methods
  /// to use save/load features, validation and other options.
  /// </remarks>
  public class WizardPage : UserControl
  {
    /// <summary>
    /// Hex color string.
    /// </summary>
    protected const string DefaultDescriptionColor = "#535353";

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private Container components;

    /// <summary>
    /// The two links form a chain for the Back and Next buttons. Each setter changes only this
    /// page, so the neighbouring page's opposite link has to be set separately.
    /// </summary>
    private WizardPage nextPage;
    private WizardPage prevPage;
    private bool prevPageEnabled;
    private bool nextPageEnabled;
    private bool finishPageEnabled;
    /// <summary>
    /// -1 means no index has been assigned yet.
    /// </summary>
    private int pageIndex = -1;
    private string pageCaption = String.Empty;

    /// <summary>
    /// Creates new instance of the <see cref="WizardPage"/> class.
    /// </summary>
    public WizardPage()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the caption of the action page that is displayed in the left panel.
    /// </summary>
    /// <value>Action's caption.</value>
    protected internal string PageCaption
    {
      get
      {
        return pageCaption;
      }
      set
      {
        pageCaption = value;
      }
    }

    /// <summary>
    /// Gets reference to the parent <see cref="WizardWindow"/> or null.
    /// </summary>
    /// <value>WizardWindow instance.</value>
    protected WizardWindow Window
    {
      get
      {
        // This is null whenever the page is hosted by anything other than a WizardWindow, so
        // callers must check before using it.
        if (Parent is WizardWindow)
        {
          return (WizardWindow)Parent;
        }

        return null;
      }
    }

    /// <summary>
    /// Gets/sets flag to enable/disable Back button.
    /// </summary>
    public bool PrevPageEnabled
    {
      get
      {
        return prevPageEnabled;
      }
      set
      {
        prevPageEnabled = value;
      }
    }

    /// <summary>
    /// Gets/sets flag to enable/disable Next button.
    /// </summary>
    public bool NextPageEnabled
    {
      get
      {
        return nextPageEnabled;
      }
      set
      {
        nextPageEnabled = value;
      }
    }

    /// <summary>
    /// Gets/sets flag to enable/disable Finish button.
    /// </summary>
    public bool FinishPageEnabled
    {
      get
      {
        return finishPageEnabled;
      }
      set
      {
        finishPageEnabled = value;
      }
    }

    /// <summary>
    /// Gets/sets the next action for this action.
    /// </summary>
    public WizardPage NextPage
    {
      get
      {
        return nextPage;
      }
      set
      {
        // Assigning the page to itself is ignored rather than cleared, so the earlier link stays
        // in place.
        if (this == value)
        {
          return;
        }

        nextPage = value;
      }
    }

    /// <summary>
    /// Gets/sets the previous action for this action.
    /// </summary>
    public WizardPage PrevPage
    {
      get
      {
        return prevPage;
      }
      set
      {
        // As with NextPage, a self-link is silently dropped and the old value is kept.
        if (this == value)
        {
          return;
        }

        prevPage = value;
      }
    }

    /// <summary>
    /// Gets/sets the action page index.
    /// </summary>
    public int PageIndex
    {
      get
      {
        return pageIndex;
      }
      set
      {
        pageIndex = value;
      }
    }

    /// <summary>
    /// Saves view data when next action is click. 
    /// I.e. You can save settings to the configuration data file here. Don't validate data here.
    /// </summary>
    public virtual void SaveData()
    {

    }

    /// <summary>
    /// Loads view data when this action is displayed.
    /// I.e. You can display configuration settings on the controls here.
    /// </summary>
    public virtual void PrepareData()
    {

    }

    /// <summary>
    /// Validates all data before saving it or pass to the next action.
    /// </summary>
    /// <returns>Flag indicated that data is validated.</returns>
    public virtual bool ValidateData()
    {
      // By default every page passes validation, so pages that do not override this never block
      // navigation.
      return true;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Designer components are released only on an explicit Dispose, not from the finalizer path.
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
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
        System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.Name = "WizardPage";
      this.Size = new System.Drawing.Size(498, 304);
    }

    #endregion
  }
}
