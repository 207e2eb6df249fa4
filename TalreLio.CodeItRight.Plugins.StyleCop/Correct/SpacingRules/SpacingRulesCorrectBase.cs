/*
 * Serves as the base class for spacing-rule correctors. It provides a settable CanCorrect backed
 * by a field and a SkipOnCheckAll that always reports false. Its UpdateRegion helper recomputes
 * the end of a one-line region by walking the given text and counting line breaks, so the region
 * ends where the text actually ends.
 */
using System;
using System.Linq;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    [Serializable]
    public abstract class SpacingRulesCorrectBase
        : CorrectBase
    {
        /// <summary>
        /// A single space, shared by derived correctors for the text they insert or compare.
        /// </summary>
        protected const string SpaceSymbol = @" ";

        #region Correct - Constructors

        protected SpacingRulesCorrectBase(ViolationRule parentRule)
            : base(parentRule) { }

        #endregion

        #region Correct - Property

        /// <summary>
        /// Stays false until a caller sets it.
        /// </summary>
        private bool _canCorrect;

        public override bool CanCorrect
        {
            get { return _canCorrect; }
            set { _canCorrect = value; }
        }

        public override bool SkipOnCheckAll
        {
            get { return false; }
        }

        #endregion

        #region Correct Services

        /// <summary>
        /// Works only when the region starts and ends on the same line, StartColumn is less than
        /// EndColumn, and the line is long enough to reach StartColumn minus one. It resets
        /// EndColumn to StartColumn and then walks the characters up to the smaller of the line
        /// length and the old end. Each ordinary character advances EndColumn. Each "\r", "\n" or
        /// "\r\n" adds one to EndLine and resets EndColumn to 1. For "ab\r\ncd" with columns 1 to
        /// 7, the result is EndLine plus one and EndColumn 3.
        /// </summary>
        protected internal void UpdateRegion(string line, IRegionInfo changedRegionInfo)
        {
            // =============================================================
            // The method update the end text of selected region
            // =============================================================
            if (changedRegionInfo.StartLine == changedRegionInfo.EndLine)
            {
                if (changedRegionInfo.StartColumn < changedRegionInfo.EndColumn)
                {
                    if (line.Length >= (changedRegionInfo.StartColumn - 1))
                    {
                        int lastEndColumn = changedRegionInfo.EndColumn;
                        changedRegionInfo.EndColumn = changedRegionInfo.StartColumn;
                        // Capping at the line length keeps an end column beyond the text from
                        // indexing past it.
                        int lastEndColumnPos = Math.Min(line.Length, lastEndColumn - 1);

                        for (int i = changedRegionInfo.StartColumn - 1; i < lastEndColumnPos; i++)
                        {
                            if (line[i] == '\r' || line[i] == '\n')
                            {
                                changedRegionInfo.EndLine++;
                                changedRegionInfo.EndColumn = 1;

                                if (line[i] == '\r')
                                {
                                    if (i < (line.Length - 1))
                                    {
                                        if (line[i + 1] == '\n')
                                        {
                                            // Skips the "\n" of a "\r\n" pair so the pair counts
                                            // as one line break.
                                            i++;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                changedRegionInfo.EndColumn++;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
