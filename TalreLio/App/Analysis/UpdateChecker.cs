/*
 * Holds fixed values for an analysis add-in: an executable name, class id strings, GUIDs parsed
 * from StringPool entries, command, flag and menu numbers, setting and scope key names, and byte
 * arrays, grouped into nested classes. Only two methods do work. DecryptPayload hands a byte
 * array, with a value from SingletonHolder041, to SingletonHolder121 and returns its string.
 * BuildUpdateMessage reads a Version, turns its major, minor and revision numbers into text, may
 * rewrite the revision text, and formats the three into one culture-specific string. No state is
 * shared between calls beyond the static fields set once at type initialization.
 */
namespace App.Analysis
{
    using System;
    using System.Globalization;

    /// <summary>
    /// All members are constants, static fields, static methods or nested types, so an instance of
    /// this class carries no data of its own.
    /// </summary>
    internal sealed class UpdateChecker
    {
        /// <summary>
        /// Const strings are copied into each calling assembly at compile time, so changing this
        /// text only takes effect in callers that are rebuilt.
        /// </summary>
        public const string UpdateCheckExeName = "TalreLio.CodeItRight.UpdateCheck.exe";
        /// <summary>
        /// Only this id is wrapped in braces, and the ids mix upper and lower case hex; the Guid
        /// constructor accepts both forms, but plain string comparison between these constants
        /// would not treat them as equal.
        /// </summary>
        public const string ClassId01 = "{485fbbbe-edfa-4775-94f3-79ed9d5ce70e}";
        public const string ClassId02 = "C67712BC-DBBB-4f72-8637-CF9A2F2E6A69";
        public const string ClassId03 = "DFF4EED1-0C95-4c30-AF21-BE13563A10A7";
        public const string ClassId04 = "D3B263E2-C32B-492D-875B-AFFFE33E71C2";
        public const string ClassId05 = "1F4AC99E-F346-4A76-9400-CBEB2A9C047F";
        public const string ClassId06 = "85B3EC8D-C00A-472C-ACA0-7B6FCA089599";
        public const string ClassId07 = "BA34F28B-6D50-492D-B33C-7512F26755EC";
        public const string ClassId08 = "8CE72C49-2254-46FB-A8F7-36D55F5B422D";
        public const string ClassId09 = "C3DF5D7E-9226-4C8F-9E1C-DCF74710C0FF";
        public const string ClassId10 = "977FE6E2-552D-4db6-8A70-4414F52CFFE8";

        /// <summary>
        /// Empty constructor; nothing here needs per-instance setup.
        /// </summary>
        public UpdateChecker()
        {
        }

        /// <summary>
        /// These static readonly fields are set once, in textual order, when the type is
        /// initialized; if a pooled string is not valid GUID text, the Guid constructor throws
        /// FormatException, which surfaces as TypeInitializationException and then blocks every
        /// later use of this class's static members.
        /// </summary>
        public static readonly Guid ResolvedGuid1 = new Guid(StringPool.GetString(449));
        public static readonly Guid ResolvedGuid2 = new Guid(StringPool.GetString(522));
        public static readonly Guid ResolvedGuid3 = new Guid(StringPool.GetString(595));
        public static readonly Guid ResolvedGuid4 = new Guid(StringPool.GetString(668));
        public static readonly Guid ResolvedGuid5 = new Guid(StringPool.GetString(741));
        public static readonly Guid ResolvedGuid6 = new Guid(StringPool.GetString(814));
        public static readonly Guid ResolvedGuid7 = new Guid(StringPool.GetString(887));
        public static readonly Guid ResolvedGuid8 = new Guid(StringPool.GetString(960));
        public static readonly Guid ResolvedGuid9 = new Guid(StringPool.GetString(1033));

        /// <summary>
        /// The result comes entirely from SingletonHolder121, which receives the caller's array
        /// unchanged together with whatever SingletonHolder041.Call returns at that moment; this
        /// method adds no checks, so an empty or null array is handled, or rejected, by that helper
        /// alone.
        /// </summary>
        public static string DecryptPayload(byte[] payload)
        {
            return SingletonHolder121.Invoke(SingletonHolder041.Call(), payload);
        }

