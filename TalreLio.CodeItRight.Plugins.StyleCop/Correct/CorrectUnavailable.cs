namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct
{
    using System;
    using System.ComponentModel;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// An auto correct class which adds a TODO comment to highlight that no automatic correct options are available.
    /// </summary>
    [Serializable]
    public sealed class CorrectUnavailable : CorrectBase
    {
        /// <summary>
        /// A value indicating whether the violation can be corrected and the correct option is available.
        /// </summary>
        private bool _canCorrect;

        /// <summary>
        /// A value indicating whether the user must manually invoke the auto correction.
        /// </summary>
        private bool _skipOnCheckAll;

        /// <summary>
        /// Initializes a new instance of the <see cref="CorrectUnavailable"/> class.
        /// </summary>
        /// <param name="parentRule">
        /// The rule this violation belongs to.
        /// </param>
        public CorrectUnavailable(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        /// <summary>
        /// Gets the auto correction options.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // The single option means the only index a caller can pass is 0; Correct ignores
                // the index either way.
                return new[] { "Create TODO item" };
            }
        }

        /// <summary>
        /// Gets the description of the correction performed on correct.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                return "Create TODO item in TaskList.";
            }
        }

        /// <summary>
        /// Gets a value indicating whether to prevent this option when all violations are auto corrected.
        /// </summary>
        public override bool SkipOnCheckAll
        {
            get
            {
                // Starts false and is only ever written false, so this option always runs during a
                // check-all pass.
                return this._skipOnCheckAll;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the violation can be corrected and the correct option is available.
        /// </summary>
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

        /// <summary>
        /// Corrects the violation.
        /// </summary>
        /// <param name="correctionOptionIndex">
        /// The index to the auto correction option to apply.
        /// </param>
        /// <returns>
        /// True if the violation was corrected; otherwise false.
        /// </returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // Both stay null if ParentRule is null, which falls through to the failure path below.
            IProjectFileInfo projectFileInfo = null;

            IRegionInfo regionInfo = null;

            if (this.ParentRule != null)
            {
                this.ParentRule.ResolveElementLocation(out projectFileInfo, out regionInfo);

                if (projectFileInfo != null)
                {
                    string itemText = "TODO: Fix - " + this.ParentRule.Name;

                    // Not used afterwards; the comment text is itemText, anchored to the region's
                    // start line.
                    string comment = projectFileInfo.FullName;

                    if (regionInfo != null)
                    {
                        projectFileInfo.AddEndOfLineComment(itemText, regionInfo.StartLine);

                        return true;
                    }
                }
            }

            // Any path that could not place the comment lands here and switches the option off, so
            // it is not offered again for this violation.
            this._canCorrect = false;
            this._skipOnCheckAll = false;
            return false;
        }
    }
}
