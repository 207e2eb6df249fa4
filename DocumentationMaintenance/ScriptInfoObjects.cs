using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    #region Members

    /// <summary>
    /// Documents a TypeScript class, taking its comment from the class rule and inserting it
    /// through DocCommentUpdater.
    /// </summary>
    internal class TypeScriptClassDocumenter : CodeTypeElement
    {
        public TypeScriptClassDocumenter(ProjectFileContext provider,
            ITypeScriptClass codeObject, bool isRecursion, bool keepExisting)
            : base(provider, codeObject, isRecursion, keepExisting)
        {
            // Assigned after the base constructor has run, so any defaultText it set is discarded.
            defaultText = null;

            // With no type parameter collection, typeParameterNames keeps whatever value the base
            // constructor left. An empty collection gives an empty array. Names keep the order of
            // TypeParameters.
            if (codeObject.TypeParameters != null)
            {
                List<String> listTypeParams = new List<string>();
                foreach (ITypeScriptType type in codeObject.TypeParameters)
                {
                    listTypeParams.Add(type.Name);
                }

                typeParameterNames = listTypeParams.ToArray();
            }
        }

        #region Methods

        /// <summary>
        /// Gets a summary comment for this class.
        /// </summary>
        /// <returns>A summary comment, or <see langword="null" /> when no comment is produced.</returns>
        public override string GetSummaryTemplate()
        {
            // A non-empty ContentSeparator result takes precedence over everything else. It is
            // returned with no rule lookup and no exclusion check. The method is called twice, and
            // the second call's value is the one returned.
            if (!string.IsNullOrEmpty(ContentSeparator()))
            {
                return ContentSeparator();
            }
            else if (sourceText == null)
            {
                // Without source text no rule is looked up, so this path never throws.
                return null;
            }

            ClassRuleArgs args = new ClassRuleArgs(Rules(), lineIndex,
                sourceText, typeParameterNames, generatedComment, language2);

            TypeScriptClassRule rule = Rules().TypeScriptClassRules.FindMatchingRule(args);
            if (rule == null)
            {
                // The rule is checked before the exclusion tests. A missing default rule therefore
                // throws even for an item that is excluded or carries an exclude or inheritdoc
                // tag.
                throw new ScriptCodeException("No default rule for typescript classes found.");
            }
            else if (IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
            {
                // An exclude or inheritdoc tag in the existing comment suppresses generation
                // regardless of the rule.
                return null;
            }
            else if (IsExcluded() && !rule.Enabled)
            {
                // An item marked as excluded is still documented when its rule is enabled.
                return null;
            }

            return DocCommentBuilder2.BuildDocComment(
                element, rule, args, owner2);
        }

        /// <summary>
        /// Gets a summary comment for this class and inserts it.
        /// </summary>
        /// <param name="isClosed"> Indicates that comment opener should be produced </param>
        /// <returns>A summary comment, or <see langword="null" /> when no comment is produced.</returns>
        public override string GetMemberTemplate(bool isClosed)
        {
            string comment = GetSummaryTemplate();
            // A null template means nothing is inserted, and the caller also receives null.
            if (comment == null)
            {
                return null;
            }

            DocCommentUpdater.InsertDocComment(element, language2, owner2,
                comment, generatedComment, projectFile, region, isInline,
                isClosed);
            return comment;
        }

        /// <summary>
        /// Inserts the exclusion markup as the comment.
        /// </summary>
        /// <param name="isClosed"> Indicates that comment opener should be produced </param>
        /// <returns>The inserted markup.</returns>
        public override string GetTypeTemplate(bool isClosed)
        {
            // Unlike GetMemberTemplate, this inserts ExcludeMarkup unconditionally, with no rule
            // lookup and no exclusion or tag check.
            string comment = ExcludeMarkup;
            DocCommentUpdater.InsertDocComment(element, language2, owner2,
                comment, generatedComment, projectFile, region, isInline,
                isClosed);
            return comment;
        }

        /// <summary>
        /// Executes some logic after the comment has been inserted.
        /// </summary>
        /// <param name="selection">The selection to work on.</param>
        public override void InsertComment(EnvDTE.TextSelection selection)
        {
            // Only owners that are TypeScript types are toggled; any other owner leaves the
            // selection untouched.
            if (owner2 is ITypeScriptType)
            {
                CommentToggler.ToggleComment(selection, false);
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Documents a TypeScript interface; the flow matches the class documenter but uses the
    /// interface rule.
    /// </summary>
    internal class TypeScriptInterfaceDocumenter : CodeTypeElement
    {
        public TypeScriptInterfaceDocumenter(ProjectFileContext provider,
            ITypeScriptInterface codeObject, bool isRecursion, bool keepExisting)
            : base(provider, codeObject, isRecursion, keepExisting)
        {
            defaultText = null;

            // Same handling as for classes: null leaves typeParameterNames untouched, empty gives
            // an empty array.
            if (codeObject.TypeParameters != null)
            {
                List<String> listTypeParams = new List<string>();
                foreach (ITypeScriptType type in codeObject.TypeParameters)
                {
                    listTypeParams.Add(type.Name);
                }

                typeParameterNames = listTypeParams.ToArray();
            }
        }

        #region Methods

        /// <summary>
        /// Gets a summary comment for this interface.
        /// </summary>
        /// <returns>A summary comment, or <see langword="null" /> when no comment is produced.</returns>
        public override string GetSummaryTemplate()
        {
            if (!string.IsNullOrEmpty(ContentSeparator()))
            {
                return ContentSeparator();
            }
            else if (sourceText == null)
            {
                return null;
            }

            InterfaceRuleArgs args = new InterfaceRuleArgs(Rules(), lineIndex,
                sourceText, typeParameterNames, generatedComment, language2);

            TypeScriptInterfaceRule rule = Rules().TypeScriptInterfaceRules.FindMatchingRule(args);
            if (rule == null)
            {
                // As for classes, a missing interface rule throws before any exclusion or tag test
                // is applied.
                throw new ScriptCodeException("No default rule for typescript interfaces found.");
            }
            else if (IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
            {
                return null;
            }
            else if (IsExcluded() && !rule.Enabled)
            {
                return null;
            }

            return DocCommentBuilder2.BuildDocComment(
                element, rule, args, owner2);
        }

        /// <summary>
        /// Gets a summary comment for this interface and inserts it.
        /// </summary>
        /// <param name="isClosed"> Indicates that comment opener should be produced </param>
        /// <returns>A summary comment, or <see langword="null" /> when no comment is produced.</returns>
        public override string GetMemberTemplate(bool isClosed)
        {
            // Nothing is inserted when no template is produced, whether from exclusion, a tag or
            // missing source text.
            string comment = GetSummaryTemplate();
            if (comment == null)
            {
                return null;
            }

            DocCommentUpdater.InsertDocComment(element, language2, owner2,
                comment, generatedComment, projectFile, region, isInline,
                isClosed);
            return comment;
        }

        /// <summary>
        /// Inserts the exclusion markup as the comment.
        /// </summary>
        /// <param name="isClosed"> Indicates that comment opener should be produced </param>
        /// <returns>The inserted markup.</returns>
        public override string GetTypeTemplate(bool isClosed)
        {
            string comment = ExcludeMarkup;
            DocCommentUpdater.InsertDocComment(element, language2, owner2,
                comment, generatedComment, projectFile, region, isInline,
                isClosed);
            return comment;
        }

        /// <summary>
        /// Executes some logic after the comment has been inserted.
        /// </summary>
        /// <param name="selection">The selection to work on.</param>
        public override void InsertComment(EnvDTE.TextSelection selection)
        {
            if (owner2 is ITypeScriptType)
            {
                CommentToggler.ToggleComment(selection, false);
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Documents a TypeScript enum; the flow matches the class documenter but has no type
    /// parameters.
    /// </summary>
    internal class TypeScriptEnumDocumenter : CodeTypeElement
    {
        public TypeScriptEnumDocumenter(ProjectFileContext provider,
            ITypeScriptEnum codeObject, bool isRecursion, bool keepExisting)
            : base(provider, codeObject, isRecursion, keepExisting)
        {
            defaultText = null;
        }

        #region Methods

        /// <summary>
        /// Gets a summary comment for this enum.
        /// </summary>
        /// <returns>A summary comment, or <see langword="null" /> when no comment is produced.</returns>
        public override string GetSummaryTemplate()
        {
            if (!string.IsNullOrEmpty(ContentSeparator()))
            {
                return ContentSeparator();
            }
            else if (sourceText == null)
            {
                return null;
            }

            // Enums have no type parameters, so EnumRuleArgs is built without them.
            EnumRuleArgs args = new EnumRuleArgs(Rules(), lineIndex,
                sourceText, generatedComment, language2);

            TypeScriptEnumRule rule = Rules().TypeScriptEnumRules.FindMatchingRule(args);
            if (rule == null)
            {
                // As for classes, a missing enum rule throws before any exclusion or tag test is
                // applied.
                throw new ScriptCodeException("No default rule for typescript enums found.");
            }
            else if (IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
            {
                return null;
            }
            else if (IsExcluded() && !rule.Enabled)
            {
                return null;
            }

            return DocCommentBuilder2.BuildDocComment(
                element, rule, args, owner2);
        }

        /// <summary>
        /// Gets a summary comment for this enum and inserts it.
        /// </summary>
        /// <param name="isClosed"> Indicates that comment opener should be produced </param>
        /// <returns>A summary comment, or <see langword="null" /> when no comment is produced.</returns>
        public override string GetMemberTemplate(bool isClosed)
        {
            string comment = GetSummaryTemplate();
            if (comment == null)
            {
                return null;
            }

            DocCommentUpdater.InsertDocComment(element, language2, owner2,
                comment, generatedComment, projectFile, region, isInline,
                isClosed);
            return comment;
        }

        /// <summary>
        /// Inserts the exclusion markup as the comment.
        /// </summary>
        /// <param name="isClosed"> Indicates that comment opener should be produced </param>
        /// <returns>The inserted markup.</returns>
        public override string GetTypeTemplate(bool isClosed)
        {
            string comment = ExcludeMarkup;
            DocCommentUpdater.InsertDocComment(element, language2, owner2,
                comment, generatedComment, projectFile, region, isInline,
                isClosed);
            return comment;
        }

        /// <summary>
        /// Executes some logic after the comment has been inserted.
        /// </summary>
        /// <param name="selection">The selection to work on.</param>
        public override void InsertComment(EnvDTE.TextSelection selection)
        {
            if (owner2 is ITypeScriptType)
            {
                CommentToggler.ToggleComment(selection, false);
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Documents a JavaScript variable. Unlike the type documenters, it derives from
    /// CodeMemberComment and always uses CodeLanguage.Javascript. Its third flag is isClosed rather
    /// than isRecursion.
    /// </summary>
    internal class TypeScriptVariableDocumenter : CodeMemberComment
    {
        public TypeScriptVariableDocumenter(ProjectFileContext provider,
            ITypeScriptVariable codeObject, bool isClosed, bool keepExisting)
            : base(provider, codeObject, codeObject.Name, isClosed, keepExisting, CodeLanguage.Javascript)
        {
            // A missing return type becomes an empty string, so the rule arguments never carry a
            // null ReturnType.
            ReturnType = codeObject.ReturnType == null ? string.Empty : codeObject.ReturnType.FullName;
        }

        /// <summary>
        /// Gets a summary comment for this variable.
        /// </summary>
        /// <returns>A summary comment, or <see langword="null" /> when no comment is produced.</returns>
        public override string GetSummaryTemplate()
        {
            if (!string.IsNullOrEmpty(ContentSeparator()))
            {
                return ContentSeparator();
            }
            else if (sourceText == null)
            {
                return null;
            }

            // The empty string and trailing null are passed as fixed values for every variable.
            FieldRuleArgs args = new FieldRuleArgs(Rules(), ParentKind,
                ParentFullName, TypeParameters, lineIndex, ReturnType,
                IsReturnNullable, sourceText, generatedComment, String.Empty,
                language2, null);

            TypeScriptVariableRule rule = Rules().TypeScriptVariableRules.FindMatchingRule(args);
            if (rule == null)
            {
                // As for the type documenters, a missing variable rule throws before any exclusion
                // or tag test is applied.
                throw new ScriptCodeException("No default rule for javascript variable found.");
            }
            else if (IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
            {
                return null;
            }
            else if (IsExcluded() && !rule.Enabled)
            {
                return null;
            }

            return DocCommentBuilder2.BuildDocComment(
                element, rule, args, owner2);
        }

        /// <summary>
        /// Gets a summary comment for this variable and inserts it.
        /// </summary>
        /// <param name="isClosed"> Indicates that comment opener should be produced </param>
        /// <returns>A summary comment, or <see langword="null" /> when no comment is produced.</returns>
        public override string GetMemberTemplate(bool isClosed)
        {
            string comment = GetSummaryTemplate();
            if (comment == null)
            {
                return null;
            }

            DocCommentUpdater.InsertDocComment(element, language2, owner2,
                comment, generatedComment, projectFile, region, isInline,
                isClosed);
            return comment;
        }

        /// <summary>
        /// Inserts the exclusion markup as the comment.
        /// </summary>
        /// <param name="isClosed"> Indicates that comment opener should be produced </param>
        /// <returns>The inserted markup.</returns>
        public override string GetTypeTemplate(bool isClosed)
        {
            string comment = ExcludeMarkup;
            DocCommentUpdater.InsertDocComment(element, language2, owner2,
                comment, generatedComment, projectFile, region, isInline,
                isClosed);
            return comment;
        }

        /// <summary>
        /// Executes some logic after the comment has been inserted.
        /// </summary>
        /// <param name="selection">The selection to work on.</param>
        public override void InsertComment(EnvDTE.TextSelection selection)
        {
            if (owner2 is ITypeScriptVariable)
            {
                // Variables toggle with true, whereas the class, interface and enum documenters
                // pass false.
                CommentToggler.ToggleComment(selection, true);
            }
        }
    }
    #endregion Members
}
