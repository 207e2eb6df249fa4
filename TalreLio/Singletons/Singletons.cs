/*
 * Supplies editor-margin glyphs that mark rule violations. ViolationMarkData pairs a violation
 * with a file and a location, read from either a text line marker or an edit point, and defines
 * equality on rule name, file, line and column. ViolationMarkGlyph draws a mark in one of two
 * ways: as three narrow bars colored by severity, or, when the mark type is zero, as a 16-pixel
 * status image from the shared GlyphImageCache instance. Clicking a bar glyph passes its mark to a
 * MarkerStore for navigation. ViewControlHost separately registers a help control with the
 * resource service and hosts it in a frame.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace Singletons
{
	/// <summary>
	/// The given control is hosted only when a ResourceService is registered; otherwise the frame
	/// is built with no control.
	/// </summary>
	internal sealed class ViewControlHost : FramedViewControl
	{
		public ViewControlHost(Analysis.RuleHelpControl resource, System.Drawing.Color backColor)
			: base(backColor)
		{
			var service = (ResourceService)ServiceManager.Services.GetService(typeof(ResourceService));
			if ((object)service != null)
			{
				Analysis.RuleHelpControl control;
				// One control instance becomes both the service's current resource and this
				// frame's content.
				service.Resource = control = resource;
				base.Control = control;
			}
		}
	}

	/// <summary>
	/// Loads three status bitmaps once in the constructor and builds a new 16×16 WPF image from one
	/// of them on each request.
	/// </summary>
	internal sealed class GlyphImageCache
	{
		public GlyphImageCache()
		{
			infoBitmap = GetStatusBitmap(StatusKind.Idle);
			pauseBitmap = GetStatusBitmap(StatusKind.Active);
			forwardBitmap = GetStatusBitmap(StatusKind.Closed);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static GlyphImageCache GetInstance()
		{
			if ((object)instance == null)
			{
				instance = new GlyphImageCache();
			}

			return instance;
		}

		/// <summary>
		/// Active maps to the pause bitmap, Closed to the forward bitmap and any other status to
		/// the info bitmap. The chosen bitmap is PNG-encoded and decoded at 16×16, and a new Image
		/// element is returned on every call.
		/// </summary>
		public System.Windows.Controls.Image CreateGlyphImage(StatusKind status)
		{
			System.Drawing.Bitmap bitmap = null;
			System.Windows.Media.Imaging.BitmapImage bitmapImage;
			System.Windows.Controls.Image image;
			switch (status)
			{
				case StatusKind.Active:
				bitmap = pauseBitmap;
				break;
				case StatusKind.Closed:
				bitmap = forwardBitmap;
				break;
				default:
				bitmap = infoBitmap;
				break;
			}

			bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
			bitmapImage.BeginInit();
			bitmapImage.DecodePixelWidth = 16;
			bitmapImage.DecodePixelHeight = 16;
			// StreamSource must be set between BeginInit and EndInit; ToImageStream rewinds the
			// stream to position 0 so decoding starts at the PNG header.
			bitmapImage.StreamSource = ToImageStream(bitmap);
			bitmapImage.EndInit();
			image = new System.Windows.Controls.Image();
			image.Height = 16d;
			image.Width = 16d;
			image.Source = bitmapImage;
			return image;
		}

		/// <summary>
		/// Uses the same status-to-bitmap mapping as CreateGlyphImage, reading from MarkerImages.
		/// </summary>
		private System.Drawing.Bitmap GetStatusBitmap(StatusKind status)
		{
			switch (status)
			{
				case StatusKind.Active:
				return MarkerImages.Pause;
				case StatusKind.Closed:
				return MarkerImages.Forward;
				default:
				return MarkerImages.Info;
			}

		}

		/// <summary>
		/// OnLoad reads all pixels while the stream is still open, so closing it in finally leaves
		/// the frame usable; Freeze makes the frame immutable.
		/// </summary>
		private static System.Windows.Media.Imaging.BitmapSource ToBitmapSource(System.Drawing.Bitmap bitmap)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				stream.Position = 0;
				var frame = System.Windows.Media.Imaging.BitmapFrame.Create(stream, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
				frame.Freeze();
				return frame;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}

			}

		}

		/// <summary>
		/// The stream is left open at position 0 so the reader sees the whole PNG.
		/// </summary>
		private static System.IO.Stream ToImageStream(System.Drawing.Bitmap bitmap)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			stream.Position = 0;
			return stream;
		}

		private static GlyphImageCache instance;

		/// <summary>
		/// Bitmaps for the default, Active and Closed statuses, set once in the constructor.
		/// </summary>
		private System.Drawing.Bitmap infoBitmap;

		private System.Drawing.Bitmap pauseBitmap;

		private System.Drawing.Bitmap forwardBitmap;
	}

	internal sealed class ViolationMarkData : IDisposable
	{
		/// <summary>
		/// The file name starts empty rather than null, so Equals can read its Length.
		/// </summary>
		public ViolationMarkData()
		{
			MarkType = ActivationState.Active;
			FileName = string.Empty;
		}

		/// <summary>
		/// Only Point is set here, so line and column come from the edit point.
		/// </summary>
		public ViolationMarkData(string fileName, EnvDTE.EditPoint point, TalreLio.CodeItRight.Sdk.Core.Rules.IRule violation, ActivationState markType)
		{
			Violation = violation;
			MarkType = markType;
			FileName = fileName;
			Point = point;
		}

		/// <summary>
		/// Only TextMarker is set here; the marker takes precedence whenever a location is read.
		/// </summary>
		public ViolationMarkData(string fileName, Microsoft.VisualStudio.TextManager.Interop.IVsTextLineMarker textMarker, TalreLio.CodeItRight.Sdk.Core.Rules.IRule violation, ActivationState markType)
		{
			Violation = violation;
			MarkType = markType;
			FileName = fileName;
			TextMarker = textMarker;
		}

		public TalreLio.CodeItRight.Sdk.Core.Rules.IRule Violation
		{
			get
			{
				return violation;
			}

			set
			{
				violation = value;
			}
		}

		public ActivationState MarkType
		{
			get
			{
				return markType;
			}

			set
			{
				markType = value;
			}
		}

		public string FileName
		{
			get
			{
				return fileName;
			}

			set
			{
				fileName = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetLineNumber()
		{
			if ((object)TextMarker != null)
			{
				var spans = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
				int result = TextMarker.GetCurrentSpan(spans);
				return spans[0].iStartLine + 1;
			}

			// Without a text marker the edit point's one-based line is used; with neither the
			// position is 0.
			if ((object)Point != null)
			{
				return Point.Line;
			}

			return 0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetColumnNumber()
		{
			if ((object)TextMarker != null)
			{
				var spans = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
				int result = TextMarker.GetCurrentSpan(spans);
				return spans[0].iStartIndex + 1;
			}

			if ((object)Point != null)
			{
				return Point.LineCharOffset;
			}

			return 0;
		}

		public EnvDTE.EditPoint Point
		{
			get
			{
				return point;
			}

			set
			{
				point = value;
			}
		}

		public Microsoft.VisualStudio.TextManager.Interop.IVsTextLineMarker TextMarker
		{
			get
			{
				return textMarker;
			}

			set
			{
				textMarker = value;
			}
		}

		/// <summary>
		/// Two marks are equal only when both have a violation, rule names match ordinally, file
		/// names match ignoring case, and line and column agree. Lengths are compared first as a
		/// quick rejection. A mark with a null violation equals nothing, not even itself. Line and
		/// column are read live, so the result can change as marker spans move.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as ViolationMarkData;
			if ((object)other != null)
			{
				if ((object)other.Violation != null)
				{
					if ((object)Violation != null)
					{
						if (other.Violation.Name.Length == Violation.Name.Length)
						{
							if (string.Equals(other.Violation.Name, Violation.Name))
							{
								if (other.FileName.Length == FileName.Length)
								{
									var comparison = string.Compare(other.FileName, FileName, System.StringComparison.CurrentCultureIgnoreCase);
									if (0 == comparison)
									{
										if (other.GetLineNumber() == GetLineNumber())
										{
											if (other.GetColumnNumber() == GetColumnNumber())
											{
												return true;
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		public override int GetHashCode()
		{
			int line = GetLineNumber();
			string lineText = line.ToString();
			int column = GetColumnNumber();
			// The hash is built from name, file, line and column, the same fields Equals compares;
			// the file name is hashed ignoring case in the current culture, as Equals compares it.
			return string.Concat(Violation.Name, (FileName == null ? null : System.StringComparer.CurrentCultureIgnoreCase.GetHashCode(FileName).ToString()), lineText, column.ToString()).GetHashCode();
		}

		/// <summary>
		/// Only the violation's rule edit point is cleared; the marker and edit point held here are
		/// left as they are.
		/// </summary>
		public void Dispose()
		{
			if ((object)Violation != null)
			{
				Violation.ClearRuleEditPoint();
			}

		}

		private TalreLio.CodeItRight.Sdk.Core.Rules.IRule violation;

		private ActivationState markType;

		private string fileName;

		private EnvDTE.EditPoint point;

		private Microsoft.VisualStudio.TextManager.Interop.IVsTextLineMarker textMarker;
	}

	internal sealed partial class ViolationMarkGlyph : System.Windows.Controls.UserControl
	{
		public ViolationMarkGlyph()
		{
			// Builds the markup-defined content, including GlyphCanvas, which the other
			// constructors draw into.
			InitializeComponent();
		}

		public ViolationMarkGlyph(Microsoft.VisualStudio.Text.Editor.IWpfTextView view, ViolationMarkData mark)
			: this()
		{
			ViolationMark = mark;
			// Bars default to top 1 and height 10. With the property on, rules whose style-rule
			// flag is set get a short bar lower down (top 9, height 5) and other rules a taller
			// one (top −1, height 8).
			var barOffset = 1;
			if ((object)mark.Violation != null)
			{
				var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				if (propertyService.GetProperty("InstantReviewIncludeStyleCopRules", false))
				{
					if (mark.Violation.IsStyleCopRule)
					{
						barOffset = 9;
						barHeight = 5;
					}
					else
					{
						barOffset = -1;
						barHeight = 8;
					}

				}

				// Without a registered marker service, severityBrush stays null and the middle bar
				// falls back to the default base color. Here Violation is non-null, so
				// InitializeColors always takes its style-brush branch.
				var markerService = (Analysis.InstantReviewMarkerService)ServiceManager.Services.GetService(typeof(Analysis.InstantReviewMarkerService));
				if ((object)markerService != null)
				{
					this.InitializeColors(view, markerService.GetSeverityBackground(mark.Violation.Severity));
				}

			}

			// Any mark type other than zero draws bars at x 0, 2 and 4, each 2 pixels wide, with
			// only the middle one colored. The zero value shows the Active status image instead
			// and gets no mouse handlers.
			if (mark.MarkType != 0)
			{
				GlyphCanvas.Children.Clear();
				System.Windows.Shapes.Rectangle firstBar = new System.Windows.Shapes.Rectangle();
				firstBar.Width = 2d;
				firstBar.Height = barHeight;
				// The outer bars share one cached brush keyed by the ARGB value of Transparent.
				firstBar.Fill = GetCachedBrush(System.Drawing.Color.Transparent, System.Windows.Media.Colors.Transparent, System.Windows.Media.Colors.Transparent, firstBar);
				System.Windows.Controls.Canvas.SetTop(firstBar, barOffset);
				System.Windows.Controls.Canvas.SetLeft(firstBar, 0);
				System.Windows.Shapes.Rectangle secondBar = new System.Windows.Shapes.Rectangle();
				secondBar.Width = 2d;
				secondBar.Height = barHeight;
				if ((object)severityBrush != null)
				{
					secondBar.Fill = severityBrush;
				}
				else
				{
					secondBar.Fill = GetCachedBrush(baseColor, baseMediaColor, backgroundColor, secondBar);
				}

				System.Windows.Controls.Canvas.SetTop(secondBar, barOffset);
				System.Windows.Controls.Canvas.SetLeft(secondBar, 2);
				System.Windows.Shapes.Rectangle thirdBar = new System.Windows.Shapes.Rectangle();
				thirdBar.Width = 2d;
				thirdBar.Height = barHeight;
				thirdBar.Fill = GetCachedBrush(System.Drawing.Color.Transparent, System.Windows.Media.Colors.Transparent, System.Windows.Media.Colors.Transparent, thirdBar);
				System.Windows.Controls.Canvas.SetTop(thirdBar, barOffset);
				System.Windows.Controls.Canvas.SetLeft(thirdBar, 4);
				int firstIndex = this.GlyphCanvas.Children.Add(firstBar);
				int secondIndex = this.GlyphCanvas.Children.Add(secondBar);
				int thirdIndex = this.GlyphCanvas.Children.Add(thirdBar);
				// Hover switches to a hand cursor and a left click navigates to the mark.
				this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ViolationMarkGlyph_MouseLeftButtonDown);
				this.MouseEnter += new System.Windows.Input.MouseEventHandler(this.ViolationMarkGlyph_MouseEnter);
				this.MouseLeave += new System.Windows.Input.MouseEventHandler(this.ViolationMarkGlyph_MouseLeave);
			}
			else
			{
				this.UpdateTotalImage(StatusKind.Active);
			}

		}

		public ViolationMarkGlyph(Microsoft.VisualStudio.Text.Editor.IWpfTextView view, ViolationMarkData mark, MarkerStore store)
			: this(view, mark)
		{
			// The store is assigned after the base constructor has drawn and wired the glyph; the
			// click handler reads it only when a click happens.
			markerStore = store;
		}

		/// <summary>
		/// Static, so every glyph instance shares this lock.
		/// </summary>
		private static object lockObject = new object();

		/// <summary>
		/// Static and keyed only by the System.Drawing color's ARGB value, so every glyph with the
		/// same key shares one brush instance.
		/// </summary>
		private static Dictionary<int, System.Windows.Media.SolidColorBrush> brushCache = new System.Collections.Generic.Dictionary<int, System.Windows.Media.SolidColorBrush>();

		public ViolationMarkData ViolationMark
		{
			get
			{
				return violationMark;
			}

			set
			{
				violationMark = value;
			}
		}

		internal void UpdateTotalImage(StatusKind status)
		{
			// TryEnter does not wait: if the lock is already held, the update is skipped and a
			// message is logged instead of blocking.
			if (System.Threading.Monitor.TryEnter(lockObject))
			{
				try
				{
					GlyphCanvas.Children.Clear();
					System.Windows.Controls.Image image = GlyphImageCache.GetInstance().CreateGlyphImage(status);
					// The image sits 3 pixels from the left and 1 pixel above the canvas top.
					System.Windows.Controls.Canvas.SetTop(image, -1d);
					System.Windows.Controls.Canvas.SetLeft(image, 3d);
					var index = GlyphCanvas.Children.Add(image);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			else
			{
				UnhandledExceptionManager.LogHandler("UpdateTotalImage-> _lockObject lock failed.");
			}

		}

		private void ViolationMarkGlyph_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			this.Cursor = System.Windows.Input.Cursors.Arrow;
		}

		private void ViolationMarkGlyph_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			this.Cursor = System.Windows.Input.Cursors.Hand;
		}

		private void ViolationMarkGlyph_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			try
			{
				// A failed navigation is logged and not rethrown, so it does not escape the mouse
				// event.
				markerStore.NavigateToMarker(ViolationMark);
			}
			catch (System.Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}

		}

		private static System.Windows.Media.Brush GetCachedBrush(System.Drawing.Color color, System.Windows.Media.Color mediaColor, System.Windows.Media.Color focusedColor, System.Windows.Shapes.Rectangle bar)
		{
			// The first call for a key creates a brush from mediaColor; later calls with that key
			// return the stored brush whatever mediaColor they pass.
			var key = color.ToArgb();
			System.Windows.Media.SolidColorBrush brush;
			if (!brushCache.TryGetValue(key, out brush))
			{
				brush = new System.Windows.Media.SolidColorBrush(mediaColor);
				brushCache.Add(key, brush);
			}

			return brush;
		}

		private void InitializeColors(Microsoft.VisualStudio.Text.Editor.IWpfTextView view, System.Drawing.Color color)
		{
			// White is used unless the view's background is a solid brush, whose color then
			// replaces it.
			backgroundColor = System.Windows.Media.Colors.White;
			var background = view.Background as System.Windows.Media.SolidColorBrush;
			if ((object)background != null)
			{
				backgroundColor = background.Color;
			}

			// With a violation, the severity style's back brush is used and the base colors stay
			// unset; only without a violation are they taken from the given color.
			if ((object)ViolationMark.Violation != null)
			{
				MarkerStyleProvider.MarkerStyle style = MarkerStyleProvider.Instance().GetStyle(ViolationMark.Violation.Severity);
				severityBrush = style.BackBrush;
				return;
			}

			baseColor = color;
			// Channels are copied one by one, so A 255, R 200, G 0, B 0 stay 255, 200, 0, 0.
			baseMediaColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
		}

		public const double GlyphSize = 20d;

		private const int MinMarkers = 2;

		private System.Drawing.Color baseColor;

		private System.Windows.Media.Color baseMediaColor;

		private System.Windows.Media.Brush severityBrush;

		private System.Windows.Media.Color backgroundColor;

		private MarkerStore markerStore;

		private ViolationMarkData violationMark;

		/// <summary>
		/// Stays 10 unless the constructor assigns a style-specific height.
		/// </summary>
		private int barHeight = 10;
	}
}
