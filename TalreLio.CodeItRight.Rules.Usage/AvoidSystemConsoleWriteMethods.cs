/*
 * Flags a method that calls Console.Write or Console.WriteLine when Console resolves to a type in
 * the System namespace, and can comment that call out. A method is skipped if the extension of its
 * project file counts as ASP or XAML, or if its name is on the exclude list. Check walks the
 * method body depth-first and stops at the first offending statement. It records that statement in
 * _statementInfo and the matched call name in _systemConsoleWriteMethodName. The correction
 * option, descriptions and Correct_0 read these two fields, so Check must run before any of them.
 */
using System;
using System.Globalization;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.Rules.Usage
{
    /// <summary>	
    /// Avoid System.Console 'Write()' or 'WriteLine()' statements
    /// </summary>	
    [Serializable]
    [Category("TalreLio.Usage")]
    [ModificationDate("03/29/2013")]
    public class AvoidSystemConsoleWriteMethods : TalreLioUsageRuleBase
    {
        #region Static

        /// <summary>
        /// The title of the rule
        /// </summary>
        private const string TITLE = "Avoid System.Console 'Write()' or 'WriteLine()' statements";
        /// <summary>
        /// The severity of the rule
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        /// <summary>
        /// The scopes of the rule
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.All;

        /// <summary>
        /// Rule elements applicability.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;
       
        #endregion

        #region Fields

        /// <summary>
        /// Holds "Console.Write" or "Console.WriteLine". Only InterpretResult sets it, and only
        /// when a violation is found. The correction option and description texts embed this value.
        /// </summary>
        private string _systemConsoleWriteMethodName;
        /// <summary>
        /// The first offending statement found by FindWriteStatementsViolation; Correct_0 comments
        /// out exactly this statement.
        /// </summary>
        private IStatementInfo _statementInfo;
        /// <summary>
        /// The exclude list as set by the user, stored with all spaces removed.
        /// </summary>
        private string _excludeMethods;

        #endregion

        #region Properties - public, internal, private


        /// <summary>
        /// A comma or semicolon separated list of method names that Check skips.
        /// </summary>
        [System.ComponentModel.Description("A comma-separated list of the methods excluded from analysis")]
        [ConfigurableProperty]
        public string ExcludeList
        {
            get
            {
                // A null or empty backing value falls back to the default list
                // "Main,Show,Verbose".
                if (String.IsNullOrEmpty(_excludeMethods))
                    return "Main,Show,Verbose";
                else
                    return _excludeMethods;
            }
            set
            {
                _excludeMethods = value;

                // cleanup string
                _excludeMethods = _excludeMethods.Trim();
                // Removes every interior space, so " Main, Run ,Log " becomes "Main,Run,Log". Tabs
                // inside the list are not removed.
                while (_excludeMethods.Contains(" "))
                    _excludeMethods = _excludeMethods.Replace(" ", "");
            }
        }

        #endregion

        #region AutoCorrectionOptions

        /// <summary>
        /// Gets the string collection with the automatic correction options descriptions.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // The single option offered here is index 0, which Correct dispatches to
                // Correct_0.
                if (Element != null)
                {
                    IMethodInfo methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                        return new string[] {
							String.Format(CultureInfo.InvariantCulture, "Comment out \"{0}\" method call", _systemConsoleWriteMethodName)};
                }
                // With no method element, no correction option is offered.
                return new string[0];
            }
        }

        #endregion

        #region Check

        /// <summary>
        /// Gets a value indicating whether the '%System.Console.Write/Line()' statement found in the method
        /// </summary>        
        public override bool Check(IElementInfo element)
        {
            // Read exclude
            string excludeString = ExcludeList;

            // Both separators are accepted, so "Main;Show,Run" yields three names.
            string[] excludeList = excludeString.Split(new char[] { ',', ';' });
            if (excludeList == null)
                excludeList = new string[0];            
            // check element type
            IMethodInfo method = element as IMethodInfo;
            if (method != null)
            {
                // Methods are skipped when their project file extension is classed as ASP or XAML
                // by ReservedKeywords.
                if (method.ProjectFile != null)
                {
                    // is ASP project - return
                    if (ReservedKeywords.IsAspExtension(System.IO.Path.GetExtension(method.ProjectFile.FullName)))
                        return false;
                    // is WPF - return
                    if (ReservedKeywords.IsXamlExtension(System.IO.Path.GetExtension(method.ProjectFile.FullName)))
                        return false;
                }
                // check they aren't to be excluded
                string methodName = method.Name;
                // The length is compared before the string compare. The compare ignores case only
                // when the method is not case sensitive, so "main" excludes a method named Main
                // only in that case.
                for (int i = excludeList.Length, j = 0; j < i; j++)
                {
                    var excludeItem = excludeList[j];
                    if (excludeItem.Length == methodName.Length && String.Compare(excludeItem, methodName, !method.CaseSensitive) == 0)
                        return false;
                }

                // If no code-model method, block or statement collection is available, no
                // violation is reported.
                IMethod methodMember = CodeElementFactory.GetMethod(method);
                if (methodMember != null && methodMember.Block != null && methodMember.Block.Statements != null)
                {
                    // This call also stores the offending statement; InterpretResult then stores
                    // the matching call name and turns the result into a bool.
                    StatementViolationMethods statementViolationMethod = FindWriteStatementsViolation(methodMember.Block.Statements, method.CaseSensitive);
                    if (InterpretResult(statementViolationMethod))
                        return true;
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
            // Throws rather than returning false when no element is passed.
            if (elementInfo == null)
                throw new CirCorrectException("Internal error - The element not specified.");

            IMethodInfo element = elementInfo as IMethodInfo;

            // Succeeds only after a Check that found a statement; otherwise returns false and
            // leaves the code unchanged.
            if (element != null && _statementInfo != null)
            {
                // Comments out the whole recorded statement, not just the invocation expression.
                _statementInfo.Comment();
                SetDisplayedElement(element);
                return true;
            }            
            return false;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the AvoidSystemConsoleWriteMethods class.
        /// </summary>
        public AvoidSystemConsoleWriteMethods()
        {
            Title = TITLE;
            Severity = SEVERITY;
            // Uses the AvailableTargets override, which here returns the same RuleTargets.Method
            // constant.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Searches depth-first: each statement's own expressions are checked before its nested
        /// statements, and the first hit ends the search, so at most one call per method is
        /// reported. For example, in "if (a) { Console.Write(x); } Console.WriteLine();" the nested
        /// Write is found first and returned.
        /// </summary>
        private StatementViolationMethods FindWriteStatementsViolation(TalreLio.CodeObjectModel.Reflection.StatementCollection statements, bool caseSensetive)
        {
            for (int i = statements.Count, j = 0; j < i; j++)
            {                
                IStatement statement = statements[j];      
                if (statement.Expressions != null)
                {              
                    for (int k = statement.Expressions.Count, l = 0; l < k; l++)
                    {
                        StatementViolationMethods statementViolationMethods = CheckExpression(statement.Expressions[l], caseSensetive);
                        if (statementViolationMethods != StatementViolationMethods.None)
                        {
                            // Records the statement that owns the matching expression so Correct_0
                            // can comment it out, and shows it as the displayed element.
                            _statementInfo = CodeElementInfoFactory.GetStatementInfo(statement);
                            SetDisplayedElement(_statementInfo);
                            return statementViolationMethods;
                        }
                    }
                }
                if (statement.Statements != null)
                {
                    // Recurses into nested statement lists, such as blocks, and passes a hit
                    // straight up.
                    StatementViolationMethods nestedViolation = FindWriteStatementsViolation(statement.Statements, caseSensetive);
                    if (nestedViolation != StatementViolationMethods.None)
                        return nestedViolation;
                }
            }
            return StatementViolationMethods.None;
        }

        /// <summary>
        /// Checks current expression.
        /// </summary>
        private StatementViolationMethods CheckExpression(IExpression expression, bool caseSensetive)
        {
            // Uses the expression itself if it is an invocation; otherwise it searches inside it
            // for one. The name lookups below still search from the original expression.
            IExpression methodInvocationExpression = expression.ExpressionType == TalreLio.CodeObjectModel.Reflection.ExpressionType.Invocation ? expression : expression.FindByType(TalreLio.CodeObjectModel.Reflection.ExpressionType.Invocation);
            if (methodInvocationExpression != null)
            {
                IExpression typeExpression = expression.FindByType(TalreLio.CodeObjectModel.Reflection.ExpressionType.SimpleName);
                IExpression methodNameExpression = expression.FindByType(TalreLio.CodeObjectModel.Reflection.ExpressionType.MemberAccess);
                // Both the type name and the member name must consist of exactly one identifier
                // each.
                if (typeExpression != null && methodNameExpression != null && typeExpression.Identifiers != null && methodNameExpression.Identifiers != null && typeExpression.Identifiers.Count == 1 && methodNameExpression.Identifiers.Count == 1)
                {
                    var consoleString = "Console";
                    string typeName = typeExpression.Identifiers[0].Name;
                    string  methodName = methodNameExpression.Identifiers[0].Name;

                    // checks for "Console"
                    if (typeName.Length == consoleString.Length && String.Compare(typeName, consoleString, !caseSensetive) == 0)
                    {
                        // The enum member names double as the method names to match. For example,
                        // "writeline" matches WriteLine only when comparison ignores case.
                        foreach (StatementViolationMethods nextMethod in new StatementViolationMethods[] { StatementViolationMethods.Write,
                            StatementViolationMethods.WriteLine })
                        {
                            var k = nextMethod.ToString();
                            if (k.Length == methodName.Length && String.Compare(k, methodName, !caseSensetive) == 0)
                            {
                                try
                                {
                                    // Resolves the Console name so that Value holds its type. Only
                                    // a type whose namespace is exactly "System" counts, so a
                                    // Console class declared in another namespace is not flagged.
                                    ExpressionEvaluatorProxy.Evaluate(typeExpression, caseSensetive);
                                    // the statement contains library referense
                                    if (typeExpression.Value is IType && (typeExpression.Value as IType).Namespace != null)
                                    {
                                        string systemString = "System";
                                        string namespaceName = (typeExpression.Value as IType).Namespace.Name;
                                        if (systemString.Length == namespaceName.Length && String.Compare(systemString, namespaceName, !caseSensetive) == 0)
                                            return nextMethod;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure while resolving is logged and treated as no match,
                                    // and the loop moves on to the next method name.
                                    UnhandledExceptionManager.LogExceptionHandler(ex);
                                }
                            }
                        }
                    }
                }
            }
            // No Console.Write or Console.WriteLine invocation was found in this expression.
            return StatementViolationMethods.None;
        }

        /// <summary>
        /// Stores the name of the found console method depending on the violation kind
        /// </summary>
        /// <returns>true if a violation is present, else false</returns>
        private bool InterpretResult(StatementViolationMethods violationPresent)
        {
            // None returns false and leaves _systemConsoleWriteMethodName unchanged.
            switch (violationPresent)
            {
                case StatementViolationMethods.WriteLine:
                    _systemConsoleWriteMethodName = "Console.WriteLine";
                    return true;
                case StatementViolationMethods.Write:
                    _systemConsoleWriteMethodName = "Console.Write";
                    return true;
                default:
                    return false;
            }
        }

        #endregion
        #region TalreLioUsageRule

        #region ID

        /// <summary>
        /// Gets the ID of the rule.
        /// <para> Notes to Inheritors:
        /// This ID should be unique. </para>
        /// </summary>    
        public override string ID { get { return "US00021"; } }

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
                // Combines the method's display name with the call name stored by Check.
                if (Element != null)
                {
                    IMethodInfo method = Element as IMethodInfo;
                    if (method != null)
                        return GetUsageRulesViolationDescription(method.DisplayName, _systemConsoleWriteMethodName);
                }
                // Any element that is not a method gets an empty description.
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
                if (Element != null)
                {
                    // Only requires Element to be set; the text uses the call name stored by
                    // Check.
                    return GetUsageRulesFixDescription(_systemConsoleWriteMethodName);
                }
                return String.Empty;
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
            // The base implementation runs first, then the index is dispatched. Only index 0
            // exists, matching the single AutoCorrectionOptions entry.
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
                default:
                    return false;
            }
        }
        #endregion        
        #endregion

       #region Nested classes

        /// <summary>
        /// Names of the Console methods to match. Renaming Write or WriteLine changes which calls
        /// CheckExpression matches, because their ToString text is compared to invocation names.
        /// </summary>
        private enum StatementViolationMethods
        {
            None,
            Write,
            WriteLine
        }

        #endregion
    }
}
