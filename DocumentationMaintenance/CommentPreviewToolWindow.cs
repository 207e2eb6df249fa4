/*
 * Hosts a preview panel inside a Visual Studio tool window pane. The constructor sets the minimum
 * size, attaches toolbar command 321 of the ComponentIdentifiers.GuidValue2 group at the top of
 * the pane, and builds the panel; the shell then reaches the panel through Window. ShowComment
 * passes a language and code to the panel's Navigate, and ClearPreview empties the panel.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
    [Guid("C30D5156-477B-45da-9EB0-A0A462AFDE85")]
    internal class CommentPreviewToolWindow : ToolWindowPane
    {
        private PreviewCommentPanel commentPreview;

        /// <summary>The narrowest width the pane asks of the shell.</summary>
        protected int MinWidth { get; set; }

        /// <summary>The lowest height the pane asks of the shell.</summary>
        protected int MinHeight { get; set; }

        /// <summary>
        /// Passing null gives the base pane no service provider.
        /// </summary>
        public CommentPreviewToolWindow() : base(null)
        {
            MinWidth = 300;
            MinHeight = 10;
            ToolBar = new System.ComponentModel.Design.CommandID(
                ComponentIdentifiers.GuidValue2,
                321);
            ToolBarLocation = (int)VSTWT_LOCATION.VSTWT_TOP;
            // The panel is built while the scope from EnterDpiScope is open, and the scope is
            // disposed as soon as construction ends.
            using (DpiAwareness.EnterDpiScope())
            {
                this.commentPreview = new PreviewCommentPanel();
            }
        }

        /// <summary>
        /// The shell shows whatever this returns as the pane's content, here the panel made in the
        /// constructor.
        /// </summary>
        public override System.Windows.Forms.IWin32Window Window =>
            this.commentPreview;

        public void ShowComment(ProjectLanguage language, string code)
        {
            this.commentPreview.Navigate(language, code);
        }

        internal void ClearPreview()
        {
            if (this.commentPreview != null)
                this.commentPreview.ClearContent();
        }

        public override void OnToolWindowCreated()
        {
            base.OnToolWindowCreated();
            Caption = "Comment Preview [GhostDoc]";
            // Set again after the base call, with the same values the constructor used.
            MinWidth = 300;
            MinHeight = 10;
        }
    }
}
