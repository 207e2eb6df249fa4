/*
 * Builds an XML documentation comment for a property or indexer and inserts it into source code.
 * Each constructor takes the member from a different code model: a parsed IPropertyBase, an EnvDTE
 * CodeProperty, or a symbol reached through reflection. Each one fills the same fields: the
 * accessor kind, whether the member can be read or written, whether it is an indexer, and the
 * index parameters as ParameterRuleArgs. GetSummaryTemplate uses those fields to choose an indexer
 * or property rule and build the text. GetMemberTemplate inserts that text into the code, while
 * GetTypeTemplate inserts exclude markup instead.
 */
using System;
using System.Collections;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using System.Reflection;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Contains code to generate documentation for properties.
	/// </summary>
	internal class PropertyDocumentTemplate : CodeMemberComment
	{
		/// <summary>
		/// Placeholder for the type and name of an indexer parameter when the CodeProperty
		/// constructor cannot read that parameter.
		/// </summary>
		private const string Error = "ERROR";
		private Accessors accessors;
		private bool isIndexer;

		private bool canRead;
		public bool IsReadable
		{
			get { return canRead; }
		}

		private bool canWrite;
		public bool IsWritable
		{
			get { return canWrite; }
		}

		/// <summary>
		/// Set to an empty array by the first constructor. The CodeProperty constructor assigns it
		/// only for indexers, and the reflection constructor only when parameters are found, so
		/// otherwise it stays null.
		/// </summary>
		private ParameterRuleArgs[] indexParameters;
		/// <summary>
		/// Hands out the array held by this template itself, not a copy.
		/// </summary>
		public ParameterRuleArgs[] GetParameterRules
		{
			get { return indexParameters; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyDocumentTemplate" /> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="member">The member.</param>
		/// <param name="isVB">If set to <c>true</c> the code is written in VB.</param>
		/// <param name="maskTodo">If set to <c>true</c> the {TODO} text of the member is masked.</param>
		public PropertyDocumentTemplate(ProjectFileContext context, IPropertyBase member,
			bool isVB, bool maskTodo)
			: base(context, member, isVB, maskTodo)
		{
			accessors = PropertyAccessorsHelper.FilterAccessors(member);
			canRead = member.CanGet;
			canWrite = member.CanSet;
			isIndexer = member is IIndexer;
			// Gives an empty array rather than null when member.Parameters is null, so the rule
			// arguments see zero parameters.
			indexParameters = new ParameterRuleArgs[0];

			ParameterCollection parameters = member.Parameters;
			// DeclarationParameters replaces the collection only for an IProperty in a C# unit
			// whose Parameters is non-null but empty; in every other case the original collection
			// is kept.
			if (member is IProperty)
			{
				if (member.Unit != null)
				{
					if (member.Unit.Language == ProjectLanguage.CSharp)
					{
						if (parameters != null)
						{
							if (parameters.Count == 0)
							{
								parameters = ((IProperty)member).DeclarationParameters;
							}
						}
					}
				}
			}
			// Builds one entry per parameter, in the same order; for example, two parameters give
			// an array of length 2.
			if (parameters != null)
			{
				int count = parameters.Count;
				indexParameters = new ParameterRuleArgs[count];
				for (int i = 0; i < count; i++)
				{
					IParameter parameter = parameters[i];
					bool isNullable = false;
					// A parameter with no return type is treated as not nullable.
					if (parameter.ReturnType != null)
					{
						isNullable = parameter.ReturnType.IsNullable;
					}
					indexParameters[i] = new ParameterRuleArgs(
						Rules(), GetReturnTypeName(parameter.ReturnType, member),
						isNullable, parameter.Name,
						(int)parameter.Modifier, language2);
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyDocumentTemplate" /> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="member">The member.</param>
		/// <param name="language">The language.</param>
		/// <param name="isCSS">If set to <c>true</c> the code is written in CodeStyle.</param>
		/// <param name="maskTodo">If set to <c>true</c> the {TODO} text of the member is masked.</param>
		public PropertyDocumentTemplate(ProjectFileContext context,
			CodeProperty member, CodeLanguage language, bool isCSS,
			bool maskTodo)
			: base(context, member, language, member.Access, member.DocComment, member.Name, member.Type, isCSS, maskTodo)
		{
			accessors = CodeDomHelper.GetPropertyAccessors(member);

			// Get gives read only, Set gives write only, and GetAndSet gives both; any other
			// accessor value leaves both flags false.
			canRead = accessors == Accessors.Get || accessors == Accessors.GetAndSet;
			canWrite = accessors == Accessors.Set || accessors == Accessors.GetAndSet;
			IsReturnNullable = CodeDomHelper.IsNullableType(member.Type);

			// Indexers are recognised by name: "this" or a name ending in ".this" for C#, such as
			// "Foo.this", and "Item" or a name ending in ".Item" for Basic.
			if ((language == CodeLanguage.CSharp && (member.Name == "this" || member.Name.EndsWith(".this")))
				|| (language == CodeLanguage.Basic && (member.Name == "Item" || member.Name.EndsWith(".Item"))))
			{
				isIndexer = true;
				// These placeholders remain if no parameter can be read below.
				string typeName = Error;
				string paramName = Error;

				CodeFunction getter = null;
				// Any exception thrown while reading Getter is swallowed, leaving getter null so
				// the Error placeholders stand for C# and C++.
				try
				{
					getter = member.Getter;
				}
				catch
				{
				}
				int modifier = 0;
				bool isNullable = false;
				switch (language)
				{
					case CodeLanguage.CSharp:
					case CodeLanguage.CPlusPlus:
						if (getter != null)
						{
							// EnvDTE collections start at 1, so this reads the first getter
							// parameter only. For C# and C++, the modifier stays 0 and nullable
							// stays false.
							CodeParameter param = (CodeParameter)getter.Parameters.Item(1);
							typeName = CodeDomHelper.GetTypeName(param.Type);
							paramName = param.Name;
						}
						break;
					case CodeLanguage.Basic:
						// For Basic, parameters come from CodeProperty2, and the loop keeps the
						// first element that is a CodeParameter and then stops.
						CodeElements memberParameters = ((CodeProperty2)member).Parameters;
						for (int i = 1; i <= memberParameters.Count; i++)
						{
							CodeParameter param = memberParameters.Item(i) as CodeParameter;
							if (param != null)
							{
								typeName = CodeDomHelper.GetTypeName(param.Type);
								paramName = param.Name;
								modifier = CodeDomHelper.GetParameterModifiers(param, language);
								isNullable = CodeDomHelper.IsNullableType(param.Type);
								break;
							}
						}

						break;
				}

				// Holds exactly one entry, however many index parameters the member declares.
				indexParameters = new ParameterRuleArgs[1];

				indexParameters[0] = new ParameterRuleArgs(
					Rules(), typeName, isNullable, paramName,
					modifier, language);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyDocumentTemplate" /> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="member">The member.</param>
		/// <param name="adapter">The adapter.</param>
		/// <param name="language">The language.</param>
		/// <param name="maskTodo">If set to <c>true</c> the {TODO} text of the member is masked.</param>
		public PropertyDocumentTemplate(ProjectFileContext context, object member,
			object adapter, CodeLanguage language, bool maskTodo)
			: base(context, member, ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { member, adapter, null }), adapter, language, maskTodo)
		{
			// SourceSymbol comes from the GetDeclaredSymbol call in the base constructor. If it is
			// null or not a property symbol, nothing here is set: the flags stay false and
			// indexParameters stays null.
			if (SourceSymbol != null)
			{
				if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(SourceSymbol.GetType()))
				{
					defaultText = InheritedDocCommentHelper.GetWithRoslyn(SourceSymbol, adapter, language);
					// The writer is fetched from the service manager and cast directly to
					// ApiTopicWriter.
					ApiTopicWriter writer = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
					if ((bool)PropertySymbolAccessor.IsIndexerProperty().GetValue(SourceSymbol, null))
					{
						isIndexer = true;
					}

					accessors = writer.GetPreferredAccessor(SourceSymbol);
					canRead = accessors == Accessors.Get || accessors == Accessors.GetAndSet;
					canWrite = accessors == Accessors.Set || accessors == Accessors.GetAndSet;

					// ExtraTags are mapped from the symbol's declaring syntax references.
					ExtraTags = writer.GetMemberMappings(member, SymbolReflection.DeclaringSyntaxReferencesProperty().GetValue(SourceSymbol, null) as IEnumerable, language);
					object propertyType = PropertySymbolAccessor.PropertyTypeProperty().GetValue(SourceSymbol, null);
					ReturnType = writer.GetTrimmedName(propertyType);
					IsReturnNullable = writer.IsNullableType(propertyType);

					IEnumerable detailParameters = PropertySymbolAccessor.ParametersProperty().GetValue(SourceSymbol, null) as IEnumerable;

					if (detailParameters != null)
					{
						// The array size comes from reflecting Length on the parameter collection,
						// and the loop below fills it in enumeration order using the number
						// counter.
						this.indexParameters = new ParameterRuleArgs[(int)TalreLio.Core.Utils.ReflectionUtility.GetProperty("Length", detailParameters)];

						int number = 0;
						IEnumerator enumerator = detailParameters.GetEnumerator();
						while (enumerator.MoveNext())
						{
							object detailParameter = enumerator.Current;
							string name = (string)SymbolReflection.NameProperty().GetValue(detailParameter, null);
							// Stays empty when the parameter symbol has no type.
							string typeName = string.Empty;
							object returnType = ParameterSymbolReflection.GetSymbolType().GetValue(detailParameter, null);
							if (returnType != null)
							{
								typeName = writer.GetTrimmedName(returnType);
							}
							this.indexParameters[number++] = new ParameterRuleArgs(
								Rules(), typeName, writer.IsNullableType(returnType), name,
								writer.GetParameterModifiers(detailParameter), language);
						}
					}
				}
			}
		}

		#region Property DefaultText

		/// <summary>
		/// Gets the inherited default text of the property.
		/// </summary>
		public override string DefaultText()
		{
			{
				// shouldTrimSummary marks that the inherited text has already been fetched, so
				// only the first call looks it up. If owner2 is neither an IPropertyBase nor a
				// CodeProperty, the flag stays false and any defaultText set earlier, such as by
				// the reflection constructor, is returned unchanged.
				if (!shouldTrimSummary)
				{
					if (owner2 is IPropertyBase)
					{
						defaultText = InheritedDocCommentHelper.GetInheritedMemberComment((IPropertyBase)owner2, language2);
						shouldTrimSummary = true;
					}
					else if (owner2 is CodeProperty)
					{
						defaultText = InheritedDocCommentHelper.GetCodeElementComment((CodeProperty)owner2, language2);
						shouldTrimSummary = true;
					}
				}

				return defaultText;
			}
		}

		#endregion

		#region Method GetSummaryTemplate

		/// <summary>
		/// Builds the documentation for the property or indexer from the matching rule.
		/// </summary>
		/// <returns>The documentation, or <c>null</c> when nothing is to be generated.</returns>
		public override string GetSummaryTemplate()
		{
			// A non-empty ContentSeparator short-circuits everything and is returned as the whole
			// result.
			if (!string.IsNullOrEmpty(ContentSeparator()))
			{
				return ContentSeparator();
			}
			// With no source text, nothing is generated.
			if (sourceText == null)
			{
				return null;
			}
			defaultText = DefaultText();
			// For parsed members, ExtraTags is replaced by the type references collected from the
			// member, overriding any mappings set by a constructor.
			if (owner2 is IPropertyBase)
			{
				ExtraTags = TypeReferenceCollector.CollectReferences((IPropertyBase)owner2);
			}

			string result = string.Empty;
			if (isIndexer)
			{
				IndexerRuleArgs args = new IndexerRuleArgs(Rules(), ParentKind, ParentFullName, TypeParameters, lineIndex, ReturnType, IsReturnNullable, indexParameters, accessors, generatedComment, defaultText, language2, ExtraTags);
				// The rule lookup runs before the exclusion checks, so a missing rule throws even
				// for a member whose comment would later be skipped.
				IndexerRule rule = Rules().IndexerRules.FindMatchingRule(args);
				if (rule == null)
				{
					throw new InvalidOperationException("No default rule for indexers found.");
				}
				// An existing exclude or inheritdoc tag means no new documentation is generated.
				if (IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
				{
					return null;
				}
				// An excluded member is still documented when its matching rule is enabled; only a
				// disabled rule makes it return null.
				if (IsExcluded())
				{
					if (!rule.Enabled)
					{
						return null;
					}
				}
				// IsCommentTarget decides whether the builder receives this template or the
				// underlying owner2 element.
				if (IsCommentTarget(owner2))
				{
					result = DocCommentBuilder2.BuildDocComment(element, rule, args, this);
				}
				else
				{
					result = DocCommentBuilder2.BuildDocComment(element, rule, args, owner2);
				}
			}
			else
			{
				// Unlike the indexer case, the property arguments also carry sourceText.
				PropertyRuleArgs args = new PropertyRuleArgs(Rules(), ParentKind, ParentFullName, TypeParameters, lineIndex, ReturnType, IsReturnNullable, sourceText, indexParameters, accessors, generatedComment, defaultText, language2, ExtraTags);
				PropertyRule rule = Rules().PropertyRules.FindMatchingRule(args);
				if (rule == null)
				{
					throw new InvalidOperationException("No default rule for properties found.");
				}
				if (IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
				{
					return null;
				}
				if (IsExcluded())
				{
					if (!rule.Enabled)
					{
						return null;
					}
				}
				if (IsCommentTarget(owner2))
				{
					result = DocCommentBuilder2.BuildDocComment(element, rule, args, this);
				}
				else
				{
					result = DocCommentBuilder2.BuildDocComment(element, rule, args, owner2);
				}
			}
			return result;
		}

		#endregion

		#region Method GetMemberTemplate

		/// <summary>
		/// Builds the documentation and inserts it into the code.
		/// </summary>
		///	<param name="whidbeyStyle">Specifies whether to use VS2005 XML documentation style.</param>
		/// <returns>The documentation.</returns>
		public override string GetMemberTemplate(bool whidbeyStyle)
		{
			// A null summary is passed straight back and nothing is inserted.
			string result = GetSummaryTemplate();
			if (result == null)
			{
				return null;
			}
			DocCommentUpdater.InsertDocComment(element, language2, owner2, result, generatedComment, projectFile, region, isInline, whidbeyStyle);
			return result;
		}

		#endregion

		#region Method GetTypeTemplate

		/// <summary>
		/// Inserts the exclude markup into the code.
		/// </summary>
		///	<param name="whidbeyStyle">Specifies whether to use VS2005 XML documentation style.</param>
		/// <returns>The exclude markup.</returns>
		public override string GetTypeTemplate(bool whidbeyStyle)
		{
			// Exclude markup is inserted without any rule or tag checks.
			string result = ExcludeMarkup;
			DocCommentUpdater.InsertDocComment(element, language2, owner2, result, generatedComment, projectFile, region, isInline, whidbeyStyle);
			return result;
		}

		#endregion

		#region Method InsertComment

		/// <summary>
		/// Toggles the comment for the element at the selection.
		/// </summary>
		/// <param name="selection">The selection.</param>
		public override void InsertComment(TextSelection selection)
		{
			// Class content and comment targets are toggled at the selection itself.
			if (owner2 is IClassContent || IsCommentTarget(owner2))
			{
				CommentToggler.ToggleComment(selection, false);
				return;
			}
			try
			{
				// Other owners are cast to CodeProperty and toggled at the start of their header.
				// Any exception, including a failed cast, falls back to toggling at the selection.
				CommentToggler.ToggleCommentAt(selection, false, ((CodeProperty)owner2).GetStartPoint(vsCMPart.vsCMPartHeader));
			}
			catch (Exception)
			{
				CommentToggler.ToggleComment(selection, false);
			}
		}

		#endregion
	}
}
