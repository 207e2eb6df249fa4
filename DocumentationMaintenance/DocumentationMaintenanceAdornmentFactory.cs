using System;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text.Outlining;
using System.ComponentModel.Composition;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
#if GD_PROFESSIONAL || GD_MZTOOLS
  [Export(typeof(IWpfTextViewCreationListener))]
  [ContentType("CSharp")]
  [ContentType("Basic")]
  [TextViewRole(PredefinedTextViewRoles.Document)]
  class DocumentationMaintenanceAdornmentFactory : IWpfTextViewCreationListener
  {
    #region Fields

    private IOutliningManagerService outliningManagerService;

    [Export]
    [Name("DocumentationMaintenanceAdornment")]
    [Order(Before = "Text", After = "SelectionAndProvisionHighlight")]
    public AdornmentLayerDefinition AdornmentLayer;

    #endregion

    #region Properties

    [Import]
    public IOutliningManagerService OutliningManagerService
    {
      get
      {
        return outliningManagerService;
      }
      set
      {
        outliningManagerService = value;
      }
    }

    #endregion

    #region IWpfTextViewCreationListener members

    /// <summary>
    /// Called whenever a text view is created
    /// </summary>
    public void TextViewCreated(IWpfTextView textView)
    {
      try
      {
        UnhandledExceptionManager.LogHandler("DocumentationMaintenanceAdornmentFactory->TextViewCreated");

        if (textView != null)
        {
          UnhandledExceptionManager.LogHandler("TextViewCreated1: " + textView.TextDataModel.ContentType.DisplayName);
          UnhandledExceptionManager.LogHandler("TextViewCreated2: " + textView.TextDataModel.ContentType.TypeName);

          AdornmentManager.Instance().AddTextView(textView, OutliningManagerService);
          textView.ZoomLevelChanged += (sender, eventArgs) => EditorSettings.GetInstance().SetZoomLevel(eventArgs.NewZoomLevel);
          EditorSettings.GetInstance().SetZoomLevel(textView.ZoomLevel);
        }
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceAdornmentFactory->TextViewCreated", ex);
      }
    }

    #endregion
  }
#endif
}
