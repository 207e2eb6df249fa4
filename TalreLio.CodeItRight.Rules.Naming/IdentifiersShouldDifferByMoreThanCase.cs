/*
 * Reports names that clash once letter case is ignored, at three levels: types within a namespace,
 * members that are neither private nor internal within a type, and parameters of a method, event
 * or property. Check works out which level applies from the element it receives and groups the
 * candidate names through a CaseInsensitiveDictionary. On the first clashing group it stores the
 * two clashing elements in instance fields and points Element at the first of them.
 * ViolationDescription and CorrectDescription read those fields afterwards, so they only produce
 * text after a Check call that found a clash. Once a pair has been stored, the fields also steer
 * later Check calls, which then climb from the given element to its container.
 */
using System;
using System.Collections;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Naming
{
    /// <summary>
    /// (NA00007) Identifiers Should Differ By More Than Case
    /// </summary>
    [Serializable]
    [ModificationDate("08/18/2009")]
    [Category("TalreLio.Naming")]
    [FxCopMapping("Microsoft.Naming", "CA1708:IdentifiersShouldDifferByMoreThanCase")]
    public class IdentifiersShouldDifferByMoreThanCase : TalreLioNamingRuleBase
    {
        private const string TITLE = "Identifiers should differ by more than case";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        /// <summary>
        /// A namespace leads to a type-name check, an element exposing ITypeMembersInfo to a
        /// member-name check, and a method, event or property to a parameter-name check.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.Types | RuleScopes.Methods | RuleScopes.Properties
            | RuleScopes.Events | RuleScopes.Fields | RuleScopes.Parameters | RuleScopes.Indexers;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.C | RuleTargets.VisualBasic | RuleTargets.VB6;

        /// <summary>
        /// This field and the next hold the pair found by the last clashing check. Nothing in this
        /// class resets them, so they carry over between Check calls and change which element later
        /// calls inspect.
        /// </summary>
        private IElementInfo _conflictedElement1;
        private IElementInfo _conflictedElement2;


        /// <summary>
        /// Checks the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public override bool Check(TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo element)
        {
            if (element != null)
            {
                ICodeElementInfo codeElement = element as ICodeElementInfo;
                if (codeElement != null)
                {
                    string elementName = codeElement.DisplayName;
                    // A name that IsExcludedWord accepts is never reported, whatever its container
                    // holds.
                    if (elementName != null && IsExcludedWord(element, elementName))
                    {
                        return false;
                    }
                }

                // Once a pair has been stored, the element is replaced by its container: a
                // parameter leads to its owner's parameter list, a member to its type's members,
                // and a type to its namespace's types. Before any pair exists, the element is
                // checked as given.
                if (_conflictedElement1 != null && _conflictedElement2 != null)
                {
                    IParameterInfo parameter = element as IParameterInfo;
                    if (parameter != null)
                    {
                        element = parameter.Parent;
                    }
                    else
                    {
                        IMemberInfo member = element as IMemberInfo;
                        if (member != null)
                        {
                            element = member.Parent;
                        }
                        else
                        {
                            ITypeInfo type = element as ITypeInfo;
                            if (type != null)
                            {
                                element = type.Namespace;
                            }
                        }
                    }
                }

                INamespaceInfo ns = element as INamespaceInfo;
                if (ns != null)
                {
                    // RuleUtilities supplies the namespace's types, which are compared only by
                    // their Name, not their full name.
                    ITypeInfo[] types = RuleUtilities.GetTypesFromNamespace(ns);
                    return IsTypesDifferByMoreThenCase(element, types);
                }

                ITypeMembersInfo typeMembers = element as ITypeMembersInfo;
                if (typeMembers != null)
                {
                    IMemberInfo[] members = typeMembers.GetMembers();
                    if (members != null)
                    {
                        return IsMembersDifferByMoreThenCase(element, members);
                    }
                    // A type whose GetMembers returns null is treated as having no clash.
                    return false;
                }

                // Anything else is treated as a member whose own parameters are compared.
                // GetParameters gives null for kinds other than methods, events and properties,
                // and that ends the check with no violation.
                IMemberInfo member2 = element.ToMemberInfo();
                if (member2 != null)
                {
                    IParameterInfo[] parameters = GetParameters(member2);
                    if (parameters == null)
                    {
                        return false;
                    }

                    bool different = IsParametersDifferByMoreThenCase(element, parameters);
                    if (different)
                    {
                        // Clashing parameters on an event handler or an override are not reported,
                        // but the pair fields set by IsParametersDifferByMoreThenCase stay set
                        // even then.
                        if (RuleUtilities.IsEventHandler(member2))
                        {
                            return false;
                        }
                        if (RuleUtilities.IsMemberOverride(member2))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentifiersShouldDifferByMoreThanCase"/> class.
        /// </summary>
        public IdentifiersShouldDifferByMoreThanCase()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #region Properties

        /// <summary>
        /// Gets the rule ID.
        /// </summary>
        public override string ID
        {
            get { return "NA00007"; }
        }

        /// <summary>
        /// Gets available rule targets.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }


        /// <summary>
        /// Gets the rule violation description.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                // Messages are built from the stored pair, not from the element last checked; with
                // no pair stored, the description is empty.
                if (_conflictedElement1 != null && _conflictedElement2 != null)
                {
                    string name1 = string.Empty;
                    string name2 = string.Empty;
                    string itemType = string.Empty;

                    // The three kind tests run in order and a later match overwrites an earlier
                    // one. If none matches, empty names and an empty item type are passed on.
                    ITypeInfo type1 = _conflictedElement1 as ITypeInfo;
                    ITypeInfo type2 = _conflictedElement2 as ITypeInfo;
                    if (type1 != null && type2 != null)
                    {
                        name1 = type1.FullyQualifiedName;
                        name2 = type2.FullyQualifiedName;
                        itemType = "types";
                    }

                    IMemberInfo member1 = _conflictedElement1.ToMemberInfo();
                    IMemberInfo member2 = _conflictedElement2.ToMemberInfo();
                    if (member1 != null && member2 != null)
                    {
                        name1 = member1.FullyQualifiedName;
                        name2 = member2.FullyQualifiedName;
                        itemType = "members";
                    }

                    IParameterInfo parameter1 = _conflictedElement1.ToParameterInfo();
                    IParameterInfo parameter2 = _conflictedElement2.ToParameterInfo();
                    if (parameter1 != null && parameter2 != null)
                    {
                        name1 = parameter1.FullyQualifiedName;
                        name2 = parameter2.FullyQualifiedName;
                        itemType = "parameters";
                    }

                    return GetNamingRulesViolationDescription(itemType, name1, name2);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the rule correct description.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (_conflictedElement1 != null && _conflictedElement2 != null)
                {
                    string name = string.Empty;
                    string itemType = string.Empty;

                    // Only the first stored element names the fix, and later kind tests overwrite
                    // earlier ones. Parameters use FullyQualifiedName, while types and members use
                    // DisplayName.
                    ITypeInfo type1 = _conflictedElement1 as ITypeInfo;
                    if (type1 != null)
                    {
                        name = type1.DisplayName;
                        itemType = "type";
                    }

                    IMemberInfo member1 = _conflictedElement1.ToMemberInfo();
                    if (member1 != null)
                    {
                        name = member1.DisplayName;
                        itemType = "member";
                    }

                    IParameterInfo parameter1 = _conflictedElement1.ToParameterInfo();
                    if (parameter1 != null)
                    {
                        name = parameter1.FullyQualifiedName;
                        itemType = "parameter";
                    }

                    return GetNamingRulesFixDescription(name, itemType);
                }

                return string.Empty;
            }
        }
        #endregion

        #region Private mthods

        /// <summary>
        /// Gets a code element parameters.
        /// </summary>
        /// <param name="codeElement">The code element.</param>
        /// <returns>The array of parameter info objects.</returns>
        private static IParameterInfo[] GetParameters(ICodeElementInfo codeElement)
        {
            // The first of method, event and property base that the element implements decides
            // which GetParameters is called.
            IMethodInfo method = codeElement as IMethodInfo;
            if (method != null)
            {
                return method.GetParameters();
            }

            IEventInfo ev = codeElement as IEventInfo;
            if (ev != null)
            {
                return ev.GetParameters();
            }

            IPropertyBaseInfo property = codeElement as IPropertyBaseInfo;
            if (property != null)
            {
                return property.GetParameters();
            }

            // Any other kind yields null, which Check treats as no violation.
            return null;
        }

        /// <summary>
        /// Finds the first group of two or more distinct types that the dictionary files under one
        /// name. In that group, the first type that is not an enum is chosen as the element to
        /// report; a group made only of enums is skipped.
        /// </summary>
        private bool IsTypesDifferByMoreThenCase(IElementInfo element, ITypeInfo[] types)
        {
            // Names that CaseInsensitiveDictionary maps to the same key share one list.
            Hashtable data = new CaseInsensitiveDictionary();
            if (types != null)
            {
                int length = types.Length;
                for (int i = 0; i < length; i++)
                {
                    ITypeInfo type = types[i];
                    string name = type.Name;
                    if (data[name] == null)
                    {
                        data[name] = new ArrayList();
                    }

                    ArrayList list = data[name] as ArrayList;
                    // IndexOf keeps the same type object from being listed twice, so a type
                    // returned twice cannot clash with itself.
                    if (list != null && list.IndexOf(type) == -1)
                    {
                        list.Add(type);
                    }
                }

                // Hashtable key order is unspecified, so when several groups clash, which one gets
                // reported is not fixed.
                foreach (string key in data.Keys)
                {
                    ArrayList list = data[key] as ArrayList;
                    if (list != null && list.Count > 1)
                    {
                        bool correct = false;
                        int listLength = list.Count;
                        // Example: for [enum Colors, enum COLORS, class colors], the second field
                        // becomes Colors, then COLORS, then at index 2 colors becomes the first
                        // field and the loop stops, giving colors against COLORS. For [class Data,
                        // enum DATA], index 0 is not an enum, so the pair is Data and DATA.
                        for (int i = 0; i < listLength; i++)
                        {
                            ITypeInfo type = list[i] as ITypeInfo;
                            if (type != null)
                            {
                                if (type.ClassType != ClassInfoType.Enum)
                                {
                                    _conflictedElement1 = (ITypeInfo)list[i];
                                    if (i == 0)
                                    {
                                        _conflictedElement2 = (ITypeInfo)list[1];
                                    }
                                    correct = true;
                                    break;
                                }
                                else
                                {
                                    // An enum is only ever remembered as the partner. If every
                                    // type in the group is an enum, correct stays false, yet this
                                    // field keeps the last enum seen.
                                    _conflictedElement2 = (ITypeInfo)list[i];
                                }
                            }
                        }

                        if (correct && _conflictedElement1 != null)
                        {
                            Element = _conflictedElement1;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares only members that are neither private nor internal. Each outer group holds an
        /// inner Hashtable keyed by the exact name, so same-spelled overloads collapse into one
        /// entry (the last one stays). An inner count of two or more therefore means at least two
        /// different spellings. Example: property Value and field value give inner keys "Value" and
        /// "value" and are reported, but methods Run and run are not, because any method in a group
        /// cancels it.
        /// </summary>
        private bool IsMembersDifferByMoreThenCase(IElementInfo element, IMemberInfo[] members)
        {
            Hashtable data = new CaseInsensitiveDictionary();

            try
            {
                // members must not be null; Check calls this only after testing GetMembers for
                // null.
                int length = members.Length;
                for (int i = 0; i < length; i++)
                {
                    IMemberInfo member = members[i];
                    if (!member.IsPrivate && !member.IsInternal)
                    {
                        string name = member.Name;
                        if (data[name] == null)
                        {
                            data[name] = new Hashtable();
                        }

                        Hashtable list = data[name] as Hashtable;
                        list[name] = member;
                    }
                }

                foreach (string key in data.Keys)
                {
                    Hashtable list = data[key] as Hashtable;
                    if (list.Count >= 2)
                    {
                        ArrayList members2 = new ArrayList();
                        bool correct = true;
                        foreach (string key2 in list.Keys)
                        {
                            IMemberInfo member = list[key2] as IMemberInfo;
                            if (member.IsMethodInfo)
                            {
                                correct = false;
                                break;
                            }
                            members2.Add(member);
                        }

                        if (correct && members2 != null && members2.Count > 1)
                        {
                            // Which member comes first follows the inner Hashtable's unspecified
                            // key order.
                            _conflictedElement1 = (IMemberInfo)members2[0];
                            _conflictedElement2 = (IMemberInfo)members2[1];
                            Element = _conflictedElement1;
                            return true;
                        }
                    }
                }

                return false;
            }
            finally
            {
                data = null;
            }
        }

        /// <summary>
        /// Groups parameters under CaseInsensitiveDictionary keys without removing exact
        /// duplicates, so any two parameters sharing a key clash. Example: (string name, int Name)
        /// forms one group of two, storing name and Name in declaration order and pointing Element
        /// at name.
        /// </summary>
        private bool IsParametersDifferByMoreThenCase(IElementInfo element, IParameterInfo[] parameters) 
        {
            Hashtable data = new CaseInsensitiveDictionary();

            try
            {
                int length = parameters.Length;
                for (int i = 0; i < length; i++)
                {
                    IParameterInfo member = parameters[i];
                    string name = member.Name;
                    if (data[name] == null)
                    {
                        data[name] = new ArrayList();
                    }

                    ArrayList list = data[name] as ArrayList;
                    list.Add(member);
                }

                foreach (string key in data.Keys)
                {
                    ArrayList list = data[key] as ArrayList;
                    if (list.Count > 1)
                    {
                        _conflictedElement1 = (IParameterInfo)list[0];
                        _conflictedElement2 = (IParameterInfo)list[1];
                        Element = _conflictedElement1;
                        return true;
                    }
                }

                return false;
            }
            finally
            {
                data = null;
            }
        }

        #endregion
    }
}
