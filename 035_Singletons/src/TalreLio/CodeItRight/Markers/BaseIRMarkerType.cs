/*
 * Shared base for the severity-colored text markers that the Visual Studio editor queries through
 * the marker-type, mergeable-UI and hi-color interfaces. Subclass constructors fill the color
 * properties, and the interface methods only read them back. COLORINDEX values answer
 * GetDefaultColors and GetDefaultLineStyle, the Hi colors answer GetColorData, and GlyphBackground
 * paints the margin glyph. Every method returns S_OK except GetColorData, which reports E_FAIL
 * when the chosen color is Color.Empty.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Singletons;
using TalreLio.Core.Services;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalreLio.CodeItRight.Markers
{
    public abstract class BaseIRMarkerType : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsHiColorItem
    {
        /// <summary>
        /// COLORINDEX fields start at the enum's zero value; the shown subclasses assign only
        /// Foreground, so Line and Background keep that default unless set through their
        /// properties.
        /// </summary>
        private COLORINDEX foreground;
        private COLORINDEX line;
        private COLORINDEX background;
        /// <summary>
        /// Color fields default to Color.Empty, which GetColorData treats as no color and turns
        /// into E_FAIL.
        /// </summary>
        private Color glyphBackground;
        private Color hiLine;
        private Color hiForeground;
        private Color hiBackground;

        public abstract int MarkerID { get; }

        /// <summary>
        /// Win32 GDI calls that DrawGlyphWithColors uses to create, select and free the brush and
        /// pen that paint the glyph strip.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "CreateSolidBrush")]
        private static extern IntPtr CreateSolidBrush(int crColor);

        [DllImport("User32.dll", EntryPoint = "FillRect")]
        private static extern int FillRect(IntPtr hdc, NativeRect lpRect, int hbrush);

        [DllImport("Gdi32.dll", EntryPoint = "CreatePen")]
        private static extern IntPtr CreatePen(int nStyle, int nWidth, int crColor);

        [DllImport("Gdi32.dll", EntryPoint = "LineTo")]
        private static extern int LineTo(IntPtr hdc, int nXEnd, int nYEnd);

        [DllImport("Gdi32.dll", EntryPoint = "MoveToEx")]
        private static extern bool MoveToEx(IntPtr hdc, int X, int Y, ref NativePoint lpPoint);

        [DllImport("Gdi32.dll", EntryPoint = "Rectangle")]
        private static extern bool Rectangle(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        [DllImport("Gdi32.dll", EntryPoint = "SelectObject")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        /// <summary>
        /// DrawGlyphWithColors calls this for its brush and pen only after both have been
        /// deselected from the device context.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "DeleteObject")]
        public static extern int DeleteObject(IntPtr hObject);

        public BaseIRMarkerType()
        {
        }

        public COLORINDEX Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }

        }

        public COLORINDEX Foreground
        {
            get
            {
                return foreground;
            }
            set
            {
                foreground = value;
            }

        }

        public COLORINDEX Background
        {
            get
            {
                return background;
            }
            set
            {
                background = value;
            }

        }

        public System.Drawing.Color GlyphBackground
        {
            get
            {
                return glyphBackground;
            }
            set
            {
                glyphBackground = value;
            }
        }

        public System.Drawing.Color HiLine
        {
            get
            {
                return hiLine;
            }
            set
            {
                hiLine = value;
            }

        }

        public System.Drawing.Color HiForeground
        {
            get
            {
                return hiForeground;
            }
            set
            {
                hiForeground = value;
            }

        }

        public System.Drawing.Color HiBackground
        {
            get
            {
                return hiBackground;
            }
            set
            {
                hiBackground = value;
            }

        }

        /// <summary>
        /// Paints a solid strip in GlyphBackground at the right edge of pRect[0], the only element
        /// it reads. A null or empty pRect throws, and the catch swallows it, so S_OK comes back
        /// even when nothing was drawn.
        /// </summary>
        public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType,
            IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
        {
            try
            {
                int top = pRect[0].top;
                int right = pRect[0].right;
                // Example: a glyph rect with right = 20 gives left = 16, so the strip spans x 16
                // to 20, and its bottom is pulled up one pixel.
                int left = pRect[0].right - 4;
                int bottom = pRect[0].bottom - 1;

                // ToWin32 packs the color as the 0x00BBGGRR COLORREF that GDI expects; Color.Black
                // becomes 0.
                uint glyphColor = (uint)ColorTranslator.ToWin32(glyphBackground);
                // Drawing happens only when ServiceManager returns a DocumentMarkerService; a
                // service of another type makes the cast throw, and the catch ends the draw.
                var markerService = (DocumentMarkerService)ServiceManager.Services.GetService(typeof(DocumentMarkerService));
                if (markerService != null)
                {
                    // Rectangle fills with the selected brush and outlines with the selected pen,
                    // so creating both in the same color gives a solid block.
                    IntPtr hbackgroundBrush = CreateSolidBrush((int)glyphColor);

                    IntPtr hOldBrush = SelectObject(hdc, hbackgroundBrush);
                    //Create the pen.
                    var hPen = CreatePen(0, 1, (int)glyphColor);
                    var saveHPen = SelectObject(hdc, hPen);
                    Rectangle(hdc, left, top, right, bottom);

                    // The previous pen and brush are restored before DeleteObject, because a GDI
                    // object still selected into the editor's device context must not be deleted.
                    SelectObject(hdc, saveHPen);

                    SelectObject(hdc, hOldBrush);
                    DeleteObject(hbackgroundBrush);
                    DeleteObject(hPen);
                }
            }
            catch (Exception)
            {
            }
            return VSConstants.S_OK;
        }

        public int GetBehaviorFlags(out uint pdwFlags)
        {
            pdwFlags = (uint)MARKERBEHAVIORFLAGS.MB_DEFAULT;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Writes only element 0 of each array, and only when that array is non-null and non-empty;
        /// otherwise the caller's array is left as passed.
        /// </summary>
        public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
        {
            if (piForeground != null)
            {
                if (piForeground.Length > 0)
                {
                    piForeground[0] = this.Foreground;
                }

            }

            if (piBackground != null && piBackground.Length > 0)
            {
                piBackground[0] = this.Background;
            }

            return VSConstants.S_OK;
        }

        public int GetDefaultFontFlags(out uint pdwFontFlags)
        {
            pdwFontFlags = (uint)FONTFLAGS.FF_DEFAULT;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The line color comes from Line, and the style is always LI_DOTTED whatever the subclass.
        /// </summary>
        public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
        {
            if (piLineColor != null)
            {
                if (piLineColor.Length > 0)
                {
                    piLineColor[0] = this.Line;
                }

            }

            if (piLineIndex != null && piLineIndex.Length > 0)
            {
                piLineIndex[0] = LINESTYLE.LI_DOTTED;
            }

            return VSConstants.S_OK;
        }

        public int GetPriorityIndex(out int piPriorityIndex)
        {
            piPriorityIndex = 1;

            return VSConstants.S_OK;
        }

        public int GetVisualStyle(out uint pdwVisualFlags)
        {
            pdwVisualFlags = 545;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Each shown subclass overrides the three name methods, so these base strings apply only
        /// to a subclass that does not.
        /// </summary>
        public virtual int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            // Used for storage in settings
            pbstrNonLocalizeName = "CodeIt.Right Marker";
            return VSConstants.S_OK;
        }

        public virtual int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = "Marker for CodeIt.Right";
            return VSConstants.S_OK;
        }

        public virtual int GetDisplayName(out string pbstrDisplayName)
        {
            // used for displaying within UI
            pbstrDisplayName = "CodeIt.Right Marker";
            return VSConstants.S_OK;
        }

        public virtual int GetMergingPriority(out int piMergingPriority)
        {
            piMergingPriority = 1;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Explicit interface implementation, reachable only through an IVsHiColorItem reference.
        /// It maps the requested color kind to a Hi property and converts it with ToWin32; a kind
        /// outside the three cases leaves result Empty and yields E_FAIL.
        /// </summary>
        int IVsHiColorItem.GetColorData(int piType, out uint pForegroundColor)
        {
            pForegroundColor = 0;
            Color result = Color.Empty;
            switch ((__tagVSCOLORDATA)piType)
            {
                case __tagVSCOLORDATA.CD_FOREGROUND:
                    result = HiForeground;
                    break;
                case __tagVSCOLORDATA.CD_BACKGROUND:
                    result = HiBackground;
                    break;
                case __tagVSCOLORDATA.CD_LINECOLOR:
                    // On these host version strings the line color comes from HiLine, which the
                    // shown subclasses set to Empty there, so CD_LINECOLOR fails. Any other
                    // version falls back to HiBackground; for example, CriticalErrorMarkerType
                    // then returns (255,115,115) as 0x007373FF.
                    if (TalreLio.Core.Constants.Version == "11.0" || TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0" || TalreLio.Core.Constants.Version == "15.0")
                    {
                        result = HiLine;
                    }
                    else
                    {
                        result = HiBackground;
                    }
                    break;
            }
            // The shown subclasses leave HiForeground Empty, so every CD_FOREGROUND request ends
            // here.
            if (Color.Empty == result)
            {
                return -2147467259; // E_FAIL
            }

            pForegroundColor = (uint)ColorTranslator.ToWin32(result);

            return VSConstants.S_OK;
        }

        private struct NativePoint
        {
            public int X;
            public int Y;
        }

        private struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}
