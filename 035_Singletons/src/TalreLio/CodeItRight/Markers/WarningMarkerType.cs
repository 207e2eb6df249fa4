/*
 * Warning marker type: a single eagerly created instance whose constructor fills the base color
 * properties, with overrides that supply marker id 4 and its name strings. The glyph color is the
 * color name attached to SeverityLevel.Warning, and black if none is found.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalreLio.CodeItRight.Markers
{
    using Microsoft.VisualStudio;
    using TalreLio.CodeItRight.Sdk.Core.Rules;

    [Guid("BA34F28B-6D50-492D-B33C-7512F26755EC")]
    public sealed class WarningMarkerType : BaseIRMarkerType
    {
        private static WarningMarkerType _instance = new WarningMarkerType();

        public static WarningMarkerType Instance
        {
            get { return _instance; }
        }

        public WarningMarkerType()
        {
            HiForeground = Color.Empty;
            // Answers CD_BACKGROUND in GetColorData; ToWin32 turns (89,89,197) into 0x00C55959.
            HiBackground = Color.FromArgb(89, 89, 197);
            ElementAttribute ea = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), SeverityLevel.Warning.ToString());
            string color = "Black";
            if (ea != null)
            {
                color = ea.ColorString;
            }
            GlyphBackground = Color.FromName(color);
            // On these host version strings the foreground index becomes white and HiLine becomes
            // Empty, so GetColorData fails CD_LINECOLOR there instead of falling back to the
            // background color.
            if (TalreLio.Core.Constants.Version == "11.0" || TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0" || TalreLio.Core.Constants.Version == "15.0")
            {
                Foreground = COLORINDEX.CI_WHITE;
                HiLine = Color.Empty;
            }
        }


        public override int MarkerID
        {
            get { return 4; }
        }

        public override int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            // Used for storage in settings
            pbstrNonLocalizeName = "CodeIt.Right Warning Marker";
            return VSConstants.S_OK;
        }

        public override int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = "CodeIt.Right Warning Marker";
            return VSConstants.S_OK;
        }

        public override int GetDisplayName(out string pbstrDisplayName)
        {
            // used for displaying within UI
            pbstrDisplayName = "CodeIt.Right Warning Marker";
            return VSConstants.S_OK;
        }
    }
}
