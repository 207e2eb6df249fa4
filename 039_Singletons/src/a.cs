/*
 * Declares a callback type that receives a TextViewListener sender and an IVsTextView, and turns
 * off CS0108 warnings about members hiding inherited ones.
 */
#pragma warning disable 108

using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Operations;

namespace Singletons {
    /// <summary>
    /// Any void method taking these two arguments in this order can be attached.
    /// </summary>
    internal delegate void TextViewHandler(TextViewListener sender, IVsTextView vsTextView);
}
