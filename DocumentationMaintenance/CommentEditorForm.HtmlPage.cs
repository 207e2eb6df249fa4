/*
 * Handles the editor dialog's buttons and WYSIWYG options, and prepares and reads back the HTML
 * page used for in-place editing. Each option handler writes its control's current value as a
 * string through the property service, under a fixed key. PrepareDocumentHtml reads a source page,
 * inserts SavedFromComment, restyles the body, marks summary divs editable and writes the result
 * to the target path. InjectStylesheets inlines two style sheets found through ReadStyleFile and
 * CombinePaths. The static helpers read element text, names and classes back from an mshtml
 * document.
 */
namespace DocumentationMaintenance {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using mshtml;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    
    
    internal partial class CommentEditorForm : Form {
        private void OpenWysiwygDocument(object sender, EventArgs e) {
            // The page is looked for in the parent folder of ProjectDirectory, and the control
            // navigates only when that file exists, so a missing file leaves the view unchanged.
            string testFile = Path.Combine(Path.GetDirectoryName(ProjectDirectory), "WYSIWYG.htm");            
            if (!string.IsNullOrEmpty(testFile)) {
                if (File.Exists(testFile)) {
                    DocumentService.GetTagEditor().GetHtmlControl().Navigate(testFile);
                }                
            }
        }

        private void OnOkClicked(object sender, EventArgs e) {
            HtmlEditor tagEditor = DocumentService.GetTagEditor();
            // Without a tag editor or its HTML control the dialog stays open and DialogResult is
            // not set.
            if (tagEditor == null || tagEditor.GetHtmlControl() == null) {
                return;
            }
            // FilterSeparator is emptied only while ResetEditor runs on the WYSIWYG tab, then set
            // to IndentText; this order must be kept around that call.
            if (string.Equals(tabControl.SelectedTab.Text, "WYSIWYG")) {
                FilterSeparator = string.Empty;
                ResetEditor();
                FilterSeparator = IndentText;
            }
            // The title is taken after any reset, so it reflects the editor text as ResetEditor
            // leaves it.
            PreviewTitle = editor.Text;
            DialogResult = DialogResult.OK;
            Close();
        }
        private void OnCancelClicked(object sender, EventArgs e) {            
            Close();
        }

        private void OnKeepSingleLineChanged(object sender, EventArgs e) {
            // The character count can only be edited while single-line mode is checked.
            SingleLineCharsUpDown.Enabled = KeepSingleLineCheckBox.Checked;
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            string propertyname = "WYSIWYGKeepSingleLine";
            bool propertyValue = KeepSingleLineCheckBox.Checked;
            // bool.ToString stores the value as "True" or "False".
            propertyService.SetProperty(propertyname, propertyValue.ToString());
        }

        private void OnLineCharsChanged(object sender, EventArgs e) {
            IPropertyService propertyService1 = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            string propertyname1 = "WYSIWYGKeepSingleLineLineChars";
            // The explicit decimal-to-int cast truncates toward zero, so a value of 72.9 would be
            // stored as "72".
            int propertyValue1 = (int)SingleLineCharsUpDown.Value;
            propertyService1.SetProperty(propertyname1, propertyValue1.ToString());
        }

        private void OnReplacePWithParaChanged(object sender, EventArgs e) {
            IPropertyService propertyService2 = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            string propertyname2 = "WYSIWYGReplacePwithPara";
            bool propertyValue2 = ReplacePCheckBox.Checked;
            propertyService2.SetProperty(propertyname2, propertyValue2.ToString());
        }

        private void OnReplaceHardSpacesChanged(object sender, EventArgs e) {
            IPropertyService propertyService2 = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            string propertyname2 = "WYSIWYGReplaceHardSpaces";
            bool propertyValue2 = ReplaceHardSpacesCheckBox.Checked;
            propertyService2.SetProperty(propertyname2, propertyValue2.ToString());
        }
        
        private void PrepareDocumentHtml(string sourcePath, string targetPath) {
            string html = ReadFileText(sourcePath);
            if (!string.IsNullOrEmpty(html)) {

                // The comment goes right after the first "[]>" marker. When the marker is missing
                // or sits at index 0, the comment is put in front of the whole page instead. For
                // "<!DOCTYPE x []><html>" the marker is at 12, so the text is split at 15, just
                // before "<html>".
                int posHeadEnd = html.IndexOf("[]>") ;
                if (posHeadEnd > 0)
                {
                    html = html.Substring(0, posHeadEnd + "[]>".Length)
                    + Environment.NewLine 
                        + SavedFromComment
                        + html.Substring(posHeadEnd + "[]>".Length);
                        
                }
                else
                    html = SavedFromComment + Environment.NewLine + html;


                // An empty or whitespace-free empty source writes no target file at all.
                ApplyBodyStyle(ref html);
                ApplySummaryStyle(ref html);

                File.WriteAllText(targetPath, html);

            }
        }