        /// <summary>
        /// Builds its result in two phases: first the revision text is produced and possibly
        /// rewritten, then the major, minor and revision texts are placed in an argument array and
        /// formatted with a culture and a pooled format string. The slot each value fills and the
        /// array size come from ConstantPool, so the format string's placeholders and those pool
        /// entries must stay in step.
        /// </summary>
        public static string BuildUpdateMessage()
        {
            // The Version comes from three chained calls, each passing its result to the next, so
            // the first helper's output decides which version is described.
            Version version = VersionHolder.Invoke(InvoiceHolder.Invoke(LedgerHolder.Call()));
            // The revision number is copied into a local because the next call takes it by ref,
            // and a ref argument must be an assignable variable, not a method result.
            int revision = SingletonHolder068.Invoke(version);
            string revisionText = SingletonHolder009.Call(ref revision);
            // The null test comes first so that, through short-circuit evaluation, neither helper
            // call in the later conditions ever receives a null revision text; all three
            // conditions must hold before the text is rewritten.
            if (revisionText != null
                && SingletonHolder123.Invoke(revisionText) > ConstantPool.ReadInt(120)
                && SingletonHolder100.Invoke(revisionText, ConstantPool.ReadInt(124)) != ConstantPool.ReadInt(128))
            {
                revisionText = SingletonHolder128.Call(StringPool.GetString(423), revisionText);
            }

            // The culture is fetched once and passed to the formatting call, so digits and
            // separators in the result follow that culture and not the thread's current one.
            CultureInfo culture = SingletonHolder057.Call();
            string format = StringPool.GetString(426);
            // Slots in this array that none of the three assignments fill stay null, and a pooled
            // index at or beyond the array's length makes the assignment throw
            // IndexOutOfRangeException.
            object[] args = new object[ConstantPool.ReadInt(132)];
            // Major and minor, like the revision, are copied into locals first so they can be
            // passed by ref to the same text conversion.
            int major = SingletonHolder013.Invoke(version);
            args[ConstantPool.ReadInt(136)] = SingletonHolder009.Call(ref major);
            int minor = VersionPartHolder.Invoke(version);
            args[ConstantPool.ReadInt(140)] = SingletonHolder009.Call(ref minor);
            args[ConstantPool.ReadInt(144)] = revisionText;
            // All parts meet here: the culture, the pooled format string and the filled argument
            // array go to SingletonHolder003, whose string is returned as is.
            return SingletonHolder003.Call(culture, format, args);
        }

        /// <summary>
        /// A nested class's static fields are initialized on their own schedule, so reading these
        /// GUIDs does not require, or trigger, parsing of the outer class's GUIDs, and a bad string
        /// here fails only on access to this class.
        /// </summary>
        internal sealed class ComGuids
        {
            public ComGuids()
            {
            }

            public static readonly Guid ComGuid1 = new Guid(StringPool.GetString(1106));
            public static readonly Guid ComGuid2 = new Guid(StringPool.GetString(1183));
            public static Guid ComGuid3 = new Guid(StringPool.GetString(1260));
            public static readonly Guid ComGuid4 = new Guid(StringPool.GetString(1337));
        }

        /// <summary>
        /// The three values step by four, 0x103 to 0x107 to 0x10B, so they share their high bits
        /// and differ only in bits 2 and 3.
        /// </summary>
        internal sealed class FlagValues
        {
            public const uint FlagValue1 = 0x103u;
            public const uint FlagValue2 = 0x107u;
            public const uint FlagValue3 = 0x10bu;
            public FlagValues()
            {
            }
        }

