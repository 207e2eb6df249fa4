using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Builds the documentation comments for the code elements.
    /// </summary>
    internal static class DocCommentBuilder
    {
        /// <summary>
        /// Generates the XML documentation for the namespace.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="NamespaceRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildNamespaceDoc(NamespaceRule rule, NamespaceRuleArgs e)
        {
            // The tags are appended in a fixed order: wrapper, summary, code-viewable text,
            // author, remarks, kept tags, closing wrapper. Moving a call changes where its tag
            // lands in the returned text.
            StringBuilder builder = new StringBuilder();

            // Every language except C# gets a <doc> root, so the result is a single XML element.
            // C# gets a bare run of tags. The closing </doc> below uses the same test, so the two
            // conditions must change together.
            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }

            // Summary is the only tag here that passes appendIfEmpty true. An empty summary still
            // yields an open and close tag around a blank line, while an empty author or remarks
            // adds nothing at all.
            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // Code-viewable text is added only when the element inherits no documentation and the
            // option string is not empty. Rule.GetText gets the rule, the args and that string,
            // and its result is appended as it is, without a tag around it.
            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            // Author and remarks are written only when the rule returns non-empty text. For a
            // language other than C#, AppendRegularizedContent adds the line break before each tag
            // itself.
            AppendRegularizedContent(
                "author",
                builder,
                rule.GetAuthorTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            // These are the tags the rule hands back as not generated. They are appended after
            // every generated tag, and an empty string adds neither text nor a line break.
            string documentation = rule.GetNonGeneratedTags(e);

            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            // This closes the <doc> element opened at the top under the same language test.
            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the type.
        /// </summary>
        /// <typeparam name="TArgs">The type of the args.</typeparam>
        /// <param name="file">The code file.</param>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="TypeRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildTypeDoc<TArgs>(IProjectFile file, TypeRule<TArgs> rule, TArgs e)
            where TArgs : TypeRuleArgs
        {
            StringBuilder builder = new StringBuilder();

            if (e.CodeLanguage != CodeLanguage.CSharp && e.CodeLanguage != CodeLanguage.Javascript)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }
            if (e.CodeLanguage == CodeLanguage.Javascript)
            {
                builder.Append("/**");
                builder.Append(Environment.NewLine);
            }

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // Type parameters are read by index, so rule.GetTypeParamTagText(e, i) must answer for
            // the same position as e.TypeParameters[i]. In C#, a "T" with text "The item type."
            // gives a line break then <typeparam name="T">The item type.</typeparam>. In
            // JavaScript it gives " * @typeParam T The item type." followed by a line break.
            for (int i = 0; i < e.TypeParameters.Length; i++)
            {
                if (e.CodeLanguage != CodeLanguage.Javascript)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(
                        "<typeparam name=\"{0}\">".InvariantFormat(e.TypeParameters[i]));
                    builder.Append(rule.GetTypeParamTagText(e, i));
                    builder.Append("</typeparam>");
                }
                else
                {
                    builder.Append(
                        " * @typeParam {0} {1}".InvariantFormat(e.TypeParameters[i], rule.GetTypeParamTagText(e, i)));
                    builder.Append(Environment.NewLine);
                }
            }

            // The JavaScript block skips the code-viewable text, the seealso tags and the author.
            // Only the summary, typeParam lines, remarks and kept tags reach it.
            if (e.CodeLanguage != CodeLanguage.Javascript)
            {
                if (e.InheritedDocumentation == null)
                {
                    if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                    {
                        builder.Append(Environment.NewLine);
                        builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                    }
                }
            }

            if (e.CodeLanguage != CodeLanguage.Javascript)
            {
                // The file is needed here because AppendSeeAlso looks up base type names from the
                // file's full path.
                AppendSeeAlso(builder, file, e);
            }

            if (e.CodeLanguage != CodeLanguage.Javascript)
            {
                AppendRegularizedContent(
                    "author",
                    builder,
                    rule.GetAuthorTagText(e),
                    e.Configuration.Options,
                    e.CodeLanguage,
                    false);
            }
            // Remarks is written for every language. In JavaScript, AppendRegularizedContent
            // writes it as " * @remarks " plus the text instead of an XML element.
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);
            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);

                if (e.CodeLanguage == CodeLanguage.Javascript)
                {
                    builder.Append(Environment.NewLine);
                }
            }

            // For languages other than C# and JavaScript, this closes the <doc> wrapper.
            if (e.CodeLanguage != CodeLanguage.CSharp && e.CodeLanguage != CodeLanguage.Javascript)
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }
            else if (e.CodeLanguage == CodeLanguage.Javascript)
            {
                // Only the JavaScript shape returns through PartiallyUnencodeHtml. That step turns
                // &amp;, &lt; and &gt; back into characters and prefixes the content lines. The
                // other shapes return the builder text unchanged.
                builder.Append(" */");
                return PartiallyUnencodeHtml(builder);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the delegate.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="DelegateRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildDelegateDoc(DelegateRule rule, DelegateRuleArgs e)
        {
            // The delegate layout follows the method one: summary, type parameters, parameters,
            // returns, code-viewable text, author, remarks and kept tags. It has no exception tags
            // and no JavaScript branch.
            StringBuilder builder = new StringBuilder();

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // Type parameters are written as XML whatever the language is, because this builder
            // has no JavaScript branch.
            for (int i = 0; i < e.TypeParameters.Length; i++)
            {
                builder.Append(Environment.NewLine);
                builder.Append(
                    "<typeparam name=\"{0}\">".InvariantFormat(e.TypeParameters[i]));
                builder.Append(rule.GetTypeParamTagText(e, i));
                builder.Append("</typeparam>");
            }

            // Parameter names come from e.Parameters[i].Name.Name and their text from
            // rule.GetParamTagText(e, i). Both sides use the same index, so the two lists must
            // line up.
            for (int i = 0; i < e.Parameters.Count; ++i)
            {
                builder.Append(Environment.NewLine);
                builder.Append(
                    "<param name=\"{0}\">".InvariantFormat(e.Parameters[i].Name.Name));
                builder.Append(rule.GetParamTagText(e, i));
                builder.Append("</param>");
            }

            // The returns tag appears when the return type is not void, or when the existing
            // comment already has non-blank returns text. A hand-written returns on a void
            // delegate is therefore kept, while a void delegate with no such text gets no returns
            // tag.
            string returnsText = e.GetExistingTagText("returns");

            if (!e.ReturnTypeName.IsVoid || !String.IsNullOrWhiteSpace(returnsText))
            {
                builder.Append(Environment.NewLine);
                AppendRegularizedContent(
                    "returns",
                    builder,
                    rule.GetReturnsTagText(e),
                    e.Configuration.Options,
                    e.CodeLanguage,
                    true);
            }

            // Here too the code-viewable text is skipped when inherited documentation is present.
            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendRegularizedContent(
                "author",
                builder,
                rule.GetAuthorTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);
            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the indexer.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="IndexerRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildIndexerDoc(IndexerRule rule, IndexerRuleArgs e)
        {
            // The indexer layout is summary, value, parameters, returns, code-viewable text,
            // exceptions, author and remarks. It is the first XML builder so far that calls
            // AppendExceptions.
            StringBuilder builder = new StringBuilder();

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // A line break is always added after the summary, before the value tag is considered.
            builder.Append(Environment.NewLine);

            // The value text is trimmed when it has visible characters. It is written only when it
            // is non-null and non-empty, and appendIfEmpty false means it leaves nothing behind
            // otherwise.
            string value = rule.GetValueTagText(e);

            if (!value.IsEmptyOrWhiteSpace())
            {
                value = value.Trim();
            }

            if (value != null)
            {
                if (value.Length > 0)
                {
                    AppendRegularizedContent(
                        "value",
                        builder,
                        value,
                        e.Configuration.Options,
                        e.CodeLanguage,
                        false);
                }
            }

            // Each indexer parameter becomes a param element, with names and texts matched by
            // position.
            for (int i = 0; i < e.Parameters.Count; i++)
            {
                builder.Append(Environment.NewLine);
                builder.Append(
                    "<param name=\"{0}\">".InvariantFormat(e.Parameters[i].Name.Name));
                builder.Append(rule.GetParamTagText(e, i));
                builder.Append("</param>");
            }

            // The same rule as for delegates applies: a non-void type or existing non-blank
            // returns text produces the tag.
            string returns = e.GetExistingTagText("returns");

            if (!e.ReturnTypeName.IsVoid || !String.IsNullOrWhiteSpace(returns))
            {
                builder.Append(Environment.NewLine);
                AppendRegularizedContent(
                    "returns",
                    builder,
                    rule.GetReturnsTagText(e),
                    e.Configuration.Options,
                    e.CodeLanguage,
                    true);
            }

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            // Exceptions come after the code-viewable text and before the author. AppendExceptions
            // merges the generated exception list with the exception tags already present.
            AppendExceptions(builder, e);

            AppendRegularizedContent(
                "author",
                builder,
                rule.GetAuthorTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);
            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the property.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="PropertyRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildPropertyDoc(PropertyRule rule, PropertyRuleArgs e)
        {
            // The property layout is summary, value, code-viewable text, exceptions, author,
            // remarks and kept tags. It has no parameters or returns.
            StringBuilder builder = new StringBuilder();

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // As with indexers, a line break always separates the summary from the value tag.
            builder.Append(Environment.NewLine);

            // The test below calls Trim again, so a value made only of whitespace is never
            // written. For example, "  Gets the size. " becomes "Gets the size." and is written,
            // while "   " is skipped.
            string value = rule.GetValueTagText(e);

            if (!value.IsEmptyOrWhiteSpace())
            {
                value = value.Trim();
            }

            if (value != null)
            {
                if (value.Trim().Length > 0)
                {
                    AppendRegularizedContent("value", builder, value, e.Configuration.Options, e.CodeLanguage, false);
                }
            }

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            // Properties carry exception tags just as indexers and methods do.
            AppendExceptions(builder, e);

            AppendRegularizedContent(
                "author",
                builder,
                rule.GetAuthorTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);
            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the constructor.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="ConstructorRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildConstructorDoc(ConstructorRule rule, ConstructorRuleArgs e)
        {
            // The constructor layout is summary, parameters, code-viewable text, exceptions,
            // author, remarks and kept tags. It has no type parameters or returns tag.
            StringBuilder builder = new StringBuilder();

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // One param element is written per constructor parameter, in declaration order.
            for (int i = 0; i < e.Parameters.Count; i++)
            {
                builder.Append(Environment.NewLine);
                builder.Append(
                    "<param name=\"{0}\">".InvariantFormat(e.Parameters[i].Name.Name));
                builder.Append(rule.GetParamTagText(e, i));
                builder.Append("</param>");
            }

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            // Exceptions are merged here in the same way as for members.
            AppendExceptions(builder, e);

            AppendRegularizedContent(
                "author",
                builder,
                rule.GetAuthorTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);
            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for a method.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="MethodRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildMethodDoc(MethodRule rule, MethodRuleArgs e)
        {
            // The method layout is the fullest XML one. It has type parameters, parameters,
            // returns, exceptions and an optional <inheritdoc />, on top of the tags shared by
            // every builder.
            StringBuilder builder = new StringBuilder();

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // Generic method type parameters are written before the ordinary parameters, each one
            // on its own line.
            for (int i = 0; i < e.TypeParameters.Length; i++)
            {
                builder.Append(Environment.NewLine);
                builder.Append(
                    "<typeparam name=\"{0}\">".InvariantFormat(e.TypeParameters[i]));
                builder.Append(rule.GetTypeParamTagText(e, i));
                builder.Append("</typeparam>");
            }

            for (int i = 0; i < e.Parameters.Count; i++)
            {
                builder.Append(Environment.NewLine);
                builder.Append(
                    "<param name=\"{0}\">".InvariantFormat(e.Parameters[i].Name.Name));
                builder.Append(rule.GetParamTagText(e, i));
                builder.Append("</param>");
            }

            // The returns tag rule is the same as for delegates: a non-void return type, or
            // returns text already present, produces it.
            string returns = e.GetExistingTagText("returns");

            if (!e.ReturnTypeName.IsVoid || !String.IsNullOrWhiteSpace(returns))
            {
                builder.Append(Environment.NewLine);
                AppendRegularizedContent(
                    "returns",
                    builder,
                    rule.GetReturnsTagText(e),
                    e.Configuration.Options,
                    e.CodeLanguage,
                    true);
            }

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendExceptions(builder, e);

            // use inheritdoc?
            string accessors = rule.GetInheritdocTagText(e);

            // Only whether the rule's text is non-empty matters. The text itself is never written;
            // a literal "<inheritdoc />" is appended instead. A null or empty result adds nothing.
            if (accessors != null)
            {
                if (accessors.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append("<inheritdoc />");
                }
            }

            AppendRegularizedContent(
                "author",
                builder,
                rule.GetAuthorTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);
            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the field.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="FieldRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildFieldDoc(FieldRule rule, FieldRuleArgs e)
        {
            // Fields get the shortest XML layout: summary, code-viewable text, author, remarks and
            // kept tags. They have no parameters, returns or exceptions.
            StringBuilder builder = new StringBuilder();

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendRegularizedContent(
                "author",
                builder,
                rule.GetAuthorTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);
            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the event.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="EventRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildEventDoc(EventRule rule, EventRuleArgs e)
        {
            // The event layout is like the constructor one. Its parameter list may be null, which
            // the check below allows for.
            StringBuilder builder = new StringBuilder();

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append("<doc>");
                builder.Append(Environment.NewLine);
            }

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // When Parameters is null, no param tags are written and the builder goes on to the
            // code-viewable text.
            if (e.Parameters != null)
            {
                for (int i = 0; i < e.Parameters.Count; i++)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append("<param name=\"{0}\">".InvariantFormat(e.Parameters[i].Name.Name));
                    builder.Append(rule.GetParamTagText(e, i));
                    builder.Append("</param>");
                }
            }

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            // Events also get the exception merge.
            AppendExceptions(builder, e);

            AppendRegularizedContent(
                "author",
                builder,
                rule.GetAuthorTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);
            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            if (e.CodeLanguage != CodeLanguage.CSharp)
            {
                builder.Append(Environment.NewLine);
                builder.Append("</doc>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the function.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="MethodRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildJavaScriptFunctionDoc(JavaScriptFunctionRule rule, MethodRuleArgs e)
        {
            // This always uses the <doc> wrapper, whatever e.CodeLanguage is. No author tag is
            // written.
            StringBuilder builder = new StringBuilder();
            builder.Append("<doc>");
            builder.Append(Environment.NewLine);

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // A param element is written for each function parameter. Unlike BuildTypeDoc's
            // JavaScript branch, this builder uses XML tags.
            for (int i = 0; i < e.Parameters.Count; i++)
            {
                builder.Append(Environment.NewLine);
                builder.Append("<param name=\"{0}\">".InvariantFormat(e.Parameters[i].Name.Name));
                builder.Append(rule.GetParamTagText(e, i));
                builder.Append("</param>");
            }

            // Returns is written whatever the return type is, and appendIfEmpty true means an
            // empty text still yields a returns tag.
            builder.Append(Environment.NewLine);
            AppendRegularizedContent(
                "returns",
                builder,
                rule.GetReturnsTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);

            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            builder.Append(Environment.NewLine);
            builder.Append("</doc>");

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the JScript variable rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="FieldRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildJavaScriptVariableDoc(JavaScriptVariableRule rule, FieldRuleArgs e)
        {
            // This builder always emits XML inside <doc>, with a "var" tag in place of "summary".
            StringBuilder builder = new StringBuilder();
            builder.Append("<doc>");
            builder.Append(Environment.NewLine);

            // The current SingleLine value is saved so it can be restored after the
            // var tag. Only the var tag is laid out with validations off, meaning single line
            // unless it exceeds MaxLineLength. The shared Options object is changed in place in
            // between.
            bool addCustomProvider = e.Configuration.Options.SingleLine;

            e.Configuration.Options.SingleLine = true;

            // The summary text goes under the tag name "var". With SingleLine forced on, short
            // text stays on the same line as its tags. The length check in
            // AppendRegularizedContent can still switch long text to several lines.
            AppendRegularizedContent(
                "var",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // The caller's SingleLine value is put back before remarks, so remarks and later tags
            // follow the configured layout. Any builder running after this one sees the original
            // setting again.
            e.Configuration.Options.SingleLine = addCustomProvider;

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);

            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
            }

            builder.Append(Environment.NewLine);
            builder.Append("</doc>");

            return builder.ToString();
        }

        /// <summary>
        /// Generates the XML documentation for the TypeScript variable rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="FieldRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildTypeScriptVariableDoc(TypeScriptVariableRule rule, FieldRuleArgs e)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("/**");
            builder.Append(Environment.NewLine);
            // The caller's SingleLine setting is saved in addCustomProvider. It is forced on only
            // for the summary and restored right after it.
            bool addCustomProvider = e.Configuration.Options.SingleLine;

            e.Configuration.Options.SingleLine = true;

            // Inside this block, AppendRegularizedContent still writes XML-style summary tags
            // unless e.CodeLanguage is Javascript. Only for Javascript does it switch to " * "
            // prefixes.
            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            e.Configuration.Options.SingleLine = addCustomProvider;

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            // Kept tags are enclosed in line breaks on both sides, so the text that follows them
            // begins on a fresh line.
            string documentation = rule.GetNonGeneratedTags(e);

            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
                builder.Append(Environment.NewLine);
            }

            string content = builder.ToString();

            if (!content.IsEmptyOrWhiteSpace())
            {
                if (content.Length > 0)
                {
                    if (!content.EndsWith(Environment.NewLine))
                    {
                        builder.Append(Environment.NewLine);
                    }
                }
            }

            builder.Append(" */");

            // The finished block goes through PartiallyUnencodeHtml, which unescapes entities and
            // puts " * " before the content lines.
            return PartiallyUnencodeHtml(builder);
        }

        /// <summary>
        /// Generates the XML documentation for the TypeScript constructor rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="ConstructorRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildTypeScriptConstructorDoc(TypeScriptConstructorRule rule, ConstructorRuleArgs e)
        {
            // The TypeScript constructor block holds the summary, one @param line per parameter,
            // code-viewable text, remarks and kept tags.
            StringBuilder builder = new StringBuilder();

            builder.Append("/**");
            builder.Append(Environment.NewLine);

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // A parameter with a non-blank type name gets the type in braces. The doubled braces
            // in the format string produce literal ones, so a "count" of type "number" with text
            // "The count." gives " * @param {number} count The count.". Without a type it gives "
            // * @param count The count.".
            for (int i = 0; i < e.Parameters.Count; i++)
            {
                TypeName typeName = e.Parameters[i].TypeName;

                if (typeName != null && !typeName.FullName.IsEmptyOrWhiteSpace())
                {
                    builder.Append(" * @param {{{0}}} {1} {2}".InvariantFormat(typeName.FullName, e.Parameters[i].Name.Name, rule.GetParamTagText(e, i)));
                }
                else
                {
                    builder.Append(" * @param {0} {1}".InvariantFormat(e.Parameters[i].Name.Name, rule.GetParamTagText(e, i)));
                }

                builder.Append(Environment.NewLine);
            }

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            // The code-viewable text above and these remarks follow the parameter lines. Each
            // @param line already ends with its own line break.
            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);

            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
                builder.Append(Environment.NewLine);
            }

            builder.Append(" */");

            return PartiallyUnencodeHtml(builder);
        }

        /// <summary>
        /// Generates the XML documentation for the TypeScript property rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="PropertyRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildTypeScriptPropertyDoc(TypeScriptPropertyRule rule, PropertyRuleArgs e)
        {
            // The TypeScript property block holds the summary, the value under a returns tag,
            // code-viewable text, remarks and kept tags.
            StringBuilder builder = new StringBuilder();
            builder.Append("/**");
            builder.Append(Environment.NewLine);

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // The value text is trimmed when it has visible characters, and skipped when it is
            // null, empty or whitespace.
            string value = rule.GetValueTagText(e);

            if (!value.IsEmptyOrWhiteSpace())
            {
                value = value.Trim();
            }

            if (value != null)
            {
                if (value.Trim().Length > 0)
                {
                    // The property value is written under the tag name "returns". In Javascript
                    // that means " * @returns " plus the text; in other languages it means a
                    // returns element.
                    AppendRegularizedContent("returns", builder, value, e.Configuration.Options, e.CodeLanguage, false);
                }
            }

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);

            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
                builder.Append(Environment.NewLine);
            }

            builder.Append(" */");

            return PartiallyUnencodeHtml(builder);
        }

        /// <summary>
        /// Generates the XML documentation for the TypeScript indexer rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="IndexerRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildTypeScriptIndexerDoc(TypeScriptIndexerRule rule, IndexerRuleArgs e)
        {
            // The TypeScript indexer block holds the summary, typed @param lines, an optional
            // returns, code-viewable text, remarks and kept tags.
            StringBuilder builder = new StringBuilder();
            builder.Append("/**");
            builder.Append(Environment.NewLine);

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // Parameters are typed in the same way as in BuildTypeScriptConstructorDoc: braces
            // around the full type name when it is not blank.
            for (int i = 0; i < e.Parameters.Count; i++)
            {
                TypeName typeName = e.Parameters[i].TypeName;

                if (typeName != null && !typeName.FullName.IsEmptyOrWhiteSpace())
                {
                    builder.Append(" * @param {{{0}}} {1} {2}".InvariantFormat(typeName.FullName, e.Parameters[i].Name.Name, rule.GetParamTagText(e, i)));
                }
                else
                {
                    builder.Append(" * @param {0} {1}".InvariantFormat(e.Parameters[i].Name.Name, rule.GetParamTagText(e, i)));
                }

                builder.Append(Environment.NewLine);
            }

            // Existing returns text wins, in which case the rule supplies the text. Otherwise a
            // non-void return type is written as the returns content itself. For example, a return
            // type whose RawFullName is "string" with no existing returns gives returns content
            // "string". A void type with no existing text gets no returns.
            if (!String.IsNullOrWhiteSpace(e.GetExistingTagText("returns")))
            {
                AppendRegularizedContent(
                    "returns",
                    builder,
                    rule.GetReturnsTagText(e),
                    e.Configuration.Options,
                    e.CodeLanguage,
                    true);
            }
            else if (!e.ReturnTypeName.IsVoid)
            {
                AppendRegularizedContent(
                    "returns",
                    builder,
                    e.ReturnTypeName.RawFullName,
                    e.Configuration.Options,
                    e.CodeLanguage,
                    true);
            }

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);

            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
                builder.Append(Environment.NewLine);
            }

            builder.Append(" */");

            return PartiallyUnencodeHtml(builder);
        }

        /// <summary>
        /// Generates the XML documentation for the TypeScript method rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="MethodRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildTypeScriptMethodDoc(TypeScriptMethodRule rule, MethodRuleArgs e)
        {
            // The TypeScript method block has the same layout and returns choice as the TypeScript
            // indexer: typed @param lines, then existing returns text, or the raw return type name
            // when the method is not void.
            StringBuilder builder = new StringBuilder();
            builder.Append("/**");
            builder.Append(Environment.NewLine);

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            // Each @param line uses the type name in braces when one is known; otherwise it gives
            // just the name and text.
            for (int i = 0; i < e.Parameters.Count; i++)
            {
                TypeName typeName = e.Parameters[i].TypeName;

                if (typeName != null && !typeName.FullName.IsEmptyOrWhiteSpace())
                {
                    builder.Append(" * @param {{{0}}} {1} {2}".InvariantFormat(typeName.FullName, e.Parameters[i].Name.Name, rule.GetParamTagText(e, i)));
                }
                else
                {
                    builder.Append(" * @param {0} {1}".InvariantFormat(e.Parameters[i].Name.Name, rule.GetParamTagText(e, i)));
                }

                builder.Append(Environment.NewLine);
            }

            // The rule's returns text is used only when the element already has non-blank returns
            // text. Otherwise the raw type name stands in when the return type is not void.
            if (!String.IsNullOrWhiteSpace(e.GetExistingTagText("returns")))
            {
                AppendRegularizedContent(
                    "returns",
                    builder,
                    rule.GetReturnsTagText(e),
                    e.Configuration.Options,
                    e.CodeLanguage,
                    true);
            }
            else if (!e.ReturnTypeName.IsVoid)
            {
                AppendRegularizedContent(
                    "returns",
                    builder,
                    e.ReturnTypeName.RawFullName,
                    e.Configuration.Options,
                    e.CodeLanguage,
                    true);
            }

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);

            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
                builder.Append(Environment.NewLine);
            }

            builder.Append(" */");

            return PartiallyUnencodeHtml(builder);
        }

        /// <summary>
        /// Generates the XML documentation for the TypeScript member variable rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="e">The <see cref="FieldRuleArgs" /> instance containing the event data.</param>
        /// <returns>
        /// The XML documentation.
        /// </returns>
        public static string BuildTypeScriptMemberVariableDoc(TypeScriptMemberVariableRule rule, FieldRuleArgs e)
        {
            // The TypeScript member variable block is summary, code-viewable text, remarks and
            // kept tags. Unlike BuildTypeScriptVariableDoc, it leaves Options.SingleLine as
            // configured.
            StringBuilder builder = new StringBuilder();
            builder.Append("/**");
            builder.Append(Environment.NewLine);

            AppendRegularizedContent(
                "summary",
                builder,
                rule.GetSummaryTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                true);

            if (e.InheritedDocumentation == null)
            {
                if (e.Configuration.Options.DocumentCodeViewable.Length > 0)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Rule.GetText(rule, e, e.Configuration.Options.DocumentCodeViewable));
                }
            }

            AppendRegularizedContent(
                "remarks",
                builder,
                rule.GetRemarksTagText(e),
                e.Configuration.Options,
                e.CodeLanguage,
                false);

            string documentation = rule.GetNonGeneratedTags(e);

            if (documentation.Length > 0)
            {
                builder.Append(Environment.NewLine);
                builder.Append(documentation);
                builder.Append(Environment.NewLine);
            }

            builder.Append(" */");

            return PartiallyUnencodeHtml(builder);
        }

        /// <summary>
        /// Appends a <c>seealso</c> tag for each base type that is not referenced yet.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="file">The code file.</param>
        /// <param name="e">The <see cref="TypeRuleArgs" /> instance containing the event data.</param>
        private static void AppendSeeAlso(StringBuilder builder, IProjectFile file, TypeRuleArgs e)
        {
            // The list starts as the element's existing seealso crefs, and each base type that
            // matches one of them removes one copy. For example, existing {"IDisposable"} and
            // bases {"Base", "IDisposable"} add only <seealso cref="Base" />. Matching is exact
            // string equality, so "System.IDisposable" and "IDisposable" count as different.
            List<string> referenced = new List<string>();
            string[] seeAlso = e.GetExistingSeeAlsoTags();

            if (seeAlso != null)
            {
                referenced.AddRange(seeAlso);
            }

            // Base types are looked up only for class, interface and struct args, and only when
            // both the type name and the file are present. Enums and other kinds get no seealso
            // tags from here.
            if (e is ClassRuleArgs || e is InterfaceRuleArgs || e is StructRuleArgs)
            {
                if (e.TypeName != null && file != null)
                {
                    // The base type names come from the file's full path together with the type's
                    // raw full name. A null or empty result adds nothing.
                    string[] baseTypes = CodeDomHelper.GetBaseTypeFullNames(
                        file.FullName,
                        e.TypeName.RawFullName);

                    if (baseTypes != null && baseTypes.Length != 0)
                    {
                        foreach (string baseType in baseTypes)
                        {
                            // Removal takes out only one matching entry. If a base name appears
                            // twice in baseTypes but once among the existing tags, the second
                            // occurrence still adds a tag.
                            if (referenced.Contains(baseType))
                            {
                                referenced.Remove(baseType);
                            }
                            else
                            {
                                builder.Append(Environment.NewLine);
                                // Each new seealso goes on its own line after a line break, with
                                // the base type name placed into the cref attribute as it is.
                                builder.Append(String.Format(CultureInfo.CurrentCulture, "<seealso cref=\"{0}\" />", baseType));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the exception tags.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="e">The <see cref="MemberRuleArgs" /> instance containing the event data.</param>
        private static void AppendExceptions(StringBuilder builder, MemberRuleArgs e)
        {
            // The list starts as the exception crefs already present in the comment. Each
            // exception that e.Exceptions knows about is removed from it. Whatever is left is
            // written after the generated tags with its existing text, so hand-written exception
            // tags are kept.
            List<string> remaining = new List<string>();
            string[] exceptions = e.GetExistingExceptionTags();

            if (exceptions != null)
            {
                remaining.AddRange(exceptions);
            }

            // The keys are exception crefs, and each value is the set of candidate descriptions
            // for that exception.
            Dictionary<string, ICollection<string>> descriptions = e.Exceptions;

            if (descriptions != null && descriptions.Count > 0)
            {
                // One line break opens the whole exception section. Each generated tag then ends
                // with its own line break.
                builder.Append(Environment.NewLine);

                foreach (KeyValuePair<string, ICollection<string>> pair in descriptions)
                {
                    string exception = pair.Key;

                    if (remaining.Contains(exception))
                    {
                        remaining.Remove(exception);
                    }

                    // Existing text for the same cref takes priority, and the descriptions are
                    // used only when that text is null or empty. A null description set then
                    // leaves the element empty.
                    string text = e.GetExistingExceptionTagText(exception);
                    builder.Append(String.Format(CultureInfo.InvariantCulture, "<exception cref=\"{0}\">", exception));

                    if (text != null && text.Length > 0)
                    {
                        builder.Append(text);
                    }
                    else if (pair.Value != null)
                    {
                        // A single description is written inline, as <exception
                        // cref="X">text</exception>. Two or more are joined by "or" lines and set
                        // on lines of their own. For example, {"a", "b"} gives the opening tag, a
                        // line break, "a", a line break, "or", a line break, "b", a line break,
                        // then the closing tag.
                        if (pair.Value.Count == 1)
                        {
                            foreach (string description in pair.Value)
                            {
                                builder.Append(description);
                                break;
                            }
                        }
                        else
                        {
                            StringBuilder alternatives = new StringBuilder();

                            foreach (string description in pair.Value)
                            {
                                if (alternatives.Length > 0)
                                {
                                    alternatives.Append(Environment.NewLine);
                                    alternatives.Append("or");
                                    alternatives.Append(Environment.NewLine);
                                }

                                alternatives.Append(description);
                            }

                            builder.Append(Environment.NewLine);
                            builder.Append(alternatives.ToString());
                            builder.Append(Environment.NewLine);
                        }
                    }

                    builder.Append("</exception>");
                    builder.Append(Environment.NewLine);
                }
            }
            else if (remaining.Count > 0)
            {
                builder.Append(Environment.NewLine);
            }

            foreach (string exception in remaining)
            {
                // Leftover tags are rebuilt from their cref and existing text, one per line, after
                // the generated ones.
                builder.Append("<exception cref=\"" + exception + "\">" + e.GetExistingExceptionTagText(exception) + "</exception>");
                builder.Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Appends the content enclosed in the specified tag.
        /// </summary>
        /// <param name="tagName">The name of the tag.</param>
        /// <param name="builder">The builder.</param>
        /// <param name="content">The content of the tag.</param>
        /// <param name="options">The options.</param>
        /// <param name="language">The programming language used.</param>
        /// <param name="appendIfEmpty">if set to <c>true</c> an empty tag is appended when there is no content.</param>
        private static void AppendRegularizedContent(
            string tagName,
            StringBuilder builder,
            string content,
            Options options,
            CodeLanguage language,
            bool appendIfEmpty)
        {
            // Null or empty content goes to the appendIfEmpty branch. Any other content, even
            // whitespace only, goes through the layout logic below.
            if (content != null && content.Length > 0)
            {
                // When SingleLine is off, the layout is multi-line except for content made only of
                // whitespace.
                bool multiline = true;

                // With SingleLine on, content stays on one line unless it equals one of the two
                // fixed marker strings below or is too long for the tags around it.
                if (options.SingleLine)
                {
                    multiline = false;

                    // Content equal to exactly one of these two strings is always laid out on
                    // several lines, whatever its length.
                    if (String.Equals(content, "{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}") ||
                        String.Equals(content, "{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}"))
                    {
                        multiline = true;
                    }
                    else if (!String.IsNullOrWhiteSpace(tagName))
                    {
                        // This counts the length of both tags around the content. For "summary"
                        // that is 9 for "<summary>" plus 10 for "</summary>", so 19. With 70
                        // characters of content and a MaxLineLength of 80, 70 + 19 = 89 > 80, so
                        // the tag is laid out on several lines.
                        int tagsLength = ("<" + tagName + ">").Length + ("</" + tagName + ">").Length;

                        if (content.Length + tagsLength > options.MaxLineChars)
                        {
                            multiline = true;
                        }
                    }
                }
                else if (content.Trim().Length == 0)
                {
                    multiline = false;
                }

                // Multi-line content that starts with '<' is given a fixed marker string and two
                // spaces in front of it before it is appended.
                if (multiline && content[0] == '<')
                {
                    content = "{D255958A-8513-4226-94B9-080D98F904A1}  " + content;
                }

                // For languages other than C# and JavaScript, each tag with visible text starts on
                // a new line. That is why the tags inside the <doc> wrapper each begin on their
                // own line.
                if (language != CodeLanguage.CSharp && language != CodeLanguage.Javascript && content.Trim().Length > 0)
                {
                    builder.Append(Environment.NewLine);
                }

                // JavaScript gets no XML tags. Author, returns, remarks and value become " * @name
                // " prefixes, and any other tag name, such as summary, becomes a plain " * ". For
                // example, remarks "Note." in one-line layout gives " * @remarks Note.".
                if (!String.IsNullOrWhiteSpace(tagName) && language != CodeLanguage.Javascript)
                {
                    builder.Append("<" + tagName + ">");
                }
                else if (language == CodeLanguage.Javascript)
                {
                    if (tagName == "author" || tagName == "returns" || tagName == "remarks" || tagName == "value")
                    {
                        builder.Append(" * @" + tagName + " ");
                    }
                    else
                    {
                        builder.Append(" * ");
                    }
                }

                // In multi-line layout the content starts on the line after the opening tag.
                // JavaScript has no opening tag, so no break is added before its content.
                if (multiline && language != CodeLanguage.Javascript)
                {
                    builder.Append(Environment.NewLine);
                }

                builder.Append(content);

                // A break after multi-line content puts the closing tag, or in JavaScript the next
                // line, on a line of its own.
                if (multiline)
                {
                    builder.Append(Environment.NewLine);
                }

                if (!String.IsNullOrWhiteSpace(tagName) && language != CodeLanguage.Javascript)
                {
                    builder.Append("</" + tagName + ">");
                }
            }
            else if (appendIfEmpty)
            {
                // With no content, the tag is still written with nothing inside. In JavaScript an
                // empty returns, for example, gives " * @returns " and a line break.
                if (!String.IsNullOrWhiteSpace(tagName) && language != CodeLanguage.Javascript)
                {
                    builder.Append("<" + tagName + ">");
                }
                else if (language == CodeLanguage.Javascript)
                {
                    if (tagName == "author" || tagName == "returns" || tagName == "remarks" || tagName == "value")
                    {
                        builder.Append(" * @" + tagName + " ");
                    }

                    builder.Append(Environment.NewLine);
                }

                // An empty summary always holds a blank line. In C# the result is "<summary>", two
                // line breaks, "</summary>", then the line break added below.
                if (tagName == "summary")
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(Environment.NewLine);
                }

                if (!String.IsNullOrWhiteSpace(tagName) && language != CodeLanguage.Javascript)
                {
                    builder.Append("</" + tagName + ">");
                }

                // Only an empty summary gets a trailing line break, and only outside JavaScript.
                // Other empty tags end right after their closing tag.
                if (tagName == "summary" && language != CodeLanguage.Javascript)
                {
                    builder.Append(Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Unencodes the HTML entities of a comment block and prefixes its content lines with the comment marker.
        /// </summary>
        /// <param name="builder">The builder holding the comment block.</param>
        /// <returns>
        /// The comment block.
        /// </returns>
        private static string PartiallyUnencodeHtml(StringBuilder builder)
        {
            // The three entity replacements run on the whole builder before any splitting, so
            // "List&lt;T&gt;" becomes "List<T>" in the returned block. "&amp;" is replaced first,
            // so "&amp;lt;" ends up as "<".
            builder.Replace("&amp;", "&");
            builder.Replace("&lt;", "<");
            builder.Replace("&gt;", ">");

            // Lines are split and checked only after the entities are replaced, so a "<" restored
            // here does not change which lines get a prefix.
            string text = builder.ToString();

            if (text != null && text.Length > 0)
            {
                // Carriage return plus line feed, line feed and carriage return alone all count as
                // line breaks. The lines are later joined again with Environment.NewLine.
                string[] lines = text.Split(
                    new string[] { Environment.NewLine, "\n", "\r" },
                    StringSplitOptions.None);

                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();

                    bool isContentLine = String.IsNullOrWhiteSpace(line) ||
                        (line.Length > 1 && !line.StartsWith("/*") && !line.StartsWith("*"));

                    if (isContentLine)
                    {
                        if (i < lines.Length - 1)
                        {
                            lines[i] = " * " + lines[i];
                        }
                    }
                    else if (String.Equals(line, "*/"))
                    {
                        break;
                    }
                }

                // A one-character line other than "*" is neither content nor the closing marker,
                // so it passes through unchanged.
                text = String.Join(Environment.NewLine, lines);
            }

            return text;
        }
    }
}
