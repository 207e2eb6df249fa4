/*
 * Builds and inserts XML documentation comments for a single method, constructor or operator. Each
 * of three constructors reads the member from a different code model: the reflection-style IMethod
 * model, the automation CodeFunction2 model, or a semantic-model symbol read through reflection.
 * All three fill the same fields: constructor/operator/extension flags, generic parameter names
 * and per-parameter rule arguments. GetSummaryTemplate then matches those values against the
 * constructor or method rule set to produce the comment text. GetMemberTemplate inserts that text
 * into the source and returns it.
 */
using System;
using System.Collections;
using System.IO;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;
using IMember = TalreLio.CodeObjectModel.Reflection.IMember;
using IMethod = TalreLio.CodeObjectModel.Reflection.IMethod;
using MemberModifiers = TalreLio.CodeObjectModel.Reflection.MemberModifiers;

namespace DocumentationMaintenance
{
	internal class MemberDocumentation : CodeMemberComment
	{
		#region Fields

		/// <summary>
		/// Compared with the method-kind integer read by reflection from the symbol in the
		/// semantic-model constructor, since the symbol's enum type is not referenced directly.
		/// </summary>
		private const int MethodKindConstructor = 1;
		private const int MethodKindConversion = 2;
		private const int MethodKindUserDefinedOperator = 9;

		/// <summary>
		/// Generic parameter names, exposed as TypeParameters2 and passed to MethodRuleArgs.
		/// </summary>
		private string[] _genericParameters;
		/// <summary>
		/// One entry per parameter, in declaration order; shared by both the constructor and the
		/// method rule arguments.
		/// </summary>
		private ParameterRuleArgs[] _parameters;
		private bool _isConstructor;
		private bool _isOperator;
		private bool _isExtension;

		#endregion

		#region Initialization

		public MemberDocumentation(ProjectFileContext parent, IMethod method, bool comment, bool insert) :
			base(parent, method, comment, insert)
		{
			_isExtension = method.IsExtension;
			identifier = method.DisplayName;
			_genericParameters = HelpTopicWriter.GetTypeParameterNames(method);

			// Starts as an empty array so ParameterRules is non-null even when the model reports
			// no parameter list.
			IParameters ip = method as IParameters;
			_parameters = new ParameterRuleArgs[0];
			if(ip.Parameters != null)
			{
				var parameters = ip.Parameters;
				int numParameters = parameters.Count;
				_parameters = new ParameterRuleArgs[numParameters];

				for(int i = 0; i < numParameters; i++)
				{
					var param = parameters[i];
					bool nullable = false;
					// A parameter without a type model is treated as non-nullable.
					if(param.ReturnType != null)
					{
						nullable = param.ReturnType.IsNullable;
					}

					_parameters[i] = new ParameterRuleArgs(
						Rules(), GetReturnTypeName(param.ReturnType, method),
						nullable, param.Name, (int)param.Modifier, language2);
				}
			}

			// Destructors can also report IsConstructor, so they are excluded here and take the
			// method-rule path.
			_isConstructor = method.IsConstructor && !method.IsDestructor;

			if(!_isConstructor)
			{
				sourceText = method.DisplayName;

				if(method is IOperator)
				{
					_isOperator = true;

					// Only Visual Basic gets the "operator " prefix on sourceText, the name passed
					// to method rules.
					if(language2 == CodeLanguage.Basic)
					{
						sourceText = "operator " + sourceText;
					}

					IOperator op = method as IOperator;
					if(op != null)
					{
						// The identifier spells out the conversion kind; for example, an implicit
						// conversion whose DisplayName is X becomes "implicit operator X".
						if(op.Cast == OperatorConversion.Explicit)
						{
							identifier = "explicit operator " + op.DisplayName;
						}
						else if(op.Cast == OperatorConversion.Implicit)
						{
							identifier = "implicit operator " + op.DisplayName;
						}
						else
						{
							identifier = "operator " + op.DisplayName;
						}
					}
				}
			}
		}

