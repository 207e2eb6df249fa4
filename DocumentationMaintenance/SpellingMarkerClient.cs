using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
	/// <summary>
	/// A text marker definition. Defines the color of documentation maintenance markers.
	/// </summary>
	[Guid("1AD6EC1D-EF0D-4967-9FA8-E5CC36252E49")]
	internal class MaintenanceMarkerType :
			IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsHiColorItem
	{
		/// <summary>
		/// Colours left unset stay Color.Empty, and GetColorData then reports them as 0.
		/// </summary>
		private Color foreColor;
		private Color backColor;
		private Color lineColor;

		/// <summary>
		/// Initializes a new instance of the <see cref="MaintenanceMarkerType"/> class.
		/// </summary>
		public MaintenanceMarkerType()
		{
			// Only the line colour is set; foreground and background stay Color.Empty. WindowFrame
			// is a system colour, so ToOle later yields a system-colour reference with the high
			// bit set rather than a plain RGB value.
			LineColor = SystemColors.WindowFrame;
		}

		/// <summary>
		/// The single, static instance of the <see cref="MaintenanceMarkerType"/> class.
		/// </summary>
		private static MaintenanceMarkerType instance = new MaintenanceMarkerType();

		public Color ForegroundColor
		{
			get { return foreColor; }

			set { foreColor = value; }
		}

		public Color BackgroundColor
		{
			get { return backColor; }

			set { backColor = value; }
		}

		public Color LineColor
		{
			get { return lineColor; }

			set { lineColor = value; }
		}

		/// <summary>
		/// Gets the single, static instance of the <see cref="MaintenanceMarkerType"/>
		/// class.
		/// </summary>
		/// <value>Single instance of the <see cref="MaintenanceMarkerType"/> class.</value>
		public static MaintenanceMarkerType Instance
		{
			get
			{
				return instance;
			}
		}
	
		#region IVsTextMarkerType Members

		/// <summary>
		/// Begins a paint operation of marker glyphs in an unregistered margin.
		/// </summary>
		/// <param name="hdc">[in] Handle to the device context of the margin being
		/// painted.</param>
		/// <param name="pRect">[in] Pointer to a RECT structure that defines the area
		/// being painted upon.</param>
		/// <param name="iMarkerType">[in] Marker type of the marker being drawn.</param>
		/// <param name="pMarkerColors">[in] Pointer to an
		/// <see cref="IVsTextMarkerColorSet"/> object that contains the colors used to
		/// paint the marker.</param>
		/// <param name="dwGlyphDrawFlags">[in] Bitwise combination of the
		/// values that specify the type of border rectangle being drawn.</param>
		/// <param name="iLineHeight">[in] Specifies the line height, in pixels, for the
		/// particular TextView.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// </returns>
		public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType,
			IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
		{
			// Paints nothing in the margin but still reports success.
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Defines the default behavior for the marker.
		/// </summary>
		/// <param name="pdwFlags">[out] Bitwise combination of
		/// flags that define marker behavior.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// If it fails, it returns an error code.</returns>
		public int GetBehaviorFlags(out uint pdwFlags)
		{
			pdwFlags = 0;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Allows the package to provide a 256 color fallback, when DWMERGE_CANMERGE or
		/// DWMERGE_ONLYCOLORSMERGEABLE flags are not set.
		/// </summary>
		/// <param name="piForeground">[out] Specifies the default foreground
		/// <see cref="COLORINDEX"/> value.</param>
		/// <param name="piBackground">[out] Specifies the default background COLORINDEX
		/// value.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// If it fails, it returns an error code.</returns>
		public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
		{
			// Leaves both arrays untouched and only reports success, unlike the spelling type,
			// which fills in default colours.
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Indicates the default font flags that you want to use for the marker.
		/// </summary>
		/// <param name="pdwFontFlags">[out] Bitwise combination of the <see cref="FONTFLAGS"/>
		/// values that represent font flags.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// If it fails, it returns an error code.</returns>
		public int GetDefaultFontFlags(out uint pdwFontFlags)
		{
			pdwFontFlags = 0;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Allows the package to provide a line style fallback when DWMERGE_CANMERGE or
		/// DWMERGE_ONLYCOLORSMERGEABLE flags are not set.
		/// </summary>
		/// <param name="piLineColor">[out] Contains the line color to use when using line
		/// styles.</param>
		/// <param name="piLineIndex">[out] Contains the line style index that tells
		/// Visual Studio what thickness and dash pattern to use when drawing the line.
		/// </param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// If it fails, it returns an error code.</returns>
		public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
		{
			// Assumes piLineIndex has at least one element; piLineColor is left untouched.
			piLineIndex[0] = LINESTYLE.LI_NONE;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Returns the priority used to sort marker types when the list of package-
		/// defined marker types is returned.
		/// </summary>
		/// <param name="piPriorityIndex">[out] Contains an integer that specifies the
		/// sorting priority used when returning lists of marker types introduced within
		/// an <see cref="IVsPackageDefinedTextMarkerType"/> object.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// If it fails, it returns an error code.</returns>
		public int GetPriorityIndex(out int piPriorityIndex)
		{
			// Both marker types report priority 1, so this value alone does not rank one above the
			// other.
			piPriorityIndex = 1;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Defines the visual appearance of the marker.
		/// </summary>
		/// <param name="pdwVisualFlags">[out] Bitwise combination of
		/// flags that define visual behavior of markers.
		/// </param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// If it fails, it returns an error code.</returns>
		public int GetVisualStyle(out uint pdwVisualFlags)
		{
			pdwVisualFlags = 0;
			return VSConstants.S_OK;
		}

		#endregion

		#region IVsMergeableUIItem Members

		/// <summary>
		/// Gets the non-localizable name or unique identifier for the marker.
		/// </summary>
		/// <param name="pbstrNonLocalizeName">[out] Non-localized name of this
		/// marker.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// </returns>
		public int GetCanonicalName(out string pbstrNonLocalizeName)
		{
			// Canonical name, description and display name share one fixed, unlocalized string. It
			// differs from the spelling marker's string, so the two items stay distinct.
			pbstrNonLocalizeName = "GhostDoc Pro Documentation Maintenance Marker";
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Gets the text of an item.
		/// </summary>
		/// <param name="pbstrDesc">[out] Description of the marker item.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// </returns>
		public int GetDescription(out string pbstrDesc)
		{
			pbstrDesc = "GhostDoc Pro Documentation Maintenance Marker";
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Gets the localized display name of the item.
		/// </summary>
		/// <param name="pbstrDisplayName">[out] Display name of the marker item.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// </returns>
		public int GetDisplayName(out string pbstrDisplayName)
		{
			pbstrDisplayName = "GhostDoc Pro Documentation Maintenance Marker";
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Returns the priority for a marker type when merging lists of marker types.
		/// </summary>
		/// <param name="piMergingPriority">[out] Priority of this marker type.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// </returns>
		public int GetMergingPriority(out int piMergingPriority)
		{
			// Equal to the spelling marker's merging priority.
			piMergingPriority = 1;
			return VSConstants.S_OK;
		}

		#endregion

		#region IVsHiColorItem Members

		int IVsHiColorItem.GetColorData(int iIndex, out uint pdwRGB)
		{
			pdwRGB = 0U;
			Color c = Color.Empty;
			// Any index other than the three handled ones leaves c as Color.Empty and still
			// returns S_OK.
			switch((__tagVSCOLORDATA)iIndex)
			{
			case __tagVSCOLORDATA.CD_FOREGROUND:
				c = ForegroundColor;
				break;
			case __tagVSCOLORDATA.CD_BACKGROUND:
				c = BackgroundColor;
				break;
			case __tagVSCOLORDATA.CD_LINECOLOR:
				c = LineColor;
				break;
			}

			// ToOle packs colours as 0x00BBGGRR, so red (255, 0, 0) becomes 0x000000FF.
			// Color.Empty has all components zero and is not a system colour, so it gives 0.
			pdwRGB = (uint)ColorTranslator.ToOle(c);
			return VSConstants.S_OK;
		}

		#endregion

		private struct Rect2
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		private struct Point2
		{
			public int X;
			public int Y;
		}
	}

	/// <summary>
	/// A text marker definition. Defines the color of spelling markers.
	/// </summary>
	[Guid("3803ED0C-68CE-4664-B255-884C0E5B1CC8")]
	internal class SpellingMarkerType :
			IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsHiColorItem
	{
		private Color foreColor;
		private Color backColor;
		private Color lineColor;

		[DllImport("gdi32", EntryPoint = "CreateSolidBrush")]
		private static extern IntPtr CreateSolidBrush(int color);

		[DllImport("User32.dll", EntryPoint = "FillRect")]
		private static extern int FillRect(IntPtr hdc, Rect2 rect, int brush);

		[DllImport("Gdi32.dll", EntryPoint = "CreatePen")]
		private static extern IntPtr CreatePen(int style, int width, int color);

		[DllImport("Gdi32.dll", EntryPoint = "LineTo")]
		private static extern int LineTo(IntPtr hdc, int x, int y);

		[DllImport("Gdi32.dll", EntryPoint = "MoveToEx")]
		private static extern bool MoveToEx(IntPtr hdc, int x, int y, ref Point2 point);

		[DllImport("Gdi32.dll", EntryPoint = "Rectangle")]
		private static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);

		[DllImport("Gdi32.dll", EntryPoint = "SelectObject")]
		private static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

		[DllImport("gdi32", EntryPoint = "DeleteObject")]
		public static extern int DeleteObject(IntPtr obj);

		/// <summary>
		/// Initializes a new instance of the <see cref="SpellingMarkerType"/> class.
		/// </summary>
		public SpellingMarkerType()
		{
			// This runs once, when the static instance is built on first use of the type, so later
			// changes to the setting are not picked up here. The property service must already be
			// registered at that point. An exception here surfaces as TypeInitializationException
			// on every access to Instance. The setting holds an HTML colour string, and the
			// default is ToHtml(Color.Red), which is the name "Red".
			Color color = ColorTranslator.FromHtml(((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("SpellingErrorColor", ColorTranslator.ToHtml(Color.Red)));
			// Only the line colour comes from the setting; foreground and background stay
			// Color.Empty.
			LineColor = color;
		}

		/// <summary>
		/// The single, static instance of the <see cref="SpellingMarkerType"/> class.
		/// </summary>
		private static SpellingMarkerType instance = new SpellingMarkerType();

		public Color ForegroundColor
		{
			get { return foreColor; }

			set { foreColor = value; }
		}

		public Color BackgroundColor
		{
			get { return backColor; }

			set { backColor = value; }
		}

		public Color LineColor
		{
			get { return lineColor; }

			set { lineColor = value; }
		}

		/// <summary>
		/// Gets the single, static instance of the <see cref="SpellingMarkerType"/>
		/// class.
		/// </summary>
		/// <value>Single instance of the <see cref="SpellingMarkerType"/> class.</value>
		public static SpellingMarkerType Instance
		{
			get
			{
				return instance;
			}
		}

		#region IVsTextMarkerType Members

		public int DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType,
			IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
		{
			return VSConstants.S_OK;
		}

		public int GetBehaviorFlags(out uint pdwFlags)
		{
			pdwFlags = 0;
			return VSConstants.S_OK;
		}

		public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
		{
			// Each array is filled only when it is present and non-empty. A null or empty array is
			// skipped without error.
			if (piForeground != null && piForeground.Length > 0)
				piForeground[0] = COLORINDEX.CI_DARKGREEN;

			if (piBackground != null && piBackground.Length > 0)
				piBackground[0] = COLORINDEX.CI_WHITE;

			return VSConstants.S_OK;
		}

		public int GetDefaultFontFlags(out uint pdwFontFlags)
		{
			pdwFontFlags = 0;
			return VSConstants.S_OK;
		}

		public int GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
		{
			// Assumes piLineIndex has at least one element; piLineColor is left untouched.
			piLineIndex[0] = LINESTYLE.LI_NONE;
			return VSConstants.S_OK;
		}

		public int GetPriorityIndex(out int piPriorityIndex)
		{
			piPriorityIndex = 1;
			return VSConstants.S_OK;
		}

		public int GetVisualStyle(out uint pdwVisualFlags)
		{
			pdwVisualFlags = 0;
			return VSConstants.S_OK;
		}

		#endregion

		#region IVsMergeableUIItem Members

		public int GetCanonicalName(out string pbstrNonLocalizeName)
		{
			// Must stay different from the maintenance marker's name so the two mergeable items do
			// not collide.
			pbstrNonLocalizeName = "GhostDoc Pro Spelling Marker";
			return VSConstants.S_OK;
		}

		public int GetDescription(out string pbstrDesc)
		{
			pbstrDesc = "GhostDoc Pro Spelling Marker";
			return VSConstants.S_OK;
		}

		public int GetDisplayName(out string pbstrDisplayName)
		{
			pbstrDisplayName = "GhostDoc Pro Spelling Marker";
			return VSConstants.S_OK;
		}

		public int GetMergingPriority(out int piMergingPriority)
		{
			piMergingPriority = 1;
			return VSConstants.S_OK;
		}

		#endregion

		#region IVsHiColorItem Members

		int IVsHiColorItem.GetColorData(int iIndex, out uint pdwRGB)
		{
			pdwRGB = 0U;
			Color c = Color.Empty;
			switch((__tagVSCOLORDATA)iIndex)
			{
			case __tagVSCOLORDATA.CD_FOREGROUND:
				c = ForegroundColor;
				break;
			case __tagVSCOLORDATA.CD_BACKGROUND:
				c = BackgroundColor;
				break;
			case __tagVSCOLORDATA.CD_LINECOLOR:
				c = LineColor;
				break;
			}

			// Same packing as the maintenance type, so the default red is reported as 0x000000FF.
			pdwRGB = (uint)ColorTranslator.ToOle(c);
			return VSConstants.S_OK;
		}

		#endregion

		private struct Point2
		{
			public int X;
			public int Y;
		}

		private struct Rect2
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}
	}

	/// <summary>
	/// Represents a marker type provider.
	/// </summary>
	[Guid("05EAE6C4-F309-4A78-BBA9-755568FFFF17")]
	internal class MarkerTypeProvider : IVsTextMarkerTypeProvider
	{
		#region IVsTextMarkerTypeProvider Members

		/// <summary>
		/// Returns a text marker type instance associated with the unique identifier.
		/// </summary>
		/// <param name="pguidMarker">[in] GUID of a marker type introduced within a
		/// package.</param>
		/// <param name="ppMarkerType">[out, retval] An
		/// <see cref="IVsPackageDefinedTextMarkerType"/> object that represents a marker
		/// of the specified type. If no object exists for the corresponding GUID,
		/// returns <c>null</c>.</param>
		/// <returns>If the method succeeds, it returns <see cref="VSConstants.S_OK"/>.
		/// If it fails, it returns an error code.</returns>
		public int GetTextMarkerType(ref Guid pguidMarker,
			out IVsPackageDefinedTextMarkerType ppMarkerType)
		{
			// Cleared first so that an unknown id yields null. The method still returns S_OK in
			// that case, so callers must check for null rather than the return code.
			ppMarkerType = null;

			// Both branches hand out the shared singletons, so every marker of one type shares a
			// single colour set.
			if (pguidMarker == ComponentIdentifiers.GuidValue4)
				ppMarkerType = SpellingMarkerType.Instance;
			else if (pguidMarker == ComponentIdentifiers.GuidValue5)
				ppMarkerType = MaintenanceMarkerType.Instance;

			return VSConstants.S_OK;
		}

		#endregion
	}
}