        /// <summary>
        /// The numbers mostly climb by one from 0x2201 but skip ranges, so an id cannot be computed
        /// from its position in the list.
        /// </summary>
        internal sealed class CommandIds
        {
            public const uint CommandId01 = 0x2201u;
            public const uint CommandId02 = 0x2202u;
            public const uint CommandId03 = 0x2203u;
            public const uint CommandId04 = 0x2204u;
            public const uint CommandId05 = 0x2205u;
            public const uint CommandId06 = 0x2206u;
            /// <summary>
            /// Here the sequence jumps from 0x2206 to 0x2209, so CommandId07 is 0x2209, not 0x2207.
            /// </summary>
            public const uint CommandId07 = 0x2209u;
            public const uint CommandId08 = 0x220Au;
            public const uint CommandId09 = 0x220Bu;
            public const uint CommandId10 = 0x220Cu;
            public const uint CommandId11 = 0x220Du;
            public const uint CommandId12 = 0x220Eu;
            public const uint CommandId13 = 0x220Fu;
            public const uint CommandId14 = 0x2210u;
            public const uint CommandId15 = 0x2211u;
            public const uint CommandId16 = 0x2212u;
            public const uint CommandId17 = 0x2213u;
            public const uint CommandId18 = 0x2214u;
            public const uint CommandId19 = 0x2215u;
            public const uint CommandId20 = 0x2216u;
            public const uint CommandId21 = 0x2217u;
            public const uint CommandId22 = 0x2218u;
            public const uint CommandId23 = 0x2219u;
            /// <summary>
            /// Another gap: CommandId23 is 0x2219 and CommandId24 is 0x2220, skipping 0x221A
            /// through 0x221F.
            /// </summary>
            public const uint CommandId24 = 0x2220u;
            public const uint CommandId25 = 0x2221u;
            public const uint CommandId26 = 0x2222u;
            public const uint CommandId27 = 0x2223u;
            public const uint CommandId28 = 0x2224u;
            public const uint CommandId29 = 0x2225u;
            public const uint CommandId30 = 0x2226u;
            public const uint CommandId31 = 0x2227u;
            public const uint CommandId32 = 0x2228u;
            public const uint CommandId33 = 0x2229u;
            public const uint CommandId34 = 0x222Au;
            /// <summary>
            /// The run jumps from 0x222A to 0x2230, and further on from 0x2232 to 0x2235, so
            /// neighbouring members are not always consecutive numbers.
            /// </summary>
            public const uint CommandId35 = 0x2230u;
            public const uint CommandId36 = 0x2231u;
            public const uint CommandId37 = 0x2232u;
            public const uint CommandId38 = 0x2235u;
            public const uint CommandId39 = 0x2236u;
            public const uint CommandId40 = 0x2237u;
            public const uint CommandId41 = 0x2238u;
            public const uint CommandId42 = 0x2239u;
            public const uint CommandId43 = 0x2240u;
            public const uint CommandId44 = 0x2241u;
            public const uint CommandId45 = 0x2242u;
            public const uint CommandId46 = 0x2243u;
            public const uint CommandId47 = 0x2244u;
            public const uint CommandId48 = 0x2245u;
            public const uint CommandId49 = 0x2246u;
            public const uint CommandId50 = 0x2247u;
            public const uint CommandId51 = 0x2248u;
            public const uint CommandId52 = 0x2249u;
            public const uint CommandId53 = 0x2250u;
            public const uint CommandId54 = 0x2251u;
            public const uint CommandId55 = 0x2252u;
            public const uint CommandId56 = 0x2253u;
            public const uint CommandId57 = 0x2254u;
            public const uint CommandId58 = 0x2255u;
            public const uint CommandId59 = 0x2256u;
            public const uint CommandId60 = 0x2257u;
            public const uint CommandId61 = 0x2258u;
            public const uint CommandId62 = 0x2259u;
            public const uint CommandId63 = 0x2260u;
            public const uint CommandId64 = 0x2261u;
            public const uint CommandId65 = 0x2262u;
            public const uint CommandId66 = 0x2263u;
            public const uint CommandId67 = 0x2264u;
            public const uint CommandId68 = 0x2265u;
            public const uint CommandId69 = 0x2266u;
            public const uint CommandId70 = 0x2267u;
            /// <summary>
            /// The last four ids leave the 0x22xx run entirely: 0x2520, 0x3220, 0x4220 and 0x5220
            /// share the low byte 0x20 but differ in the high byte.
            /// </summary>
            public const uint CommandId71 = 0x2520u;
            public const uint CommandId72 = 0x3220u;
            public const uint CommandId73 = 0x4220u;
            public const uint CommandId74 = 0x5220u;
            public CommandIds()
            {
            }
        }

        /// <summary>
        /// Two consecutive values, 300 and 301, then 401, which is one hundred above the second
        /// rather than next in line.
        /// </summary>
        internal sealed class MenuCommands
        {
            public const uint MenuCommand1 = 300u;
            public const uint MenuCommand2 = 301u;
            public const uint MenuCommand3 = 401u;
            public MenuCommands()
            {
            }
        }

