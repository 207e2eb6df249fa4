/*
 * Builds and inserts documentation comments for TypeScript properties and indexers. The
 * constructor records whether the member is an ITypeScriptIndexer, which accessors it has, its
 * return type and parent, and for indexers one ParameterRuleArgs per index parameter.
 * GetSummaryTemplate uses these values to choose the indexer or property rules, find a matching
 * rule and build the text with DocCommentBuilder2, and GetMemberTemplate then writes that text
 * into the document. GetTypeTemplate inserts the exclude markup, and InsertComment toggles a
 * comment at the selection for property owners.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;
using System;

namespace DocumentationMaintenance {
	internal class TypeScriptPropertyDocumenter : CodeMemberComment {

		#region Private Fields

		/// <summary>
		/// Set once from the member's runtime type; decides whether index parameters are collected
		/// and which branch GetSummaryTemplate takes.
		/// </summary>
		private bool _isIndexer;
		/// <summary>
		/// The two accessor flags are read only in the property branch, where they are folded into
		/// a single Accessors value.
		/// </summary>
		private bool _canGet;
		private bool _canSet;
		private ParameterRuleArgs[] _parameters;

		#endregion Private Fields

		#region Constructors

		public TypeScriptPropertyDocumenter(ProjectFileContext context, ITypeScriptProperty member, bool refresh, bool includeParametersWithFormatString) :
			base(context, member, member.Name, refresh, includeParametersWithFormatString, CodeLanguage.TypeScript) {
			_isIndexer = (member is ITypeScriptIndexer);
			_canGet = member.CanGet;
			_canSet = member.CanSet;

			ReturnType = member.ReturnType != null ? member.ReturnType.FullName : string.Empty;
			ParentFullName = member.Parent != null ? member.Parent.FullyQualifiedName : string.Empty;

			// Plain properties keep this empty array, so GetParameterRules and PropertyRuleArgs
			// get zero parameters rather than null.
			_parameters = new ParameterRuleArgs[0];

			if (_isIndexer) {
				// The cast cannot fail here because _isIndexer came from an is-check on the same
				// member.
				TypeScriptParameterCollection parameters = ((ITypeScriptIndexer) member).Parameters;

				if (parameters != null) {
					int count = parameters.Count;
					_parameters = new ParameterRuleArgs[count];

					for (int i = 0; i < count; i++) {
						ITypeScriptParameter parameter = parameters[i];

						// Unlike the method documenter, a parameter with no type passes null as
						// its type name here; a missing name still becomes an empty string.
						_parameters[i] = new ParameterRuleArgs(Rules(),
						                                       parameter.ReturnType != null ? parameter.ReturnType.FullName : null,
						                                       false,
						                                       parameter.Name ?? string.Empty,
						                                       0,
						                                       language2);
					}
				}
			}
		}

		#endregion Constructors

		#region Public Methods

		public ParameterRuleArgs[] GetParameterRules() {
			return _parameters;
		}

		public override string GetSummaryTemplate() {
			if (!string.IsNullOrEmpty(ContentSeparator())) {
				return ContentSeparator();
			}

			// This constructor does not assign sourceText, so this check sees whatever value the
			// field already holds.
			if (sourceText == null) {
				return null;
			}

			string result = string.Empty;

			if (_isIndexer) {
				// Indexer arguments carry the index parameters but no source text, and they ignore
				// _canGet and _canSet.
				IndexerRuleArgs args = new IndexerRuleArgs(Rules(),
				                                           ParentKind,
				                                           ParentFullName,
				                                           TypeParameters,
				                                           lineIndex,
				                                           ReturnType,
				                                           IsReturnNullable,
				                                           _parameters,
				                                           Accessors.GetAndSet,
				                                           generatedComment,
				                                           defaultText,
				                                           language2,
				                                           ExtraTags);

				TypeScriptIndexerRule rule = Rules().TypeScriptIndexerRules.FindMatchingRule(args);

				if (rule == null) {
					throw new Exception("No default rule for indexers found.");
				}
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
				result = DocCommentBuilder2.BuildDocComment(element, rule, args, owner2);
			}
			else {
				// A property with both accessors is passed as Accessors.GetAndSet. Indexers always
				// pass Accessors.GetAndSet.
				PropertyRuleArgs args = new PropertyRuleArgs(Rules(),
				                                             ParentKind,
				                                             ParentFullName,
				                                             TypeParameters,
				                                             lineIndex,
				                                             ReturnType,
				                                             IsReturnNullable,
				                                             sourceText,
				                                             _parameters,
				                                             _canGet && _canSet ? Accessors.GetAndSet : _canGet ? Accessors.Get : _canSet ? Accessors.Set : Accessors.None,
				                                             generatedComment,
				                                             defaultText,
				                                             language2,
				                                             ExtraTags);

				// The accessor value above is chosen case by case: a read-only property, with
				// _canGet true and _canSet false, yields Accessors.Get, a write-only one yields
				// Accessors.Set, and one with neither accessor yields Accessors.None.
				TypeScriptPropertyRule rule = Rules().TypeScriptPropertyRules.FindMatchingRule(args);

				if (rule == null) {
					throw new Exception("No default rule for properties found.");
				}

				// Here too the rule must exist before the exclude and inheritdoc checks run, so a
				// missing property rule throws first.
				if (CommentGeneratorBase.IsExcludeTag(generatedComment) || CommentGeneratorBase.IsInheritDocTag(generatedComment)) {
					return null;
				}
				if (IsExcluded()) {
					if (!rule.Enabled) {
						return null;
					}
				}
				result = DocCommentBuilder2.BuildDocComment(element, rule, args, owner2);
			}

			return result;
		}

		/// <summary>
		/// Returns null without touching the document when no summary was built; otherwise it
		/// inserts the text and returns the same string.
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
		/// Writes the exclude markup for properties and indexers alike, without consulting any
		/// rule.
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
			if (owner2 is ITypeScriptProperty) {
				CommentToggler.ToggleComment(textSelection, false);
			}
		}

		#endregion Public Methods
	}
}
