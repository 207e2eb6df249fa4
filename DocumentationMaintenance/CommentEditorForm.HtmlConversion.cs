/*
 * Turns the HTML of the WYSIWYG comment preview back into XML documentation text and edits the raw
 * comment text behind it. Code blocks found in the preview's div elements are read back through
 * ReadCodeSnippet, which cleans their text with ReplaceEntityes, ApplyRegexRules and
 * StripHighlighting and works out a language and title for each block. Other methods rebuild the
 * preview from the editor text, reload the editor, check that a fragment parses as XML, and append
 * new section tags. After the editor text is changed, lastEditorText is set to the same value.
 */
namespace DocumentationMaintenance
{
    using mshtml;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml;

    internal partial class CommentEditorForm : Form
    {
        #region Methods

        /// <summary>
        /// Appends one &lt;code&gt; element to b for each div whose class name ends with tag but is
        /// longer than it, so for tag "x" the classes "ax" and "bx" are used while "x" itself is
        /// skipped. A div whose class equals tag2 takes its content, language and title from info
        /// when tag2 and info.Content are both non-empty. Otherwise, including when info.Content is
        /// empty, the block is read back from the element itself.
        /// </summary>
        private void AppendCodeBlocks(HTMLDocument doc, string tag, string tag2, NoteTagData info, StringBuilder b) {
            var divs = doc.getElementsByTagName("div");
            if (divs != null && divs.length > 0) {
                var eExc = divs.GetEnumerator();
                try {
                    while (eExc.MoveNext()) {
                        var erc = (IHTMLElement)eExc.Current;
                        if (erc.className != null) {
                            if (!string.Equals(erc.className, tag)) {
                                if (erc.className.Length > tag.Length) {
                                    if (erc.className.EndsWith(tag)) {
                                        if (string.Equals(tag2, erc.className)) {
                                            if (!string.IsNullOrEmpty(tag2)) {
                                                if (!string.IsNullOrEmpty(info.Content)) {
                                                    b.AppendFormat("<code{1}{2}>{0}</code>", info.Content, string.IsNullOrEmpty(info.Languagle) ? string.Empty : " language=\"" + info.Languagle + "\"", string.IsNullOrEmpty(info.Title) ? string.Empty : " title=\"" + info.Title + "\"");
                                                    continue;
                                                }
                                            }
                                        }
                                        var codeInfo = this.ReadCodeSnippet(erc, true);
                                        b.Append(string.Format("<code{1}{2}>{0}</code>", codeInfo.Content, string.IsNullOrEmpty(codeInfo.Languagle) ? string.Empty : " language=\"" + codeInfo.Languagle + "\"", string.IsNullOrEmpty(codeInfo.Title) ? string.Empty : " title=\"" + codeInfo.Title + "\""));
                                    }
                                }
                            }
                        }
                    }
                } finally {
                    // The enumerator from the COM collection may or may not implement IDisposable,
                    // so it is disposed only when it does.
                    var disposable = eExc as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }
            }
        }