		public MemberDocumentation(ProjectFileContext parent,
		                           CodeFunction2 method,
		                           CodeLanguage commentLanguage,
		                           bool comment,
		                           bool insert) :
			base(parent, method, commentLanguage,
			     method.Access, method.DocComment, method.Name, method.Type,
			     comment, insert)
		{
			projectFile = parent.GetProjectFile();
			if(commentLanguage == CodeLanguage.CPlusPlus)
			{
				if(projectFile != null)
				{
					// Only non-static members in .h files fetch the doc comment from the code
					// element, and only when the base class found none.
					if(Path.GetExtension(projectFile.Name).ToLower() == ".h" && !isStatic)
					{
						if(string.IsNullOrEmpty(generatedComment))
						{
							generatedComment = CodeDomHelper.GetDocComment(method);
						}
					}
				}
			}

			// lineIndex holds a MemberModifiers bit set, and Shared members have Static added. For
			// example, a public Shared function stores the public flags OR Static.
			if(method.IsShared)
			{
				MemberModifiers modifiers = ToMemberModifiers(method.Access);
				modifiers |= MemberModifiers.Static;
				lineIndex = (int)modifiers;
			}

			// Reading FunctionKind can throw for some elements; the exception is swallowed and
			// _isConstructor stays false.
			try
			{
				_isConstructor = (method.FunctionKind == vsCMFunction.vsCMFunctionConstructor);

				if(commentLanguage == CodeLanguage.CPlusPlus)
				{
					// For C++ the kind is tested as a bit mask, so a kind that combines the
					// constructor flag with others still counts as a constructor.
					_isConstructor = ((method.FunctionKind & vsCMFunction.vsCMFunctionConstructor) == vsCMFunction.vsCMFunctionConstructor);
				}
			}
			catch(Exception)
			{
			}

			_isExtension = CodeDomHelper.IsExtensionMethod(method, commentLanguage);

			IsReturnNullable = CodeDomHelper.IsNullableType(method.Type);

			CodeElements parameters = method.Parameters;
			int numParameters = parameters.Count;
			_parameters = new ParameterRuleArgs[numParameters];
			for(int i = 0; i < parameters.Count; i++)
			{
				// The automation Parameters collection is 1-based, so index i reads element i + 1.
				var p = (CodeParameter2)parameters.Item(i + 1);
				var typeFullName = CodeDomHelper.GetTypeName(p.Type);
				var name = p.Name;
				_parameters[i] = new ParameterRuleArgs(
					Rules(), typeFullName, CodeDomHelper.IsNullableType(p.Type), name,
					CodeDomHelper.GetParameterModifiers(p, commentLanguage),
					commentLanguage);
			}

			_genericParameters = CodeDomHelper.GetGenericParameters(method, commentLanguage);

			if(!_isConstructor)
			{
				// try check for an operator
				try
				{
					if(method.FunctionKind == vsCMFunction.vsCMFunctionOperator)
					{
						_isOperator = true;

						if(commentLanguage == CodeLanguage.Basic)
						{
							sourceText = "operator " + sourceText;
						}
					}
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// The base constructor resolves the declared symbol by invoking the reflected
		/// GetDeclaredSymbol with the syntax node, semantic model and a null third argument.
		/// </summary>
		public MemberDocumentation(ProjectFileContext parent, object method, object semanticModel,
		                           CodeLanguage commentLanguage, bool comment) :
			base(parent, method,
			     ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { method, semanticModel, null }),
			     semanticModel, commentLanguage, comment)
		{
			if(SourceSymbol != null)
			{
				// All remaining setup runs only when the symbol is a method symbol; otherwise the
				// flags, generic parameters and parameter rules keep their field defaults.
				if(MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(SourceSymbol.GetType()))
				{
					defaultText = InheritedDocCommentHelper.GetWithRoslyn(SourceSymbol, semanticModel, commentLanguage);
					ApiTopicWriter topicWriter = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));

					object returnType = MethodSymbolAccessor.ReturnTypeProperty().GetValue(SourceSymbol, null);
					int methodKind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(SourceSymbol, null);
					if(methodKind == MethodKindConstructor)
					{
						_isConstructor = true;
					}
					else if(methodKind == MethodKindConversion)
					{
						_isOperator = true;
						// identifier holds the metadata name here. For example, op_Implicit
						// returning a type named Money becomes "implicit operator Money". Without
						// a return type, the symbol's own string form is used.
						if(identifier == "op_Implicit" && returnType != null)
						{
							identifier = "implicit operator " + SymbolReflection.NameProperty().GetValue(returnType, null);
						}
						else if(identifier == "op_Explicit" && returnType != null)
						{
							identifier = "explicit operator " + SymbolReflection.NameProperty().GetValue(returnType, null);
						}
						else if(returnType != null)
						{
							identifier = "operator " + SymbolReflection.NameProperty().GetValue(returnType, null);
						}
						else
						{
							identifier = "operator " + SourceSymbol;
						}
					}
					else if(methodKind == MethodKindUserDefinedOperator)
					{
						_isOperator = true;
						identifier = "operator " + (string)SymbolReflection.NameProperty().GetValue(SourceSymbol, null);
					}

					_isExtension = (bool)MethodSymbolAccessor.IsExtensionMethodProperty().GetValue(SourceSymbol, null);

					ExtraTags = topicWriter.GetMemberMappings(
						method,
						SymbolReflection.DeclaringSyntaxReferencesProperty().GetValue(SourceSymbol, null) as IEnumerable,
						commentLanguage);

					_genericParameters = topicWriter.ToStringArray(
						MethodSymbolAccessor.TypeParametersProperty().GetValue(SourceSymbol, null));

					// Void methods and methods without a return type leave ReturnType and
					// IsReturnNullable as the base class set them.
					if(!(bool)MethodSymbolAccessor.ReturnsVoidProperty().GetValue(SourceSymbol, null) && returnType != null)
					{
						ReturnType = topicWriter.GetTrimmedName(returnType);
						// For async methods returning Task<T>, the documented return type is T.
						// For example, Task<int> yields the trimmed name of int. A non-generic
						// Task has no type arguments, so ReturnType stays the Task name.
						if((lineIndex & (int)MemberModifiers.Async) == (int)MemberModifiers.Async)
						{
							if(SymbolReflection.NameProperty().GetValue(returnType, null).ToString() == "Task")
							{
								IEnumerable typeArguments =
									NamedTypeReflection.TypeArgumentsProperty().GetValue(returnType, null) as IEnumerable;
								if(typeArguments != null)
								{
									foreach(object typeArgument in typeArguments)
									{
										ReturnType = topicWriter.GetTrimmedName(typeArgument);
										break;
									}
								}
							}
						}

						IsReturnNullable = topicWriter.IsNullableType(returnType);
					}

					IEnumerable parameters =
						MethodSymbolAccessor.ParametersProperty().GetValue(SourceSymbol, null) as IEnumerable;
					if(parameters != null)
					{
						// The array size comes from the collection's Length property, and the
						// enumerator then fills slots 0..Length-1 in order.
						int numParameters = (int)TalreLio.Core.Utils.ReflectionUtility.GetProperty("Length", parameters);
						_parameters = new ParameterRuleArgs[numParameters];
						int p = 0;
						IEnumerator enumerator = parameters.GetEnumerator();
						while(enumerator.MoveNext())
						{
							object param = enumerator.Current;
							string name = (string)SymbolReflection.NameProperty().GetValue(param, null);
							string typeFullName = string.Empty;
							object parameterType = ParameterSymbolReflection.GetSymbolType().GetValue(param, null);
							if(parameterType != null)
							{
								typeFullName = topicWriter.GetTrimmedName(parameterType);
							}

							_parameters[p++] = new ParameterRuleArgs(
								Rules(), typeFullName,
								topicWriter.IsNullableType(parameterType),
								name, topicWriter.GetParameterModifiers(param), commentLanguage);
						}
					}
				}
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The inherited comment is fetched on the first call only; shouldTrimSummary records that
		/// it has been fetched. For other owner types, the stored defaultText, possibly set by a
		/// constructor, is returned unchanged.
		/// </summary>
		public override string DefaultText()
		{
			{
				if(!shouldTrimSummary)
				{
					if(owner2 is IMethod)
					{
						defaultText = InheritedDocCommentHelper.GetInheritedMemberComment((IMethod)owner2, language2);
						shouldTrimSummary = true;
					}
					else if(owner2 is CodeFunction2)
					{
						defaultText = InheritedDocCommentHelper.GetCodeElementComment((CodeFunction2)owner2, language2);
						shouldTrimSummary = true;
					}
				}
				return defaultText;
			}
		}

		public string[] TypeParameters2
		{
			get { return _genericParameters; }
		}

		public bool IsExtension
		{
			get { return _isExtension; }
		}

		public bool IsOperator
		{
			get { return _isOperator; }
		}

		public ParameterRuleArgs[] ParameterRules
		{
			get { return _parameters; }
		}

		#endregion

		#region GetSummaryTemplate

		public override string GetSummaryTemplate()
		{
			// A non-empty ContentSeparator() replaces the whole generated summary.
			if(!string.IsNullOrEmpty(ContentSeparator()))
			{
				return ContentSeparator();
			}

			// A null sourceText means no member name to build from, so no summary is produced.
			if(sourceText == null)
			{
				return null;
			}

			defaultText = DefaultText();

			if(owner2 is IMethod)
			{
				// For IMethod owners, collected type references replace any ExtraTags set earlier.
				ExtraTags = TypeReferenceCollector.CollectReferences((IMethod)owner2);
			}

			string summary = string.Empty;
			if(_isConstructor)
			{
				ConstructorRuleArgs crca = new ConstructorRuleArgs(
					Rules(), ParentKind, ParentFullName, TypeParameters, lineIndex, _parameters,
					generatedComment, defaultText, language2, ExtraTags);
				// The rule lookup comes before the exclude/inheritdoc check, so a missing default
				// rule throws even for members that would be skipped.
				ConstructorRule cr = Rules().ConstructorRules.FindMatchingRule(crca);

				if(cr == null)
				{
					throw new Exception("No default rule for constructors found.");
				}

				// An existing exclude or inheritdoc tag means the member keeps its current
				// comment, and null tells callers to insert nothing.
				if(IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
				{
					return null;
				}

				if(IsExcluded())
				{
					// Excluded members are documented only when the matching rule is
					// enabled.
					if(!cr.Enabled)
					{
						return null;
					}
				}
				// Comment targets pass this object to the builder, while other members pass the
				// underlying code element.
				if(IsCommentTarget(owner2))
				{
					summary = DocCommentBuilder2.BuildDocComment(element, cr, crca, this);
				}
				else
				{
					summary = DocCommentBuilder2.BuildDocComment(element, cr, crca, owner2);
				}
			}
			else
			{
				// Unlike constructors, methods also pass the return type, its nullability, the
				// name and the generic parameters to rule matching.
				MethodRuleArgs mrca = new MethodRuleArgs(
					Rules(), ParentKind, ParentFullName, TypeParameters, lineIndex,
					ReturnType, IsReturnNullable, sourceText, _genericParameters,
					_parameters, generatedComment, defaultText, language2, ExtraTags);
				MethodRule mr = Rules().MethodRules.FindMatchingRule(mrca);
				if(mr == null)
				{
					throw new Exception("No default rule for methods found.");
				}

				if(IsExcludeTag(generatedComment) || IsInheritDocTag(generatedComment))
				{
					return null;
				}

				if(IsExcluded())
				{
					// As for constructors, an excluded method is documented only when its matched
					// rule is enabled.
					if(!mr.Enabled)
					{
						return null;
					}
				}
				if(IsCommentTarget(owner2))
				{
					summary = DocCommentBuilder2.BuildDocComment(element, mr, mrca, this);
				}
				else
				{
					summary = DocCommentBuilder2.BuildDocComment(element, mr, mrca, owner2);
				}
			}

			return summary;
		}

		#endregion

		#region GetMemberTemplate

		public override string GetMemberTemplate(bool render)
		{
			// A null summary (excluded, inheritdoc or no name) skips insertion and propagates null
			// to the caller.
			string contentBefore = GetSummaryTemplate();
			if(contentBefore == null)
			{
				return null;
			}

			DocCommentUpdater.InsertDocComment(element, language2, owner2, contentBefore,
			                                   generatedComment, projectFile, region, isInline, render);
			return contentBefore;
		}

		#endregion

		#region GetTypeTemplate

		/// <summary>
		/// Inserts ExcludeMarkup with no rule matching, whatever the member's existing comment.
		/// </summary>
		public override string GetTypeTemplate(bool renderComment)
		{
			string d = ExcludeMarkup;
			DocCommentUpdater.InsertDocComment(
				element, language2, owner2, d, generatedComment, projectFile, region, isInline,
				renderComment);
			return d;
		}

		#endregion

		#region Cursor

		public override void InsertComment(TextSelection ts)
		{
			// Class content and comment targets toggle at the current selection. Any other owner
			// is cast to CodeFunction2, and the toggle happens at the start of its header.
			if(owner2 is IClassContent || IsCommentTarget(owner2))
			{
				CommentToggler.ToggleComment(ts, false);
			}
			else
			{
				CommentToggler.ToggleCommentAt(ts, false, ((CodeFunction2)owner2).GetStartPoint(vsCMPart.vsCMPartHeader));
			}
		}

		#endregion
	}
}
