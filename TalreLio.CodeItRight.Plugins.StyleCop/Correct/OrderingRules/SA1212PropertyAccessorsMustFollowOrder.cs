/*
 * Moves a property's or indexer's get accessor in front of its set accessor. The parser service is
 * asked for the element at the violation's start position, and only an element that is a property
 * or indexer with both accessor blocks is changed. The getter text is read, its lines are deleted,
 * and the same text is inserted at column 1 of the setter's first line. Deletion comes before
 * insertion, and both use regions taken from the single parse done beforehand.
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
    public sealed class SA1212PropertyAccessorsMustFollowOrder : OrderingRulesCorrectBase
    {
        #region Constants

        private const string ConstCorrectionOption1 = "Place the get accessor before the set accessor";

        private const string ConstCorrectDescr = "Place the get accessor before the set accessor.";

        #endregion Constants

        public SA1212PropertyAccessorsMustFollowOrder(ViolationRule parentRule) : base(parentRule)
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
        /// element is not a property or indexer with both accessors.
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
                    // Get the line where property is declared
                    IRegionInfo splitIndexRegionInfo = changedRegionInfo.ToRegionInfo();

                    if (splitIndexRegionInfo != null)
                    {
                        // Get project file
                        IProjectFile projectFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(projectFileInfo);

                        // Get CodeComletionSupport service object
                        IParserService ccService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                        // Detect property/indexer object from file content
                        object tempObject = ccService.GetObjectFromCursorPosition(projectFile, splitIndexRegionInfo.StartLine, splitIndexRegionInfo.StartColumn);

                        // The parser returns whatever element covers the violation's start
                        // position, and only properties and indexers are handled here.
                        if (tempObject != null)
                        {
                            // Check for correct type (Property or indexer)
                            if (tempObject is IPropertyBase propertyOrIndexerObject)
                            {
                                // The getter text must be read before the getter is deleted, while
                                // its region still points at it. A property without both accessors
                                // ends in the exception below.
                                if (propertyOrIndexerObject.GetBlock != null)
                                {
                                    if (propertyOrIndexerObject.SetBlock != null)
                                    {
                                        // Extract the get block text
                                        string getBlockText = FileUtilityService.GetProjectFileRegionContent(projectFile, propertyOrIndexerObject.GetterRegion);

                                        // Remove the get block
                                        IRegion getRegion = propertyOrIndexerObject.GetterRegion.Clone();

                                        // Ending the deletion at column 1 of the next line makes
                                        // it run through the end of the getter's last line, so no
                                        // empty line remains.
                                        getRegion.EndLine += 1;
                                        getRegion.EndColumn = 1;

                                        projectFileInfo.ReplaceCodeBlock(getRegion.ToRegionInfo(), string.Empty, true);

                                        // Insert the get block between property declaration line and property set block
                                        IRegionInfo setRegionInfo = propertyOrIndexerObject.SetterRegion.ToRegionInfo();

                                        // The setter region comes from the parse made before the
                                        // deletion. When the getter lies below the setter, as this
                                        // violation implies, removing it leaves the setter's line
                                        // numbers unchanged.
                                        setRegionInfo.StartColumn = 1;
                                        setRegionInfo.EndColumn = setRegionInfo.StartColumn;

                                        // Start and end now coincide at column 1 of the setter's
                                        // first line, so the next replace inserts text without
                                        // deleting any.
                                        setRegionInfo.EndLine = setRegionInfo.StartLine;

                                        // The getter text and a newline land just above the
                                        // setter, making get come first.
                                        projectFileInfo.ReplaceCodeBlock(setRegionInfo, getBlockText + Helpers.Misc.ConstNewLineStr, true);

                                        return true;
                                    }
                                }
                            }

                            throw new CirCorrectException("Internal error - The property or indexer get/set blocks not found.");
                        }
                        else
                        {
                            throw new CirCorrectException("Internal error - The property or indexer not found.");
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
