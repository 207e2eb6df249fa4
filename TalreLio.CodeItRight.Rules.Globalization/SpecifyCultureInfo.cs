/*
 * Flags calls that use a culture-sensitive overload when a sibling overload takes a culture or
 * format provider, and rewrites the call's arguments to pass one of four CultureInfo static
 * properties. Check walks an invocation expression and uses IsRequiredMethod to classify the
 * called name and argument count. String.Format and String.Compare are handled by inspecting
 * argument types; other methods are resolved to a declaration whose same-named siblings are
 * searched for one with a single extra parameter of the configured type, first or last. A
 * successful Check sets Element and stores the overload name and insertion position in fields that
 * AutoCorrectionOptions, ViolationDescription, CorrectDescription and Correct read later, so Check
 * must run on an element before those members are used. TypeName decides which parameter type
 * counts as a culture and which of two keyword tables classifies method names.
 */
using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Rules.Globalization
{
    /// <summary>
    /// Rule class whose detection state lives in instance fields written by Check, so one instance
    /// describes and corrects only the element it last matched.
    /// </summary>
    [Serializable]
    [Category("TalreLio.Globalization")]
    [ModificationDate("02/03/2018")]
        [FxCopMapping("Microsoft.Globalization", new[]
        {
            "CA1304:SpecifyCultureInfo",
            "CA1305:SpecifyIFormatProvider"
        })]
    
    public class SpecifyCultureInfo //CA1304,CA1305
        : TalreLioGlobalizationRuleBase
    {
        // The four texts below are inserted verbatim into the argument list by Correct. They name
        // CultureInfo without its namespace, which is why Correct_0 also requests a
        // System.Globalization using for the containing type.
        private const string CurrentCulture = "CultureInfo.CurrentCulture";
        private const string InvariantCulture = "CultureInfo.InvariantCulture";
        private const string CurrentUICulture = "CultureInfo.CurrentUICulture";
        private const string InstalledUICulture = "CultureInfo.InstalledUICulture";

        // The helpers that use these full names compare them with OrdinalIgnoreCase, so the
        // spelling case in the code model does not matter.
        private const string CultureInfoFullName = "System.Globalization.CultureInfo";
        private const string IFormatProviderFullName = "System.IFormatProvider";
        private const string StringWord = "string";
        private const string SystemStringFullName = "System.String";
        private const string SystemBooleanFullName = "System.Boolean";

        // Both forms are matched as prefixes of the last String.Compare argument's text, so
        // StringComparison.Ordinal and System.StringComparison.Ordinal both count as an explicit
        // comparison and silence the rule.
        private const string StringComparisonName = "StringComparison";
        private const string StringComparisonFullName = "System.StringComparison";

        // Placeholders are the overload name, TypeName and the constant. Example:
        // "System.String.Format", "System.IFormatProvider" and the invariant constant give: Call
        // overload of "System.String.Format" with "System.IFormatProvider" parameter and pass
        // "System.Globalization.CultureInfo.InvariantCulture" as argument.
        private const string AutoCorrectionFormat = "Call overload of \"{0}\" with \"{1}\" parameter and pass \"System.Globalization.{2}\" as argument";

        // The constructor appends either "CultureInfo" or the configured type name to this prefix
        // to form the title.
        private const string TITLE = "Specify ";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        // Expressions in class and namespace content, including method bodies and property getter
        // and setter bodies, are examined; AVAILABLE_TARGETS limits targets to expressions.
        private const RuleScopes SCOPES = RuleScopes.ClassContent | RuleScopes.ClassContentBody | RuleScopes.ClassContentGetBody | RuleScopes.ClassContentSetBody | RuleScopes.NamespaceContent | RuleScopes.NamespaceContentBody | RuleScopes.NamespaceContentGetBody | RuleScopes.NamespaceContentSetBody;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Expression;

        // Configured parameter type name. IsCultureInfoParameter compares overload parameters
        // against it, and the option and description texts show it.
        private string _typeName;
        private IExpressionInfo _expressionInfo;
        private string _overloadName; //holds overload method for violation description
        // Where the culture text is inserted: 0 prepends it to the arguments, any other value
        // appends it (see GetCodeToInsert).
        private int _cultureInfoPosition;
        // Chooses the keyword table IsRequiredMethod consults, so String.Compare handling (case 3)
        // is only reachable when true and String.Format handling (case 2) only when false.
        private bool _isCultureInfo;

        [ConfigurableProperty]
        [System.ComponentModel.Description("CultureInfo fully qualified name or IFormatProvider interface fully qualified name")]
        public string TypeName
        {
            get
            {
                return _typeName;
            }
            set
            {
                _typeName = value;

                // A null value leaves _isCultureInfo as it was. Example:
                // "System.Globalization.CultureInfo" sets it true; "System.IFormatProvider" sets
                // it false and switches to the provider table.
                if (_typeName != null)
                {
                    _isCultureInfo = (_typeName.Length >= "CultureInfo".Length &&
                        _typeName.EndsWith("CultureInfo", StringComparison.OrdinalIgnoreCase));
                }                
            }
        }

        // The options are in the same order as the cases in Correct, so picking option i inserts
        // the i-th culture constant. Without an Element there are no options.
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    return new string[] 
                    { 
                        string.Format(CultureInfo.InvariantCulture, AutoCorrectionFormat, _overloadName, _typeName, CurrentCulture),
                        string.Format(CultureInfo.InvariantCulture, AutoCorrectionFormat, _overloadName, _typeName, InvariantCulture),
                        string.Format(CultureInfo.InvariantCulture, AutoCorrectionFormat, _overloadName, _typeName, CurrentUICulture),
                        string.Format(CultureInfo.InvariantCulture, AutoCorrectionFormat, _overloadName, _typeName, InstalledUICulture)
                    };
                }
                else
                    return new string[0];                
            }
        }

        // Returns true only for an invocation whose callee is a member access with an argument
        // list. On true it has called SetElementFromExpression and stored _overloadName and
        // _cultureInfoPosition. IsRequiredMethod decides the path: 0 rejects, 2 takes the
        // String.Format branch, 3 takes the String.Compare branch, and 1 falls through to
        // resolving the method and searching its overloads.
        public override bool Check(TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo element)
        {
            //1 for all overload invoke methods: 
            //class member invoke method System.String.Compare() and so on 

            //2. for all overload ToString by CultureInfo

            //5. not consist GetObject, GetString - it is like a parameterized property 
            //Get methods are a parameter as type ResourceManager


            TalreLio.CodeObjectModel.Reflection.IExpression expression = GetExpressionFromElement(element);
            // Anything other than an invocation is ignored; the early numbered comments list which
            // calls the rule targets.
            if (expression != null && expression.ExpressionType ==
                TalreLio.CodeObjectModel.Reflection.ExpressionType.Invocation)
            {
                // Project case sensitivity drives name comparisons in the helpers and in the
                // member lookup below.
                bool caseSensitive = expression.Unit.Project.CaseSensitive;

                // The first member-access node gives the called member's name; its first inner
                // expression is treated as the receiver by the nullable check and IsEnumMember.
                TalreLio.CodeObjectModel.Reflection.IExpression expr = expression.FindByType(
                    TalreLio.CodeObjectModel.Reflection.ExpressionType.MemberAccess);

                if (expr != null)
                {
                    TalreLio.CodeObjectModel.Reflection.IType parentType = expr.ParentType;

                    TalreLio.CodeObjectModel.Reflection.IdentifierCollection ids = expr.Identifiers;

                    if (ids != null && ids.Count > 0)
                    {
                        // The invocation's second inner expression is used as its argument list;
                        // Correct_0 reads the same position when rewriting.
                        TalreLio.CodeObjectModel.Reflection.IExpression argsList = expression.InnerExpressions != null && expression.InnerExpressions.Count > 1 ?
                            expression.InnerExpressions[1] : null;

                        if (argsList == null)
                            return false;//method without parameters

                        //check arguments count
                        int argsCount = argsList.InnerExpressions != null ? argsList.InnerExpressions.Count : 0;

                        // Only the first identifier of the member access is classified and
                        // resolved.
                        TalreLio.CodeObjectModel.Reflection.IIdentifier id = ids.FirstItem;

                        if (id != null)
                        {
                            //determine type of invocation 
                            int invokeCase = IsRequiredMethod(id.Name, argsCount);
                            if (invokeCase == 0)
                                return false;

                            // String.Format is reported when the receiver name is a string type,
                            // the first of two or more arguments is not a format provider, and no
                            // named argument appears in the list.
                            if (invokeCase == 2)
                            {
                                //check System.String.Format(), expression.ExpressionType - should be InvokeMethod                            
                                if (IsStringType(expr))
                                {
                                    if (!IsFormatProviderPresented(expression.InnerExpressions[1], 
                                        caseSensitive))
                                    {
                                        // Any named argument in the list suppresses the report,
                                        // including the case where IsFormatProviderPresented
                                        // returned false because the first argument was named.
                                        if (IsNamedArgumentProvided(expression.InnerExpressions[1]))
                                            return false;
                                    
                                        if (SetElementFromExpression(expression))
                                        {
                                            _overloadName = "System.String.Format";
                                            // Position 0 makes GetCodeToInsert put the culture
                                            // text before the existing arguments, matching
                                            // Format's provider-first overload.
                                            _cultureInfoPosition = 0;
                                            return true;
                                        }
                                        else
                                            return false;
                                    }
                                    else
                                        return false;
                                }
                                else
                                    return false;
                            }

                            //check String.Compare
                            if (invokeCase == 3)
                            {

                                //check System.String.Compare(), expression.ExpressionType - should be InvokeMethod                            
                                if (IsStringType(expr))
                                {
                                    // Same named-argument exclusion as the Format path, checked
                                    // before the last argument is examined.
                                    if (IsNamedArgumentProvided(expression.InnerExpressions[1]))
                                        return false;
                                    
                                    // A positive result is the argument count; as a nonzero
                                    // position it makes the rewrite append the culture text.
                                    // Example: String.Compare(a, b, ignoreCase) with a bool
                                    // variable has 3 arguments and a Boolean last one, so position
                                    // is 3.
                                    int position = IsRequiredCompareMethod(expression.InnerExpressions[1],
                                        caseSensitive);

                                    if (position > 0)
                                    {
                                        if (SetElementFromExpression(expression))
                                        {
                                            _overloadName = "System.String.Compare";
                                            _cultureInfoPosition = position;
                                            return true;
                                        }
                                        else
                                            return false;
                                    }
                                    else
                                        return false;                                        
                                }
                                else
                                    return false;
                            }

                            // Resolves the called identifier to its declaration. Only a method
                            // continues, and it is skipped for ResourceManager lookups, for calls
                            // that already take a culture or provider as first or last parameter,
                            // and for Enum.ToString.
                            object definition = TalreLio.CodeItRight.Sdk.Utils.RuleUtilities.ResolveIdentifierDefinition(id, expr, 
                                parentType as IClassBase, true);

                            if (definition != null)
                            {   
                                IMethod method = definition as IMethod;                            

                                //check the exclusion
                                if (method != null && !IsRuleException(method) &&
                                    !IsCultureInfoAlreadyPresented(method.Parameters) &&
                                    !IsObsolete(method))
                                {
                                    // For instance calls, a receiver whose type is nullable is not
                                    // reported.
                                    if (invokeCase == 1) //call of instance method 
                                    {
                                        //check instance (not nullable)
                                        if (expr.InnerExpressions != null && expr.InnerExpressions.Count > 0 &&
                                            expr.InnerExpressions[0] != null &&
                                            expr.InnerExpressions[0].ReturnType != null && 
                                            expr.InnerExpressions[0].ReturnType.IsNullable)
                                            return false;
                                    }

                                    // Parameter count of the called overload; after the increment
                                    // below it is the count a culture-taking sibling must have.
                                    // Example: ToString() has 0, so only siblings with exactly 1
                                    // parameter are examined.
                                    int parametersCount = 0;
                                    if (method.Parameters != null && method.Parameters.Count > 0)
                                        parametersCount = method.Parameters.Count;

                                    // Looks up the members of the declaring type with the same
                                    // name; only a MethodCollection result is searched.
                                    object findMember = MemberHelperProxy.FindMembers(method.Parent, method.Name, caseSensitive, true);

                                    if (findMember != null)
                                    {
                                        MethodCollection methodCollection = findMember as MethodCollection;
                                        if (methodCollection != null)
                                        {
                                            int methodsCount = methodCollection.Count;
                                            parametersCount++; //the same method with +1 parameter - only CultureInfo
                                            for (int i = 0; i < methodsCount; i++)
                                            {
                                                IMethod foundMethod = methodCollection[i];
                                                // The called method itself is skipped by reference.
                                                // For a parameterless ToString on an enum member
                                                // every candidate is skipped, and the name check
                                                // ignores case when the project does.
                                                if (foundMethod != null && foundMethod != method &&
                                                    foundMethod.Parameters != null &&
                                                    foundMethod.Parameters.Count == parametersCount)
                                                {
                                                    //special case: string int.ToString(int) - not use ToString(string, CultureInfo)
                                                    if (string.Compare(method.Name, "ToString", !caseSensitive) == 0 &&
                                                        parametersCount == 1 && IsEnumMember(expr))
                                                        continue;

                                                    //find parameter which is culture info
                                                    int position = IsCultureInfoPresented(foundMethod.Parameters);
                                    
                                                    // The extra parameter must be of TypeName and sit
                                                    // first or last, and the remaining parameters must
                                                    // match the called method's in order, array count
                                                    // and full type name. The first sibling that passes
                                                    // sets the element and ends the search. Example: for
                                                    // Parse(string) with sibling Parse(string, X), where
                                                    // X is TypeName, position is 1 and the culture is
                                                    // appended.
                                                    if (position >= 0 && CompareParameters(method.Parameters, foundMethod.Parameters, 
                                                        position, caseSensitive))
                                                    {
                                                        if (SetElementFromExpression(expression))
                                                        {
                                                            _overloadName = method.FullyQualifiedName;
                                                            _cultureInfoPosition = position;
                                                            return true;
                                                        }
                                                        else
                                                            return false;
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
            }

            // Every path not matched above, including a null expression or a non-invocation,
            // reports nothing.
            return false;
        }

        // True when FindByType finds a named-argument node under the given expression.
        private bool IsNamedArgumentProvided(TalreLio.CodeObjectModel.Reflection.IExpression expression)
        {
            TalreLio.CodeObjectModel.Reflection.IExpression namedArgument = expression.FindByType(
                TalreLio.CodeObjectModel.Reflection.ExpressionType.NamedArgument);

            return namedArgument != null;
        }

        // Rewrites the reported call's argument list to include typeToInsert. For a cast the first
        // inner expression is rewritten, for an invocation the second. Returns false only when the
        // element is not an expression info; errors in locating the expression or argument list
        // surface as CirCorrectException.
        private bool Correct_0(TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo elementInfo, string typeToInsert)
        {            
            TalreLio.CodeItRight.Sdk.Core.Reflection.IExpressionInfo exprInfo = elementInfo as TalreLio.CodeItRight.Sdk.Core.Reflection.IExpressionInfo;
            if (exprInfo != null)
            {
                TalreLio.CodeObjectModel.Reflection.IExpression expression= null;

                try
                {
                    expression = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetExpression(exprInfo);
                }
                catch (Exception ex)
                {
                    // The exception is only logged, so the null check below covers both a thrown
                    // exception and a missing expression.
                    UnhandledExceptionManager.LogExceptionHandler("SpecifyCultureInfo: ", ex);
                }                

                if (expression == null)
                    throw new CirCorrectException("Internal error - The expression not found.");                   

                TalreLio.CodeObjectModel.Reflection.IExpression argsExpression = null;
                //specicified type
                if (expression.ExpressionType == TalreLio.CodeObjectModel.Reflection.ExpressionType.Cast)
                {
                    argsExpression = expression.InnerExpressions != null && expression.InnerExpressions.Count > 0 ?
                        expression.InnerExpressions[0] : null;                        
                }
                else if (expression.ExpressionType == TalreLio.CodeObjectModel.Reflection.ExpressionType.Invocation)
                {
                    //always at pos 1
                    argsExpression = expression.InnerExpressions[1];                    
                }

                // Expression types other than cast and invocation leave this null and end here
                // with an exception.
                if (argsExpression == null)               
                    throw new CirCorrectException("Internal error - The argument list expression not found.");

                //calculate new code block to insert
                string codeToInsert = GetCodeToInsert(argsExpression, typeToInsert);
                // Every caller passes one of the culture constants, so the inserted text is never
                // empty.
                if (codeToInsert != null && codeToInsert.Length > 0)
                {
                    IExpressionInfo arguments = CodeElementInfoFactory.GetExpressionInfo(argsExpression);
                    if (arguments != null)
                    {
                        // The using is requested for the parent type of the member that
                        // ExpressionCommonProxy returns; without a member the using is skipped but
                        // the arguments are still rewritten.
                        TalreLio.CodeObjectModel.Reflection.IMember member = TalreLio.CodeItRight.Sdk.Core.Utils.ExpressionCommonProxy.GetExpressionMember(expression);
                        if (member != null)
                            TalreLio.CodeItRight.Sdk.Utils.SaveCommandUtilities.InsertUsings("System.Globalization", TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetTypeInfo(member.Parent), exprInfo.ProjectFile);

                        // Replaces the whole argument list text with the joined text built above.
                        arguments.ReplaceCodeBlock(codeToInsert);
                    }
                }

                // True once the expression was found, even if the argument list could not be
                // wrapped as an expression info.
                return true;
            }

            return false;
        }

        public SpecifyCultureInfo()
		{
            // Title is "Specify CultureInfo" unless _typeName already holds a value at this point.
            if (_typeName == null)
                Title = TITLE + "CultureInfo";
            else
                Title = TITLE + _typeName;
            Severity = SEVERITY;
            // Targets come from the overridable AvailableTargets rather than directly from the
            // constant.
            Targets = AvailableTargets;
            Scopes = SCOPES;
		}

        public override string ID 
        { 
            get { return "GL00001"; } 
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }        

        public override string ViolationDescription
        {
            get
            {
                // Empty until a successful Check has recorded an overload name; the text itself
                // comes from the base class helper together with TypeName.
                if (Element != null && _overloadName != null && _overloadName.Length > 0)
                {
                    return GetGlobalizationRulesViolationDescription(_overloadName, _typeName);
                }
                else
                    return String.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                // Same conditions as ViolationDescription, but the fix text helper is used.
                if (Element != null && _overloadName != null && _overloadName.Length > 0)
                {
                    return GetGlobalizationRulesFixDescription(_overloadName, _typeName);
                }
                else
                    return String.Empty;
            }
        }


        // Maps the chosen option index to the culture constant at the same index in
        // AutoCorrectionOptions. base.Correct runs first for every index, and indices outside 0 to
        // 3 return false without changing code.
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            
            switch(correctionOptionIndex)
            {
                case 0:
                {
                    return Correct_0(Element, CurrentCulture);
                }
                case 1:
                {
                    return Correct_0(Element, InvariantCulture);
                }
                case 2:
                {
                    return Correct_0(Element, CurrentUICulture);
                }
                case 3:
                {
                    return Correct_0(Element, InstalledUICulture);
                }
                default:
                    break;
            }

            return false;
        }


        // Excludes ResourceManager.GetObject and GetString, whose names and declaring type are
        // compared ignoring case. Methods whose parent is not a class or interface are never
        // excluded.
        private bool IsRuleException(TalreLio.CodeObjectModel.Reflection.IMethod method)
        { 
            TalreLio.CodeObjectModel.Reflection.IClassInterface parent = method.Parent as TalreLio.CodeObjectModel.Reflection.IClassInterface;
            if (parent != null)
            {
                string methodName = method.Name;
                string fullName = parent.FullyQualifiedName;

                if (methodName != null && (methodName.Equals("GetObject", StringComparison.OrdinalIgnoreCase) ||
                    methodName.Equals("GetString", StringComparison.OrdinalIgnoreCase)))
                {
                    if (fullName != null && fullName.Equals("System.Resources.ResourceManager", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // Looks at the last parameter and, when there are at least two, the first, accepting
        // CultureInfo or IFormatProvider whatever TypeName is. Example: Format(IFormatProvider,
        // string, object) returns true by its first parameter.
        private bool IsCultureInfoAlreadyPresented(TalreLio.CodeObjectModel.Reflection.ParameterCollection parameters)
        {
            bool isPresented = false; //always [0-1]

            if (parameters != null)
            {
                int count = parameters.Count;
                
                if (count > 0)
                {
                    if (IsCIOrIFPParameter(parameters[count - 1]))
                        isPresented = true;
                    else if (count > 1)
                        isPresented = IsCIOrIFPParameter(parameters[0]);
                }
            }

            return isPresented;
        }

        // True only for a parameter whose type's full name is CultureInfo or IFormatProvider,
        // ignoring case; a missing type gives false.
        private bool IsCIOrIFPParameter(TalreLio.CodeObjectModel.Reflection.IParameter parameter)
        {
            bool isTrue = false;

            if (parameter != null && parameter.ReturnType != null)
            {
                string fullName = parameter.ReturnType.FullyQualifiedName;

                if (fullName != null)
                {
                    if (fullName.Equals(CultureInfoFullName, StringComparison.OrdinalIgnoreCase))
                        isTrue = true;
                    else if (fullName.Equals(IFormatProviderFullName, StringComparison.OrdinalIgnoreCase))
                        isTrue = true;
                }
            }

            return isTrue;
        }

        // Returns the index of a TypeName parameter at the end or, failing that, at the start,
        // else -1. Check passes only non-empty collections. Example: with 2 parameters and the
        // type last, 1; with it first, 0; a single TypeName parameter gives 0.
        private int IsCultureInfoPresented(TalreLio.CodeObjectModel.Reflection.ParameterCollection parameters)
        {
            int position = -1;
            int count = parameters.Count;

            TalreLio.CodeObjectModel.Reflection.IParameter parameter = parameters[count - 1];
            if (IsCultureInfoParameter(parameter))
                position = count - 1;
            else if (count > 1 && IsCultureInfoParameter(parameters[0]))
                position = 0;

            return position;
        }

        // Compares against _typeName ignoring case, so only the configured type counts, unlike
        // IsCIOrIFPParameter.
        private bool IsCultureInfoParameter(TalreLio.CodeObjectModel.Reflection.IParameter parameter)
        {
            if (parameter != null && parameter.ReturnType != null)
            {
                string fullName = parameter.ReturnType.FullyQualifiedName;

                if (fullName != null && fullName.Equals(_typeName,StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        // Walks the called method's parameters against the overload's. When cultureInfoPosition is
        // 0 it starts one slot later, skipping the culture slot; when that slot is last it is
        // never reached. Example: (string) against (X, string) with position 0 compares string
        // with the overload's second parameter.
        private bool CompareParameters(TalreLio.CodeObjectModel.Reflection.ParameterCollection parameters, TalreLio.CodeObjectModel.Reflection.ParameterCollection parametersWithCultureInfo, 
            int cultureInfoPosition, bool isCaseSensitive)
        {
            if (parameters.Count == 0)
            {
                //case: string DateTimePicker.ToString()
                return true;
            }

            int count = parameters.Count;

            int index = 0;
            if (cultureInfoPosition == 0)
                index++;

            for (int i = 0; i < count; i++)
            {
                TalreLio.CodeObjectModel.Reflection.IParameter parameter = parameters[i];
                TalreLio.CodeObjectModel.Reflection.IParameter parameterWithCultureInfo = parametersWithCultureInfo[index];
                
                if (parameter != null && parameterWithCultureInfo != null)
                {
                    TalreLio.CodeObjectModel.Reflection.IReturnType rt1 = parameter.ReturnType;
                    TalreLio.CodeObjectModel.Reflection.IReturnType rt2 = parameterWithCultureInfo.ReturnType;

                    // A missing type or a differing ArrayCount rejects the pair before names are
                    // compared.
                    if (rt1 == null || rt2 == null || rt1.ArrayCount != rt2.ArrayCount)
                        return false;

                    string type1 = rt1.FullyQualifiedName;
                    string type2 = rt2.FullyQualifiedName;

                    if (type1 != null && type2 != null)
                    {
                        //string must be completely matched
                        if (!type1.Equals(type2, 
                            isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;

                index++;
            }

            return true;
        }

        // Joins the argument list text with typeToInsert. Example: if the list's text is "a, b",
        // CultureInfo.InvariantCulture gives "CultureInfo.InvariantCulture, a, b" at position 0
        // and "a, b, CultureInfo.InvariantCulture" otherwise; empty text gives the constant alone.
        private string GetCodeToInsert(TalreLio.CodeObjectModel.Reflection.IExpression argumentListExpression, string typeToInsert)
        {
            string arguments = argumentListExpression.ToString();

            if (_cultureInfoPosition == 0)
            {
                if (arguments != null && arguments.Length > 0)
                    return typeToInsert + ", " + arguments;
                else
                    return typeToInsert;
            }
            else
            {
                if (arguments != null && arguments.Length > 0)
                    return arguments + ", " + typeToInsert;
                else
                    return typeToInsert;
            }
        }

        // Returns 0 (not handled), 1 (overload search), 2 (String.Format) or 3 (String.Compare).
        // Each table entry holds two accepted argument counts. In the CultureInfo table a first
        // entry above 100 selects case 3 and both entries are compared after subtracting 100. In
        // the provider table a first entry of 1000 selects case 2 whatever the argument count.
        // Example: entries {103, 104} with 3 arguments give 3.
        private int IsRequiredMethod(string methodName, int argumentsCount)
        {
            int invokeCase = 0;

            if (methodName != null)
            {
                if (_isCultureInfo)
                {
                    int[] expected = TalreLio.CodeItRight.Sdk.Utils.ReservedKeywords.CheckCultureInfoMethod(methodName);
                    if (expected[0] > 100)
                    {
                        //special case: Compare or String.Compare
                        if (argumentsCount == expected[0] - 100 ||
                            argumentsCount == expected[1] - 100)
                            invokeCase = 3;
                    }
                    else if (argumentsCount == expected[0] || argumentsCount == expected[1])
                    {
                        invokeCase = 1;
                    }
                }
                else
                {
                    int[] expected = TalreLio.CodeItRight.Sdk.Utils.ReservedKeywords.CheckIFormatProviderMethod(methodName);
                    if (expected[0] == 1000)
                        invokeCase = 2; //String.Format

                    else if (argumentsCount == expected[0] || argumentsCount == expected[1])
                        invokeCase = 1;
                }
            }

            return invokeCase;
        }

        // True when the first simple name under the member access ends with "string", ignoring
        // case, and is either exactly that long or has '.' at index 6. Example: "System.String" is
        // 13 characters, ends with "String" and has '.' at index 6, so it counts.
        private bool IsStringType(TalreLio.CodeObjectModel.Reflection.IExpression expression)
        {
            TalreLio.CodeObjectModel.Reflection.IExpression prmsExpression = expression.FindByType(
                TalreLio.CodeObjectModel.Reflection.ExpressionType.SimpleName);

            if (prmsExpression != null)
            {
                TalreLio.CodeObjectModel.Reflection.IdentifierCollection identifiers = prmsExpression.Identifiers;

                if (identifiers != null && identifiers.Count > 0)
                {
                    TalreLio.CodeObjectModel.Reflection.IIdentifier id = identifiers.FirstItem;

                    if (id != null)
                    {
                        string idName = id.Name;

                        if (idName != null)
                        {
                            int idNameLen = idName.Length;
                            int stringLen = StringWord.Length;

                            //special case: type is abbreviated string
                            if (idNameLen >= stringLen)
                            {
                                //always case-insensitive

                                //ignore case!!!
                                bool stringObj = idName.EndsWith(StringWord, System.StringComparison.OrdinalIgnoreCase);

                                if (stringObj)
                                {
                                    if (idNameLen == stringLen)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        //the next char after can be '.' in namespace QN, '(' and white space
                                        char charAfter = idName[6];
                                        if (charAfter == '.')
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        // True when the first of at least two arguments is typed IFormatProvider or CultureInfo,
        // or is a class or interface inheriting from IFormatProvider. Fewer than two arguments or
        // a named first argument give false.
        private bool IsFormatProviderPresented(TalreLio.CodeObjectModel.Reflection.IExpression argumentList, bool isCaseSensitive)
        {
            //by default
            bool isPresented = false;           

            if (argumentList != null)
            {
                //NOTES: the string System.String.Format(IFormatProvider type, string format, ...)
                //always require two and more arguments; the first one is format string, second - arguments

                TalreLio.CodeObjectModel.Reflection.ExpressionCollection args = argumentList.InnerExpressions;
                if (args != null && args.Count >= 2)
                {
                    TalreLio.CodeObjectModel.Reflection.IExpression arg = args[0];
                    if (arg != null)
                    {
                        //CA1305
                        //Named argument - violation
                        TalreLio.CodeObjectModel.Reflection.IExpression namedArg = arg.FindByType(
                           TalreLio.CodeObjectModel.Reflection.ExpressionType.NamedArgument);
                        if (namedArg != null)
                            return false;

                        //find argument
                        TalreLio.CodeObjectModel.Reflection.IExpression param = GetArgumentExpression(arg);

                        if (param != null)
                        {
                            //evaluate expression
                            TalreLio.CodeObjectModel.Reflection.IType paramType = param.Value as TalreLio.CodeObjectModel.Reflection.IType;
                    
                            // The type is read from the node's Value; when that is not yet a type,
                            // the expression is evaluated first and Value is read again.
                            if (paramType == null)
                            {
                                TalreLio.CodeItRight.Sdk.Core.Utils.ExpressionEvaluatorProxy.Evaluate(param, isCaseSensitive);
                                paramType = param.Value as TalreLio.CodeObjectModel.Reflection.IType;
                            }

                            if (paramType != null)
                            {
                                string fullName = paramType.FullyQualifiedName;

                                if (fullName != null)
                                {
                                    if (fullName.Equals(IFormatProviderFullName, StringComparison.OrdinalIgnoreCase))
                                        isPresented = true;
                                    else if (fullName.Equals(CultureInfoFullName, StringComparison.OrdinalIgnoreCase))
                                        isPresented = true;
                                    else
                                    {
                                        //does the type implement IFormatProvider 
                                        TalreLio.CodeObjectModel.Reflection.IParserService parserService= (TalreLio.CodeObjectModel.Reflection.IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
                                        
                                        // Other types count when ClassHelperProxy reports them as
                                        // inheriting from the system IFormatProvider class
                                        // obtained from the parser service.
                                        if (TalreLio.CodeItRight.Sdk.Core.Utils.ClassHelperProxy.IsInheritedFrom(paramType as TalreLio.CodeObjectModel.Reflection.IClassInterface, 
                                            parserService.GetSystemClass(IFormatProviderFullName, true)))
                                            isPresented = true;
                                    }
                                }
                            }                    
                        }
                    }
                }
            }

            return isPresented;
        }

        //returns position of StringComparison in argument list for String.Compare(a, b, ....)
        //return -1 if not require 
        private int IsRequiredCompareMethod(TalreLio.CodeObjectModel.Reflection.IExpression argumentList, bool isCaseSensitive)
        {
            // Only the last of three or more arguments is inspected. A named last argument returns
            // the count; text starting with StringComparison returns -1 at once; otherwise a
            // Boolean type returns the count, and any other type gives -1.
            int position = -1;

            if (argumentList != null)
            {
                TalreLio.CodeObjectModel.Reflection.ExpressionCollection args = argumentList.InnerExpressions;
                int count = args != null ? args.Count : 0;

                if (args != null && count > 2)
                {
                    TalreLio.CodeObjectModel.Reflection.IExpression param = args[count - 1];
                    if (param != null)
                    {
                        //CA1310
                        TalreLio.CodeObjectModel.Reflection.IExpression namedArg = param.FindByType(
                            TalreLio.CodeObjectModel.Reflection.ExpressionType.NamedArgument);

                        if (namedArg != null)
                            return count;

                        //find reference (identifier of type System.StringComparison)
                        TalreLio.CodeObjectModel.Reflection.IExpression paramType = 
                            param.FindByType(TalreLio.CodeObjectModel.Reflection.ExpressionType.SimpleName);

                        if (paramType != null)
                        {
                            string paramValue = paramType.ToString();
                            if (paramValue != null)
                            {
                                //keep silence 
                                if (paramValue.StartsWith(StringComparisonName, System.StringComparison.OrdinalIgnoreCase) ||
                                    paramValue.StartsWith(StringComparisonFullName, System.StringComparison.OrdinalIgnoreCase))
                                {
                                    position = -1;
                                    return position;
                                }
                            }
                        }

                        // With no simple name under the argument, its first inner expression is
                        // evaluated instead.
                        if (paramType == null)
                        {
                            //find argument
                            paramType = GetArgumentExpression(param);
                        }

                        if (paramType != null)
                        {
                            //evaluate expression
                            TalreLio.CodeObjectModel.Reflection.IType argType = paramType.Value as TalreLio.CodeObjectModel.Reflection.IType;

                            if (argType == null)
                            {
                                // Evaluation fills Value when it was not yet a type, as in
                                // IsFormatProviderPresented.
                                TalreLio.CodeItRight.Sdk.Core.Utils.ExpressionEvaluatorProxy.Evaluate(paramType, isCaseSensitive);
                                argType = paramType.Value as TalreLio.CodeObjectModel.Reflection.IType;
                            }

                            if (argType != null)
                            {
                                string fullName = argType.FullyQualifiedName;

                                if (fullName.Equals(SystemBooleanFullName, StringComparison.OrdinalIgnoreCase))
                                    position = count; //violation!
                            }
                        }
                    }
                }
            }

            return position;
        }


        //retuns firts argument expression or null
        private TalreLio.CodeObjectModel.Reflection.IExpression GetArgumentExpression(TalreLio.CodeObjectModel.Reflection.IExpression argument)
        {
            // Callers pass a single argument node; the result is its first inner expression or
            // null.
            TalreLio.CodeObjectModel.Reflection.IExpression arg = null;

            TalreLio.CodeObjectModel.Reflection.ExpressionCollection innerExpressions = argument.InnerExpressions;
            if (innerExpressions != null && innerExpressions.Count > 0)
            {
                arg = innerExpressions[0];
            }

            return arg;
        }

        //Enum.ToString
        private bool IsObsolete(TalreLio.CodeObjectModel.Reflection.IMethod method)
        {
            // Name and parent are compared with ==, so only the exact spellings ToString and
            // System.Enum match.
            if (method != null)
            {
                if (method.Name == "ToString")
                {
                    if (method.Parent != null)
                    {
                        if (method.Parent.FullyQualifiedName == "System.Enum")
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private bool IsEnumMember(TalreLio.CodeObjectModel.Reflection.IExpression memberAccessExpression)
        {
            // True when the receiver's first simple name has exactly one identifier whose
            // definition is an enum member; qualified names with more identifiers are not treated
            // as enum members.
            if (memberAccessExpression != null && memberAccessExpression.InnerExpressions != null&&memberAccessExpression.InnerExpressions.Count>0)
            {
                TalreLio.CodeObjectModel.Reflection.IExpression expression = memberAccessExpression.InnerExpressions[0];
                if (expression != null)
                {
                    //a.ToString()
                    TalreLio.CodeObjectModel.Reflection.IExpression identifierExpression = expression.FindByType(
                        TalreLio.CodeObjectModel.Reflection.ExpressionType.SimpleName);

                    if (identifierExpression != null && identifierExpression.Identifiers != null && identifierExpression.Identifiers.Count == 1)
                    {
                        TalreLio.CodeObjectModel.Reflection.IIdentifier identifier = identifierExpression.Identifiers.FirstItem;
                        
                        if (identifier != null && identifier.Definition is TalreLio.CodeObjectModel.Reflection.IEnumMember)
                            return true;
                    }
                }
            }

            return false;
        }
    }
}
