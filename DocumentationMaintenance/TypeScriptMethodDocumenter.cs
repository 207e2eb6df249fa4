/*
 * Builds and inserts documentation comments for TypeScript methods and constructors. The
 * constructor captures the member's name, return type and parent, plus one ParameterRuleArgs per
 * parameter. GetSummaryTemplate then uses the constructor rules or the method rules, depending on
 * whether the member is an ITypeScriptConstructor, and builds the text with DocCommentBuilder2.
 * GetMemberTemplate writes that text into the document, while GetTypeTemplate writes the exclude
 * markup, and GetParameterRules exposes the same parameter array the rule arguments use.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.LorvoLor;
using System;

namespace DocumentationMaintenance {
	internal class TypeScriptMethodDocumenter : CodeMemberComment {

		#region Private Fields

		/// <summary>
		/// One entry per declared parameter, in collection order; a zero-length array rather than
		/// null when the member reports no parameter collection.
		/// </summary>
		private ParameterRuleArgs[] _parameters;
		/// <summary>
		/// Fixed at construction; selects between the constructor and method rule sets in
		/// GetSummaryTemplate.
		/// </summary>
		private bool _isConstructor;

		#endregion Private Fields

		#region Public Constructors

		public TypeScriptMethodDocumenter(ProjectFileContext context, ITypeScriptMethod member, bool refresh, bool includeParametersWithFormatString) :
			base(context, member, member.Name, refresh, includeParametersWithFormatString, CodeLanguage.TypeScript) {
			// Both start as null here; GetSummaryTemplate passes whatever they hold into the
			// constructor and method rule arguments.
			defaultText = null;
			ExtraTags = null;
			_isConstructor = (member is ITypeScriptConstructor);
			// The fully qualified name becomes sourceText, which GetSummaryTemplate requires to be
			// non-null and which only the method branch passes on to its rule arguments.
			sourceText = member.FullyQualifiedName;
			ReturnType = member.ReturnType != null ? member.ReturnType.FullName : string.Empty;
			ParentFullName = member.Parent != null ? member.Parent.FullyQualifiedName : string.Empty;

			// An empty array first, so a member without a parameter collection still leaves a
			// usable zero-length result.
			_parameters = new ParameterRuleArgs[0];
			TypeScriptParameterCollection typescriptParameters = member.Parameters;

			if (typescriptParameters != null) {
				int count = typescriptParameters.Count;
				_parameters = new ParameterRuleArgs[count];

				for (int i = 0; i < count; i++) {
					ITypeScriptParameter methodParameter = typescriptParameters[i];

					// A parameter without a type gets an empty type name and an unnamed one an
					// empty name; the boolean and numeric arguments are fixed at false and 0 for
					// every parameter.
					_parameters[i] = new ParameterRuleArgs(Rules(),
					                                       methodParameter.ReturnType != null ? methodParameter.ReturnType.FullName : string.Empty,
					                                       false,
					                                       methodParameter.Name ?? string.Empty,
					                                       0,
					                                       language2);
				}
			}
		}

		#endregion Public Constructors

		#region Public Methods

		/// <summary>
		/// Returns the field's array itself, so a caller that changes an entry also changes what
		/// later rule arguments receive.
		/// </summary>
		public ParameterRuleArgs[] GetParameterRules() {
			return _parameters;
		}

		public override string GetSummaryTemplate() {
			if (!string.IsNullOrEmpty(ContentSeparator())) {
				return ContentSeparator();
			}

			if (sourceText == null) {
				return null;
			}

			string result = string.Empty;

			// For a member that is an ITypeScriptConstructor, the constructor rule arguments are
			// built with the parameters but no return type or source text.
			if (_isConstructor) {
				ConstructorRuleArgs rule_args = new ConstructorRuleArgs(Rules(),
				                                                        ParentKind,
				                                                        ParentFullName,
				                                                        TypeParameters,
				                                                        lineIndex,
				                                                        _parameters,
				                                                        generatedComment,
				                                                        defaultText,
				                                                        language2,
				                                                        ExtraTags);

				TypeScriptConstructorRule rule = Rules().TypeScriptConstructorRules.FindMatchingRule(rule_args);

				if (rule == null) {
					throw new Exception("No default rule for constructors found.");
				}

				// As in the method branch, the rule is looked up first, so a missing constructor
				// rule throws before an exclude or inheritdoc tag is checked.
				if (CommentGeneratorBase.IsExcludeTag(generatedComment) || CommentGeneratorBase.IsInheritDocTag(generatedComment)) {
					return null;
				}
				// An excluded member still gets a comment only when its rule is
				// enabled.
				if (IsExcluded()) {
					if (!rule.Enabled) {
						return null;
					}
				}
				result = DocCommentBuilder2.BuildDocComment(element, rule, rule_args, owner2);
			}
			else {
				// Method arguments add the return type, its nullability and sourceText to the
				// values the constructor branch uses; the null after sourceText is passed for
				// every method.
				MethodRuleArgs rule_args = new MethodRuleArgs(Rules(),
				                                              ParentKind,
				                                              ParentFullName,
				                                              TypeParameters,
				                                              lineIndex,
				                                              ReturnType,
				                                              IsReturnNullable,
				                                              sourceText,
				                                              null,
				                                              _parameters,
				                                              generatedComment,
				                                              defaultText,
				                                              language2,
				                                              ExtraTags);

				TypeScriptMethodRule rule = Rules().TypeScriptMethodRules.FindMatchingRule(rule_args);

				if (rule == null) {
					throw new Exception("No default rule for methods found.");
				}

				if (CommentGeneratorBase.IsExcludeTag(generatedComment) || CommentGeneratorBase.IsInheritDocTag(generatedComment)) {
					return null;
				}
				if (IsExcluded()) {
					if (!rule.Enabled) {
						return null;
					}
				}
				result = DocCommentBuilder2.BuildDocComment(element, rule, rule_args, owner2);
			}

			return result;
		}

		/// <summary>
		/// Null from GetSummaryTemplate means the document is left untouched; otherwise the built
		/// text is inserted for the element and also returned.
		/// </summary>
		public override string GetMemberTemplate(bool format) {
			string memberXml = GetSummaryTemplate();

			if (memberXml == null) {
				return null;
			}

			DocCommentUpdater.InsertDocComment(element,
			                                   language2,
			                                   owner2,
			                                   memberXml,
			                                   generatedComment,
			                                   projectFile,
			                                   region,
			                                   isInline,
			                                   format);

			return memberXml;
		}

		/// <summary>
		/// Ignores the rules and inserts the exclude markup whether the member is a method or a
		/// constructor.
		/// </summary>
		public override string GetTypeTemplate(bool format) {
			string memberXml = CommentGeneratorBase.ExcludeMarkup;

			DocCommentUpdater.InsertDocComment(element,
			                                   language2,
			                                   owner2,
			                                   memberXml,
			                                   generatedComment,
			                                   projectFile,
			                                   region,
			                                   isInline,
			                                   format);

			return memberXml;
		}

		public override void InsertComment(EnvDTE.TextSelection textSelection) {
			if (owner2 is ITypeScriptMethod) {
				CommentToggler.ToggleComment(textSelection, false);
			}
		}

		#endregion Public Methods
	}
}
