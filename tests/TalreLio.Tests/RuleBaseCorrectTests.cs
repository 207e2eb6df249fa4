using System;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Moq;
using Xunit;

namespace TalreLio.Tests
{
    // Before a rule corrects its element it checks it again: an element that no longer violates
    // the rule is left alone and the correction fails with CirCorrectException.
    public class RuleBaseCorrectTests
    {
        [Serializable]
        private sealed class SampleRule : TalreLioRuleBase
        {
            public bool Violates = true;
            public override string ID { get { return "CR0001"; } }
            public override RuleTargets AvailableTargets { get { return RuleTargets.VisualStudio; } }
            public override string[] AutoCorrectionOptions { get { return new[] { "Fix" }; } }
            public override bool Check(IElementInfo element) { return Violates; }
        }

        [Fact]
        public void CorrectThrowsWhenTheElementNoLongerViolates()
        {
            // The analysis runs with the host's project service registered.
            if (ServiceManager.Services.GetService(typeof(IProjectService)) == null)
            {
                ServiceManager.Services.AddService(new Mock<IProjectService>().As<IService>().Object);
            }
            var rule = new SampleRule { Scopes = RuleScopes.All };
            rule.Element = new VisualStudioInfo();

            // Still violating: the base only validates, the change is the derived rule's.
            Assert.False(rule.Correct(0));

            rule.Violates = false;
            Assert.Throws<CirCorrectException>(() => rule.Correct(0));
        }
    }
}