        /// <summary>
        /// Each constant is the literal key text; the member name is only the C# handle, so
        /// renaming a member is harmless but changing a string changes which key is read or
        /// written.
        /// </summary>
        internal sealed class SettingKeys
        {
            public const string LoadKey = "Load";
            public const string ActiveViolationsGridLayoutKey = "ActiveViolationsGridLayout";
            public const string ExcludedViolationsGridLayoutKey = "ExcludedViolationsGridLayout";
            /// <summary>
            /// The stored key text ends in 2, which its member name does not show; the same holds
            /// for ExcludedFilesGridLayoutKey, so searches for the plain text will not find these
            /// keys.
            /// </summary>
            public const string ExcludedRulesGridLayoutKey = "ExcludedRulesGridLayout2";
            public const string ExcludedModulesGridLayoutKey = "ExcludedModulesGridLayout";
            public const string ExcludedFilesGridLayoutKey = "ExcludedFilesGridLayout2";
            public const string ExcludedProjectsGridLayoutKey = "ExcludedProjectsGridLayout";
            public const string ParseAllSolutionKey = "ParseAllSolution";
            public const string PlaceMessagesToOutputWindowKey = "PlaceMessagesToOutputWindow";
            /// <summary>
            /// Two very short key strings whose member names simply repeat the text; they are kept
            /// exactly as written.
            /// </summary>
            public const string SettingPs = "ps";
            public const string SettingRs = "rs";
            public const string StatisticsShowTotalsKey = "StatisticsShowTotals";
            public const string StatisticsShowColorRangesKey = "StatisticsShowColorRanges";
            public const string StatisticsDefaultReportKey = "StatisticsDefaultReport";
            public const string StatisticsDefaultReportNameKey = "StatisticsDefaultReportName";
            public const string StatisticsShowChartsKey = "StatisticsShowCharts";
            public const string EEStatisticsDefaultReportNameKey = "EEStatisticsDefaultReportName";
            public const string MetricsShowGroupsKey = "MetricsShowGroups";
            public const string MetricsShowChartsKey = "MetricsShowCharts";
            public const string MetricsDefaultReportNameKey = "MetricsDefaultReportName";
            /// <summary>
            /// The key text carries a _1 suffix absent from the member name, so any lookup through
            /// this constant matches only the suffixed text.
            /// </summary>
            public const string AnnounceHideKey = "Announce_Hide_1";
            public const string ShowErrorListWithoutViolationsKey = "ShowErrorListWithoutViolationsReport";
            public const string ShowErrorListWithViolationsKey = "ShowErrorListWithViolationsReport";
            public const string DisplaySummaryReportAfterAnalysisKey = "DisplaySummaryReportAfterAnalysis";
            public SettingKeys()
            {
            }
        }

        /// <summary>
        /// Key names for choosing which files an analysis covers: relative and absolute
        /// modified-since values each come with their own enable key, alongside opened, checked-out
        /// and specified-file choices.
        /// </summary>
        internal sealed class ScopeKeys
        {
            public const string ModifiedSinceRelKey = "ModifiedSinceRel";
            public const string EnableAnalyzeFilesAfterRelDateKey = "EnableAnalyzeFilesAfterRelDate";
            public const string ModifiedSinceDateKey = "ModifiedSinceDate";
            public const string EnableAnalyzeFilesAfterKey = "EnableAnalyzeFilesAfter";
            public const string OpenedFilesKey = "OpenedFiles";
            public const string CheckedOutFilesKey = "CheckedOutFiles";
            public const string SpecifiedFilesKey = "SpecifiedFiles";
            public const string SpecifiedFilesPatternsKey = "SpecifiedFilesPatterns";
            public ScopeKeys()
            {
            }
        }

