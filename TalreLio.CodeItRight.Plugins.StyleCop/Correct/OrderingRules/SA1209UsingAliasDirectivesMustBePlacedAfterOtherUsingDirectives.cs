/*
 * Fixes using-alias directives placed before normal using directives. It rebuilds the whole using
 * block with the base ReorderUsings, which writes the alias group after the System and other
 * groups.
 */
using System;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Plugins.StyleCop.Properties;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.OrderingRules
{
    [Serializable]
    public sealed class SA1209UsingAliasDirectivesMustBePlacedAfterOtherUsingDirectives : OrderingRulesCorrectBase
    {
        #region Constants

        private const string ConstCorrectionOption1 = "Place all using-alias directives beneath all " +
            "normal using directives";

        private const string ConstCorrectDescr = "Place all using-alias directives beneath all normal using " +
            "directives.";

        #endregion Constants

        public SA1209UsingAliasDirectivesMustBePlacedAfterOtherUsingDirectives(ViolationRule parentRule) : base(parentRule)
        {
        }

        #region CorrectBase Properties

        public override string[] AutoCorrectionOptions
        {
            get { return new[] { ConstCorrectionOption1 }; }
        }

        public override string CorrectDescription
        {
            get { return ConstCorrectDescr; }
        }

        #endregion CorrectBase Properties

        #region CorrectBase Methods

        /// <summary>
        /// Returns false when there is no parent rule or the converted region is null. It throws
        /// CirCorrectException when no file location is found, and otherwise returns the result of
        /// ReorderUsings. Unlike the SA1208 correction, this one reads no line text.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                // Declare outh arguments
                IProjectFileInfo projectFileInfo;
                IRegionInfo changedRegionInfo;

                // Retrieve check violation info
                MapperHelper.ExtractFileAndRegion(ParentRule, out projectFileInfo, out changedRegionInfo);

                // Check for valid info
                if (projectFileInfo != null)
                {
                    // Get the line where using is declared
                    IRegionInfo splitIndexRegionInfo = changedRegionInfo.ToRegionInfo();

                    if (splitIndexRegionInfo != null)
                    {
                        // The aliases end up in their own group after a blank line, sorted by
                        // their "alias = target" text.
                        return ReorderUsings(projectFileInfo, splitIndexRegionInfo);
                    }
                }
                else
                {
                    throw new CirCorrectException("Internal error - The element location not found.");
                }
            }

            return false;
        }
    }

    #endregion CorrectBase Methods
}