        private void ApplyBodyStyle(ref string html) {
            // Only a bare "<body>" tag matches, so a body tag that already carries attributes
            // keeps its original form.
            html = html.Replace("<body>", "<body style=\"border=0; margin=0; padding=0;\">");
        }

        /// <summary>
        /// Every matching summary div gets the same id, div_summary, so a page with several
        /// summaries ends up with duplicate ids.
        /// </summary>
        private void ApplySummaryStyle(ref string html) {
            // set content div to in-edit-space
            html = html.Replace("<div class=\"summary\">", "<div id=\"div_summary\" class=\"summary contenteditable\" contenteditable=\"true\">");
        }


        /// <summary>
        /// The summary div is replaced as in ApplySummaryStyle, except that contenteditable is
        /// written as a bare attribute.
        /// </summary>
        private void StripRemarksSection(ref string html) {
            int posRemarks  = html.IndexOf("<a id=\"remarksSection\">")  ;
            // A result of 0 counts as not found, just like -1.
            if (posRemarks > 0 ) {
                // If no "</a>" follows the anchor, the position stays -1 and is not advanced.
                posRemarks = html.IndexOf("</a>", posRemarks);
                if (posRemarks > 0 ) posRemarks = posRemarks + "</a>".Length;

            }

            
            // set content div to in-edit-space
            html = html.Replace("<div class=\"summary\">", "<div id=\"div_summary\" class=\"summary contenteditable\" contenteditable>");

        }



        private void InjectStylesheets(string basePath, ref string html) {

            StringBuilder headInjection = new StringBuilder();

            headInjection.Append(Environment.NewLine);

            headInjection.Append("<style>");
            headInjection.Append(Environment.NewLine);
            



            // Everything between <head> and </head> is replaced by one style block. A style file
            // that is not found adds nothing, but the block is still written. A page without a
            // head section is left as it is.
            int posHeadStart = html.IndexOf("<head>");
            // When "<head>" is missing the value stays -1, so the > 0 tests below reject it.
            if (posHeadStart >= 0)
                posHeadStart += "<head>".Length;
            int posHeadEnd = html.IndexOf("</head>");
            
            if (posHeadStart > 0) {
                // The style files are read only when "</head>" comes after "<head>". For
                // "<head></head>" both positions are 6: this test fails, but the one below passes,
                // so an empty style block is inserted.
                if (posHeadEnd > 0 && posHeadStart < posHeadEnd) {
                    string styleDocument = ReadStyleFile(basePath, "lightweight.css");
                    headInjection.Append(styleDocument);
                    headInjection.Append(Environment.NewLine);
                
                    string styleCode = ReadStyleFile(basePath, "lw-code.css");                



                    headInjection.Append(styleCode);
                    headInjection.Append(Environment.NewLine);
                    headInjection.Append(Environment.NewLine);
                    
                }
            }
            headInjection.Append("</style>");

            // Substring(posHeadEnd) keeps "</head>" itself, so only the old contents of the head
            // are lost.
            if (posHeadStart > 0 && posHeadEnd >= posHeadStart)
                html = html.Substring(0, posHeadStart) +
                    headInjection.ToString() +
                    html.Substring(posHeadEnd);
        }

