/*
 * Edits one element's XML documentation comment in a dialog that can show the element's help page
 * in a WYSIWYG HTML editor. The constructor builds the layout and then hands everything to
 * Reinitialize, which can later point the same form at another element; Reinitialize stores the
 * element's context, clears the previous result and loads the cleaned comment into the editor. On
 * load the stored options are read and, when the page file exists, a WYSIWYG copy is prepared
 * beside it and opened. Toolbar clicks are routed by tool key to formatting commands, section
 * insertion or removal, dialogs that paste link, table or note HTML, or an image import that
 * copies files into userimages folders. A flag set while the buttons mirror the text state makes
 * the click handler ignore those clicks.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

namespace DocumentationMaintenance
{
    internal partial class CommentEditorForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The indentation of the section texts in the source view.
        /// </summary>
        private const string IndentText = "    ";

        /// <summary>
        /// The mark of the web put into the WYSIWYG page, so the browser shows the local page in
        /// the Internet zone without asking.
        /// </summary>
        private const string SavedFromComment = "<!-- saved from url=(0014)about:internet -->";

        /// <summary>
        /// The separator CombinePaths splits on, then the one that marks a path it takes as it is.
        /// </summary>
        private static readonly char[] PathSeparators = { '\\', '/' };

        /// <summary>
        /// The sections a comment may hold more than once.
        /// </summary>
        private static readonly string[] ParamTagNames = { "param", "typeparam", "exception", "permission" };

        /// <summary>
        /// The nodes CleanDocumentXml drops from a comment before it is edited.
        /// </summary>
        private static readonly string[] DocTagNames = { "comment()" };

        /// <summary>
        /// The page's markup turned into comment tags: a pattern with the groups value and value1,
        /// and the format they are written into.
        /// </summary>
        private static readonly string[][] HtmlToXmlRules =
        {
            new[] { "<a\\s+[^>]*href=\"(?<value>[^\"]*)\"[^>]*>(?<value1>.*?)</a>", "<see href=\"{0}\">{1}</see>" },
            new[] { "<strong>(?<value>.*?)</strong>", "<b>{0}</b>" },
            new[] { "<em>(?<value>.*?)</em>", "<i>{0}</i>" },
            new[] { "<br\\s*/?>", "<br/>" },
            new[] { "<img\\s+[^>]*src=\"(?<value>[^\"]*)\"[^>]*>", "<img src=\"{0}\"/>" },
        };

        /// <summary>
        /// A colour the page writes as rgb(red, green, blue); ApplyRegexRules writes it as #RRGGBB.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex RgbColorPattern =
            new System.Text.RegularExpressions.Regex("rgb\\((\\d+),\\s*(\\d+),\\s*(\\d+)\\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        /// <summary>
        /// Put before each section's text; empty while the comment is written back on OK.
        /// </summary>
        internal static string FilterSeparator = IndentText;

        private readonly BorderDrawFilter XmlConverter = new BorderDrawFilter();
        private readonly HtmlToXmlConverter HtmlConverter = new HtmlToXmlConverter();

        /// <summary>
        /// True while the toolbar buttons are set from the text state, so their clicks are ignored.
        /// </summary>
        private bool IsInitialized;

        /// <summary>
        /// Holds the editor text as it stood right after Reinitialize loaded the cleaned comment,
        /// not the raw argument.
        /// </summary>
        private string lastEditorText;
        /// <summary>
        /// The IDE, active document, host item and compilation unit are the element's context;
        /// Reinitialize overwrites all of them each time it runs.
        /// </summary>
        private EnvDTE._DTE DteInstance;
        private EnvDTE.Document ActiveDocument;
        private object HostItem;
        private TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit;
        /// <summary>
        /// Set from the constructor or Reinitialize argument on each call.
        /// </summary>
        private bool UseWysiwygEditor;

        /// <summary>
        /// The page built for the element; the WYSIWYG page is written beside it.
        /// </summary>
        private string ProjectDirectory;

        /// <summary>
        /// The comment text taken when the dialog closes with OK.
        /// </summary>
        private string PreviewTitle;

        /// <summary>
        /// A source reference written after the sections; none is set.
        /// </summary>
        private string SourceFileUrl;

        /// <summary>
        /// Opens the editor on the page built for the element (documentation) and its comment
        /// (commentText). The last argument tells that Document This opened it.
        /// </summary>
        public CommentEditorForm(string documentation, EnvDTE._DTE dte, EnvDTE.Document document, object hostItem,
            TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, bool useWysiwygEditor, string commentText, bool fromDocumentThis)
        {
            // The layout step comes first; Reinitialize then writes the cleaned comment into
            // editor.Text.
            BuildLayout();
            Reinitialize(documentation, dte, document, hostItem, compilationUnit, useWysiwygEditor, commentText, fromDocumentThis);
        }

        /// <summary>
        /// Points the editor at another element, as the constructor does.
        /// </summary>
        internal void Reinitialize(string documentation, EnvDTE._DTE dte, EnvDTE.Document document, object hostItem,
            TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, bool useWysiwygEditor, string commentText, bool fromDocumentThis)
        {
            // Despite its name, this holds the path of the element's page file. The load handler
            // checks it with File.Exists, and the image import builds userimages from its folder's
            // parent.
            ProjectDirectory = documentation;
            DteInstance = dte;
            ActiveDocument = document;
            HostItem = hostItem;
            this.compilationUnit = compilationUnit;
            UseWysiwygEditor = useWysiwygEditor;
            // Clearing the result makes GetCommentText return null again, so a form reused for
            // another element never hands back the previous element's comment.
            PreviewTitle = null;
            // The comment is cleaned before the user sees it, and lastEditorText takes the cleaned
            // form, so both start out identical.
            editor.Text = CleanDocumentXml(commentText);
            lastEditorText = editor.Text;
        }

        /// <summary>
        /// The comment text the dialog was closed with (OK), or null.
        /// </summary>
        internal string GetCommentText()
        {
            // Null unless the dialog was closed with OK after the latest Reinitialize.
            return PreviewTitle;
        }

        /// <summary>
        /// On load: the stored options, the tag buttons of the element, and the element's page
        /// made editable and shown.
        /// </summary>
        private void OpenWysiwygPage(object sender, EventArgs e)
        {
            // Each GetProperty call passes the control's current value as the default, so an
            // option that was never stored leaves the designer value unchanged. The WYSIWYG option
            // is the exception: its default is true whatever the check box shows.
            TalreLio.CodeObjectModel.Reflection.IPropertyService propertyService =
                (TalreLio.CodeObjectModel.Reflection.IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                    typeof(TalreLio.CodeObjectModel.Reflection.IPropertyService));
            KeepSingleLineCheckBox.Checked = propertyService.GetProperty("WYSIWYGKeepSingleLine", KeepSingleLineCheckBox.Checked);
            SingleLineCharsUpDown.Value = propertyService.GetProperty("WYSIWYGKeepSingleLineLineChars", (int)SingleLineCharsUpDown.Value);
            ReplacePCheckBox.Checked = propertyService.GetProperty("WYSIWYGReplacePwithPara", ReplacePCheckBox.Checked);
            ReplaceHardSpacesCheckBox.Checked = propertyService.GetProperty("WYSIWYGReplaceHardSpaces", ReplaceHardSpacesCheckBox.Checked);
            UseWysiwygCheckBox.Checked = propertyService.GetProperty("UseWYSIWYGForDocumentThis", true);
            // Runs only after every option above has been read.
            ConfigureToolVisibility();
            // With an empty path or a missing page file no WYSIWYG page is prepared or opened, and
            // only the comment text in editor is available.
            if (!string.IsNullOrEmpty(ProjectDirectory) && File.Exists(ProjectDirectory))
            {
                // The editable copy goes in the page's own folder, e.g. C:\doc\html\M_Foo.htm
                // gives C:\doc\html\WYSIWYG.htm, and it is prepared before it is opened.
                PrepareDocumentHtml(ProjectDirectory, Path.Combine(Path.GetDirectoryName(ProjectDirectory), "WYSIWYG.htm"));
                OpenWysiwygDocument(sender, e);
            }
        }

        /// <summary>
        /// Once shown, the form takes the IDE's theme.
        /// </summary>
        private void LayoutControls(object sender, EventArgs e)
        {
            ApplyTheme();
        }

        /// <summary>
        /// Handles every toolbar button. Exact keys are matched in the switch; numbered exception
        /// and permission keys and all remaining keys fall through to the checks after it.
        /// </summary>
        private void OnToolClick(object sender, ToolClickEventArgs e)
        {
            // Returning here keeps a StateButtonTool whose Checked value is being set from the
            // text from inserting or removing the section it stands for.
            if (IsInitialized)
            {
                return;
            }
            // Without a tag editor or its HTML control no tool can act, so the click is dropped.
            HtmlEditor editor = DocumentService.GetTagEditor();
            if (editor == null || editor.GetHtmlControl() == null)
            {
                return;
            }
            // Scratch values shared by the link, table and note cases.
            string html = string.Empty;
            string selectedHtml = string.Empty;

            string name = e.Tool.Key;
            switch (name)
            {
                // The tool key itself is sent as the command name, with the picker's selected
                // colour as its argument; BackColor below works the same way.
                case "Format.ForeColor":
                    {
                        PopupColorPickerTool foreColorTool = e.Tool as PopupColorPickerTool;
                        editor.GetHtmlControl().ExecuteCommand(e.Tool.Key, foreColorTool.SelectedColor);
                        return;
                    }
                // Parameter, type parameter, exception and permission sections may occur more than
                // once, so these buttons always insert and never toggle.
                case "ParameterButtonTool":
                    InsertSectionTag("param");
                    return;
                case "Format.BackColor":
                    {
                        PopupColorPickerTool backColorTool = e.Tool as PopupColorPickerTool;
                        editor.GetHtmlControl().ExecuteCommand(e.Tool.Key, backColorTool.SelectedColor);
                        return;
                    }
                case "TypeParameterButtonTool":
                    InsertSectionTag("typeparam");
                    return;
                // The link dialog starts from the selected text and any selected anchor. A
                // cancelled dialog or empty LinkHtml returns with the page unchanged; otherwise
                // the anchor, if any, is handed to InsertElement and the dialog's HTML is pasted
                // in.
                case "Insert.Link":
                    {
                        string strInsertHtml = string.Empty;
                        selectedHtml = editor.GetHtmlControl().GetSelectedText();
                        mshtml.HTMLAnchorElementClass anchorElement = editor.GetHtmlControl().GetSelectedAnchor();
                        InsertLinkDialog urlForm = new InsertLinkDialog(anchorElement, selectedHtml);
                        try
                        {
                            if (urlForm.ShowDialog(this) == DialogResult.OK)
                            {
                                strInsertHtml = urlForm.LinkHtml;
                            }
                        }
                        finally
                        {
                            if (urlForm != null)
                            {
                                urlForm.Dispose();
                            }
                        }
                        if (string.IsNullOrEmpty(strInsertHtml))
                        {
                            return;
                        }
                        if (anchorElement != null)
                        {
                            editor.GetHtmlControl().InsertElement(anchorElement);
                        }
                        editor.GetHtmlControl().ExecuteCommand("PasteHTML", strInsertHtml);
                        return;
                    }
                // The table HTML is pasted only when the dialog returns OK; the dialog is disposed
                // either way.
                case "Insert.Table":
                    {
                        mshtml.HTMLAnchorElementClass anchorElement = editor.GetHtmlControl().GetSelectedAnchor();
                        EditTableTagForm tableForm = new EditTableTagForm();
                        try
                        {
                            if (tableForm.ShowDialog(this) == DialogResult.OK)
                            {
                                html = tableForm.GenerateTableHtml();
                                editor.GetHtmlControl().ExecuteCommand("PasteHTML", html);
                            }
                        }
                        finally
                        {
                            if (tableForm != null)
                            {
                                tableForm.Dispose();
                            }
                        }

                        return;
                    }
                case "Unlink":
                    editor.GetHtmlControl().ExecuteCommand("Unlink", null);
                    return;
                case "Insert.Image":
                    {
                        // Picks an image file, copies it where the page and the help output can
                        // find it, and inserts it with a path relative to the page folder.
                        OpenFileDialog fileDialog = new OpenFileDialog();
                        try
                        {
                            fileDialog.Title = "Insert Image";
                            fileDialog.Filter = BuildImageFileFilter();
                            fileDialog.RestoreDirectory = true;
                            fileDialog.CheckFileExists = true;
                            fileDialog.ReadOnlyChecked = false;

                            if (fileDialog.ShowDialog(this) == DialogResult.OK)
                            {
                                string fileName = fileDialog.FileName;
                                string filePathName = Path.GetDirectoryName(fileName);
                                string filePath = Path.GetFileName(fileName);
                                string tmpPath =
                                    Path.Combine(
                                        new DirectoryInfo(Path.GetDirectoryName(this.ProjectDirectory)).Parent.FullName,
                                        "userimages");
                                // The copy is skipped when the file already lies in that folder;
                                // the folders are compared case-insensitively under the current
                                // culture.
                                if (string.Compare(tmpPath, filePathName, StringComparison.CurrentCultureIgnoreCase) != 0)
                                {
                                    HelpDocumentationBuilder.SafeFileCopy(fileName, Path.Combine(tmpPath, filePath), false);
                                }

                                TalreLio.CodeObjectModel.Reflection.IProjectService projectService =
                                    (TalreLio.CodeObjectModel.Reflection.IProjectService)
                                    TalreLio.Core.Services.ServiceManager.Services.GetService(
                                        typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                                TalreLio.Spelling.Services.SolutionPropertyService solutionPropertiesService =
                                    (TalreLio.Spelling.Services.SolutionPropertyService)
                                    TalreLio.Core.Services.ServiceManager.Services.GetService(
                                        typeof(TalreLio.Spelling.Services.SolutionPropertyService));
                                // If the solution service, its help configurations or their list
                                // is missing, the help-output copy is skipped and only the
                                // page-side copy and the insert happen.
                                if (solutionPropertiesService != null
                                    && solutionPropertiesService.HelpConfigurations != null
                                    && solutionPropertiesService.HelpConfigurations._helpConfigurations != null)
                                {
                                    int active =
                                        solutionPropertiesService.HelpConfigurations.ActiveConfiguration;
                                    // A negative active index skips the help-output copy.
                                    if (active >= 0)
                                    {
                                        TalreLio.Spelling.Services.HelpConfiguration config =
                                            solutionPropertiesService.HelpConfigurations.
                                                _helpConfigurations[active];
                                        string imagesPath = config.ImageFolderPath;
                                        if (string.IsNullOrEmpty(imagesPath))
                                        {
                                            string resultPath = config.OutputPath;
                                            if (!Path.IsPathRooted(resultPath))
                                            {
                                                resultPath =
                                                    TalreLio.Core.Services.FileUtilityService.RelativeToAbsolutePath(
                                                        Path.GetDirectoryName(
                                                            projectService.CurrentOpenSolution.Location),
                                                        resultPath);
                                            }

                                            imagesPath =
                                                Path.Combine(
                                                    resultPath,
                                                    "userimages");

                                            if (!Directory.Exists(imagesPath))
                                            {
                                                Directory.CreateDirectory(imagesPath);
                                            }
                                            config.ImageFolderPath =
                                                TalreLio.Core.Services.FileUtilityService.AbsoluteToRelativePath(
                                                    Path.GetDirectoryName(
                                                        projectService.CurrentOpenSolution.Location),
                                                    imagesPath);

                                            solutionPropertiesService.SaveProperties();
                                        }
                                        else if (!Path.IsPathRooted(imagesPath))
                                        {
                                            imagesPath =
                                                TalreLio.Core.Services.FileUtilityService.RelativeToAbsolutePath(
                                                    Path.GetDirectoryName(
                                                        projectService.CurrentOpenSolution.Location),
                                                    imagesPath);
                                        }

                                        // Only a derived folder is created; a configured folder
                                        // that does not exist gets no copy.
                                        if (Directory.Exists(imagesPath))
                                        {
                                            HelpDocumentationBuilder.SafeFileCopy(fileName,
                                                Path.Combine(imagesPath,
                                                    filePath), false);
                                        }
                                    }
                                }

                                if (string.Compare(tmpPath, filePathName, StringComparison.CurrentCultureIgnoreCase) != 0)
                                {
                                    HelpDocumentationBuilder.SafeFileCopy(fileName,
                                        Path.Combine(tmpPath,
                                            filePath), false);
                                }

                                editor.GetHtmlControl().ExecuteCommand("Insert.Image",
                                    string.Concat(
                                        "..\\userimages\\", filePath));
                            }
                        }
                        finally
                        {
                            if (fileDialog != null)
                            {
                                fileDialog.Dispose();
                            }
                        }

                        return;
                    }
                // After the click, the state button's Checked value decides the direction: checked
                // adds the section, unchecked removes it. Remarks, returns and value below follow
                // the same rule.
                case "ExampleButtonTool":
                    if (((StateButtonTool)e.Tool).Checked)
                        InsertSectionTag("example");
                    else
                        RemoveSection("example");
                    return;
                case "RemarksButtonTool":
                    if (((StateButtonTool)e.Tool).Checked)
                        InsertSectionTag("remarks");
                    else
                        RemoveSection("remarks");
                    return;
                case "ReturnsButtonTool":
                    if (((StateButtonTool)e.Tool).Checked)
                        InsertSectionTag("returns");
                    else
                        RemoveSection("returns");
                    return;
                case "ExceptionButtonTool":
                    InsertSectionTag("exception");
                    return;
                case "PermissionButtonTool":
                    InsertSectionTag("permission");
                    return;
                case "ValueButtonTool":
                    if (((StateButtonTool)e.Tool).Checked)
                        InsertSectionTag("value");
                    else
                        RemoveSection("value");
                    return;
                // Any selected anchor is handed to InsertElement before the remove command runs.
                case "Remove.Note":
                    {
                        mshtml.HTMLAnchorElementClass anchorElement = editor.GetHtmlControl().GetSelectedAnchor();
                        if (anchorElement != null)
                        {
                            editor.GetHtmlControl().InsertElement(anchorElement);
                        }
                        editor.GetHtmlControl().ExecuteCommand("Remove.Note", null);
                        return;
                    }
                // The note dialog is seeded with the selected text. Its formatted HTML is pasted
                // only on OK, after any selected anchor has been handed to InsertElement.
                case "Insert.Note":
                    {
                        selectedHtml = editor.GetHtmlControl().GetSelectedText();
                        mshtml.HTMLAnchorElementClass anchorElement = editor.GetHtmlControl().GetSelectedAnchor();
                        EditNoteTagForm noteForm = new EditNoteTagForm(selectedHtml);
                        try
                        {
                            if (noteForm.ShowDialog(this) == DialogResult.OK)
                            {
                                html = noteForm.FormattedNote;
                                if (anchorElement != null)
                                {
                                    editor.GetHtmlControl().InsertElement(anchorElement);
                                }
                                editor.GetHtmlControl().ExecuteCommand("PasteHTML", html);
                            }
                        }
                        finally
                        {
                            if (noteForm != null)
                            {
                                noteForm.Dispose();
                            }
                        }

                        return;
                    }
            }
            // Only keys the switch did not match reach here, so a prefix match means a numbered
            // key; e.g. ExceptionButtonTool2 removes the exception tag at level 2. A suffix that
            // is not a number makes int.Parse throw.
            if (e.Tool.Key.IndexOf("ExceptionButtonTool") == 0)
            {
                RemoveTagAtLevel("exception", int.Parse(e.Tool.Key.Substring("ExceptionButtonTool".Length)));
            }
            else if (e.Tool.Key.IndexOf("PermissionButtonTool") == 0)
            {
                RemoveTagAtLevel("permission", int.Parse(e.Tool.Key.Substring("PermissionButtonTool".Length)));
            }
            else
            {
                // Any other key is passed unchanged to the HTML control as a command name with no
                // argument.
                editor.GetHtmlControl().ExecuteCommand(e.Tool.Key, null);
            }
        }
    }
}
