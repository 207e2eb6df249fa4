using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;

namespace DocumentationMaintenance
{
    internal partial class CommentEditorForm : System.Windows.Forms.Form
    {
        private void BuildLayout()
        {
            this.Components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar wysiwygUltraToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("WYSIWYGUltraToolbar");
            Infragistics.Win.UltraWinToolbars.StateButtonTool boldTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Format.Bold");
            Infragistics.Win.UltraWinToolbars.StateButtonTool italicTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Format.Italic");
            Infragistics.Win.UltraWinToolbars.StateButtonTool underlineTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Format.Underline");
            Infragistics.Win.UltraWinToolbars.ButtonTool unorderedListTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Format.UnorderedList");
            Infragistics.Win.UltraWinToolbars.ButtonTool orderedListTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Format.OrderedList");
            Infragistics.Win.UltraWinToolbars.ButtonTool outdentTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Format.Unindent");
            Infragistics.Win.UltraWinToolbars.ButtonTool indentTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Format.Indent");
            Infragistics.Win.UltraWinToolbars.PopupColorPickerTool fontColorTool = new Infragistics.Win.UltraWinToolbars.PopupColorPickerTool("Format.ForeColor");
            Infragistics.Win.UltraWinToolbars.PopupColorPickerTool backgroundColorTool = new Infragistics.Win.UltraWinToolbars.PopupColorPickerTool("Format.BackColor");
            Infragistics.Win.UltraWinToolbars.StateButtonTool boldContextMenuTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Format.Bold");
            Infragistics.Win.Appearance boldContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.StateButtonTool italicContextMenuTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Format.Italic");
            Infragistics.Win.Appearance italicContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.StateButtonTool underlineContextMenuTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Format.Underline");
            Infragistics.Win.Appearance underlineContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.FontListTool fontListContextMenuTool = new Infragistics.Win.UltraWinToolbars.FontListTool("FontListTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool unorderedListContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Format.UnorderedList");
            Infragistics.Win.Appearance unorderedListContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool orderedListContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Format.OrderedList");
            Infragistics.Win.Appearance orderedListContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool outdentContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Format.Unindent");
            Infragistics.Win.Appearance outdentContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool indentContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Format.Indent");
            Infragistics.Win.Appearance indentContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.PopupColorPickerTool fontColorContextMenuTool = new Infragistics.Win.UltraWinToolbars.PopupColorPickerTool("Format.ForeColor");
            Infragistics.Win.UltraWinToolbars.PopupColorPickerTool backgroundColorContextMenuTool = new Infragistics.Win.UltraWinToolbars.PopupColorPickerTool("Format.BackColor");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool addPopupMenuTool = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("AddPopupMenuTool");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool addXmlCommentPopupMenuTool = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("AddPopupMenuTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool parameterTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("ParameterButtonTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool typeParameterTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("TypeParameterButtonTool");
            Infragistics.Win.UltraWinToolbars.StateButtonTool valueTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ValueButtonTool");
            Infragistics.Win.UltraWinToolbars.StateButtonTool remarksTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("RemarksButtonTool");
            Infragistics.Win.UltraWinToolbars.StateButtonTool returnsTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ReturnsButtonTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool exceptionTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("ExceptionButtonTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool permissionTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("PermissionButtonTool");
            Infragistics.Win.UltraWinToolbars.StateButtonTool exampleTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ExampleButtonTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool parameterContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("ParameterButtonTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool typeParameterContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("TypeParameterButtonTool");
            Infragistics.Win.UltraWinToolbars.StateButtonTool valueContextMenuTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ValueButtonTool");
            Infragistics.Win.UltraWinToolbars.StateButtonTool remarksContextMenuTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("RemarksButtonTool");
            Infragistics.Win.UltraWinToolbars.StateButtonTool returnsContextMenuTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ReturnsButtonTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool exceptionContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("ExceptionButtonTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool permissionContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("PermissionButtonTool");
            Infragistics.Win.UltraWinToolbars.StateButtonTool exampleContextMenuTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("ExampleButtonTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool insertImageTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert.Image");
            Infragistics.Win.UltraWinToolbars.ButtonTool insertImageContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert.Image");
            Infragistics.Win.UltraWinToolbars.ButtonTool insertLinkTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert.Link");
            Infragistics.Win.UltraWinToolbars.ButtonTool insertLinkContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert.Link");
            Infragistics.Win.UltraWinToolbars.ButtonTool unlinkTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Unlink");
            Infragistics.Win.UltraWinToolbars.ButtonTool unlinkContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Unlink");
            Infragistics.Win.UltraWinToolbars.ButtonTool insertNoteTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert.Note");
            Infragistics.Win.UltraWinToolbars.ButtonTool insertNoteContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert.Note");
            Infragistics.Win.UltraWinToolbars.ButtonTool removeNoteTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Remove.Note");
            Infragistics.Win.UltraWinToolbars.ButtonTool removeNoteContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Remove.Note");
            Infragistics.Win.UltraWinToolbars.ButtonTool insertTableTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert.Table");
            Infragistics.Win.UltraWinToolbars.ButtonTool insertTableContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert.Table");
            Infragistics.Win.UltraWinToolbars.ButtonTool removeTableTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Remove.Table");
            Infragistics.Win.UltraWinToolbars.ButtonTool removeTableContextMenuTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Remove.Table");
            Infragistics.Win.Appearance fontColorToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance backgroundColorToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance insertImageContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance insertLinkContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance unlinkContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance insertNoteContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance removeNoteContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance insertTableContextMenuToolAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance removeTableContextMenuToolAppearance = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommentEditorForm));
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            this.EditorTabPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.EditorPanel = new Infragistics.Win.Misc.UltraPanel();
            this.TabContentPanel = new Infragistics.Win.Misc.UltraPanel();
            this.ContentPanel = new Infragistics.Win.Misc.UltraPanel();
            this.DocumentService = new WysiwygEditor();
            this.TopDockArea = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.Components);
            this.IconList = new System.Windows.Forms.ImageList(this.Components);
            this.LeftDockArea = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.RightDockArea = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.BottomDockArea = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.OptionsTabPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.OptionsPanel = new Infragistics.Win.Misc.UltraPanel();
            this.PreviewTabPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.PreviewPanel = new Infragistics.Win.Misc.UltraPanel();
            this.tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.SharedControlsTabPage = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.HelpButton = new Infragistics.Win.Misc.UltraButton();
            this.ApplyButton = new Infragistics.Win.Misc.UltraButton();
            this.OkButton = new Infragistics.Win.Misc.UltraButton();
            this.CancelButton = new Infragistics.Win.Misc.UltraButton();
            this.UseWysiwygCheckBox = new System.Windows.Forms.CheckBox();
            this.ButtonBarPanel = new Infragistics.Win.Misc.UltraPanel();
            this.editor = new ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor();
            this.KeepSingleLineCheckBox = new System.Windows.Forms.CheckBox();
            this.ReplacePCheckBox = new System.Windows.Forms.CheckBox();
            this.ReplaceHardSpacesCheckBox = new System.Windows.Forms.CheckBox();
            this.SingleLineCharsLabel = new System.Windows.Forms.Label();
            this.SingleLineCharsUpDown = new System.Windows.Forms.NumericUpDown();
            this.DocumentService.SuspendLayout();
            this.EditorTabPage.SuspendLayout();
            this.EditorPanel.ClientArea.SuspendLayout();
            this.EditorPanel.SuspendLayout();
            this.TabContentPanel.ClientArea.SuspendLayout();
            this.TabContentPanel.SuspendLayout();
            this.ContentPanel.ClientArea.SuspendLayout();
            this.ContentPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            this.OptionsTabPage.SuspendLayout();
            this.OptionsPanel.ClientArea.SuspendLayout();
            this.OptionsPanel.SuspendLayout();
            this.PreviewTabPage.SuspendLayout();
            this.PreviewPanel.ClientArea.SuspendLayout();
            this.PreviewPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.ButtonBarPanel.ClientArea.SuspendLayout();
            this.ButtonBarPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // EditorTabPage
            // 
            this.EditorTabPage.Controls.Add(this.EditorPanel);
            this.EditorTabPage.Controls.Add(this.TopDockArea);
            this.EditorTabPage.Controls.Add(this.LeftDockArea);
            this.EditorTabPage.Controls.Add(this.RightDockArea);
            this.EditorTabPage.Controls.Add(this.BottomDockArea);
            this.EditorTabPage.Location = new System.Drawing.Point(1, 23);
            this.EditorTabPage.Name = "WYSIWYGUltraTabPageControl";
            this.EditorTabPage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.EditorTabPage.Size = new System.Drawing.Size(704, 363);
            // 
            // ContentPanel
            // 
            this.ContentPanel.Appearance.BackColor = System.Drawing.SystemColors.Window;
            // 
            // ContentPanel.ClientArea
            // 
            this.ContentPanel.ClientArea.Controls.Add(this.ButtonBarPanel);
            this.ContentPanel.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.ContentPanel.Location = new System.Drawing.Point(0, 0);
            this.ContentPanel.Name = "MainPanel";
            this.ContentPanel.Size = new System.Drawing.Size(720, 739);
            this.ContentPanel.TabIndex = 0;
            // 
            // EditorPanel
            // 
            this.EditorPanel.Appearance.BackColor = System.Drawing.SystemColors.Window;
            // 
            // EditorPanel.ClientArea
            // 
            this.EditorPanel.ClientArea.Controls.Add(this.TabContentPanel);
            this.EditorPanel.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.EditorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EditorPanel.Location = new System.Drawing.Point(0, 27);
            this.EditorPanel.Name = "WYSIWYGUltraTabPageControl_Fill_Panel";
            this.EditorPanel.Size = new System.Drawing.Size(704, 336);
            this.EditorPanel.TabIndex = 0;
            // 
            // TabContentPanel
            // 
            this.TabContentPanel.Appearance.BackColor = System.Drawing.SystemColors.Window;
            // 
            // TabContentPanel.ClientArea
            // 
            this.TabContentPanel.ClientArea.Controls.Add(this.DocumentService);
            this.TabContentPanel.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.TabContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabContentPanel.Location = new System.Drawing.Point(0, 0);
            this.TabContentPanel.Name = "WYSIWYGUltraPanel";
            this.TabContentPanel.Size = new System.Drawing.Size(704, 336);
            this.TabContentPanel.TabIndex = 0;
            // 
            // DocumentService
            // 
            this.DocumentService.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocumentService.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.DocumentService.Location = new System.Drawing.Point(0, 0);
            this.DocumentService.Name = "WYSIWYGUserControl";
            this.DocumentService.Size = new System.Drawing.Size(704, 336);
            this.DocumentService.TabIndex = 0;
            this.DocumentService.ValueChanged += new ItemChangedHandler(this.SyncFormatButtons);
            this.DocumentService.StatusMessage += new CommandCallback(this.HandleDocCommand);
            // 
            // TopDockArea
            // 
            this.TopDockArea.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.TopDockArea.BackColor = System.Drawing.SystemColors.Window;
            this.TopDockArea.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this.TopDockArea.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TopDockArea.Location = new System.Drawing.Point(0, 27);
            this.TopDockArea.Name = "_WYSIWYGUltraTabPageControl_Toolbars_Dock_Area_Left";
            this.TopDockArea.Size = new System.Drawing.Size(0, 336);
            this.TopDockArea.ToolbarsManager = this.toolbarsManager;
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this.EditorTabPage;
            this.toolbarsManager.ImageListSmall = this.IconList;
            this.toolbarsManager.ShowShortcutsInToolTips = true;
            this.toolbarsManager.Appearance.BackColor = System.Drawing.SystemColors.Window;
            wysiwygUltraToolbar.DockedColumn = 0;
            wysiwygUltraToolbar.DockedRow = 0;
            boldTool.InstanceProps.IsFirstInGroup = true;
            unorderedListTool.InstanceProps.IsFirstInGroup = true;
            fontColorTool.InstanceProps.IsFirstInGroup = true;
            addPopupMenuTool.InstanceProps.IsFirstInGroup = true;
            wysiwygUltraToolbar.Tools.AddToolRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            addPopupMenuTool,
            boldTool,
            italicTool,
            underlineTool,
            unorderedListTool,
            orderedListTool,
            outdentTool,
            indentTool,
            fontColorTool,
            backgroundColorTool,
            insertImageTool,
            insertLinkTool,
            unlinkTool,
            insertNoteTool,
            removeNoteTool,
            insertTableTool,
            removeTableTool});
            wysiwygUltraToolbar.Text = "WYSIWYG Toolbar";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            wysiwygUltraToolbar});
            boldContextMenuToolAppearance.Image = "Bold_11689.png";
            boldContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = boldContextMenuToolAppearance;
            boldContextMenuTool.SharedPropsInternal.Caption = "Bold";
            italicContextMenuToolAppearance.Image = "Italic_11693.png";
            italicContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = italicContextMenuToolAppearance;
            italicContextMenuTool.SharedPropsInternal.Caption = "Italic";
            underlineContextMenuToolAppearance.Image = "Underline_11700.png";
            underlineContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = underlineContextMenuToolAppearance;
            underlineContextMenuTool.SharedPropsInternal.Caption = "Underline";
            fontListContextMenuTool.SharedPropsInternal.Caption = "Font List";
            unorderedListContextMenuToolAppearance.Image = "Bullets_11690.png";
            unorderedListContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = unorderedListContextMenuToolAppearance;
            unorderedListContextMenuTool.SharedPropsInternal.Caption = "Bullets";
            orderedListContextMenuToolAppearance.Image = "Ordered(Numbered)ListOL_5795.png";
            orderedListContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = orderedListContextMenuToolAppearance;
            orderedListContextMenuTool.SharedPropsInternal.Caption = "Numbering";
            outdentContextMenuToolAppearance.Image = "Outdent_11697.png";
            outdentContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = outdentContextMenuToolAppearance;
            outdentContextMenuTool.SharedPropsInternal.Caption = "Outdent";
            indentContextMenuToolAppearance.Image = "Indent_11692.png";
            indentContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = indentContextMenuToolAppearance;
            indentContextMenuTool.SharedPropsInternal.Caption = "Indent";
            insertImageContextMenuToolAppearance.Image = "InsertImage.png";
            insertImageContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = insertImageContextMenuToolAppearance;
            insertImageContextMenuTool.SharedPropsInternal.Caption = "Insert Image";
            insertLinkContextMenuToolAppearance.Image = "InsertLink.png";
            insertLinkContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = insertLinkContextMenuToolAppearance;
            insertLinkContextMenuTool.SharedPropsInternal.Caption = "Insert Link";
            unlinkContextMenuToolAppearance.Image = "Unlink.png";
            unlinkContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = unlinkContextMenuToolAppearance;
            unlinkContextMenuTool.SharedPropsInternal.Caption = "Unlink";
            insertNoteContextMenuToolAppearance.Image = "InsertNote.png";
            insertNoteContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = insertNoteContextMenuToolAppearance;
            insertNoteContextMenuTool.SharedPropsInternal.Caption = "Insert Note";
            removeNoteContextMenuToolAppearance.Image = "RemoveNote.png";
            removeNoteContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = removeNoteContextMenuToolAppearance;
            removeNoteContextMenuTool.SharedPropsInternal.Caption = "Remove Note";
            removeNoteContextMenuTool.SharedPropsInternal.Enabled = false;
            insertTableContextMenuToolAppearance.Image = "InsertTable.png";
            insertTableContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = insertTableContextMenuToolAppearance;
            insertTableContextMenuTool.SharedPropsInternal.Caption = "Insert Table";
            removeTableContextMenuToolAppearance.Image = "RemoveTable.png";
            removeTableContextMenuTool.SharedPropsInternal.AppearancesSmall.Appearance = removeTableContextMenuToolAppearance;
            removeTableContextMenuTool.SharedPropsInternal.Caption = "Remove Table";
            removeTableContextMenuTool.SharedPropsInternal.Enabled = false;
            fontColorToolAppearance.Image = "FontColor_11146.png";
            fontColorContextMenuTool.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
            fontColorContextMenuTool.SharedPropsInternal.Caption = "Foreground Color";
            backgroundColorContextMenuTool.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
            backgroundColorContextMenuTool.SharedPropsInternal.Caption = "Background Color";
            backgroundColorToolAppearance.Image = "BackgroundColor_326.png";
            addXmlCommentPopupMenuTool.SharedPropsInternal.Caption = "Add...";
            addXmlCommentPopupMenuTool.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            parameterTool,
            typeParameterTool,
            valueTool,
            remarksTool,
            returnsTool,
            exceptionTool,
            permissionTool,
            exampleTool});
            parameterContextMenuTool.SharedPropsInternal.Caption = "<param>";
            parameterContextMenuTool.SharedPropsInternal.Visible = false;
            typeParameterContextMenuTool.SharedPropsInternal.Caption = "<typeparam>";
            typeParameterContextMenuTool.SharedPropsInternal.Visible = false;
            valueContextMenuTool.SharedPropsInternal.Caption = "<value>";
            valueContextMenuTool.SharedPropsInternal.Visible = false;
            remarksContextMenuTool.SharedPropsInternal.Caption = "<remarks>";
            returnsContextMenuTool.SharedPropsInternal.Caption = "<returns>";
            exceptionContextMenuTool.SharedPropsInternal.Caption = "<exception>";
            permissionContextMenuTool.SharedPropsInternal.Caption = "<permission>";
            exampleContextMenuTool.SharedPropsInternal.Caption = "<example>";
            this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            addXmlCommentPopupMenuTool,
            parameterContextMenuTool,
            typeParameterContextMenuTool,
            valueContextMenuTool,
            returnsContextMenuTool,
            remarksContextMenuTool,
            exceptionContextMenuTool,
            permissionContextMenuTool,
            exampleContextMenuTool,
            boldContextMenuTool,
            italicContextMenuTool,
            underlineContextMenuTool,
            fontListContextMenuTool,
            unorderedListContextMenuTool,
            orderedListContextMenuTool,
            outdentContextMenuTool,
            indentContextMenuTool,
            fontColorContextMenuTool,
            backgroundColorContextMenuTool,
            insertImageContextMenuTool,
            insertLinkContextMenuTool,
            unlinkContextMenuTool,
            insertNoteContextMenuTool,
            removeNoteContextMenuTool,
            insertTableContextMenuTool,
            removeTableContextMenuTool});
            this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.OnToolClick);
            this.toolbarsManager.ToolValueChanged += new Infragistics.Win.UltraWinToolbars.ToolEventHandler(this.OnToolbarToolClick);
            this.toolbarsManager.BeforeToolDropdown += new Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventHandler(this.OnBeforeToolDropdown);
            // 
            // IconList
            // 
            this.IconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("WYSIWYGImageList.ImageStream")));
            this.IconList.TransparentColor = System.Drawing.Color.Transparent;
            this.IconList.Images.SetKeyName(0, "Bold_11689.png");
            this.IconList.Images.SetKeyName(1, "Italic_11693.png");
            this.IconList.Images.SetKeyName(2, "Underline_11700.png");
            this.IconList.Images.SetKeyName(3, "Bullets_11690.png");
            this.IconList.Images.SetKeyName(4, "Ordered(Numbered)ListOL_5795.png");
            this.IconList.Images.SetKeyName(5, "Outdent_11697.png");
            this.IconList.Images.SetKeyName(6, "Indent_11692.png");
            this.IconList.Images.SetKeyName(7, "FontColor_11146.png");
            this.IconList.Images.SetKeyName(8, "BackgroundColor_326.png");
            this.IconList.Images.SetKeyName(9, "InsertImage.png");
            this.IconList.Images.SetKeyName(10, "InsertLink.png");
            this.IconList.Images.SetKeyName(11, "Unlink.png");
            this.IconList.Images.SetKeyName(12, "InsertNote.png");
            this.IconList.Images.SetKeyName(13, "RemoveNote.png");
            this.IconList.Images.SetKeyName(14, "InsertTable.png");
            this.IconList.Images.SetKeyName(15, "RemoveTable.png");
            // 
            // LeftDockArea
            // 
            this.LeftDockArea.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.LeftDockArea.BackColor = System.Drawing.SystemColors.Window;
            this.LeftDockArea.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this.LeftDockArea.ForeColor = System.Drawing.SystemColors.ControlText;
            this.LeftDockArea.Location = new System.Drawing.Point(704, 27);
            this.LeftDockArea.Name = "_WYSIWYGUltraTabPageControl_Toolbars_Dock_Area_Right";
            this.LeftDockArea.Size = new System.Drawing.Size(0, 336);
            this.LeftDockArea.ToolbarsManager = this.toolbarsManager;
            // 
            // RightDockArea
            // 
            this.RightDockArea.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.RightDockArea.BackColor = System.Drawing.SystemColors.Window;
            this.RightDockArea.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this.RightDockArea.ForeColor = System.Drawing.SystemColors.ControlText;
            this.RightDockArea.Location = new System.Drawing.Point(0, 363);
            this.RightDockArea.Name = "_WYSIWYGUltraTabPageControl_Toolbars_Dock_Area_Bottom";
            this.RightDockArea.Size = new System.Drawing.Size(704, 0);
            this.RightDockArea.ToolbarsManager = this.toolbarsManager;
            // 
            // BottomDockArea
            // 
            this.BottomDockArea.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.BottomDockArea.BackColor = System.Drawing.SystemColors.Window;
            this.BottomDockArea.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this.BottomDockArea.ForeColor = System.Drawing.SystemColors.ControlText;
            this.BottomDockArea.Location = new System.Drawing.Point(0, 0);
            this.BottomDockArea.Name = "_WYSIWYGUltraTabPageControl_Toolbars_Dock_Area_Top";
            this.BottomDockArea.Size = new System.Drawing.Size(704, 27);
            this.BottomDockArea.ToolbarsManager = this.toolbarsManager;
            // 
            // OptionsTabPage
            // 
            this.OptionsTabPage.Controls.Add(this.OptionsPanel);
            this.OptionsTabPage.Location = new System.Drawing.Point(-10000, -10000);
            this.OptionsTabPage.Name = "SourceCodeViewUltraTabPageControl";
            this.OptionsTabPage.Size = new System.Drawing.Size(702, 363);
            // 
            // OptionsPanel
            // 
            // 
            // OptionsPanel.ClientArea
            // 
            this.OptionsPanel.ClientArea.Controls.Add(this.editor);
            this.OptionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OptionsPanel.Location = new System.Drawing.Point(0, 0);
            this.OptionsPanel.Name = "SourceCodeViewUltraPanel";
            this.OptionsPanel.Size = new System.Drawing.Size(702, 363);
            this.OptionsPanel.TabIndex = 0;
            // 
            // PreviewTabPage
            // 
            this.PreviewTabPage.Controls.Add(this.PreviewPanel);
            this.PreviewTabPage.Location = new System.Drawing.Point(-10000, -10000);
            this.PreviewTabPage.Name = "OptionsUltraTabPageControl";
            this.PreviewTabPage.Size = new System.Drawing.Size(702, 363);
            // 
            // PreviewPanel
            // 
            this.PreviewPanel.Appearance.BackColor = System.Drawing.SystemColors.Window;
            // 
            // PreviewPanel.ClientArea
            // 
            this.PreviewPanel.ClientArea.Controls.Add(this.KeepSingleLineCheckBox);
            this.PreviewPanel.ClientArea.Controls.Add(this.SingleLineCharsLabel);
            this.PreviewPanel.ClientArea.Controls.Add(this.SingleLineCharsUpDown);
            this.PreviewPanel.ClientArea.Controls.Add(this.ReplacePCheckBox);
            this.PreviewPanel.ClientArea.Controls.Add(this.ReplaceHardSpacesCheckBox);
            this.PreviewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PreviewPanel.Location = new System.Drawing.Point(0, 0);
            this.PreviewPanel.Name = "OptionsUltraPanel";
            this.PreviewPanel.Size = new System.Drawing.Size(702, 363);
            this.PreviewPanel.TabIndex = 0;
            // 
            // tabControl
            // 
            this.tabControl.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.tabControl.ClientAreaAppearance.BackColor = System.Drawing.SystemColors.Window;
            this.tabControl.Controls.Add(this.SharedControlsTabPage);
            this.tabControl.Controls.Add(this.EditorTabPage);
            this.tabControl.Controls.Add(this.OptionsTabPage);
            this.tabControl.Controls.Add(this.PreviewTabPage);
            this.tabControl.Location = new System.Drawing.Point(0, 2);
            this.tabControl.Name = "WYSIWYGUltraTabControl";
            this.tabControl.SharedControlsPage = this.SharedControlsTabPage;
            this.tabControl.Size = new System.Drawing.Size(708, 389);
            this.tabControl.TabIndex = 0;
            this.tabControl.TabSize = new System.Drawing.Size(this.tabControl.TabSize.Width, 26);
            ultraTab1.TabPage = this.EditorTabPage;
            ultraTab1.Text = "Visual Editing";
            ultraTab1.Appearance.FontData.SizeInPoints = 11F;
            ultraTab1.Key = "WYSIWYG";
            ultraTab2.TabPage = this.OptionsTabPage;
            ultraTab2.Text = "Source View";
            ultraTab2.Appearance.FontData.SizeInPoints = 11F;
            ultraTab2.Key = "SourceView";
            ultraTab3.TabPage = this.PreviewTabPage;
            ultraTab3.Text = "Options";
            ultraTab3.Appearance.FontData.SizeInPoints = 11F;
            ultraTab3.Key = "Options";
            this.tabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2,
            ultraTab3});
            this.tabControl.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.tabControl.ShowPartialTab = Infragistics.Win.DefaultableBoolean.True;
            this.tabControl.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.VisualStudio;
            this.tabControl.TabButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.tabControl.SelectedTabChanging += new Infragistics.Win.UltraWinTabControl.SelectedTabChangingEventHandler(this.OnSelectedTabChanging);
            this.tabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.OnSelectedTabChanged);
            // 
            // KeepSingleLineCheckBox
            // 
            this.KeepSingleLineCheckBox.AutoSize = true;
            this.KeepSingleLineCheckBox.Location = new System.Drawing.Point(8, 24);
            this.KeepSingleLineCheckBox.Name = "KeepSingleLineCheckBox";
            this.KeepSingleLineCheckBox.Size = new System.Drawing.Size(159, 17);
            this.KeepSingleLineCheckBox.TabIndex = 11;
            this.KeepSingleLineCheckBox.Text = "Keep single line when under";
            this.KeepSingleLineCheckBox.UseVisualStyleBackColor = true;
            this.KeepSingleLineCheckBox.CheckedChanged += new System.EventHandler(this.OnKeepSingleLineChanged);
            // 
            // SingleLineCharsLabel
            // 
            this.SingleLineCharsLabel.AutoSize = true;
            this.SingleLineCharsLabel.Location = new System.Drawing.Point(220, 25);
            this.SingleLineCharsLabel.Name = "CharactersLabel";
            this.SingleLineCharsLabel.Size = new System.Drawing.Size(58, 13);
            this.SingleLineCharsLabel.TabIndex = 11;
            this.SingleLineCharsLabel.Text = "characters";
            // 
            // SingleLineCharsUpDown
            // 
            this.SingleLineCharsUpDown.Enabled = false;
            this.SingleLineCharsUpDown.Location = new System.Drawing.Point(171, 21);
            this.SingleLineCharsUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.SingleLineCharsUpDown.Name = "MaxLineCharsNumericUpDown";
            this.SingleLineCharsUpDown.Size = new System.Drawing.Size(39, 21);
            this.SingleLineCharsUpDown.TabIndex = 12;
            this.SingleLineCharsUpDown.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.SingleLineCharsUpDown.ValueChanged += new System.EventHandler(this.OnLineCharsChanged);
            // 
            // ReplacePCheckBox
            // 
            this.ReplacePCheckBox.AutoSize = true;
            this.ReplacePCheckBox.Location = new System.Drawing.Point(8, 48);
            this.ReplacePCheckBox.Name = "ReplacePwithParaCheckBox";
            this.ReplacePCheckBox.Size = new System.Drawing.Size(159, 17);
            this.ReplacePCheckBox.TabIndex = 13;
            this.ReplacePCheckBox.Text = "Replace <p> with <para>";
            this.ReplacePCheckBox.UseVisualStyleBackColor = true;
            this.ReplacePCheckBox.CheckedChanged += new System.EventHandler(this.OnReplacePWithParaChanged);
            // 
            // ReplaceHardSpacesCheckBox
            // 
            this.ReplaceHardSpacesCheckBox.AutoSize = true;
            this.ReplaceHardSpacesCheckBox.Location = new System.Drawing.Point(8, 72);
            this.ReplaceHardSpacesCheckBox.Name = "ReplaceHardSpacesCheckBox";
            this.ReplaceHardSpacesCheckBox.Size = new System.Drawing.Size(159, 17);
            this.ReplaceHardSpacesCheckBox.TabIndex = 14;
            this.ReplaceHardSpacesCheckBox.Text = "Replace hard spaces (&&nbsp;) with space";
            this.ReplaceHardSpacesCheckBox.UseVisualStyleBackColor = true;
            this.ReplaceHardSpacesCheckBox.CheckedChanged += new System.EventHandler(this.OnReplaceHardSpacesChanged);
            // 
            // SharedControlsTabPage
            // 
            this.SharedControlsTabPage.Location = new System.Drawing.Point(-10000, -10000);
            this.SharedControlsTabPage.Name = "WYSIWYGUltraTabSharedControlsPage";
            this.SharedControlsTabPage.Size = new System.Drawing.Size(704, 363);
            // 
            // HelpButton
            // 
            this.HelpButton.Location = new System.Drawing.Point(14, 404);
            this.HelpButton.Name = "AutogenerateUltraButton";
            this.HelpButton.Size = new System.Drawing.Size(90, 25);
            this.HelpButton.TabIndex = 3;
            this.HelpButton.Text = "Autogenerate";
            this.HelpButton.Click += new System.EventHandler(this.ParseActiveDocument);
            // 
            // UseWysiwygCheckBox
            // 
            this.UseWysiwygCheckBox.AutoSize = true;
            this.UseWysiwygCheckBox.CausesValidation = false;
            this.UseWysiwygCheckBox.Location = new System.Drawing.Point(119, 394);
            this.UseWysiwygCheckBox.Name = "UseWYSIWYGForDocumentThisCheckBox";
            this.UseWysiwygCheckBox.Size = new System.Drawing.Size(97, 33);
            this.UseWysiwygCheckBox.TabIndex = 4;
            this.UseWysiwygCheckBox.Text = "Use Visual Editor for \"Document This\"";
            this.UseWysiwygCheckBox.CheckedChanged += new System.EventHandler(this.SaveWysiwygSetting);
            // 
            // ApplyButton
            // 
            this.ApplyButton.Location = new System.Drawing.Point(443, 404);
            this.ApplyButton.Name = "RefreshUltraButton";
            this.ApplyButton.Size = new System.Drawing.Size(74, 25);
            this.ApplyButton.TabIndex = 3;
            this.ApplyButton.Text = "Refresh";
            this.ApplyButton.Click += new System.EventHandler(this.OpenWysiwygDocument);
            this.ApplyButton.Visible = false;
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(530, 404);
            this.OkButton.Name = "OKUltraButton";
            this.OkButton.Size = new System.Drawing.Size(74, 25);
            this.OkButton.TabIndex = 1;
            this.OkButton.Text = "Save";
            this.OkButton.Click += new System.EventHandler(this.OnOkClicked);
            // 
            // CancelButton
            // 
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(613, 404);
            this.CancelButton.Name = "CancelUltraButton";
            this.CancelButton.Size = new System.Drawing.Size(74, 25);
            this.CancelButton.TabIndex = 2;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.Click += new System.EventHandler(this.OnCancelClicked);
            // 
            // ButtonBarPanel
            // 
            this.ButtonBarPanel.Appearance.BackColor = System.Drawing.SystemColors.Window;
            // 
            // ButtonBarPanel.ClientArea
            // 
            this.ButtonBarPanel.ClientArea.Controls.Add(this.UseWysiwygCheckBox);
            this.ButtonBarPanel.ClientArea.Controls.Add(this.HelpButton);
            this.ButtonBarPanel.ClientArea.Controls.Add(this.ApplyButton);
            this.ButtonBarPanel.ClientArea.Controls.Add(this.CancelButton);
            this.ButtonBarPanel.ClientArea.Controls.Add(this.OkButton);
            this.ButtonBarPanel.ClientArea.Controls.Add(this.tabControl);
            this.ButtonBarPanel.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.ButtonBarPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonBarPanel.Location = new System.Drawing.Point(0, 0);
            this.ButtonBarPanel.Name = "WYSIWYG_Fill_Panel";
            this.ButtonBarPanel.Size = new System.Drawing.Size(706, 449);
            this.ButtonBarPanel.TabIndex = 0;
            // 
            // editor
            // 
            this.editor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editor.Location = new System.Drawing.Point(0, 0);
            this.editor.Name = "SourceCodeViewSyntaxEditor";
            this.editor.Size = new System.Drawing.Size(702, 363);
            this.editor.TabIndex = 0;
            // 
            // CommentEditorForm
            // 
            this.ClientSize = new System.Drawing.Size(720, 749);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MinimumSize = new System.Drawing.Size(620, 649);
            this.Controls.Add(this.ContentPanel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WYSIWYGForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Comment Editor";
            this.Load += new System.EventHandler(this.OpenWysiwygPage);
            this.Shown += new System.EventHandler(this.LayoutControls);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.DocumentService.ResumeLayout(false);
            this.EditorTabPage.ResumeLayout(false);
            this.EditorPanel.ClientArea.ResumeLayout(false);
            this.EditorPanel.ResumeLayout(false);
            this.TabContentPanel.ClientArea.ResumeLayout(false);
            this.TabContentPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            this.OptionsTabPage.ResumeLayout(false);
            this.OptionsPanel.ClientArea.ResumeLayout(false);
            this.OptionsPanel.ResumeLayout(false);
            this.PreviewTabPage.ResumeLayout(false);
            this.PreviewPanel.ClientArea.ResumeLayout(false);
            this.PreviewPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.ButtonBarPanel.ClientArea.ResumeLayout(false);
            this.ButtonBarPanel.ResumeLayout(false);
            this.ContentPanel.ClientArea.ResumeLayout(false);
            this.ContentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer Components;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl EditorTabPage;
        private Infragistics.Win.Misc.UltraPanel EditorPanel;
        private Infragistics.Win.Misc.UltraPanel TabContentPanel;
        private Infragistics.Win.Misc.UltraPanel ContentPanel;
        private WysiwygEditor DocumentService;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea TopDockArea;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager;
        private System.Windows.Forms.ImageList IconList;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea LeftDockArea;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea RightDockArea;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea BottomDockArea;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl OptionsTabPage;
        private Infragistics.Win.Misc.UltraPanel OptionsPanel;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl PreviewTabPage;
        private Infragistics.Win.Misc.UltraPanel PreviewPanel;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl tabControl;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage SharedControlsTabPage;
        private new Infragistics.Win.Misc.UltraButton HelpButton;
        private Infragistics.Win.Misc.UltraButton ApplyButton;
        private Infragistics.Win.Misc.UltraButton OkButton;
        private new Infragistics.Win.Misc.UltraButton CancelButton;
        private System.Windows.Forms.CheckBox UseWysiwygCheckBox;
        private Infragistics.Win.Misc.UltraPanel ButtonBarPanel;
        private ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor editor;
        private System.Windows.Forms.CheckBox KeepSingleLineCheckBox;
        private System.Windows.Forms.CheckBox ReplacePCheckBox;
        private System.Windows.Forms.CheckBox ReplaceHardSpacesCheckBox;
        private System.Windows.Forms.Label SingleLineCharsLabel;
        private System.Windows.Forms.NumericUpDown SingleLineCharsUpDown;
    }
}
