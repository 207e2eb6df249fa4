using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The context factory used for mapping of IntelliSense stuff to the parse of the replaced snapshot.
    /// </summary>
    internal class TranslatingContextFactory : CSharpContextFactory
    {
        /// <summary>
        /// A delegate used as a translation helper.
        /// </summary>
        private readonly Func<TextSnapshotOffset, TextSnapshotOffset?> _translateFunc;

        /// <summary>
        /// Initializes a new instance of the <see cref="TranslatingContextFactory"/> class.
        /// </summary>
        /// <param name="translateFunc">A delegate used as a translation helper.</param>
        /// <exception cref="ArgumentNullException"><paramref name="translateFunc"/> is <see langword="null"/>.</exception>
        public TranslatingContextFactory(Func<TextSnapshotOffset, TextSnapshotOffset?> translateFunc)
        {
            if (translateFunc == null)
            {
                throw new ArgumentNullException("translateFunc");
            }

            _translateFunc = translateFunc;
        }

        /// <summary>
        /// Maps an offset to the parse data snapshot.
        /// </summary>
        /// <param name="parseData">The parse data.</param>
        /// <param name="snapshotOffset">The snapshot offset to map to the parse data snapshot.</param>
        /// <returns>
        /// The <see cref="TextSnapshotOffset"/> mapped to parse data snapshot if successful; otherwise,
        /// <paramref name="snapshotOffset"/>.
        /// </returns>
        protected override TextSnapshotOffset TranslateToParseDataSnapshot(IDotNetParseData parseData, TextSnapshotOffset snapshotOffset)
        {
            // The delegate returns null when the offset has no counterpart in the original text.
            // The base class then receives the offset unchanged instead of failing.
            TextSnapshotOffset? translatedOffset = _translateFunc(snapshotOffset);

            if (translatedOffset.HasValue)
            {
                return base.TranslateToParseDataSnapshot(parseData, translatedOffset.Value);
            }
            else
            {
                return base.TranslateToParseDataSnapshot(parseData, snapshotOffset);
            }
        }
    }

    /// <summary>
    /// Represents the C# language parameter info provider.
    /// </summary>
    internal class ParameterInfoContextProvider : CSharpParameterInfoProvider
    {
        /// <summary>
        /// Creates the context of the specified type, at the specified snapshot offset.
        /// </summary>
        /// <param name="view">The <see cref="IEditorView"/> to create the context for.</param>
        /// <returns>The context.</returns>
        protected override IDotNetContext CreateContext(IEditorView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            // Only template documents carry the offset mapping. Any other parse data yields no
            // context, so no parameter info is shown.
            if (view.SyntaxEditor.Document.ParseData is T4ParseData parseData)
            {
                // This is checked up front so that a caret outside mapped code returns null,
                // rather than letting the factory fall back to the raw offset.
                TextSnapshotOffset? translatedOffset = parseData.TranslateToOriginalOffset(view.Selection.EndSnapshotOffset);

                if (translatedOffset.HasValue)
                {
                    // The untranslated offset is passed on purpose. The factory maps it through
                    // the delegate in TranslateToParseDataSnapshot, so passing the translated
                    // offset would map it twice.
                    return new TranslatingContextFactory(parseData.TranslateToOriginalOffset).CreateContext(view.Selection.EndSnapshotOffset, DotNetContextKind.MethodParameterList);
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Represents the C# language quick info provider.
    /// </summary>
    internal class QuickInfoContextProvider : CSharpQuickInfoProvider
    {
        /// <summary>
        /// Gets the context that represents the view at the specified offset which a provider can use for
        /// matching.
        /// </summary>
        /// <param name="view">The view used to provide the context.</param>
        /// <param name="offset">The offset in the view's document to provide a context for.</param>
        /// <returns>The context that represents the view at the specified offset.</returns>
        public override object GetContext(IEditorView view, int offset)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            // The parameter info provider follows the same rule: positions without a mapping give
            // no quick info.
            if (view.SyntaxEditor.Document.ParseData is T4ParseData parseData)
            {
                TextSnapshotOffset? translatedOffset = parseData.TranslateToOriginalOffset(new TextSnapshotOffset(view.CurrentSnapshot, offset));

                if (translatedOffset.HasValue)
                {
                    // The offset stays untranslated here too, and no context kind is given. The
                    // factory does the mapping.
                    return new TranslatingContextFactory(parseData.TranslateToOriginalOffset).CreateContext(new TextSnapshotOffset(view.CurrentSnapshot, offset));
                }
            }

            return null;
        }
    }
}