        private NoteTagData ReadCodeSnippet(IHTMLElement a, bool dd) {
            var str = a.innerText;
            // Entities are decoded both before the regex rules and after the highlighting markup
            // is removed, so entities produced by either step also end up as plain characters.
            str = this.ReplaceEntityes(this.StripHighlighting(this.ApplyRegexRules(this.ReplaceEntityes(str))));
            var s = (string)null;
            var e = (string)null;

            var parent = a.parentElement;
            if (parent != null) {
                s = (parent.getAttribute("codeLanguage", 0) as string);
                // The title is the text between a closing span and the edit link that follows it.
                // When the link with the IconEditEncoded class is not found, any link whose title
                // starts with "Edit" is tried.
                Match match = new Regex("</span>(?<value>[^<]+)<a\\s+title=\"[^\"]*\"\\s+class=\"IconEditEncoded\"", RegexOptions.IgnoreCase).Match(parent.innerHTML);
                if (match == null || !match.Success) {
                    match = new Regex("</span>(?<value>[^<]+)<a\\s+title=\"Edit", RegexOptions.IgnoreCase).Match(parent.innerHTML);
                }
                if (match != null)
                {
                    if (match.Success) {
                        e = this.ReplaceEntityes(match.Groups["value"].Value);
                    }
                }
                // Sorts out swapped values: a language name that is not supported becomes the
                // title, and a supported language found as the title becomes the language. When
                // both are present and match, the title is dropped as a repeat of the language.
                if (string.IsNullOrEmpty(e) && !string.IsNullOrEmpty(s) && !EditCodeTagForm.IsSupportedLanguage(s)) {
                    e = s;
                    s = null;
                } else if (string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(e) && EditCodeTagForm.IsSupportedLanguage(e)) {
                    s = e;
                    e = null;
                } else if (!string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(e) && EditCodeTagForm.MatchesLanguage(s, e)) {
                    e = null;
                }
            }

            // When dd is set, a language equal to the project's own language is cleared, so a C#
            // project stores "cs" blocks with no language attribute.
            if (dd && this.compilationUnit != null) {
                if (this.compilationUnit.Project != null) {
                    switch (this.compilationUnit.Project.Language) {
                        case ProjectLanguage.CSharp:
                            if (string.Equals(s, "cs") || string.Equals(s, "CSharp"))
                                s = null;
                            break;
                        case ProjectLanguage.VisualBasic:
                            if (string.Equals(s, "vb") || string.Equals(s, "vbnet") || string.Equals(s, "VisualBasic"))
                                s = null;
                            break;
                        case ProjectLanguage.CPlusPlus:
                            if (string.Equals(s, "cpp") || string.Equals(s, "ManagedCPlusPlus"))
                                s = null;
                            break;
                    }
                }
            }

            return new NoteTagData { Content = str, Languagle = EditCodeTagForm.ResolveLanguageId(s), Title = e, };
        }

        /// <summary>
        /// Replacements run in this order, one pass each; &amp;nbsp; becomes an ordinary space.
        /// </summary>
        private string ReplaceEntityes(string str) {
            str = str.Replace("&nbsp;", " ");
            str = str.Replace("&amp;", "&");
            str = str.Replace("&gt;", ">");
            str = str.Replace("&lt;", "<");
            str = str.Replace("&quot;", "\"");
            return str;
        }

        private string StripHighlighting(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                // When the text has a preserved pre element, only the part between its opening tag
                // and the first </pre> is kept.
                var index = str.IndexOf("<pre xml:space=\"preserve\">", 0);
                if (index >= 0)
                {
                    index += "<pre xml:space=\"preserve\">".Length;
                    str = str.Substring(index, str.IndexOf("</pre>") - index);
                }
            }

            // Only the number and keyword highlight spans are removed; every </span> is removed
            // whatever it closed.
            str = str.Replace("<span class=\"highlight-number\">", string.Empty);
            str = str.Replace("<span class=\"highlight-keyword\">", string.Empty);
            str = str.Replace("</span>", string.Empty);

            return str;
        }

        private string ApplyRegexRules(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                // Each rule is a pair: a pattern with optional groups named value and value1, and
                // a format string that takes them as {0} and {1}.
                foreach (var pr in HtmlToXmlRules)
                {
                    var reTags = new Regex(pr[0], RegexOptions.IgnoreCase);

                    var m = reTags.Matches(str);
                    if (m != null)
                    {
                        // Matches are replaced from last to first, so the replacement text never
                        // shifts the index of a match that is still waiting. Replace with count 1
                        // and a start index rewrites just the match at that position.
                        for (var i = m.Count - 1; i >= 0; i--)
                        {
                            var mm = m[i];
                            var index = mm.Index;
                            var v = mm.Groups["value"].Value;
                            var v1 = mm.Groups["value1"].Value;
                            var newv = string.Format(pr[1], v, v1);

                            str = reTags.Replace(str, newv, 1, index);
                        }
                    }
                }

                if (this.ReplacePCheckBox.Checked)
                {
                    str = str.Replace("<p>", "<para>");
                    str = str.Replace("</p>", "</para>");
                }

                if (this.ReplaceHardSpacesCheckBox.Checked)
                {
                    str = str.Replace("&nbsp;", " ");
                }

                // Each match's three groups are read as red, green and blue, so 255, 0 and 0
                // become #FF0000. A value that does not parse as an int, or lies outside 0 to 255,
                // throws; the error is logged and that match is left unchanged.
                var reColor = RgbColorPattern;
                var mc = reColor.Matches(str);
                if (mc != null)
                {
                    for (var i = mc.Count - 1; i >= 0; i--)
                    {
                        var mm = mc[i];
                        try
                        {
                            var c = Color.FromArgb(
                                int.Parse(mm.Groups[1].Value),
                                int.Parse(mm.Groups[2].Value),
                                int.Parse(mm.Groups[3].Value));
                            var i1 = mm.Index;

                            str = reColor.Replace(str, ColorTranslator.ToHtml(c), 1, i1);
                        }
                        catch (Exception e)
                        {
                            UnhandledExceptionManager.LogExceptionHandler("ApplyRegexps: " + str + ";", e);
                        }
                    }
                }

                // One pass drops a single space after each newline, so "\n  " becomes "\n ".
                str = str.Replace("\n ", "\n");
            }

