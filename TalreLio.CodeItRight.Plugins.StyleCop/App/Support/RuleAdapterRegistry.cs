/*
 * Resolves converters that turn violation adapters into rules, looked up by the source and target
 * types given as generic arguments. Two dictionaries are filled in the constructor and not changed
 * elsewhere in the class. They map a type pair, or a type pair plus a name, to a factory delegate
 * that takes the untyped source object and builds the converter. ResolveRule builds the key from
 * typeof(TSource) and typeof(TTarget), not from the runtime type of source, then invokes the
 * matching factory and casts its result to IConverter<TSource, TTarget>. An unregistered key makes
 * the dictionary indexer throw KeyNotFoundException, and a source of the wrong runtime type fails
 * inside the factory's own cast.
 */
#pragma warning disable CS1591

namespace App.Support
{
    using System;
    using System.Collections.Generic;

    using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;
    using TalreLio.CodeItRight.Sdk.Core.Collections;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeObjectModel.Reflection;

    /// <summary>Maps source and target type pairs to the converters that adapt violations to rules.</summary>
    internal sealed class RuleAdapterRegistry : DispatcherBase
    {
        /// <summary>
        /// Unnamed factories keyed by source type and target type. Each factory receives the object
        /// passed to ResolveRule as source, which need not be an instance of the key's source type,
        /// as the two collection mapper entries show.
        /// </summary>
        private readonly Dictionary<TypePairKey<Type, Type>, Func<object, object>> adapters;

        /// <summary>
        /// Factories that also need a name, all for IMember sources targeting IRule. The name is
        /// the simple name of a member interface, so ResolveRule&lt;IMember, IRule&gt;("IField",
        /// adapter) reaches CreateMemberFieldRule and returns a FieldRuleFactory built from
        /// adapter.
        /// </summary>
        private readonly Dictionary<TypePairNameKey<Type, Type, string>, Func<object, object>> namedAdapters;

        public RuleAdapterRegistry() {
            // The collection initializer adds entries one by one, so two entries that TypePairKey
            // treats as equal would make Add throw ArgumentException when the registry is
            // constructed.
            this.adapters = new Dictionary<TypePairKey<Type, Type>, Func<object, object>> {
                { new TypePairKey<Type, Type>(typeof(IEnumerable<ViolationEventArgsAdapter>), typeof(RulesCollection)), this.CreateEnumerableMapper },
                { new TypePairKey<Type, Type>(typeof(List<ViolationEventArgsAdapter>), typeof(RulesCollection)), this.CreateListMapper },
                { new TypePairKey<Type, Type>(typeof(INamespaceDeclaration), typeof(IRule)), CreateNamespaceDeclarationRule },
                { new TypePairKey<Type, Type>(typeof(IEnum), typeof(IRule)), CreateEnumRule },
                { new TypePairKey<Type, Type>(typeof(IDelegate), typeof(IRule)), CreateDelegateRule },
                { new TypePairKey<Type, Type>(typeof(IClassInterface), typeof(IRule)), CreateTargetRuleSelector },
                { new TypePairKey<Type, Type>(typeof(IConstant), typeof(IRule)), CreateConstantRule },
                { new TypePairKey<Type, Type>(typeof(IEvent), typeof(IRule)), CreateEventRule },
                { new TypePairKey<Type, Type>(typeof(IField), typeof(IRule)), CreateFieldRule },
                { new TypePairKey<Type, Type>(typeof(IMethod), typeof(IRule)), CreateMethodRule },
                { new TypePairKey<Type, Type>(typeof(IPropertyBase), typeof(IRule)), CreatePropertyRule },
                { new TypePairKey<Type, Type>(typeof(IStatement), typeof(IRule)), CreateStatementRule },
                { new TypePairKey<Type, Type>(typeof(IExpression), typeof(IRule)), CreateExpressionRule },
                { new TypePairKey<Type, Type>(typeof(IParameter), typeof(IRule)), CreateParameterRule },
                { new TypePairKey<Type, Type>(typeof(IVariable), typeof(IRule)), CreateVariableRule },
                { new TypePairKey<Type, Type>(typeof(ILocalConstant), typeof(IRule)), CreateLocalConstantRule },
                { new TypePairKey<Type, Type>(typeof(IComment), typeof(IRule)), CreateCommentRule },
                { new TypePairKey<Type, Type>(typeof(IRegion), typeof(IRule)), CreateRegionRule },
                { new TypePairKey<Type, Type>(typeof(IProjectFile), typeof(IRule)), CreateProjectFileRule }
            };

            // The name lets the single source type IMember select among several converters, which
            // the unnamed table could hold only once for the IMember and IRule pair.
            this.namedAdapters = new Dictionary<TypePairNameKey<Type, Type, string>, Func<object, object>> {
                { new TypePairNameKey<Type, Type, string>(typeof(IMember), typeof(IRule), typeof(IConstant).Name), CreateMemberConstantRule },
                { new TypePairNameKey<Type, Type, string>(typeof(IMember), typeof(IRule), typeof(IEvent).Name), CreateMemberEventRule },
                { new TypePairNameKey<Type, Type, string>(typeof(IMember), typeof(IRule), typeof(IField).Name), CreateMemberFieldRule },
                { new TypePairNameKey<Type, Type, string>(typeof(IMember), typeof(IRule), typeof(IMethod).Name), CreateMemberMethodRule },
                { new TypePairNameKey<Type, Type, string>(typeof(IMember), typeof(IRule), typeof(IPropertyBase).Name), CreateMemberPropertyRule }
            };
        }

