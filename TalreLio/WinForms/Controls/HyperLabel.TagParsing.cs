using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {
        private void ParseTag(ref HierarchyNode node)
        {
            // A short index limits the number of attributes the loops can walk to the positive
            // range of Int16.
            short I = 0;
            string colorName;
            bool isHexColor;

            try {
                // 解析HTML Tag
                if (IsTag(ref node.TagStr)) {
                    // Processed is set before any attribute is read, so a node stays marked as
                    // processed even when a conversion below throws partway through.
                    node.IsTag = true;

                    // Tag名
                    string TagName = GetTagName(ref node.TagStr);

                    if (TagName == "HEAD") {
                        node.Mode = ItemState.HeadStart;

                    } else if (TagName == "/HEAD") {
                        node.Mode = ItemState.HeadEnd;

                    } else if (TagName == "TITLE") {
                        node.Mode = ItemState.InternalTitle;

                    } else if (TagName == "/TITLE") {
                        node.Mode = ItemState.Tag_TITLE;

                    } else if (TagName == "BODY" || TagName == "NOFRAMES") {
                        node.Mode = ItemState.Body;

                        // Attributes are read only when ExtractTagAttributes reports at least one.
                        // Otherwise BODY changes nothing beyond its mode.
                        if (ExtractTagAttributes(ref node.TagStr) > 0) {
                            int loopTo = Information.UBound(imageSources, 1);

                            for (I = 0; I <= loopTo; I++) {
                                switch (imageSources[I]) {
                                    case "BGCOLOR":
                                        colorName = Strings.Replace(tagAttributeValues[I], "#", "", 1, -1, CompareMethod.Binary);

                                        // '16進カラーの確認
                                        if (Information.IsNumeric("&H" + colorName)) {
                                            // Hex colours are split by position: "FF8000" gives
                                            // red "FF" = 255, green "80" = 128 and blue "00" = 0.
                                            // Information.RGB packs them as R + G*256 + B*65536,
                                            // which is the OLE colour layout that FromOle expects.
                                            // Anything that is not read as a hex number goes
                                            // through ParseColorName instead.
                                            this.BackColor = ColorTranslator.FromOle(Information.RGB(Conversions.ToInteger("&H" + Strings.Left(colorName, 2)), Conversions.ToInteger("&H" + Strings.Mid(colorName, 3, 2)), Conversions.ToInteger("&H" + Strings.Right(colorName, 2))));
                                        } else {
                                            this.BackColor = ColorTranslator.FromOle(ParseColorName(ref tagAttributeValues[I]));
                                        }

                                        break;
                                    case "TEXT":
                                        colorName = Strings.Replace(tagAttributeValues[I], "#", "", 1, -1, CompareMethod.Binary);

                                        // '16進カラーの確認
                                        if (Information.IsNumeric("&H" + colorName)) {
                                            // The TEXT colour is kept as a packed RGB integer in
                                            // contentWidth, not as a Color. FONT later copies it
                                            // as the default font colour, so both places must
                                            // agree on this format.
                                            contentWidth = Information.RGB(Conversions.ToInteger("&H" + Strings.Left(colorName, 2)), Conversions.ToInteger("&H" + Strings.Mid(colorName, 3, 2)), Conversions.ToInteger("&H" + Strings.Right(colorName, 2)));
                                        } else {
                                            contentWidth = ParseColorName(ref tagAttributeValues[I]);
                                        }

                                        break;
                                    case "LINK":
                                        colorName = Strings.Replace(tagAttributeValues[I], "#", "", 1, -1, CompareMethod.Binary);

                                        // '16進カラーの確認
                                        if (Information.IsNumeric("&H" + colorName)) {
                                            // The LINK colour is stored the same way as TEXT, as a
                                            // packed RGB integer, here in contentHeight.
                                            contentHeight = Information.RGB(Conversions.ToInteger("&H" + Strings.Left(colorName, 2)), Conversions.ToInteger("&H" + Strings.Mid(colorName, 3, 2)), Conversions.ToInteger("&H" + Strings.Right(colorName, 2)));
                                        } else {
                                            contentHeight = ParseColorName(ref tagAttributeValues[I]);
                                        }

                                        break;
                                    case "BACKGROUND":

                                        // The BACKGROUND value is stored as given, with no entity
                                        // decoding, unlike SRC and HREF.
                                        htmlSource = tagAttributeValues[I];

                                        break;
                                }
                            }
                        }

                    } else if (TagName == "/BODY" || TagName == "/NOFRAMES") {
                        node.Mode = ItemState.Tag_BODY;

                    } else if (TagName == "!--") {
                        node.Mode = ItemState.Comment;

                        // ■TagComment end
                    } else if (TagName == "--") {
                        node.Mode = ItemState.Tag_Comment;

                        // ■TagSTRONG
                    } else if (TagName == "STRONG" || TagName == "B") {
                        node.Mode = ItemState.BoldStart;

                        // ■Tag_STRONG
                    } else if (TagName == "/STRONG" || TagName == "/B") {
                        node.Mode = ItemState.BoldEnd;
                        // ■TagEm
                    } else if (TagName == "EM" || TagName == "I") {
                        node.Mode = ItemState.ItalicStart;
                        // ■Tag_Em
                    } else if (TagName == "/EM" || TagName == "/I") {
                        node.Mode = ItemState.ItalicEnd;
                        // ■TagU
                    } else if (TagName == "U") {
                        node.Mode = ItemState.UnderlineStart;
                        // ■Tag_U
                    } else if (TagName == "/U") {
                        node.Mode = ItemState.UnderlineEnd;

                        // ■TagP
                    } else if (TagName == "P") {
                        node.Mode = ItemState.ParagraphStart;

                        // ■Tag_P
                    } else if (TagName == "/P") {
                        node.Mode = ItemState.ParagraphEnd;

                        // ■TagBR
                    } else if (TagName == "BR") {
                        node.Mode = ItemState.LineBreak;

                        // ■TagHR
                    } else if (TagName == "HR") {
                        node.Mode = ItemState.HorizontalRule;

                        // ■TagUL
                    } else if (TagName == "UL") {
                        node.Mode = ItemState.UnorderedListStart;

                        // ■Tag_UL
                    } else if (TagName == "/UL") {
                        node.Mode = ItemState.UnorderedListEnd;

                        // ■TagOL
                    } else if (TagName == "OL") {
                        node.Mode = ItemState.OrderedListStart;

                        // ■Tag_OL
                    } else if (TagName == "/OL") {
                        node.Mode = ItemState.OrderedListEnd;

                        // ■TagLI
                    } else if (TagName == "LI") {
                        node.Mode = ItemState.ListItem;

                        // ■TagBLOCKQUOTE
                    } else if (TagName == "BLOCKQUOTE") {
                        node.Mode = ItemState.BlockquoteStart;

                        // ■Tag_BLOCKQUOTE
                    } else if (TagName == "/BLOCKQUOTE") {
                        node.Mode = ItemState.BlockquoteEnd;

                        // ■TagTABLE
                    } else if (TagName == "TABLE") {
                        node.Mode = ItemState.TableStart;

                        // ■パラメータ初期化
                        node.CellSpacing = 2;
                        node.CellPadding = 2;
                        node.WidthPercent = 1.0F;


                        if (ExtractTagAttributes(ref node.TagStr) > 0) {
                            int loopTo1 = Information.UBound(imageSources, 1);
                            for (I = 0; I <= loopTo1; I++) {
                                switch (imageSources[I]) {
                                    case "WIDTH":
                                        if (Strings.InStr(tagAttributeValues[I], "%", CompareMethod.Binary) > 0) {
                                            // A percentage becomes a fraction: "50%" gives 0.5. A
                                            // plain value stays in pixels: "300" gives 300. The
                                            // same field therefore holds both scales, told apart
                                            // only by size, and "1" would read like 100%.
                                            node.WidthPercent = (float)(Conversions.ToDouble(Strings.Replace(tagAttributeValues[I], "%", "", 1, -1, CompareMethod.Binary)) / 100.0);
                                        } else {
                                            // Unlike the cell WIDTH, a "px" suffix is not removed
                                            // here, so a value such as "300px" fails the
                                            // conversion and lands in the catch below.
                                            node.WidthPercent = Conversions.ToSingle(tagAttributeValues[I]);
                                        }

                                        break;
                                    case "BORDER":
                                        // BORDER is shared by TABLE and IMG through the same
                                        // BorderWidth field.
                                        node.Border = Conversions.ToShort(tagAttributeValues[I]);

                                        break;
                                    case "CELLPADDING":
                                        node.CellPadding = Conversions.ToShort(tagAttributeValues[I]);

                                        break;
                                    case "CELLSPACING":
                                        node.CellSpacing = Conversions.ToShort(tagAttributeValues[I]);

                                        break;
                                    case "ALIGN":
                                        if (Strings.UCase(tagAttributeValues[I]) == "CENTER") {
                                            node.Centered = true;
                                        }

                                        break;
                                }
                            }
                        }

                        // ■Tag_Table
                    } else if (TagName == "/TABLE") {
                        node.Mode = ItemState.TableEnd;

                        // ■TagTHEAD
                    } else if (TagName == "THEAD") {
                        node.Mode = ItemState.TagTHEAD;

                        // ■Tag_THEAD
                    } else if (TagName == "/THEAD") {
                        node.Mode = ItemState.Tag_THEAD;


                        // ■TagTBODY
                    } else if (TagName == "TBODY") {
                        node.Mode = ItemState.TagTBODY;

                        // ■Tag_TBODY
                    } else if (TagName == "/TBODY") {
                        node.Mode = ItemState.Tag_TBODY;

                        // ■TagTFOOT
                    } else if (TagName == "TFOOT") {
                        node.Mode = ItemState.TagTFOOT;

                        // ■Tag_TFOOT
                    } else if (TagName == "/TFOOT") {
                        node.Mode = ItemState.Tag_TFOOT;

                        // ■TagTR
                    } else if (TagName == "TR") {
                        node.Mode = ItemState.RowStart;

                        // ■Tag_TR
                    } else if (TagName == "/TR") {
                        node.Mode = ItemState.RowEnd;

                        // ■TagTD_TH
                    } else if (TagName == "TD" || TagName == "TH") {
                        node.Mode = ItemState.CellStart;
                        // ■パラメータ初期化
                        node.ColSpan = 1;
                        node.CellWidth = 1.0F;


                        if (ExtractTagAttributes(ref node.TagStr) > 0) {
                            int loopTo2 = Information.UBound(imageSources, 1);
                            for (I = 0; I <= loopTo2; I++) {
                                switch (imageSources[I]) {
                                    case "WIDTH":
                                        if (Strings.InStr(tagAttributeValues[I], "%", CompareMethod.Binary) > 0) {
                                            node.CellWidth = (float)(Conversions.ToDouble(Strings.Replace(tagAttributeValues[I], "%", "", 1, -1, CompareMethod.Binary)) / 100.0);
                                        } else {
                                            // Here the "px" suffix is removed first, so "120px"
                                            // gives 120. A percentage such as "25%" gives 0.25.
                                            node.CellWidth = Conversions.ToSingle(Strings.Replace(tagAttributeValues[I], "px", "", 1, -1, CompareMethod.Binary));
                                        }

                                        break;
                                    case "COLSPAN":
                                        node.ColSpan = Conversions.ToShort(tagAttributeValues[I]);

                                        break;
                                    case "ALIGN":
                                        if (Strings.UCase(tagAttributeValues[I]) == "CENTER") {
                                            node.Centered = true;
                                        }

                                        if (Strings.UCase(tagAttributeValues[I]) == "RIGHT") {
                                            node.RightAligned = true;
                                        }

                                        break;
                                }
                            }
                        }

                        //■Tag_TD_TH
                    } else if (TagName == "/TD" || TagName == "/TH") {
                        node.Mode = ItemState.CellEnd;

                        // ■TagFONT
                    } else if (TagName == "FONT") {
                        node.Mode = ItemState.FontStart;
                        // カレント文字属性の保存
                        node.FontName = defaultFontName;
                        node.TextColor = contentWidth;
                        node.FontSize = defaultFontSize;


                        if (ExtractTagAttributes(ref node.TagStr) > 0) {
                            int loopTo3 = Information.UBound(imageSources, 1);
                            for (I = 0; I <= loopTo3; I++) {
                                switch (imageSources[I]) {
                                    case "FACE":
                                        // For a face list the first name is kept: in
                                        // "Arial,Helvetica" the comma is at 6, so Left(…, 5) gives
                                        // "Arial". If the comma is the first character (position
                                        // 1), the whole value is kept as it is.
                                        if (Strings.InStr(tagAttributeValues[I], ",", CompareMethod.Binary) > 1) {
                                            // フォント名、フォント番号セットのテキストがあるので名称の部分だけ切り出す
                                            node.FontName = Strings.Left(tagAttributeValues[I], Strings.InStr(tagAttributeValues[I], ",", CompareMethod.Binary) - 1);
                                        } else {
                                            node.FontName = tagAttributeValues[I];
                                        }

                                        break;
                                    case "COLOR":
                                        colorName = Strings.Replace(tagAttributeValues[I], "#", "", 1, -1, CompareMethod.Binary);

                                        // '16進カラーの確認
                                        isHexColor = IsHexColor(colorName);
                                        if (isHexColor) {
                                            node.TextColor = Information.RGB(Conversions.ToInteger("&H" + Strings.Left(colorName, 2)), Conversions.ToInteger("&H" + Strings.Mid(colorName, 3, 2)), Conversions.ToInteger("&H" + Strings.Right(colorName, 2)));
                                        } else {
                                            node.TextColor = ParseColorName(ref tagAttributeValues[I]);
                                        }

                                        break;
                                    case "SIZE":
                                        if (Information.IsNumeric(tagAttributeValues[I])) {
                                            // A signed SIZE is relative, with 1.2 points per step:
                                            // "+2" gives default + 2.4. An unsigned SIZE is
                                            // absolute with 3 as the base: "5" gives default + 2.4
                                            // and "1" gives default - 2.4. A size that is not
                                            // numeric leaves the default in place.
                                            if (Strings.Left(tagAttributeValues[I], 1) == "+" | Strings.Left(tagAttributeValues[I], 1) == "-") {
                                                node.FontSize = (float)(defaultFontSize + 1.2 * Conversions.ToSingle(tagAttributeValues[I]));
                                            } else {
                                                node.FontSize = (float)(defaultFontSize + 1.2 * (float)(Conversions.ToDouble(tagAttributeValues[I]) - 3.0));
                                            }
                                        }

                                        break;
                                }
                            }
                        }
                        // ■Tag_FONT
                    } else if (TagName == "/FONT") {
                        node.Mode = ItemState.FontEnd;


                    } else if (TagName == "H1" || TagName == "H2" || TagName == "H3" || TagName == "H4" || TagName == "H5" || TagName == "H6") {
                        // All six heading levels share one mode. Only FontSize records the level.
                        node.Mode = ItemState.HeadingStart;

                        // The digit after "H" sets the size at 1.2 points per step from level 7.
                        // H1 gives 7 - 1 = 6, so default + 7.2, and H6 gives default + 1.2.
                        node.FontSize = (float)(defaultFontSize + 1.2 * (7.0F - Conversions.ToSingle(Strings.Mid(GetTagName(ref node.TagStr), 2, 1))));


                    } else if (TagName == "/H1" || TagName == "/H2" || TagName == "/H3" || TagName == "/H4" || TagName == "/H5" || TagName == "/H6") {
                        node.Mode = ItemState.HeadingEnd;

                        // ■TagBIG
                    } else if (TagName == "BIG") {
                        node.Mode = ItemState.SubHeadingStart;

                        // BIG and SMALL move one point from the default, not from the size
                        // currently in effect.
                        node.FontSize = (defaultFontSize + 1.0F);

                        // ■Tag_BIG
                    } else if (TagName == "/BIG") {
                        node.Mode = ItemState.SubHeadingEnd;

                        // ■TagSMALL
                    } else if (TagName == "SMALL") {
                        node.Mode = ItemState.MinorHeadingStart;

                        node.FontSize = (defaultFontSize - 1.0F);

                        // ■Tag_SMALL
                    } else if (TagName == "/SMALL") {
                        node.Mode = ItemState.MinorHeadingEnd;

                        // ■TagSUP
                    } else if (TagName == "SUP") {
                        node.Mode = ItemState.TagSUP;

                        // ■Tag_SUP
                    } else if (TagName == "/SUP") {
                        node.Mode = ItemState.Tag_SUP;

                        // ■TagSUB
                    } else if (TagName == "SUB") {
                        node.Mode = ItemState.TagSUB;

                        // ■Tag_SUB
                    } else if (TagName == "/SUB") {
                        node.Mode = ItemState.Tag_SUB;

                        // ■TagA
                    } else if (TagName == "A") {
                        node.Mode = ItemState.AnchorStart;


                        if (ExtractTagAttributes(ref node.TagStr) > 0) {
                            int loopTo4 = Information.UBound(imageSources, 1);
                            for (I = 0; I <= loopTo4; I++) {
                                switch (imageSources[I]) {
                                    case "HREF":
                                        // HREF is entity-decoded, so "&amp;" in a link becomes
                                        // "&". ID and NAME both write LinkAnchor, so when both are
                                        // present the later one wins.
                                        node.Href = DecodeEntities(tagAttributeValues[I]);
                                        break;
                                    case "ID":
                                    case "NAME":
                                        node.Name = tagAttributeValues[I];
                                        break;
                                    case "TITLE":
                                        node.LinkTitle = tagAttributeValues[I];
                                        break;
                                }
                            }
                        }
                        // リンク属性の保存　＆　(新たにｾｯﾄされるまで)使用しない
                        node.Top = -1;
                        node.Bottom = -1;
                        node.Left = -1;
                        node.Right = -1;


                        // ■Tag_A
                    } else if (TagName == "/A") {
                        node.Mode = ItemState.AnchorEnd;


                        // ■TagIMG
                    } else if (TagName == "IMG") {
                        node.Mode = ItemState.Image;
                        // Image spacing defaults to 2 before attributes, so HSPACE and VSPACE of 0
                        // must be given explicitly to remove it. WIDTH and HEIGHT are converted as
                        // integers, so "50%" or "50px" throws and lands in the catch.
                        node.HSpace = 2;
                        node.VSpace = 2;

                        if (ExtractTagAttributes(ref node.TagStr) > 0) {
                            int loopTo5 = Information.UBound(imageSources, 1);
                            for (I = 0; I <= loopTo5; I++) {
                                switch (imageSources[I]) {
                                    case "SRC":
                                        node.Source = DecodeEntities(tagAttributeValues[I]);

                                        break;
                                    case "ALT":
                                        node.AltText = DecodeEntities(tagAttributeValues[I]);

                                        break;
                                    case "WIDTH":
                                        node.ImageWidth = Conversions.ToInteger(tagAttributeValues[I]);

                                        break;
                                    case "HEIGHT":
                                        node.ImageHeight = Conversions.ToInteger(tagAttributeValues[I]);

                                        break;
                                    case "HSPACE":
                                        node.HSpace = Conversions.ToShort(tagAttributeValues[I]);
                                        break;
                                    case "VSPACE":
                                        node.VSpace = Conversions.ToShort(tagAttributeValues[I]);
                                        break;
                                    case "BORDER":
                                        node.Border = Conversions.ToShort(tagAttributeValues[I]);

                                        break;
                                }
                            }
                        }
                        // ■TagCENTER
                    } else if (TagName == "CENTER") {
                        node.Mode = ItemState.CenterStart;
                        // ■Tag_CENTER
                    } else if (TagName == "/CENTER") {
                        node.Mode = ItemState.CenterEnd;
                        // ■TagFORM
                    } else if (TagName == "FORM") {
                        node.Mode = ItemState.TagFORM;
                        // ■Tag_FORM
                    } else if (TagName == "/FORM") {
                        node.Mode = ItemState.Tag_FORM;
                        // ■TagSCRIPT
                    } else if (TagName == "SCRIPT") {
                        node.Mode = ItemState.ScriptStart;
                        // ■Tag_SCRIPT
                    } else if (TagName == "/SCRIPT") {
                        node.Mode = ItemState.ScriptEnd;
                        // ■TagSTYLE
                    } else if (TagName == "STYLE") {
                        node.Mode = ItemState.StyleStart;
                        // ■Tag_STYLE
                    } else if (TagName == "/STYLE") {
                        node.Mode = ItemState.StyleEnd;
                        // ■OtherTag
                    } else {
                        // Any tag not listed, including ones in lower case if GetTagName does not
                        // upper-case them, still counts as processed and gets the Other mode.
                        node.Mode = ItemState.Other;
                    }
                } else {
                    node.Mode = ItemState.OtherStr;
                    // Text outside tags is entity-decoded and then split on single spaces only. "a
                    // b" yields "a", "" and "b", so an empty word can appear. Tabs and newlines
                    // stay inside words.
                    if (Strings.InStr(DecodeEntities(node.TagStr), " ", CompareMethod.Binary) > 0) {
                        node.Words = Strings.Split(DecodeEntities(node.TagStr), " ", -1, CompareMethod.Binary);
                    } else {
                        // Text with no space becomes a one-word array, so CurrentWord is always
                        // set for text nodes.
                        node.Words = new[] {DecodeEntities(node.TagStr)};
                    }
                }
            } catch (Exception e) {
                // Any failure, such as a value that cannot be converted, is shown in a message box
                // and then swallowed. Fields already assigned for the node keep their values, and
                // the attributes after the failing one are not applied.
                MessageBox.Show(e.Message);
            }
        }
    }
}