        private string ReadStyleFile(string basePath, string fileName) {
            // A null base path makes CombinePaths return an empty string, and an empty or missing
            // path yields an empty string with no exception.
            string path = CombinePaths(basePath, @"..\styles\" + fileName);
            if (!string.IsNullOrEmpty(path)) {
                if (File.Exists(path)) {
                    return ReadFileText(path);                    
                }                
            }
            return string.Empty;
        }

        private string ReadFileText(string path) {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Returns an empty string when either argument is null. A relative path containing
        /// PathSeparators[1], when that differs from [0], is returned unchanged. Parts are joined
        /// with the platform DirectorySeparatorChar.
        /// </summary>
        private static string CombinePaths(string basePath, string relativePath) {
            if (basePath != null) {
                if (relativePath != null) {

                    if (PathSeparators[0] != PathSeparators[1]) {
                        if (relativePath.IndexOf(PathSeparators[1]) != -1) {
                            return relativePath;
                        }
                    }
                    string[] basePathParts = basePath.Split(new[] { PathSeparators[0] });
                    string[] relativeParts = relativePath.Split(new[] { PathSeparators[0] });

                    int baseIndex = 0;
                    // Only leading ".." parts are counted. Each one drops one trailing part of the
                    // base path.
                    for (int i = 0; i < relativeParts.Length; i++) {
                        if (!relativeParts[i].Equals(".."))
                            break;
                        else
                            baseIndex++;
                    }

                    // A relative path with no separator is simply appended to the base path.
                    if (relativeParts.Length == 1)
                        return basePath + PathSeparators[0].ToString() + relativeParts[0];

                    // we have a valid base path and a valid relative path - concat them
                    if (baseIndex == 0) {
                        // A leading "." part such as ".\x" is dropped. Any other part starting
                        // with a dot is dropped in the same way.
                        if (relativePath.StartsWith(".", StringComparison.Ordinal))
                            return basePath + PathSeparators[0].ToString() +
                                String.Join(Path.DirectorySeparatorChar.ToString(), relativeParts, 1, relativeParts.Length - 1);
                        else
                            return basePath + PathSeparators[0].ToString() + String.Join(Path.DirectorySeparatorChar.ToString(), relativeParts);
                    }
                        
                    // With a backslash as PathSeparators[0], "C:\docs\html" and "..\styles\a.css"
                    // give baseIndex 1 and "C:\docs\styles\a.css". A base path ending in a
                    // separator has an empty last part, which the first ".." uses up. Math.Max
                    // keeps the count from going negative when there are more ".." parts than base
                    // parts.
                    string tmp = String.Join(Path.DirectorySeparatorChar.ToString(), basePathParts, 0, Math.Max(0, basePathParts.Length - baseIndex)) + PathSeparators[0].ToString();
                    return tmp + String.Join(Path.DirectorySeparatorChar.ToString(), relativeParts, baseIndex, relativeParts.Length - baseIndex);
                }
            }
            return string.Empty;
        }


        private static string GetElementText(HTMLDocument doc, string id) {
            // Returns null when no element has the id, an empty string when it has no inner text,
            // and otherwise the trimmed text.
            return doc.getElementById(id) != null ?
               (doc.getElementById(id).innerText != null ? doc.getElementById(id).innerText.Trim() : string.Empty)
               : null;
        }

        private static List<string> GetNamedDivValues(HTMLDocument doc, string tagName, string containedText) {
            List<string> result = new List<string>();
            var divElems = doc.getElementsByTagName(tagName);
            if (divElems != null) {
                foreach (HTMLDivElementClass div in divElems) {
                    // The name attribute must equal the given text exactly, with a case-sensitive
                    // comparison. Elements without a name attribute are compared as an empty
                    // string.
                    if (string.Equals(div.getAttribute("name", 0) != null ? div.getAttribute("name", 0).ToString() : string.Empty, containedText)) {
                        // A missing or empty class name adds an empty entry, so the result has one
                        // entry per matching element.
                        result.Add(!string.IsNullOrEmpty(div.className) ? div.className.Trim() : string.Empty);
                    }
                }
            }
            return result;
        }


        private static List<System.Tuple<string, string>> GetNamedDivPairs(HTMLDocument doc, string tagName, string namedLike, string attributeName) {
           
            List<System.Tuple<string, string>> result = new List<System.Tuple<string, string>>();

            var divElems = doc.getElementsByTagName(tagName);
            if (divElems != null) {
                foreach (HTMLDivElementClass div in divElems) {
                    if (string.Equals(div.getAttribute("name", 0) != null ? div.getAttribute("name", 0).ToString() : string.Empty, namedLike)) {
                        // A missing attribute is stored as an empty string, never null.
                        string attribute = div.getAttribute(attributeName, 0) != null ? div.getAttribute(attributeName, 0).ToString() : string.Empty;
                        result.Add(new System.Tuple<string, string>(!string.IsNullOrEmpty(div.className) ? div.className.Trim() : string.Empty, attribute));
                    }
                }
            }
            return result;
        }

        private string GetContent() {
            // The typed null casts choose the overload that takes a string and a NoteTagData.
            return BuildDocumentationXml((string)null, (NoteTagData)null);
        }
    }
}
