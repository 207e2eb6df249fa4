/*
 * Resolves a member name against a code-model type for expression evaluation and returns a single
 * member, a typed collection of members of one kind, or null. LookupMember fills a
 * MemberLookupDictionary keyed by declaring type, first from the type itself and then from each
 * base type gathered by CollectBaseClasses. ShrinkMemberLookupResult then removes base-type
 * entries hidden by a derived match, and the remaining entries are classified in a fixed order:
 * methods, properties, indexers, fields, events, constants, operators. FindExtensionMethods
 * separately filters a namespace's extension methods by the type of their first parameter. Several
 * steps fetch IParserService from ServiceManager.Services and can add base classes to the model as
 * a side effect.
 */
#region Using Directives

using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Utils;

#endregion

namespace ExpressionEvaluatorSupport
{
	/// <summary>
	/// Holds only static methods and no fields; all state shared between the helpers travels
	/// through the MemberLookupDictionary and ClassBaseCollection arguments.
	/// </summary>
	internal sealed class MemberLookupHelper
	{
        #region Lookup Members

        /// <summary>
        /// Returns a MethodCollection, typed as object, of the extension methods named methodName
        /// that the namespace search finds. With a null extendType every found method is kept.
        /// Otherwise a method is kept when its first parameter type has the same fully qualified
        /// name as extendType, or when ClassHelper.IsInheritedFrom(extendType, parameter type)
        /// holds, with a second try against a non-generic counterpart of a generic parameter type.
        /// The result is never null; when nothing matches it is empty.
        /// </summary>
        public static object FindExtensionMethods(IType extendType, INamespaceDeclaration namespce, string methodName, bool ignoreCase)
        {
            MethodCollection extendClasses = new MethodCollection();

