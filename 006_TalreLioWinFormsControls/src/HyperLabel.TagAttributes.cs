/*
 * Parses name=value attributes from a tag into the shared tagNames and linkNames arrays, resets
 * formatting through the control's helpers, and decodes decimal character entities while turning
 * line breaks and tabs into spaces. Each ExtractTagAttributes call rebuilds both arrays, which
 * pair up index for index with its returned count.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TalreLio.WinForms.Controls
{
    public sealed partial class HyperLabel : UserControl
    {
        /// <summary>
        /// With no space in the tag, the count is 0 and both arrays stay null. For a href="x", the
        /// name " href" trims to href and the value "x drops its leading quote, giving a count of
        /// 1. Positions are checked shorts, so one past 32767 throws OverflowException.
        /// </summary>
        public short ExtractTagAttributes(ref string tag)
        {
            tagNames = null;
            linkNames = null;
            short ExtractTagAttributesRet = default(short);
            short n = checked((short)Strings.InStr(tag, " ", CompareMethod.Binary));
            short endPos;
            short idx = 0;
            if (n > 0)
            {
                while (Strings.InStr(n, tag, "=", CompareMethod.Binary) > 0)
                {
                    endPos = checked((short)Strings.InStr(n + 1, tag, "=", CompareMethod.Binary));
                    // CopyArray keeps earlier entries while adding one slot, so names and values
                    // stay paired.
                    tagNames = (string[])Utils.CopyArray(tagNames, new string[idx + 1]);
                    tagNames[idx] = Strings.Replace(Strings.RTrim(Strings.LTrim(Strings.Mid(tag, n, endPos - n))), "\t", "", 1, -1, CompareMethod.Binary);

                    // Get the argument value:
                    string quotationMark = " ";
                    // Skips spaces after the equals sign so n lands on the value's first
                    // character.
                    for (n = checked((short)(endPos + 1)); Strings.Mid(tag, n, 1) == ' '.ToString(); n = checked((short)(n + 1)))
                    {
                    }
                    // A value opening with a single or double quote ends at the next matching
                    // quote. Otherwise a space ends it, and without a closing mark the value runs
                    // to the tag's end.
                    if (Strings.Mid(tag, n, 1) == "'" | Strings.Mid(tag, n, 1) == "\"" | Strings.Mid(tag, n, 1) == ' '.ToString())
                    {
                        quotationMark = Strings.Mid(tag, n, 1);
                    }
                    if (Strings.InStr(n + 1, tag, quotationMark, CompareMethod.Binary) > 0)
                    {
                        endPos = checked((short)Strings.InStr(n + 1, tag, quotationMark, CompareMethod.Binary));
                    }
                    else
                    {
                        endPos = checked((short)Strings.Len(tag));
                    }

                    linkNames = (string[])Utils.CopyArray(linkNames, new string[idx + 1]);
                    linkNames[idx] = Strings.RTrim(Strings.Mid(tag, n, endPos - n));

                    if (Strings.Left(linkNames[idx], 1) == quotationMark)
                    {
                        linkNames[idx] = Strings.Mid(linkNames[idx], 2);
                    }

                    // Resumes past the value so the next = found belongs to the next attribute.
                    n = checked((short)(endPos + 1));
                    idx = checked((short)(idx + 1));
                }
            }
            ExtractTagAttributesRet = idx;
            return ExtractTagAttributesRet;
        }
        private void ApplyFontSettings()
        {
            // Uses the stored default font name and size.
            SetFormat(defaultFontName, defaultFontSize2);
            SetNormalStyle(FontStyle.Regular);
            PushColor(Color.FromArgb(dpiX));
        }
        private static string DecodeNumericEntities(string sText)
        {
            string DecodeNumericEntitiesRet = default(string);
            string decodedText = string.Empty;
            // Text without &# skips the walk and only gets the whitespace replacement.
            if (Strings.InStr(sText, "&#", CompareMethod.Binary) > 0)
            {
                short i = 1;
                while (i <= Strings.Len(sText))
                {
                    // Needs &#, a digit right after it and a semicolon anywhere later. For A&#66;C
                    // the digits give 66, hex 42, so B is emitted, giving ABC.
                    if ((Strings.Mid(sText, i, 2) == "&#") & Strings.InStr(i, sText, ";", CompareMethod.Binary) > 0 & Information.IsNumeric(Strings.Mid(sText, i + 2, 1)))
                    {
                        i = checked((short)(i + 2));
                        int s = 0;

                        while (Information.IsNumeric(Strings.Mid(sText, i, 1)))
                        {
                            s = s * 10 + Conversions.ToShort(Strings.Mid(sText, i, 1));
                            i = checked((short)(i + 1));
                        }

                        // Codes up to FFFF (a hex form of at most four digits) are emitted, and
                        // larger codes, beyond ChrW, are dropped. For example, &#65; becomes A.
                        if (Strings.Len(Conversion.Hex(s)) <= 4)
                        {
                            decodedText += Strings.ChrW(Conversions.ToInteger("&H" + Conversion.Hex(s)));
                        }
                        // Steps over the character ending the digits, the semicolon when well
                        // formed.
                        i = checked((short)(i + 1));
                    }
                    else
                    {
                        decodedText += Strings.Mid(sText, i, 1);
                        i = checked((short)(i + 1));
                    }
                }
            }
            else
            {
                decodedText = sText;
            }

            // CRLF is replaced before a lone LF, so a Windows line break yields one space, not
            // two.
            DecodeNumericEntitiesRet = Strings.Replace(Strings.Replace(Strings.Replace(decodedText, "\r\n", " ", 1, -1, CompareMethod.Binary), "\n", " ", 1, -1, CompareMethod.Binary), "\t", " ", 1, -1, CompareMethod.Binary);
            return DecodeNumericEntitiesRet;
        }
    }
}
