/*
 * Critical-error marker type: a single eagerly created instance whose constructor fills the base
 * color properties, with overrides that supply marker id 7 and its name strings. The glyph color
 * is the color name attached to SeverityLevel.CriticalError, and black if none is found.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalreLio.CodeItRight.Markers
{
    using Microsoft.VisualStudio;
    using TalreLio.CodeItRight.Sdk.Core.Rules;

    [Guid("D3B263E2-C32B-492D-875B-AFFFE33E71C2")]
    public sealed class CriticalErrorMarkerType : BaseIRMarkerType
    {
        /// <summary>
        /// Built in a static initializer, so the attribute lookup and version check run when the
        /// type is first used; an exception there surfaces as a TypeInitializationException.
        /// </summary>
        private static CriticalErrorMarkerType _instance = new CriticalErrorMarkerType();

        public static CriticalErrorMarkerType Instance
        {
            get { return _instance; }
        }

        public CriticalErrorMarkerType()
        {
            HiForeground = Color.Empty;
            // Answers CD_BACKGROUND in GetColorData, and CD_LINECOLOR on versions outside the
            // listed four; ToWin32 turns it into 0x007373FF.
            HiBackground = Color.FromArgb(255, 115, 115);
            ElementAttribute ea = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), SeverityLevel.CriticalError.ToString());
            string color = "Black";
            if (ea != null)
            {
                color = ea.ColorString;
            }
            // Color.FromName with an unknown name yields a color whose ARGB components are all
            // zero, which still draws as black.
            GlyphBackground = Color.FromName(color);
            if (TalreLio.Core.Constants.Version == "11.0" || TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0" || TalreLio.Core.Constants.Version == "15.0")
            {
                // GetDefaultColors then reports white as the foreground index on these versions.
                Foreground = COLORINDEX.CI_WHITE;
                HiLine = Color.Empty;
            }
        }

        public override int MarkerID
        {
            get { return 7; }
        }

        public override int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            // Used for storage in settings
            pbstrNonLocalizeName = "CodeIt.Right Critical Error Marker";
            return VSConstants.S_OK;
        }

        public override int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = "CodeIt.Right Critical Error Marker";
            return VSConstants.S_OK;
        }

        public override int GetDisplayName(out string pbstrDisplayName)
        {
            // used for displaying within UI
            pbstrDisplayName = "CodeIt.Right Critical Error Marker";
            return VSConstants.S_OK;
        }
    }
}