            // The search result may be null or empty; both cases skip the loop and return the
            // empty collection.
            MethodCollection extensionMethods = namespce.SearchExtensionMethod(methodName, ignoreCase);
            if (extensionMethods != null)
            {
                if (extensionMethods.Count > 0)
                {
                    for(int i = extensionMethods.Count, j = 0; j < i; j++)
                    {
                        IMethod method = extensionMethods[j];

                        if (extendType != null)
                        {
                            // typeDeclaration stays null unless the method's parent has
                            // declarations and the method has a project file. The declaration is
                            // then picked by the file's full name, so the parameter type is
                            // resolved in the file that declares the method.
                            ITypeDeclaration typeDeclaration = null;

                            if (method.Parent.TypeDeclarations != null)
                            {
                                if (method.Parent.TypeDeclarations.Count > 0)
                                {
                                    if (method.ProjectFile != null)
                                    {
                                        typeDeclaration = method.Parent.TypeDeclarations[method.ProjectFile.FullName];
                                    }
                                }
                            }

                            if (method.Parameters != null)
                            {
                                if (method.Parameters.Count > 0)
                                {
                                    // In C# the first parameter of an extension method is the
                                    // `this` parameter, so its type is the type being extended.
                                    IReturnType returnType = method.Parameters[0].ReturnType;
                                    if (returnType != null)
                                    {
                                        // A parameter type that cannot be resolved yields null,
                                        // and the method is then dropped without any comparison.
                                        IType extensType = returnType.FindType(typeDeclaration, method, ignoreCase, false);
                                        if (extensType != null)
                                        {
                                            // Each cast is null when the type is not an
                                            // IClassInterface, for example an enum or a delegate;
                                            // the generic check below tests for this.
                                            IClassInterface extensTypeClassInterface = extendType as IClassInterface;
                                            IClassInterface extensClassInterface = extensType as IClassInterface;

                                            // An exact name match adds the method at once;
                                            // otherwise ClassHelper decides whether extendType
                                            // derives from the parameter type.
                                            if (String.Compare(extensType.FullyQualifiedName,
                                                extendType.FullyQualifiedName,
                                                ignoreCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                extendClasses.Add(method);
                                            }
                                            else
                                            {
                                                // ClassHelper is IDisposable, so each use is scoped
                                                // by using and a fresh helper is made for every
                                                // test.
                                                using (ClassHelper classHelper = new ClassHelper())
                                                {
                                                    if (classHelper.IsInheritedFrom(extensTypeClassInterface, extensClassInterface))
                                                    {
                                                        extendClasses.Add(method);
                                                    }
                                                }
                                            }

                                            // Second chance for generic parameter types. When
                                            // extendType has no type parameters but the parameter
                                            // type has some, the parameter type is replaced by the
                                            // same-named base class that ConvertToNonGeneric
                                            // finds, and the inheritance test runs again against
                                            // that class.
                                            if (extensTypeClassInterface != null)
                                            {
                                                if (extensTypeClassInterface.TypeParameters == null ||
                                                    extensTypeClassInterface.TypeParameters.Count == 0)
                                                {
                                                    if (extensClassInterface != null)
                                                    {
                                                        if (extensClassInterface.TypeParameters != null &&
                                                            extensClassInterface.TypeParameters.Count > 0)
                                                        {
                                                            IClassInterface extensClassInterfaceNoTypeArgs = ConvertToNonGeneric(extensClassInterface, ignoreCase);
                                                            // ConvertToNonGeneric returns null when no base
                                                            // class matches the display name; the method is then
                                                            // not added by this branch.
                                                            if (extensClassInterfaceNoTypeArgs != null)
                                                            {
                                                                using (ClassHelper classHelper = new ClassHelper())
                                                                {
                                                                    if (classHelper.IsInheritedFrom(extensTypeClassInterface, extensClassInterfaceNoTypeArgs))
                                                                    {
                                                                        extendClasses.Add(method);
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
                        }
                        else
                        {
                            // Without a target type there is nothing to compare against, so every
                            // search result is kept.
                            extendClasses.Add(method);
                        }
                    }
                }
            }

            return extendClasses;
        }

		/// <summary>
		/// Shorthand for the five-argument overload with excludeExtendType and createTypeParameter
		/// both false.
		/// </summary>
		public static object LookupMember(IType type, string memberName, bool ignoreCase)
		{
            return LookupMember(type, memberName, false, ignoreCase, false);
		}

        /// <summary>
        /// Shorthand for the five-argument overload with createTypeParameter false.
        /// </summary>
        public static object LookupMember(IType type, string memberName, bool excludeExtendType, bool ignoreCase)
        {
            return LookupMember(type, memberName, excludeExtendType, ignoreCase, false);
        }

        /// <summary>
        /// Returns null when nothing matches or the match cannot be reduced to one kind. Otherwise
        /// it returns a lone non-method member as itself, an enum member for an enum type, the raw
        /// ArrayList for several C# members named "new", or a collection of one kind. Example: a
        /// method Foo declared in both a class and its base, with the same signature, shrinks to
        /// the derived entry and comes back as a MethodCollection holding one method.
        /// </summary>
        public static object LookupMember(
            IType type,
            string memberName,
            bool excludeExtendType,
            bool ignoreCase,
            bool createTypeParameter)
        {
            MemberLookupDictionary memberLookup = new MemberLookupDictionary();

            //update base classes, for partial class situation, which two class declaration lie in different files
            //once we update a class's base class once, at the second time, base class won't up to date.
            if (type is IClassInterface)
            {
                // The service is used without a null check, so IParserService must be registered
                // or this call throws.
                IParserService supportEx = ServiceManager.Services.GetService(typeof (IParserService)) as IParserService;
                supportEx.UpdateBaseClasses(type as IClassBase, ignoreCase);
            }

            IProject currentProject = null;

            // currentProject comes from the first declaration's project file. It stays null for
            // system classes and for types without declarations, which disables the C# "new"
            // branch below and makes method names resolve with a null project.
            if (!(type is ISystemClass))
            {
                if (type.TypeDeclarations != null)
                {
                    if (type.TypeDeclarations.Count > 0)
                    {
                        currentProject = type.TypeDeclarations.FirstDeclaration.ProjectFile.Project;
                    }
                }
            }

            // Fills memberLookup with one entry per declaring type that has at least one matching
            // member; the looked-up type is scanned before its bases.
            GetAllMembers(
                type,
                memberName,
                memberLookup,
                currentProject,
                excludeExtendType,
                ignoreCase,
                createTypeParameter);

            // No declaring type matched the name at all.
            if (memberLookup.Count == 0)
            {
                return null;
            }

            // Shrinking can remove every entry, so the count is checked a second time.
            ShrinkMemberLookupResult(memberLookup, ignoreCase);

            if (memberLookup.Count == 0)
            {
                return null;
            }

            MethodCollection methods;
            PropertyCollection properties;
            IndexerCollection indexes;
            FieldCollection fields;
            EventCollection events;
            ConstantCollection constants;
            OperatorCollection operators;

            // Fast path when a single declaring type remains after shrinking. One non-method
            // member is returned directly. One method falls through so that it is returned inside
            // a MethodCollection. Several members are returned as the raw list only when the
            // project is C# and the name is "new".
            if (memberLookup.Count == 1)
            {
                IDictionaryEnumerator noAmbiguityMemberEnumerator = memberLookup.GetEnumerator();
                if (noAmbiguityMemberEnumerator.MoveNext())
                {
                    // Values are ArrayLists because GetUniqueMembers stores the ArrayList it
                    // builds for each declaring type.
                    ArrayList members = (ArrayList) noAmbiguityMemberEnumerator.Value;
                    if (members.Count == 0)
                    {
                        return null;
                    }
                    else if (members.Count == 1)
                    {
                        if (!(members[0] is IMethod))
                        {
                            return members[0];
                        }
                    }
                    else
                    {
                        if (!(type is ISystemClass) && currentProject != null)
                        {
                            if (currentProject.Language == ProjectLanguage.CSharp)
                            {
                                if(String.Compare(memberName, "new", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    return members;
                                }
                            }
                        }
                    }
                }
            }

            // For enum types the first IEnumMember found in any entry wins, before the kind-based
            // classification runs.
            if (type is IEnum)
            {
                IEnumMember enumObject = null;
                if (IsEnumMember(memberLookup, out enumObject))
                {
                    return enumObject;
                }
            }

            // Each collection is filled only by its own Separate call, so a partial fill from a
            // failed kind is never returned.
            methods = new MethodCollection();
            properties = new PropertyCollection();
            indexes = new IndexerCollection();
            fields = new FieldCollection();
            events = new EventCollection();
            constants = new ConstantCollection();
            operators = new OperatorCollection();

            // Each Separate call succeeds only when every member of every entry has that kind. The
            // first uniform kind in this order is returned, and a lookup that mixes kinds falls
            // through all seven checks.
            if (SeprateMethods(memberLookup, methods))
            {
                return methods;
            }

            if (SeprateProperties(memberLookup, properties))
            {
                return properties;
            }

            if (SeprateIndexers(memberLookup, indexes))
            {
                return indexes;
            }

            if (SeprateFields(memberLookup, fields))
            {
                return fields;
            }

            if (SeprateEvents(memberLookup, events))
            {
                return events;
            }

            if (SeprateConstants(memberLookup, constants))
            {
                return constants;
            }

            if (SeprateOperators(memberLookup, operators))
            {
                return operators;
            }

            // Mixed kinds: the first null member, or the first member that is neither a field nor
            // a property, logs an ambiguity through IHandledExceptionService. Example: a field in
            // one type and a method in another logs once and returns null.
            IDictionaryEnumerator enumerator = memberLookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    ArrayList members = (ArrayList)enumerator.Value;

                    for (int i = members.Count, j = 0; j < i; j++)
                    {
                        object member = members[j];
                        if (member == null || (!(member is IField) && !(member is IProperty)))
                        {
                            IServiceProvider serviceProvider = ServiceManager.Services;
                            IHandledExceptionService exceptionSvc =
                                serviceProvider.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                            exceptionSvc.LogHandler(new LogType_MemberLookupAmbiguity(type, memberName, "error: the member lookup ambiguous"));

                            return null;
                        }
                    }
                }
            }

            // Reached when the remaining members are all fields or properties of mixed kinds; null
            // is returned without logging.
            return null;
        }

        #endregion

        #region private helper methods

        /// <summary>
        /// Adds every member of every entry to methods and returns true only if all are IMethod. It
        /// returns false at the first member that is not, leaving methods partly filled. Entries
        /// with a null value are skipped, and a lookup with no entries returns true.
        /// </summary>
        private static bool SeprateMethods(MemberLookupDictionary lookup, MethodCollection methods)
        {
            IDictionaryEnumerator enumerator = lookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    ArrayList members = (ArrayList)enumerator.Value;

                    for (int i = members.Count, j = 0; j < i; j++)
                    {
                        IMethod method = members[j] as IMethod;
                        if (method != null)
                        {
                            methods.Add(method);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same scheme as SeprateMethods, for IProperty: true only if every member in every entry
        /// is a property.
        /// </summary>
        private static bool SeprateProperties(MemberLookupDictionary lookup, PropertyCollection properties)
        {
            IDictionaryEnumerator enumerator = lookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    ArrayList members = (ArrayList)enumerator.Value;

                    for (int i = members.Count, j = 0; j < i; j++)
                    {
                        IProperty property = members[j] as IProperty;
                        if (property != null)
                        {
                            properties.Add(property);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same scheme as SeprateMethods, for IIndexer; the first member that is not an indexer
        /// ends the scan with false.
        /// </summary>
        private static bool SeprateIndexers(MemberLookupDictionary lookup, IndexerCollection indexes)
        {
            IDictionaryEnumerator enumerator = lookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    ArrayList members = (ArrayList)enumerator.Value;

                    for (int i = members.Count, j = 0; j < i; j++)
                    {
                        IIndexer indexer = members[j] as IIndexer;
                        if (indexer != null)
                        {
                            indexes.Add(indexer);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same scheme as SeprateMethods, for IField; true only when every entry holds nothing but
        /// fields.
        /// </summary>
        private static bool SeprateFields(MemberLookupDictionary lookup, FieldCollection fields)
        {
            IDictionaryEnumerator enumerator = lookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    ArrayList members = (ArrayList)enumerator.Value;

                    for (int i = members.Count, j = 0; j < i; j++)
                    {
                        IField fieldResult = members[j] as IField;
                        if (fieldResult != null)
                        {
                            fields.Add(fieldResult);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same scheme as SeprateMethods, for IEvent.
        /// </summary>
        private static bool SeprateEvents(MemberLookupDictionary lookup, EventCollection events)
        {
            IDictionaryEnumerator enumerator = lookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    ArrayList members = (ArrayList)enumerator.Value;

                    for (int i = members.Count, j = 0; j < i; j++)
                    {
                        IEvent eventResult = members[j] as IEvent;
                        if (eventResult != null)
                        {
                            events.Add(eventResult);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same scheme as SeprateMethods, for IConstant.
        /// </summary>
        private static bool SeprateConstants(MemberLookupDictionary lookup, ConstantCollection constants)
        {
            IDictionaryEnumerator enumerator = lookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    ArrayList members = (ArrayList)enumerator.Value;

                    for (int i = members.Count, j = 0; j < i; j++)
                    {
                        IConstant constantResult = members[j] as IConstant;
                        if (constantResult != null)
                        {
                            constants.Add(constantResult);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same scheme as SeprateMethods, for IOperator; it is the last kind LookupMember tries
        /// before the ambiguity check.
        /// </summary>
        private static bool SeprateOperators(MemberLookupDictionary lookup, OperatorCollection operators)
        {
            IDictionaryEnumerator enumerator = lookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    ArrayList members = (ArrayList)enumerator.Value;

                    for (int i = members.Count, j = 0; j < i; j++)
                    {
                        IOperator operatorResult = members[j] as IOperator;
                        if (operatorResult != null)
                        {
                            operators.Add(operatorResult);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Scans entries in dictionary order and outputs the first IEnumMember found; the out value
        /// is null and the result false when no entry holds one.
        /// </summary>
        private static bool IsEnumMember(MemberLookupDictionary lookup, out IEnumMember enumMemberResult)
        {
            IDictionaryEnumerator enumerator = lookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    foreach (object member in (ArrayList) enumerator.Value)
                    {
                        IEnumMember enumMember = member as IEnumMember;
                        if (enumMember != null)
                        {
                            enumMemberResult = enumMember;
                            return true;
                        }
                    }
                }
            }

            enumMemberResult = null;
            return false;
        }

        /// <summary>
        /// Removes entries of base types that a derived match hides. For the first IMember element
        /// found, it collects the base classes of that member's declaring type. For constants,
        /// fields, properties, events, nested types and enum members it drops whole base entries.
        /// For methods it first strips non-method members from base entries, and only if none were
        /// stripped does it remove base methods with the same signature. The method returns right
        /// after handling that first IMember.
        /// </summary>
        private static void ShrinkMemberLookupResult(MemberLookupDictionary lookup, bool ignoreCase)
        {
            IDictionaryEnumerator enumerator = lookup.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Value != null)
                {
                    ArrayList membersArray = (ArrayList)enumerator.Value;

                    IEnumerator elementEnumerator = membersArray.GetEnumerator();
                    while (elementEnumerator.MoveNext())
                    {
                        object element = elementEnumerator.Current;
                        if (element != null)
                        {
                            // A fresh collection for each element, so base lists from different
                            // elements are never merged.
                            ClassBaseCollection baseGroup = new ClassBaseCollection();

                            IMember member = element as IMember;
                            if (member != null)
                            {
                                CollectBaseClasses(member.Parent as IClassBase, baseGroup, ignoreCase);

                                if (member is IConstant || member is IField || member is IProperty || member is IEvent || member is IType ||
                                    member is IEnumMember)
                                {
                                    removeBaseMembers(lookup, baseGroup, ignoreCase);
                                }
                                else if (member is IMethod)
                                {
                                    if (!removeExplicitBaseMembers(lookup, baseGroup, ignoreCase))
                                    {
                                        removeTwinBaseMembers(member as IMethod, lookup, baseGroup, ignoreCase);
                                    }
                                }

                                return;
                            }

                            // An element that is an IType but not an IMember uses the bases of the
                            // type's parent. When entries are removed, the element enumerator is
                            // recreated over the same list.
                            IType itemType = element as IType;
                            if (itemType != null)
                            {
                                CollectBaseClasses(itemType.Parent as IClassBase, baseGroup, ignoreCase);

                                if (removeBaseMembers(lookup, baseGroup, ignoreCase))
                                {
                                    elementEnumerator = membersArray.GetEnumerator();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the whole lookup entry of each listed base type that has one and reports whether
        /// any entry was removed.
        /// </summary>
        private static bool removeBaseMembers(MemberLookupDictionary lookup, ClassBaseCollection baseTypes, bool ignoreCase)
        {
            bool removed = false;
            if(baseTypes != null && baseTypes.Count > 0)
            {
                for(int i = baseTypes.Count, j = 0; j < i; j++)
                {
                    IClassBase baseType = baseTypes[j];

                    //Remove base member if child members
                    //already exist in lookup result
                    if (lookup.Contains(baseType))
                    {
                        lookup.Remove(baseType);

                        removed = true;
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// For each base type that has an entry, removes its non-method members in place and keeps
        /// its methods. The enumerator is recreated after each removal because an ArrayList
        /// enumerator throws once its list changes. Returns true if anything was removed.
        /// </summary>
        private static bool removeExplicitBaseMembers(MemberLookupDictionary lookup, ClassBaseCollection baseTypes, bool ignoreCase)
        {
            bool removed = false;
            if(baseTypes != null && baseTypes.Count > 0)
            {
                for(int i = baseTypes.Count, j = 0; j < i; j++)
                {
                    IClassBase baseType = baseTypes[j];

                    if (lookup.Contains(baseType))
                    {
                        // The entry itself is edited, so the stripped members disappear from the
                        // shared lookup as well.
                        ArrayList membersArray = lookup[baseType] as ArrayList;

                        IEnumerator elementEnumerator = membersArray.GetEnumerator();
                        while (elementEnumerator.MoveNext())
                        {
                            if (elementEnumerator.Current != null)
                            {
                                if (!(elementEnumerator.Current is IMethod))
                                {
                                    membersArray.Remove(elementEnumerator.Current);

                                    removed = true;

                                    elementEnumerator = membersArray.GetEnumerator();
                                }
                            }
                        }
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// For each base type that has an entry, removes the methods for which
        /// member.CompareSignature returns true, so a base method with the derived method's
        /// signature is hidden. Methods with other signatures remain as overloads, and the
        /// enumerator is restarted after each removal for the same reason as above.
        /// </summary>
        private static bool removeTwinBaseMembers(IMethod member, MemberLookupDictionary lookup, ClassBaseCollection baseTypes, bool ignoreCase)
        {
            bool removed = false;
            if(baseTypes != null && baseTypes.Count > 0)
            {
                for(int i = baseTypes.Count, j = 0; j < i; j++)
                {
                    IClassBase baseType = baseTypes[j];

                    //Remove base member if child members
                    //already exist in lookup result
                    if (lookup.Contains(baseType))
                    {
                        ArrayList membersArray = lookup[baseType] as ArrayList;

                        IEnumerator elementEnumerator = membersArray.GetEnumerator();
                        while (elementEnumerator.MoveNext())
                        {
                            if (elementEnumerator.Current != null)
                            {
                                if (elementEnumerator.Current is IMethod)
                                {
                                    IMethod baseMethod = elementEnumerator.Current as IMethod;
                                    if (member.CompareSignature(baseMethod))
                                    {
                                        membersArray.Remove(baseMethod);

                                        removed = true;

                                        elementEnumerator = membersArray.GetEnumerator();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// Appends the base types of classBase to results, depth first, recursing through class and
        /// interface bases. A type parameter adds System.Object, an enum adds System.Enum and a
        /// delegate adds System.Delegate, none of them recursing further. Example: class B : A with
        /// A declaring no base gives [A, System.Object], and System.Object is added to A's
        /// BaseClasses in the model. A type reached by two paths is listed twice; GetUniqueMembers'
        /// Contains check keeps it from contributing twice.
        /// </summary>
        internal static void CollectBaseClasses(IClassBase classBase, ClassBaseCollection results, bool ignoreCase)
        {
            if(classBase == null)
            {
                return;
            }

            IClassInterface classInterface = classBase as IClassInterface;
            if (classInterface != null)
            {
                // Only classes get the implicit System.Object base; interfaces and other kinds
                // keep an empty list.
                if (classInterface.ClassType == ClassType.Class)
                {
                    if (classInterface.BaseClasses != null)
                    {
                        if (classInterface.BaseClasses.Count == 0)
                        {
                            IParserService supportEx =
                                ServiceManager.Services.GetService(typeof (IParserService)) as
                                IParserService;
                            // This mutates the model's BaseClasses, so later calls find the list
                            // non-empty and do not add the base again.
                            classInterface.BaseClasses.Add(supportEx.GetSystemClass("System.Object", ignoreCase));
                        }
                    }
                }

                foreach (IClassInterface baseClass in classInterface.BaseClasses)
                {
                    // The check skips a type that lists itself as a base, which would otherwise
                    // recurse without end.
                    if (baseClass != classBase)
                    {
                        results.Add(baseClass);
                        CollectBaseClasses(baseClass, results, ignoreCase);
                    }
                }
            }
            else if (classBase is ITypeParameter)
            {
                IParserService supportEx =
                    ServiceManager.Services.GetService(typeof (IParserService)) as
                    IParserService;
                results.Add(supportEx.GetSystemClass("System.Object", ignoreCase));
            }
            else if (classBase is IEnum)
            {
                IParserService supportEx =
                    ServiceManager.Services.GetService(typeof (IParserService)) as
                    IParserService;
                results.Add(supportEx.GetSystemClass("System.Enum", ignoreCase));
            }
            else if (classBase is IDelegate)
            {
                IParserService supportEx =
                    ServiceManager.Services.GetService(typeof (IParserService)) as
                    IParserService;
                results.Add(supportEx.GetSystemClass("System.Delegate", ignoreCase));
            }
        }

        /// <summary>
        /// Collects matches for expectedType and all its bases into lookup. The type itself is
        /// scanned first with a null erasureType, then each collected base with itself as
        /// erasureType, so derived matches enter lookup before base matches.
        /// </summary>
        private static void GetAllMembers(
            IType expectedType,
            string name,
            MemberLookupDictionary lookup,
            IProject proj,
            bool excludeExtendType,
            bool ignoreCase,
            bool createTypeParamter)
        {
            GetAllMembers(
                null,
                expectedType,
                name,
                lookup,
                proj,
                excludeExtendType,
                ignoreCase,
                createTypeParamter);

            ClassBaseCollection subClasses = new ClassBaseCollection();
            CollectBaseClasses(expectedType as IClassBase, subClasses, ignoreCase);
            // subClasses is always a new instance here, so the null check never fails; the loop
            // runs once for each collected base, duplicates included.
            if (subClasses != null)
            {
                for (int i = subClasses.Count, j = 0; j < i; j++)
                {
                    // Calls the eight-argument overload, passing each base type itself as the
                    // erasureType.
                    GetAllMembers(
                        subClasses[j],
                        subClasses[j],
                        name,
                        lookup,
                        proj,
                        excludeExtendType,
                        ignoreCase,
                        createTypeParamter);
                }
            }
        }

        /// <summary>
        /// Finds among classObj's base classes, after refreshing them through the parser service,
        /// the first whose Name equals classObj's DisplayName. The hash code of the name must equal
        /// that of the display name before the full comparison runs. Returns null when the display
        /// name is null or nothing matches.
        /// </summary>
        private static IClassInterface ConvertToNonGeneric(IClassInterface classObj, bool ignoreCase)
        {
            string classObjName = classObj.DisplayName;
            if (classObjName != null)
            {
                int classObjNameHashCode = classObjName.GetHashCode();

                IParserService supportEx =
                    ServiceManager.Services.GetService(typeof (IParserService)) as
                    IParserService;
                // Refreshing first makes BaseClasses reflect every partial declaration of classObj
                // before it is searched.
                supportEx.UpdateBaseClasses(classObj, ignoreCase);

                ClassCollection baseClassCollection = classObj.BaseClasses;
                if (baseClassCollection != null)
                {
                    for (int i = baseClassCollection.Count, j = 0; j < i; j++)
                    {
                        IClassInterface baseClass = baseClassCollection[j];

                        string baseClassName = baseClass.Name;
                        if (baseClassName != null)
                        {
                            if (baseClassName.GetHashCode() == classObjNameHashCode)
                            {
                                if (String.Compare(baseClassName, classObjName, ignoreCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    return baseClass;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Dispatches on the kind of expectedType. Classes and interfaces, enums and delegates each
        /// have their own scanner; any other type contributes nothing.
        /// </summary>
        private static void GetAllMembers(
            IType erasureType,
            IType expectedType,
            string name,
            MemberLookupDictionary lookup,
            IProject localProject,
            bool excludeExtendType,
            bool ignoreCase,
            bool createTypeParamter)
        {
            IClassInterface classInterface = expectedType as IClassInterface;
            if (classInterface != null)
            {
                GetUniqueMembers(erasureType, classInterface, name, lookup, localProject, excludeExtendType, ignoreCase, createTypeParamter);
            }
            else
            {
                IEnum enumClass = expectedType as IEnum;
                if (enumClass != null)
                {
                    GetUniqueMembers(erasureType, enumClass, name, lookup, ignoreCase);
                }
                else
                {
                    IDelegate delegateObj = expectedType as IDelegate;
                    if (delegateObj != null)
                    {
                        GetUniqueMembers(erasureType, delegateObj, name, lookup, ignoreCase);
                    }
                }
            }
        }

        /// <summary>
        /// Adds to lookup one entry for baseClass holding every member whose name matches, or
        /// nothing when none does. It returns at once if baseClass already has an entry or the name
        /// is null, so repeated bases are scanned once. With createTypeParameter set, only methods
        /// are scanned. Every candidate must also pass ExpressionTypeFinder.IsMemberCanbeRegardedAs
        /// for erasureType.
        /// </summary>
        private static void GetUniqueMembers(
            IType erasureType, 
            IClassInterface baseClass, 
            string name, 
            MemberLookupDictionary lookup, 
            IProject localProject, 
            bool excludeExtendType, 
            bool ignoreCase, 
            bool createTypeParameter)
        {
            if (lookup.Contains(baseClass) || name == null)
            {
                return;
            }

            ArrayList members = new ArrayList();
            // The hash comes from the same comparer family as the comparison below, so names that
            // compare equal have equal hashes; the hash test is a cheap filter before the string
            // comparison.
            StringComparer nameComparer = ignoreCase ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            int nameHashCode = nameComparer.GetHashCode(name);

            if (!createTypeParameter)
            {
                #region constant

                // Constants are not filtered by excludeExtendType.
                foreach (IConstant constant in baseClass.Constants)
                {
                    if (constant.Name != null && nameComparer.GetHashCode(constant.Name) == nameHashCode)
                    {
                        if (String.Compare(constant.Name, name, 
                            ignoreCase 
                            ? StringComparison.Ordinal 
                            : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (ExpressionTypeFinder.IsMemberCanbeRegardedAs(erasureType, constant))
                            {
                                members.Add(constant);
                            }
                        }
                    }
                }

                #endregion

                #region field

                foreach (IField field in baseClass.Fields)
                {
                    // With excludeExtendType set only static fields, methods and properties are
                    // kept; constants, operators, events and indexers are not filtered this way.
                    if (excludeExtendType)
                    {
                        if (!field.IsStatic)
                        {
                            continue;
                        }
                    }

                    if (field.Name != null && nameComparer.GetHashCode(field.Name) == nameHashCode)
                    {
                        if (String.Compare(field.Name, name, 
                            ignoreCase 
                            ? StringComparison.Ordinal 
                            : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (ExpressionTypeFinder.IsMemberCanbeRegardedAs(erasureType, field))
                            {
                                members.Add(field);
                            }
                        }
                    }
                }

                #endregion
            }

            #region method

            foreach (IMethod method in baseClass.Methods)
            {
                if (excludeExtendType)
                {
                    if (!method.IsStatic)
                    {
                        continue;
                    }
                }

                // Method names come from GetMethodName with the local project, which may be null
                // for system types, instead of a Name property.
                string methodName = method.GetMethodName(localProject);
                if (methodName != null && nameComparer.GetHashCode(methodName) == nameHashCode)
                {
                    if(String.Compare(methodName, name,
                                      ignoreCase
                                          ? StringComparison.Ordinal
                                          : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (ExpressionTypeFinder.IsMemberCanbeRegardedAs(erasureType, method))
                        {
                            members.Add(method);
                        }
                    }
                }
            }

            #endregion

            // Properties, operators, events and indexers are skipped together with constants and
            // fields when createTypeParameter is set.
            if (!createTypeParameter)
            {
                #region property

                foreach (IProperty property in baseClass.Properties)
                {
                    if (excludeExtendType)
                    {
                        if (!property.IsStatic)
                        {
                            continue;
                        }
                    }

                    if (property.Name != null && nameComparer.GetHashCode(property.Name) == nameHashCode)
                    {
                        if (String.Compare(property.Name, name, ignoreCase
                            ? StringComparison.Ordinal
                            : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (ExpressionTypeFinder.IsMemberCanbeRegardedAs(erasureType, property))
                            {
                                members.Add(property);
                            }
                        }
                    }
                }

                #endregion

                #region operator

                foreach (IOperator operatorObj in baseClass.Operators)
                {
                    if (operatorObj.Name != null && nameComparer.GetHashCode(operatorObj.Name) == nameHashCode)
                    {
                        if (String.Compare(operatorObj.Name, name,
                            ignoreCase
                            ? StringComparison.Ordinal
                            : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (ExpressionTypeFinder.IsMemberCanbeRegardedAs(erasureType, operatorObj))
                            {
                                members.Add(operatorObj);
                            }
                        }
                    }
                }

                #endregion

                #region event

                foreach (IEvent eventObj in baseClass.Events)
                {
                    if (eventObj.Name != null && nameComparer.GetHashCode(eventObj.Name) == nameHashCode)
                    {
                        if (String.Compare(eventObj.Name, name,
                            ignoreCase
                            ? StringComparison.Ordinal
                            : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (ExpressionTypeFinder.IsMemberCanbeRegardedAs(erasureType, eventObj))
                            {
                                members.Add(eventObj);
                            }
                        }
                    }
                }

                #endregion

                #region index

                // Indexers are matched by Equals on the name, without the hash filter, and their
                // Name must be non-null or this call throws.
                foreach (IIndexer indexer in baseClass.Indexers)
                {
                    if (indexer.Name.Equals(name))
                    {
                        if (ExpressionTypeFinder.IsMemberCanbeRegardedAs(erasureType, indexer))
                        {
                            members.Add(indexer);
                        }
                    }
                }

                #endregion
            }

            // Only types with at least one match get an entry, so the lookup count equals the
            // number of declaring types that matched.
            if (members.Count > 0)
            {
                lookup.Add(baseClass, members);
            }
        }

        /// <summary>
        /// Adds an entry for the enum holding every enum member whose name matches. Unlike the
        /// class scanner it does not check for an existing entry, and erasureType takes no part in
        /// the match.
        /// </summary>
        private static void GetUniqueMembers(
            IType erasureType,
            IEnum baseEnum,
            string name,
            MemberLookupDictionary lookup,
            bool ignoreCase)
        {
            ArrayList members = new ArrayList();

            EnumMemberCollection enumMembers = baseEnum.Members;
            for (int i = enumMembers.Count, j = 0; j < i; j++)
            {
                IEnumMember enumMember = enumMembers[j];

                if (String.Compare(enumMember.Name, name, ignoreCase
                                                               ? StringComparison.Ordinal
                                                               : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    members.Add(enumMember);
                }
            }

            if (members.Count > 0)
            {
                lookup.Add(baseEnum, members);
            }
        }

        /// <summary>
        /// A delegate contributes only its invoke method, and only when that method's name matches;
        /// the delegate then gets an entry holding that single method.
        /// </summary>
        private static void GetUniqueMembers(
            IType erasureType,
            IDelegate baseDelegate,
            string name,
            MemberLookupDictionary lookup,
            bool ignoreCase)
        {
            ArrayList members = new ArrayList();

            if (String.Compare(baseDelegate.InvokeMethod.Name, name, ignoreCase
                                                                         ? StringComparison.Ordinal
                                                                         : StringComparison.OrdinalIgnoreCase) == 0)
            {
                members.Add(baseDelegate.InvokeMethod);
            }

            if (members.Count > 0)
            {
                lookup.Add(baseDelegate, members);
            }
        }

        #endregion
    }
}
