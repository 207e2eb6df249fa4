/*
 * Defines an editor text-marker type that draws its glyph as a thin colored bar. It reports its
 * names, priorities and default colors to Visual Studio through the package-defined marker,
 * mergeable UI item and high-color item interfaces. A single shared instance is exposed through
 * Instance. The COLORINDEX properties feed the default color and line-style queries, while the
 * Color properties feed GetColorData, which converts them to Win32 color values. Drawing happens
 * only while an InstantReviewMarkerService is registered with the service manager, and it uses GDI
 * calls directly on the supplied device context.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using Analysis;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace TalreLio.CodeItRight.Markers
{
	/// <summary>
	/// Provides a text marker type for markers bound to a particular span of text.
	/// </summary>
	/// <remarks>
	/// 	<para>Clients creating their own text marker types should define a package-defined text marker type by deriving
	///     from IVsPackageDefinedTextMarkerType and implementing the member functions.</para>
	/// 	<para>The methods on package-defined markers are invoked on the main UI thread.</para>
	/// </remarks>
	[Guid("DFF4EED1-0C95-4C30-AF21-BE13563A10A7")]
	public sealed class CustomMarker2Type : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsHiColorItem
	{
		#region Struct definitions

		/// <summary>
		/// Mirrors the Win32 RECT layout of four ints in left, top, right, bottom order.
		/// </summary>
		private struct NativeRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		private struct NativePoint
		{
			public int X;
			public int Y;
		}

		#endregion

		#region Dlls to create brush, pen, and object, and to fill, etc.

		[DllImport("gdi32")]
		private static extern IntPtr CreateSolidBrush(int crColor);

		[DllImport("gdi32")]
		public static extern int DeleteObject(IntPtr hObject);

		[DllImport("User32.dll")]
		private static extern int FillRect(IntPtr hDC, NativeRect lprc, int hbr);

		[DllImport("Gdi32.dll")]
		private static extern IntPtr CreatePen(int Style, int nWidth, int Color);

		[DllImport("Gdi32.dll")]
		private static extern int LineTo(IntPtr hdc, int downX, int downY);

		[DllImport("Gdi32.dll")]
		private static extern bool MoveToEx(IntPtr hdc, int upX, int upY, ref NativePoint p);

		[DllImport("Gdi32.dll")]
		private static extern bool Rectangle(IntPtr hdc, int iLeftRect, int iTopRect,
			int iRightRect, int iBottomRect);

		[DllImport("Gdi32.dll")]
		private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);

		#endregion

		#region Private Data Members

		/// <summary>
		/// Default color indices returned by GetDefaultColors and GetDefaultLineStyle; they hold
		/// the enum's zero value until assigned.
		/// </summary>
		private COLORINDEX line;
		private COLORINDEX foreground;
		private COLORINDEX background;

		/// <summary>
		/// Full colors reported by GetColorData; a field left as Color.Empty makes that request
		/// fail.
		/// </summary>
		private Color hiLine;
		private Color hiForeground;
		private Color hiBackground;

		#endregion

		#region Constructor

		public CustomMarker2Type()
		{
			// Only the line color gets a value here, so foreground and background stay Color.Empty
			// and GetColorData fails for indices 0 and 1 unless they are set later.
			HiLine = Color.FromArgb(0x5C, 0xCC, 0x5C);
		}

		#endregion

		/// <summary>
		/// Shared instance returned by Instance, created when the class is first used.
		/// </summary>
		private static CustomMarker2Type provider = new CustomMarker2Type();

		#region Properties

		public COLORINDEX Line
		{
			get => line;
			set => line = value;
		}

		public COLORINDEX Foreground
		{
			get => foreground;
			set => foreground = value;
		}

		public COLORINDEX Background
		{
			get => background;
			set => background = value;
		}

		public Color HiLine
		{
			get => hiLine;
			set => hiLine = value;
		}

		public Color HiForeground
		{
			get => hiForeground;
			set => hiForeground = value;
		}

		public Color HiBackground
		{
			get => hiBackground;
			set => hiBackground = value;
		}

		public static CustomMarker2Type Instance => provider;

		#endregion

		#region IVsPackageDefinedTextMarkerType implementation 

		public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType, IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
		{
			int top, right, left, bottom;
			uint iColor, iMarkerColor;
			try
			{
				top = pRect[0].top;
				right = pRect[0].right;
				// The bar is 4 pixels wide and hugs the right edge of the glyph area: with right =
				// 20 it spans x 16 to 20, from top to bottom.
				left = pRect[0].right - 4;
				bottom = pRect[0].bottom;

				var mm =
	(InstantReviewMarkerService)TalreLio.Core.Services.ServiceManager.Services.GetService(
		typeof(InstantReviewMarkerService));

				// Without the service nothing is drawn, yet the method still returns S_OK.
				if (mm != null)
				{
					var result = 0;
					// The foreground colour of the editor's marker color set; the bar then
					// follows the user's configured marker color.
					result = pMarkerColors.GetMarkerColors(iMarkerType, out iColor, out iMarkerColor);

					// The brush fills the rectangle and the pen draws its one-pixel outline, both
					// in the same color, so the bar appears solid.
					var brush = CreateSolidBrush((int)iColor);
					var oldbrush = SelectObject(hdc, brush);

					var pen = CreatePen(0, 1, (int)iColor);
					var oldpen = SelectObject(hdc, pen);

					var result1 = Rectangle(hdc, left, top, right, bottom);

					// The original pen and brush are put back before the new ones are deleted,
					// because GDI objects still selected into a device context should not be
					// deleted.
					var oldobj = SelectObject(hdc, oldpen);
					var oldobj1 = SelectObject(hdc, oldbrush);

					var result2 = DeleteObject(brush);
					var result3 = DeleteObject(pen);
				}
			}
			catch (Exception)
			{
			}
			// Any exception, such as one from a null or empty pRect array, is swallowed and S_OK
			// is returned.
			return VSConstants.S_OK;
		}

		public int GetBehaviorFlags(out uint pdwFlags)
		{
			pdwFlags = 0;
			return VSConstants.S_OK;
		}

		public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
		{
			// Only the first element is written, and only when the array is non-null and
			// non-empty; otherwise the call still succeeds.
			if (piForeground != null)
				if (piForeground.Length > 0)
					piForeground[0] = Foreground;
			if (piBackground != null)
				if (piBackground.Length > 0)
					piBackground[0] = Background;
			return VSConstants.S_OK;
		}

		public int GetDefaultFontFlags(out uint pdwFontFlags)
		{
			pdwFontFlags = 0;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Reports Line as the color and a solid line style, under the same first-element rule as
		/// GetDefaultColors.
		/// </summary>
		public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
		{
			if (piLineColor != null)
			{
				if (piLineColor.Length > 0)
					piLineColor[0] = Line;
			}
			if (piLineIndex != null)
			{
				if (piLineIndex.Length > 0)
					piLineIndex[0] = LINESTYLE.LI_SOLID;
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
			pdwVisualFlags = 0x901;
			return VSConstants.S_OK;
		}

		#endregion

		#region IVsMergableUIItem implementation 

		public int GetCanonicalName(out string pbstrNonLocalizeName)
		{
			pbstrNonLocalizeName = "CodeIt.Right Marker 2";
			return VSConstants.S_OK;
		}

		public int GetDescription(out string pbstrDesc)
		{
			pbstrDesc = "Marker 2 for CodeIt.Right";
			return VSConstants.S_OK;
		}

		public int GetDisplayName(out string pbstrDisplayName)
		{
			pbstrDisplayName = "CodeIt.Right Marker 2";
			return VSConstants.S_OK;
		}

		public int GetMergingPriority(out int piMergingPriority)
		{
			piMergingPriority = 1;
			return VSConstants.S_OK;
		}

		#endregion

		#region IVsHiColorItem implementation

		/// <summary>
		/// Index 0 is foreground, 1 background and 2 line; any other index leaves the color empty,
		/// so c stays 0 and a negative (failed) HRESULT is returned.
		/// </summary>
		int IVsHiColorItem.GetColorData(int a, out uint c)
		{
			c = 0;

			var color = System.Drawing.Color.Empty;
			switch (a)
			{
				case 1:
					color = hiBackground; break;
				case 0:
					color = hiForeground; break;
				case 2:
					color = hiLine; break;
			}

			if (color.IsEmpty) return -2147467259;

			// ToWin32 puts red in the low byte and blue in the high byte, so the default HiLine
			// (0x5C, 0xCC, 0x5C) becomes 0x005CCC5C.
			c = (uint)System.Drawing.ColorTranslator.ToWin32(color);
			return 0;
		}
		#endregion

	}
}
