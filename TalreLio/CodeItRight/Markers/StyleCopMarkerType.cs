/*
 * Defines an editor text-marker type that draws a bitmap glyph from IconResources and reports
 * fixed names and priorities to Visual Studio. A single shared instance is exposed through
 * Instance. The bitmap is loaded once into a static field that every draw uses. The default-color
 * and line-style queries return success without writing to the caller's arrays.
 */
using System;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using System.Runtime.InteropServices;
using TalreLio.Core.Services;
using System.Drawing;
using Analysis;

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
	[Guid("C3DF5D7E-9226-4C8F-9E1C-DCF74710C0FF")]
	public sealed class StyleCopMarkerType : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem
	{
		private static StyleCopMarkerType provider = new StyleCopMarkerType();

		/// <summary>
		/// Loaded once for the type; MakeTransparent in DrawGlyphWithColors changes this shared
		/// bitmap in place on every draw.
		/// </summary>
		private static readonly Bitmap glyphBitmap = IconResources.StyleCopViolation;

		public static StyleCopMarkerType Instance => provider;

		public int MarkerID => 8;

		public int DrawGlyphWithColors(
			IntPtr hdc,
			RECT[] pRect,
			int iMarkerType,
			IVsTextMarkerColorSet pMarkerColors,
			uint dwGlyphDrawFlags,
			int iLineHeight)
		{
			int top, right, left, bottom;
			try
			{
				top = pRect[0].top;
				right = pRect[0].right;
				left = pRect[0].left;
				bottom = pRect[0].bottom;

				// The bitmap is drawn at its own size from the rectangle's top-left corner, so one
				// larger than the glyph area is not shrunk to fit.
				var g = Graphics.FromHdc(hdc);
				try
				{
					glyphBitmap.MakeTransparent(Color.White);
					g.DrawImageUnscaled(glyphBitmap, left, top);
				}
				finally
				{
					// The Graphics wrapper is disposed even if drawing throws; the outer catch
					// then swallows the exception and S_OK is returned.
					if (g != null)
						g.Dispose();
				}
			}
			catch (Exception)
			{
			}
			return VSConstants.S_OK;
		}

		public int GetBehaviorFlags(out uint pdwFlags)
		{
			pdwFlags = 0;
			return VSConstants.S_OK;
		}

		public int GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
		{
			return VSConstants.S_OK;
		}

		public int GetDefaultFontFlags(out uint pdwFontFlags)
		{
			pdwFontFlags = 0;
			return VSConstants.S_OK;
		}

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
			pdwVisualFlags = 0x221;
			return VSConstants.S_OK;
		}

		#region IVsMergableUIItem Implementation

		public int GetCanonicalName(out string pbstrNonLocalizeName)
		{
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
			pbstrDisplayName = "CodeIt.Right StyleCop Marker";
			return VSConstants.S_OK;
		}

		public int GetMergingPriority(out int piMergingPriority)
		{
			// Merging priority 0 here, whereas CustomMarker2Type reports 1.
			piMergingPriority = 0;
			return VSConstants.S_OK;
		}

		#endregion
	}
}
