/*
 * Moves an event's add accessor in front of its remove accessor. The parser service is asked for
 * the element at the violation's start position, and only an event with both add and remove blocks
 * is changed. The add block's text is read, its lines are deleted, and the same text is inserted
 * at column 1 of the remove block's first line. Deletion comes before insertion, and both use
 * regions taken from the single parse done beforehand.
 */
using System;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Plugins.StyleCop.Properties;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.OrderingRules
{
    [Serializable]
    public sealed class SA1213EventAccessorsMustFollowOrder : OrderingRulesCorrectBase
    {
        #region Constants

        private const string ConstCorrectionOption1 = "Place the add accessor before the remove accessor";

        private const string ConstCorrectDescr = "Place the add accessor before the remove accessor.";

        #endregion Constants

        public SA1213EventAccessorsMustFollowOrder(ViolationRule parentRule) : base(parentRule)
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
        /// CirCorrectException when the location is missing, when no element is found, or when the
        /// element is not an event with both accessors.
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
                    // Get the line where event is declared
                    IRegionInfo splitIndexRegionInfo = changedRegionInfo.ToRegionInfo();

                    if (splitIndexRegionInfo != null)
                    {
                        // Get project file
                        IProjectFile projectFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(projectFileInfo);

                        // Get CodeCompletionSupport service object
                        IParserService ccService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                        // Detect event object from file content
                        object tempObject = ccService.GetObjectFromCursorPosition(projectFile, splitIndexRegionInfo.StartLine, splitIndexRegionInfo.StartColumn);

                        // The parser returns whatever element covers the violation's start
                        // position, and only events are handled here.
                        if (tempObject != null)
                        {
                            // Check for correct type (Event)
                            if (tempObject is IEvent currentEventObject)
                            {
                                // The add text must be read before the add block is deleted, while
                                // its region still points at it. An event lacking either block
                                // ends in the exception below.
                                if (currentEventObject.AddBlock != null)
                                {
                                    if (currentEventObject.RemoveBlock != null)
                                    {
                                        // Extract the add block text
                                        string addBlockText = FileUtilityService.GetProjectFileRegionContent(projectFile, currentEventObject.AddRegion);

                                        // Remove the add block
                                        IRegion addRegion = currentEventObject.AddRegion.Clone();

                                        // Ending the deletion at column 1 of the next line makes
                                        // it run through the end of the add block's last line, so
                                        // no empty line remains.
                                        addRegion.EndLine += 1;
                                        addRegion.EndColumn = 1;

                                        projectFileInfo.ReplaceCodeBlock(addRegion.ToRegionInfo(), string.Empty, true);

                                        // Insert the add block between event declaration line and event remove block
                                        IRegionInfo removeRegionInfo = currentEventObject.RemoveRegion.ToRegionInfo();

                                        // The remove region comes from the parse made before the
                                        // deletion. When the add block lies below the remove
                                        // block, as this violation implies, removing it leaves the
                                        // remove block's line numbers unchanged.
                                        removeRegionInfo.StartColumn = 1;
                                        removeRegionInfo.EndColumn = removeRegionInfo.StartColumn;

                                        // Start and end now coincide at column 1 of the remove
                                        // block's first line, so the next replace inserts text
                                        // without deleting any.
                                        removeRegionInfo.EndLine = removeRegionInfo.StartLine;

                                        // The add text and a newline land just above the remove
                                        // block, making add come first.
                                        projectFileInfo.ReplaceCodeBlock(removeRegionInfo, addBlockText + Helpers.Misc.ConstNewLineStr, true);

                                        return true;
                                    }
                                }
                            }

                            throw new CirCorrectException("Internal error - The event add/remove blocks not found.");
                        }
                        else
                        {
                            throw new CirCorrectException("Internal error - The event not found.");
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
