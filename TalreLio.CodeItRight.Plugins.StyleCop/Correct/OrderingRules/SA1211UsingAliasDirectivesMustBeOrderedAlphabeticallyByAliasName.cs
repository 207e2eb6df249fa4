/*
 * Orders using-alias directives by alias name by rebuilding the whole using block with the base
 * ReorderUsings. That method sorts the "alias = target" strings and writes them as the last group.
 */
using System;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Plugins.StyleCop.Properties;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.OrderingRules
{
    [Serializable]
    public sealed class SA1211UsingAliasDirectivesMustBeOrderedAlphabeticallyByAliasName : OrderingRulesCorrectBase
    {
        #region Constants

        private const string ConstCorrectionOption1 = "Order the using-alias directives alphabetically by alias name";

        private const string ConstCorrectDescr = "Order the using-alias directives alphabetically by alias name.";

        #endregion Constants

        public SA1211UsingAliasDirectivesMustBeOrderedAlphabeticallyByAliasName(ViolationRule parentRule) : base(parentRule)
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
        /// ReorderUsings.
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
                        // Example: the aliases "B = X.Y" and "A = Z" are written as "using A = Z;"
                        // followed by "using B = X.Y;", because each alias string starts with its
                        // name.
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
