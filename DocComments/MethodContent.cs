/*
 * Builds and inserts XML doc comments for methods, constructors and operators, starting either
 * from a reflected IMethod or from a Visual Studio CodeFunction2. Each constructor records the
 * parameter rule arguments, the method's own type parameters and the constructor, operator and
 * extension flags. BuildComment returns a preset comment if one exists; otherwise it sends these
 * values to the configured constructor rules or method rules and renders the result with
 * XmlDocBuilder. InsertComment and InsertTemplate hand text to DocCommentInserter, and Signature
 * looks up the inherited doc comment on first use and caches it.
 */
namespace DocComments
{
    using System;
    using System.IO;
    using EnvDTE;
    using EnvDTE80;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.GhostDoc;
    using TalreLio.LorvoLor;

    internal class MethodContent : CodeMemberComment
    {
		/// <summary>
		/// The method's own generic parameter names, passed to the method rule next to the base
		/// class's TypeParameters value.
		/// </summary>
		private string[] typeParameters;
        /// <summary>
        /// One entry per parameter, in declaration order; the rule args read these entries.
        /// </summary>
        private ParameterRuleArgs[] methodParams;
		/// <summary>
		/// Chooses between constructor rules and method rules in BuildComment, and between the two
		/// code-model lookups in Signature.
		/// </summary>
		private bool isConstructor;
		private bool isOperator;
		private bool isExtension;

        /// <summary>
        ///		Initializes a new instance of the <see cref="MethodContent"/> class.
        /// </summary>
		/// <param name="namespaceName">The comment namespaceName.</param>
		/// <param name="method">The method.</param>
		public MethodContent(
			CommentContext namespaceName, 
			IMethod method,
            bool addOrIncreaseInheritdoc, 
            bool addParam) : 
            base(namespaceName, method, addOrIncreaseInheritdoc, addParam)
		{
			isExtension = method.IsExtension;
			entityName = method.DisplayName;
			typeParameters = TopicWriter.GetTypeParameterNames(method);

			// Starts as an empty array, so methodParams is never null when the IMethod has no
			// parameter collection.
			methodParams = new ParameterRuleArgs[0];
			ParameterCollection methodParameters = method.Parameters;
			if (methodParameters != null)
			{
				int count = methodParameters.Count;
				methodParams = new ParameterRuleArgs[count];
				for (int i = 0; i < count; i++)
				{
					IParameter parameter = methodParameters[i];
					bool isParameterNullable = false;
					// A parameter without a return type counts as not nullable.
					if (parameter.ReturnType != null)
					{
						isParameterNullable = parameter.ReturnType.IsNullable;
					}

					methodParams[i] = new ParameterRuleArgs(
						GetConfiguration(),
						GetTypeName(parameter.ReturnType, method),
						isParameterNullable,
						parameter.Name,
						(int)parameter.Modifier, 
						language);
				}
			}

			// A member flagged as a destructor is treated as an ordinary method, even if it is
			// also flagged as a constructor.
			isConstructor = method.IsConstructor && !method.IsDestructor;
			if (!isConstructor)
			{
				// _name is the raw name that BuildComment checks for null; entityName is the
				// display form that the method rule receives.
				_name = method.DisplayName;
				if (method is IOperator)
				{
					isOperator = true;
					if (language == CodeLanguage.CSharp)
					{
						// Only C# gets the "operator " prefix on the raw name. entityName is set
						// separately below, e.g. display name "+" gives "operator +".
						_name = "operator " + _name;
					}

					IOperator baseOperator = method as IOperator;
					if (baseOperator != null)
					{
						// Conversion operators return early because their entityName already carries
						// "explicit" or "implicit".
						if (baseOperator.Cast == OperatorConversion.Explicit)
						{
							entityName = "explicit operator " + baseOperator.DisplayName;
							return;
						}

						if (baseOperator.Cast == OperatorConversion.Implicit)
						{
							entityName = "implicit operator " + baseOperator.DisplayName;
							return;
						}

						// For example, display name "-" gives entityName "operator -" for every
						// language.
						entityName = "operator " + baseOperator.DisplayName;
					}
				}
			}
		}

