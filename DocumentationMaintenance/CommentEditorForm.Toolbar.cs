/*
 * Handles the comment editor form's toolbar and tab events. Before the Add popup drops down, it
 * rebuilds that popup from the current comment XML: it adds one checked tool per existing
 * exception or permission element and checks the section toggles already present, with OnToolClick
 * unhooked while those Checked values are set. HandleDocCommand turns text commands such as
 * "remove:…", "add:…" and "edit:code:…" into section edits. Tab events check the XML before a
 * switch to the WYSIWYG tab, then regenerate the preview or reset the editor after the switch.
 * ParseActiveDocument fills the source editor with a generated summary template for the active
 * document, and SaveWysiwygSetting stores the WYSIWYG checkbox as a property.
 */
namespace DocumentationMaintenance
{
    using Infragistics.Win.UltraWinTabControl;
    using Infragistics.Win.UltraWinToolbars;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Xml;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.GhostDoc;
    using Document = EnvDTE.Document;

    internal partial class CommentEditorForm : Form
    {
        /// <summary>
        /// Rebuilds the Add popup each time it opens, so its entries always reflect the comment as
        /// it is now rather than as it was at the previous dropdown.
        /// </summary>
        void OnBeforeToolDropdown(
           object sender, BeforeToolDropdownEventArgs e)
        {
            // remove the tools generated for the previous dropdown

            List<ToolBase> addedTools = new List<ToolBase>();

            PopupMenuTool defaultPopup =
               (PopupMenuTool)toolbarsManager.Tools["AddPopupMenuTool"];

            // The tools are copied to a list first, because removing items from defaultPopup.Tools
            // while enumerating that same collection would invalidate the enumerator.
            foreach (ToolBase relTool in defaultPopup.Tools)
            {
                addedTools.Add(relTool);
            }

            foreach (ToolBase relTool in addedTools)
            {
               defaultPopup.Tools.Remove(relTool);
               // Each tool is removed from the manager's Tools collection as well as from the
               // popup, so no tool from the previous dropdown stays registered under the keys that
               // are added again below.
               toolbarsManager.Tools.Remove(toolbarsManager.Tools[relTool.Key]);
            }
            // The content is wrapped in a single <doc> root because a comment holds several
            // top-level elements and LoadXml needs exactly one root. If parsing fails, the error
            // is logged and doc stays empty, so every XPath query below finds nothing and every
            // toggle ends up unchecked.
            var doc = new XmlDocument();
            try
            {
                var xml = GetContent();
                UnhandledExceptionManager.LogHandler("WYSIWYGUltraToolbarsManager_BeforeToolDropdown: xml = " + xml);
                doc.LoadXml(string.Format("<doc>{0}</doc>", xml));
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("EnableControls: ", ex);
            }

            // The fixed tools are added in the same order on every dropdown. Exception and
            // permission entries are inserted directly after their parent tool, so each group
            // stays together in the menu.
            ButtonTool parameterButtonTool = AddButtonTool("ParameterButtonTool", "<param>", false, defaultPopup);
            ButtonTool typeParameterButtonTool = AddButtonTool("TypeParameterButtonTool", "<typeparam>", false, defaultPopup);
            StateButtonTool valueButtonTool = AddStateButtonTool("ValueButtonTool", "<value>", false, defaultPopup);
            StateButtonTool returnsButtonTool = AddStateButtonTool("ReturnsButtonTool", "<returns>", true, defaultPopup);
            StateButtonTool remarksButtonTool = AddStateButtonTool("RemarksButtonTool", "<remarks>", true, defaultPopup);
            ButtonTool exceptionButtonTool = AddButtonTool("ExceptionButtonTool", "<exception>", true, defaultPopup);
            // For example, a comment with two <exception cref="IOException"> elements yields tools
            // keyed ExceptionButtonTool1 and ExceptionButtonTool2, each captioned <exception
            // cref="IOException">.
            AddXmlNodeButtons(doc, "/doc/exception",
                "<exception {0}=\"{1}\">", "cref", "ExceptionButtonTool", defaultPopup);
            ButtonTool permissionButtonTool = AddButtonTool("PermissionButtonTool", "<permission>", true, defaultPopup);
            AddXmlNodeButtons(doc, "/doc/permission",
                "<permission {0}=\"{1}\">", "cref", "PermissionButtonTool", defaultPopup);
            StateButtonTool exampleButtonTool = AddStateButtonTool("ExampleButtonTool", "<example>", true, defaultPopup);

