/*
 * StyleCop marker type that implements the editor marker interfaces directly instead of deriving
 * from BaseIRMarkerType, so it has no color properties and no hi-color support. Its glyph is a
 * bitmap from MarkerImages, drawn at the top-left corner of the glyph rectangle. The color and
 * line-style queries leave their arrays untouched. It reports marker id 8 and merging priority 0,
 * where the base-derived markers report 1.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Singletons;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalreLio.CodeItRight.Markers
{
    [Guid("C3DF5D7E-9226-4C8F-9E1C-DCF74710C0FF")]
    public sealed class StyleCopMarkerType : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem
    {
        /// <summary>
        /// Static initializers run in textual order, so _instance is built before violationImage is
        /// loaded; the empty constructor doesn't read the image, so the order has no effect.
        /// </summary>
        private static StyleCopMarkerType _instance = new StyleCopMarkerType();

        public static StyleCopMarkerType Instance
        {
            get { return _instance; }
        }

        public StyleCopMarkerType()
        {
        }

        public int MarkerID
        {
            get { return 8; }
        }

        /// <summary>
        /// One Bitmap, loaded once, shared by every instance and every draw call.
        /// </summary>
        private static readonly Bitmap violationImage = 
            MarkerImages.StyleCopViolation;

        /// <summary>
        /// Only pRect[0] is read, and the image is drawn at its native size at (left, top); any
        /// exception, including one from an empty pRect, is swallowed and S_OK is returned.
        /// </summary>
        public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType,
            IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
        {
            try
            {
                int top = pRect[0].top;
                int right = pRect[0].right;
                int left = pRect[0].left;
                int bottom = pRect[0].bottom;
                using (Graphics graphics = Graphics.FromHdc(hdc))
                {
                    // Changes the shared bitmap itself, making pixels that match Color.Empty
                    // transparent before each draw.
                    violationImage.MakeTransparent(Color.Empty);
                    graphics.DrawImage(violationImage, left, top);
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
        /// Returns S_OK without writing either array, so the caller keeps whatever values it passed
        /// in.
        /// </summary>
        public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
        {
            return VSConstants.S_OK;
        }

        public int GetDefaultFontFlags(out uint pdwFontFlags)
        {
            pdwFontFlags = (uint)FONTFLAGS.FF_DEFAULT;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Like GetDefaultColors, this leaves both arrays as passed.
        /// </summary>
        public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
        {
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

        public int GetCanonicalName(out string pbstrNonLocalizeName)
        {
            // Used for storage in settings
            pbstrNonLocalizeName = "CodeIt.Right StyleCop Marker";
            return VSConstants.S_OK;
        }

        public int GetDescription(out string pbstrDesc)
        {
            pbstrDesc = "CodeIt.Right StyleCop Marker";
            return VSConstants.S_OK;
        }

        public int GetDisplayName(out string pbstrDisplayName)
        {
            // used for displaying within UI
            pbstrDisplayName = "CodeIt.Right StyleCop Marker";
            return VSConstants.S_OK;
        }

        public int GetMergingPriority(out int piMergingPriority)
        {
            piMergingPriority = 0;
            return VSConstants.S_OK;
        }
    }
}
