/*
 * Converts code-model elements that StyleCop flagged into ViolationRule instances. Each converter
 * class is built around one ViolationEventArgsAdapter that describes a single violation. Its
 * Convert method turns the element into the matching element-info form through extension methods.
 * It then passes that info to RuleFactory.CreateRule, together with a RuleTargets value naming the
 * element kind. RuleFactory is the one place that copies the violation's data into a new rule, so
 * the converters differ only in the info conversion and target they pick.
 */
using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;
using TalreLio.CodeItRight.Plugins.StyleCop.Extensions.Reflection;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;

namespace App.Support
{
    /// <summary>
    ///     Creates a StyleCop violation rule for a constant or an enum member.
    /// </summary>
    internal sealed class ConstantRuleFactory : IConverter<IConstant, IRule>
    {
        public ConstantRuleFactory(
            ViolationEventArgsAdapter violationEventArgs)
        {
            // The adapter is kept for the converter's lifetime, so this converter only produces
            // rules for the violation it was given. Each Convert call builds a fresh rule from the
            // same violation data.
            ViolationEventArgs = violationEventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs { get; private set; }

        public IRule Convert(IConstant element)
        {
            // Enum members arrive through the IConstant parameter, so they are split off first.
            // They get the enum-member info form and the EnumMemberDeclaration target instead of
            // being treated as a plain constant.
            if (element is IEnumMember)
            {
                IEnumMemberInfo enumMemberInfo = ((IEnumMember)
                    element).ToIEnumMemberInfo();
                return RuleFactory.CreateRule(ViolationEventArgs, enumMemberInfo,
                    RuleTargets.EnumMemberDeclaration);
            }

            // Any other constant falls through to the constant info form and the Constant target.
            IMemberInfo constantInfo = element.ToIConstantInfo();
            return RuleFactory.CreateRule(ViolationEventArgs, constantInfo,
                RuleTargets.Constant);
        }
    }

    /// <summary>
    ///     Creates a StyleCop violation rule for a delegate.
    /// </summary>
    internal sealed class DelegateRuleFactory : IConverter<IDelegate, IRule>
    {
        public DelegateRuleFactory(
            ViolationEventArgsAdapter violationEventArgs)
        {
            ViolationEventArgs = violationEventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs { get; private set; }

        public IRule Convert(IDelegate element)
        {
            // A delegate is converted as a type, to ITypeInfo, rather than as a member, and is
            // tagged with the Delegate target.
            ITypeInfo delegateInfo = element.ToITypeInfo();
            return RuleFactory.CreateRule(ViolationEventArgs, delegateInfo,
                RuleTargets.Delegate);
        }
    }

    /// <summary>
    ///     Creates a StyleCop violation rule for an event.
    /// </summary>
    internal sealed class EventRuleFactory : IConverter<IEvent, IRule>
    {
        public EventRuleFactory(
            ViolationEventArgsAdapter violationEventArgs)
        {
            ViolationEventArgs = violationEventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs { get; private set; }

        public IRule Convert(IEvent element)
        {
            IMemberInfo eventInfo = element.ToIEventInfo();
            return RuleFactory.CreateRule(ViolationEventArgs, eventInfo, RuleTargets.Event);
        }
    }

    /// <summary>
    ///     Creates a StyleCop violation rule for a field.
    /// </summary>
    internal sealed class FieldRuleFactory : IConverter<IField, IRule>
    {
        public FieldRuleFactory(
            ViolationEventArgsAdapter violationEventArgs)
        {
            ViolationEventArgs = violationEventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs { get; private set; }

        public IRule Convert(IField element)
        {
            IMemberInfo fieldInfo = element.ToIFieldInfo();
            return RuleFactory.CreateRule(ViolationEventArgs, fieldInfo, RuleTargets.Field);
        }
    }

    /// <summary>
    ///     Creates a StyleCop violation rule for a method.
    /// </summary>
    internal sealed class MethodRuleFactory : IConverter<IMethod, IRule>
    {
        public MethodRuleFactory(
            ViolationEventArgsAdapter violationEventArgs)
        {
            ViolationEventArgs = violationEventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs { get; private set; }

        public IRule Convert(IMethod element)
        {
            IMethodInfo methodInfo = element.ToIMethodInfo();
            return RuleFactory.CreateRule(ViolationEventArgs, methodInfo, RuleTargets.Method);
        }
    }

    /// <summary>
    ///     Creates a StyleCop violation rule for a property or an indexer.
    /// </summary>
    internal sealed class PropertyRuleFactory : IConverter<IPropertyBase, IRule>
    {
        public PropertyRuleFactory(
            ViolationEventArgsAdapter violationEventArgs)
        {
            ViolationEventArgs = violationEventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs { get; private set; }

        public IRule Convert(IPropertyBase element)
        {
            // Properties are tried before indexers, and each as-cast yields null when the element
            // is not of that kind. If an element were both kinds, the property branch would win.
            var property = element as IProperty;
            if (property != null)
            {
                IMemberInfo propertyInfo = property.ToIPropertyInfo();
                return RuleFactory.CreateRule(ViolationEventArgs, propertyInfo,
                    RuleTargets.Property);
            }

            var indexer = element as IIndexer;
            if (indexer != null)
            {
                IMemberInfo indexerInfo = indexer.ToIIndexerInfo();
                return RuleFactory.CreateRule(ViolationEventArgs, indexerInfo,
                    RuleTargets.Indexer);
            }

            // An IPropertyBase that is neither an IProperty nor an IIndexer yields null rather
            // than a rule, so callers of Convert must allow for a null result.
            return null;
        }
    }

    /// <summary>
    ///     Builds a <see cref="ViolationRule" /> from a StyleCop violation.
    /// </summary>
    internal static class RuleFactory
    {
        public static IRule CreateRule(ViolationEventArgsAdapter violationEventArgs,
                                       IElementInfo elementInfo,
                                       RuleTargets availableTargets)
        {
            // The adapter's Message becomes the rule's name, which ViolationRule also returns as
            // its Title. Its Description becomes the base of the violation text. The region and
            // project file are passed on so the rule can locate the displayed line.
            return new ViolationRule(violationEventArgs.RuleId,
                violationEventArgs.Category, violationEventArgs.Message,
                violationEventArgs.Description, elementInfo,
                violationEventArgs.Region, violationEventArgs.ProjectFile,
                availableTargets, violationEventArgs.IsWarning);
        }
    }
}
