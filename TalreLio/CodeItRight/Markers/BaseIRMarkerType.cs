using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Analysis;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Markers
{
    /// <summary>
    /// This is the shared base for the package-defined marker types. It holds the colour indexes
    /// and the high-colour values. It draws a margin glyph as a filled strip 4 pixels wide at the
    /// right edge of the glyph rectangle. Subclasses supply MarkerID and the names, and set the
    /// colours in their constructors.
    /// </summary>
    public abstract class BaseIRMarkerType : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsHiColorItem
    {
        #region Color and Format Properties
        
        /// <summary>
        /// The indexes default to the first COLORINDEX value and the Color fields default to
        /// Color.Empty until a subclass sets them. GetColorData returns E_FAIL for any of them that
        /// is still empty.
        /// </summary>
        private COLORINDEX lineColor;
        private COLORINDEX foregroundColor;
        private COLORINDEX backgroundColor;
        private Color hiLine;
        private Color hiForeground;
        private Color hiBackground;
        private Color glyphBackground;

        /// <summary>
        /// Gets or sets the line color index for the current marker.
        /// </summary>
        /// <value>The line color.</value>
        public COLORINDEX Line
        {
            get { return lineColor; }
            set { lineColor = value; }
        }

        /// <summary>
        /// Gets or sets the foreground color index for the current marker.
        /// </summary>
        /// <value>The foreground color index.</value>
        public COLORINDEX Foreground
        {
            get { return foregroundColor; }
            set { foregroundColor = value; }
        }

        /// <summary>
        /// Gets or sets the background color index for the current marker.
        /// </summary>
        /// <value>The background color index.</value>
        public COLORINDEX Background
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        /// <summary>
        /// Gets or sets the color for the glyph in the left scrap margin.
        /// </summary>
        /// <value>The color of the glyph background.</value>
        public Color GlyphBackground
        {
            get { return glyphBackground; }
            set { glyphBackground = value; }
        }

        /// <summary>
        /// Gets or sets the hi line color for the current marker.
        /// </summary>
        /// <value>The hi line.</value>
        public Color HiLine
        {
            get { return hiLine; }
            set { hiLine = value; }
        }
        
        /// <summary>
        /// Gets or sets the hi foreground color for the current marker.
        /// </summary>
        /// <value>The hi foreground.</value>
        public Color HiForeground
        {
            get { return hiForeground; }
            set { hiForeground = value; }
        }

        /// <summary>
        /// Gets or sets the hi back ground color for the current marker.
        /// </summary>
        /// <value>The hi back ground.</value>
        public Color HiBackground
        {
            get { return hiBackground; }
            set { hiBackground = value; }
        }

        #endregion
        
        #region IVsPackageDefinedTextMarkerType Members

        /// <summary>
        /// Gets the correct ID for the current marker.
        /// </summary>
        /// <value>A unique ID for the type of the marker.</value>
        public abstract int MarkerID { get; }
        
        /// <summary>
        /// Draws a glyphs.
        /// </summary>
        /// <param name="hdc">The hdc.</param>
        /// <param name="pRect">The p rect.</param>
        /// <param name="iMarkerType">Type of the i marker.</param>
        /// <param name="pMarkerColors">The p marker colors.</param>
        /// <param name="dwGlyphDrawFlags">The dw glyph draw flags.</param>
        /// <param name="iLineHeight">Height of the i line.</param>
        /// <seealso cref="IVsCustomTextMarkerType.DrawGlyphWithColors"/>
        public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType, IVsTextMarkerColorSet pMarkerColors,
                                       uint dwGlyphDrawFlags, int iLineHeight)
        {
            try
            {
                // The glyph is a 4-pixel strip on the right of the rectangle. For a rect with
                // right = 20, the strip covers left = 16 to right = 20, from top to bottom.
                const int glyphX = 4;
                int top = pRect[0].top;
                int right = pRect[0].right;
                int left = pRect[0].right - glyphX;
                int bottom = pRect[0].bottom;
                // GDI expects a COLORREF. ToWin32 packs the colour in that format. For example,
                // (255, 115, 115) becomes 0x007373FF.
                var gbg = ColorTranslator.ToWin32(this.glyphBackground);
                // Nothing is drawn unless the marker service is registered. The call still returns
                // S_OK in that case.
                var markerService = (InstantReviewMarkerService)ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));

                if(markerService != null)
                {
                    // The same colour is used for the brush fill and the 1-pixel solid pen (style
                    // 0), so the rectangle border matches its interior.
                    IntPtr brushHandle = BaseIRMarkerType.CreateSolidBrush(gbg);
                    IntPtr oldBrush = BaseIRMarkerType.SelectObject(hdc, brushHandle);
                    IntPtr penHandle = BaseIRMarkerType.CreatePen(0, 1, gbg);
                    IntPtr oldPen = BaseIRMarkerType.SelectObject(hdc, penHandle);

                    BaseIRMarkerType.Rectangle(hdc, left, top, right, bottom);

                    // The original pen and brush are put back into the DC before the new ones are
                    // deleted. A GDI object must not be deleted while it is still selected into a
                    // DC.
                    BaseIRMarkerType.SelectObject(hdc, oldPen);
                    BaseIRMarkerType.SelectObject(hdc, oldBrush);

                    BaseIRMarkerType.DeleteObject(brushHandle);
                    BaseIRMarkerType.DeleteObject(penHandle);
                }
            }
            catch (Exception)
            {
            }
            
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the behavior flags.
        /// </summary>
        /// <param name="pdwFlags">The pdw flags.</param>
        /// <seealso cref="IVsTextMarkerType.GetBehaviorFlags"/>
        public int GetBehaviorFlags(out uint pdwFlags)
        {
            // Zero means no extra behaviour flags.
            pdwFlags = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the default colors.
        /// </summary>
        /// <param name="piForeground">Color index for the marker's foreground color.</param>
        /// <param name="piBackground">Color index for the marker's background color.</param>
        /// <seealso cref="IVsTextMarkerType.GetDefaultColors"/>
        public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
        {
            // The editor may pass null or empty arrays. Only slot 0 is filled, and only when it
            // exists. The same applies to the other array outputs below.
            if (piForeground != null)
            {
                if (piForeground.Length > 0)
                {
                    piForeground[0] = Foreground;
                }
            }

            if (piBackground != null && piBackground.Length > 0)
            {
                piBackground[0] = Background;
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the default font flags.
        /// </summary>
        /// <param name="pdwFontFlags">The pdw font flags.</param>
        /// <seealso cref="IVsTextMarkerType.GetDefaultFontFlags"/>
        public int GetDefaultFontFlags(out uint pdwFontFlags)
        {
            pdwFontFlags = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the default line style.
        /// </summary>
        /// <param name="piLineColor">Color index for the marker's line color.</param>
        /// <param name="piLineIndex">The pi line index.</param>
        /// <seealso cref="IVsTextMarkerType.GetDefaultLineStyle"/>
        public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
        {
            if (piLineColor != null)
            {
                if (piLineColor.Length > 0)
                {
                    piLineColor[0] = Line;
                }
            }
            
            if (piLineIndex != null && piLineIndex.Length > 0)
            {
                // Every derived marker uses a dotted line style. Only the line colour varies by
                // type.
                piLineIndex[0] = LINESTYLE.LI_DOTTED; 
            }
            
            return VSConstants.S_OK;
        }
        
        /// <summary>
        /// Gets the index of the priority.
        /// </summary>
        /// <param name="piPriorityIndex">Index of the pi priority.</param>
        /// <seealso cref="IVsTextMarkerType.GetPriorityIndex"/>
        public int GetPriorityIndex(out int piPriorityIndex)
        {
            // All marker types share priority 1, so none of them is ranked above another by this
            // value.
            piPriorityIndex = 1;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the visual style.
        /// </summary>
        /// <param name="pdwVisualFlags">The pdw visual flags.</param>
        /// <seealso cref="IVsTextMarkerType.GetVisualStyle"/>
        public int GetVisualStyle(out uint pdwVisualFlags)
        {
            // This is a fixed set of visual flags shared by all derived types. Changing it changes
            // how every marker is drawn.
            pdwVisualFlags = 819u;
            return VSConstants.S_OK;
        }
        
        /// <summary>
        /// Gets the canonical name of the marker.
        /// </summary>
        /// <param name="pbstrNonLocalizeName">The non localized name of the marker.</param>
        /// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>. If it fails, it returns an error code.</returns>
        public virtual int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            pbstrNonLocalizeName = "CodeIt.Right Marker";
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the description of the marker.
        /// </summary>
        /// <param name="pbstrDesc">The description.</param>
        /// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>. If it fails, it returns an error code.</returns>
        public virtual int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = "Marker for CodeIt.Right";
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the display name of the marker.
        /// </summary>
        /// <param name="pbstrDisplayName">The display name.</param>
        /// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>. If it fails, it returns an error code.</returns>
        public virtual int GetDisplayName(out string pbstrDisplayName)
        {
            pbstrDisplayName = "CodeIt.Right Marker";
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Gets the merging priority of the marker.
        /// </summary>
        /// <param name="piMergingPriority">The merging priority.</param>
        /// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>. If it fails, it returns an error code.</returns>
        public virtual int GetMergingPriority(out int piMergingPriority)
        {
            // The merging priority is also fixed at 1 for every type unless a subclass overrides
            // it.
            piMergingPriority = 1;
            return VSConstants.S_OK;
        }
        #endregion
    
        #region IVsHiColorItem Members

        /// <summary>
        /// Gets the color date.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="pDisplayData">The display data.</param>
        int IVsHiColorItem.GetColorData(int item, out uint pDisplayData)
        {
            // The output is zero unless a supported colour is found.
            pDisplayData = 0;
            Color color = Color.Empty;
            
            // Items outside background, foreground and line colour leave the colour empty, so the
            // method returns E_FAIL.
            switch ((__tagVSCOLORDATA)item)
            {
                case __tagVSCOLORDATA.CD_BACKGROUND:
                    color = HiBackground;
                    break;
                case __tagVSCOLORDATA.CD_FOREGROUND:
                    color = HiForeground;
                    break;
                case __tagVSCOLORDATA.CD_LINECOLOR:
                    // On these version prefixes the line takes the background colour, so it blends
                    // into the highlight. Otherwise HiLine is used.
                    if (TalreLio.Core.Constants.Version.StartsWith("11.0") ||
                        TalreLio.Core.Constants.Version.StartsWith("12.0") || 
                        TalreLio.Core.Constants.Version.StartsWith("14.0") ||
                        TalreLio.Core.Constants.Version.StartsWith("15.0"))
                    {
                        color = HiBackground;
                        break;
                    }
                    
                    color = HiLine;
                    break;
            }

            // This also fails when the selected property was never set. For example, HiLine is
            // left empty on versions outside the prefixes in the derived constructor.
            if(color == Color.Empty)
            {
                return VSConstants.E_FAIL;
            }

            // The value is returned as a Win32 COLORREF, with red in the low byte.
            pDisplayData = (uint) ColorTranslator.ToWin32(color);

            return VSConstants.S_OK;
        }

        #endregion

        /// <summary>
        /// The point.
        /// </summary>
        private struct Point2
        {
            /// <summary>
            /// The x.
            /// </summary>
            public int X;

            /// <summary>
            /// The y.
            /// </summary>
            public int Y;
        }

        /// <summary>
        /// The bounds.
        /// </summary>
        private struct Bounds
        {
            /// <summary>
            /// The left.
            /// </summary>
            public int Left;

            /// <summary>
            /// The top.
            /// </summary>
            public int Top;

            /// <summary>
            /// The right.
            /// </summary>
            public int Right;

            /// <summary>
            /// The bottom.
            /// </summary>
            public int Bottom;
        }

        #region WinAPI Functions
    
        /// <summary>
        /// Creates the solid brush.
        /// </summary>
        /// <param name="crColor">Color of the cr.</param>
        [DllImport("gdi32")]
        private static extern IntPtr CreateSolidBrush(int crColor);

        /// <summary>
        /// Fills the rect.
        /// </summary>
        /// <param name="hDC">The h DC.</param>
        /// <param name="lpRect">The lp rect.</param>
        /// <param name="hBrush">The h brush.</param>
        [DllImport("User32.dll")]
        private static extern int FillRect(IntPtr hDC, Bounds lpRect, int hBrush);

        /// <summary>
        /// Creates the pen.
        /// </summary>
        /// <param name="nPenStyle">The n pen style.</param>
        /// <param name="nWidth">The n width.</param>
        /// <param name="nColor">The n color.</param>
        [DllImport("Gdi32.dll")]
        private static extern IntPtr CreatePen(int nPenStyle, int nWidth, int nColor);

        /// <summary>
        /// Lines to.
        /// </summary>
        /// <param name="hDc">The h dc.</param>
        /// <param name="nData">The n data.</param>
        /// <param name="bData">The b data.</param>
        [DllImport("Gdi32.dll")]
        private static extern int LineTo(IntPtr hDc, int nData, int bData);

        /// <summary>
        /// Moves to ex.
        /// </summary>
        /// <param name="hdc">The hdc.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="lpPoint">The lp point.</param>
        [DllImport("Gdi32.dll")]
        private static extern bool MoveToEx(IntPtr hdc, int x, int y, ref Point2 lpPoint);

        /// <summary>
        /// Rectangles the specified HDC.
        /// </summary>
        /// <param name="hdc">The HDC.</param>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="right">The right.</param>
        /// <param name="bottom">The bottom.</param>
        [DllImport("Gdi32.dll")]
        private static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);

        /// <summary>
        /// Selects the object.
        /// </summary>
        /// <param name="hdc">The hdc.</param>
        /// <param name="hgdiobj">The hgdiobj.</param>
        [DllImport("Gdi32.dll")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        /// <summary>
        /// Deletes the object.
        /// </summary>
        /// <param name="hObject">The object handle.</param>
        [DllImport("gdi32")]
        public static extern int DeleteObject(IntPtr hObject);

        #endregion
    }
}