        /// <summary>
        ///		Initializes a new instance of the <see cref="MethodContent"/> class.
        /// </summary>
		/// <param name="namespaceName">The comment namespaceName.</param>
		/// <param name="method">The CodeElement.</param>
        /// <param name="language">The language used.</param>
        public MethodContent(
            CommentContext namespaceName, 
            CodeFunction2 method, 
            CodeLanguage language,
            bool addOrIncreaseInheritdoc, 
            bool addParam) : 
            base(
                namespaceName, 
                method, 
                language, 
                method.Access, 
                method.DocComment, 
                method.Name, 
                method.Type,
				addOrIncreaseInheritdoc, 
				addParam)
        {
            // The project file is stored so that the insert methods can write into it.
            currentFileContent = namespaceName.GetProjectFile();

			if (language == CodeLanguage.CPlusPlus)
			{
				if (currentFileContent != null)
				{
					// Only for a C++ .h file whose existing comment is empty is the comment read
					// again through CodeModelHelper.
					if (string.Equals(Path.GetExtension(currentFileContent.Name).ToLowerInvariant(), ".h") && string.IsNullOrEmpty(existingComment))
					{
						if (string.IsNullOrEmpty(existingComment))
						{
							existingComment = CodeModelHelper.GetDocComment(method);
						}
					}
				}
			}

			if (method.IsShared)
			{
				// A shared method's modifiers are rebuilt from its access level plus Static,
				// replacing the value set by the base constructor.
				MemberModifiers modifiers = CodeCommentBase.PrepareMemberModifiers(method.Access);
				modifiers |= MemberModifiers.Static;
				this.modifiers = (int)modifiers;
			}

			// If FunctionKind throws, isConstructor stays false and the method is handled as a
			// normal method.
			try
			{
				isConstructor = method.FunctionKind == vsCMFunction.vsCMFunctionConstructor;
				if (language == CodeLanguage.CPlusPlus)
				{
					// C++ tests the constructor bit instead of equality, so a kind that combines
					// the constructor flag with other flags still counts as a constructor.
					isConstructor = (method.FunctionKind & vsCMFunction.vsCMFunctionConstructor) == vsCMFunction.vsCMFunctionConstructor;
				}
			}
			catch (Exception)
			{
			}

			isExtension = CodeModelHelper.IsExtensionMethod(method, language);
			ReturnNullable = CodeModelHelper.IsNullableType(method.Type);
			CodeElements parameters = method.Parameters;
			int parameterCount = parameters.Count;
			methodParams = new ParameterRuleArgs[parameterCount];
			for (int i = 0; i < parameters.Count; i++)
			{
				// EnvDTE's CodeElements.Item is 1-based, so index i reads item i + 1.
				CodeParameter2 parameter = (CodeParameter2)parameters.Item((i + 1));
				string parameterType = CodeModelHelper.GetTypeName(parameter.Type);
				string parameterName = parameter.Name;

				methodParams[i] = new ParameterRuleArgs(
					GetConfiguration(),
					parameterType, 
					CodeModelHelper.IsNullableType(parameter.Type), 
					parameterName, 
					CodeModelHelper.GetParameterModifiers(parameter, language), 
					language);
			}

			typeParameters = CodeModelHelper.GetFunctionTypeParameters(method, language);
			if (!isConstructor)
			{
				try
				{
					// On this path only _name gets the prefix; entityName is not rewritten as it
					// is for IMethod, and a failure leaves isOperator false.
					if (method.FunctionKind == vsCMFunction.vsCMFunctionOperator)
					{
						isOperator = true;
						if (language == CodeLanguage.CSharp)
						{
							_name = "operator " + _name;
						}
					}
				}
				catch (Exception)
				{
				}
			}
        }

		/// <summary>
		/// Builds the comment and inserts it.
		/// </summary>
		/// <returns>The inserted comment; otherwise, <c>null</c>.</returns>
		public override string InsertComment(bool cleanupTypes)
		{
			string searchSignature = BuildComment();
			if (searchSignature == null)
			{
				return null;
			}

			DocCommentInserter.InsertDocComment(
				namespaceName,
				language,
				member,
				searchSignature,
				existingComment,
				currentFileContent,
				commentStart,
				isXml,
                cleanupTypes);

			return searchSignature;
		}
 
