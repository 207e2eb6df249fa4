using System;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
    /// <summary>	
    /// Call base class methods on ISerializable types
    /// </summary>	
    [Serializable]
    [Category("TalreLio.Usage")]
    [FxCopMapping("Microsoft.Usage", new String[] { "CA2236:CallBaseClassMethodsOnISerializableTypes" })]
    [ModificationDate("03/13/2008")]
    public class CallBaseClassMethodsOnISerializableTypes : TalreLioUsageRuleBase
    {
        #region Static

        /// <summary>
        /// The title of the rule
        /// </summary>
        private const string TITLE = "Call base class methods on ISerializable types";
        /// <summary>
        /// The severity of the rule
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        /// <summary>
        /// The scopes of the rule
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.All;

        /// <summary>
        /// Rule elements applicability.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Type;

        #endregion

        #region Fields

        private IMethodInfo _methodInfo;
       
        #endregion

        #region AutoCorrectionOptions

        /// <summary>
        /// Gets the string collection with the automatic correction options descriptions.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null && _methodInfo != null)
                {
                    // A constructor gets one option; GetObjectData gets two, insert at start
                    // (index 0) or add at end (index 1).
                    return _methodInfo.IsConstructor ?
                        new string[] { "Add a call of the base type serialization constructor at the beginning of the constructor" } :
                        new string[] { "Insert a call of the base type \"GetObjectData\" method at the beginning of the method",
                                "Add a call of the base type \"GetObjectData\" method at the end of the method" };
                }
                return new string[0];
            }
        }

        #endregion

        #region Check

        /// <summary>
        /// Gets a value indicating whether the class implements the System.Runtime.Serialization.ISerializable 
        /// and overrides the default serialization but does not explicitly call the constructor of the base type.
        /// </summary>        
        public override bool Check(IElementInfo element)
        {
            ITypeMembersInfo typeMembersInfo = element as ITypeMembersInfo;
            // Only types that inherit ISerializable from a base type are checked; a type that
            // implements it directly has no base serialization to call.
            if (typeMembersInfo != null && typeMembersInfo.IsAssignableFrom("System.Runtime.Serialization.ISerializable") && !typeMembersInfo.IsImplementsInterface("System.Runtime.Serialization.ISerializable"))
            {
                IMethodInfo getObjectDataMethodInfo = UsageRuleUtilities.FindGetObjectDataMethod(typeMembersInfo);
                //run base classes until the base method is not found or the base type ISerializable is reached
                if (getObjectDataMethodInfo != null && UsageRuleUtilities.MethodContainsBaseTypeMethodInvocation(getObjectDataMethodInfo, "GetObjectData") == false)
                {
                    ITypeInfo[] baseTypes = typeMembersInfo.GetBaseTypes();
                    if (baseTypes != null && baseTypes.Length > 0)
                        for (int i = baseTypes.Length, j = 0; j < i; j++)
                        {
                            ITypeMembersInfo baseType = baseTypes[j] as ITypeMembersInfo;
                            // Only a base that is itself serializable and has a non-private
                            // GetObjectData counts, since a private one cannot be called.
                            if (baseType != null && baseType.IsAssignableFrom("System.Runtime.Serialization.ISerializable"))
                            {
                                IMethodInfo baseMethod = UsageRuleUtilities.FindGetObjectDataMethod(baseType);
                                if (baseMethod != null && !baseMethod.IsPrivate)
                                {
                                    // The derived method is kept for correction while the base
                                    // method is displayed, so the two must not be swapped.
                                    _methodInfo = getObjectDataMethodInfo;
                                    SetDisplayedElement(baseMethod);
                                    return true;
                                }
                            }
                        }
                }
                // Reuses the variable for the deserialization constructor; in VB the base
                // constructor call is named "New".
                getObjectDataMethodInfo = UsageRuleUtilities.GetDeserializationConstructor(typeMembersInfo);
                if (getObjectDataMethodInfo != null && UsageRuleUtilities.MethodContainsBaseTypeMethodInvocation(getObjectDataMethodInfo, "New") == false)
                {
                    ITypeInfo[] baseTypes = typeMembersInfo.GetBaseTypes();
                    if (baseTypes != null && baseTypes.Length > 0)
                        for (int i = baseTypes.Length, j = 0; j < i; j++)
                        {
                            ITypeMembersInfo baseType = baseTypes[j] as ITypeMembersInfo;
                            if (baseType != null && baseType.IsAssignableFrom("System.Runtime.Serialization.ISerializable"))
                            {
                                IMethodInfo baseMethod = UsageRuleUtilities.GetDeserializationConstructor(baseType);
                                // A private base constructor cannot be chained to, so it gives no
                                // violation.
                                if (baseMethod != null && !baseMethod.IsPrivate)
                                {
                                    _methodInfo = getObjectDataMethodInfo;
                                    SetDisplayedElement(baseMethod);
                                    return true;
                                }
                            }
                        }
                }
            }
            return false;
        }

        #endregion
       
        
        #region Correct  
        
		/// <summary>
        /// Corrects the code.
        /// </summary>                
        /// <returns> True if the correction succeeded, otherwise false. </returns>		
        private bool Correct_0(IElementInfo elementInfo)
        {
            IMethodInfo method = _methodInfo;
            if (method == null)
                throw new CirCorrectException("Internal error - The element not specified.");
            string codeToInsert = GetCodeToInsert(method);
            if (codeToInsert != null && codeToInsert.Length > 0)
            {
                // For a C# constructor the call goes into the constructor's base initializer;
                // anything else is inserted as the first statement.
                if (method.IsConstructor && method.ProjectFile != null && method.ProjectFile.Project != null && 
                    method.ProjectFile.Project.Language.Equals( ProjectInfoLanguage.CSharp))
                    method.InsertBaseMethodCall(codeToInsert);
                else
                {
                    if (method.ProjectFile != null && method.ProjectFile.Project != null && 
                        method.ProjectFile.Project.Language.Equals( ProjectInfoLanguage.VB))
                        codeToInsert = Environment.NewLine + codeToInsert;
                    method.InsertCodeBlockAtStart(codeToInsert, null);
                }
                return true;
            }
            return false;
        }
		

        /// <summary>
        /// Corrects the code.
        /// </summary>                
        /// <returns> True if the correction succeeded, otherwise false. </returns>        
        private bool Correct_1(IElementInfo elementInfo)
        {
            IMethodInfo method = _methodInfo;
            if (method != null)
            {        
                string codeToInsert = GetCodeToInsert(method);
                if (method.ProjectFile != null && method.ProjectFile.Project != null && 
                    method.ProjectFile.Project.Language.Equals( ProjectInfoLanguage.VB))
                    codeToInsert += Environment.NewLine;
                if (codeToInsert != null && codeToInsert.Length > 0 && method.Block != null)
                    method.InsertCodeBlockAtEnd(codeToInsert, null);
            }
            // Reports success even when nothing was inserted.
            return true;
        }
		

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the CallBaseClassMethodsOnISerializableTypes class.
        /// </summary>
        public CallBaseClassMethodsOnISerializableTypes()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        #region TalreLioUsageRule

        #region ID

        /// <summary>
        /// Gets the ID of the rule.
        /// <para> Notes to Inheritors:
        /// This ID should be unique. </para>
        /// </summary>    
        public override string ID { get { return "US00001"; } }

        #endregion
        #region AvailableTargets

        /// <summary>
        /// Gets a value indicating rule elements applicability.
        /// </summary>        
        public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }

        #endregion
        #region ViolationDescription
        
        /// <summary>
        /// Gets the description of the violation.
        /// </summary>
        public override string ViolationDescription
        {            
            get
            {
                if (Element != null && _methodInfo != null)
                {
                    return _methodInfo.IsConstructor ? GetUsageRulesViolationDescription(1, _methodInfo.Parent.FullyQualifiedName) :
                        GetUsageRulesViolationDescription(0, _methodInfo.Parent.FullyQualifiedName);
                }
                return string.Empty;
            }            
        }

        #endregion
        #region CorrectDescription
        
        /// <summary>
        /// Gets the description of the correct action.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null && _methodInfo != null)
                {
                    return _methodInfo.IsConstructor ? GetUsageRulesFixDescription(1) :
                        GetUsageRulesFixDescription(0);
                }
                return string.Empty;
            }
        }
        
       #endregion
        #region Correct

        /// <summary>
        /// Corrects the code using the default correction options.
        /// <para>
        /// Notes to inheritors: This method is invoked when running in non-screen mode. </para>
        /// </summary>        
        /// <returns> True if the correction succeeded, otherwise false. </returns>
        public override bool Correct(int correctionOptionIndex)
        {            
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
                case 1:
                    return Correct_1(Element);
                default:
                    return false;
            }
        }
        #endregion        
        #endregion

        #region Private

        /// <summary>
        /// Generates code to insert into the base method call if it is a constructor or after the base method call otherwise
        /// </summary>
        /// <returns>A string with the generated code</returns>
        private string GetCodeToInsert(IMethodInfo methodInfo)
        {
            if (methodInfo != null && methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
            {
                ProjectInfoLanguage lang = methodInfo.ProjectFile.Project.Language;
                // Snippet templates come from the rule assembly's resources and take the two
                // parameter names as {0} and {1}, for example "info" and "context".
                System.Resources.ResourceManager manager = new System.Resources.ResourceManager("TalreLio.CodeItRight.Rules.Usage.Resources.Strings", this.GetType().Assembly);
                IParameterInfo[] parameters = methodInfo.GetParameters();
                // Code is made only for the usual two-parameter signature; other shapes, or
                // languages other than C# and VB, give an empty string and no correction.
                if (parameters != null && parameters.Length == 2)
                {
                    if (lang.Equals(ProjectInfoLanguage.CSharp))
                        return methodInfo.IsConstructor ? 
                            String.Format(System.Globalization.CultureInfo.InvariantCulture, manager.GetString("BaseDeserializationConstructorCallCSharpString"), parameters[0].Name, parameters[1].Name) :
                            "\t\t" + String.Format(System.Globalization.CultureInfo.InvariantCulture, manager.GetString("BaseGetObjectDataCallCSharpString"), parameters[0].Name, parameters[1].Name);
                    else if (lang.Equals(ProjectInfoLanguage.VB))
                        return methodInfo.IsConstructor ? 
                            "\t\t" + String.Format(System.Globalization.CultureInfo.InvariantCulture, manager.GetString("BaseDeserializationConstructorCallVBString"), parameters[0].Name, parameters[1].Name) :
                            "\t\t" + String.Format(System.Globalization.CultureInfo.InvariantCulture, manager.GetString("BaseGetObjectDataCallVBString"), parameters[0].Name, parameters[1].Name);
                }
            }
            return string.Empty;
        }

        #endregion
    }
}
