using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using System;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.MaintainabilityRules {
    /// <summary>
    /// Styecop Maintainability Rules Correct base class.
    /// </summary>
    [Serializable]
    public abstract class MaintainabilityRulesCorrectBase : CorrectBase {
        /// <summary>
        /// False unless set, so a correction is offered only after a caller enables it.
        /// </summary>
        private bool _canCorrect = false;

        /// <summary>
        /// Constructor class
        /// </summary>
        /// <param name="parentRule">Original violation</param>
        protected MaintainabilityRulesCorrectBase(ViolationRule parentRule) : base(parentRule) {
        }

        /// <summary>
        /// Use to indicate if rule supports changes
        /// </summary>
        public override bool CanCorrect {
            get {
                return _canCorrect;
            }
            set {
                _canCorrect = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the rule is skipped when all rules are checked.
        /// </summary>
        public override bool SkipOnCheckAll {
            // Always false, so these rules are never skipped during a check of all rules.
            get {
                return false;
            }
        }
    }
}
