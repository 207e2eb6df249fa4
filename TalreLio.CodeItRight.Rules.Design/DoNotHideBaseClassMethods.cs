using System;
using System.Collections.Specialized;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
	/// <summary>
	/// Methods should not hide inherited methods.
	/// </summary>
	[FxCopMapping("Microsoft.Design", new string[] { "CA1061:DoNotHideBaseClassMethods" })]
	[Serializable]
	[Category("TalreLio.Design")]
	[ModificationDate("01/19/2010")]
	public class DoNotHideBaseClassMethods : TalreLioDesignRuleBase
	{
		#region Members

		private const string CorrectOptionPattern1   = "Rename the \"{0}\" method and its references to \"{1}\"";
		private const string CorrectOptionPattern2   = "Comment out the implementation of the \"{0}\" method";
		private const string CorrectOptionLastMessage= "Rename the \"{0}\" method and its references to the specified name";

		// User-entered rename targets. Each entry becomes one rename option, and its position is
		// both its option index and its index into this collection.
		private StringCollection _userCorrectOptions = new StringCollection();
		private const string TITLE = "Do not hide base class methods";
		private const SeverityLevel SEVERITY = SeverityLevel.Error;
		private const RuleScopes SCOPES = (RuleScopes.Method | RuleScopes.Property | RuleScopes.Indexer | RuleScopes.Event);
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;
		// Set while ShowRenameDialog changes SelectedCorrectionIndex itself, so the index-changed
		// handler does not open the dialog again.
		[NonSerialized]
		private bool _suppress = false;

		#endregion Members


		#region Properties

		/// <summary>
		/// Gets a value indicating whether the rule is skipped when correcting all violations.
		/// Returns true when there are no correction options or the last correction option is selected.
		/// </summary>
		public override bool SkipOnCheckAll
		{
			get
			{
				// The last option has no stored name and needs the rename dialog, so it cannot run
				// unattended during a check-all. An empty option list is skipped for the same
				// reason.
				string[] options = AutoCorrectionOptions;
				int count = options.Length;
				if (count == 0 || SelectedCorrectionIndex == count - 1)
					return true;

				return base.SkipOnCheckAll;
			}
		}	
		/// <summary>
		///  Gets or sets a value indicating whether the rule can make corrections when checked with "Auto Correct on Check" option on.
		/// </summary>
		public override bool CanCorrect
		{
			get
			{
				string[] options = AutoCorrectionOptions;
				int count = options.Length;
				if (count == 0)
					return _canCorrect;
				// The last option only opens the dialog, so it never allows auto-correction,
				// whatever _canCorrect holds.
				if (SelectedCorrectionIndex == count - 1)
					return false;
				return _canCorrect;
			}
			set
			{
				if (Element != null)
				{
					string[] options = AutoCorrectionOptions;
					int count = options.Length;
					// Enabling the last option (or with no options) first asks for a name. If the
					// dialog is cancelled, _canCorrect keeps its old value.
					if (count == 0 || SelectedCorrectionIndex == count - 1)
					{
						if (ShowRenameDialog(null, -1) == false)
							return;
						_canCorrect = value;
					}
					else
						_canCorrect = value;
				}
				else
					_canCorrect = value;

			}
		}	


		/// <summary>
		/// Returns an array with the names of the correction options 
		/// specified by this rule for the code element.
		/// </summary>
		public override String[] AutoCorrectionOptions
		{
			get
			{
				IMethodInfo method = Element as IMethodInfo;
				if (method != null)
				{
					string name = method.Name;
					// Option layout is [rename to name 0 .. rename to name n-1, comment out,
					// rename to a name typed later]. For example, 2 stored names give 4 options:
					// rename indexes 0 and 1, comment out at index 2 and "specified name" at index
					// 3.
					int count = _userCorrectOptions.Count;
					if (count > 0)	
					{
						string[] options= new string[count + 2];
						for (int i = 0; i < count; ++i)
							options[i] = string.Format(CorrectOptionPattern1, new object[]{name, _userCorrectOptions[i]});

						options[options.Length - 2] = string.Format(CorrectOptionPattern2, new object[]{name});
						options[options.Length - 1] = string.Format(CorrectOptionLastMessage, new object[]{name});
						return options;
					}

					// Reading this property with no stored names adds a generated default name, so
					// the first read changes _userCorrectOptions and later reads take the branch
					// above.
					_userCorrectOptions.Add(GetCorrect0Name());
					string[] options1 = new string[]{string.Format(CorrectOptionPattern1, new object[]	{ name, _userCorrectOptions[0] }),
														string.Format(CorrectOptionPattern2, new object[] { name }),
														string.Format(CorrectOptionLastMessage, new object[]{name})};

					return options1;
				}
				return new string[0];
			}
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Check whether the specified code element violate the rule.
		/// </summary>
		/// <param name="element">The element to check.</param>
		/// <returns>True if element violate the rule.</returns>
		public override bool Check(IElementInfo element)
		{
			if (element != null)
			{
				IMethodInfo method = element.ToMethodInfo();
				// Constructors, abstract methods, methods already marked new and overrides are
				// never reported. Only methods that can silently hide a base member are checked.
				if ((method != null) && !method.IsConstructor && !method.IsAbstract && !method.IsNew && !RuleUtilities.IsMemberOverride(method))
				{
					IReturnTypeInfo returnType = method.ReturnType;
					ITypeInfo returnTypeInfo = null;
					if (returnType != null)
						returnTypeInfo = returnType.GetType();

					IParameterInfo[] parameters = method.GetParameters();
					if (parameters != null)
					{
						int paramCount = parameters.Length;
						// A parameterless method cannot hide a base method by a different but
						// similar parameter list, so it is not examined.
						if (paramCount > 0)
						{
							IMemberInfo[] members = RuleUtilities.GetBaseTypeMembers(method.Parent, method.Name, method.CaseSensitive);
							if (members != null)
							{
								int count = members.Length;
								for (int i = 0; i < count; i++)
								{
									IMethodInfo inheritedMethod = members[i] as IMethodInfo;
									if (inheritedMethod != null)
									{
										// Private base members are not visible to the derived
										// type, so they cannot be hidden.
										if (inheritedMethod.IsPublic || inheritedMethod.IsInternal || inheritedMethod.IsProtected)
										{
											IReturnTypeInfo inheritedReturnType = inheritedMethod.ReturnType;
											ITypeInfo inheritedReturnTypeInfo;
											// Different return types mean a different method and
											// are skipped. When either return type is unknown, the
											// comparison is not made and the candidate stays in.
											if (inheritedReturnType != null && returnTypeInfo != null)
											{
												inheritedReturnTypeInfo = inheritedReturnType.GetType();
												if (inheritedReturnTypeInfo != null && inheritedReturnTypeInfo.CompareTo(returnTypeInfo) != 0)
													continue;
											}

											IParameterInfo[] inheritedParams = inheritedMethod.GetParameters();
											if (inheritedParams != null && inheritedParams.Length == paramCount)
											{
												// Compare params
												bool parametersSimilarTypes = true;
												// overload stays true only when every parameter type
												// is identical. An identical signature is not
												// reported by this rule.
												bool overload = true;
												for (int j = 0; j < paramCount; j++)
												{
													IParameterInfo inheritedParamInfo = inheritedParams[j];
													IParameterInfo paramInfo = parameters[j];
													IReturnTypeInfo inheritedParamReturnType = inheritedParamInfo.ReturnType;
													IReturnTypeInfo paramReturnType = paramInfo.ReturnType;
													if (inheritedParamReturnType != null && paramReturnType != null)
													{
														ITypeInfo inheritedParamType = inheritedParamReturnType.GetType();
														ITypeInfo paramType = paramReturnType.GetType();
														bool sameTypes = (inheritedParamReturnType.CompareTo(paramReturnType) == 0);
														if (!sameTypes)
															overload = false;

														// A parameter that differs is still "similar" when
														// the base parameter type is assignable from the
														// derived one. Any other difference rules out this
														// base method.
														if (inheritedParamType != null && paramType != null
															&& !sameTypes && !inheritedParamType.IsAssignableFrom(paramType.FullyQualifiedName))
														{
															parametersSimilarTypes = false;
															break;
														}
													}
												}

												// The rule is violated when all parameters are
												// similar and at least one of them is not identical.
												// For example, Foo(string) in the derived type
												// against Foo(object) in the base type.
												if (parametersSimilarTypes && !overload)
												{
													// Violation
													SubscribeToCorrectionOptionIndexChanged();
													// Auto-correct is disabled for each new violation
													// until the user enables it again through CanCorrect
													// or SetUserOptions.
													_canCorrect = false;
													return true;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		private bool Correct_0(string option)
		{
			if (Element != null)
			{
				IMethodInfo method = Element as IMethodInfo;
				if (method != null)
				{
					// A null option means the method is commented out instead of renamed.
					if (option != null)
						method.Rename(option);
					else
						method.Comment();

					return true;
				}
			}
			return false;
		}
		#endregion Methods
		// Every rule instance starts with the same title, severity, targets and scopes; Targets is
		// taken from AvailableTargets so the two cannot drift apart.
		public DoNotHideBaseClassMethods() 
		{ 
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		/// <summary>
		/// Rule ID
		/// </summary>
		public override string ID
		{
			get { return ("DE00015"); }
		}

		/// <summary>
		/// Rule available targets. 
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return (AVAILABLE_TARGETS); }
		}

		/// <summary>
		/// Get the description of violation in the context of active element
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						ITypeInfo typeInfo = method.Parent;
						if (typeInfo != null)
							return GetDesignRulesViolationDescription(typeInfo.FullyQualifiedName, method.Name);
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns correction description
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (Element != null && Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
						return GetDesignRulesFixDescription(method.Name, "");
				}
				return string.Empty;
			}
		}
		#region IRuleCorrection Members
		/// <summary>
		/// Corrects the active code element.
		/// </summary>
		/// <param name="correctionOptionIndex">zero-based value that identifies the correction option to be applied.</param>
		/// <returns>True if correction is completed successfully, false otherwise.</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);
			// An index below the stored name count renames to that name. Every higher index
			// comments the method out.
			if (correctionOptionIndex < _userCorrectOptions.Count )
				return Correct_0(_userCorrectOptions[correctionOptionIndex]);
			return Correct_0(null);
		}

		/// <summary>
		/// Gets the user-defined options list.
		/// </summary>
		/// <returns></returns>
		public override StringCollection GetUserOptions()
		{
			return _userCorrectOptions;
		}

		/// <summary>
		/// Called when the user finishes editing the correction options.
		/// </summary>
		/// <param name="userOptions">User defined options.</param>
		/// <param name="currentIndex">The active correction index.</param>
		/// <param name="canCorrect">Whether or not the correction is enabled.</param>
		public override void SetUserOptions(StringCollection userOptions, int currentIndex, bool canCorrect)
		{
			// The collection passed in replaces the current one. The option indexes are then
			// rebuilt from it on the next read of AutoCorrectionOptions.
			_userCorrectOptions = userOptions;
			_defaultCorrectionOptionIndex = currentIndex;
			_canCorrect = canCorrect;
		}	

		/// <summary>
		/// Handles the change of the correction index.
		/// </summary>
		/// <param name="sender">The rule.</param>
		public override void DefaultCorrectionOptionIndex_Changed(Object sender, EventArgs agrs)
		{
			if (_suppress)
				return;
			string[] options = AutoCorrectionOptions;
			int count = options.Length;
			int userIndex = -1;
			string name = null;
			bool call = false;
			// Last option: ask for a new name (name stays null, so the dialog adds one). Second to
			// last: comment out, which needs no dialog. Otherwise: edit the stored name at the
			// selected index.
			if (count > 0 && SelectedCorrectionIndex == count - 1) 
				call = true;
			else if (count > 0 && SelectedCorrectionIndex == count - 2)
				call = false;
			else if (SelectedCorrectionIndex >= 0 && _userCorrectOptions != null && _userCorrectOptions.Count > 0)
			{
				name = _userCorrectOptions[SelectedCorrectionIndex];
				userIndex = SelectedCorrectionIndex;
				call = true;
			}
			if (call)
				ShowRenameDialog(name, userIndex);

		}


		/// <summary>
		/// Gets a unique Name for Correct option 0 : This Method uses parameters from target element for uniqueness.
		/// </summary>
		/// <returns></returns>
		private string GetCorrect0Name()
		{
			string name = string.Empty;

			if (Element != null)
			{
				ICodeElementInfo element = Element.ToCodeElementInfo();

				if (element != null)
				{
					// The default target is "New" plus the element name, for example Foo becomes
					// NewFoo, then adjusted so that it is unique.
					name = "New" + element.Name;
					
					name = NamingRuleUtilities.FixForUniqueName(name, Element);
				}
			}

			return name;

		}

		/// <summary>
		/// Show rename dialog to user, returns true if all conditions are valid, false otherwise.
		/// </summary>
		/// <returns></returns>
		private bool ShowRenameDialog(string name, int index)
		{
			ICodeElementInfo element = Element.ToCodeElementInfo();

			if (element != null)
			{
				string newName = string.Empty;
				bool isOk = GuiManagerUtils.ShowRenameDialog(element, name, ref newName);

				if (isOk)
				{
					// An accepted dialog with an empty name still returns true but leaves the
					// options unchanged.
					if (newName != null && newName.Length > 0)
					{
						if (name == null) //add new name
						{
							_userCorrectOptions.Add(newName);

							try
							{
								_suppress = true;
								// The added name is the last stored entry, so it is selected.
								// _suppress keeps this assignment from re-entering
								// DefaultCorrectionOptionIndex_Changed.
								base.SelectedCorrectionIndex = _userCorrectOptions.Count - 1;
							}
							finally
							{
								_suppress = false;
							}
						}
						else //update name
							_userCorrectOptions[index] = newName;
						
					}
                    return true;
                }
			}

			return false;
		}
		#endregion IRuleCorrection Members
	}
	/// <summary>
	/// Reference types should not override the equality operator.
	/// </summary>
	[Serializable]
	[Category("TalreLio.Design")]
	[FxCopMapping("Microsoft.Design", new string[] { "CA1046:DoNotOverrideOperatorEqualsOnReferenceTypes" })]
	[ModificationDate("03/13/2008")]
	public class DoNotOverrideOperatorEqualsOnReferenceTypes : TalreLioDesignRuleBase
	{
		#region Members

		private const string TITLE = "Do not override operator equals on reference types";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.Class;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;
		// Check only ever sets CommentOutEqualsOperator. The other values are still handled by the
		// option, description and correction code.
		private CorrectOptions _options = CorrectOptions.CommentOutEqualsMethod;

		#endregion Members

		#region Methods

		/// <summary>
		/// Returns an array with the names of the available correction options
		/// specified by this rule for the code element.
		/// </summary>
		public override String[] AutoCorrectionOptions
		{
			get
			{
				IClassInfo classInfo = Element as IClassInfo;
				if (classInfo != null)
				{
					switch (_options)
					{
						case CorrectOptions.CommentOutEqualsMethod:
							return new[]
							{
								"Comment out the implementation of the equality method"
							};

						case CorrectOptions.CommentOutEqualsOperator:
							return new[]
							{
								"Comment out the implementation of the equality operator"
							};

						case CorrectOptions.CommentOutEqualsMethodAndOperator:
							return new[]
							{
								"Comment out the implementation of the equality method and the equality operator"
							};
					}
				}

				return new string[0];
			}
		}

		/// <summary>
		/// Check whether the specified code element violate the rule.
		/// </summary>
		/// <param name="element">The element to check.</param>
		/// <returns>True if element violate the rule.</returns>
		public override bool Check(IElementInfo element)
		{
			if (element != null)
			{
				IClassInfo classInfo = element.ToClassInfo();
				if (classInfo != null)
				{
					// If the class implements IComparable we don't check it
					if (!classInfo.IsAssignableFrom("System.IComparable") && classInfo.Project != null)
					{
						// Get the project language
						ProjectInfoLanguage infoLanguage = classInfo.Project.Language;

						// Get the equals method
						IMethodInfo equalsMethod = FindEqualsMethod(classInfo);

						// C# spells equality "=="; any other project language is searched with the
						// operator name "=". Two parameters select the binary operator.
						IOperatorInfo equalsOperator = FindOperator(classInfo,
							(infoLanguage == ProjectInfoLanguage.CSharp) ? "==" : "=", 2);

						// Determine whether to violate
						if ((equalsMethod == null) && (equalsOperator != null))
						{
							_options = CorrectOptions.CommentOutEqualsOperator;

							// Violation
							SetDisplayedElement(equalsOperator);

							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Corrects the active class element.
		/// </summary>
		/// <param name="classInfo">The type to be corrected.</param>
		/// <returns></returns>
		private bool Correct_0(IClassInfo classInfo)
		{
			if (classInfo == null)
				throw new CirCorrectException("Internal error - Type is not specified.");

			// Get the project language
			ProjectInfoLanguage infoLanguage = classInfo.Project.Language;

			IMethodInfo equalsMethod = null;
			IOperatorInfo equalsOperator = null;

			switch (_options)
			{
				case CorrectOptions.CommentOutEqualsMethod:
					{
						equalsMethod = FindEqualsMethod(classInfo);
						if (equalsMethod == null)
							throw new CirCorrectException("Internal error - The type does not contain Equals method.");

						equalsMethod.Comment();

						return true;
					}

				case CorrectOptions.CommentOutEqualsOperator:
					{
						equalsOperator = FindOperator(classInfo,
							(infoLanguage == ProjectInfoLanguage.CSharp) ? "==" : "=", 2);

						if (equalsOperator != null)
							equalsOperator.Comment();

						// The inequality operator is commented out together with equality, because
						// C# requires == and != to be declared as a pair. Removing only one would
						// leave the type unable to compile.
						equalsOperator = FindOperator(classInfo,
							(infoLanguage == ProjectInfoLanguage.CSharp) ? "!=" : "<>", 2);

						if (equalsOperator != null)
							equalsOperator.Comment();

						return true;
					}

				case CorrectOptions.CommentOutEqualsMethodAndOperator:
					{
						equalsMethod = FindEqualsMethod(classInfo);
						if (equalsMethod != null)
							equalsMethod.Comment();

						equalsOperator = FindOperator(classInfo,
							(infoLanguage == ProjectInfoLanguage.CSharp) ? "==" : "=", 2);

						if (equalsOperator != null)
							equalsOperator.Comment();

						equalsOperator = FindOperator(classInfo,
							(infoLanguage == ProjectInfoLanguage.CSharp) ? "!=" : "<>", 2);

						if (equalsOperator != null)
							equalsOperator.Comment();

						return true;
					}
			}

			return false;
		}

		/// <summary>
		/// Finds the equals method based on the specified class information.
		/// </summary>
		/// <param name="classInfo">The class information.</param>
		/// <returns></returns>
		private static IMethodInfo FindEqualsMethod(IClassInfo classInfo)
		{
			// Search for Equals(object o) method
			IMemberInfo[] members = classInfo.SearchMember("Equals");
			if (members != null)
			{
				int count = members.Length;
				for (int i = 0; i < count; ++i)
				{
					// Get the equals method
					IMethodInfo equalsMethod = members[i] as IMethodInfo;
					if (equalsMethod != null)
					{
						// Only an override of Equals(object) returning Boolean counts. Overloads
						// such as Equals(MyType) are ignored.
						if (equalsMethod.IsOverride
							&& equalsMethod.ReturnType != null && equalsMethod.ReturnType.FullyQualifiedName == "System.Boolean")
						{
							IParameterInfo[] parameters = equalsMethod.GetParameters();
							if (parameters != null && parameters.Length == 1
								&& parameters[0].ReturnType != null && parameters[0].ReturnType.FullyQualifiedName == "System.Object")
							{
								// Found 
								return equalsMethod;
							}
						}
					}
				}
			}


			return null;
		}

		/// <summary>
		/// Finds the specified operator in the class.
		/// </summary>
		/// <param name="classInfo">The class information.</param>
		/// <param name="operatorName">Name of the operator.</param>
		/// <param name="parametersCount">The parameters count.</param>
		/// <returns></returns>
		private static IOperatorInfo FindOperator(IClassInfo classInfo, string operatorName, int parametersCount)
		{
			// Search for the operator
            IMemberInfo[] members = classInfo.SearchMember(operatorName);
			if (members != null)
			{
				int count = members.Length;
				for (int i = 0; i < count; ++i)
				{
					IOperatorInfo equalsOperator = members[i] as IOperatorInfo;
					if (equalsOperator != null)
					{
						// Returns the first Boolean-returning operator with that name and
						// parameter count. Other overloads of the same operator are not examined.
						if (equalsOperator.ReturnType != null && equalsOperator.ReturnType.FullyQualifiedName == "System.Boolean")
						{
							IParameterInfo[] parameters = equalsOperator.GetParameters();
							if (parameters != null && parameters.Length == parametersCount)
							{
								// Found
								return equalsOperator;
							}
						}
					}
				}
			}

			return null;
		}
		#endregion Methods

		public DoNotOverrideOperatorEqualsOnReferenceTypes() 
		{ 
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		/// <summary>
		/// Rule ID
		/// </summary>
		public override string ID
		{
			get { return ("DE00003"); }
		}

		/// <summary>
		/// Rule available targets. 
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return (AVAILABLE_TARGETS); }
		}

		/// <summary>
		/// Get the description of violation in the context of active element
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					ITypeInfo typeInfo = Element as ITypeInfo;
					if (typeInfo != null)
					{
						switch (_options)
						{
							case CorrectOptions.CommentOutEqualsMethod:
								return GetDesignRulesViolationDescription(0, typeInfo.FullyQualifiedName);

							case CorrectOptions.CommentOutEqualsOperator:
								return GetDesignRulesViolationDescription(1, typeInfo.FullyQualifiedName);

							case CorrectOptions.CommentOutEqualsMethodAndOperator:
								return GetDesignRulesViolationDescription(2, typeInfo.FullyQualifiedName);
						}
					}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Description of correction to be applied
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				switch (_options)
				{
					case CorrectOptions.CommentOutEqualsMethod:
						return GetDesignRulesFixDescription(0);

					case CorrectOptions.CommentOutEqualsOperator:
						return GetDesignRulesFixDescription(1);

					case CorrectOptions.CommentOutEqualsMethodAndOperator:
						return GetDesignRulesFixDescription(2);
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Corrects the active element.
		/// </summary>
		/// <param name="correctionOptionIndex">zero-based value that identifies the correction option to be applied</param>
		/// <returns>true is correction is completed successfully, false otherwise</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				// Each state offers exactly one option, so only index 0 applies. Its action
				// depends on _options as set by the last Check.
				case 0:
					return Correct_0(Element.ToClassInfo());
			}

			return false;
		}

		/// <summary>
		/// Defines correction options for violation
		/// </summary>
		private enum CorrectOptions
		{
			CommentOutEqualsMethod,
			CommentOutEqualsOperator,
			CommentOutEqualsMethodAndOperator
		}
	}
}
