using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using System.Drawing;


using TalreLio.CodeItRight.Sdk.Core.Rules;


using TalreLio.Core.Services;
using Infragistics.Win.UltraWinToolbars;
using Singletons;


namespace TalreLio.CodeItRight.Markers
{
    /// <summary>
    /// Implements a new package-defined text marker type.
    /// </summary>
    [Guid("C67712BC-DBBB-4f72-8637-CF9A2F2E6A69")]
    sealed public class CustomMarker1Type : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsHiColorItem
	{
		#region Private data members

			/// <summary>
            /// The single instance of the marker type.
            /// </summary>
            private static CustomMarker1Type instance = new CustomMarker1Type();

		#endregion
		/// <summary>
        /// Default constructor. Initializes the color data for the marker.
        /// </summary>
        public CustomMarker1Type()
		{
            // HiLine is the only highlight colour set; HiForeground and HiBackground stay empty,
            // so GetColorData fails for those two codes.
            HiLine = Color.FromArgb(92, 204, 92);
        }

		/// <summary>
        /// Gets an instance of the object that handles our marker type.
        /// </summary>
        public static CustomMarker1Type Instance
		{
			get { 
                return instance; 
            }
		}
        #region markers

        [DllImport("User32.dll")]
        static extern int FillRect(IntPtr hDC, NativeRect lprc, int hbr);

        [DllImport("gdi32")]
        static extern IntPtr CreateSolidBrush(int crColor);


        [DllImport("Gdi32.dll")]
        static extern IntPtr CreatePen(int nPenStyle, int nPenwidth, int crPenColor);

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativePoint
        {
            public int X;
            public int Y;
        }

        [DllImport("Gdi32.dll")]
        static extern Boolean MoveToEx(IntPtr hdc, int x, int y, ref NativePoint pPnt);
        [DllImport("Gdi32.dll")]
        static extern int LineTo(IntPtr hdc, int x, int y);

       
        [DllImport("Gdi32.dll")]
        static extern bool Rectangle(IntPtr hdc, int X1, int Y1, int X2, int Y2);

        [DllImport("Gdi32.dll")]
        static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);

        [DllImport("gdi32")]
        public static extern int DeleteObject(IntPtr hObject);

     
        /// <summary>
        /// Draws a filled bar 4 pixels wide against the right edge of the glyph rectangle. For
        /// example, a rect with left 0, top 0, right 16, bottom 18 is drawn from (12,0) to (16,17).
        /// </summary>
        public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType, IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
        {
            int left, top, right, bottom;
            
           
            try
            {
               top = pRect[0].top;
               right = pRect[0].right;
               left = pRect[0].right - 4;
               bottom = pRect[0].bottom - 1;

                // If the marker service is not registered, nothing is drawn, yet S_OK is still
                // returned.
                Analysis.InstantReviewMarkerService mrkServ = (Analysis.InstantReviewMarkerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(Analysis.InstantReviewMarkerService));
                if (mrkServ != null)
                {
                    uint foreColor = 0, backColor = 0;

                    // The colour is fetched for custom marker 1's ID, so the bar follows whatever
                    // colour the user has set for this marker in the options.
                    int hr = pMarkerColors.GetMarkerColors(mrkServ.GetCustomTextMarkerID(1), out foreColor, out backColor);


                    

                    // The brush and the pen share the same foreground colour, so the outline and
                    // the fill look identical.
                    IntPtr hBrush = CreateSolidBrush((int)foreColor);
                    IntPtr hOldBrush = SelectObject(hdc, hBrush);

                    IntPtr myPen = CreatePen(0, 1, (int)foreColor);
                    IntPtr hOldPen = SelectObject(hdc, myPen);

                    Rectangle(hdc, left, top, right, bottom);

                    // The previous objects have to be selected back into the DC before the brush
                    // and pen are deleted, because GDI objects still selected into a DC cannot be
                    // released.
                    SelectObject(hdc, hOldPen);
                    SelectObject(hdc, hOldBrush);
                
                    int del = DeleteObject(hBrush);
                    int del2 = DeleteObject(myPen);
                }


                return VSConstants.S_OK;
            }
            catch (Exception)
            {

                // Any drawing failure is reported as success, so the editor carries on without the
                // glyph.
                return VSConstants.S_OK;
            }
            
        }

        #endregion markers

       

        #region IVsTextMarkerType Members
        //called by the editor to determine the behavior of the marker

        /*
        GetBehaviorFlags:   Returns flags that determine the color item behavior of the marker.

        To allow the display of all three colors:
        Set the TMSF_ForeBackAllowAuto flag to allow either the foreground or background color to display. The TMSF_ForeBackAllowAuto and TMSF_ForeBackIsAuto flags cannot be set simultaneously.
        Set the TMSF_LineAllowCustom flag to allow a custom color to be set for the border of the marker display.
        To display the first two colors by default, set the TMSF_UsesForeAuto and TMSF_UsesBackAuto flags.
        To display only the background color by default, set only the TMSF_UsesBackAuto flag.
        To display all three colors,set the TMSF_UsesForeAuto, TMSF_UsesBackAuto, and TMSF_UsesLineAuto flags.
        */

