/*
 * Provides the Visual Studio text marker service. The public marker methods have empty bodies,
 * GetCustomTextMarkerID returns a fixed value, and unloading routes through Clear. Two private
 * helpers resolve a window frame first to its code window and then to a text view.
 */
using TalreLio.CodeObjectModel.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace TalreLio.Core.Services
{
  /// <summary>
  /// This class provides a text marker service for the Visual Studio IDE.
  /// </summary>
  public sealed class TextMarkerService : AbstractService, ITextMarkerService
  {
    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="TextMarkerService"/> class.
    /// </summary>
    public TextMarkerService()
    { }
    #endregion

    #region Public Methods
    public void SubscribeDocuments()
    { }
    public void UnsubscribeDocument(IVsTextView vsTextView)
    { }
    public void AddTextMarker(string fileName, IVsTextView ppView, TextSpan span, int markerIndex)
    { }
    /// <summary>
    /// Ignores markerIndex and returns 2 for every index.
    /// </summary>
    public int GetCustomTextMarkerID(int markerIndex)
    {
      return 2;
    }
    
    public void Clear()
    { }
    public override void UnloadService()
    {
      Clear();
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Reads the frame's DocView property and casts it with as, so the result is null whenever the
    /// document view is not a code window; the GetProperty result code is not checked.
    /// </summary>
    private static IVsCodeWindow GetCurrentNativeWindow(IVsWindowFrame frame)
    {
      object documentView;
      frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out documentView);

      return documentView as IVsCodeWindow;
    }

    /// <summary>
    /// Uses the code window's primary view and asks for the secondary view only when the primary
    /// comes back null; returns null when the frame holds no code window.
    /// </summary>
    private static IVsTextView GetCurrentNativeTextView(IVsWindowFrame frame)
    {
      IVsTextView view = null;
      IVsCodeWindow codeWin = GetCurrentNativeWindow(frame);

      if (codeWin != null)
      {
        codeWin.GetPrimaryView(out view);

        if (view == null)
          codeWin.GetSecondaryView(out view);
      }
      return view;
    }
    #endregion
  }
}
