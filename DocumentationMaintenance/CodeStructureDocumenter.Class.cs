using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Represents a core element that provides documentation for classes.
    /// </summary>
    internal class ClassDocumentation : CodeTypeElement
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ClassDocumentation" /> class.
        /// </summary>
        /// <param name="context">The project file context.</param>
        /// <param name="codeClass">The class that is being documented.</param>
        /// <param name="verbose">Specifies whether the documentation should be more verbose.</param>
        /// <param name="anonymous"><b>true</b> to handle the element as anonymous.</param>
        public ClassDocumentation(ProjectFileContext context, IClassBase codeClass, bool verbose, bool anonymous)
            : base(context, codeClass, verbose, anonymous)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ClassDocumentation" /> class.
        /// </summary>
        /// <param name="context">The project file context.</param>
        /// <param name="codeClass">The class that is being documented.</param>
        /// <param name="language">The code language.</param>
        /// <param name="verbose">Specifies whether the documentation should be more verbose.</param>
        /// <param name="anonymous"><b>true</b> to handle the element as anonymous.</param>
        public ClassDocumentation(ProjectFileContext context, CodeClass2 codeClass, CodeLanguage language, bool verbose, bool anonymous)
            : base(context, codeClass, language, codeClass.Access, codeClass.DocComment, codeClass.FullName, verbose, anonymous)
        {
			// The project file is cached here because GetMemberTemplate and GetTypeTemplate pass
			// it to DocCommentUpdater.InsertDocComment.
			projectFile = context.GetProjectFile();
			// Only shared (static) classes change lineIndex; for any other class it keeps the
			// value set by the base constructor.
			if (codeClass.IsShared)
			{
			    // The access modifiers are combined with Static, so a public static class yields
			    // the Public and Static flags together.
			    MemberModifiers flags = ToMemberModifiers(codeClass.Access) | MemberModifiers.Static;
			    // This integer is what GetSummaryTemplate later passes to ClassRuleArgs, so the
			    // class rule sees the static modifier through this value.
			    lineIndex = (int) flags;
			}
			// The type parameter names are read from the code model for the given language and
			// passed to the rule arguments.
			typeParameterNames = CodeDomHelper.GetGenericParameters(codeClass, language);
        }
		
		/// <summary>
        /// Creates a new instance of the <see cref="ClassDocumentation" /> class.
        /// </summary>
        /// <param name="context">The project file context.</param>
        /// <param name="assemblyProvider">The assembly provider.</param>
        /// <param name="codeType">The type that is being documented.</param>
        /// <param name="language">The code language.</param>
        /// <param name="anonymous"><b>true</b> to handle the element as anonymous.</param>
        public ClassDocumentation(ProjectFileContext context, object assemblyProvider, object codeType,
            CodeLanguage language, bool anonymous) :
            base(context, assemblyProvider, codeType, language, anonymous)
        {
			// When there is no code element, or it is not a named type, typeParameterNames keeps
			// whatever value the base constructor gave it.
			if (codeElement != null)
			{
			    if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(codeElement.GetType()))
			    {
			        // The writer comes from the global service manager, and the cast expects that
			        // service to be registered.
			        ApiTopicWriter writer = (ApiTopicWriter) ServiceManager.Services.GetService(typeof(ApiTopicWriter));
			        typeParameterNames = writer.ToStringArray(NamedTypeReflection.TypeParametersProperty().GetValue(codeElement, null));
			    }
			}
        }

        #region Properties

        /// <summary>
        /// Gets the default text of the documentation comment.
        /// </summary>
        /// <returns>
        /// The default text of the documentation comment.
        /// </returns>
        public override string DefaultText()
        {
            // shouldTrimSummary works as a read-once flag, so the inherited comment is fetched
            // only on the first call and the cached text is returned afterwards.
            if (!shouldTrimSummary)
            {
                // IClass is checked first, because a class from the parsed model needs its
                // compilation unit to resolve the inherited comment.
                if (owner2 is IClass)
                {
                    ICompilationUnit compilationUnit = GetCompilationUnit(element.GetProjectFile(), (IClass) owner2);
                    defaultText = InheritedDocCommentHelper.GetInheritedClassComment((IClass) owner2, compilationUnit, language2);
                    shouldTrimSummary = true;
                }
                else if (owner2 is CodeClass2)
                {
                    // For an owner that is neither kind, the flag stays false and defaultText is
                    // returned unchanged, so the lookup is tried again on the next call.
                    defaultText = InheritedDocCommentHelper.GetCodeElementComment(owner2, language2);
                    shouldTrimSummary = true;
                }
            }
            return defaultText;
        }

        /// <summary>
        /// Gets the summary template of the element.
        /// </summary>
        /// <returns>
        /// The summary template of the element.
        /// </returns>
        public override string GetSummaryTemplate()
        {
            // A non-empty content separator takes precedence over rules, exclusion checks and the
            // source text.
            if (!string.IsNullOrEmpty(ContentSeparator()))
            {
                return ContentSeparator();
            }
            
            // Without source text there is nothing to match a rule against, so no template is
            // produced.
            if (sourceText == null)
            {
                return null;
            }

            ClassRuleArgs args = new ClassRuleArgs(Rules(), lineIndex, sourceText, typeParameterNames, generatedComment, language2);
            // The rule is looked up before the exclusion checks, so a missing default rule throws
            // even for elements that would have been skipped.
            ClassRule rule = Rules().ClassRules.FindMatchingRule(args);
            if (rule == null)
            {
                throw new NotSupportedException("No default rule for classes found.");
            }

            // An existing exclude or inheritdoc comment is left as it is, and null tells
            // GetMemberTemplate not to insert anything.
            if (IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
            {
                return null;
            }
            // An excluded element is still documented when its rule is enabled.
            if (IsExcluded())
            {
                if (!rule.Enabled)
                {
                    return null;
                }
            }

            string result = string.Empty;
            // For a comment target, the builder receives this element instead of the code-model
            // owner.
            if (IsCommentTarget(owner2))
            {
                result = DocCommentBuilder2.BuildDocComment<ClassRuleArgs>(element, rule, args, this);
            }
            else
            {
                result = DocCommentBuilder2.BuildDocComment<ClassRuleArgs>(element, rule, args, owner2);
            }
            return result;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the documentation.
        /// </summary>
        /// <param name="verbose">
        /// Specifies whether the documentation should be more verbose.
        /// </param>
        /// <returns>
        /// The documentation.
        /// </returns>
        public override string GetMemberTemplate(bool verbose)
        {
            // A null result means the element is skipped, so InsertDocComment runs only when there
            // is text to insert.
            string result = GetSummaryTemplate();
            if (result == null)
            {
                return null;
            }
            DocCommentUpdater.InsertDocComment(element, language2, owner2, result, generatedComment, projectFile, region, isInline, verbose);
            return result;
        }

        /// <summary>
        /// Gets the documentation that excludes the element.
        /// </summary>
        /// <param name="verbose">
        /// Specifies whether the documentation should be more verbose.
        /// </param>
        /// <returns>
        /// The documentation.
        /// </returns>
        public override string GetTypeTemplate(bool verbose)
        {
            // The exclude markup is inserted whatever the rules say, which marks the class so that
            // later summary generation returns null for it.
            string result = CommentGeneratorBase.ExcludeMarkup;
            DocCommentUpdater.InsertDocComment(element, language2, owner2, result, generatedComment, projectFile, region, isInline, verbose);
            return result;
        }

        /// <summary>
        /// Documents the provided element.
        /// </summary>
        /// <param name="selection">
        /// The selection.
        /// </param>
        public override void InsertComment(TextSelection selection)
        {
            // Parsed class content and comment targets are toggled at the current selection.
            if (owner2 is IClassContent || IsCommentTarget(owner2))
            {
                CommentToggler.ToggleComment(selection, false);
            }
            else
            {
                // In every other case owner2 must be a CodeClass2, or the cast throws, and the
                // toggle is placed at the start of the class header instead of at the selection.
                CommentToggler.ToggleCommentAt(selection, false, ((CodeClass2) owner2).GetStartPoint(vsCMPart.vsCMPartHeader));
            }
        }

        #endregion
    }
}
