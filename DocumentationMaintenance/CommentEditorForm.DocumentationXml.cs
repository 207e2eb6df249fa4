/*
 * Builds the text of an XML documentation comment from the sections of the HTML document in the
 * tag editor. Sections are written in a fixed order: summary, type parameters, parameters,
 * returns, value, permissions, exceptions, remarks, example. Each section's text goes through
 * ApplyRegexRules, some sections gain code blocks from AppendCodeBlocks, and AppendWrappedText
 * writes the tags using the form's single-line settings. One StringBuilder is reused for every
 * section and cleared after each write.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    internal partial class CommentEditorForm :Form
    {
        /// <summary>
        /// source and noteTag are used only by AppendCodeBlocks. If SourceFileUrl is set, it is
        /// appended after every section.
        /// </summary>
        private string BuildDocumentationXml(string source, NoteTagData noteTag)
        {
            HtmlEditor tagEditor = DocumentService.GetTagEditor();
            // Both the editor and its HTML control are checked because the next step calls
            // GetHtmlControl again and reads its document.
            if (tagEditor == null || tagEditor.GetHtmlControl() == null)
                return string.Empty;

            mshtml.HTMLDocument htmlDocument = tagEditor.GetHtmlControl().HtmlDocument;
            if (htmlDocument != null)
            {
                UnhandledExceptionManager.LogHandler("GetUpdatedXML htmlDocument != null");

                StringBuilder sb = new StringBuilder();
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                bool keepSingleLine = KeepSingleLineCheckBox.Checked;
                // The up-down control's Value is a decimal, so it is converted to the int
                // character limit passed with every AppendWrappedText call.
                int singleLineChars = Convert.ToInt32(SingleLineCharsUpDown.Value);
                // The summary is written even when its text is empty, unlike returns, value and
                // remarks, which are skipped when empty.
                StringBuilder text = new StringBuilder(ApplyRegexRules(GetElementText(htmlDocument, "div_summary")) ?? string.Empty);
                AppendCodeBlocks(htmlDocument, "div_summary", source, noteTag, text);
                AppendWrappedText("<summary>", "</summary>", sb, text.ToString(), keepSingleLine, singleLineChars);
                sb.Append(Environment.NewLine);
                text.Clear();
                // In each pair, Item1 is the description text and Item2 becomes the name
                // attribute. A type parameter with an empty description still produces an element
                // with the empty text.
                List<System.Tuple<string, string>> typeParams = GetNamedDivPairs(htmlDocument, "div", "div_typeparam", "typeparamname");
                if (typeParams != null && typeParams.Count > 0)
                {

                    foreach (System.Tuple<string, string> typeParam in typeParams)
                    {
                        if (!string.IsNullOrEmpty(typeParam.Item1))
                        {
                            text.Append(ApplyRegexRules(typeParam.Item1));
                        }

                        AppendWrappedText(string.Concat("<typeparam name=\"", typeParam.Item2, "\">"),"</typeparam>", sb, text.ToString(), keepSingleLine, singleLineChars);
                        sb.Append(Environment.NewLine);
                        text.Clear();
                    }
                }

                List<System.Tuple<string, string>> parameters = GetNamedDivPairs(htmlDocument, "div", "div_param", "paramname");
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (System.Tuple<string, string> parameter in parameters)
                    {
                        if (!string.IsNullOrEmpty(parameter.Item1))
                        {
                            text.Append(ApplyRegexRules(parameter.Item1));
                        }

                        // Clearing before or after the newline makes no difference here, because
                        // sb and text are separate builders.
                        AppendWrappedText(string.Concat("<param name=\"", parameter.Item2, "\">"),"</param>", sb, text.ToString(), keepSingleLine, singleLineChars);
                        text.Clear();
                        sb.Append(Environment.NewLine);
                    }
                }

                text.Append(ApplyRegexRules(GetElementText(htmlDocument, "div_returns")) ?? string.Empty);
                if (text.Length > 0)
                {
                    AppendCodeBlocks(htmlDocument, "div_returns", source, noteTag, text);
                    AppendWrappedText("<returns>","</returns>", sb, text.ToString(), keepSingleLine, singleLineChars);
                    sb.Append(Environment.NewLine);
                    text.Clear();
                }

                text.Append(ApplyRegexRules(GetElementText(htmlDocument, "div_value")) ?? string.Empty);
                if (text.Length > 0)
                {
                    AppendCodeBlocks(htmlDocument, "div_value", source, noteTag, text);
                    AppendWrappedText("<value>","</value>", sb, text.ToString(), keepSingleLine, singleLineChars);
                    sb.Append(Environment.NewLine);
                    text.Clear();
                }

                // Descriptions and references are matched by index, and nothing is written unless
                // both lists have the same count. For example, two descriptions with one reference
                // produce no permission elements at all.
                List<string> permissionRefs = GetNamedDivValues(htmlDocument, "div", "div_permission_ref");
                List<string> permissions = GetNamedDivValues(htmlDocument, "div", "div_permission");
                if (permissions != null && permissions.Count > 0 && permissionRefs != null && permissions.Count == permissionRefs.Count)
                {
                    for (int index = 0; index < permissions.Count; index++)
                    {
                        string description = permissions[index];
                        string referenceName = permissionRefs[index];
                        // A null description becomes empty text, and a null reference becomes an
                        // empty cref attribute.
                        text.Append(ApplyRegexRules(description) ?? string.Empty);
                        AppendWrappedText(string.Concat("<permission cref=\"", referenceName ?? string.Empty, "\">"),"</permission>", sb, text.ToString(), keepSingleLine, singleLineChars);
                        text.Clear();
                        sb.Append(Environment.NewLine);
                    }
                }

                List<string> exceptionRefs = GetNamedDivValues(htmlDocument, "div", "div_exception_ref");
                List<string> exceptions = GetNamedDivValues(htmlDocument, "div", "div_exception");
                // Exceptions follow the same index-matching rule as permissions. If the counts
                // differ, the whole list is dropped.
                if (exceptions != null && exceptions.Count > 0 && exceptionRefs != null && exceptions.Count == exceptionRefs.Count)
                {
                    for (int index = 0; index < exceptions.Count; index++)
                    {
                        string description = exceptions[index];
                        string referenceName = exceptionRefs[index];
                        text.Append(ApplyRegexRules(description) ?? string.Empty);
                        AppendWrappedText(string.Concat("<exception cref=\"", referenceName ?? string.Empty, "\">"),"</exception>", sb, text.ToString(), keepSingleLine, singleLineChars);
                        text.Clear();
                        sb.Append(Environment.NewLine);
                    }
                }

                text.Append(ApplyRegexRules(GetElementText(htmlDocument, "div_remarks")) ?? string.Empty);
                if (text.Length > 0)
                {
                    // For returns, value and remarks, code blocks are added only after the text is
                    // known to be non-empty, so code blocks alone never produce these elements.
                    AppendCodeBlocks(htmlDocument, "div_remarks", source, noteTag, text);
                    AppendWrappedText("<remarks>","</remarks>", sb, text.ToString(), keepSingleLine, singleLineChars);
                    sb.Append(Environment.NewLine);
                    text.Clear();
                }

                text.Append(ApplyRegexRules(GetElementText(htmlDocument, "div_example")) ?? string.Empty);
                // Example is different: code blocks are appended before the length check, so an
                // example that holds only code blocks is still written.
                AppendCodeBlocks(htmlDocument, "div_example", source, noteTag, text);
                if (text.Length > 0)
                {
                    AppendWrappedText("<example>","</example>", sb, text.ToString(), keepSingleLine, singleLineChars);
                    sb.Append(Environment.NewLine);
                    text.Clear();
                }

                if (!string.IsNullOrEmpty(SourceFileUrl))
                {
                    // The URL is appended as it stands, after the last section's newline, with no
                    // tag or newline of its own.
                    sb.Append(SourceFileUrl);
                }

                return sb.ToString();
            }
            // Reached when the HTML control exists but has no document.
            return string.Empty;
        }
    }
}
