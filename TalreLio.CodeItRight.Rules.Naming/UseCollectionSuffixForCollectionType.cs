/*
 * A naming rule for classes that flags a class whose type info reports IsAssignableFrom for a
 * non-generic or generic collection interface while its display name does not end in "Collection".
 * It proposes the name with "Collection" appended as the first auto-correction. Check evaluates a
 * non-generic branch and then a generic branch, and either can report a violation. GetCorrect0Name
 * works from the rule's current Element and feeds both AutoCorrectionOptions and
 * CorrectDescription.
 */
using System;
using System.Reflection;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.Naming
{
	/// <summary>
    /// UseCollectionSuffixForCollectionType class.
    /// </summary>
	[FxCopMapping("Microsoft.Naming", new string[] { "CA1710:IdentifiersShouldHaveCorrectSuffix" })]
    [Category("TalreLio.Naming")]
	[ModificationDate("12/30/2008")]
	[Serializable]
	public class UseCollectionSuffixForCollectionType : TalreLioNamingRuleBase
    {
        #region Constant
        #region base type
        // Interface names passed to IsAssignableFrom; the generic ones use the metadata form in
        // which the backtick and number give the count of type parameters.
        private const string CollectionInterface = "System.Collections.ICollection";
        private const string EnumerableInterface = "System.Collections.IEnumerable";
        private const string DictionaryInterface = "System.Collections.IDictionary";
        private const string GenericCollectionInterface = "System.Collections.Generic.ICollection`1";
        private const string GenericEnumerableInterface = "System.Collections.Generic.IEnumerable`1";
        private const string GenericDictionaryInterface = "System.Collections.Generic.IDictionary`2";

        // Base classes that exempt a collection from the suffix requirement.
        private const string QueueBaseClass = "System.Collections.Queue";
        private const string StackBaseClass = "System.Collections.Stack";
        private const string DataSetBaseClass = "System.Data.DataSet";
        private const string DataTableBaseClass = "System.Data.DataTable";

        private const string GenericQueueBaseClass = "System.Collections.Generic.Queue`1";
        private const string GenericStackBaseClass = "System.Collections.Generic.Stack`1";
        private const string CollectionSuffix = "Collection";
        #endregion
        /// <summary>
        /// Rule title
        /// </summary>
		private const string TITLE = "Collection class name must have \"Collection\" suffix";


        /// <summary>
        /// Default severity
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;


        /// <summary>
        /// Scope in wich the rule can be applied
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.ProjectItem | RuleScopes.ProjectFolder | RuleScopes.Solution
                                         | RuleScopes.WebProject | RuleScopes.WebFile | RuleScopes.WebFolder;

        /// <summary>
        /// Targets wich are avaialble for this rule
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

        #endregion

		#region Public properties

		/// <summary>
		/// Gets the auto correction options
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{						
				//Fill Auto option				
				string strParameter0 = GetCorrect0Name();
				// Only a non-empty proposal replaces or fills slot 0 of the user options; the base
				// class then produces the returned array.
				if(strParameter0.Length > 0)
				{
					if(_userCorrectOptions.Count > 0)
						_userCorrectOptions[0] = strParameter0;
					else
						_userCorrectOptions.Add(strParameter0);
				}
				return base.AutoCorrectionOptions;
			}
		}
		#endregion

		#region Rule Members
        /// <summary>
        /// Performs checkig of given element.
        /// </summary>
        /// <param name="element">To evaluate</param>
        /// <returns><b>True</b> if mofdification required, otherwise <b>false</b></returns>
		public override bool Check(IElementInfo element)
        {
			if(element != null)
			{
				// Conversion to type info limits the rule to types; anything that does not convert
				// is not reported.
				ITypeInfo el = element.ToTypeInfo();
				if(el != null)
				{
					string itemName = el.DisplayName;
					
					if( itemName!= null && IsExcludedWord(element, itemName) )
						return false;

                    // Non-generic branch: a non-generic IDictionary is skipped here. An
                    // ICollection is flagged unless it is a Stack, Queue, DataSet or DataTable, or
                    // its name already ends in "Collection" under a case-sensitive comparison.
                    if (!el.IsAssignableFrom(DictionaryInterface))
                    {
                        if ((el.IsAssignableFrom(CollectionInterface) &&
                             (!el.IsAssignableFrom(StackBaseClass)) &&
                             (!el.IsAssignableFrom(QueueBaseClass)) &&
                             (!el.IsAssignableFrom(DataSetBaseClass)) &&
                             (!el.IsAssignableFrom(DataTableBaseClass)) &&
                             (!el.DisplayName.EndsWith(CollectionSuffix))))
                        {
                            return true;
                        }
                    }

                    // This branch runs even when the first one skipped the element as a
                    // non-generic dictionary, so such a type can still be flagged here through
                    // ICollection`1 unless it is also an IDictionary`2.
                    if (!el.IsAssignableFrom(GenericDictionaryInterface))
                    {
                        if ((el.IsAssignableFrom(GenericCollectionInterface) &&
                              (!el.IsAssignableFrom(GenericStackBaseClass)) &&
                              (!el.IsAssignableFrom(GenericQueueBaseClass)) &&
                              (!el.DisplayName.EndsWith(CollectionSuffix))))
                        {
                            return true;
                        }
                    }
				}
			}
			return false;
        }
		#endregion
		#region Constructors
		
		/// <summary>
        /// Constructs a new instance of the 'UseCollectionSuffixForCollectionType' rule with default properties.
        /// </summary>
        public UseCollectionSuffixForCollectionType()
		{
			//Sets up its rule properties
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}
		#endregion

        #region Public Properties

		/// <summary>
		/// ID
		/// </summary>
		public override string ID
		{
			get
			{
				return "NA00015";
			}
		}
        /// <summary>
        /// Gets the available targets
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get
            {
                return AVAILABLE_TARGETS;
            }
        }

		public override string ViolationDescription
		{
			get
			{
				if(Element != null)
				{
					ICodeElementInfo el = Element.ToCodeElementInfo();
					if(el != null)
					{
						// Only the fully-qualified name is passed to the violation message.
						object[] nm = {ItemFullyQualifiedName};
						return GetNamingRulesViolationDescription(nm);
					}
				}
				return string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get
			{
				if(Element != null)
				{
					ICodeElementInfo el = Element.ToCodeElementInfo();
					if(el != null)
					{
						// The message receives the current name and the same proposal that
						// AutoCorrectionOptions places in slot 0.
						object[] nm = {ItemName, GetCorrect0Name()};
						return GetNamingRulesFixDescription(nm);
					}
				}
				return string.Empty;
			}
		}
        #endregion		

		// The proposal comes from GetCorrectTypeName and is passed through FixForUniqueName. When
		// uniqueness forces a different name and _canCorrectWasChanged is false, automatic
		// correction is disabled by clearing _canCorrect. If Element is missing, an empty
		// candidate is passed on instead.
		private string GetCorrect0Name()
		{
			string strCorrectedName = string.Empty;
			if (Element != null)
			{
				ITypeInfo el = Element.ToTypeInfo();
				if(el != null)
				{
					strCorrectedName = GetCorrectTypeName(el);
				}
			}
			string strResult = NamingRuleUtilities.FixForUniqueName(strCorrectedName, Element);
			if (!_canCorrectWasChanged && strCorrectedName!=strResult)
				_canCorrect = false;

			return strResult;
			
		}

		// For example, "OrderList" becomes "OrderListCollection"; the caller has already checked
		// that the type info is not null.
		private static string GetCorrectTypeName(ITypeInfo typeElement)
		{
			return typeElement.DisplayName + CollectionSuffix;
		}
	}
}
