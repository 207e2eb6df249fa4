/*
 * Hosts a PreviewCommentPanel as the content of a shell tool window pane, so that documentation
 * text can be previewed. The shell obtains the panel through Window, and SetProject hands the
 * language and text straight to that panel.
 */
#region Using Directives

using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace DocComments {
  [Guid("C30D5156-477B-45da-9EB0-A0A462AFDE85")]
  internal class CommentPreviewToolWindow : ToolWindowPane {
    private PreviewCommentPanel content;

    /// <summary>The narrowest width the pane asks of the shell.</summary>
    protected int MinWidth { get; set; }

    /// <summary>The lowest height the pane asks of the shell.</summary>
    protected int MinHeight { get; set; }

    public CommentPreviewToolWindow() : base(null) {
      MinWidth = 300;
      MinHeight = 10;
      // The pane's toolbar is identified by a command in the group given by CommandConstants.
      ToolBar = new CommandID(CommandConstants.CommandGroup, 321);
      BitmapIndex = 1;

      // The panel is built in the constructor so that it already exists whenever the shell reads
      // Window.
      content = new PreviewCommentPanel();
    }

    public override IWin32Window Window {
      get { return content; }
    }

    public void SetProject(ProjectLanguage language, string text) {
      content.ShowDocument(language, text);
    }

    public override void OnToolWindowCreated() {
      base.OnToolWindowCreated();
      Caption = "Comment Preview [GhostDoc]";
      // The minimum sizes are set again once the shell has created the window.
      MinWidth = 300;
      MinHeight = 10;
    }
  }
}
