/*
 * Turns a class-like code-model element into a rule. The element is wrapped in the type-info
 * object for its kind and passed to RuleFactory.CreateRule with the matching RuleTargets flag and
 * the violation data given at construction.
 */
using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;

namespace App.Support
{
    internal sealed class TargetRuleSelector : IConverter<IClassInterface, IRule>
    {
        /// <summary>
        /// Keeps the adapter so that every rule this selector builds reports against the same
        /// violation.
        /// </summary>
        public TargetRuleSelector(ViolationEventArgsAdapter violationEventArgs)
        {
            ViolationEventArgs = violationEventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs { get; private set; }

        /// <summary>
        /// Kinds are tested in the order class, interface, struct, module, and the first match
        /// wins. An element of none of these kinds leaves typeInfo null, and the method then
        /// returns null rather than throwing.
        /// </summary>
        public IRule Convert(IClassInterface classInterface)
        {
            ITypeInfo typeInfo = null;
            RuleTargets targets = default(RuleTargets);

            if (classInterface is IClass)
            {
                typeInfo = new ClassInfo(classInterface as IClass);
                targets = RuleTargets.Class;
            }
            else if (classInterface is IInterface)
            {
                typeInfo = new InterfaceInfo(classInterface as IInterface);
                targets = RuleTargets.Interface;
            }
            else if (classInterface is IStruct)
            {
                typeInfo = new StructInfo(classInterface as IStruct);
                targets = RuleTargets.Struct;
            }
            else if (classInterface is IModule)
            {
                typeInfo = new ModuleInfo(classInterface as IModule);
                targets = RuleTargets.Module;
            }

            if (typeInfo != null)
            {
                return RuleFactory.CreateRule(ViolationEventArgs, typeInfo, targets);
            }

            return null;
        }
    }
}
