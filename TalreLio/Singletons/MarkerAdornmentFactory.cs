using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Outlining;
using System;
using TalreLio.Core.ExceptionHandling;

namespace Singletons
{
    /// <summary>
    /// Establishes an <see cref="IAdornmentLayer"/> to place the adornment on and exports the <see cref="IWpfTextViewCreationListener"/>
    /// that instantiates the adornment on the event of a <see cref="IWpfTextView"/>'s creation
    /// </summary>
    [Export(typeof(IWpfTextViewCreationListener))]
    [ContentType("text"), TextViewRole(PredefinedTextViewRoles.Document)]
    internal sealed class MarkerAdornmentFactory : IWpfTextViewCreationListener
    {
        /// <summary>
        /// The marker layer is drawn beneath the text and above selection highlighting, so the
        /// markers stay visible without covering the characters.
        /// </summary>
        [Export]
        [Name("MarkerAdornment")]
        [Order(Before = PredefinedAdornmentLayers.Text, After = "SelectionAndProvisionHighlight")]
        public AdornmentLayerDefinition MarkerAdornmentLayer = null;

        private IOutliningManagerService _outliningManagerService = null;
        [Import]
        public IOutliningManagerService OutliningManagerService
        {
            get { return this._outliningManagerService; }
            set { this._outliningManagerService = value; }
        }

        #region IWpfTextViewCreationListener Members

        /// <summary>
        /// Called when a text view having matching roles is created over a text data model having a matching content type.
        /// Registers the text view with the marker adornment manager when the textView is created.
        /// </summary>
        /// <param name="textView">The <see cref="IWpfTextView"/> upon which the adornment should be placed</param>
        public void TextViewCreated(IWpfTextView textView)
        {
            // Exceptions are logged and swallowed so that a failure here cannot disrupt opening
            // the view. The view then simply gets no markers.
            try
            {
                if (textView != null)
                {
                    // The outlining service is passed on so the manager can work with collapsed
                    // regions for this view.
                    MarkerAdornmentManager.Instance().AddTextView(textView, this.OutliningManagerService);
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerAdornmentFactory->TextViewCreated", exception);
            }
        }
        #endregion
    }
}
