/*
 * Two analysis rules over a code model are defined here. One flags fields marked OptionalField
 * whose declaring type lacks an OnDeserialized or OnDeserializing method, or never assigns the
 * field in either. The other flags the first unused parameter of a non-virtual instance method.
 * Each rule's Check stores what it found in instance fields, and ViolationDescription,
 * CorrectDescription, AutoCorrectionOptions and Correct read those fields later, so Check must run
 * on an element before they are used. Correct dispatches on the index of the chosen entry in
 * AutoCorrectionOptions to a private Correct_0 or Correct_1, which edit the source through the
 * code model using text chosen per C# or Visual Basic project.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Resources;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;

using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
    /// <summary>
	/// <see cref="ProvideDeserializationMethodsForOptionalFields"/> declares the rule <b>Provide deserialization 
	/// methods for optional fields</b>. See <see cref="TalreLioUsageRuleBase"/> for remarks.
    /// <code>
    /// <![CDATA[
    /// Rule ID: US00014
    /// Category: Usage Rules
    /// Title: Provide deserialization methods for optional fields
    /// Description: Optional field does not have a corresponding OnDeserialized or OnDeserializing method.
    /// Resolution : Implement an OnDeserialized or OnDeserializing method.
    /// ]]>
    /// </code>
    /// <code>
    /// <![CDATA[
    /// Example of <b>VIOLATION</b>:
    /// public class TypeA : Object, ISerializable {
	///	    [OptionalField]
	///	    private IntPtr _OptionalField;	            <---------- FIELD DECLARED HERE
    ///     
	///	    [OnSerializing]
	///	    private void OnSerializing(StreamingContext context) {
	///		    _OptionalField = IntPtr.Zero;
	///	    }
    ///     // CORRECT: Uncomment the following method to make this correct.
	///	    //[OnDeserialized]
	///	    //private void OnDeserialized(StreamingContext context)	
    /// }
    /// ]]>
    /// </code>
    /// </summary>
	[Serializable]
    [ModificationDate("08/05/2009")]
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.Usage")]
    [FxCopMapping("Microsoft.Usage", "CA2239:ProvideDeserializationMethodsForOptionalFields")]
	public class ProvideDeserializationMethodsForOptionalFields : TalreLioUsageRuleBase
	{
        #region Constants

        /// <summary>
        /// Represents ProvideDeserializationMethodsForOptionalFields Title
        /// </summary>
        private const string TITLE = "Provide deserialization methods for optional fields";
        /// <summary>
        /// Represents ProvideDeserializationMethodsForOptionalFields Severity
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        /// <summary>
        /// Represents ProvideDeserializationMethodsForOptionalFields Scopes
        /// </summary>
        private const RuleScopes SCOPES = UsageRuleScopes;
        /// <summary>
        /// Represents ProvideDeserializationMethodsForOptionalFields Targets
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Field;

        #endregion

        #region Fields

        /// <summary>
        /// Represents method with OnDeserialized attribute declared in the same type.
        /// </summary>
        private IMethodInfo _deserializedMethodInfo = null;
        /// <summary>
        /// Represents method with OnDeserializing attribute declared in the same type.
        /// </summary>
        private IMethodInfo _deserializingMethodInfo = null;
        /// <summary>
        /// Represents the flag if correct rule troubling field is assigned in OnDeserialized or OnDeserializing method. 
        /// </summary>
        private bool _isFieldAssigned = false;

        #endregion

        #region Initialization

        /// <summary>
        /// Default constructor
        /// </summary>
		public ProvideDeserializationMethodsForOptionalFields()
		{
			// The constructor copies the fixed title, severity, targets and scopes into the base
			// rule's settings; Targets is read through the AvailableTargets override, which limits
			// this rule to field elements.
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
            Scopes = SCOPES;
		}

        #endregion

        #region Properties

        /// <summary>
        /// [TalreLio] Rule ID
        /// </summary>
        public override string ID
        {
            get { return "US00014"; }
        }

        /// <summary>
        /// [TalreLio] Represents the rule available targets
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// [TalreLio] Violation description from resources.
        /// </summary>
        public override string ViolationDescription
		{
			get 
			{
				// The description is built from the declaring type's fully qualified name and the
				// field name, and is empty when the current element is missing or is not a field.
				if (Element != null)
				{
					IFieldInfo fieldInfo = Element.ToFieldInfo();
					if (fieldInfo != null)
					{
						return GetUsageRulesViolationDescription(
							fieldInfo.Parent.FullyQualifiedName, fieldInfo.Name);
					}
				}
				return String.Empty;
			}
		}

        /// <summary>
        /// [TalreLio] Corrections description from resources.
        /// </summary>
        public override string CorrectDescription
		{
			get 
			{
				if (Element != null)
				{
					IFieldInfo fieldInfo = Element.ToFieldInfo();
					if (fieldInfo != null)
					{
						// The branches mirror AutoCorrectionOptions: fix text 0 when both event
						// methods are missing, 1 when only OnDeserialized is missing, 2 when only
						// OnDeserializing is missing, and 3, with the field name, when both exist
						// but neither assigns the field. A missing method is always reported
						// before the assignment state is considered.
						if (_deserializedMethodInfo == null && _deserializingMethodInfo == null)
						{
							return GetUsageRulesFixDescription(0, new object[0]);
						}
						if (_deserializedMethodInfo == null)
						{
							return GetUsageRulesFixDescription(1, new object[0]);
						}
						if (_deserializingMethodInfo == null)
						{
							return GetUsageRulesFixDescription(2, new object[0]);
						}
						if (_deserializedMethodInfo != null && _deserializingMethodInfo != null && !_isFieldAssigned)
						{
							return GetUsageRulesFixDescription(3, new object[] { fieldInfo.Name });
						}
					}
				}
				// Reached when no branch applies, for example when both methods exist and the
				// field is assigned in one of them.
				return String.Empty;
			}
		}

        /// <summary>
        /// [TalreLio] Auto-corrections options array.
        /// </summary>
        public override string[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					IFieldInfo fieldInfo = Element.ToFieldInfo();
					// While a method is missing there is a single option, which Correct handles as
					// index 0 through Correct_0.
					if (_deserializedMethodInfo == null && _deserializingMethodInfo == null)
					{
						return new string[] { "Insert deserialization event handling methods by applying \"OnDeserialized\" and \"OnDeserializing\" attributes" };
					}
					if (_deserializedMethodInfo == null)
					{
						return new string[] { "Insert deserialization event handling method by applying \"OnDeserialized\" attribute" };
					}
					if (_deserializingMethodInfo == null)
					{
						return new string[] { "Insert deserialization event handling method by applying \"OnDeserializing\" attribute" };
					}
					// When both methods exist, option 0 appends the assignment to the
					// OnDeserialized method and option 1 to the OnDeserializing method, matching
					// Correct_0 and Correct_1.
					if (_deserializedMethodInfo != null && _deserializingMethodInfo != null && !_isFieldAssigned)
					{
						return new string[] { 
                            "Assign field \"" + fieldInfo.Name +  "\" in deserialization event handling method marked with \"OnDeserialized\" attribute " ,
                            "Assign field \"" + fieldInfo.Name +  "\" in deserialization event handling method marked with \"OnDeserializing\" attribute " 
                        };
                    
					}
				}
				return new string[0];
			}
		}

        #endregion

        #region Methods

        /// <summary>
        /// [TalreLio] Check for violation against the ProvideDeserializationMethodsForOptionalFields rule.
        /// </summary>
        public override bool Check(IElementInfo element)
		{
			if (element != null)
			{
				IFieldInfo fieldInfo = element.ToFieldInfo();
				if (fieldInfo != null)
				{
					bool isCaseSensitive = fieldInfo.CaseSensitive;

					// Only fields carrying OptionalFieldAttribute are examined, with the attribute
					// name matched using the field's language case sensitivity; every other field
					// passes.
					if (RuleUtilities.HasAttribute(fieldInfo, "System.Runtime.Serialization.OptionalFieldAttribute", isCaseSensitive))
					{
						ITypeMembersInfo typeInfo = fieldInfo.Parent as ITypeMembersInfo;
						// Both lookups scan the declaring type and keep the first method carrying
						// each attribute; the results stay in instance fields for the description,
						// option and correction members.
						_deserializedMethodInfo = FindMethodByAttribute(typeInfo, "System.Runtime.Serialization.OnDeserializedAttribute");
						_deserializingMethodInfo = FindMethodByAttribute(typeInfo, "System.Runtime.Serialization.OnDeserializingAttribute");

						// A type lacking either method is a violation at once; the assignment scan
						// below runs only when both methods exist, so _isFieldAssigned is
						// refreshed only in that case.
						if (_deserializedMethodInfo == null || _deserializingMethodInfo == null)
						{
							return true;
						}
						// The field counts as assigned when either method contains an assignment
						// to it, so assigning it in just one of them clears the violation.
						_isFieldAssigned = IsFieldAssigned(fieldInfo);
						if (!_isFieldAssigned)
						{
							return true;
						}
					}
				}
			}
			// Fields without OptionalField, and optional fields assigned in one of the two
			// methods, are not violations.
			return false;
		}

        /// <summary>
        /// [TalreLio] Corrects the violation using the selected correction option.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base call runs first, then the index picks the helper: 0 covers every
            // missing-method case plus the OnDeserialized assignment, 1 only the OnDeserializing
            // assignment, and any other index reports no correction.
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element.ToFieldInfo());
                case 1:
                    return Correct_1(Element.ToFieldInfo());
                default:
                    return false;
            }
        }

		/// <summary>
		/// Adds whichever deserialization methods Check found missing, or, when both exist, appends
		/// an assignment of the field to the OnDeserialized method; true is returned whenever this
		/// point is reached, whether or not code was inserted.
		/// </summary>
		private bool Correct_0(IFieldInfo fieldInfo)
		{
			if (fieldInfo != null)
			{
				IProjectFileInfo target = null;
				ITypeMembersInfo typeMembersInfo = fieldInfo.Parent as ITypeMembersInfo;
				if (typeMembersInfo != null)
				{
					IProjectFileInfo[] projectFiles = typeMembersInfo.GetProjectFiles();
					if (projectFiles != null && projectFiles.Length > 0)
					{
						// The first project file of the declaring type receives the new members
						// and supplies the project language for the generated text.
						target = projectFiles[0];
					}   
				}
				
				String codeToInsert = String.Empty;
				if (_deserializedMethodInfo == null && _deserializingMethodInfo == null)
				{
                    // Each branch that adds a method first inserts a using for
                    // System.Runtime.Serialization, the namespace of the OnDeserialized and
                    // OnDeserializing attributes.
                    Sdk.Utils.SaveCommandUtilities.InsertUsings("System.Runtime.Serialization", typeMembersInfo, target); 

					// The method text comes from resources for the project language; a null or
					// empty result, as for a language other than C# or Visual Basic, adds nothing.
					codeToInsert = PrepareOnDeserializedMemberText(target, DeserializationEventHandlingMethods.OnDeserialized);
					if (codeToInsert != null && codeToInsert.Length > 0)
					{
						typeMembersInfo.AddMember(target, codeToInsert);
					}
					
					codeToInsert = PrepareOnDeserializedMemberText(target, DeserializationEventHandlingMethods.OnDeserializing);
					if (codeToInsert != null && codeToInsert.Length > 0)
					{
						// When both methods are added, only the second insertion gets a trailing
						// line break, as the single-method branches do.
						typeMembersInfo.AddMember(target, codeToInsert + Environment.NewLine);
					}
				}
				else if (_deserializedMethodInfo == null)
				{
                    Sdk.Utils.SaveCommandUtilities.InsertUsings("System.Runtime.Serialization", typeMembersInfo, target); 
					
					codeToInsert = PrepareOnDeserializedMemberText(target, DeserializationEventHandlingMethods.OnDeserialized);
					if (codeToInsert != null && codeToInsert.Length > 0)
					{
						typeMembersInfo.AddMember(target, codeToInsert + Environment.NewLine);
					}
				}
				else if (_deserializingMethodInfo == null)
				{
                    Sdk.Utils.SaveCommandUtilities.InsertUsings("System.Runtime.Serialization", typeMembersInfo, target); 
                    
                    codeToInsert = PrepareOnDeserializedMemberText(target, DeserializationEventHandlingMethods.OnDeserializing);
					if (codeToInsert != null && codeToInsert.Length > 0)
					{
						typeMembersInfo.AddMember(target, codeToInsert + Environment.NewLine);
					}
				}
				else if (_deserializedMethodInfo != null && _deserializingMethodInfo != null && !IsFieldAssigned(fieldInfo))
				{
					// This branch recomputes the assignment state instead of using
					// _isFieldAssigned, so a field assigned since Check leaves the method
					// untouched. The statement comes from GetCodeToInsert, for example "_count =
					// 0;" for an int field in C#.
					String codeToInsert2 = GetCodeToInsert(fieldInfo);
					if (codeToInsert2 != null && codeToInsert2.Length > 0)
					{
						// Only whether the body already has a last statement matters here; a null
						// statement array is treated like an empty body.
						IStatementInfo[] statements = _deserializedMethodInfo.Block.GetStatements();
						IStatementInfo lastStatement = null;
						if (statements != null)
						{
							lastStatement = statements.Length > 0
								? statements[statements.Length - 1]
								: null;
						}
						// For C# an empty body gets a leading line break before the statement;
						// Visual Basic projects and non-empty bodies take the text unchanged.
						if (target.Project.Language.Equals(ProjectInfoLanguage.CSharp) && lastStatement == null)
						{
							codeToInsert2 = Environment.NewLine + codeToInsert2;
						}
						_deserializedMethodInfo.InsertCodeBlockAtEnd(codeToInsert2);
                        // The edited method becomes the displayed element once the statement is
                        // inserted.
                        SetDisplayedElement(_deserializedMethodInfo);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Covers only the case of both methods present with the field unassigned, appending the
		/// assignment to the OnDeserializing method in the same way Correct_0 does for
		/// OnDeserialized; in every other case nothing changes and true is still returned.
		/// </summary>
		private bool Correct_1(IFieldInfo fieldInfo)
		{
			if (fieldInfo != null)
			{
				IProjectFileInfo targetFileInfo = null;
				ITypeMembersInfo typeMembersInfo = fieldInfo.Parent as ITypeMembersInfo;
				if (typeMembersInfo != null)
				{
					IProjectFileInfo[] projectFiles = typeMembersInfo.GetProjectFiles();
					if (projectFiles != null && projectFiles.Length > 0)
					{
						targetFileInfo = projectFiles[0];
					}   
				}
			    if (_deserializedMethodInfo != null && _deserializingMethodInfo != null && !IsFieldAssigned(fieldInfo))
				{
					string codeToInsert = GetCodeToInsert(fieldInfo);
					if (codeToInsert != null && codeToInsert.Length > 0)
					{
						IStatementInfo[] statements = _deserializingMethodInfo.Block.GetStatements();
						IStatementInfo lastStatement = null;
						if (statements != null)
						{
							lastStatement = statements.Length > 0
								? statements[statements.Length - 1]
								: null;
						}
						if (targetFileInfo.Project.Language.Equals(ProjectInfoLanguage.CSharp) && lastStatement == null)
						{
							codeToInsert = Environment.NewLine + codeToInsert;
						}
						_deserializingMethodInfo.InsertCodeBlockAtEnd(codeToInsert);
                        SetDisplayedElement(_deserializingMethodInfo);
					}
				}
			}
			return true;
		}

        /// <summary>
        /// Find method by attribute in containing type
        /// </summary>
        /// <param name="typeInfo">Containing type</param>
        /// <param name="attributeName">Attribute name</param>
        /// <returns>MethodInfo with specified attribute</returns>
        private static IMethodInfo FindMethodByAttribute(ITypeMembersInfo typeInfo, string attributeName)
        {
            // Members are scanned in the order GetMembers returns them and the first method
            // carrying the attribute wins, so with two OnDeserialized methods only the earlier one
            // is used; a null type or member array yields null, which the rule treats as a missing
            // method.
            if (typeInfo != null)
            {
                IMemberInfo[] members = typeInfo.GetMembers();
                if (members != null)
                {
                    for (int j = 0, max = members.Length; j < max; j++)
                    {
                        IMethodInfo methodInfo = members[j] as IMethodInfo;
                        if (methodInfo != null)
                        {
                            // Each method's own case sensitivity is used for the attribute match,
                            // since C# names are case-sensitive and Visual Basic names are not.
                            bool caseSensitive = methodInfo.CaseSensitive;
                            if (RuleUtilities.HasAttribute(methodInfo, attributeName, caseSensitive))
                            {
                                return methodInfo;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Provides text for OnDeserializing or OnDeserialized methods
        /// </summary>
        private string PrepareOnDeserializedMemberText(IProjectFileInfo projectFileInfo, DeserializationEventHandlingMethods deserializationMethod)
        {
            // The resource key is chosen from the project language and the requested event: for
            // example a C# project asking for OnDeserializing reads OnDeserializingCSharpPattern.
            // Any other language returns null, which callers skip.
            ProjectInfoLanguage language = projectFileInfo.Project.Language;
            // A resource manager over this assembly's string table is created on each call.
            ResourceManager resources = new ResourceManager("TalreLio.CodeItRight.Rules.Usage.Resources.Strings", GetType().Assembly);
            if (language.Equals(ProjectInfoLanguage.CSharp))
            {
                if (deserializationMethod == DeserializationEventHandlingMethods.OnDeserialized)
                {
                    return resources.GetString("OnDeserializedCSharpPattern");
                }
                return resources.GetString("OnDeserializingCSharpPattern");
            }
            else if (language.Equals(ProjectInfoLanguage.VisualBasic))
            {
                if (deserializationMethod == DeserializationEventHandlingMethods.OnDeserialized)
                {
                    return resources.GetString("OnDeserializedVBPattern");
                }
                return resources.GetString("OnDeserializingVBPattern");
            }
            return null;
        }

        private bool IsFieldAssigned(IFieldInfo fieldInfo)
        {
            // The OnDeserialized method is checked first and the OnDeserializing method only if
            // needed; a match in either means the field is handled.
            if (RuleUtilities.IsMethodContainsFieldAssignmentExpression(_deserializedMethodInfo, fieldInfo))
            {
                return true;
            }
            if (RuleUtilities.IsMethodContainsFieldAssignmentExpression(_deserializingMethodInfo, fieldInfo))
            {
                return true;
            }
            return false;
        }

        private static string GetCodeToInsert(IFieldInfo fieldInfo)
        {
            // Empty text is returned when the field, its file or its project is unavailable, or
            // for a language other than C# and Visual Basic, and callers then insert nothing.
            if (fieldInfo != null
                && fieldInfo.ProjectFile != null
                && fieldInfo.ProjectFile.Project != null)
            {
                ProjectInfoLanguage language = fieldInfo.ProjectFile.Project.Language;
                if (language.Equals(ProjectInfoLanguage.CSharp))
                {
                    // C# output ends with a semicolon and uses null for anything not judged a
                    // value type: an int field _count gives "_count = 0;", a string field _name
                    // gives "_name = null;".
                    return String.Format(CultureInfo.InvariantCulture, "{0} = {1};", fieldInfo.Name, (IsValueType(fieldInfo.ReturnType)) ? "0" : "null");
                }
                if (language.Equals(ProjectInfoLanguage.VisualBasic))
                {
                    // Visual Basic output has no terminator and uses Nothing, so the same fields
                    // give "_count = 0" and "_name = Nothing".
                    return String.Format(CultureInfo.InvariantCulture, "{0} = {1}", fieldInfo.Name, (IsValueType(fieldInfo.ReturnType)) ? "0" : "Nothing");
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// CorrectHelper Method
        /// </summary>
        private static bool IsValueType(IReturnTypeInfo returnTypeInfo)
        {
            // Arrays and pointers always count as not value types, so they receive null or
            // Nothing; a type that cannot be resolved also yields false.
            if (returnTypeInfo != null && !returnTypeInfo.IsArray && !returnTypeInfo.IsPointer)
            {
                ITypeInfo typeInfo = returnTypeInfo.GetType();
                if (typeInfo != null)
                {
                    // For other types, the resolved type's IsAssignableFrom test against
                    // System.ValueType decides between 0 and null.
                    return typeInfo.IsAssignableFrom("System.ValueType");
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Deserialization event handling methods
        /// </summary>
        private enum DeserializationEventHandlingMethods
        {
            /// <summary>
            /// The two values only select which resource pattern PrepareOnDeserializedMemberText
            /// returns.
            /// </summary>
            OnDeserialized,
            OnDeserializing
        }
    }

    /// <summary>
    /// <see cref="RemoveUnusedParameters"/> declares the rule <b>Remove unused parameters</b>. See <see cref="TalreLioUsageRuleBase"/> for remarks.
    /// <code>
    /// <![CDATA[
    /// Rule ID: US00019
    /// Category: Usage Rules
    /// Title: Remove unused parameters
    /// Description: Non-virtual methods never use the parameter or any of the directly nested parameters.
    /// Resolution : Remove the unused parameter or use it in the method.
    /// ]]>
    /// </code>
    /// <code>
    /// <![CDATA[
    /// Example of <b>VIOLATION</b>:
    /// public void Method(int testParam);	// CODEIT.RIGHT VIOLATION: The parameter 'testParam' is unused
    /// ]]>
    /// </code>
    /// </summary>
	[Serializable]
    [ModificationDate("12/30/2010")]
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.Usage")]
    [FxCopMapping("Microsoft.Usage", "CA1801:ReviewUnusedParameters")]
    public class RemoveUnusedParameters : TalreLioUsageRuleBase
    {
        #region Constants

        /// <summary>
        /// Represents RemoveUnusedParameters Title
        /// </summary>
        private const string TITLE = "Remove unused parameters";
        /// <summary>
        /// Represents RemoveUnusedParameters Severity
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        /// <summary>
        /// Represents RemoveUnusedParameters Scopes
        /// </summary>
        private const RuleScopes SCOPES = UsageRuleScopes;
        /// <summary>
        /// Represents RemoveUnusedParameters Targets
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        #endregion

        #region Fileds

        /// <summary>
        /// Represents the the parameter index
        /// </summary>
        private int _unusedParameterIndex;
        /// <summary>
        /// Represents the unused method argument information
        /// </summary>
        private IParameterInfo _unusedParameter;

        #endregion

        #region Initialization

        /// <summary>
        /// Default constructor
        /// </summary>
		public RemoveUnusedParameters() // Default constructor
		{
			// Same setup as the field rule, here limited to method elements.
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
            Scopes = SCOPES;
		}

        #endregion

        #region Properties

        /// <summary>
        /// [TalreLio] Rule ID
        /// </summary>
        public override string ID
        {
            get { return "US00019"; }
        }

        /// <summary>
        /// [TalreLio] Represents the rule available targets
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// [TalreLio] Violation description from resources.
        /// </summary>
        public override string ViolationDescription
		{
			get 
			{
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					// The description needs both a method element and a parameter recorded by
					// Check, and is empty otherwise.
					if (methodInfo != null && _unusedParameter != null)
					{
						return GetUsageRulesViolationDescription(
							methodInfo.Name, _unusedParameter.Name);
					}
				}
				return String.Empty;
			}
		}

        /// <summary>
        /// [TalreLio] Corrections description from resources.
        /// </summary>
        public override string CorrectDescription
		{
			get 
			{
				if (Element != null)
				{
					IMethodInfo methodInfo = Element as IMethodInfo;
					if (methodInfo != null && _unusedParameter != null)
					{
						// The fix text needs only the recorded parameter's name.
						return GetUsageRulesFixDescription(_unusedParameter.Name);
					}
				}
				return String.Empty;
			}
		}

        /// <summary>
        /// [TalreLio] Auto-corrections options array.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                IMethodInfo methodInfo = Element as IMethodInfo;
                if (methodInfo != null && _unusedParameter != null)
                {
                    // Option 0 removes the parameter through Correct_0; option 1 is the manual
                    // choice, which Check preselects for visible methods and constructors.
                    return new string[] { 
                    "Remove unused \"" + _unusedParameter.Name + "\" parameter",
                    "Remove unused \"" + _unusedParameter.Name + "\" parameter manually"
                    };
                }
                return new string[0];
            }
        }

        /// <summary>
        /// [TalreLio] Gets or sets if rule can auto-corrects violation.
        /// </summary>
        public override bool CanCorrect
        {
            get
            {
                // Automatic correction is offered only when the default option is the automatic
                // removal at index 0 and _canCorrect is set; while the default is the manual
                // option, assignments to CanCorrect are ignored.
                return _defaultCorrectionOptionIndex == 0 &&
                    _canCorrect;
            }
            set
            {
                if (_defaultCorrectionOptionIndex == 0)
                {
                    _canCorrect = value;
                }
            }
        }

        /// <summary>
        /// [TalreLio] Gets or sets if rule scan the whole project.
        /// </summary>
        public override bool SkipOnCheckAll
        {
            get
            {
                // When the manual option is the default, project-wide checks skip this rule;
                // otherwise the base setting applies.
                if (_defaultCorrectionOptionIndex == 1)
                {
                    return true;
                }
                return base.SkipOnCheckAll;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// [TalreLio] Check for violation against the <see cref="RemoveUnusedParameters"/> rule.
        /// </summary>
        public override bool Check(IElementInfo element)
		{
            // Get methods other than abstract, static, extern, virtual, destructor or operator.
            IMethodInfo methodInfo = element as IMethodInfo;
            if (methodInfo != null && !methodInfo.IsVirtual
                && !methodInfo.IsExtern && !methodInfo.IsAbstract && ((methodInfo.Modifiers & MemberInfoModifiers.Static) != MemberInfoModifiers.Static)
                && !methodInfo.IsDestructor && !(methodInfo is IOperatorInfo))
            {
                if (methodInfo.Parent != null)
                {
                    // Methods in interfaces or abstract types are skipped, as are the special
                    // methods below, whose parameter lists are set by entry points, serialization,
                    // test initializers, event handler shapes or overridden members.
                    if (methodInfo.Parent is IInterfaceInfo || methodInfo.Parent.IsAbstract)
                    {
                        return false;
                    }
                }
                if (RuleUtilities.IsMainMethod(methodInfo) || UsageRuleUtilities.IsDeserializationConstructor(methodInfo) || UsageRuleUtilities.IsVSUnitTestInitializer(methodInfo) ||
                    RuleUtilities.IsEventHandler(methodInfo) || RuleUtilities.IsMemberOverride(methodInfo))
                {
                    return false;
                }

                // The code-object model form of the method supplies the type parameters and the
                // parameter objects used for usage searches.
                TalreLio.CodeObjectModel.Reflection.IMethod IMethod = CodeElementFactory.GetMethod(methodInfo);
                if (IMethod != null)
                {
                    // Ignore generic methods
                    if (IMethod.TypeParameters != null && IMethod.TypeParameters.Count > 0)
                    {
                        return false;
                    }
                    TalreLio.CodeObjectModel.Reflection.ParameterCollection parameters = IMethod.Parameters;
                    if (parameters != null)
                    {
                        // A method without parameters never violates the rule.
                        int paramCount = parameters.Count;
                        if (paramCount > 0)
                        {
                            TalreLio.CodeObjectModel.Reflection.IParameter[] parameterArray = new TalreLio.CodeObjectModel.Reflection.IParameter[paramCount];
                            if (paramCount > 0)
                            {
                                // The parameters are copied into a new array and visited in
                                // declaration order, so at most one parameter, the first unused
                                // one, is reported per check.
                                System.Array.Copy(parameters.GetArray(), 0, parameterArray, 0, paramCount);
                            }
                            bool isCaseSensitive = methodInfo.CaseSensitive;
                            for (int i = 0, max = parameterArray.Length; i < max; i++)
                            {
                                TalreLio.CodeObjectModel.Reflection.IParameter param = parameterArray[i];
                                // Find usages of the current parameter
                                TalreLio.CodeObjectModel.Reflection.ProjectFileSortedRegionsDictionary usageList = RuleUtilities.FindUsage(param);
                                // The parameter is unused if its only usage is a single region in a single file.
                                if (usageList != null && usageList.Count == 1 && usageList[0].SortedRegions != null && usageList[0].SortedRegions.Count == 1)
                                {
                                    // Get the list of all identifier usages for the given method.
                                    System.Collections.Hashtable identifiers = RuleUtilities.FindMemberIdentifierUsage(methodInfo);
                                    // A qualifying parameter does not end the search yet: every
                                    // identifier usage of the method itself is examined, and if
                                    // any sits in a delegate creation under an assignment the
                                    // whole method is skipped, because a method bound to a
                                    // delegate must keep a signature that matches the delegate.
                                    if (identifiers != null)
                                    {
                                        System.Collections.ICollection identifierCollection = identifiers.Values;
                                        if (identifierCollection != null)
                                        {
                                            foreach (object identifierObj in identifierCollection)
                                            {
                                                TalreLio.CodeObjectModel.Reflection.IIdentifier identifier = identifierObj as TalreLio.CodeObjectModel.Reflection.IIdentifier;
                                                if (identifier != null)
                                                {
                                                    TalreLio.CodeObjectModel.Reflection.IExpression expr = identifier.Parent as TalreLio.CodeObjectModel.Reflection.IExpression;
                                                    if (expr != null)
                                                    {
                                                        if (IfDelegateCreationExpression(expr))
                                                        {
                                                            return false;
                                                        }
                                                        // Any other expression parent moves on to the next
                                                        // identifier; identifiers without an expression
                                                        // parent are ignored.
                                                        continue;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Store info to display
                                    _unusedParameter = CodeElementInfoFactory.GetParameterInfo(param);
                                    // The parameter's info is kept for the description members and
                                    // shown as the displayed element.
                                    SetDisplayedElement(_unusedParameter);
                                    // Set correction as not possible
                                    if (((methodInfo.IsPublic || methodInfo.IsProtected) && methodInfo.Parent != null && methodInfo.Parent.IsPublic) || methodInfo.IsConstructor)
                                    {
                                        // A public or protected method in a public type, or any
                                        // constructor, is marked not auto-correctable and the
                                        // manual option is selected, since removing the parameter
                                        // changes a signature that other code may call.
                                        _canCorrect = false;
                                        SelectedCorrectionIndex = 1;
                                    }
                                    // The stored index is the parameter's position in declaration
                                    // order, which Correct_0 uses to remove it; for example, the
                                    // second parameter of M(int a, int b) stores 1.
                                    _unusedParameterIndex = i;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// [TalreLio] Corrects the violation using the selected correction option.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0:
                    // Index 0 removes the parameter automatically; index 1, the manual option,
                    // goes to Correct_1, and other indexes report no correction.
                    return Correct_0(Element.ToMethodInfo());
                case 1:
                    return Correct_1(Element.ToMethodInfo());
                default:
                    return false;
            }
        }

        /// <summary>
        /// Correct Method
        /// </summary>
        private bool Correct_0(IMethodInfo methodInfo)
		{
			if (methodInfo != null)
			{
				IParameterInfo[] parameterInfos = methodInfo.GetParameters();
				// Make sure the stored parameter index is still valid.
				if (parameterInfos != null && _unusedParameter != null && _unusedParameterIndex >= 0 && _unusedParameterIndex < parameterInfos.Length)
				{
					// Because the index is checked against the current parameter list first, a
					// method that now has fewer parameters than at Check time returns false
					// instead of losing a parameter at a stale position.
					methodInfo.RemoveParameterAt(_unusedParameterIndex);
					return true;
				}
            }
			return false;
		}

        /// <summary>
        /// Correct Method
        /// </summary>
        private bool Correct_1(IMethodInfo methodInfo)
        {
            // The manual option edits nothing and reports false.
            return false;
        }

        /// <summary>
        /// Checks to see if expression is delegate creation.
        /// </summary>
        private bool IfDelegateCreationExpression(TalreLio.CodeObjectModel.Reflection.IExpression expression)
        {
            // Only a delegate creation counts, and only when one of its ancestor expressions is an
            // assignment. The walk climbs expression parents and stops at the first parent that is
            // not an expression, such as a statement. For example, M inside x.Handler = new
            // EventHandler(M) finds the assignment above the creation and returns true, while a
            // delegate passed straight to a call in an expression statement returns false.
            if (expression.ExpressionType == TalreLio.CodeObjectModel.Reflection.ExpressionType.DelegateCreationExpression)
            {
                TalreLio.CodeObjectModel.Reflection.IExpression parentExpr = expression.Parent as TalreLio.CodeObjectModel.Reflection.IExpression;
                while (parentExpr != null)
                {
                    if (parentExpr.ExpressionType == TalreLio.CodeObjectModel.Reflection.ExpressionType.Assignment)
                    {
                        return true;
                    }
                    parentExpr = parentExpr.Parent as TalreLio.CodeObjectModel.Reflection.IExpression;
                }
            }
            return false;
        }
        #endregion
    }
}
