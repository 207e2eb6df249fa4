/*
 * Information marker type: a single eagerly created instance whose constructor fills the base
 * color properties, with overrides that supply marker id 3 and its name strings. The glyph color
 * is the color name attached to SeverityLevel.Information, and black if none is found.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalreLio.CodeItRight.Markers
{
    using Microsoft.VisualStudio;
    using TalreLio.CodeItRight.Sdk.Core.Rules;

    [Guid("8CE72C49-2254-46FB-A8F7-36D55F5B422D")]
    public sealed class InformationMarkerType : BaseIRMarkerType
    {
        private static InformationMarkerType _instance = new InformationMarkerType();

        public static InformationMarkerType Instance
        {
            get { return _instance; }
        }


        public InformationMarkerType()
        {
            HiForeground = Color.Empty;
            // Answers CD_BACKGROUND in GetColorData; ToWin32 turns (80,178,80) into 0x0050B250.
            HiBackground = Color.FromArgb(80, 178, 80);
            ElementAttribute ea = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), SeverityLevel.Information.ToString());
            string color = "Black";
            if (ea != null)
            {
                color = ea.ColorString;
            }
            // An unknown color name still yields a Color whose ARGB components are all zero, so
            // the glyph draws black.
            GlyphBackground = Color.FromName(color);
            if (TalreLio.Core.Constants.Version == "11.0" || TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0" || TalreLio.Core.Constants.Version == "15.0")
            {
                Foreground = COLORINDEX.CI_WHITE;
                HiLine = Color.Empty;
            }
        }

        /// <summary>
        /// Id 3, distinct from the 4, 5, 7 and 8 returned by the other marker types here.
        /// </summary>
        public override int MarkerID
        {
            get { return 3; }
        }


        public override int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            // Used for storage in settings
            pbstrNonLocalizeName = "CodeIt.Right Information Marker";
            return VSConstants.S_OK;
        }

        public override int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = "CodeIt.Right Information Marker";
            return VSConstants.S_OK;
        }

        public override int GetDisplayName(out string pbstrDisplayName)
        {
            // used for displaying within UI
            pbstrDisplayName = "CodeIt.Right Information Marker";
            return VSConstants.S_OK;
        }
    }
}