        /// <summary>
        /// Holds 114 static readonly byte arrays with no initializer; readonly lets them be
        /// assigned only within this class's static initialization, yet it protects only the
        /// reference, so the bytes inside any array can still be changed by code that reads the
        /// field.
        /// </summary>
        internal sealed class EmbeddedData
        {
            public static readonly byte[] EmbeddedData001;
            public static readonly byte[] EmbeddedData002;
            public static readonly byte[] EmbeddedData003;
            public static readonly byte[] EmbeddedData004;
            public static readonly byte[] EmbeddedData005;
            public static readonly byte[] EmbeddedData006;
            public static readonly byte[] EmbeddedData007;
            public static readonly byte[] EmbeddedData008;
            public static readonly byte[] EmbeddedData009;
            public static readonly byte[] EmbeddedData010;
            public static readonly byte[] EmbeddedData011;
            public static readonly byte[] EmbeddedData012;
            public static readonly byte[] EmbeddedData013;
            public static readonly byte[] EmbeddedData014;
            public static readonly byte[] EmbeddedData015;
            public static readonly byte[] EmbeddedData016;
            public static readonly byte[] EmbeddedData017;
            public static readonly byte[] EmbeddedData018;
            public static readonly byte[] EmbeddedData019;
            public static readonly byte[] EmbeddedData020;
            public static readonly byte[] EmbeddedData021;
            public static readonly byte[] EmbeddedData022;
            public static readonly byte[] EmbeddedData023;
            public static readonly byte[] EmbeddedData024;
            public static readonly byte[] EmbeddedData025;
            public static readonly byte[] EmbeddedData026;
            public static readonly byte[] EmbeddedData027;
            public static readonly byte[] EmbeddedData028;
            public static readonly byte[] EmbeddedData029;
            public static readonly byte[] EmbeddedData030;
            public static readonly byte[] EmbeddedData031;
            public static readonly byte[] EmbeddedData032;
            public static readonly byte[] EmbeddedData033;
            public static readonly byte[] EmbeddedData034;
            public static readonly byte[] EmbeddedData035;
            public static readonly byte[] EmbeddedData036;
            public static readonly byte[] EmbeddedData037;
            public static readonly byte[] EmbeddedData038;
            public static readonly byte[] EmbeddedData039;
            public static readonly byte[] EmbeddedData040;
            public static readonly byte[] EmbeddedData041;
            public static readonly byte[] EmbeddedData042;
            public static readonly byte[] EmbeddedData043;
            public static readonly byte[] EmbeddedData044;
            public static readonly byte[] EmbeddedData045;
            public static readonly byte[] EmbeddedData046;
            public static readonly byte[] EmbeddedData047;
            public static readonly byte[] EmbeddedData048;
            public static readonly byte[] EmbeddedData049;
            public static readonly byte[] EmbeddedData050;
            public static readonly byte[] EmbeddedData051;
            public static readonly byte[] EmbeddedData052;
            public static readonly byte[] EmbeddedData053;
            public static readonly byte[] EmbeddedData054;
            public static readonly byte[] EmbeddedData055;
            public static readonly byte[] EmbeddedData056;
            public static readonly byte[] EmbeddedData057;
            public static readonly byte[] EmbeddedData058;
            public static readonly byte[] EmbeddedData059;
            public static readonly byte[] EmbeddedData060;
            public static readonly byte[] EmbeddedData061;
            public static readonly byte[] EmbeddedData062;
            public static readonly byte[] EmbeddedData063;
            public static readonly byte[] EmbeddedData064;
            public static readonly byte[] EmbeddedData065;
            public static readonly byte[] EmbeddedData066;
            public static readonly byte[] EmbeddedData067;
            public static readonly byte[] EmbeddedData068;
            public static readonly byte[] EmbeddedData069;
            public static readonly byte[] EmbeddedData070;
            public static readonly byte[] EmbeddedData071;
            public static readonly byte[] EmbeddedData072;
            public static readonly byte[] EmbeddedData073;
            public static readonly byte[] EmbeddedData074;
            public static readonly byte[] EmbeddedData075;
            public static readonly byte[] EmbeddedData076;
            public static readonly byte[] EmbeddedData077;
            public static readonly byte[] EmbeddedData078;
            public static readonly byte[] EmbeddedData079;
            public static readonly byte[] EmbeddedData080;
            public static readonly byte[] EmbeddedData081;
            public static readonly byte[] EmbeddedData082;
            public static readonly byte[] EmbeddedData083;
            public static readonly byte[] EmbeddedData084;
            public static readonly byte[] EmbeddedData085;
            public static readonly byte[] EmbeddedData086;
            public static readonly byte[] EmbeddedData087;
            public static readonly byte[] EmbeddedData088;
            public static readonly byte[] EmbeddedData089;
            public static readonly byte[] EmbeddedData090;
            public static readonly byte[] EmbeddedData091;
            public static readonly byte[] EmbeddedData092;
            public static readonly byte[] EmbeddedData093;
            public static readonly byte[] EmbeddedData094;
            public static readonly byte[] EmbeddedData095;
            public static readonly byte[] EmbeddedData096;
            public static readonly byte[] EmbeddedData097;
            public static readonly byte[] EmbeddedData098;
            public static readonly byte[] EmbeddedData099;
            public static readonly byte[] EmbeddedData100;
            public static readonly byte[] EmbeddedData101;
            public static readonly byte[] EmbeddedData102;
            public static readonly byte[] EmbeddedData103;
            public static readonly byte[] EmbeddedData104;
            public static readonly byte[] EmbeddedData105;
            public static readonly byte[] EmbeddedData106;
            public static readonly byte[] EmbeddedData107;
            public static readonly byte[] EmbeddedData108;
            public static readonly byte[] EmbeddedData109;
            public static readonly byte[] EmbeddedData110;
            public static readonly byte[] EmbeddedData111;
            public static readonly byte[] EmbeddedData112;
            public static readonly byte[] EmbeddedData113;
            public static readonly byte[] EmbeddedData114;
            public EmbeddedData()
            {
            }
        }
    }
}
