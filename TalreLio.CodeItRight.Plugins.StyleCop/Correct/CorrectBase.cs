/*
 * Defines the abstract contract for a correction tied to a violation rule: subclasses supply
 * option labels, a description and flags, and apply a chosen option through Correct.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct
{
    using System;

  using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    [Serializable]
    public abstract class CorrectBase
    {
      protected CorrectBase(ViolationRule parentRule)
      {
        this.ParentRule = parentRule;
      }

        protected ViolationRule ParentRule { get; private set; }

        public abstract string[] AutoCorrectionOptions { get; }

        public abstract string CorrectDescription { get; }

        public abstract bool CanCorrect { get;  set;}

        public abstract bool SkipOnCheckAll { get; }

        /// <summary>
        /// The index is meant to select an entry of AutoCorrectionOptions; what the result means is
        /// left to each subclass.
        /// </summary>
        public abstract bool Correct(int correctionOptionIndex);
    }
}
