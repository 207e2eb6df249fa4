using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace TalreLio.CodeItRight.Markers
{
    /// <summary>
    /// Marker type for CodeIt.Right critical errors.
    /// </summary>
    [Guid("D3B263E2-C32B-492D-875B-AFFFE33E71C2")]
    public sealed class CriticalErrorMarkerType : BaseIRMarkerType
    {
        /// <summary>
        /// Created once by the static constructor, so every caller of Instance shares the same
        /// colours and ID.
        /// </summary>
        private static CriticalErrorMarkerType instance;

        /// <summary>
        /// Initializes static fields of the <see cref="CriticalErrorMarkerType"/> class.
        /// </summary>
        static CriticalErrorMarkerType()
        {
            instance = new CriticalErrorMarkerType();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CriticalErrorMarkerType()
        {
            // The highlight colours are set on every version. Only the colour indexes and line
            // colour below depend on the version prefix.
            HiForeground = Color.Black;
            HiBackground = Color.FromArgb(255, 115, 115);
            // The glyph drawn in the margin uses the same fill as the text highlight, so both show
            // one colour.
            GlyphBackground = HiBackground;

            // On these four version prefixes the text colour index is white and the line colour is
            // black. On other versions they keep their default values.
            if (TalreLio.Core.Constants.Version.StartsWith("11.0") ||
                TalreLio.Core.Constants.Version.StartsWith("12.0") ||
                TalreLio.Core.Constants.Version.StartsWith("14.0") ||
                TalreLio.Core.Constants.Version.StartsWith("15.0"))
            {
                Foreground = COLORINDEX.CI_WHITE;
                HiLine = Color.Black;
            }
        }

        /// <summary>
        /// Gets the instance of the current marker type.
        /// </summary>
        public static CriticalErrorMarkerType Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets the ID of the current marker type.
        /// </summary>
        public override int MarkerID
        {
            // This ID is returned as this type's marker ID. It must not match any other
            // BaseIRMarkerType subclass.
            get { return 7; }
        }

        /// <summary>
        /// Gets the non-localized name of the current marker.
        /// </summary>
        /// <param name="pbstrNonLocalizeName">The non-localized name of the marker.</param>
        /// <returns>
        /// If the method succeeds, it returns <see cref="VSConstants.S_OK"/>. 
        /// If it fails, it returns an error code.
        /// </returns>
        public override int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            // The canonical, description and display names are the same literal. This overrides
            // the base "CodeIt.Right Marker" text.
            pbstrNonLocalizeName = "CodeIt.Right Critical Error Marker";

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the description of the current marker.
        /// </summary>
        /// <param name="pbstrDesc">The description of the marker.</param>
        /// <returns>
        /// If the method succeeds, it returns <see cref="VSConstants.S_OK"/>. 
        /// If it fails, it returns an error code.
        /// </returns>
        public override int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = "CodeIt.Right Critical Error Marker";

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the display name of the current marker.
        /// </summary>
        /// <param name="pbstrDisplayName">The display name of the marker.</param>
        /// <returns>
        /// If the method succeeds, it returns <see cref="VSConstants.S_OK"/>. 
        /// If it fails, it returns an error code.
        /// </returns>
        public override int GetDisplayName(out string pbstrDisplayName)
        {
            pbstrDisplayName = "CodeIt.Right Critical Error Marker";

            return VSConstants.S_OK;
        }
    }
}
