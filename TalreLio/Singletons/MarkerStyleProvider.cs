/*
 * Builds one marker appearance for each of five severity levels plus one for correct code, and
 * shares them through a single instance. The static field initializer creates that instance, and
 * its constructor fills the static lookup table and brush cache. ProcessConfiguration takes
 * defaults from the severity enum's element attributes, then lets property-service values keyed by
 * the severity name override them. ResetStyles re-reads the same properties into the existing
 * style objects, so anyone holding a style sees the new values. Styles with equal colors share one
 * brush through the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Singletons
{
	internal sealed class MarkerStyleProvider
	{
		private const int MinMarkers = 1;

		/// <summary>
		/// Maps each distinct color to one brush, so styles that use the same color get the same
		/// brush object.
		/// </summary>
		private static Dictionary<Color, SolidColorBrush> cache;

		/// <summary>
		/// Holds the five severities added in the constructor; any other level is absent, and
		/// GetStyle returns null for it.
		/// </summary>
		private static Dictionary<SeverityLevel, MarkerStyle> lookup;

		private static MarkerStyle correctMarker;

		/// <summary>
		/// Each construction replaces the static table, the brush cache and the correct-code style,
		/// rather than filling per-instance fields.
		/// </summary>
		public MarkerStyleProvider()
		{
			cache = new Dictionary<Color, SolidColorBrush>();
			lookup = new Dictionary<SeverityLevel, MarkerStyle>();
			var Debug = new MarkerStyle();
			ProcessConfiguration(Debug, SeverityLevel.Debug);
			lookup.Add(SeverityLevel.Debug, Debug);
			var DidItMean = new MarkerStyle();
			ProcessConfiguration(DidItMean, SeverityLevel.Suggestion);
			lookup.Add(SeverityLevel.Suggestion, DidItMean);
			var Hint = new MarkerStyle();
			ProcessConfiguration(Hint, SeverityLevel.Warning);
			lookup.Add(SeverityLevel.Warning, Hint);
			var Error = new MarkerStyle();
			ProcessConfiguration(Error, SeverityLevel.Error);
			lookup.Add(SeverityLevel.Error, Error);
			var Critical = new MarkerStyle();
			ProcessConfiguration(Critical, SeverityLevel.Critical);
			lookup.Add(SeverityLevel.Critical, Critical);
			correctMarker = new MarkerStyle();
			ProcessConfiguration_Correct(correctMarker);
		}

		/// <summary>
		/// Runs when the class is first used. The static fields it fills have no initializers of
		/// their own, so nothing later overwrites what the constructor stored.
		/// </summary>
		private static MarkerStyleProvider cacheInstance = new MarkerStyleProvider();

		public static MarkerStyleProvider Instance()
		{
			return cacheInstance;
		}

		public MarkerStyle GetStyle(SeverityLevel level)
		{
			// Checking first turns a missing level into a null result instead of a
			// KeyNotFoundException.
			if (lookup.ContainsKey(level))
			{
				return lookup[level];
			}
			else
			{
				return null;
			}
		}

		public MarkerStyle GetDefaultStyle()
		{
			return correctMarker;
		}

		/// <summary>
		/// Updates the existing objects in place rather than replacing them, so references callers
		/// already hold stay current.
		/// </summary>
		public void ResetStyles()
		{
			ProcessConfiguration(lookup[SeverityLevel.Debug], SeverityLevel.Debug);
			ProcessConfiguration(lookup[SeverityLevel.Suggestion], SeverityLevel.Suggestion);
			ProcessConfiguration(lookup[SeverityLevel.Warning], SeverityLevel.Warning);
			ProcessConfiguration(lookup[SeverityLevel.Error], SeverityLevel.Error);
			ProcessConfiguration(lookup[SeverityLevel.Critical], SeverityLevel.Critical);
			ProcessConfiguration_Correct(correctMarker);
		}

		/// <summary>
		/// Example: if Warning and Error both resolve to the same border color, the second lookup
		/// finds the first brush and returns that same instance.
		/// </summary>
		private static Brush GetBrush(Color c)
		{
			SolidColorBrush brush;
			if (!cache.TryGetValue(c, out brush))
			{
				brush = new SolidColorBrush(c);
				cache.Add(c, brush);
			}
			return brush;
		}

		/// <summary>
		/// Convert System.Drawing.Color to System.Windows.Media.Color
		/// </summary>
		private static Color Convert(System.Drawing.Color c)
		{
			// Copies alpha and all three channels one to one.
			return Color.FromArgb(c.A, c.R, c.G, c.B);
		}

		private void ProcessConfiguration(MarkerStyle config, SeverityLevel severity)
		{
			// The enum name, such as "Warning", is both matched against attribute text and used as
			// the key prefix, giving keys like "WarningMarkerBackColor".
			var severityMarker = severity.ToString();

			var severityBackColor_String = String.Empty;
			var severityBorderColor_String = String.Empty;
			// Fallbacks for when no attribute matches: thickness 1, opacity 0.5, radius 1 and
			// empty color strings.
			int thickness = 1;
			double borderOpacity = .5f;
			int radius = 1;
			var colorString = String.Empty;

			var enumValues = Enum.GetValues(typeof(SeverityLevel));
			var c = enumValues.Length;
			// Scans every enum value and keeps the first attribute whose Text equals the severity
			// name; values without an attribute are skipped.
			for (int i = 0; i < c; i++)
			{
				var obj = enumValues.GetValue(i);
				var element = ElementAttribute.GetElementAttributeByName(typeof(SeverityLevel), obj.ToString());
				if (element != null)
				{
					if (element.Text == severityMarker)
					{
						severityBackColor_String = element.MarkerBackColorString;
						severityBorderColor_String = element.MarkerBorderColorString;
						thickness = element.MarkerBorderThickness;
						borderOpacity = element.MarkerBorderOpacity;
						radius = element.MarkerRectRadius;
						colorString = element.ColorString;
						break;
					}
				}
			}

			var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			var severityBackColor = System.Drawing.ColorTranslator.FromHtml(properties.GetProperty(severityMarker + "MarkerBackColor", severityBackColor_String));
			var severityBorderColor = System.Drawing.ColorTranslator.FromHtml(properties.GetProperty(severityMarker + "MarkerBorderColor", severityBorderColor_String));
			int markerRectRadius = properties.GetProperty(severityMarker + "MarkerRectRadius", radius);
			int borderThickness = properties.GetProperty(severityMarker + "MarkerBorderThickness", thickness);
			// The default is passed in boxed as a decimal and then converted, so a stored value of
			// any type that Convert.ToDecimal accepts still works.
			decimal borderOpacity_ = System.Convert.ToDecimal(properties.GetProperty(severityMarker + "MarkerOpacity", (object)(decimal)borderOpacity));

			// The offsets have no attribute default and fall back to 0.
			int topOffset = properties.GetProperty(severityMarker + "TopOffset", 0);
			int bottomOffset = properties.GetProperty(severityMarker + "BottomOffset", 0);
			var reportColor = System.Drawing.ColorTranslator.FromHtml(properties.GetProperty(severityMarker + "ReportColor", colorString));

			config.BackColor = Convert(severityBackColor);
			config.BackBrush = GetBrush(config.BackColor);
			// ToWin32 packs red into the low byte and drops alpha. For example, pure red (255, 0,
			// 0) becomes 255.
			config.Win32BackColor = System.Drawing.ColorTranslator.ToWin32(severityBackColor);

			config.BorderBrush = GetBrush(Convert(severityBorderColor));
			config.Radius = markerRectRadius;
			config.BorderThickness = borderThickness;
			config.Opacity = borderOpacity_;
			config.DoNotInvertFontColor = properties.GetProperty(severityMarker + "DoNotInvertFontColor", false);
			config.TopOffset = topOffset;
			config.BottomOffset = bottomOffset;
			config.ReportColor = Convert(reportColor);
			config.Win32ReportColor = System.Drawing.ColorTranslator.ToWin32(reportColor);
		}

		/// <summary>
		/// Uses "Correct"-prefixed keys with fixed defaults (radius 6, thickness 1, opacity 0.5).
		/// It never sets ReportColor or Win32ReportColor, so a new style keeps their default
		/// values.
		/// </summary>
		private void ProcessConfiguration_Correct(MarkerStyle config)
		{
			var key_string = "0, 0, 0, 0";
			var reportKey_string = "#00A600";
			var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			System.Drawing.Color backColor = System.Drawing.ColorTranslator.FromHtml(properties.GetProperty("CorrectMarkerBackColor", key_string));
			// The border default reuses the report color string.
			System.Drawing.Color borderColor = System.Drawing.ColorTranslator.FromHtml(properties.GetProperty("CorrectMarkerBorderColor", reportKey_string));
			int markerRectRadius = properties.GetProperty("CorrectMarkerRectRadius", 6);
			int borderThickness = properties.GetProperty("CorrectMarkerBorderThickness", 1);
			decimal borderOpacity = System.Convert.ToDecimal(properties.GetProperty("CorrectMarkerOpacity", (object)0.5m));
			int topOffset = properties.GetProperty("CorrectTopOffset", 0);
			int bottomOffset = properties.GetProperty("CorrectBottomOffset", 0);

			config.BackColor = Convert(backColor);
			config.BackBrush = GetBrush(config.BackColor);
			config.Win32BackColor = System.Drawing.ColorTranslator.ToWin32(backColor);

			config.BorderBrush = GetBrush(Convert(borderColor));
			config.Radius = markerRectRadius;
			config.BorderThickness = borderThickness;
			config.Opacity = borderOpacity;
			config.DoNotInvertFontColor = properties.GetProperty("CorrectDoNotInvertFontColor", false);
			config.TopOffset = topOffset;
			config.BottomOffset = bottomOffset;
		}

		/// <summary>
		/// A mutable holder. Each configuration pass overwrites its properties in place, and
		/// Opacity is kept as a decimal, as the property service returns it.
		/// </summary>
		public sealed class MarkerStyle
		{
			public bool DoNotInvertFontColor { get; set; }

			public Color BackColor { get; set; }

			public Color ReportColor { get; set; }

			public Brush BackBrush { get; set; }

			public int Win32BackColor { get; set; }

			public int Win32ReportColor { get; set; }

			public Brush BorderBrush { get; set; }

			public int Radius { get; set; }

			public int BorderThickness { get; set; }

			public decimal Opacity { get; set; }

			public int TopOffset { get; set; }

			public int BottomOffset { get; set; }
		}
	}
}
