using System;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
    /// <summary>
    /// TalreLio CodeItRight rule create for the TalreLio CodeItRight Usage
    /// using CodeItRight SDK 2.0.
    /// </summary>
    [Serializable]
    [ModificationDate("04/03/2013")]
    [Category("TalreLio.Usage")]
    public class LockBothGetSetForProperty : TalreLioUsageRuleBase
    {
        #region Constants

        /// <summary>
        /// Rule title constant.
        /// </summary>
        private const string TITLE = "Lock both when either set or get is locked for a property";
        /// <summary>
        /// Rule severity constant.
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        /// <summary>
        /// Rule scopes constant.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.ExpressionManager;
        /// <summary>
        /// Rule available targets constant.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.TalreLioUsageProperty;

        #endregion Constants

        #region Private Fields

        /// <summary>
        /// Cached correct options value.
        /// </summary>
        private CorrectOptions _options;
        /// <summary>
        /// The get lock object cached value.
        /// </summary>
        private string _getLockObject;
        /// <summary>
        /// The set lock object cached value.
        /// </summary>
        private string _setLockObject;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Create new object and initialize rule information.
        /// </summary>
        public LockBothGetSetForProperty()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        #endregion Constructor

        #region Rule Properties

        /// <summary>
        /// Violation rule ID. Should be unnigue in rules assembly.
        /// </summary>
        public override string ID
        {
            get { return "US00023"; }
        }

        /// <summary>
        /// Gets available rule targets.
        /// </summary>
        /// <value>The available targets.</value>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        /// <value>The violation description.</value>
        public override string ViolationDescription
        {
            get
            {
                // The text follows the option chosen by the last Check. Indexes 0, 1 and 2 match
                // the values of CorrectOptions.
                if (Element != null)
                {
                    IPropertyInfo propertyInfo = Element as IPropertyInfo;
                    if (propertyInfo != null)
                    {
                        CorrectOptions moveOption = _options;
                        switch (moveOption)
                        {
                            case CorrectOptions.WrapSetIntoLock:
                                return GetUsageRulesViolationDescription(0, propertyInfo.DisplayName);
                            case CorrectOptions.WrapGetIntoLock:
                                return GetUsageRulesViolationDescription(1, propertyInfo.DisplayName);
                            case CorrectOptions.UseObjectForLock:
                                return GetUsageRulesViolationDescription(2, propertyInfo.DisplayName);
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the correct description.
        /// </summary>
        /// <value>The correct description.</value>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    IPropertyInfo propertyInfo = Element as IPropertyInfo;
                    if (propertyInfo != null)
                    {
                        CorrectOptions moveOption = _options;
                        switch (moveOption)
                        {
                            case CorrectOptions.WrapSetIntoLock:
                                return GetUsageRulesFixDescription(0);
                            case CorrectOptions.WrapGetIntoLock:
                                return GetUsageRulesFixDescription(1);
                            case CorrectOptions.UseObjectForLock:
                                // Both lock names are passed because the fix names both objects,
                                // letting the user align either accessor with the other.
                                return GetUsageRulesFixDescription(2, _getLockObject, _setLockObject);
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Current rule available auto correction options descriptions strings collection.
        /// </summary>
        /// <value>The auto correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    IPropertyInfo propertyInfo = Element as IPropertyInfo;
                    if (propertyInfo != null)
                    {
                        CorrectOptions moveOption = _options;
                        switch (moveOption)
                        {
                            case CorrectOptions.WrapSetIntoLock:
                                return new string[] { 
                                string.Format(CultureInfo.InvariantCulture, 
                                "Wrap \"set\" accessor code in \"lock\" block", propertyInfo.DisplayName) };
                            case CorrectOptions.WrapGetIntoLock:
                                return new string[] { 
                                string.Format(CultureInfo.InvariantCulture,
                                "Wrap \"get\" accessor code in \"lock\" block", propertyInfo.DisplayName) };
                            case CorrectOptions.UseObjectForLock:
                                // Two options: index 0 makes the set accessor use the get lock
                                // object, and index 1 makes the get accessor use the set lock
                                // object. Correct_0 and Correct_1 follow the same order.
                                return new string[] { 
                                string.Format(CultureInfo.InvariantCulture,
                                "Change locked object used in \"set\" accessor to \"{0}\"", _getLockObject),
                                string.Format(CultureInfo.InvariantCulture,
                                "Change locked object used in \"get\" accessor to \"{0}\"", _setLockObject) };
                        }
                    }
                }

                return new string[0];
            }
        }

        #endregion

        #region Rule Methods

        /// <summary>
        /// Method must implement type specific checking logic.
        /// </summary>
        /// <param name="element">Checking element.</param>
        /// <returns>
        /// True if only informationtal rule and element not invalidate with this rule, otherwise return false.
        /// </returns>
        public override bool Check(IElementInfo element)
        {
            IPropertyInfo property = element as IPropertyInfo;
            // Only properties that have both a getter and a setter are checked.
            if (property != null && property.CanGet && property.CanSet)
            {
                IPropertyBase propertyBase = CodeElementFactory.GetPropertyBase(property);
                if (propertyBase == null)
                    return false;

                // The located name expressions are discarded here. Correct searches the live code
                // again instead of relying on them.
                IExpression nameExpression;
                string getLockObjectName =
                    GetLockObjectName(propertyBase.GetBlock, out nameExpression);
                string setLockObjectName =
                    GetLockObjectName(propertyBase.SetBlock, out nameExpression);

                // Three outcomes are possible: only the getter locks, so the setter is wrapped;
                // only the setter locks, so the getter is wrapped; or both lock on different
                // names, so one is aligned. No lock at all, or the same name in both, is not a
                // violation.
                if (string.IsNullOrEmpty(setLockObjectName) && !string.IsNullOrEmpty(getLockObjectName))
                {
                    _getLockObject = getLockObjectName;
                    _options = CorrectOptions.WrapSetIntoLock;
                    return true;
                }
                else if (string.IsNullOrEmpty(getLockObjectName) && !string.IsNullOrEmpty(setLockObjectName))
                {
                    _setLockObject = setLockObjectName;
                    _options = CorrectOptions.WrapGetIntoLock;
                    return true;
                }
                else if (!string.IsNullOrEmpty(getLockObjectName) && !string.IsNullOrEmpty(setLockObjectName) &&
                    string.Compare(getLockObjectName, setLockObjectName, !property.CaseSensitive) != 0)
                {
                    _getLockObject = getLockObjectName;
                    _setLockObject = setLockObjectName;
                    _options = CorrectOptions.UseObjectForLock;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One the available auto correction options descriptions.
        /// </summary>
        /// <param name="element">Checking element.</param>
        /// <returns>
        /// True if correction was successful, otherwise return false.
        /// </returns>
        private bool Correct_0(IElementInfo elementInfo)
        {
            // A missing element throws instead of returning false.
            if (elementInfo == null)
                throw new CirCorrectException(
                    "Internal error - The element not specified.");

            IPropertyInfo propertyInfo = elementInfo as IPropertyInfo;
            if (propertyInfo != null)
            {
                IProperty property = CodeElementFactory.GetProperty(propertyInfo);
                if (property != null)
                {
                    switch (_options)
                    {
                        case CorrectOptions.WrapSetIntoLock:
                            // Wrap set into the lock used by get.
                            RuleUtilities.WrapInLock(
                                property,
                                property.SetBlock,
                                property.SetBlock.Statements,
                                _getLockObject);

                            return true;
                        case CorrectOptions.WrapGetIntoLock:
                            // Wrap get into the lock used by set.
                            RuleUtilities.WrapInLock(
                                property,
                                property.GetBlock,
                                property.GetBlock.Statements,
                                _setLockObject);

                            return true;
                        case CorrectOptions.UseObjectForLock:
                            // Move set to getLock
                            IExpression simpleNameExpression;
                            // The set block's lock name is read again from the current code, even
                            // though the variable is named for get. The set block's lock
                            // expression is the one rewritten to the get lock object.
                            string getLockObjectName =
                                GetLockObjectName(property.SetBlock, out simpleNameExpression);
                            if (!string.IsNullOrEmpty(getLockObjectName) && simpleNameExpression != null)
                            {
                                RuleUtilities.ReplaceExpressionCode(simpleNameExpression, _getLockObject);
                                return true;
                            }

                            break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// One the available auto correction options descriptions.
        /// </summary>
        /// <param name="element">Checking element.</param>
        /// <returns>
        /// True if correction was successful, otherwise return false.
        /// </returns>
        private bool Correct_1(IElementInfo elementInfo)
        {
            if (elementInfo == null)
                throw new CirCorrectException(
                    "Internal error - The element not specified.");

            IPropertyInfo propertyInfo = elementInfo as IPropertyInfo;
            if (propertyInfo != null)
            {
                IProperty property = CodeElementFactory.GetProperty(propertyInfo);
                // Option 1 exists only when both accessors lock on different objects.
                if (property != null && _options == CorrectOptions.UseObjectForLock)
                {
                    // Move get to setLock
                    IExpression simpleNameExpression;
                    // The get block's lock expression is rewritten to the set lock object,
                    // mirroring option 0.
                    string getLockObjectName =
                        GetLockObjectName(property.GetBlock, out simpleNameExpression);
                    if (!string.IsNullOrEmpty(getLockObjectName) && simpleNameExpression != null)
                    {
                        RuleUtilities.ReplaceExpressionCode(simpleNameExpression, _setLockObject);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Perform correction for current element.
        /// </summary>
        /// <returns>
        /// True if correction was successful, otherwise return false.
        /// </returns>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
                case 1:
                    return Correct_1(Element);
            }

            return false;
        }

        /// <summary>
        /// Gets the name of the lock object.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="simpleNameExpression">The simple name expression.</param>
        /// <returns></returns>
        private string GetLockObjectName(IBlock accessorBlock, out IExpression simpleNameExpression)
        {
            simpleNameExpression = null;

            if (accessorBlock != null)
            {
                StatementCollection statements = accessorBlock.Statements;
                return GetLockObjectName(statements, out simpleNameExpression);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the name of the lock object.
        /// </summary>
        /// <param name="statements">The statements.</param>
        /// <param name="simpleNameExpression">The simple name expression.</param>
        /// <returns></returns>
        private string GetLockObjectName(StatementCollection statements, out IExpression simpleNameExpression)
        {
            simpleNameExpression = null;

            if (statements != null)
            {
                // Only statements directly in the block, and the bodies of lock statements, are
                // searched. A lock placed inside an if or a loop is not found. The first lock
                // found wins.
                for (int i = 0, l = statements.Count; i < l; i++)
                {
                    IStatement statement = statements[i];
                    if (statement.StatementType == StatementType.Lock)
                    {
                        string objectName;

                        ExpressionCollection expressions = statement.Expressions;
                        if (expressions != null)
                        {
                            // The lock's own expressions are tried before its body, so an outer
                            // lock wins over a nested one.
                            for (int j = 0, m = expressions.Count; j < m; j++)
                            {
                                objectName = GetLockObjectName(expressions[j], out simpleNameExpression);
                                if (!string.IsNullOrEmpty(objectName))
                                    return objectName;
                            }
                        }
                        objectName = GetLockObjectName(statement.Statements, out simpleNameExpression);
                        if (!string.IsNullOrEmpty(objectName))
                            return objectName;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the name of the lock object.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="simpleNameExpression">The simple name expression.</param>
        /// <returns></returns>
        private string GetLockObjectName(IExpression expression, out IExpression simpleNameExpression)
        {
            simpleNameExpression = null;

            if (expression != null)
            {
                // The expression itself is used if it is a simple name; otherwise the first
                // simple name inside it is used. Only a single-identifier name is accepted.
                // Anything else yields an empty string, which callers treat as no lock.
                IExpression nameExpression = expression.ExpressionType == ExpressionType.SimpleName ? expression : 
                    expression.FindByType(ExpressionType.SimpleName);
                if (nameExpression != null && nameExpression.Identifiers != null && nameExpression.Identifiers.Count == 1)
                {
                    simpleNameExpression = nameExpression;
                    return nameExpression.Identifiers[0].Name;
                }
            }

            return string.Empty;
        }

        #endregion Rule Methods

        #region Private Enums

		/// <summary>
		/// Auto correct options.
		/// </summary>
		private enum CorrectOptions
		{
		    /// <summary>
		    /// These values double as the description indexes 0, 1 and 2 used by the description
		    /// properties.
		    /// </summary>
		    WrapSetIntoLock = 0,
		    WrapGetIntoLock = 1,
		    UseObjectForLock = 2,
		}

        #endregion Private Enums
    }
}
