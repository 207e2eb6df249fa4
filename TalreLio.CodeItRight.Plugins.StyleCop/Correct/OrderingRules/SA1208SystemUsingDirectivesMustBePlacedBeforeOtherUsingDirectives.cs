/*
 * Fixes System using directives placed after other using directives. It rebuilds the whole using
 * block through the base ReorderUsings, which writes System namespaces first and then the other
 * namespaces and aliases.
 */
using System;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Plugins.StyleCop.Properties;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.OrderingRules
{
    [Serializable]
    public sealed class SA1208SystemUsingDirectivesMustBePlacedBeforeOtherUsingDirectives : OrderingRulesCorrectBase
    {
        #region Constants

        private const string ConstCorrectionOption1 = "Place the System using directive above all using directives " +
            "for other namespaces";

        private const string ConstCorrectDescr = "Place the System using directive above all using directives for " +
            "other namespaces.";

        #endregion Constants

        public SA1208SystemUsingDirectivesMustBePlacedBeforeOtherUsingDirectives(ViolationRule parentRule) : base(parentRule)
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
        /// Returns false when there is no parent rule or when the line at the violation is null or
        /// empty. It throws CirCorrectException when no file location is found. Otherwise it
        /// returns the result of ReorderUsings, which is either true or an exception.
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
                    // The line is read only to confirm that the position holds text. ReorderUsings
                    // locates the using block itself from the region's start line and column.
                    string line = projectFileInfo.GetLineText(splitIndexRegionInfo);

                    if (line != null)
                    {
                        if (line.Length > 0)
                        {
                            // The rebuild also sorts every group and moves aliases last, so any
                            // other ordering problems in the same block are fixed at once.
                            return ReorderUsings(projectFileInfo, splitIndexRegionInfo);
                        }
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
