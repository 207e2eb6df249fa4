/*
 * Classifies one piece of HyperLabel markup and records what it is in an HtmlState passed by
 * reference. If IsHtmlTag accepts the piece, its tag name picks an ElementKind, and some tags also
 * have their attributes read into the state. BODY and NOFRAMES attributes instead change the
 * control's own colours and background. Other text is split into space-separated words. Attribute
 * reads rely on ExtractTagAttributes filling the shared ExtractTagAttributesName and
 * ExtractTagAttributesValue arrays before they are indexed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Instances;

namespace TalreLio.WinForms.Controls
{
	public sealed partial class HyperLabel: System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Fills in PartType and the tag-specific fields of the given state from its
		/// OriginalString. Every tag comparison is binary and therefore case-sensitive, so only the
		/// upper-case spellings listed here are recognised. Any other name becomes UNKNOWN. Because
		/// the whole body sits in a try with an empty catch, a conversion that throws leaves the
		/// state as it was at that point. For example, BORDER="thin" on a table keeps the PartType
		/// and the defaults already assigned, and later attributes are not read.
		/// </summary>
		void ParseTag(ref HtmlState a)
		{
			// Anything thrown inside ends this call silently, so callers get a partially filled
			// state rather than an exception.
			try {
				if (this.IsHtmlTag(ref a.OriginalString)) {
					a.IsHTML = true;
					// The tag name is compared against the list below, and the first match wins.
					string Tag = this.GetTagName(ref a.OriginalString);
					if (Strings.StrComp(Tag, "HEAD", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.HEAD_OPEN;
					} else if (Strings.StrComp(Tag, "/HEAD", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.HEAD_CLOSE;
					} else if (Strings.StrComp(Tag, "TITLE", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TITLE_OPEN;
					} else if (Strings.StrComp(Tag, "/TITLE", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TITLE_CLOSE;
					} else if (Strings.StrComp(Tag, "BODY", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "NOFRAMES", CompareMethod.Binary) == 0) {
						// Both BODY and NOFRAMES set the control's own properties here rather than
						// fields of the state.
						a.PartType = ElementKind.BODY_BR;
						// ExtractTagAttributes returns how many attributes it found. Only when
						// that count is positive are the shared name and value arrays indexed, up
						// to their upper bound.
						if ((this.ExtractTagAttributes(ref a.OriginalString) > 0)) {
							short i;
							string str;
							short loopTo = (short)Information.UBound(this.ExtractTagAttributesName, 1);
							for (i = 0; i <= loopTo; i++) {
								string stagAttr = this.ExtractTagAttributesName[i];
								if (Strings.StrComp(stagAttr, "BGCOLOR", CompareMethod.Binary) == 0) {
									// A leading "#" is removed so the rest can be read as hex. For
									// example, "#FF8000" becomes "FF8000", and "&HFF8000" then
									// passes the IsNumeric check.
									str = Microsoft.VisualBasic.Strings.Replace(this.ExtractTagAttributesValue[i], "#", "", 1, -1, CompareMethod.Binary);
									if (Microsoft.VisualBasic.Information.IsNumeric("&H" + str)) {
										// The six hex digits are split as two each for red, green
										// and blue. "FF8000" gives RGB(255,128,0), which is the
										// OLE value 255 + 128*256 = 33023, and FromOle turns that
										// into a Color.
										this.BackColor = System.Drawing.ColorTranslator.FromOle(Information.RGB(Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Left(str, 2)), Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Mid(str, 3, 2)), Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Right(str, 2))));
									} else {
										// Values that are not hex, such as named colours, are
										// handed to HtmlColorToRGB in their raw form, including
										// any "#".
										this.BackColor = System.Drawing.ColorTranslator.FromOle(this.HtmlColorToRGB(ref this.ExtractTagAttributesValue[i]));
									}
								} else if (Strings.StrComp(stagAttr, "TEXT", CompareMethod.Binary) == 0) {
									str = Microsoft.VisualBasic.Strings.Replace(this.ExtractTagAttributesValue[i], "#", "", 1, -1, CompareMethod.Binary);
									if (Microsoft.VisualBasic.Information.IsNumeric("&H" + str)) {
										// FontColorBase is stored as an OLE integer, not a Color.
										// A later FONT tag copies it as its default colour, so a
										// BODY TEXT attribute affects FONT tags parsed after it.
										this.FontColorBase = Information.RGB(Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Left(str, 2)), Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Mid(str, 3, 2)), Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Right(str, 2)));
									} else {
										this.FontColorBase = this.HtmlColorToRGB(ref this.ExtractTagAttributesValue[i]);
									}
								} else if (Strings.StrComp(stagAttr, "LINK", CompareMethod.Binary) == 0) {
									str = Microsoft.VisualBasic.Strings.Replace(this.ExtractTagAttributesValue[i], "#", "", 1, -1, CompareMethod.Binary);
									if (Microsoft.VisualBasic.Information.IsNumeric("&H" + str)) {
										// The link colour is decoded the same way as TEXT and kept
										// on the control.
										this.FontColorLink = Information.RGB(Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Left(str, 2)), Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Mid(str, 3, 2)), Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Right(str, 2)));
									} else {
										this.FontColorLink = this.HtmlColorToRGB(ref this.ExtractTagAttributesValue[i]);
									}
								} else if (Strings.StrComp(stagAttr, "BACKGROUND", CompareMethod.Binary) == 0) {
									// The BACKGROUND value is stored exactly as written, with no
									// unquoting or path handling.
									this.Background = this.ExtractTagAttributesValue[i];
									
								}
							}
						}

					} else if (Strings.StrComp(Tag, "/BODY", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "/NOFRAMES", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.BODY_ER;
					} else if (Strings.StrComp(Tag, "!--", CompareMethod.Binary) == 0) {
						//Comments start
						a.PartType = ElementKind.REMARK_OPEN;
					} else if (Strings.StrComp(Tag, "--", CompareMethod.Binary) == 0) {
						// Comment boundaries are recognised by the tag names "!--" and "--".
						a.PartType = ElementKind.REMARK_CLOSE;
					} else if (Strings.StrComp(Tag, "STRONG", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "B", CompareMethod.Binary) == 0) {

						a.PartType = ElementKind.BOLD;
					} else if (Strings.StrComp(Tag, "/STRONG", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "/B", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.BOLD_CLOSE;
					} else if (Strings.StrComp(Tag, "EM", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "I", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.ITALIC;
					} else if (Strings.StrComp(Tag, "/EM", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "/I", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.ITALIC_CLOSE;
					} else if (Strings.StrComp(Tag, "U", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.UNDERLINE;
					} else if (Strings.StrComp(Tag, "/U", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.UNDERLINE_CLOSE;
					} else if (Strings.StrComp(Tag, "P", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.PARAGRAPH;
					} else if (Strings.StrComp(Tag, "/P", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.PARAGRAPH_CLOSE;
					} else if (Strings.StrComp(Tag, "BR", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.BREAK;
					} else if (Strings.StrComp(Tag, "HR", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.HR;
					} else if (Strings.StrComp(Tag, "UL", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.UNORDERED_LIST;
					} else if (Strings.StrComp(Tag, "/UL", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.UNORDERED_LIST_CLOSE;
					} else if (Strings.StrComp(Tag, "OL", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.ORDERED_LIST;
					} else if (Strings.StrComp(Tag, "/OL", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.ORDERED_LIST_CLOSE;
					} else if (Strings.StrComp(Tag, "LI", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.LIST_ITEM;
					} else if (Strings.StrComp(Tag, "BLOCKQUOTE", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.INDENT;
					} else if (Strings.StrComp(Tag, "/BLOCKQUOTE", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.INDENT_CLOSE;
					} else if (Strings.StrComp(Tag, "TABLE", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_OPEN;
						//default parameters
						a.TableCellSpacing = 2;
						a.TableCellPadding = 2;
						a.TableWidth = 1;
						

						// The same attribute loop runs again on the shared arrays, which
						// ExtractTagAttributes has refilled for this tag.
						if ((this.ExtractTagAttributes(ref a.OriginalString) > 0)) {
							short i;
							short loopTo8 = (short)Information.UBound(this.ExtractTagAttributesName, 1);
							for (i = 0; i <= loopTo8; i++) {
								string stagAttr = this.ExtractTagAttributesName[i];
								if (Strings.StrComp(stagAttr, "WIDTH", CompareMethod.Binary) == 0) {
									// A width containing "%" is stored as a fraction: "50%"
									// becomes 0.5. Without "%", the number is kept as written, so
									// "300" stays 300.
									if (Microsoft.VisualBasic.Strings.InStr(this.ExtractTagAttributesValue[i], "%", CompareMethod.Binary) > 0) {
										a.TableWidth = Conversions.ToSingle(Conversions.ToDouble(Microsoft.VisualBasic.Strings.Replace(this.ExtractTagAttributesValue[i], "%", "", 1, -1, CompareMethod.Binary)) / 100);
									} else {
										a.TableWidth = Conversions.ToSingle(this.ExtractTagAttributesValue[i]);
									}
									
									
								} else if (Strings.StrComp(stagAttr, "BORDER", CompareMethod.Binary) == 0) {
									// BORDER, CELLPADDING and CELLSPACING go through ToShort, so a
									// non-numeric value throws and ends the parse through the
									// catch.
									a.TableBorder = Conversions.ToShort(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "CELLPADDING", CompareMethod.Binary) == 0) {
									a.TableCellPadding = Conversions.ToShort(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "CELLSPACING", CompareMethod.Binary) == 0) {
									a.TableCellSpacing = Conversions.ToShort(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "ALIGN", CompareMethod.Binary) == 0) {
									// The ALIGN value is upper-cased before comparing, so "center"
									// and "Center" both match. Any other value leaves
									// TableAlignCenter unchanged.
									if (Strings.StrComp(this.ExtractTagAttributesValue[i].ToUpper(), "CENTER", CompareMethod.Binary) == 0) {
										a.TableAlignCenter = true;
									}
								}
							}
						}
					} else if (Strings.StrComp(Tag, "/TABLE", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_CLOSE;
					} else if (Strings.StrComp(Tag, "THEAD", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_HEAD_OPEN;
					} else if (Strings.StrComp(Tag, "/THEAD", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_HEAD_CLOSE;
					} else if (Strings.StrComp(Tag, "TBODY", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_BODY_OPEN;
					} else if (Strings.StrComp(Tag, "/TBODY", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_BODY_CLOSE;
					} else if (Strings.StrComp(Tag, "TFOOT", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_FOOTER_OPEN;
					} else if (Strings.StrComp(Tag, "/TFOOT", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_FOOTER_CLOSE;
					} else if (Strings.StrComp(Tag, "TR", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_ROW_OPEN;
					} else if (Strings.StrComp(Tag, "/TR", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_ROW_CLOSE;
					} else if (Strings.StrComp(Tag, "TD", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "TH", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_CELL_OPEN;
						//default parameters
						a.TableSpan = 1;
						a.TableCellWidth = 1;
						if ((this.ExtractTagAttributes(ref a.OriginalString) > 0)) {
							short i;
							short loopTo9 = (short)Information.UBound(this.ExtractTagAttributesName, 1);
							for (i = 0; i <= loopTo9; i++) {
								string stagAttr = this.ExtractTagAttributesName[i];
								if (Strings.StrComp(stagAttr, "WIDTH", CompareMethod.Binary) == 0) {
									if (Microsoft.VisualBasic.Strings.InStr(this.ExtractTagAttributesValue[i], "%", CompareMethod.Binary) > 0) {
										// Cell widths follow the table rule for percentages: "25%"
										// becomes 0.25.
										a.TableCellWidth = Conversions.ToSingle(Conversions.ToDouble(Microsoft.VisualBasic.Strings.Replace(this.ExtractTagAttributesValue[i], "%", "", 1, -1, CompareMethod.Binary)) / 100);
									} else {
										// For cell widths, a "px" suffix is removed before
										// converting, so "120px" becomes 120.
										a.TableCellWidth = Conversions.ToSingle(Microsoft.VisualBasic.Strings.Replace(this.ExtractTagAttributesValue[i], "px", "", 1, -1, CompareMethod.Binary));
									}
									
									
								} else if (Strings.StrComp(stagAttr, "COLSPAN", CompareMethod.Binary) == 0) {
									// COLSPAN becomes TableSpan. A non-numeric value throws and is
									// swallowed by the catch.
									a.TableSpan = Conversions.ToShort(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "ALIGN", CompareMethod.Binary) == 0) {
									if (Strings.StrComp(this.ExtractTagAttributesValue[i].ToUpper(), "CENTER", CompareMethod.Binary) == 0) {
										a.TableAlignCenter = true;
									}
									// CENTER and RIGHT are checked separately, so a cell can set
									// only the flag that matches its own ALIGN value.
									if (Strings.StrComp(this.ExtractTagAttributesValue[i].ToUpper(), "RIGHT", CompareMethod.Binary) == 0) {
										a.TableAlignRight = true;
									}
									
								}
							}
						}
					} else if (Strings.StrComp(Tag, "/TD", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "/TH", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.TABLE_CELL_CLOSE;
					} else if (Strings.StrComp(Tag, "FONT", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.FONT_OPEN;
						//default parameters
						a.FontFace = this.FontFamilyBase;
						a.FontColor = this.FontColorBase;
						a.FontSize = this.defaultFontSize;
						
						if ((this.ExtractTagAttributes(ref a.OriginalString) > 0)) {
							short i;
							short loopTo10 = (short)Information.UBound(this.ExtractTagAttributesName, 1);
							for (i = 0; i <= loopTo10; i++) {
								string stagAttr = this.ExtractTagAttributesName[i];
								if (Strings.StrComp(stagAttr, "FACE", CompareMethod.Binary) == 0) {
									// Only the first family in a list is kept. For "Arial,
									// Helvetica", the comma is at position 6, so Left(…, 5) gives
									// "Arial". A value with no comma, or one that starts with a
									// comma, is kept whole.
									if (Microsoft.VisualBasic.Strings.InStr(this.ExtractTagAttributesValue[i], ",", CompareMethod.Binary) > 1) {
										a.FontFace = Strings.Left(this.ExtractTagAttributesValue[i], Microsoft.VisualBasic.Strings.InStr(this.ExtractTagAttributesValue[i], ",", CompareMethod.Binary) - 1);
									} else {
										a.FontFace = this.ExtractTagAttributesValue[i];
									}
									
								} else if (Strings.StrComp(stagAttr, "COLOR", CompareMethod.Binary) == 0) {
									var c = Microsoft.VisualBasic.Strings.Replace(this.ExtractTagAttributesValue[i], "#", "", 1, -1, CompareMethod.Binary);
									// FONT colours are checked with IsHexColor rather than the
									// IsNumeric test used for BODY colours.
									var IsNumeric = this.IsHexColor(c);
									if (IsNumeric) {
										a.FontColor = Information.RGB(Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Left(c, 2)), Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Mid(c, 3, 2)), Conversions.ToInteger("&H" + Microsoft.VisualBasic.Strings.Right(c, 2)));
									} else {
										a.FontColor = this.HtmlColorToRGB(ref this.ExtractTagAttributesValue[i]);
									}
									
								} else if (Strings.StrComp(stagAttr, "SIZE", CompareMethod.Binary) == 0) {
									// SIZE is used only if the whole value is numeric. Otherwise
									// the default size set above stays.
									if (Information.IsNumeric(this.ExtractTagAttributesValue[i])) {
										// A signed size is relative: each step adds 1.2 to
										// defaultFontSize. "+2" adds 2.4 and "-1" subtracts 1.2.
										if ((Strings.StrComp(Strings.Left(this.ExtractTagAttributesValue[i], 1), "+", CompareMethod.Binary) == 0 | Strings.StrComp(Strings.Left(this.ExtractTagAttributesValue[i], 1), "-", CompareMethod.Binary) == 0)) {
											//+
											a.FontSize = Conversions.ToSingle(this.defaultFontSize + (1.2 * Conversions.ToSingle(this.ExtractTagAttributesValue[i])));
											
										} else {
											//=
											a.FontSize = Conversions.ToSingle(this.defaultFontSize + (1.2 * (Conversions.ToDouble(this.ExtractTagAttributesValue[i]) - 3)));
										}
									}
								}
							}
						}
					} else if (Strings.StrComp(Tag, "/FONT", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.FONT_CLOSE;
					} else if (Strings.StrComp(Tag, "H1", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "H2", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "H3", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "H4", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "H5", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "H6", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.HEADING;
						// The heading level is the second character of the tag name, and each
						// level below 7 adds 1.2. H2 gives 1.2*(7-2) = 6, so a default of 10
						// becomes 16. H1 adds 7.2 and H6 adds 1.2.
						a.FontSize = Conversions.ToSingle(this.defaultFontSize + (1.2 * (7 - Conversions.ToSingle(Strings.Mid(this.GetTagName(ref a.OriginalString), 2, 1)))));
					} else if (Strings.StrComp(Tag, "/H1", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "/H2", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "/H3", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "/H4", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "/H5", CompareMethod.Binary) == 0 | Strings.StrComp(Tag, "/H6", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.HEADING_CLOSE;
					} else if (Strings.StrComp(Tag, "BIG", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.BIG;
						// BIG and SMALL move one point above or below defaultFontSize, whatever
						// the current font size is.
						a.FontSize = Conversions.ToSingle(this.defaultFontSize + 1);
					} else if (Strings.StrComp(Tag, "/BIG", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.BIG_CLOSE;
					} else if (Strings.StrComp(Tag, "SMALL", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.SMALL;
						a.FontSize = Conversions.ToSingle(this.defaultFontSize - 1);
					} else if (Strings.StrComp(Tag, "/SMALL", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.SMALL_CLOSE;
					} else if (Strings.StrComp(Tag, "SUP", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.SUPERSCRIPT;
					} else if (Strings.StrComp(Tag, "/SUP", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.SUPERSCRIPT_CLOSE;
					} else if (Strings.StrComp(Tag, "SUB", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.SUBSCRIPT;
					} else if (Strings.StrComp(Tag, "/SUB", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.SUBSCRIPT_CLOSE;
					} else if (Strings.StrComp(Tag, "A", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.ANCHOR;
						if ((this.ExtractTagAttributes(ref a.OriginalString) > 0)) {
							short i;
							short loopTo11 = (short)Information.UBound(this.ExtractTagAttributesName, 1);
							for (i = 0; i <= loopTo11; i++) {
								string stagAttr = this.ExtractTagAttributesName[i];
								if (Strings.StrComp(stagAttr, "HREF", CompareMethod.Binary) == 0) {
									// HREF is passed through UnQuote before it is stored, while
									// ID, NAME and TITLE are stored exactly as written.
									a.ANCHORurl = this.UnQuote(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "ID", CompareMethod.Binary) == 0 | Strings.StrComp(stagAttr, "NAME", CompareMethod.Binary) == 0) {
									a.ANCHORname = this.ExtractTagAttributesValue[i];
								} else if (Strings.StrComp(stagAttr, "TITLE", CompareMethod.Binary) == 0) {
									a.ANCHORtitle = this.ExtractTagAttributesValue[i];
								}
							}
						}
						// The link bounds are set to -1 after the attribute loop, so every anchor
						// leaves here with the same values regardless of which attributes it had.
						a.LinkStart = -1;
						a.LinkFinish = -1;
						a.LinkStartAdj = -1;
						a.LinkFinishAdj = -1;
					} else if (Strings.StrComp(Tag, "/A", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.ANCHOR_CLOSE;
					} else if (Strings.StrComp(Tag, "IMG", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.IMAGE;
						//default parameters
						a.IMGspaceH = 2;
						a.IMGspaceV = 2;
						if ((this.ExtractTagAttributes(ref a.OriginalString) > 0)) {
							short i;
							short loopTo12 = (short)Information.UBound(this.ExtractTagAttributesName, 1);
							for (i = 0; i <= loopTo12; i++) {
								string stagAttr = this.ExtractTagAttributesName[i];
								if (Strings.StrComp(stagAttr, "SRC", CompareMethod.Binary) == 0) {
									// SRC and ALT are unquoted, but WIDTH and HEIGHT are converted
									// directly. A quoted or non-numeric size throws into the
									// catch.
									a.IMGfilename = this.UnQuote(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "ALT", CompareMethod.Binary) == 0) {
									a.IMGalt = this.UnQuote(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "WIDTH", CompareMethod.Binary) == 0) {
									a.IMGwidth = Conversions.ToInteger(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "HEIGHT", CompareMethod.Binary) == 0) {
									a.IMGheight = Conversions.ToInteger(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "HSPACE", CompareMethod.Binary) == 0) {
									a.IMGspaceH = Conversions.ToShort(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "VSPACE", CompareMethod.Binary) == 0) {
									a.IMGspaceV = Conversions.ToShort(this.ExtractTagAttributesValue[i]);
								} else if (Strings.StrComp(stagAttr, "BORDER", CompareMethod.Binary) == 0) {
									// An image's BORDER is stored in the same TableBorder field
									// that TABLE uses.
									a.TableBorder = Conversions.ToShort(this.ExtractTagAttributesValue[i]);
								}
							}
						}
					} else if (Strings.StrComp(Tag, "CENTER", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.CENTER;
					} else if (Strings.StrComp(Tag, "/CENTER", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.CENTER_CLOSE;
					} else if (Strings.StrComp(Tag, "FORM", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.FORM;
					} else if (Strings.StrComp(Tag, "/FORM", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.FORM_CLOSE;
					} else if (Strings.StrComp(Tag, "SCRIPT", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.SCRIPT;
					} else if (Strings.StrComp(Tag, "/SCRIPT", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.SCRIPT_CLOSE;
					} else if (Strings.StrComp(Tag, "STYLE", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.STYLE;
					} else if (Strings.StrComp(Tag, "/STYLE", CompareMethod.Binary) == 0) {
						a.PartType = ElementKind.STYLE_CLOSE;
					} else {
						// Any tag name not listed above, including lower-case spellings, ends up
						// as UNKNOWN.
						a.PartType = ElementKind.UNKNOWN;
					}
				} else {
					// Not html text
					a.PartType = ElementKind.TEXT;
					// Plain text is unquoted and broken into words at single spaces. "hello world"
					// gives two elements, and two adjacent spaces produce an empty element between
					// them.
					if (Microsoft.VisualBasic.Strings.InStr(this.UnQuote(a.OriginalString), " ", CompareMethod.Binary) > 0) {
						a.TagAttributes = Microsoft.VisualBasic.Strings.Split(this.UnQuote(a.OriginalString), " ");
					} else {
						// Text without a space still gets a one-element array, so TagAttributes is
						// set on every TEXT path that completes.
						var arr1 = new string[1];
						arr1[0] = this.UnQuote(a.OriginalString);
						a.TagAttributes = arr1;
					}
				}
			} catch (Exception) {
			}
		}
	}
}