        /// <summary>Creates the converter registered for the given source and target types.</summary>
        /// <param name="source">The object the converter is built from.</param>
        public IConverter<TSource, TTarget> ResolveRule<TSource, TTarget>(object source) =>
            (IConverter<TSource, TTarget>)this.adapters[
                new TypePairKey<Type, Type>(typeof(TSource), typeof(TTarget))](source);

        /// <summary>Creates the converter registered for the given source and target types and name.</summary>
        /// <param name="name">The name that selects the converter.</param>
        /// <param name="source">The object the converter is built from.</param>
        public IConverter<TSource, TTarget> ResolveRule<TSource, TTarget>(string name, object source) =>
            (IConverter<TSource, TTarget>)this.namedAdapters[
                new TypePairNameKey<Type, Type, string>(typeof(TSource), typeof(TTarget), name)](source);

        /// <summary>
        /// Casts to IProjectFile rather than to the enumerable key type, so callers resolving
        /// IEnumerable&lt;ViolationEventArgsAdapter&gt; to RulesCollection must pass a project file
        /// as source. Passing this hands the new mapper the same registry instance.
        /// </summary>
        private object CreateEnumerableMapper(object x) =>
            new ViolationRuleMapper((IProjectFile)x, this);

        /// <summary>
        /// Builds the same mapper as CreateEnumerableMapper, so the List and IEnumerable keys
        /// resolve to converters of the same type from the same source.
        /// </summary>
        private object CreateListMapper(object x) =>
            new ViolationRuleMapper((IProjectFile)x, this);

        /// <summary>
        /// This and each later factory casts its source to ViolationEventArgsAdapter, so any other
        /// object throws InvalidCastException at the moment ResolveRule is called.
        /// </summary>
        private static object CreateNamespaceDeclarationRule(object x) =>
            new NamespaceDeclarationRule((ViolationEventArgsAdapter)x);

        private static object CreateEnumRule(object x) =>
            new EnumRule((ViolationEventArgsAdapter)x);

        private static object CreateDelegateRule(object x) =>
            new DelegateRuleFactory((ViolationEventArgsAdapter)x);

        private static object CreateTargetRuleSelector(object x) =>
            new TargetRuleSelector((ViolationEventArgsAdapter)x);

        private static object CreateConstantRule(object x) =>
            new ConstantRuleFactory((ViolationEventArgsAdapter)x);

        private static object CreateEventRule(object x) =>
            new EventRuleFactory((ViolationEventArgsAdapter)x);

        private static object CreateFieldRule(object x) =>
            new FieldRuleFactory((ViolationEventArgsAdapter)x);

        private static object CreateMethodRule(object x) =>
            new MethodRuleFactory((ViolationEventArgsAdapter)x);

        private static object CreatePropertyRule(object x) =>
            new PropertyRuleFactory((ViolationEventArgsAdapter)x);

        private static object CreateStatementRule(object x) =>
            new StatementRule((ViolationEventArgsAdapter)x);

        private static object CreateExpressionRule(object x) =>
            new ExpressionRule((ViolationEventArgsAdapter)x);

        private static object CreateParameterRule(object x) =>
            new ParameterRule((ViolationEventArgsAdapter)x);

        private static object CreateVariableRule(object x) =>
            new VariableRule((ViolationEventArgsAdapter)x);

        private static object CreateLocalConstantRule(object x) =>
            new LocalConstantRule((ViolationEventArgsAdapter)x);

        private static object CreateCommentRule(object x) =>
            new CommentRule((ViolationEventArgsAdapter)x);

        private static object CreateRegionRule(object x) =>
            new RegionRule((ViolationEventArgsAdapter)x);

        private static object CreateProjectFileRule(object x) =>
            new ProjectFileRule((ViolationEventArgsAdapter)x);

        /// <summary>
        /// The IMember factories construct the same types as the IConstant, IEvent, IField, IMethod
        /// and IPropertyBase entries, so a named and an unnamed lookup for the same member kind
        /// yield converters of the same type.
        /// </summary>
        private static object CreateMemberConstantRule(object x) =>
            new ConstantRuleFactory((ViolationEventArgsAdapter)x);

        private static object CreateMemberEventRule(object x) =>
            new EventRuleFactory((ViolationEventArgsAdapter)x);

        private static object CreateMemberFieldRule(object x) =>
            new FieldRuleFactory((ViolationEventArgsAdapter)x);

        private static object CreateMemberMethodRule(object x) =>
            new MethodRuleFactory((ViolationEventArgsAdapter)x);

        /// <summary>
        /// Like every factory here, this builds a new object on each call, so converters are not
        /// cached or shared between resolutions.
        /// </summary>
        private static object CreateMemberPropertyRule(object x) =>
            new PropertyRuleFactory((ViolationEventArgsAdapter)x);
    }
}