		/// <summary>
		/// Builds the comment text.
		/// </summary>
		/// <returns>The comment text; otherwise, <c>null</c>.</returns>
		public override string BuildComment()
		{
			if (!string.IsNullOrEmpty(GetPresetComment()))
			{
				return GetPresetComment();
			}

			if (_name == null)
			{
				return null;
			}

            // Signature computes its value at most once, so this assignment reuses the cached doc
            // comment after the first call.
            detailedSignature = Signature;
			if (member is IMethod)
			{
				// Identifier usages are collected only for reflected methods; for code-model
				// members AttributeMap keeps its current value.
				AttributeMap = Analysis.MemberReferenceCollector.CollectIdentifierUsages((IMethod)member);
			}

			string memberDeclaration = string.Empty;
			if (isConstructor)
			{
				ConstructorRuleArgs ruleArgs = new ConstructorRuleArgs(
					GetConfiguration(),
					ParentKind,
					ParentFullName,
					TypeParameters,
					modifiers,
					methodParams,
					existingComment,
					detailedSignature,
					language,
					AttributeMap);
				ConstructorRule rule = GetConfiguration().ConstructorRules.FindMatchingRule(ruleArgs);
				if (rule == null)
				{
					// The configuration must hold a matching constructor rule; a rule set without
					// one stops comment generation with this exception.
					throw new RuleException("No default rule for constructors found.");
				}

				memberDeclaration = XmlDocBuilder.BuildForConstructor(rule, ruleArgs);
			}
			else
			{
				// entityName is passed here, so an operator rule sees, for example, "implicit
				// operator int" instead of the raw name.
				MethodRuleArgs ruleArgs = new MethodRuleArgs(
					GetConfiguration(),
					ParentKind,
					ParentFullName,
					TypeParameters,
					modifiers,
					ReturnTypeName,
					ReturnNullable,
					entityName,
					typeParameters,
					methodParams,
					existingComment,
					detailedSignature,
					language,
					AttributeMap);
				MethodRule rule = GetConfiguration().MethodRules.FindMatchingRule(ruleArgs);
				if (rule == null)
				{
					throw new RuleException("No default rule for methods found.");
				}

				memberDeclaration = XmlDocBuilder.BuildForMethod(rule, ruleArgs);
			}

			return memberDeclaration;
		}

		public override string Signature
		{
			get
			{
				// The lookup runs once for IMethod or CodeFunction2 members; for any other member
				// the flag stays false and the current detailedSignature is returned.
				if (!declarationIsSet)
				{
					if (member is IMethod)
					{
						detailedSignature = DocCommentHelper.GetInheritedDocComment((IMethod)member, language);
						declarationIsSet = true;
					}
					else if (member is CodeFunction2)
					{
						if (isConstructor)
						{
							// Code-model constructors use the event-based lookup; every other
							// CodeFunction2 member uses the element-based lookup.
							detailedSignature = DocCommentHelper.GetDocCommentFromCodeEvent((CodeFunction2)member, language);
						}
						else
						{
							detailedSignature = DocCommentHelper.GetDocCommentFromCodeElement((CodeFunction2)member, language);
						}

						declarationIsSet = true;
					}
				}

				return detailedSignature;
			}
		}

		/// <summary>
		/// Exposes the method's own type parameter names, which differ from the inherited
		/// TypeParameters.
		/// </summary>
		public string[] TypeParameters2
		{
			get
			{
				return typeParameters;
			}
		}

		public bool IsExtensionMethod
		{
			get
			{
				return isExtension;
			}
		}

		public bool IsOperator
		{
			get
			{
				return isOperator;
			}
		}

		/// <summary>
		/// Returns the internal array itself, so callers share the same array that the rule args
		/// use.
		/// </summary>
		public ParameterRuleArgs[] ParameterRules
		{
			get
			{
				return methodParams;
			}
		}

		/// <summary>
		/// Inserts the comment template.
		/// </summary>
		/// <returns>The inserted template.</returns>
		public override string InsertTemplate(bool cleanupTypes)
		{
			// The fixed template is inserted without running any rules, so unlike InsertComment
			// this method never returns null.
			string template = CodeCommentBase.Template;

			DocCommentInserter.InsertDocComment(
				namespaceName,
				language,
				member,
				template,
				existingComment,
				currentFileContent,
				commentStart,
				isXml,
				cleanupTypes);

			return template;
		}

		/// <summary>
		/// Writes the comment at the element header.
		/// </summary>
		/// <param name="selection">The text selection.</param>
		public override void WriteCommentTo(TextSelection selection)
		{
			// Class-content members get the active point without a header position; every other
			// member is cast to CodeFunction2 to find its header.
			if (member is IClassContent)
			{
				CommentWriter.SetActivePoint(selection, false);
				return;
			}

			CommentWriter.SetActivePoint(selection, false, ((CodeFunction2)member).GetStartPoint(vsCMPart.vsCMPartHeader));
		}
	}
}
