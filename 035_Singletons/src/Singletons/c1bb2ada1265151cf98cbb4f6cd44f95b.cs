/*
 * Declares a callback shape for created text views and a two-value activation state.
 */
namespace Singletons
{
  internal delegate void TextViewCreatedHandler(Analysis.TextLinesEventHandler sender, Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsTextView);

  internal enum ActivationState
  {
    Inactive = 0,
    Active = 1,
  }
}
