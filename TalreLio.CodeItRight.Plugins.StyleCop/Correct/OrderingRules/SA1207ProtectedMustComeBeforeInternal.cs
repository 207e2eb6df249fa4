/*
 * Corrects a declaration whose modifiers put internal before protected by rewriting that single
 * line. Correct locates the violation and confirms that an element declaration parses there. It
 * then calls the base ReplaceModifier twice and writes the rewritten line back over a region
 * widened to reach the next line.
 */
using System;
using App.Support;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Plugins.StyleCop.Properties;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.OrderingRules
{
    [Serializable]
    public sealed class SA1207ProtectedMustComeBeforeInternal : OrderingRulesCorrectBase
    {
        #region Constants

        private const string ConstCorrectionOption1 = "Place the protected keyword before the internal keyword";

        private const string ConstCorrectDescr = "Place the protected keyword before the internal keyword.";

        #endregion Constants

        public SA1207ProtectedMustComeBeforeInternal(ViolationRule parentRule) : base(parentRule)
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
        /// empty. It throws CirCorrectException when the file location or the element declaration
        /// cannot be found.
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
                    // Get the line where element is declared
                    IRegionInfo splitIndexRegionInfo = changedRegionInfo.ToRegionInfo();
                    string line = projectFileInfo.GetLineText(splitIndexRegionInfo);

                    if (line != null)
                    {
                        if (line.Length > 0)
                        {
                            // Parsing must succeed at this region before the text is edited;
                            // otherwise the correction stops with an exception and the file is
                            // left unchanged.
                            if (!ElementDeclarationHelper.TryParseAtRegion(projectFileInfo, changedRegionInfo, line, out object o))
                            {
                                throw new CirCorrectException("Internal error - The element declaration not found.");
                            }

                            // Get line indent
                            string indent = Helpers.Misc.GetLineIndent(line);

                            // Order matters, because each call moves its keyword to the front.
                            // Example: "    internal protected void M()" keeps its text after the
                            // first call and becomes "    protected internal void M()" after the
                            // second.
                            ReplaceModifier(ref line, "internal", indent);
                            ReplaceModifier(ref line, "protected", indent);

                            // Ending the region at column 1 of the following line makes the
                            // replacement cover the rest of the declaration line.
                            splitIndexRegionInfo.EndLine = splitIndexRegionInfo.StartLine + 1;
                            splitIndexRegionInfo.EndColumn = 1;

                            // Save the line in file content
                            projectFileInfo.ReplaceCodeBlock(splitIndexRegionInfo, line, true);

                            return true;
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

        #endregion CorrectBase Methods
    }
}
