/*
 * Gives layout correction classes a common base whose CanCorrect flag is a settable field and
 * whose SkipOnCheckAll is fixed at false.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public abstract class LayoutRulesCorrectBase : CorrectBase
    {
        #region Fields

        /// <summary>
        /// Defaults to false, so CanCorrect reports false until a caller sets it.
        /// </summary>
        private bool _canCorrect;

        #endregion

        #region Constructors and Destructors

        protected LayoutRulesCorrectBase(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override bool CanCorrect
        {
            get
            {
                return this._canCorrect;
            }

            set
            {
                this._canCorrect = value;
            }
        }

        public override bool SkipOnCheckAll
        {
            get
            {
                // Constant false here; a derived class would have to override it again to change
                // it.
                return false;
            }
        }

        #endregion
    }
}
