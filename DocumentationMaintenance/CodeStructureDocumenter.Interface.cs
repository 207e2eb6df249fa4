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
    /// Represents a core element that provides documentation for interfaces.
    /// </summary>
    internal class InterfaceDocumentation : CodeTypeElement
    {
        /// <summary>
        /// Creates a new instance of the <see cref="InterfaceDocumentation" /> class.
        /// </summary>
        /// <param name="context">The project file context.</param>
        /// <param name="codeInterface">The interface that is being documented.</param>
        /// <param name="verbose">Specifies whether the documentation should be more verbose.</param>
        /// <param name="anonymous"><b>true</b> to handle the element as anonymous.</param>
        public InterfaceDocumentation(ProjectFileContext context, IInterface codeInterface, bool verbose, bool anonymous)
            : base(context, codeInterface, verbose, anonymous)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="InterfaceDocumentation" /> class.
        /// </summary>
        /// <param name="context">The project file context.</param>
        /// <param name="codeInterface">The interface that is being documented.</param>
        /// <param name="language">The code language.</param>
        /// <param name="verbose">Specifies whether the documentation should be more verbose.</param>
        /// <param name="anonymous"><b>true</b> to handle the element as anonymous.</param>
        public InterfaceDocumentation(ProjectFileContext context, CodeInterface2 codeInterface, CodeLanguage language, bool verbose, bool anonymous)
            : base(context, codeInterface, language, codeInterface.Access, codeInterface.DocComment, codeInterface.FullName, verbose, anonymous)
        {
        	// The project file is cached here because GetMemberTemplate and GetTypeTemplate pass
        	// it to DocCommentUpdater.InsertDocComment.
        	projectFile = context.GetProjectFile();
        	// The type parameter names are read using the language2 field rather than the language
        	// parameter, and they feed InterfaceRuleArgs.
        	typeParameterNames = CodeDomHelper.GetGenericParameters(codeInterface, language2);
        }
		
		/// <summary>
        /// Creates a new instance of the <see cref="InterfaceDocumentation" /> class.
        /// </summary>
        /// <param name="context">The project file context.</param>
        /// <param name="assemblyProvider">The assembly provider.</param>
        /// <param name="codeType">The type that is being documented.</param>
        /// <param name="language">The code language.</param>
        /// <param name="anonymous"><b>true</b> to handle the element as anonymous.</param>
        public InterfaceDocumentation(ProjectFileContext context, object assemblyProvider, object codeType,
            CodeLanguage language, bool anonymous) :
            base(context, assemblyProvider, codeType, language, anonymous)
        {
			// When there is no code element, or it is not a named type, typeParameterNames keeps
			// the value set by the base constructor.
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
            
            InterfaceRuleArgs args = new InterfaceRuleArgs(Rules(), lineIndex, sourceText, typeParameterNames, generatedComment, language2);
            // The rule is looked up before the exclusion checks, so a missing default rule throws
            // even for interfaces that would have been skipped.
            InterfaceRule rule = Rules().InterfaceRules.FindMatchingRule(args);
            if (rule == null)
            {
                throw new NotSupportedException("No default rule for interface found.");
            }
            // An existing exclude or inheritdoc comment is kept, and null tells GetMemberTemplate
            // not to insert anything.
            if (IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
            {
                return null;
            }
            // An excluded interface is still documented when its rule is enabled.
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
                result = DocCommentBuilder2.BuildDocComment<InterfaceRuleArgs>(element, rule, args, this);
            }
            else
            {
                result = DocCommentBuilder2.BuildDocComment<InterfaceRuleArgs>(element, rule, args, owner2);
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
            // A null result means the interface is skipped, so InsertDocComment runs only when
            // there is text to insert.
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
            // The exclude markup is inserted whatever the rules say, so later summary generation
            // returns null for this interface.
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
                // In every other case owner2 must be a CodeInterface2, or the cast throws, and the
                // toggle is placed at the start of the interface header.
                CommentToggler.ToggleCommentAt(selection, false, ((CodeInterface2) owner2).GetStartPoint(vsCMPart.vsCMPartHeader));
            }
        }

        #endregion
    }
}
