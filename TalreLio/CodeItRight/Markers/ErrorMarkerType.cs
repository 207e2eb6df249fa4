using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using System.Drawing;
using TalreLio.CodeItRight.Sdk.Core.Rules;

using TalreLio.Core.Services;
using Infragistics.Win.UltraWinToolbars;

namespace TalreLio.CodeItRight.Markers
{
    /// <summary>
    /// Implements a new package-defined text marker type.
    /// </summary>
    [Guid("1F4AC99E-F346-4A76-9400-CBEB2A9C047F")]
    sealed public class ErrorMarkerType : BaseIRMarkerType
	{
		#region Private data members

		/// <summary>
        /// The single instance of the marker type.
        /// </summary>
        private static ErrorMarkerType instance = new ErrorMarkerType();

		#endregion

		/// <summary>
        /// Default constructor. Initializes the color data for the marker.
        /// </summary>
        public ErrorMarkerType() : base()
		{
			// Highlight colors are used when doing Find-All search.
			//
			HiForeground = Color.Black;				// highlight color for the foreground
            HiBackground = Color.FromArgb(197, 89, 89);   // highlight color of the background

            // The glyph colour is looked up by the name of the Error severity level, taken from
            // that level's element attribute.
            ElementAttribute rattr = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), SeverityLevel.Error.ToString());
            // Black is the fallback when the Error severity has no attribute, so the glyph
            // background always ends up with a named colour.
            string col = "Black";
            if (rattr != null) col = rattr.ColorString;
            // Glyph colors used for text markers with glyph artwork.
			GlyphBackground = Color.FromName(col);

            // These overrides apply only when the version constant equals one of the four listed
            // strings; any other version keeps the colours the base class set.
            if (TalreLio.Core.Constants.Version == "11.0" || TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0" || TalreLio.Core.Constants.Version == "15.0")
			{
				Foreground = COLORINDEX.CI_WHITE;
				HiLine = Color.Black;
			}
        }

		/// <summary>
        /// Gets an instance of the object that handles our marker type.
        /// </summary>
        public static ErrorMarkerType Instance
		{
			get { 
                return instance; 
            }
		}

        public override int MarkerID
        {
            get
            {
                // Marker ID 6 identifies this marker type; it must not clash with the IDs the
                // other marker types return.
                return 6;
            }
        }

	    public override int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            //used for non-localized file names; 
            pbstrNonLocalizeName = "CodeIt.Right Error Marker";
            return VSConstants.S_OK;
        }

        public override int GetDescription(out string pbstrDesc)
        {
			// used in error messages when a custom marker
			// type is not found.
			//
			pbstrDesc = "CodeIt.Right Error Marker";
            return VSConstants.S_OK;
        }

        public override int GetDisplayName(out string pbstrDisplayName)
        {
			// Shown in Tools\Options dialog's Display Categories combo box,
			//  also, shown in VISIO interface if useVisioGlyphPicker = false.
			//
			pbstrDisplayName = "CodeIt.Right Error Marker";
			return VSConstants.S_OK;

		}
	}
}