            if (doc != null)
            {
                if (doc.OuterXml != null)
                {
                    // OnToolClick is detached while Checked is set from the XML, so that syncing
                    // the state is not handled as if the user had clicked the tool. It is attached
                    // again right after.
                    toolbarsManager.ToolClick -= new ToolClickEventHandler(OnToolClick);

                    ((StateButtonTool)(toolbarsManager.Tools["RemarksButtonTool"])).Checked =
                            doc.SelectSingleNode("/doc/remarks") != null;
                    ((StateButtonTool)(toolbarsManager.Tools["ReturnsButtonTool"])).Checked =
                            doc.SelectSingleNode("/doc/returns") != null;
                    ((StateButtonTool)(toolbarsManager.Tools["ValueButtonTool"])).Checked =
                            doc.SelectSingleNode("/doc/value") != null;
                    ((StateButtonTool)(toolbarsManager.Tools["ExampleButtonTool"])).Checked =
                            doc.SelectSingleNode("/doc/example") != null;

                    toolbarsManager.ToolClick += new ToolClickEventHandler(OnToolClick);
                }
            }
            // Runs after the tools are rebuilt and checked, so visibility is applied to the new
            // set of tools.
            ConfigureToolVisibility();
        }

        /// <summary>
        /// Adds one checked state tool to popup for each node that matches xpath. Each tool is
        /// keyed by parentToolName plus a 1-based index, and its caption comes from formatting
        /// attributeText with attributeName and that node's attribute value. A node without the
        /// attribute gets an empty value, giving a caption such as &lt;permission cref=""&gt;.
        /// </summary>
        private void AddXmlNodeButtons(XmlDocument doc, string xpath,
            string attributeText, string attributeName, string parentToolName, PopupMenuTool popup)
        {
            if (doc != null)
            {
                if (doc.OuterXml != null)
                {
                    XmlNodeList elems = doc.SelectNodes(xpath);
                    if (elems != null)
                    {
                        if (elems.Count > 0)
                        {
                            for (int elemCount = 0; elemCount < elems.Count; elemCount++)
                            {
                                XmlNode elem = elems[elemCount];
                                StateButtonTool elementTool = AddStateButtonTool(
                                    parentToolName + (elemCount + 1).ToString(),
                                    string.Format(attributeText,
                                                  attributeName,
                                                  (elem.Attributes[attributeName] != null)
                                                  ? elem.Attributes[attributeName].Value
                                                  : string.Empty),
                                    true, popup);
                                // The handler is detached around each Checked assignment for the
                                // same reason as in the dropdown handler: setting state must not
                                // run the click logic.
                                toolbarsManager.ToolClick -=
                                    new ToolClickEventHandler(
                                    OnToolClick);
                                elementTool.Checked = true;

                                toolbarsManager.ToolClick +=
                                    new ToolClickEventHandler(
                                    OnToolClick);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adapts this event's ToolEventArgs into ToolClickEventArgs, so a single OnToolClick
        /// handler serves both events.
        /// </summary>
        private void OnToolbarToolClick(object sender, ToolEventArgs e)
        {
            OnToolClick(sender, new ToolClickEventArgs(e.Tool, null));
        }

        /// <summary>
        /// Exact commands are matched first. Anything else falls to prefix tests, so
        /// "remove:exceptions" is handled by its own case even though it also starts with
        /// "remove:exception". Unknown commands do nothing.
        /// </summary>
        void HandleDocCommand(string command)
        {
            switch (command)
            {
                case "remove:value":
                    RemoveSection("value");
                    break;
                case "remove:returns":
                    RemoveSection("returns");
                    break;
                case "remove:remarks":
                    RemoveSection("remarks");
                    break;
                case "remove:example":
                    RemoveSection("example");
                    break;
                case "remove:exceptions":
                    RemoveSection("exceptions");
                    break;
                case "remove:permissions":
                    RemoveSection("permissions");
                    break;
                case "add:exceptions":
                    InsertSectionTag("exception");
                    break;
                case "add:permissions":
                    InsertSectionTag("permission");
                    break;
                case "add:code":
                    AddExampleCodeTag();
                    break;
                default:
                    if (command.IndexOf("remove:exception") == 0)
                    {
                        // The suffix must be an integer. For example, "remove:exception2" calls
                        // RemoveTagAtLevel("exception", 2), while an empty or non-numeric suffix
                        // makes int.Parse throw FormatException.
                        var exceptionId = int.Parse(command.Substring("remove:exception".Length));
                        RemoveTagAtLevel("exception", exceptionId);
                    }
                    else if (command.IndexOf("remove:permission") == 0)
                    {
                        var permissionId = int.Parse(command.Substring("remove:permission".Length));
                        RemoveTagAtLevel("permission", permissionId);
                    }
                    else if (command.IndexOf("edit:code:") == 0)
                    {
                        // Unlike the exception and permission ids, the code id is passed on as a
                        // string without parsing.
                        var id = command.Substring("edit:code:".Length);
                        EditExample(id);
                    }
                    else if (command.IndexOf("remove:code:") == 0)
                    {
                        var id = command.Substring("remove:code:".Length);
                        RemoveExampleCode(id);
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirrors the editor's current rich-text state onto the format toggles and enables Link,
        /// See and Unlink as the state allows.
        /// </summary>
        private void SyncFormatButtons(object sender, RichTextState e)
        {
            // IsInitialized is true only while these tool values are assigned and is set back to
            // false at the end.
            IsInitialized = true;
            ((StateButtonTool)(toolbarsManager.Tools["Format.Bold"])).Checked = e.Bold;
            ((StateButtonTool)(toolbarsManager.Tools["Format.Italic"])).Checked = e.Italic;
            ((StateButtonTool)(toolbarsManager.Tools["Format.Underline"])).Checked = e.Underline;
            ((PopupColorPickerTool)(toolbarsManager.Tools["Format.ForeColor"])).SelectedColor = e.ForeColor;

            ((ButtonTool)(toolbarsManager.Tools["Insert.Link"])).SharedProps.Enabled = e.Link;
            ((ButtonTool)(toolbarsManager.Tools["Insert.See"])).SharedProps.Enabled = e.See;
            ((ButtonTool)(toolbarsManager.Tools["Unlink"])).SharedProps.Enabled = e.Unlink;

            IsInitialized = false;
        }

        /// <summary>
        /// Blocks a switch to the WYSIWYG tab while the source text fails TryParseXml. An empty
        /// editor is allowed through. The warning appears only when TryParseXml returns non-empty
        /// xml, but the switch is cancelled either way. Nothing is checked when there is no tag
        /// editor or HTML control.
        /// </summary>
        private void OnSelectedTabChanging(object sender,
      SelectedTabChangingEventArgs e)
        {
            HtmlEditor tagEditor = DocumentService.GetTagEditor();
            if (tagEditor == null || tagEditor.GetHtmlControl() == null)
            {
                return;
            }
            if (e.Tab.Key == "WYSIWYG")
            {
                string xml = null;
                if (!string.IsNullOrEmpty(editor.Text))
                {
                    if (!TryParseXml(editor.Text, out xml))
                    {
                        if (!string.IsNullOrEmpty(xml))
                        {
                            DialogResult dr = MessageBox.Show(this,
                                string.Format("Seems XML is not well-formed:\n\n\"{0}\"", xml), this.Text,
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Warning);
                        }
                        e.Cancel = true;
                    }
                }
            }
        }

        private void OnSelectedTabChanged(object sender,
                SelectedTabChangedEventArgs e)
        {
            HtmlEditor tagEditor = DocumentService.GetTagEditor();
            if (tagEditor == null || tagEditor.GetHtmlControl() == null)
            {
                return;
            }

            switch (e.Tab.Key)
            {
                case "WYSIWYG":
                    // The preview is rebuilt only when there is a previous tab and the source text
                    // differs from lastEditorText, which avoids rebuilding it for unchanged text.
                    if ((e.PreviousSelectedTab != null) && (!string.Equals(lastEditorText, editor.Text)))
                    {
                        GeneratePreview();
                    }
                    break;
                case "SourceView":
                    ResetEditor();
                    break;
            }
        }

        /// <summary>
        /// Returns without change when there is no DTE instance, no compilation unit, no active
        /// document, or a language other than the three recognised strings.
        /// </summary>
        private void ParseActiveDocument(object sender, EventArgs e)
        {
            if (DteInstance == null)
            {
                return;
            }
            if (compilationUnit == null)
            {
                return;
            }
            Document activeDocument = ActiveDocument;
            if (activeDocument == null)
            {
                return;
            }
            CodeLanguage language;
            string testLang = activeDocument.Language;
            if (testLang.Equals("CSharp"))
            {
                language = CodeLanguage.CSharp;
            }
            else if (testLang.Equals("C/C++"))
            {
                language = CodeLanguage.CPlusPlus;
            }
            else if (testLang.Equals("Basic"))
            {
                language = CodeLanguage.Basic;
            }
            else
            {
                return;
            }

            string sourceCode;
            // The source is read by the document's full path, and a code element is built for
            // HostItem from that text and the project file.
            FileUtilityService.GetContentFromFile(activeDocument.FullName,
              out sourceCode);

            CommentGeneratorBase wellFormattedXml =
              CodeElementFactory.CreateCodeElement(
              new ProjectFileContext(compilationUnit.ProjectFile, new System.Text.StringBuilder(sourceCode)),
              HostItem, null, language, false, false);
            if (wellFormattedXml == null)
            {
                return;
            }
            string xml = wellFormattedXml.GetSummaryTemplate();
            if (!string.IsNullOrEmpty(xml))
            {
                // Three fixed marker strings are removed from the template before it is turned
                // into the doc comment.
                xml = xml.Replace("{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}", string.Empty);
                xml = xml.Replace("{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}", string.Empty);
                xml = xml.Replace("{D255958A-8513-4226-94B9-080D98F904A1}", string.Empty);

                editor.Text = BuildDocComment(xml);
                // The preview is regenerated only when the WYSIWYG tab is active. In source view,
                // the new editor text is shown directly.
                if (tabControl.ActiveTab.Key == "WYSIWYG")
                {
                    GeneratePreview();
                }
            }
        }

        /// <summary>
        /// Stores the checkbox state as the string form of a bool ("True" or "False") under the
        /// UseWYSIWYGForDocumentThis property.
        /// </summary>
        void SaveWysiwygSetting(object sender, EventArgs e)
        {
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            propertyService.SetProperty("UseWYSIWYGForDocumentThis", UseWysiwygCheckBox.Checked.ToString());

        }
    }
}