            return str;
        }

        private void GeneratePreview()
        {
            // The help builder renders the current editor text. Its result is a file path, and an
            // empty result leaves the preview as it is.
            var temp = ((HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder))).BuildDocumentation(DteInstance, HostItem, compilationUnit, false, UseWysiwygEditor, false, true, editor.Text, null);
            if (!string.IsNullOrEmpty(temp))
            {
                // The prepared page is written as WYSIWYG.htm next to the built file, and the tag
                // editor's HTML control then navigates to it.
                var fileName = Path.Combine(Path.GetDirectoryName(temp), "WYSIWYG.htm");
                this.PrepareDocumentHtml(temp, fileName);
                DocumentService.GetTagEditor().GetHtmlControl().Navigate(fileName);
            }
        }

        private void ResetEditor()
        {
            // Reloads the comment text and records it in lastEditorText, just as InsertSectionTag
            // does after it changes the editor.
            editor.Text = GetContent();
            lastEditorText = editor.Text;
        }

        [DebuggerStepThrough]
        private bool TryParseXml(string str, out string msg)
        {
            msg = string.Empty;
            // The text is wrapped in a <doc> root so that a fragment with several top-level
            // elements or bare text can still parse. With no XmlResolver, no external resources
            // are loaded.
            var doc = new XmlDocument { XmlResolver = null };
            try
            {
                doc.LoadXml(string.Format("<doc>{0}</doc>", str));

                return doc.DocumentElement != null;
            }
            catch (Exception exc)
            {
                // On a parse failure the exception's message is returned through msg, and the
                // result is false.
                msg = exc.ToMessage();
            }

            return false;
        }

        private void InsertSectionTag(string str)
        {
            var doc = new XmlDocument { XmlResolver = null };
            try
            {
                UnhandledExceptionManager.LogHandler("AddTag: " + str);
                var text = GetContent();
                // Loading the current content first means that content which is not valid XML
                // fails here and is reported in the error box below.
                doc.LoadXml(string.Format("<doc>{0}</doc>", text));

                // Tags listed in ParamTagNames may appear many times. Any other section is refused
                // when the comment already has one at the top level.
                if (Array.IndexOf(ParamTagNames, str) < 0)
                {
                    if (doc.SelectSingleNode("/doc/" + str) != null)
                    {
                        ((IMessageService)ServiceManager.Services.GetService(typeof(IMessageService))).ShowExclamation(this, string.Format("WYSIWYG preview already contains \"<{0}>\" section.", str), this.Text);

                        return;
                    }
                }

                // flag stays false for any name not listed below, so an unknown tag leaves the
                // editor and preview unchanged.
                bool flag = false;
                switch (str)
                {
                    case "param":
                        text += "<param name=\"\"></param>";
                        flag = true;
                        break;

                    case "typeparam":
                        text += "<typeparam name=\"\"></typeparam>";
                        flag = true;
                        break;

                    case "value":
                        text += "<value></value>";
                        flag = true;
                        break;

                    case "remarks":
                        text += "<remarks></remarks>";
                        flag = true;
                        break;

                    case "returns":
                        text += "<returns></returns>";
                        flag = true;
                        break;

                    case "exception":
                        text += "<exception cref=\"\"></exception>";
                        flag = true;
                        break;

                    case "permission":
                        text += "<permission cref=\"\"></permission>";
                        flag = true;
                        break;

                    case "example":
                        text += "<example><code></code></example>";
                        flag = true;
                        break;
                }

                if (flag)
                {
                    // The skeleton goes at the end of the text. lastEditorText is updated, and the
                    // preview is rebuilt from the new text.
                    editor.Text = text;
                    lastEditorText = editor.Text;
                    GeneratePreview();
                }
            }
            catch (Exception exc)
            {
                UnhandledExceptionManager.LogExceptionHandler("AddTag: ", exc);
                MessageBox.Show(this, exc.ToMessage(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion Methods
    }
}
