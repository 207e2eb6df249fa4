/*
 * Fills rule templates from the values entered in the NewRuleWizard dialog. It either rewrites a
 * template file's text into a temporary file or adds the same placeholders to a replacement
 * dictionary. Both paths build values through shared helpers that read ProjLanguage, so that field
 * must be set before they run. It chooses C# or Visual Basic syntax for correction methods, switch
 * cases, quote escaping and the flag-combining operator. Repeated blocks are numbered from zero,
 * one per correction pattern, and each block's [#] marker becomes its index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EnvDTE;
using System.Runtime.InteropServices;
using System.IO;
using Analysis;

namespace TalreLio.CodeItRight
{
    public partial class RuleClassWizard
    {
        /// <summary>
        /// Returns the project's DefaultNamespace property, or the project name when that property
        /// is missing or empty.
        /// </summary>
        private string GetDefaultNamespace(Project proj)
        {
            string defaultNamespace = string.Empty;
            //A try/catch block is needed because 
            //the project could be the CIR solution 
            //which doesn't have the DefaultNamespace property
            try
            {
                defaultNamespace = proj.Properties.Item(DEFAULT_NAMESPACE_PROPERTY).Value.ToString();
            }
            catch { }

            if (defaultNamespace.Length == 0)
            {
                defaultNamespace = proj.Name;
            }

            return defaultNamespace;
        }

        /// <summary>
        /// Reads the template, expands the repeated correction blocks, substitutes every
        /// placeholder and returns the path of a new temporary file holding the result; the caller
        /// owns that file and deletes it.
        /// </summary>
        private string CreateRuleClassFile(
            string templatePath,
            string defNamespace,
            NewRuleWizard frm)
        {
            string templateContent = string.Empty;
            using (StreamReader reader = File.OpenText(templatePath))
            {
                templateContent = reader.ReadToEnd();
                reader.Close();
            }
            
            int correctionsCount = 0;
            if (frm.Patterns() != null)
                correctionsCount = frm.Patterns().Count;

            StringBuilder sbContent = new StringBuilder(templateContent);

            // Block expansion runs first, so any placeholder inside a block is copied once per
            // correction and then filled by the replacements below.
            ReplaceContent(sbContent, 
                "<AUTO_CORRECTION_METHOD>",
                "</AUTO_CORRECTION_METHOD>",
                correctionsCount);

            ReplaceContent(sbContent,
                "<CORRECT>",
                "</CORRECT>",
                correctionsCount);

            sbContent = sbContent.Replace(SAFE_NAMESPACE_NAME, defNamespace);
            sbContent = sbContent.Replace(SAFE_CLASS_NAME, frm.RuleName());
            sbContent = sbContent.Replace(SAFE_NAME, frm.DisplayName());
            // Each generated rule gets a fresh GUID as its id.
            sbContent = sbContent.Replace(SAFE_ID, Guid.NewGuid().ToString());
            // The description goes into a string literal: line breaks become the two-character
            // escapes \r\n and quotes are escaped per language, e.g. Say "hi" becomes Say \"hi\"
            // in C# and Say ""hi"" in Visual Basic.
            sbContent = sbContent.Replace(
                SAFE_TITLE,
                frm.Description().Replace(Environment.NewLine, "\\r\\n").Replace("\"", QuoteCharacter()));
            // Produces a qualified enum member such as SeverityLevel.X, where X is the name of the
            // selected severity.
            sbContent = sbContent.Replace(
                SAFE_SEVERITY,
                "SeverityLevel." + Enum.GetName(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), frm.Severity()));
            sbContent = sbContent.Replace(
                SAFE_SCOPES,
                EnumToDelimitedString(frm.Scopes(), "RuleScopes."));
            sbContent = sbContent.Replace(SAFE_CATEGORY, frm.Category());
            sbContent = sbContent.Replace(SAFE_AUTHOR, frm.AuthorName());
            sbContent = sbContent.Replace(SAFE_EMAIL, frm.SupportEmail());
            sbContent = sbContent.Replace(SAFE_URL, frm.HelpLink());
            sbContent = sbContent.Replace(
                SAFE_AVAILABLE_TARGETS,
                EnumToDelimitedString(frm.Targets(), "RuleTargets."));
            // The violation description placeholder is always emptied.
            sbContent = sbContent.Replace(
                SAFE_VIOLATION_DESCRIPTION,
                string.Empty);
            sbContent = sbContent.Replace(
                AUTO_CORRECTION_OPTIONS,
                GetAutoCorrectionOptionsString(frm.Patterns()));

            // GetTempFileName creates an empty file with a unique name; CreateText then overwrites
            // it.
            string tempFilePath = Path.GetTempFileName();

            using (StreamWriter output = File.CreateText(tempFilePath))
            {
                output.WriteLine(sbContent.ToString());
                output.Flush();
                output.Close();
            }

            return tempFilePath;
        }

        /// <summary>
        /// Dictionary.Add throws on a key already present, so this may run only once per
        /// dictionary; the namespace comes from $rootnamespace$ for item templates or else from
        /// $safeprojectname$, and one of the two keys must exist.
        /// </summary>
        private void AddReplacements(Dictionary<string, string> replacements, NewRuleWizard frm, int correctionsCount)
        {
            // Unlike CreateRuleClassFile, this path receives the correction methods and switch
            // cases as whole generated snippets for two placeholders, not as expanded tag blocks.
            replacements.Add(AUTO_CORRECTION_METHOD, BuildCorrectMethodDeclarations_Snippet(correctionsCount));
            replacements.Add(CORRECTION_METHOD, BuildCorrectMethodCalls_Snippet(correctionsCount));
            replacements.Add(
                SAFE_NAMESPACE_NAME,
                replacements.ContainsKey("$rootnamespace$")
                    ? replacements["$rootnamespace$"]
                    : replacements["$safeprojectname$"]);
            replacements.Add(SAFE_CLASS_NAME, frm.RuleName());
            replacements.Add(SAFE_NAME, frm.DisplayName());
            replacements.Add(SAFE_ID, Guid.NewGuid().ToString());
            replacements.Add(
                SAFE_TITLE,
                frm.Description().Replace(Environment.NewLine, "\\r\\n").Replace("\"", QuoteCharacter()));
            replacements.Add(
                SAFE_SEVERITY,
                "SeverityLevel." + Enum.GetName(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel), frm.Severity()));
            replacements.Add(SAFE_SCOPES, EnumToDelimitedString(frm.Scopes(), "RuleScopes."));
            replacements.Add(SAFE_CATEGORY, frm.Category());
            replacements.Add(SAFE_AUTHOR, frm.AuthorName());
            replacements.Add(SAFE_EMAIL, frm.SupportEmail());
            replacements.Add(SAFE_URL, frm.HelpLink());
            replacements.Add(SAFE_AVAILABLE_TARGETS, EnumToDelimitedString(frm.Targets(), "RuleTargets."));
            replacements.Add(SAFE_VIOLATION_DESCRIPTION, string.Empty);
            replacements.Add(AUTO_CORRECTION_OPTIONS, GetAutoCorrectionOptionsString(frm.Patterns()));
        }

        /// <summary>
        /// Builds howMany method stubs, Correct_0 through Correct_(howMany-1), in the current
        /// language; zero, or a language other than C# or Visual Basic, yields an empty string.
        /// </summary>
        private string BuildCorrectMethodDeclarations_Snippet(int howMany)
        {
            StringBuilder sb = new StringBuilder(); ;
            string correctMethod = string.Empty;

            if (ProjLanguage == TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CSharp)
            {
                correctMethod = Environment.NewLine
                    + "private bool Correct_[#](IElementInfo member)" + Environment.NewLine
                    + "{" + Environment.NewLine
                    + "\t//TODO: Place correction code for option #[#] here" + Environment.NewLine
                    + "\treturn true;" + Environment.NewLine
                    + "}" + Environment.NewLine;
            }
            else if (ProjLanguage == TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic)
            {
                correctMethod = Environment.NewLine
                    + "Private Function Correct_[#](ByVal codeElement as ICodeElementInfo) As Boolean" + Environment.NewLine + Environment.NewLine
                    + "'TODO: Place correction code for option #[#] here" + Environment.NewLine + Environment.NewLine
                    + "Return true" + Environment.NewLine + Environment.NewLine
                    + "End Function" + Environment.NewLine;
            }


            if (correctMethod != null)
            {
                if (correctMethod.Length > 0)
                {
                    for (int i = 0; i < howMany; i++)
                    {

                        string c = correctMethod.Replace("[#]", i.ToString());
                        sb.Append(c);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the switch cases that send option index i to Correct_i, e.g. howMany 2 gives case
        /// 0 and case 1, calling Correct_0 and Correct_1.
        /// </summary>
        private string BuildCorrectMethodCalls_Snippet(int howMany)
        {
            StringBuilder sb = new StringBuilder();
            string callSnippet = string.Empty;

            if (ProjLanguage == TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CSharp)
            {
                callSnippet = Environment.NewLine
                    + "case [#]:  " + Environment.NewLine
                    + "        return Correct_[#](Element);" + Environment.NewLine;
            }
            else if (ProjLanguage == TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic)
            {
                callSnippet = Environment.NewLine
                    + "Case [#]" + Environment.NewLine
                    + "    Return Correct_[#](Element)" + Environment.NewLine;
            }


            if (callSnippet != null)
            {
                if (callSnippet.Length > 0)
                {
                    for (int i = 0; i < howMany; i++)
                    {

                        string c = callSnippet.Replace("[#]", i.ToString());
                        sb.Append(c);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Bitwise-or operator used to combine flag values in the generated code.
        /// </summary>
        private string GetOrOperator()
        {
            if (ProjLanguage == TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic)
            {
                return " or ";
            }
            return " | ";
        }

        /// <summary>
        /// Escape for a double quote inside a string literal: doubled in Visual Basic,
        /// backslash-escaped in C#.
        /// </summary>
        private string QuoteCharacter()
        {
            if (ProjLanguage == TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic)
            {
                return "\"\"";
            }
            return "\\\"";
        }

        /// <summary>
        /// Turns a flags value into source text: for a value printing as "A, B" with prefix
        /// RuleScopes., spaces are removed, the names are split at commas and joined as
        /// RuleScopes.A | RuleScopes.B, with or in Visual Basic; a single flag gives just
        /// RuleScopes.A.
        /// </summary>
        private string EnumToDelimitedString(Enum value, string prefix)
        {
            string result = value.ToString();
            result = result.Replace(" ", string.Empty);
            string[] parts = result.Split(new char[] { ',' });
            result = string.Join(GetOrOperator() + prefix, parts);
            result = prefix + result;
            return result;
        }

        /// <summary>
        /// Renders the patterns as a comma-separated list of quoted strings, e.g. Fix one and Fix
        /// two give "Fix one", "Fix two"; a null collection gives an empty string.
        /// </summary>
        private string GetAutoCorrectionOptionsString(System.Collections.Specialized.StringCollection StringCollection)
        {
            if (StringCollection != null)
            {
                int counter = StringCollection.Count;
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < counter; i++)
                {
                    //Add a comma delimiter before every element but the first.
                    if (i > 0)
                    {
                        sb.Append(", ");
                    }
                    //Open double quote, write string, close double quote
                    sb.AppendFormat("\"{0}\"", StringCollection[i]);
                }
                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Replaces the first beginTag…endTag block in input with counter copies of its inner text,
        /// each with [#] set to its index, e.g. &lt;CORRECT&gt;x[#]&lt;/CORRECT&gt; with counter 2
        /// gives x0x1; counter 0 deletes the block.
        /// </summary>
        private void ReplaceContent(StringBuilder input, string beginTag, string endTag, int counter)
        {
            string source = input.ToString();
            int beginIndex = source.IndexOf(beginTag);
            int endIndex = source.IndexOf(endTag);
            // Nothing changes unless both tags are found at an index above zero.
            if (beginIndex > 0 && endIndex > 0)
            {
                string content = source.Substring(beginIndex, (endIndex - beginIndex) + endTag.Length);
                if (content != null)
                {
                    if (content.Length > 0)
                    {
                        content = content.Replace(beginTag, string.Empty);
                        content = content.Replace(endTag, string.Empty);
                        int beginContent = beginIndex;
                        // Remove edits input in place and returns it, so the insertions below
                        // reach the caller's builder.
                        StringBuilder builder = input.Remove(beginIndex, (endIndex - beginIndex) + endTag.Length);
                        for (int i = 0; i < counter; i++)
                        {
                            string c = content.Replace("[#]", i.ToString());
                            builder.Insert(beginContent, c);
                            // Each copy is inserted after the previous one, which keeps the copies
                            // in index order.
                            beginContent = beginContent + c.Length;
                        }
                    }
                }
            }
        }
    }
}
