/*
 * HyperLabel is a user control that takes an HTML-like string through Html and displays it on a
 * hosted PictureBox, with a vertical scroll bar and a tooltip. The Html setter clears the previous
 * state, folds line breaks, tabs and runs of spaces into single spaces, and rewrites named
 * entities as numeric ones. It then splits the result into the segments array, which DocumentTitle
 * and the painting code read. The child controls are attached through the Set methods, which move
 * the scroll, mouse and paint handlers from the old control to the new one. BorderStyle changes
 * recreate the window handle so that CreateParams is read again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Instances;
using Microsoft.VisualBasic;

namespace TalreLio.WinForms.Controls
{
	public sealed partial class HyperLabel : UserControl
	{
		/// <summary>
		/// Backing delegate for HyperlinkClick, built up by Delegate.Combine and Remove in the
		/// event accessors.
		/// </summary>
		private HyperLabel.HyperlinkClickEventHandler hyperlinkClickHandler;

		private HyperLabel.LoadImageEventHandler loadImageHandler;

		private BorderStyle borderStyle;

		private string defaultFontName;

		/// <summary>
		/// Backing value for DefaultFontSize, 8.25 by default.
		/// </summary>
		private float defaultFontSize2;

		private string caption;

		private int segmentCount;

		/// <summary>
		/// Parsed pieces of the caption; DocumentTitle reads this array only when segmentCount is
		/// above zero.
		/// </summary>
		private HtmlState[] segments;

		private string[] tagNames;

		private string[] linkNames;

		private bool enableScroll;

		/// <summary>
		/// Backing value for EnableAnchors, true by default.
		/// </summary>
		private bool trackHover;

		private bool enableTooltips;

		private int matchCount;

		private int[] matchIndexes;

		private int dpiX;

		private int dpiY;

		/// <summary>
		/// Set back to an empty string by the Html setter before CollectMatches runs.
		/// </summary>
		private string currentLink;

		private bool autoScale;

		private Color backColorValue;

		private float hitX;

		private float baseY;

		private Font defaultFont;

		private int imageCount;

		private bool isLoaded;

		private bool useGdiPlus;

		private Stack colorStack;

		private IContainer components;

		[AccessedThroughProperty("VScrollBar")]
		private VScrollBar vScrollBar;

		[AccessedThroughProperty("HtmlPictureBox")]
		private PictureBox htmlPictureBox;

		[AccessedThroughProperty("ToolTip")]
		private ToolTip toolTip;

		/// <summary>
		/// Initial background, assigned in the constructor.
		/// </summary>
		private static readonly Color defaultColor = Color.White;

		/// <summary>
		/// The Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe
		/// calls cannot overwrite each other's combined delegate.
		/// </summary>
		public event HyperLabel.HyperlinkClickEventHandler HyperlinkClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.hyperlinkClickHandler = (HyperLabel.HyperlinkClickEventHandler)Delegate.Combine(this.hyperlinkClickHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.hyperlinkClickHandler = (HyperLabel.HyperlinkClickEventHandler)Delegate.Remove(this.hyperlinkClickHandler, value);
			}
		}

		public event HyperLabel.LoadImageEventHandler LoadImage
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.loadImageHandler = (HyperLabel.LoadImageEventHandler)Delegate.Combine(this.loadImageHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.loadImageHandler = (HyperLabel.LoadImageEventHandler)Delegate.Remove(this.loadImageHandler, value);
			}
		}

		/// <summary>
		/// A fixed string that does not depend on any instance.
		/// </summary>
		public static string Version
		{
			get
			{
				string result = "1.0.1";
				string result2 = result;
				return result2;
			}
		}

		public bool AutoScale
		{
			get
			{
				bool result = this.autoScale;
				bool result2 = result;
				return result2;
			}
			set
			{
				this.autoScale = value;
			}
		}

		public string DefaultFontName
		{
			get
			{
				string result = this.defaultFontName;
				string result2 = result;
				return result2;
			}
			set
			{
				this.defaultFontName = value;
			}
		}

		public float DefaultFontSize
		{
			get
			{
				float result = this.defaultFontSize2;
				float result2 = result;
				return result2;
			}
			set
			{
				this.defaultFontSize2 = value;
			}
		}

		/// <summary>
		/// Rounds baseY plus the default font height with Math.Round, which rounds halves to even:
		/// baseY 100.5 with Height 13 gives 113.5 and then 114. The checked cast throws instead of
		/// wrapping if the sum is outside the int range.
		/// </summary>
		public int LastWrittenY
		{
			get
			{
				int result = checked((int)Math.Round((double)(this.baseY + (float)this.defaultFont.Height)));
				int result2 = result;
				return result2;
			}
		}

		public new Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				// Acts only on a real change, and copies the color to the picture box; Update
				// after Invalidate repaints at once instead of waiting for the message queue.
				if (!base.BackColor.Equals(value))
				{
					base.BackColor = value;
					this.GetHtmlPictureBox().BackColor = value;
					this.Invalidate();
					this.Update();
				}
			}
		}

		[Category("Appearance")]
		public new BorderStyle BorderStyle
		{
			get
			{
				return this.borderStyle;
			}
			set
			{
				// Recreating the handle is what makes CreateParams apply the new border, since
				// window styles are read when the handle is created.
				if (value != this.borderStyle)
				{
					this.borderStyle = value;
					this.RecreateHandle();
				}
			}
		}

		public bool EnableTooltips
		{
			get
			{
				bool result = this.enableTooltips;
				bool result2 = result;
				return result2;
			}
			set
			{
				this.enableTooltips = value;
			}
		}

		public string Html
		{
			get
			{
				string result = this.caption;
				string result2 = result;
				return result2;
			}
			set
			{
				// A null value is ignored and leaves the current content and state unchanged.
				if (value != null)
				{
					this.ResetState();
					this.isLoaded = false;
					// The finally block restores the default cursor even if normalizing or parsing
					// throws.
					this.Cursor = Cursors.WaitCursor;
					try
					{
						// Every comparison uses Binary mode, so entity names must be lower case;
						// "&LT;" is not converted.
						this.caption = Strings.Replace(Strings.Replace(value, "\n", " ", 1, -1, CompareMethod.Binary), "\r", " ", 1, -1, CompareMethod.Binary);
						this.GetHtmlPictureBox().BackColor = base.BackColor;
						// Both the constructor and this setter set dpiX to RGB(0,0,0) and dpiY to
						// RGB(255,255,255).
						this.dpiX = Information.RGB(0, 0, 0);
						this.dpiY = Information.RGB(255, 255, 255);
						this.ApplyFontSettings();
						// Named entities become zero-padded numeric ones, so 60 becomes "&#060;".
						this.caption = Strings.Replace(this.caption, "&lt;", "&#" + 60.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + ";", 1, -1, CompareMethod.Binary);
						this.caption = Strings.Replace(this.caption, "&gt;", "&#" + 62.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + ";", 1, -1, CompareMethod.Binary);
						this.caption = Strings.Replace(this.caption, "&quot;", "&#" + 34.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + ";", 1, -1, CompareMethod.Binary);
						// Because a space from "&nbsp;" stays encoded as "&#032;", the collapse of
						// repeated spaces below leaves it alone.
						this.caption = Strings.Replace(this.caption, "&nbsp;", "&#" + 32.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + ";", 1, -1, CompareMethod.Binary);
						this.caption = Strings.Replace(this.caption, "&copy;", "&#169;", 1, -1, CompareMethod.Binary);
						this.caption = Strings.Replace(this.caption, "&deg;", "&#176;", 1, -1, CompareMethod.Binary);
						// "&amp;" is replaced after "&lt;", "&gt;", "&quot;", "&nbsp;", "&copy;"
						// and "&deg;". That way "&amp;lt;" becomes "&#038;lt;" and stays literal
						// instead of turning into a tag bracket.
						this.caption = Strings.Replace(this.caption, "&amp;", "&#" + 38.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + ";", 1, -1, CompareMethod.Binary);
						this.caption = Strings.Replace(this.caption, "&middot;", "&#183;", 1, -1, CompareMethod.Binary);
						// Tabs become spaces here so that the collapse that follows also shortens
						// them.
						this.caption = Strings.Replace(this.caption, "\t", " ", 1, -1, CompareMethod.Binary);
						this.caption = Strings.Replace(this.caption, "\r\n", " ", 1, -1, CompareMethod.Binary);
						// Three passes that each turn pairs of spaces into one: a run of 8 spaces
						// becomes 4, then 2, then 1. A run of 9 becomes 5, then 3, then 2, so
						// longer runs can leave more than one space.
						this.caption = Strings.Replace(Strings.Replace(Strings.Replace(this.caption, "  ", " ", 1, -1, CompareMethod.Binary), "  ", " ", 1, -1, CompareMethod.Binary), "  ", " ", 1, -1, CompareMethod.Binary);
						// Segments are parsed only from the fully normalized caption, and
						// CollectMatches runs after currentLink has been cleared.
						this.ParseSegments();
						this.currentLink = "";
						this.CollectMatches();
						this.BuildHierarchy();
						// The picture is refreshed here only when a background image is set.
						bool flag = this.BackgroundImage != null;
						if (flag)
						{
							this.RefreshPicture(false);
						}
					}
					finally
					{
						this.Cursor = Cursors.Default;
					}
				}
			}
		}

		public bool EnableScroll
		{
			get
			{
				bool result = this.enableScroll;
				bool result2 = result;
				return result2;
			}
			set
			{
				this.enableScroll = value;
			}
		}

		public bool EnableAnchors
		{
			get
			{
				bool result = this.trackHover;
				bool result2 = result;
				return result2;
			}
			set
			{
				this.trackHover = value;
			}
		}

		public string DocumentTitle
		{
			get
			{
				string text = "Unknown";
				// With no segments the title stays "Unknown", and it does the same when no Title
				// segment is found.
				bool flag = this.segmentCount > 0;
				if (flag)
				{
					// The loop stops one before the upper bound so that index + 1 stays in range.
					// The checked cast to short throws OverflowException if the array has more
					// than 32768 elements.
					short upper = checked((short)(this.segments.GetUpperBound(0) - 1));
					for (short index = 0; index <= upper; index++)
					{
						if (this.segments[index].Kind == ElementKind.Title)
						{
							// The title is the text of the segment right after the first Title
							// segment, with numeric entities decoded.
							text = this.DecodeNumericEntities(this.segments[index + 1].Text);
							break;
						}
					}
				}
				string result = text;
				return result;
			}
		}

		public bool UseGdiPlus
		{
			get
			{
				bool result = this.useGdiPlus;
				bool result2 = result;
				return result2;
			}
			set
			{
				this.useGdiPlus = value;
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				// Fixed3D adds an extended style bit and FixedSingle adds a window style bit; None
				// adds nothing to the base parameters.
				switch (this.borderStyle)
				{
				case BorderStyle.Fixed3D:
					createParams.ExStyle |= 512;
					break;
				case BorderStyle.FixedSingle:
					createParams.Style |= 8388608;
					break;
				}
				CreateParams result = createParams;
				return result;
			}
		}

		public HyperLabel()
		{
			// Clicks on the control go to UpdateScrollLayout, and its Paint goes to PaintSurface,
			// which is separate from PaintContent on the picture box.
			this.Click += new EventHandler(this.UpdateScrollLayout);
			this.KeyDown += new KeyEventHandler(this.HandleKeyDown);
			this.Paint += new PaintEventHandler(this.PaintSurface);
			this.colorStack = new Stack();
			this.trackHover = true;
			this.enableTooltips = true;
			this.autoScale = true;
			this.defaultFontName = "Arial";
			this.defaultFontSize2 = 8.25f;
			this.dpiX = Information.RGB(0, 0, 0);
			this.dpiY = Information.RGB(255, 255, 255);
			// Writing through base skips the new BackColor setter, which would use the picture box
			// that is still null before InitializeComponent.
			base.BackColor = HyperLabel.defaultColor;
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		internal VScrollBar GetVScrollBar()
		{
			return this.vScrollBar;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal void SetVScrollBar(VScrollBar scrollBar)
		{
			// New delegates work for removal because delegate equality compares target and method,
			// so the old bar loses the handlers it was given earlier.
			ScrollEventHandler value = new ScrollEventHandler(this.HandleScroll);
			EventHandler value2 = new EventHandler(this.HandleLoad);
			bool flag = this.vScrollBar != null;
			if (flag)
			{
				this.vScrollBar.Scroll -= value;
				this.vScrollBar.VisibleChanged -= value2;
			}
			this.vScrollBar = scrollBar;
			bool flag2 = this.vScrollBar != null;
			if (flag2)
			{
				this.vScrollBar.Scroll += value;
				this.vScrollBar.VisibleChanged += value2;
			}
		}

		internal PictureBox GetHtmlPictureBox()
		{
			return this.htmlPictureBox;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal void SetHtmlPictureBox(PictureBox pictureBox)
		{
			// Same swap as SetVScrollBar: mouse and paint handlers leave the old picture box
			// before the new one receives them.
			MouseEventHandler value = new MouseEventHandler(this.HandleMouseDown);
			MouseEventHandler value2 = new MouseEventHandler(this.HandleMouseMove);
			PaintEventHandler value3 = new PaintEventHandler(this.PaintContent);
			bool flag = this.htmlPictureBox != null;
			if (flag)
			{
				this.htmlPictureBox.MouseDown -= value;
				this.htmlPictureBox.MouseMove -= value2;
				this.htmlPictureBox.Paint -= value3;
			}
			this.htmlPictureBox = pictureBox;
			bool flag2 = this.htmlPictureBox != null;
			if (flag2)
			{
				this.htmlPictureBox.MouseDown += value;
				this.htmlPictureBox.MouseMove += value2;
				this.htmlPictureBox.Paint += value3;
			}
		}

		internal ToolTip GetToolTip()
		{
			return this.toolTip;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal void SetToolTip(ToolTip tip)
		{
			// The tooltip is only stored here; no handlers are attached to it.
			this.toolTip = tip;
		}
	}
}
