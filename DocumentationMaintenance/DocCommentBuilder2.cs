/*
 * Builds a documentation comment string for a code element from a rule's T4Template. There are
 * four overloads, taking file, namespace, type or member rule arguments. Each overload loads a
 * Hashtable session with the element, the rule and its arguments, and passes it to
 * TalreLio.GhostDoc.T4.Context.Initialize. Only after that does it call
 * SpellChecker.GetInstance().CheckText on the template, so the two calls must stay in that order.
 * The namespace, type and member overloads strip "///" markers through Unindent, then wrap the
 * text in <doc>…</doc> or trim its trailing newlines, depending on the code language; Javascript
 * output also has &amp;, &lt; and &gt; unescaped.
 */
#pragma warning disable 1591

namespace DocumentationMaintenance
{
    using System;

    /// <summary>
    /// Stateless helper; all state lives in the per-call session Hashtable handed to
    /// Context.Initialize.
    /// </summary>
    internal static class DocCommentBuilder2
    {
        /// <summary>
        /// File-rule variant: takes the assembly details straight from the arguments, initializes
        /// the context with a null project context, adds no &lt;doc&gt; wrapper and does not run
        /// Unindent.
        /// </summary>
        public static string BuildDocComment(TalreLio.GhostDoc.FileRule rule, TalreLio.GhostDoc.FileRuleArgs arguments, object codeElement)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Collections.Hashtable session = new System.Collections.Hashtable();
            // Hashtable.Add throws ArgumentException on a duplicate key, so each key here must be
            // added once.
            session.Add("AssemblyName", arguments.AssemblyName);
            session.Add("AssemblyVersion", arguments.AssemblyVersion);
            session.Add("AssemblyCopyright", arguments.AssemblyCopyright);
            session.Add("AssemblyCompany", arguments.AssemblyCompany);
            session.Add("DestinationFilePath", arguments.FileName);
            session.Add("CodeElement", codeElement);
            session.Add("Rule", rule);
            session.Add("Arguments", arguments);
            // Must run before CheckText so that the template sees this session and the argument's
            // code language.
            TalreLio.GhostDoc.T4.Context.Initialize(null, session, arguments.CodeLanguage);
            string text = SpellChecker.GetInstance().CheckText(rule.T4Template);
            // A null, empty or whitespace-only result yields string.Empty rather than a blank
            // comment.
            if (text == null || text.Trim().Length == 0)
            {
                return string.Empty;
            }
            builder.Append(text);
            if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Basic)
            {
                // Strips trailing Environment.NewLine sequences while the builder is longer than
                // two characters. With "\r\n" as the newline, "x\r\n\r\n" (5 chars) becomes
                // "x\r\n" (3) and then "x" (1).
                while (builder.Length > 2 && builder.ToString().EndsWith(Environment.NewLine))
                {
                    builder.Length = builder.Length - Environment.NewLine.Length;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Namespace-rule variant: every language except Basic, Javascript included, gets the
        /// &lt;doc&gt; wrapper.
        /// </summary>
        public static string BuildDocComment(ProjectFileContext context, TalreLio.GhostDoc.NamespaceRule rule, TalreLio.LorvoLor.NamespaceRuleArgs arguments, object codeElement)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (arguments.CodeLanguage != TalreLio.GhostDoc.CodeLanguage.Basic)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }
            // Starts from a copy of the context's file properties; if they already hold
            // "CodeElement", "Rule" or "Arguments", the Add calls below throw.
            System.Collections.Hashtable session = new System.Collections.Hashtable(context.GetFileProperties());
            session.Add("CodeElement", codeElement);
            session.Add("Rule", rule);
            session.Add("Arguments", arguments);
            TalreLio.GhostDoc.T4.Context.Initialize(context, session, arguments.CodeLanguage);
            string text = SpellChecker.GetInstance().CheckText(rule.T4Template);
            // Returning here discards any "<doc>" already in the builder, so blank output carries
            // no wrapper.
            if (text == null || text.Trim().Length == 0)
            {
                return string.Empty;
            }
            // Drops the "/// " in front of tags first; Unindent then removes any remaining
            // standalone "///" runs.
            text = text.Replace("/// <", "<");
            text = Unindent(text);
            builder.Append(text);
            if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Basic)
            {
                while (builder.Length > 2 && builder.ToString().EndsWith(Environment.NewLine))
                {
                    builder.Length = builder.Length - Environment.NewLine.Length;
                }
            }
            else
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }
            // &amp; is replaced first, so "&amp;lt;" ends up as "<" after the next replacement.
            if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Javascript)
            {
                builder.Replace("&amp;", "&");
                builder.Replace("&lt;", "<");
                builder.Replace("&gt;", ">");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Type-rule variant: only languages other than Basic and Javascript get the &lt;doc&gt;
        /// wrapper, and Javascript text has its lines prefixed with " * ".
        /// </summary>
        public static string BuildDocComment<TArgs>(ProjectFileContext context, TalreLio.GhostDoc.TypeRule<TArgs> rule, TArgs arguments, object codeElement) where TArgs : TalreLio.LorvoLor.TypeRuleArgs
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (arguments.CodeLanguage != TalreLio.GhostDoc.CodeLanguage.Basic)
            {
                if (arguments.CodeLanguage != TalreLio.GhostDoc.CodeLanguage.Javascript)
                {
                    builder.Append("<doc>");
                    builder.Append(Environment.NewLine);
                }
            }
            System.Collections.Hashtable session = new System.Collections.Hashtable(context.GetFileProperties());
            session.Add("CodeElement", codeElement);
            session.Add("Rule", rule);
            session.Add("Arguments", arguments);
            TalreLio.GhostDoc.T4.Context.Initialize(context, session, arguments.CodeLanguage);
            string text = SpellChecker.GetInstance().CheckText(rule.T4Template);
            if (text == null || text.Trim().Length == 0)
            {
                return string.Empty;
            }
            text = text.Replace("/// <", "<");
            text = Unindent(text);
            if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Javascript)
            {
                if ((text != null))
                {
                    if (text.Length > 0)
                    {
                        // CRLF is listed first, so it counts as a single break. Lone "\n" or "\r"
                        // also split, and empty entries are kept so that blank lines keep their
                        // place.
                        string[] lines = text.Split(new string[] {Environment.NewLine, "\n", "\r"}, System.StringSplitOptions.None);
                        if ((lines != null))
                        {
                            for (int index = 0; (index < lines.Length); index = (index + 1))
                            {
                                string line = lines[index].Trim();
                                if ((string.IsNullOrEmpty(line) || (!string.IsNullOrEmpty(line) && line.Length > 1 && !line.StartsWith("/*") && !line.StartsWith("*"))))
                                {
                                    // The last line is never prefixed, whatever it holds.
                                    if ((index < (lines.Length - 1)))
                                    {
                                        // The prefix goes onto the untrimmed line, so its original
                                        // indentation follows the " * ".
                                        lines[index] = string.Concat(" * ", lines[index]);
                                    }
                                }
                                else if (string.Equals(line, "*/"))
                                {
                                    break;
                                }
                            }
                            // Rejoining with Environment.NewLine turns any "\n" or "\r" breaks
                            // into the platform newline.
                            text = string.Join(Environment.NewLine, lines);
                        }
                    }
                }
            }
            builder.Append(text);
            // Basic and Javascript output is trimmed of trailing newlines, as at the top of the
            // file, and gets no </doc>.
            if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Basic || arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Javascript)
            {
                while (builder.Length > 2 && builder.ToString().EndsWith(Environment.NewLine))
                {
                    builder.Length = builder.Length - Environment.NewLine.Length;
                }
            }
            else
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }
            if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Javascript)
            {
                builder.Replace("&amp;", "&");
                builder.Replace("&lt;", "<");
                builder.Replace("&gt;", ">");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Member-rule variant: only CSharp gets the &lt;doc&gt; wrapper; every other language is
        /// trimmed instead.
        /// </summary>
        public static string BuildDocComment(ProjectFileContext context, TalreLio.GhostDoc.Rule rule, TalreLio.GhostDoc.MemberRuleArgs arguments, object codeElement)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.CSharp)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }
            System.Collections.Hashtable session = new System.Collections.Hashtable(context.GetFileProperties());
            session.Add("CodeElement", codeElement);
            session.Add("Rule", rule);
            session.Add("Arguments", arguments);
            TalreLio.GhostDoc.T4.Context.Initialize(context, session, arguments.CodeLanguage);
            string text = SpellChecker.GetInstance().CheckText(rule.T4Template);
            if (text == null || text.Trim().Length == 0)
            {
                return string.Empty;
            }
            text = text.Replace("/// <", "<");
            text = Unindent(text);
            if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Basic)
            {
                if ((text != null))
                {
                    if (text.Length > 0)
                    {
                        // Splits only on Environment.NewLine, and RemoveEmptyEntries drops blank
                        // lines, so "a\r\n\r\nb" becomes "a\r\nb". Lines holding only spaces
                        // survive.
                        string[] lines = text.Split(new string[] {Environment.NewLine}, System.StringSplitOptions.RemoveEmptyEntries);
                        if ((lines != null))
                        {
                            text = string.Join(Environment.NewLine, lines);
                        }
                    }
                }
            }
            else if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Javascript)
            {
                if ((text != null))
                {
                    if (text.Length > 0)
                    {
                        // Same Javascript line-prefixing pass as in the type-rule overload.
                        string[] lines = text.Split(new string[] {Environment.NewLine, "\n", "\r"}, System.StringSplitOptions.None);
                        if ((lines != null))
                        {
                            for (int index = 0; (index < lines.Length); index = (index + 1))
                            {
                                string line = lines[index].Trim();
                                if ((string.IsNullOrEmpty(line) || (!string.IsNullOrEmpty(line) && line.Length > 1 && !line.StartsWith("/*") && !line.StartsWith("*"))))
                                {
                                    if ((index < (lines.Length - 1)))
                                    {
                                        lines[index] = string.Concat(" * ", lines[index]);
                                    }
                                }
                                else if (string.Equals(line, "*/"))
                                {
                                    break;
                                }
                            }
                            text = string.Join(Environment.NewLine, lines);
                        }
                    }
                }
            }
            builder.Append(text);
            // This tests for anything other than CSharp, so Basic, Javascript and any other
            // language lose their trailing newlines.
            if (arguments.CodeLanguage != TalreLio.GhostDoc.CodeLanguage.CSharp)
            {
                while (builder.Length > 2 && builder.ToString().EndsWith(Environment.NewLine))
                {
                    builder.Length = builder.Length - Environment.NewLine.Length;
                }
            }
            else
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }
            if (arguments.CodeLanguage == TalreLio.GhostDoc.CodeLanguage.Javascript)
            {
                builder.Replace("&amp;", "&");
                builder.Replace("&lt;", "<");
                builder.Replace("&gt;", ">");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Removes every run of exactly three slashes, leaving the text around it, including any
        /// following space, in place.
        /// </summary>
        private static string Unindent(string comment)
        {
            // Holds the start index of each three-slash run, in ascending order.
            System.Collections.ObjectModel.Collection<int> validLines = new System.Collections.ObjectModel.Collection<int>();
            int slashCount = 0;
            int length, count;
            {
                length = comment.Length;
                int position = 0;
                for (; position < length; position++)
                {
                    // slashCount counts consecutive slashes and drops to 0 at any other character.
                    if (comment[position] == '/')
                    {
                        slashCount++;
                    }
                    else
                    {
                        slashCount = 0;
                    }
                    if (slashCount == 3)
                    {
                        // A run is taken only when the third slash is the last character or is
                        // followed by a non-slash. In "////", the count reaches 3 with a slash
                        // still ahead, so nothing is recorded and the count restarts.
                        if (position == length - 1 || position < length - 1 && comment[position + 1] != '/')
                        {
                            if (position >= 3)
                            {
                                // After such a restart, "//////" reaches a count of 3 again at its
                                // sixth slash, but the slash three places back shows the run is
                                // longer. Runs of four or more slashes are therefore never
                                // removed.
                                if (comment[position - 3] == '/')
                                {
                                    continue;
                                }
                            }
                            // Record position - 2, the index of the first of the three slashes.
                            validLines.Add(position - 2);
                        }
                        slashCount = 0;
                    }
                }
            }
            count = validLines.Count;
            if (count > 0)
            {
                // Removal goes from last to first so that the recorded indices still point at
                // their runs. For "/// a\n/// b", index 6 is cut before 0, giving " a\n b".
                for (int index = count - 1; index >= 0; index--)
                {
                    int start = validLines[index];
                    comment = string.Concat(comment.Substring(0, start), comment.Substring(start + 3));
                }
            }
            return comment;
        }
    }
}
