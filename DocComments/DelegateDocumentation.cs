/*
 * Builds documentation comments for delegates from one of two sources: a parsed IDelegate or a
 * CodeDelegate from the Visual Studio code model. Both constructors fill the same state: the
 * return type name and its nullability, the type parameter names, and one ParameterRuleArgs per
 * parameter. BuildComment bundles that state with the modifiers and _name into DelegateRuleArgs,
 * picks a matching DelegateRule and renders the text. InsertComment and InsertTemplate pass that
 * text to DocCommentInserter, which uses the existingComment and commentStart set by the base
 * constructor.
 */
using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;
using CodeElements = EnvDTE.CodeElements;

namespace DocComments
{
	internal class DelegateDocumentation : TypeDocumentation
	{
		// fields
		private string returnType;
		private ParameterRuleArgs[] parameters;
		private bool returnTypeIsNullable;

		public DelegateDocumentation(CommentContext namespaceName, IDelegate type, bool isXml, bool reparse) : base(namespaceName, type, isXml, reparse)
		{
			// The return type name is taken from the delegate itself, with the invoke method
			// passed as context even when that method is null.
			returnType = GetTypeName(type.ReturnType, type.InvokeMethod);

			if (type.InvokeMethod != null)
			{
				typeParameterNames = TopicWriter.GetTypeParameterNames(type.InvokeMethod);
				
				if (type.InvokeMethod.ReturnType != null)
				{
					returnTypeIsNullable = type.InvokeMethod.ReturnType.IsNullable;
				}
			}

			// Starting with an empty array means GetParameterArgs and BuildComment get a
			// zero-length array, not null, when there is no invoke method or no parameter
			// collection.
			parameters = new ParameterRuleArgs[0];
			if (type.InvokeMethod != null)
			{
				var parameterCollection = type.InvokeMethod.Parameters;
				if (parameterCollection != null)
				{
					int count = parameterCollection.Count;
					// This collection is indexed from 0, so slot i matches parameter i directly.
					// For example, two parameters fill slots 0 and 1.
					parameters = new ParameterRuleArgs[count];
					for (int i = 0; i < count; i++)
					{
						IParameter parameter = parameterCollection[i];

						// A parameter with no ReturnType is treated as not nullable.
						bool isNullable = false;
						if (parameter.ReturnType != null)
						{
							isNullable = parameter.ReturnType.IsNullable;
						}

						parameters[i] = new ParameterRuleArgs(
							GetConfiguration(),
							GetTypeName(parameter.ReturnType, type.InvokeMethod),
							isNullable,
							parameter.Name,
							(int)parameter.Modifier,
							language);
					}
				}
			}
		}
		public DelegateDocumentation(CommentContext namespaceName, CodeDelegate type, CodeLanguage language, bool isXml, bool reparse) 
			: base(namespaceName, type, language, type.Access, type.DocComment, type.FullName, isXml, reparse)
		{
			// read parameters
			CodeElements elements = type.Parameters;
			parameters = new ParameterRuleArgs[elements.Count];
			for (int i = 0; i < elements.Count; ++i)
			{
				// EnvDTE collections are 1-based, so parameter i is read at i + 1. For example, the
				// first of two parameters is Item(1). Every parameter is cast to CodeParameter.
				var element = (CodeParameter) elements.Item(i + 1);

				string type2 = CodeModelHelper.GetTypeName(element.Type);
				string _name = element.Name;
				// Despite its name, this holds the parameter's modifiers, passed as the modifier
				// argument.
				var rule = CodeModelHelper.GetParameterModifiers(element, language);

			    parameters[i] = new ParameterRuleArgs(GetConfiguration(),
					type2,
			        CodeModelHelper.IsNullableType(element.Type),
					_name,
					rule,
					language);
			}

			typeParameterNames = CodeModelHelper.GetDelegateTypeParameters(type, language);

			// read invokable method info
			returnType = CodeModelHelper.GetTypeName(type.Type);
			// On this path the return type comes from type.Type rather than from an invoke method.
			returnTypeIsNullable = CodeModelHelper.IsNullableType(type.Type);
		}

		public ParameterRuleArgs[] GetParameterArgs()
		{
			// Returns the stored array itself, so changes made by callers show up in later
			// BuildComment calls.
			return (this.parameters);
		}

		public string GetReturnTypeName()
		{
			return (this.returnType);
		}

		public bool IsReturnNullable()
		{
			return returnTypeIsNullable;
		}

		public override string BuildComment()
		{
			// A non-empty preset comment is returned unchanged, and no rule lookup takes place.
			if (!string.IsNullOrEmpty(GetPresetComment()))
				return GetPresetComment();

			if (_name == null)
			{
				return null;
			}

			var renderArgs = new DelegateRuleArgs(GetConfiguration(),
				modifiers,
				returnType,
				returnTypeIsNullable,
				_name,
				typeParameterNames,
				parameters,
				existingComment,
				language);

			DelegateRule rule = GetConfiguration().DelegateRules.FindMatchingRule(renderArgs);
			if (rule == null)
			{
				throw new InvalidOperationException("No default rule for delegate found.");
			}

			// Unlike the class and enum builders, currentFileContent is not passed here.
			string comment = XmlDocBuilder.BuildForDelegate(rule, renderArgs);
			return comment;
		}

		public override string InsertComment(bool forParentNode)
		{
			string comment = BuildComment();
			if (comment == null)
			{
				return null;
			}

			DocCommentInserter.InsertDocComment(namespaceName,
				language,
				member,
				comment,
				existingComment,
				currentFileContent,
				commentStart,
				isXml,
				forParentNode);

			return comment;
		}

		public override string InsertTemplate(bool forParentNode)
		{
			string comment = Template;
			DocCommentInserter.InsertDocComment(namespaceName,
				language,
				member,
				comment,
				existingComment,
				currentFileContent,
				commentStart,
				isXml,
				forParentNode);

			return comment;
		}

		public override void WriteCommentTo(TextSelection selection)
		{
			if (member is IClassContent)
			{
				// A member that is IClassContent came from the parsed-object constructor.
				// Otherwise it is the CodeDelegate stored by the code-model constructor, and the
				// caret is placed at its header start.
				CommentWriter.SetActivePoint(selection, true);
			}
			else
			{
				CommentWriter.SetActivePoint(selection, true, ((CodeDelegate)member).GetStartPoint(
					vsCMPart.vsCMPartHeader));
			}
		}
	}
}
