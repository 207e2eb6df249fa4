namespace TalreLio.CodeItRight.Rules.Usage
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Resources;
	using System.Security;
	using System.Text;

	using TalreLio.CodeItRight.Sdk;
	using TalreLio.CodeItRight.Sdk.Core;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.CodeItRight.Sdk.Core.Utils;
	using TalreLio.CodeItRight.Sdk.Utils;

	/// <summary>
	/// To be CLSC any type that implements <see cref="ISerializable"/>
	/// interface and is not abstract, static and doesn't inherit from
	/// <see cref="Exception"/>, it needs a special deserialization constructor.
	/// </summary>
	[Serializable]
	[ModificationDateAttribute("10/22/2010")]
	[FxCopMapping("Microsoft.Usage", "CA2229:ImplementSerializationConstructors")]
	[CategoryAttribute("TalreLio.Usage")]
	public class ImplementSerializationConstructor : TalreLioUsageRuleBase
  {
		#region Constants

    private const string TITLE = "Implement serialization constructor";
    private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES =
						RuleScopes.IsAbstractType |
						RuleScopes.IsClassType |
						RuleScopes.IsConstArrayType |
						RuleScopes.IsConstructor |
						RuleScopes.IsDynamicArrayType |
						RuleScopes.IsEnumType |
						RuleScopes.IsEventType |
						RuleScopes.IsFieldType |
						RuleScopes.IsFriend |
						RuleScopes.IsInternal |
						RuleScopes.IsMethodType |
						RuleScopes.IsPrivate |
						RuleScopes.IsProperty |
						RuleScopes.IsProtected |
						RuleScopes.IsPublic |
						RuleScopes.IsSealedType |
						RuleScopes.IsStaticMethod |
						RuleScopes.IsStaticType |
						RuleScopes.IsStructType |
						RuleScopes.IsVirtual;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

		#endregion

		/// <summary>
		/// Initializes a new instance of the rule.
		/// </summary>
		public ImplementSerializationConstructor()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		#region Override members

		/// <summary>
		/// Gets the available configurations (labels) of the
		/// <see cref="CorrectionSugestion"/>.
		/// </summary>
		public override  string[] AutoCorrectionOptions
		{
			// The labels returned here must stay in step with the case indexes in Correct. Both
			// the single "Mark ..." option and the "Add ... fields" option map to index 0, and the
			// empty constructor maps to index 1.
			get
			{
				// This state is only set by Check when a constructor exists with the wrong
				// visibility. Check clears it before each type, so it never holds a value left
				// from an earlier violation.
				if (_deserializationConstructor != null)
				{
					if (_deserializationConstructor.Parent.IsSealed)
					{
						if (!_deserializationConstructor.IsPrivate)
						{
							return new string[] { "Mark serialization constructor as Private" };
						}
					}
					else if (!_deserializationConstructor.IsProtected)
					{
						return new string[] { "Mark serialization constructor as Protected" };
					}
				}
				else
				{
					return new string[]
					{
						"Add serialization constructor and add instance fields to the deserialization process",
						"Add empty serialization constructor"
					};
				}

				// No options are offered when the stored constructor already has the required
				// visibility.
				return new string[0];
			}
		}

		#endregion

		/// <summary>
		/// Allows for this rule to check for violation(s).
		/// </summary>
		/// <returns>
		/// True if the violation(s) are found; otherwise false.
		/// </returns>
		public override bool Check(IElementInfo element)
		{
			ITypeMembersInfo type = element as ITypeMembersInfo;
			_deserializationConstructor = null;
			
			// Both conditions use IsAssignableFrom, so the ISerializable test also matches types
			// that only inherit it from a base class. Exception types are left out of this rule.
			if (
				// Abstract classes do not need to check serialization constructor.
				type != null && 
				!type.IsAbstract && 
				!type.IsStatic && 
				!type.IsAssignableFrom("System.Exception") && 
				// Instance classes only!
				type.IsAssignableFrom("System.Runtime.Serialization.ISerializable"))
			{
				// Obtains the deserialization constructor (if exists).
				IMethodInfo method = 
					UsageRuleUtilities.GetDeserializationConstructor(type);
				if (method == null)
				{
					// When the constructor is missing, the violation is only reported if one can
					// be added. That means the type implements ISerializable itself, or its first
					// base type has a non-private deserialization constructor that can be chained.
					return CanAddDeserializationConstrucor(type);
				}
				// Deserialization constructors are special case.
				else if (type.IsSealed)
				{
					// Sealed types need a private constructor, because nothing can derive from
					// them. Unsealed types need a protected one, so that derived classes can chain
					// to it.
					if (!method.IsPrivate)
					{
						// To manage and correct.
						_deserializationConstructor = method;

						// The violation is shown on the constructor itself, not on the class, so
						// the user lands on the member whose visibility is wrong.
						base.SetDisplayedElement(method);

						return true;
					}
				}
				else if (!method.IsProtected )
				{
					// To manage and correct.
					_deserializationConstructor = method;

					base.SetDisplayedElement(method);

					return true;
				}
			}

			return false;
		}

		#region Default properties

		/// <summary>
		/// Gets the ID associated with this rule instance.
		/// The ID is a unique identifier that is automatically assigned
		/// when this rule class is added to a Code It Right package.
		/// It appears in several places:
		/// <list type="bullet">
		///   <item><description>
		///     In the .manifest file included inside of a Code It Right package.
		///   </description></item>
		///   <item><description>
		///     In the RuleViolations.txt file stored in a project under analysis.
		///   </description></item>
		///   <item><description>
		///     In the Code It Right tool window and when adding/removing exceptions.
		///   </description></item>
		/// </list>
		/// </summary>
    public override string ID
    {
      get
      {
        return "US00009";
      }
    }

		/// <summary>
		/// If the rule is supposed to check for violations of a particular type
		/// of code element, that type should be set in this property. For instance,
    /// an Operator Overloading Rule would be designed to check only operators,
    /// so it would set this property to <c>RuleTargets.Operator</c>.<br/><br/>
		/// If this property is not set (it by default returns <c>RuleTargets.None</c>)
		/// the rule will be executed for every possible type available from the
    /// engine.<br/><br/>
		/// It is recommended that you set this property if it is at all possible ,
    /// otherwise the engine may be wasting cycles trying to invoke this rule for
    /// every possible type of code elementMethod.
		/// </summary>
    public override RuleTargets AvailableTargets
    {
			get { return AVAILABLE_TARGETS; }
    }

		/// <summary>
		/// Describes the reason of the violation(s) found in <see cref="Check"/>.
		/// </summary>
		/// <returns>
		/// The description of selected violation.
		/// </returns>
		public override string ViolationDescription
		{
			get
			{
				if (base.Element != null)
				{
					// With no stored constructor, or no project file to render modifiers, the
					// message falls back to the "add constructor" text.
					if (_deserializationConstructor != null &&
						_deserializationConstructor.ProjectFile != null)
					{
						if (_deserializationConstructor.Parent.IsSealed)
						{
							if (!_deserializationConstructor.IsPrivate)
							{
								// The first argument picks the message template. It is 0 for a
								// missing constructor, 1 for an unsealed type and 2 for a sealed
								// type.
								return GetUsageRulesViolationDescription(
										2, // 2 for sealed types.
										_deserializationConstructor.Parent.FullyQualifiedName,
										AmbienceProxy.ConvertModifiers(
											_deserializationConstructor.ProjectFile,
											MemberInfoModifiers.Private));
							}
						}
						else if (!_deserializationConstructor.IsProtected)
						{
							return GetUsageRulesViolationDescription(
										1, // 1 for not sealed types.
										_deserializationConstructor.Parent.FullyQualifiedName,
										AmbienceProxy.ConvertModifiers(
											_deserializationConstructor.ProjectFile,
											MemberInfoModifiers.Protected));
						}
					}
					else
					{
						ITypeMembersInfo type = base.Element as ITypeMembersInfo;
						if (type != null)
						{
							return GetUsageRulesViolationDescription(
										0, // 0 for add serialization constructor.
										type.FullyQualifiedName);
						}
					}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Describes how to use the auto-correction provided by the rule
		/// to solve the problem.
		/// </summary>
		/// <returns>
		/// The description about how to solve the issue.
		/// </returns>
		public override string CorrectDescription
		{
			get
			{
				if (base.Element != null)
				{
					if (_deserializationConstructor != null &&
							_deserializationConstructor.ProjectFile != null)
					{
						if (_deserializationConstructor.Parent.IsSealed)
						{
							if (!_deserializationConstructor.IsPrivate)
							{
								// Both visibility cases share fix template 1 and differ only in
								// the modifier text. Template 0 describes adding a constructor.
								return GetUsageRulesFixDescription(
										1,
										AmbienceProxy.ConvertModifiers(
											_deserializationConstructor.ProjectFile,
											MemberInfoModifiers.Private));
							}
						}
						else if (!_deserializationConstructor.IsProtected)
						{
							return GetUsageRulesFixDescription(
										1,
										AmbienceProxy.ConvertModifiers(
											_deserializationConstructor.ProjectFile,
											MemberInfoModifiers.Protected));
						}
					}
					else
					{
						ITypeMembersInfo type = base.Element as ITypeMembersInfo;
						if (type != null)
						{
							return GetUsageRulesFixDescription(0);
						}
					}
				}

				return string.Empty;
			}
		}

		#endregion 

		#region Correct methods

		/// <summary>
		/// Performs the automatic correction on the selected violation.
		/// </summary>
		/// <returns>
		/// True if auto-correction is successful; otherwise false.
		/// </returns>
		public override bool Correct(int correctionOptionIndex)
    {
      // The base call runs before any correction, whichever index is chosen, including unknown
      // indexes that return false.
      base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				// Index 0 is reached from two states. With a stored constructor it fixes the
				// visibility. With none it adds a constructor and fills it with field restores.
				// This matches the order of the labels in AutoCorrectionOptions.
				case 0: // Mark deserialization constructor as ModifierString
					return Correct_0(base.Element.ToCodeElementInfo());
				// Index 1 is only offered when no deserialization constructor exists, as the
				// second label "Add empty serialization constructor". With a constructor already
				// stored, Correct_1 changes nothing and still returns true.
				case 1: // Add serialization constructor
					return Correct_1(base.Element.ToCodeElementInfo());
				default:
					return false;
			}
		}
		
		#endregion
		
		#region Private methods

		/// <summary>
		/// Corrects the TalreLio.Usage.ImplementSerializationConstructor (US00009)
		/// by adding auto-implementation.
		/// </summary>
		private bool Correct_0(ICodeElementInfo member)
		{
			// Modifies the deserialization constructor visibility.
			if (_deserializationConstructor != null)
			{
				MemberInfoModifiers modifier = _deserializationConstructor.Modifiers;

				if (_deserializationConstructor.Parent.IsSealed)
				{
					if (!_deserializationConstructor.IsPrivate)
					{
						// Only the accessibility bits are replaced, so any other flags are kept.
						RuleUtilities.SetAccessibilityModifiers(
							ref modifier,
							MemberInfoModifiers.Private);

						// Ensures the overriding implementation is removed from the modifier.
						if ((modifier & MemberInfoModifiers.Override) == MemberInfoModifiers.Override)
						{
							// XOR is used here only after the Override bit is confirmed set, so it
							// always clears that bit and never turns it on.
							modifier = modifier ^ MemberInfoModifiers.Override;
						}

						_deserializationConstructor.SetModifier(modifier);
					}
				}
				else if (!_deserializationConstructor.IsProtected)
				{
					RuleUtilities.SetAccessibilityModifiers(
						ref modifier,
						MemberInfoModifiers.Protected);

					_deserializationConstructor.SetModifier(modifier);
				}
			}
			// Add a deserialization constructor.
			else
			{
				ITypeMembersInfo type = member as ITypeMembersInfo;
				if (type != null)
				{
					IProjectFileInfo[] projectFileInfo = type.GetProjectFiles();

					if (projectFileInfo != null && projectFileInfo.Length > 0)
					{
						// Only the first project file gets the new members. For a type split
						// across several files, the code goes there.
						IProjectFileInfo projectFile = projectFileInfo[0];
						// The default constructor is added before the deserialization constructor.
						// This keeps a parameterless constructor available once a constructor with
						// parameters exists.
						AddDefaultConstructorOnDemand(type, projectFile);
						string code =
							PrepareDeserializationConstructorText(type, projectFile, false);
						// The namespace import is added so the generated parameter types resolve.
						SaveCommandUtilities.InsertUsings("System.Runtime.Serialization", type, projectFile);
						type.AddMember(projectFile, code);
						// Update the active element after the modification
						// to turn into the new deserialization constructor for showing
						// it when the user selected this rule and chosen the 1st option.
						base.SetDisplayedElement(
							UsageRuleUtilities.GetDeserializationConstructor(type));
						// Fills the deserialization constructor with the
						// serializable fields achieved automatically.
						IFieldInfo[] fields = UsageRuleUtilities.GetSerializableFields(type);
						// The constructor is looked up again after AddMember so that the field
						// statements go into the newly added method.
						if (fields != null)
						{
							IMethodInfo deserialization =
									UsageRuleUtilities.GetDeserializationConstructor(type);
							int count = fields.Length;
							for (int i = 0; i < count; i++)
							{
								IFieldInfo field = fields[i];
								string sentence =
									IncludeInstanceFieldsInCustomSerializationCorrectly.
										GetCodeToInsertInDeserializationConstructor(
												field, deserialization);

								// If field is below from the deserialization
								// constructor then it needs to be spaced flat.
								if (projectFile.Project.Language.Equals(
											ProjectInfoLanguage.CSharp))
								{
									// In C#, the first statement gets a leading newline and the
									// last one gets a trailing newline. With a single field, both
									// are applied to the same statement. Visual Basic statements
									// are inserted without this padding.
									if (i == 0)
									{
										// First statement gets a new line.
										sentence = Environment.NewLine + sentence;
									}

									if (i == count - 1)
									{
										// Separates from the rest of
										// the class members.
										sentence = sentence + Environment.NewLine;
									}
								}

								deserialization.InsertCodeBlockAtEnd(sentence, null);
							}
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Corrects the TalreLio.Usage.ImplementSerializationConstructor (US00009)
		/// by adding a deserialization constructor.
		/// </summary>
		private bool Correct_1(ICodeElementInfo member)
		{
			if (_deserializationConstructor == null)
			{
				ITypeMembersInfo type = member as ITypeMembersInfo;
				if (type != null)
				{
					IProjectFileInfo[] projectFileInfo = type.GetProjectFiles();

					if (projectFileInfo != null && projectFileInfo.Length > 0)
					{
						IProjectFileInfo projectFile = projectFileInfo[0];
						AddDefaultConstructorOnDemand(type, projectFile);
						string code =
							PrepareDeserializationConstructorText(type, projectFile, true);
						SaveCommandUtilities.InsertUsings("System.Runtime.Serialization", type, projectFile);
						type.AddMember(projectFile, code);
						// Update the active element after the modification
						// to turn into the new deserialization constructor for showing
						// it when the user selected this rule and chosen the 1st option.
						base.SetDisplayedElement(
							UsageRuleUtilities.GetDeserializationConstructor(type));
					}
				}
			}

			return true;
		}

		#endregion

		#region Static members

		/// <summary>
		/// Prepares the full text of the deserialization constructor.
		/// </summary>
		/// <param name="typeInfo">The type where generating the method.</param>
		/// <param name="projectFileInfo">
		/// The project file where generating the method.
		/// </param>
		/// <returns>The method text.</returns>
		internal static string PrepareDeserializationConstructorText(
			ITypeMembersInfo typeInfo,
			IProjectFileInfo projectFileInfo,
			bool addComment)
    {
			ProjectInfoLanguage language = projectFileInfo.Project.Language;
      ResourceManager resourceManager =
        new ResourceManager(
          "TalreLio.CodeItRight.Rules.Usage.Resources.Strings",
          Assembly.GetExecutingAssembly());
      StringBuilder text = new StringBuilder();
			string modifierString = GetModifierString(typeInfo, projectFileInfo);
			string baseConstructorCallString = 
				GetBaseConstructorCallString(typeInfo, projectFileInfo, resourceManager);

			if (language.Equals(ProjectInfoLanguage.CSharp))
      {
        // The C# pattern takes four placeholders: {0} modifier, {1} type name, {2} base call and
        // {3} comment. The Visual Basic pattern takes three, because VB constructors are named New
        // and need no type name.
        text.Append(resourceManager.GetString("DeserializationConstructorCSharpPattern"));

				string commentString = addComment ?
					resourceManager.GetString("DeserializationConstructorCommentCSharpString") :
					string.Empty;

        if (!String.IsNullOrEmpty(text.ToString()))
        {
					string ownerTypeString = typeInfo.Name;
					// The generic arity suffix is cut off, so "Foo`1" becomes "Foo". A constructor
					// is declared with the bare name. A backtick at index 0 is left alone.
					int index = ownerTypeString.IndexOf("`", StringComparison.Ordinal);
					if (index > 0)
					{
						ownerTypeString = ownerTypeString.Substring(0, index);
					}

          return
						string.Format(
							CultureInfo.InvariantCulture,
							text.ToString(),
							modifierString,
							ownerTypeString,
							baseConstructorCallString,
							commentString);
        }
      }
			else if (language.Equals(ProjectInfoLanguage.VisualBasic))
			{
				text.Append(resourceManager.GetString("DeserializationConstructorVBPattern"));

				string commentString = addComment ?
					resourceManager.GetString("DeserializationConstructorCommentVBString") :
					string.Empty;

				if (!String.IsNullOrEmpty(text.ToString()))
				{
					// In Visual Basic, the base call is a statement inside the body rather than an
					// initializer. It is separated by a blank line, and only when there is one.
					if (baseConstructorCallString.Length > 0)
					{
						baseConstructorCallString =
							Environment.NewLine +
							Environment.NewLine +
							baseConstructorCallString;
					}
					return
						string.Format(
							CultureInfo.InvariantCulture,
							text.ToString(),
							modifierString,
							baseConstructorCallString,
							commentString);
				}
			}

      // This is reached for other languages or a missing resource. It returns the raw pattern
      // text, or an empty string, without formatting.
      return text.ToString();
    }

		/// <summary>
		/// Gets the modifier string for the mew deserialization constructor.
		/// </summary>
		/// <param name="typeInfo">The owner type.</param>
		/// <param name="projectFileInfo">The project file info.</param>
		/// <returns>The modifier string.</returns>
		private static string GetModifierString(
			ITypeMembersInfo typeInfo,
			IProjectFileInfo projectFileInfo)
		{
			MemberInfoModifiers modifier = MemberInfoModifiers.None;

			if (typeInfo.IsSealed)
			{
				modifier = MemberInfoModifiers.Private;
			}
			else
			{
				modifier = MemberInfoModifiers.Protected;
			}

			return AmbienceProxy.ConvertModifiers(projectFileInfo, modifier);
		}

		/// <summary>
		/// Returns the first serialization constructor as a string from
		/// the base types to call it inside the new deserialization constructor
		/// chained object.
		/// </summary>
		/// <param name="typeInfo">The owner type.</param>
		/// <returns>The base constructor call string.</returns>
		private static string GetBaseConstructorCallString(
			ITypeMembersInfo typeInfo,
			IProjectFileInfo projectFileInfo,
			ResourceManager resourceManager)
		{
			string baseConstructorCallString = string.Empty;

			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
			if (baseTypes != null && baseTypes.Length > 0)
			{
				int count = baseTypes.Length;
				// Only the first base type that is ISerializable decides the result. If its
				// deserialization constructor is missing or private, no base call is generated,
				// and later base types are not examined.
				for(int i = 0; i < count; i++)
				{
					ITypeMembersInfo attachedTypeInfo =
						baseTypes[i] as ITypeMembersInfo;
					if (attachedTypeInfo != null &&
							// The first serialization constructor
							// found is assumed as the one to call inside serialization
							// constructor.
							attachedTypeInfo.IsAssignableFrom(
								"System.Runtime.Serialization.ISerializable"))
					{
						IMethodInfo deserializationConstructor =
							UsageRuleUtilities.GetDeserializationConstructor(attachedTypeInfo);
						// If found must be not private in order to be chained.
						if (deserializationConstructor == null)
						{
							return baseConstructorCallString;
						}

						if (deserializationConstructor.IsPrivate)
						{
							return baseConstructorCallString;
						}

						ProjectInfoLanguage language = projectFileInfo.Project.Language;
						if (language.Equals(ProjectInfoLanguage.CSharp))
						{
							// The arguments are always the literal names "info" and "context".
							// They must match the parameter names in the constructor patterns.
							return string.Format(
								CultureInfo.InvariantCulture,
								resourceManager.GetString("BaseDeserializationConstructorCallCSharpString"),
								"info",
								"context");
						}
						if (language.Equals(ProjectInfoLanguage.VisualBasic))
						{
							return string.Format(
								CultureInfo.InvariantCulture,
								resourceManager.GetString("BaseDeserializationConstructorCallVBString"),
								"info",
								"context");
						}
					}
				}
			}

			return baseConstructorCallString;
		}

		#endregion

		#region Helpers

		private IMethodInfo _deserializationConstructor = null;

		/// <summary>
		/// Returns true if exists a condition to add a specific deserialization
		/// constructor; otherwise false.
		/// </summary>
		/// <param name="typeInfo">Type to check.</param>
		/// <returns>The result of the verification.</returns>
		private static bool CanAddDeserializationConstrucor(
			ITypeMembersInfo typeInfo)
		{
			// If the type implements ISerializable directly, a constructor can always be added
			// without needing a base constructor to chain.
			if (typeInfo.IsImplementsInterface("System.Runtime.Serialization.ISerializable"))
			{
				return true;
			}

			ITypeInfo[] types = typeInfo.GetBaseTypes();
			if (types != null)
			{
				int count = types.Length;
				if (count > 0)
				{
					// Only the first entry of GetBaseTypes is considered here, unlike
					// GetBaseConstructorCallString, which scans all of them.
					ITypeMembersInfo type = types[0] as ITypeMembersInfo;
					if (type != null)
					{
						IMethodInfo method = UsageRuleUtilities.GetDeserializationConstructor(type);
						if (method != null && !method.IsPrivate)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Adss a default constructor to a type if does not exist.
		/// </summary>
		/// <param name="typeInfo">The owner type.</param>
		/// <param name="projectFileInfo">The project file info.</param>
		internal static void AddDefaultConstructorOnDemand(
			ITypeMembersInfo typeInfo,
			IProjectFileInfo projectFileInfo)
		{
			ProjectInfoLanguage language = projectFileInfo.Project.Language;
			ResourceManager resourceManager =
				new ResourceManager(
					"TalreLio.CodeItRight.Rules.Usage.Resources.Strings",
					Assembly.GetExecutingAssembly());
			StringBuilder text = new StringBuilder();
			// The modifier is computed but not passed to the default-constructor pattern, which
			// takes only the type name as {0}.
			string modifierString = GetModifierString(typeInfo, projectFileInfo);

			// Once the deserialization constructor exists
			// a default constructor needs to be added in C#.
			if (language.Equals(ProjectInfoLanguage.CSharp))
			{
				// A default constructor is only generated for C#. It is skipped when one already
				// exists or the type cannot take one, so repeated corrections do not duplicate it.
				if (
					!UsageRuleUtilities.HasDefaultConstructor(typeInfo) &&
					UsageRuleUtilities.CanAddDefaultConstructor(typeInfo))
				{
					text.Append(resourceManager.GetString("DefaultConstructorCSharpPattern"));

					// Please, note "modifierString" are not used because
					// no basic accessibility modifier applied.

					if (!String.IsNullOrEmpty(text.ToString()))
					{
						string ownerTypeString = typeInfo.Name;
						int index =
							ownerTypeString.IndexOf("`", StringComparison.Ordinal);
						if (index > 0)
						{
							ownerTypeString =
								ownerTypeString.Substring(0, index);
						}

						if (!String.IsNullOrEmpty(text.ToString()))
						{
							typeInfo.AddMember(
								projectFileInfo,
								string.Format(
									CultureInfo.InvariantCulture,
									text.ToString(),
									ownerTypeString));
						}
					}
				}
			}
		}

		#endregion
	}
}
