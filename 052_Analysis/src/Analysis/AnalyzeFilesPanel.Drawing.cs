namespace Analysis
{
	using System;
	using System.Drawing;

	internal sealed partial class AnalyzeFilesPanel : System.Windows.Forms.UserControl
	{
		#region Methods
		/// <summary>
		/// Hyperlink look for a tab. Every branch ends with the same DefaultableBoolean.True call
		/// that the first step set to False, so a tab restyled from plain text ends up in the same
		/// state whichever version branch runs.
		/// </summary>
		private void ApplyTabStyle(Infragistics.Win.UltraWinTabControl.UltraTab tab)
		{
			var theme = (ThemeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService));
			SelfHolder023.ccb5042269a559d2f82228c68a55c0537(FilterAccessor.ccb5042269a559d2f82228c68a55c0537(StaticHolder007.ccb5042269a559d2f82228c68a55c0537(tab)), Infragistics.Win.DefaultableBoolean.False);
			SelfHolder085.ccb5042269a559d2f82228c68a55c0537(OverlayHolder.ccb5042269a559d2f82228c68a55c0537(tab), theme.GetHyperlinkColor());
			// On the listed versions "11.0" through "15.0" the tab takes its colour from mainTabs,
			// so it follows the host theme. Any other version, including "10.0", uses the
			// hyperlink colour from the theme service instead.
			if (StaticHolder064.cb5aa1e1d66d0fe9e5d3b600e571717c8(TalreLio.Core.Constants.Version, "11.0")
				|| StaticHolder064.cb5aa1e1d66d0fe9e5d3b600e571717c8(TalreLio.Core.Constants.Version, "12.0")
				|| StaticHolder064.cb5aa1e1d66d0fe9e5d3b600e571717c8(TalreLio.Core.Constants.Version, "14.0")
				|| StaticHolder064.cb5aa1e1d66d0fe9e5d3b600e571717c8(TalreLio.Core.Constants.Version, "15.0"))
			{
				SelfHolder085.ccb5042269a559d2f82228c68a55c0537(StaticHolder007.ccb5042269a559d2f82228c68a55c0537(tab), SelfHolder073.ccb5042269a559d2f82228c68a55c0537(MenuHolder.ccb5042269a559d2f82228c68a55c0537(mainTabs)));
				SelfHolder023.ccb5042269a559d2f82228c68a55c0537(FilterAccessor.ccb5042269a559d2f82228c68a55c0537(StaticHolder007.ccb5042269a559d2f82228c68a55c0537(tab)), Infragistics.Win.DefaultableBoolean.True);
			}
			else
			{
				SelfHolder085.ccb5042269a559d2f82228c68a55c0537(StaticHolder007.ccb5042269a559d2f82228c68a55c0537(tab), theme.GetHyperlinkColor());
				SelfHolder023.ccb5042269a559d2f82228c68a55c0537(FilterAccessor.ccb5042269a559d2f82228c68a55c0537(StaticHolder007.ccb5042269a559d2f82228c68a55c0537(tab)), Infragistics.Win.DefaultableBoolean.True);
			}
		}
		/// <summary>
		/// Does nothing when plainText is false: no hyperlink styling is restored here, so callers
		/// must call ApplyTabStyle to switch back.
		/// </summary>
		private void ApplyPlainTextTabStyle(Infragistics.Win.UltraWinTabControl.UltraTab tab, bool plainText)
		{
			if (plainText)
			{
				var theme = (ThemeService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ThemeService));
				SelfHolder085.ccb5042269a559d2f82228c68a55c0537(OverlayHolder.ccb5042269a559d2f82228c68a55c0537(tab), theme.GetPlainTextForeColor());
				SelfHolder085.ccb5042269a559d2f82228c68a55c0537(StaticHolder007.ccb5042269a559d2f82228c68a55c0537(tab), theme.GetPlainTextForeColor());
				SelfHolder023.ccb5042269a559d2f82228c68a55c0537(FilterAccessor.ccb5042269a559d2f82228c68a55c0537(StaticHolder007.ccb5042269a559d2f82228c68a55c0537(tab)), Infragistics.Win.DefaultableBoolean.False);
				// Version "10.0" gets the theme's plain-text back colour as well. Versions not
				// listed in either branch keep only the fore colours set above.
				if (StaticHolder064.cb5aa1e1d66d0fe9e5d3b600e571717c8(TalreLio.Core.Constants.Version, "11.0")
				|| StaticHolder064.cb5aa1e1d66d0fe9e5d3b600e571717c8(TalreLio.Core.Constants.Version, "12.0")
				|| StaticHolder064.cb5aa1e1d66d0fe9e5d3b600e571717c8(TalreLio.Core.Constants.Version, "14.0")
				|| StaticHolder064.cb5aa1e1d66d0fe9e5d3b600e571717c8(TalreLio.Core.Constants.Version, "15.0"))
				{
					SelfHolder085.ccb5042269a559d2f82228c68a55c0537(StaticHolder007.ccb5042269a559d2f82228c68a55c0537(tab), SelfHolder073.ccb5042269a559d2f82228c68a55c0537(MenuHolder.ccb5042269a559d2f82228c68a55c0537(mainTabs)));
				}
				else if (StaticHolder064.cb5aa1e1d66d0fe9e5d3b600e571717c8(TalreLio.Core.Constants.Version, "10.0"))
				{
					Color backColor = theme.GetPlainTextBackColor();
					Color foreColor = theme.GetPlainTextForeColor();
					SelfHolder085.ccb5042269a559d2f82228c68a55c0537(OverlayHolder.ccb5042269a559d2f82228c68a55c0537(tab), backColor);
					SelfHolder085.ccb5042269a559d2f82228c68a55c0537(StaticHolder007.ccb5042269a559d2f82228c68a55c0537(tab), foreColor);
				}
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Rebuilds the filter labels from the stored settings. A disabled setting always hides its
		/// label. An enabled date setting whose stored value is null leaves its label exactly as it
		/// was before this call.
		/// </summary>
		internal void LoadAnalyzeOptions()
		{
			var settings = (PageCacheLoader)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(PageCacheLoader));
			bool relDateEnabled = settings.GetProperty("EnableAnalyzeFilesAfterRelDate", false);
			string relative;
			// The relative-date label is only shown when the stored text passes the check against
			// zero below, so an enabled setting with an empty value hides the label.
			if (relDateEnabled)
			{
				relative = (string)settings.GetProperty("ModifiedSinceRel", (object)null);
				if (relative != null)
				{
					// The same caption is set as both the label text and its tooltip, so a
					// truncated label still shows the full filter.
					SelfHolder095.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(modifiedSinceRelLabel), SingletonHolder0832.cb5aa1e1d66d0fe9e5d3b600e571717c8("Analyze files modified ", relative));
					SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(modifiedSinceRelLabel), relative != null && (SingletonHolder0913.ccb5042269a559d2f82228c68a55c0537(relative) > 0));
					c8f50e5c109d5dfa128bda41a2511a7a8.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(modifiedSinceRelLabel), SingletonHolder0832.cb5aa1e1d66d0fe9e5d3b600e571717c8("Analyze files modified ", relative));
				}
			}
			else
			{
				SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(modifiedSinceRelLabel), false);
			}

			bool dateEnabled = settings.GetProperty("EnableAnalyzeFilesAfter", false);
			if (dateEnabled)
			{
				// A null date skips every update below, so the label keeps its earlier text and
				// visibility.
				DateTime? modifiedSince = (DateTime?)settings.GetProperty("ModifiedSinceDate", (object)null);
				if (modifiedSince != null)
				{
					DateTime captionDate = InstanceHolder0583.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref modifiedSince);
					SelfHolder095.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(excludedLabel), SingletonHolder0832.cb5aa1e1d66d0fe9e5d3b600e571717c8("Analyze files modified since ", StaticHolder129.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref captionDate)));
					SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(excludedLabel), modifiedSince != null && modifiedSince.HasValue);
					DateTime toolTipDate = InstanceHolder0583.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref modifiedSince);
					c8f50e5c109d5dfa128bda41a2511a7a8.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(excludedLabel), SingletonHolder0832.cb5aa1e1d66d0fe9e5d3b600e571717c8("Analyze files modified since ", StaticHolder129.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref toolTipDate)));
				}
			}
			else
			{
				SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(excludedLabel), false);
			}

			// The three file-set filters follow one pattern: a fixed caption, a visible label and
			// a matching tooltip when on, and a hidden label when off. These settings default to
			// false when missing.
			if (settings.GetProperty("OpenedFiles", false))
			{
				SelfHolder095.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(filesLabel), "Analyze opened files");
				SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(filesLabel), true);
				c8f50e5c109d5dfa128bda41a2511a7a8.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(filesLabel), "Analyze opened files");
			}
			else
			{
				SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(filesLabel), false);
			}

			if (settings.GetProperty("CheckedOutFiles", false))
			{
				SelfHolder095.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(checkedOutFilesLabel), "Analyze checked out files");
				SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(checkedOutFilesLabel), true);
				c8f50e5c109d5dfa128bda41a2511a7a8.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(checkedOutFilesLabel), "Analyze checked out files");
			}
			else
			{
				SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(checkedOutFilesLabel), false);
			}

			if (settings.GetProperty("SpecifiedFiles", false))
			{
				SelfHolder095.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(projectsLabel), "Analyze specified files");
				SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(projectsLabel), true);
				c8f50e5c109d5dfa128bda41a2511a7a8.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(projectsLabel), "Analyze specified files");
			}
			else
			{
				SelfHolder027.ccb5042269a559d2f82228c68a55c0537(SingletonHolder0502.ccb5042269a559d2f82228c68a55c0537(projectsLabel), false);
			}
		}
		#endregion

		#region Auxiliary classes
		/// <summary>
		/// Builds closed outlines whose selected corners are rounded and whose other corners stay
		/// square. Abstract with a protected constructor, so only the static factories are used.
		/// </summary>
		private abstract class RoundedPath
		{
			#region Nested declarations
			/// <summary>
			/// Flag values, so corners combine with bitwise OR; All is 1|2|4|8.
			/// </summary>
			public enum RoundedCorners
			{
				None = 0,
				TopLeft = 1,
				TopRight = 2,
				BottomRight = 4,
				BottomLeft = 8,
				All = 15
			}
			#endregion

			#region Constructors and Destructors
			protected RoundedPath()
			{
			}
			#endregion

			#region Public methods
			/// <summary>
			/// Traces the outline clockwise from the top-left corner. Each corner branch ends at
			/// the point where the next straight edge begins, which keeps the figure continuous.
			/// Example: x=0, y=0, width=100, height=20, radius=5 gives innerLeft=5, innerRight=95,
			/// innerTop=5, innerBottom=15, diameter=10, arcLeft=89, arcTop=9.
			/// </summary>
			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(int x, int y, int width, int height, int radius, RoundedCorners corners)
			{
				int right = x + width;
				int bottom = y + height;
				int innerRight = right - radius;
				int innerBottom = bottom - radius;
				int innerLeft = x + radius;
				int innerTop = y + radius;
				int diameter = radius * 2;
				// The extra -1 keeps the right and bottom arcs inside width and height. In the
				// example the top-right arc spans 89..99, not 90..100.
				int arcLeft = right - diameter - 1;
				int arcTop = bottom - diameter - 1;
				System.Drawing.Drawing2D.GraphicsPath path = SingletonHolder0173.cb5aa1e1d66d0fe9e5d3b600e571717c8();
				SingletonHolder0122.ccb5042269a559d2f82228c68a55c0537(path);
				// Corners are tested in the order top-left, top-right, then the two bottom
				// corners, matching the order the edges are traced. Reordering these blocks would
				// break the path's continuity.
				if ((1 & (int)corners) == 1)
				{
					SelfHolder035.ccb5042269a559d2f82228c68a55c0537(path, x, y, diameter, diameter, 180f, 90f);
				}
				else
				{
					// A square corner is drawn as two lines meeting at the true corner point, so
					// the straight edges still join at the inset points.
					InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, x, innerTop, x, y);
					InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, x, y, innerLeft, y);
				}

				InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, innerLeft, y, innerRight, y);
				if ((2 & (int)corners) == 2)
				{
					SelfHolder035.ccb5042269a559d2f82228c68a55c0537(path, arcLeft, y, diameter, diameter, 270f, 90f);
				}
				else
				{
					InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, innerRight, y, right, y);
					InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, right, y, right, innerTop);
				}

				InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, right, innerTop, right, innerBottom);
				if ((8 & (int)corners) == 8)
				{
					SelfHolder035.ccb5042269a559d2f82228c68a55c0537(path, arcLeft, arcTop, diameter, diameter, 0f, 90f);
				}
				else
				{
					InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, right, innerBottom, right, bottom);
					InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, right, bottom, innerRight, bottom);
				}

				InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, innerRight, bottom, innerLeft, bottom);
				if ((4 & (int)corners) == 4)
				{
					SelfHolder035.ccb5042269a559d2f82228c68a55c0537(path, x, arcTop, diameter, diameter, 90f, 90f);
				}
				else
				{
					InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, innerLeft, bottom, x, bottom);
					InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, x, bottom, x, innerBottom);
				}

				// The left edge returns to innerTop, where the first corner began, before the
				// figure is closed.
				InstanceHolder0703.ccb5042269a559d2f82228c68a55c0537(path, x, innerBottom, x, innerTop);
				c3c63ce8530288a610dfd8e8cd342d383.ccb5042269a559d2f82228c68a55c0537(path);
				return path;
			}

			/// <summary>
			/// The Rectangle overloads pass the rectangle's own position and size on, so they match
			/// the int overloads exactly.
			/// </summary>
			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(System.Drawing.Rectangle rect, int radius, RoundedCorners corners)
			{
				return CreateRoundedPath(BannerToken.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), RouteHolder.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), InstanceHolder112.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), InstanceHolder1123.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), radius, corners);
			}

			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(int x, int y, int width, int height, int radius)
			{
				return CreateRoundedPath(x, y, width, height, radius, RoundedCorners.All);
			}

			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(System.Drawing.Rectangle rect, int radius)
			{
				return CreateRoundedPath(BannerToken.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), RouteHolder.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), InstanceHolder112.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), InstanceHolder1123.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), radius);
			}

			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(int x, int y, int width, int height)
			{
				// The default radius of 5 is the same one BaselineDrawFilter uses.
				return CreateRoundedPath(x, y, width, height, 5);
			}

			public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(System.Drawing.Rectangle rect)
			{
				return CreateRoundedPath(BannerToken.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), RouteHolder.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), InstanceHolder112.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), InstanceHolder1123.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect));
			}
			#endregion
		}

		/// <summary>
		/// Outlines toolbar labels tied to baseline filters with a rounded border.
		/// </summary>
		private sealed class BaselineDrawFilter : Infragistics.Win.IUIElementDrawFilter
		{
			#region Fields
			private bool isMouseOver;
			#endregion

			#region Constructors and Destructors
			public BaselineDrawFilter()
			{
				IsMouseOver = false;
			}
			#endregion

			#region Public methods
			/// <summary>
			/// Only labels whose text compares greater in size than "BaselineFilter" and also
			/// passes the check against that name are filtered, so a label whose text is exactly
			/// "BaselineFilter" is never outlined. Every other element returns None and is drawn
			/// normally.
			/// </summary>
			public Infragistics.Win.DrawPhase GetPhasesToFilter(ref Infragistics.Win.UIElementDrawParams pDrawParams)
			{
				var labelElement = DefaultHolder084.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref pDrawParams) as Infragistics.Win.UltraWinToolbars.LabelToolUIElement;
				if (labelElement != null)
				{
					if (!StringChecker.cb5aa1e1d66d0fe9e5d3b600e571717c8(InstanceHolder140.ccb5042269a559d2f82228c68a55c0537(InstanceHolder061.ccb5042269a559d2f82228c68a55c0537(labelElement))))
					{
						if (SingletonHolder0913.ccb5042269a559d2f82228c68a55c0537(InstanceHolder140.ccb5042269a559d2f82228c68a55c0537(InstanceHolder061.ccb5042269a559d2f82228c68a55c0537(labelElement))) > SingletonHolder0913.ccb5042269a559d2f82228c68a55c0537("BaselineFilter"))
						{
							if (SingletonHolder0943.ccb5042269a559d2f82228c68a55c0537(InstanceHolder140.ccb5042269a559d2f82228c68a55c0537(InstanceHolder061.ccb5042269a559d2f82228c68a55c0537(labelElement)), "BaselineFilter"))
							{
								return Infragistics.Win.DrawPhase.BeforeDrawImage;
							}
						}
					}
				}

				return Infragistics.Win.DrawPhase.None;
			}

			public bool DrawElement(Infragistics.Win.DrawPhase drawPhase, ref Infragistics.Win.UIElementDrawParams pDrawParams)
			{
				var rect = SingletonHolder047.ccb5042269a559d2f82228c68a55c0537(DefaultHolder084.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref pDrawParams));
				// Moves the top down by one pixel and shortens the height by two, so the border
				// sits inside the element's vertical bounds.
				var path = AnalyzeFilesPanel.RoundedPath.CreateRoundedPath(BannerToken.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), RouteHolder.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect) + 1, InstanceHolder112.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect), InstanceHolder1123.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref rect) - 2, 5);
				cd8188e2772b8dc7ced222ea966587f2f.ccb5042269a559d2f82228c68a55c0537(c925d73b32ba541f1b0bd79c3f7a8de43.cb5aa1e1d66d0fe9e5d3b600e571717c8(ref pDrawParams), Coin.cb5aa1e1d66d0fe9e5d3b600e571717c8(), path);
				// Returning true tells Infragistics that this phase was handled, so the default
				// image drawing is skipped for these labels.
				return true;
			}
			#endregion

			#region Properties
			public bool IsMouseOver
			{
				get
				{
					return isMouseOver;
				}

				set
				{
					isMouseOver = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// Claims the AfterDrawElement phase and returns true from DrawElement, so the default
		/// drawing for that phase is suppressed on any element it is attached to.
		/// </summary>
		private sealed class NullDrawFilter : Infragistics.Win.IUIElementDrawFilter
		{
			#region Constructors and Destructors
			public NullDrawFilter()
			{
			}
			#endregion

			#region Public methods
			public bool DrawElement(Infragistics.Win.DrawPhase drawPhase, ref Infragistics.Win.UIElementDrawParams drawParams)
			{
				return true;
			}

			public Infragistics.Win.DrawPhase GetPhasesToFilter(ref Infragistics.Win.UIElementDrawParams drawParams)
			{
				return Infragistics.Win.DrawPhase.AfterDrawElement;
			}
			#endregion
		}
		#endregion

		#region Delegates
		private delegate void CancelPressedHandler(bool subscribeOnCancelPressed);

		private delegate void TabAction(Infragistics.Win.UltraWinTabControl.UltraTab tab);

		private delegate void TabCaptionCallback(Infragistics.Win.UltraWinTabControl.UltraTab tab, string text);

		private delegate void RulesLoadedHandler(TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection newDataSource, bool fromStorage);
		#endregion
	}
}
