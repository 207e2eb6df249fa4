/*
 * Critical-warning marker type: a single eagerly created instance whose constructor fills the base
 * color properties, with overrides that supply marker id 5 and its name strings. The glyph color
 * is the color name attached to SeverityLevel.CriticalWarning, and black if none is found.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalreLio.CodeItRight.Markers
{
    using Microsoft.VisualStudio;
    using TalreLio.CodeItRight.Sdk.Core.Rules;


    [Guid("85B3EC8D-C00A-472C-ACA0-7B6FCA089599")]
    public sealed class CriticalWarningMarkerType : BaseIRMarkerType
    {
        /// <summary>
        /// Created in a static initializer, so the constructor runs once when the type is first
        /// used.
        /// </summary>
        private static CriticalWarningMarkerType _instance = new CriticalWarningMarkerType();

        public static CriticalWarningMarkerType Instance
        {
            get { return _instance; }
        }


        public CriticalWarningMarkerType()
        {
            HiForeground = Color.Empty;
            // Answers CD_BACKGROUND in GetColorData; ToWin32 turns (115,115,255) into 0x00FF7373.
            HiBackground = Color.FromArgb(115, 115, 255);
            // The lookup key is the enum member's name string; a null result keeps the black
            // fallback.
            ElementAttribute ea = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), SeverityLevel.CriticalWarning.ToString());
            string color = "Black";
            if (ea != null)
            {
                color = ea.ColorString;
            }
            GlyphBackground = Color.FromName(color);
            if (TalreLio.Core.Constants.Version == "11.0" || TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0" || TalreLio.Core.Constants.Version == "15.0")
            {
                Foreground = COLORINDEX.CI_WHITE;
                HiLine = Color.Empty;
            }
        }

        public override int MarkerID
        {
            get { return 5; }
        }

        public override int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            // Used for storage in settings
            pbstrNonLocalizeName = "CodeIt.Right Critical Warning Marker";
            return VSConstants.S_OK;
        }

        public override int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = "CodeIt.Right Critical Warning Marker";
            return VSConstants.S_OK;
        }

        public override int GetDisplayName(out string pbstrDisplayName)
        {
            // used for displaying within UI
            pbstrDisplayName = "CodeIt.Right Critical Warning Marker";
            return VSConstants.S_OK;
        }
    }
}
