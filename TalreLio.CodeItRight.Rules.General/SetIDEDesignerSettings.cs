/*
 * Checks the Windows Forms designer grid settings of a solution against four configurable values
 * and writes the expected value back on request. Check reads GridSize, ShowGrid and SnapToGrid
 * through IVisualStudioInfo, stops at the first mismatch and records which setting failed in the
 * shared _options field. ViolationDescription, CorrectDescription, AutoCorrectionOptions and
 * Correct all read _options, so they describe and fix only the last mismatch Check recorded.
 * Correct must therefore follow Check on the same instance; index 0 dispatches to Correct_0, which
 * writes the setting through SetWindowsFormsDesignerProperty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Utils;
using System.Globalization;

namespace TalreLio.CodeItRight.Rules.General
{
    /// <summary>
    /// One Check call reports at most one setting, so several wrong settings take repeated
    /// check-and-correct rounds, each handling the first mismatch in the order width, height,
    /// ShowGrid, SnapToGrid.
    /// </summary>
    [Serializable]
    [ModificationDateAttribute("09/24/2008")]
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.General")]
    public class SetIDEDesignerSettings : TalreLioGeneralRuleBase
    {
        #region Constants
        private const string TITLE = "Set all Windows Forms Designer settings correctly";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = (RuleScopes)1417215;
        private const RuleTargets AVAILABLE_TARGETS = (RuleTargets)1L;
        #endregion Constants

        #region Private members
        /// <summary>
        /// Expected designer values, by default a 2 by 2 grid that is shown and snapped to; the
        /// configurable properties below replace them.
        /// </summary>
        private int _gridWidth = 2;
        private int _gridHeight = 2;
        private bool _showGrid = true;
        private bool _snapToGrid = true;
        /// <summary>
        /// Names the setting of the last detected mismatch; only Check writes it, and only when it
        /// returns true. Before any mismatch is found it holds the enum default, GridWidth.
        /// </summary>
        private CorrectOptions _options;
        #region CorrectOptions
        /// <summary>
        /// The member order matches the order in which Check tests the settings.
        /// </summary>
        enum CorrectOptions
        {
            GridWidth, GridHeight, ShowGrid, SnapToGrid
        };
        #endregion CorrectOptions
        #endregion Private members

        #region Constructors & finalizers
        /// <summary>
        /// Implements default constructor for the <see cref="SetIDEDesignerSettings"/> class.
        /// </summary>
        public SetIDEDesignerSettings()
        {
            Title = TITLE;
            Severity = SEVERITY;
            // AvailableTargets is the override below, so Targets receives AVAILABLE_TARGETS.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }
        #endregion Constructors & finalizers

        #region IRule Members

        /// <summary>
        /// Gets the rule ID.
        /// </summary>

        public override string ID
        {
            get { return "GE00004"; }
        }

        /// <summary>
        /// Gets a value indicating whether this rule supports the specified target.
        /// </summary>

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the description of the structural rule violation.
        /// </summary>

        public override string ViolationDescription
        {
            get
            {
                // Returns an empty string when there is no current element or it does not
                // implement IVisualStudioInfo.
                if (Element != null)
                {
                    IVisualStudioInfo visStudioInfo = Element as IVisualStudioInfo;
                    if (visStudioInfo != null)
                    {
                        string optionName = string.Empty;
                        // Maps the mismatch recorded by Check to the setting name handed to
                        // GetGeneralRulesViolationDescription.
                        switch (_options)
                        {
                            case CorrectOptions.GridWidth:
                                optionName = "GridWidth";
                                break;
                            case CorrectOptions.GridHeight:
                                optionName = "GridSize";
                                break;
                            case CorrectOptions.ShowGrid:
                                optionName = "ShowGrid";
                                break;
                            case CorrectOptions.SnapToGrid:
                                optionName = "SnapToGrid";
                                break;
                        }

                        // An empty name means _options held none of the four cases, so the getter
                        // falls through to an empty string.
                        if (optionName.Length > 0)
                            return GetGeneralRulesViolationDescription(optionName);
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the description of how the rule violation is corrected.
        /// </summary>

        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    IVisualStudioInfo visStudioInfo = Element as IVisualStudioInfo;
                    if (visStudioInfo != null)
                    {
                        string optionName = string.Empty;
                        string optionValue = string.Empty;
                        // Pairs the mismatched setting with its configured value; bools format as
                        // True or False, and ints use the current culture here, unlike the
                        // invariant culture used in AutoCorrectionOptions.
                        switch (_options)
                        {
                            case CorrectOptions.GridWidth:
                                optionName = "GridWidth";
                                optionValue = _gridWidth.ToString();
                                break;
                            case CorrectOptions.GridHeight:
                                optionName = "GridHeight";
                                optionValue = _gridHeight.ToString();
                                break;
                            case CorrectOptions.ShowGrid:
                                optionName = "ShowGrid";
                                optionValue = _showGrid.ToString();
                                break;
                            case CorrectOptions.SnapToGrid:
                                optionName = "SnapToGrid";
                                optionValue = _snapToGrid.ToString();
                                break;
                        }
                        if (optionName.Length > 0)
                            return GetGeneralRulesFixDescription(optionName, optionValue);
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a collection of auto-correction options of the rule violation.
        /// </summary>
        /// <value>An <see cref="Array"/> containing the auto-correction options
        /// of the rule violation.</value>

        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    IVisualStudioInfo visStudioInfo = Element as IVisualStudioInfo;
                    if (visStudioInfo != null)
                    {
                        // Each setting yields exactly one option text, so the only valid
                        // correction index is 0. For the boolean settings the text follows the
                        // configured value; for example, with ShowGrid configured false the option
                        // reads Set ShowGrid to False.
                        switch (_options)
                        {
                            case CorrectOptions.GridWidth:
                                return new string[]
                                {
                                    "Set the default grid width to " + _gridWidth.ToString(CultureInfo.InvariantCulture)
                                };
                            case CorrectOptions.GridHeight:
                                return new string[]
                                {
                                    "Set the default grid height to " + _gridHeight.ToString(CultureInfo.InvariantCulture)
                                };
                            case CorrectOptions.ShowGrid:
                                if (_showGrid)
                                    return new string[]
                                    {
                                        "Set ShowGrid to True if designers should display sizing grid by default"
                                    };
                                else
                                    return new string[]
                                    {
                                        "Set ShowGrid to False if designers should not display sizing grid by default"
                                    };
                            case CorrectOptions.SnapToGrid:
                                if (_snapToGrid)
                                    return new string[]
                                    {
                                        "Set SnapToGrid to True if designers should snap to grid by default"
                                    };
                                else
                                    return new string[]
                                    {
                                        "Set SnapToGrid to False if designers should not snap to grid by default"
                                    };
                        }
                    }
                }
                // With no element, or one without IVisualStudioInfo, the empty array offers no
                // correction.
                return new string[] { };
            }
        }
        /// <summary>
        /// Checks the compliance of the specified element.
        /// </summary>
        /// <param name="element">The element to check.</param>
        /// <returns>true if the check was successful; otherwise false.</returns>

        public override bool Check(IElementInfo element)
        {
            // Solutions that are not Windows Forms solutions are never reported.
            if (!RuleUtilities.IsWindowsFormsSolution())
                return false;

            IVisualStudioInfo visStudioInfo = element as IVisualStudioInfo;
            if (visStudioInfo != null)
            {
                // Width and height come from a single Size-valued property, compared width first;
                // for example, an 8 by 8 designer grid against the default 2 by 2 records
                // GridWidth and returns, so the height mismatch is not reported separately.
                object propertyValue = visStudioInfo.GetWindowsFormsDesignerProperty("General", "GridSize");
                // ShowGrid and SnapToGrid are read only inside this block, so when GridSize comes
                // back null neither is checked and the method returns false.
                if (propertyValue != null)
                {
                    try
                    {
                        // A value that is not a Size makes the cast throw; the empty catch
                        // swallows it and checking moves on to ShowGrid. Size.Empty (0 by 0) skips
                        // the grid comparison entirely.
                        Size gridSize = (Size)propertyValue;
                        if (gridSize != Size.Empty)
                        {
                            // Each mismatch sets _options before returning true, so the
                            // description and correction members know which setting to act on.
                            if (gridSize.Width != _gridWidth)
                            {
                                _options = CorrectOptions.GridWidth;
                                return true;
                            }
                            else
                            {
                                if (gridSize.Height != _gridHeight)
                                {
                                    _options = CorrectOptions.GridHeight;
                                    return true;
                                }
                            }
                        }
                    }
                    catch (Exception) { }

                    propertyValue = visStudioInfo.GetWindowsFormsDesignerProperty("General", "ShowGrid");
                    if (propertyValue != null)
                    {
                        try
                        {
                            // Unboxing throws when the value is not a bool; the exception is
                            // swallowed and SnapToGrid is still checked.
                            if ((bool)propertyValue != _showGrid)
                            {
                                _options = CorrectOptions.ShowGrid;
                                return true;
                            }
                        }
                        catch (Exception) { }
                    }

                    propertyValue = visStudioInfo.GetWindowsFormsDesignerProperty("General", "SnapToGrid");
                    if (propertyValue != null)
                    {
                        try
                        {
                            if ((bool)propertyValue != _snapToGrid)
                            {
                                _options = CorrectOptions.SnapToGrid;
                                return true;
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }

            // Reached when every readable setting matches or the element does not implement
            // IVisualStudioInfo.
            return false;
        }

        /// <summary>
        /// Executes the correction action.
        /// </summary>
        /// <param name="element">The element to check.</param>
        /// <returns>true if element was fixed; otherwise false.</returns>

        private bool Correct_0(IElementInfo element)
        {

            IVisualStudioInfo visStudioInfo = element as IVisualStudioInfo;
            if (visStudioInfo != null)
            {
                // Writes only the setting named by _options, as set by the last mismatch Check
                // found.
                switch (_options)
                {
                    // Both grid cases write a whole Size built from both configured values, so
                    // correcting a width mismatch also sets the height; with the defaults the grid
                    // becomes 2 by 2.
                    case CorrectOptions.GridWidth:
                        visStudioInfo.SetWindowsFormsDesignerProperty("General", "GridSize", new Size(_gridWidth, _gridHeight));
                        break;
                    case CorrectOptions.GridHeight:
                        visStudioInfo.SetWindowsFormsDesignerProperty("General", "GridSize", new Size(_gridWidth, _gridHeight));
                        break;
                    case CorrectOptions.ShowGrid:
                        visStudioInfo.SetWindowsFormsDesignerProperty("General", "ShowGrid", _showGrid);
                        break;
                    case CorrectOptions.SnapToGrid:
                        visStudioInfo.SetWindowsFormsDesignerProperty("General", "SnapToGrid", _snapToGrid);
                        break;
                }
                // True means a write was issued to an IVisualStudioInfo element; the value is not
                // read back to confirm it.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Correct the rule violation.
        /// </summary>
        /// <param name="correctionOptionIndex">The correction option index.</param>

        public override bool Correct(int correctionOptionIndex)
        {
            // Runs the base correction step first; any index other than 0 returns false because
            // only one option is offered.
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
            }
            return false;
        }
        #endregion IRule Members

        #region Public Properties
        /// <summary>
        /// The four configurable properties store values without a range check, so zero or negative
        /// grid sizes are kept as given and used by Check and Correct_0.
        /// </summary>
        [Description("Set the default grid width on designers.")]
        [ConfigurableProperty]
        public int GridWidth
        {
            get { return _gridWidth; }
            set { _gridWidth = value; }
        }

        [Description("Set the default grid height on designers.")]
        [ConfigurableProperty]
        public int GridHeight
        {
            get { return _gridHeight; }
            set { _gridHeight = value; }
        }

        [Description("Sets if designers should display sizing grid by default.")]
        [ConfigurableProperty]
        public bool ShowGrid
        {
            get { return _showGrid; }
            set { _showGrid = value; }
        }

        [Description("Sets if designers should snap to grid by default.")]
        [ConfigurableProperty]
        public bool SnapToGrid
        {
            get { return _snapToGrid; }
            set { _snapToGrid = value; }
        }

        #endregion Public Properties
    }
}