        #region vc3 ui

        public int GetBehaviorFlags(out uint pdwFlags)
        {
            // No behaviour flags are set, so the colours of this marker type cannot be customised
            // automatically.
            pdwFlags = 0;

            return VSConstants.S_OK;
        }

        public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
        {
            if (piForeground != null)
            {
                if (piForeground.Length > 0)
                {
                    piForeground[0] = COLORINDEX.CI_DARKGREEN;
                }
            }

            if (piBackground != null)
            {
                if (piBackground.Length > 0)
                {
                    piBackground[0] = COLORINDEX.CI_WHITE;
                }
            }

            return VSConstants.S_OK;
        }

        public int GetDefaultFontFlags(out uint pdwFontFlags)
        {
            pdwFontFlags = 0;

            return VSConstants.S_OK; 
        }

        public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
        {
            if (piLineColor != null)
            {
                if (piLineColor.Length > 0)
                {
                    piLineColor[0] = COLORINDEX.CI_DARKGREEN;
                }
            }

            if (piLineIndex != null)
            {
                if (piLineIndex.Length > 0)
                {

                    piLineIndex[0] = LINESTYLE.LI_SOLID;
                }
            }

            return VSConstants.S_OK;
        }

        public int GetPriorityIndex(out int piPriorityIndex)
        {
            // Priority index 1 decides how this marker layers against other markers on the same
            // text.
            piPriorityIndex = 1;

            return VSConstants.S_OK;
        }

        public int GetVisualStyle(out uint pdwVisualFlags)
        {
            
            // This value combines two visual-style bits, one at bit 0 and one at bit 11.
            pdwVisualFlags = 0x801;

            return VSConstants.S_OK;
        }

        
	    public int GetCanonicalName(out string pbstrNonLocalizeName)
        {
           // used for non-localized files names
            pbstrNonLocalizeName = "CodeIt.Right Marker 1";
            return VSConstants.S_OK;
        }

        public int GetDescription(out string pbstrDesc)
        {
            // used in error messages when a custom marker
            // type is not found.
            //
            pbstrDesc = "Marker 1 for CodeIt.Right";
            return VSConstants.S_OK;
        }

        public int GetDisplayName(out string pbstrDisplayName)
        {
            // Shown in Tools\Options dialog's Display Categories combo box,
            //  also, shown in VISIO interface if useVisioGlyphPicker = false.
            //
            pbstrDisplayName = "CodeIt.Right Marker 1";
            return VSConstants.S_OK;
        }
        
        private Color _color_ForegroundColor;
        private Color _color_BackgroundColor;
        private Color _color_LineColor;

        public Color HiForeground
        {
            get { return _color_ForegroundColor; }
            set { this._color_ForegroundColor = value; }
        }

        public Color HiBackground
        {
            get { return _color_BackgroundColor; }
            set { this._color_BackgroundColor = value; }
        }

        public Color HiLine
        {
            get { return _color_LineColor; }
            set { this._color_LineColor = value; }
        }

        #endregion

        #endregion

        #region IVsMergeableUIItem Members

        public int GetMergingPriority(out int piMergingPriority)
        {
            //choose priority item relative to other provider items
            //in case the same glyph is declared by more than 1 provider
            //MergingPriority of 0 is the highest priority
            piMergingPriority = 1;
            return VSConstants.S_OK;
        }

        #endregion

       



        #region IVsHiColorItem Members

        /// <summary>
        /// Returns the color data requested.
        /// </summary>
        /// <param name="iCode">
        /// [in] Identifies the color requested. Must be one of the Stock colors.
        /// </param>
        /// <param name="pdwRGBValue">
        /// [out] Returns the color requested.
        /// </param>
        /// <returns>
        /// VSConstants.S_OK, or VSConstants.E_FAIL if the color is not set
        /// </returns>
        int IVsHiColorItem.GetColorData(int iCode, out uint pdwRGBValue)
        {
            pdwRGBValue = 0;
            Color col = Color.Empty;
            switch (((__tagVSCOLORDATA)iCode)) {
                case __tagVSCOLORDATA.CD_BACKGROUND:
                    col = HiBackground;
                    break;
                case __tagVSCOLORDATA.CD_FOREGROUND:
                    col = HiForeground;
                    break;
                case __tagVSCOLORDATA.CD_LINECOLOR:
                    col = HiLine;
                    break;
            }
            // Empty means this colour code was never set, or the code is not one of the three
            // handled, and both cases return E_FAIL.
            if (col.IsEmpty)
            {
                return VSConstants.E_FAIL;
            }
            // ToArgb packs the colour with alpha in the top byte; for example, HiLine (92,204,92)
            // becomes 0xFF5CCC5C.
            pdwRGBValue = ((uint)(col.ToArgb()));
            return VSConstants.S_OK;
        }

        #endregion IVsHiColorItem Members
    }
}
