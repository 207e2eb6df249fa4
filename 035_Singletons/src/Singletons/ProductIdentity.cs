/*
 * Gathers fixed identifiers in static members grouped into nested classes: GUID text and parsed
 * Guid values, unsigned status, command and view ids, setting-name keys, an executable file name
 * and a set of byte-array fields. Two static helpers add behaviour. ComputeKeyedHash passes its
 * bytes, together with an object fetched from InstanceHolder942, to SingletonHolder1122 and
 * returns that string. GetVersionString reads a Version through a chain of helper calls and
 * formats three numbers from it as dot-separated text. No instance state exists, and the static
 * readonly fields are built by the type initializer before their first use.
 */
using System;
using System.Globalization;

namespace Singletons
{
	/// <summary>
	/// Holds no instance members; callers reach the grouped constants through nested names such as
	/// ProductIdentity.CommandIds.
	/// </summary>
	internal sealed class ProductIdentity
	{
		#region Guids

		/// <summary>
		/// A const is copied into each calling site at compile time, so a changed value only
		/// reaches code compiled after the change.
		/// </summary>
		public const string ExecutableName = "TalreLio.CodeItRight.UpdateCheck.clr4.exe";

		/// <summary>
		/// ProductGuidText01 is braced and lower case, while the others have no braces and mixed
		/// case; the Guid constructor accepts both forms. ProductGuidText01 has no parsed
		/// counterpart among the ProductGuid fields.
		/// </summary>
		public const string ProductGuidText01 = "{485fbbbe-edfa-4775-94f3-79ed9d5ce70e}";
		public const string ProductGuidText02 = "C67712BC-DBBB-4f72-8637-CF9A2F2E6A69";
		public const string ProductGuidText03 = "DFF4EED1-0C95-4c30-AF21-BE13563A10A7";
		public const string ProductGuidText04 = "D3B263E2-C32B-492D-875B-AFFFE33E71C2";
		public const string ProductGuidText05 = "1F4AC99E-F346-4A76-9400-CBEB2A9C047F";
		public const string ProductGuidText06 = "85B3EC8D-C00A-472C-ACA0-7B6FCA089599";
		public const string ProductGuidText07 = "BA34F28B-6D50-492D-B33C-7512F26755EC";
		public const string ProductGuidText08 = "8CE72C49-2254-46FB-A8F7-36D55F5B422D";
		public const string ProductGuidText09 = "C3DF5D7E-9226-4C8F-9E1C-DCF74710C0FF";
		public const string ProductGuidText10 = "977FE6E2-552D-4db6-8A70-4414F52CFFE8";

		/// <summary>
		/// Numbering is shifted by one: ProductGuid01 parses ProductGuidText02, and so on up to
		/// ProductGuid09 from ProductGuidText10. A new pair has to follow that offset. A malformed
		/// text would throw while the type initializer runs, which surfaces as a
		/// TypeInitializationException on first use of ProductIdentity.
		/// </summary>
		public static readonly Guid ProductGuid01 = new Guid(ProductGuidText02);
		public static readonly Guid ProductGuid02 = new Guid(ProductGuidText03);
		public static readonly Guid ProductGuid03 = new Guid(ProductGuidText04);
		public static readonly Guid ProductGuid04 = new Guid(ProductGuidText05);
		public static readonly Guid ProductGuid05 = new Guid(ProductGuidText06);
		public static readonly Guid ProductGuid06 = new Guid(ProductGuidText07);
		public static readonly Guid ProductGuid07 = new Guid(ProductGuidText08);
		public static readonly Guid ProductGuid08 = new Guid(ProductGuidText09);
		public static readonly Guid ProductGuid09 = new Guid(ProductGuidText10);

		#endregion Guids

		/// <summary>
		/// Returns whatever SingletonHolder1122.InvokeVirtual produces from the object that
		/// InstanceHolder942.InvokeStatic supplies and the given bytes. Nothing here checks data
		/// for null or empty, so those cases behave as that call does.
		/// </summary>
		public static string ComputeKeyedHash(byte[] data)
		{
			return SingletonHolder1122.InvokeVirtual(InstanceHolder942.InvokeStatic(), data);
		}

		/// <summary>
		/// Builds three-part text of the form first.second.third; the pattern has exactly three
		/// placeholders, matching the three-element args array.
		/// </summary>
		public static string GetVersionString()
		{
			// The Version comes from three nested steps, each consuming the previous result:
			// AssemblyVersionProvider supplies the start, EbonyCell maps it, and Holder1033 maps
			// that to a Version.
			Version version = Holder1033.InvokeVirtual(EbonyCell.InvokeVirtual(AssemblyVersionProvider.InvokeStatic()));

			// The third number becomes text first because it alone may be rewritten before
			// formatting.
			int thirdNumber = SlotHolder120.InvokeVirtual(version);
			string thirdPart = thirdNumber.ToString();

			// Text from int.ToString is never null or empty, so the first two tests always hold
			// and the character test decides. When the character that SingletonHolder013 returns
			// for this text and 0 is anything but '1', OasisSlot rebuilds the text from "0" and
			// the original text.
			if (thirdPart != null
				&& thirdPart.Length > 0
				&& SingletonHolder013.InvokeVirtual(thirdPart, 0) != '1')
			{
				thirdPart = OasisSlot.InvokeStatic("0", thirdPart);
			}

			// The culture only reaches the final format call; the three parts are already strings
			// by then.
			CultureInfo culture = ProjectReferenceGraph.InvokeStatic();
			// Index order matters: slots 0, 1 and 2 feed {0}, {1} and {2}.
			object[] args = new object[3];

			// All three numbers are read from the same Version instance. The parameterless
			// ToString here uses the current culture, not the one fetched above.
			int firstNumber = SharedSeal3.InvokeVirtual(version);
			args[0] = firstNumber.ToString();

			int secondNumber = Holder0122.InvokeVirtual(version);
			args[1] = secondNumber.ToString();

			args[2] = thirdPart;

			// SelfInstanceHolder104 receives the culture, the pattern and args together and
			// produces the returned text.
			return SelfInstanceHolder104.InvokeStatic(culture, "{0}.{1}.{2}", args);
		}

		/// <summary>
		/// ClassGuid01 to ClassGuid04 differ only in their eighth hex digit. ClassGuid04 parses the
		/// same text as ProductGuidText01, so the two denote one value.
		/// </summary>
		internal sealed class ClassGuids
		{
			public static readonly Guid ClassGuid01 = new Guid("{485fbbb9-edfa-4775-94f3-79ed9d5ce70e}");
			public static readonly Guid ClassGuid02 = new Guid("{485fbbbb-edfa-4775-94f3-79ed9d5ce70e}");
			public static Guid ClassGuid03 = new Guid("{485fbbbd-edfa-4775-94f3-79ed9d5ce70e}");
			public static readonly Guid ClassGuid04 = new Guid("{485fbbbe-edfa-4775-94f3-79ed9d5ce70e}");
		}

		/// <summary>
		/// These are unsigned constants, so comparing them with signed int values needs a cast.
		/// Each name repeats its value, so changing a value also means renaming the member.
		/// </summary>
		internal sealed class StatusCodes
		{
			public const uint StatusCode259 = 259u;
			public const uint StatusCode263 = 263u;
			public const uint StatusCode267 = 267u;
		}

		#region Menu Commands

		/// <summary>
		/// Unsigned command ids from 8705 upward with gaps, for example none between 8710 and 8713,
		/// and four far larger values at the end. Each name repeats its value, so missing ids
		/// cannot be inferred from their neighbours.
		/// </summary>
		internal sealed class CommandIds
		{
			public const uint CommandId8705 = 8705u;
			public const uint CommandId8706 = 8706u;
			public const uint CommandId8707 = 8707u;
			public const uint CommandId8708 = 8708u;
			public const uint CommandId8709 = 8709u;
			public const uint CommandId8710 = 8710u;
			public const uint CommandId8713 = 8713u;
			public const uint CommandId8714 = 8714u;
			public const uint CommandId8715 = 8715u;
			public const uint CommandId8716 = 8716u;
			public const uint CommandId8717 = 8717u;
			public const uint CommandId8718 = 8718u;
			public const uint CommandId8719 = 8719u;
			public const uint CommandId8720 = 8720u;
			public const uint CommandId8721 = 8721u;
			public const uint CommandId8722 = 8722u;
			public const uint CommandId8723 = 8723u;
			public const uint CommandId8724 = 8724u;
			public const uint CommandId8725 = 8725u;
			public const uint CommandId8726 = 8726u;
			public const uint CommandId8727 = 8727u;
			public const uint CommandId8728 = 8728u;
			public const uint CommandId8729 = 8729u;
			public const uint CommandId8736 = 8736u;
			public const uint CommandId8737 = 8737u;
			public const uint CommandId8738 = 8738u;
			public const uint CommandId8739 = 8739u;
			public const uint CommandId8740 = 8740u;
			public const uint CommandId8741 = 8741u;
			public const uint CommandId8742 = 8742u;
			public const uint CommandId8743 = 8743u;
			public const uint CommandId8744 = 8744u;
			public const uint CommandId8745 = 8745u;
			public const uint CommandId8746 = 8746u;
			public const uint CommandId8752 = 8752u;
			public const uint CommandId8753 = 8753u;
			public const uint CommandId8754 = 8754u;
			public const uint CommandId8757 = 8757u;
			public const uint CommandId8758 = 8758u;
			public const uint CommandId8759 = 8759u;
			public const uint CommandId8760 = 8760u;
			public const uint CommandId8761 = 8761u;
			public const uint CommandId8768 = 8768u;
			public const uint CommandId8769 = 8769u;
			public const uint CommandId8770 = 8770u;
			public const uint CommandId8771 = 8771u;
			public const uint CommandId8772 = 8772u;
			public const uint CommandId8773 = 8773u;
			public const uint CommandId8774 = 8774u;
			public const uint CommandId8775 = 8775u;
			public const uint CommandId8776 = 8776u;
			public const uint CommandId8777 = 8777u;
			public const uint CommandId8784 = 8784u;
			public const uint CommandId8785 = 8785u;
			public const uint CommandId8786 = 8786u;
			public const uint CommandId8787 = 8787u;
			public const uint CommandId8788 = 8788u;
			public const uint CommandId8789 = 8789u;
			public const uint CommandId8790 = 8790u;
			public const uint CommandId8791 = 8791u;
			public const uint CommandId8792 = 8792u;
			public const uint CommandId8793 = 8793u;
			public const uint CommandId8800 = 8800u;
			public const uint CommandId8801 = 8801u;
			public const uint CommandId8802 = 8802u;
			public const uint CommandId8803 = 8803u;
			public const uint CommandId8804 = 8804u;
			public const uint CommandId8805 = 8805u;
			public const uint CommandId8806 = 8806u;
			public const uint CommandId8807 = 8807u;
			public const uint CommandId9504 = 9504u;
			public const uint CommandId12832 = 12832u;
			public const uint CommandId16928 = 16928u;
			public const uint CommandId21024 = 21024u;
		}

		#endregion

		/// <summary>
		/// Unsigned view identifiers, compiled into each use site like the other const groups.
		/// </summary>
		internal sealed class ViewIds
		{
			public const uint ViewId300 = 300u;
			public const uint ViewId301 = 301u;
			public const uint ViewId401 = 401u;
		}

		/// <summary>
		/// String keys for report-related settings. Member name and value match except for Ps and
		/// Rs, whose values are lower case. ExcludedRulesGridLayout2 and ExcludedFilesGridLayout2
		/// carry the 2 in their values as well.
		/// </summary>
		internal sealed class ReportSettingNames
		{
			public const string Load = "Load";
			public const string ActiveViolationsGridLayout = "ActiveViolationsGridLayout";
			public const string ExcludedViolationsGridLayout = "ExcludedViolationsGridLayout";
			public const string ExcludedRulesGridLayout2 = "ExcludedRulesGridLayout2";
			public const string ExcludedModulesGridLayout = "ExcludedModulesGridLayout";
			public const string ExcludedFilesGridLayout2 = "ExcludedFilesGridLayout2";
			public const string ExcludedProjectsGridLayout = "ExcludedProjectsGridLayout";
			public const string ParseAllSolution = "ParseAllSolution";
			public const string PlaceMessagesToOutputWindow = "PlaceMessagesToOutputWindow";
			public const string Ps = "ps";
			public const string Rs = "rs";
			public const string StatisticsShowTotals = "StatisticsShowTotals";
			public const string StatisticsShowColorRanges = "StatisticsShowColorRanges";
			public const string StatisticsDefaultReport = "StatisticsDefaultReport";
			public const string StatisticsDefaultReportName = "StatisticsDefaultReportName";
			public const string StatisticsShowCharts = "StatisticsShowCharts";
			public const string EEStatisticsDefaultReportName = "EEStatisticsDefaultReportName";
			public const string MetricsShowGroups = "MetricsShowGroups";
			public const string MetricsShowCharts = "MetricsShowCharts";
			public const string MetricsDefaultReportName = "MetricsDefaultReportName";
			public const string Announce_Hide_1 = "Announce_Hide_1";
			public const string ShowErrorListWithoutViolationsReport = "ShowErrorListWithoutViolationsReport";
			public const string ShowErrorListWithViolationsReport = "ShowErrorListWithViolationsReport";
			public const string DisplaySummaryReportAfterAnalysis = "DisplaySummaryReportAfterAnalysis";
		}

		/// <summary>
		/// String keys for file-filter settings; each value equals its member name, so renaming a
		/// member in code leaves the key text unchanged only if the value is kept.
		/// </summary>
		internal sealed class FileFilterSettingNames
		{
			public const string ModifiedSinceRel = "ModifiedSinceRel";
			public const string EnableAnalyzeFilesAfterRelDate = "EnableAnalyzeFilesAfterRelDate";
			public const string ModifiedSinceDate = "ModifiedSinceDate";
			public const string EnableAnalyzeFilesAfter = "EnableAnalyzeFilesAfter";
			public const string OpenedFiles = "OpenedFiles";
			public const string CheckedOutFiles = "CheckedOutFiles";
			public const string SpecifiedFiles = "SpecifiedFiles";
			public const string SpecifiedFilesPatterns = "SpecifiedFilesPatterns";
		}

		/// <summary>
		/// 114 static readonly byte-array fields. Only a static constructor of EmbeddedBlobs can
		/// set the references, but readonly does not protect array contents, which any holder of a
		/// reference can change.
		/// </summary>
		internal sealed class EmbeddedBlobs
		{
			public static readonly byte[] EmbeddedBlob001;
			public static readonly byte[] EmbeddedBlob002;
			public static readonly byte[] EmbeddedBlob003;
			public static readonly byte[] EmbeddedBlob004;
			public static readonly byte[] EmbeddedBlob005;
			public static readonly byte[] EmbeddedBlob006;
			public static readonly byte[] EmbeddedBlob007;
			public static readonly byte[] EmbeddedBlob008;
			public static readonly byte[] EmbeddedBlob009;
			public static readonly byte[] EmbeddedBlob010;
			public static readonly byte[] EmbeddedBlob011;
			public static readonly byte[] EmbeddedBlob012;
			public static readonly byte[] EmbeddedBlob013;
			public static readonly byte[] EmbeddedBlob014;
			public static readonly byte[] EmbeddedBlob015;
			public static readonly byte[] EmbeddedBlob016;
			public static readonly byte[] EmbeddedBlob017;
			public static readonly byte[] EmbeddedBlob018;
			public static readonly byte[] EmbeddedBlob019;
			public static readonly byte[] EmbeddedBlob020;
			public static readonly byte[] EmbeddedBlob021;
			public static readonly byte[] EmbeddedBlob022;
			public static readonly byte[] EmbeddedBlob023;
			public static readonly byte[] EmbeddedBlob024;
			public static readonly byte[] EmbeddedBlob025;
			public static readonly byte[] EmbeddedBlob026;
			public static readonly byte[] EmbeddedBlob027;
			public static readonly byte[] EmbeddedBlob028;
			public static readonly byte[] EmbeddedBlob029;
			public static readonly byte[] EmbeddedBlob030;
			public static readonly byte[] EmbeddedBlob031;
			public static readonly byte[] EmbeddedBlob032;
			public static readonly byte[] EmbeddedBlob033;
			public static readonly byte[] EmbeddedBlob034;
			public static readonly byte[] EmbeddedBlob035;
			public static readonly byte[] EmbeddedBlob036;
			public static readonly byte[] EmbeddedBlob037;
			public static readonly byte[] EmbeddedBlob038;
			public static readonly byte[] EmbeddedBlob039;
			public static readonly byte[] EmbeddedBlob040;
			public static readonly byte[] EmbeddedBlob041;
			public static readonly byte[] EmbeddedBlob042;
			public static readonly byte[] EmbeddedBlob043;
			public static readonly byte[] EmbeddedBlob044;
			public static readonly byte[] EmbeddedBlob045;
			public static readonly byte[] EmbeddedBlob046;
			public static readonly byte[] EmbeddedBlob047;
			public static readonly byte[] EmbeddedBlob048;
			public static readonly byte[] EmbeddedBlob049;
			public static readonly byte[] EmbeddedBlob050;
			public static readonly byte[] EmbeddedBlob051;
			public static readonly byte[] EmbeddedBlob052;
			public static readonly byte[] EmbeddedBlob053;
			public static readonly byte[] EmbeddedBlob054;
			public static readonly byte[] EmbeddedBlob055;
			public static readonly byte[] EmbeddedBlob056;
			public static readonly byte[] EmbeddedBlob057;
			public static readonly byte[] EmbeddedBlob058;
			public static readonly byte[] EmbeddedBlob059;
			public static readonly byte[] EmbeddedBlob060;
			public static readonly byte[] EmbeddedBlob061;
			public static readonly byte[] EmbeddedBlob062;
			public static readonly byte[] EmbeddedBlob063;
			public static readonly byte[] EmbeddedBlob064;
			public static readonly byte[] EmbeddedBlob065;
			public static readonly byte[] EmbeddedBlob066;
			public static readonly byte[] EmbeddedBlob067;
			public static readonly byte[] EmbeddedBlob068;
			public static readonly byte[] EmbeddedBlob069;
			public static readonly byte[] EmbeddedBlob070;
			public static readonly byte[] EmbeddedBlob071;
			public static readonly byte[] EmbeddedBlob072;
			public static readonly byte[] EmbeddedBlob073;
			public static readonly byte[] EmbeddedBlob074;
			public static readonly byte[] EmbeddedBlob075;
			public static readonly byte[] EmbeddedBlob076;
			public static readonly byte[] EmbeddedBlob077;
			public static readonly byte[] EmbeddedBlob078;
			public static readonly byte[] EmbeddedBlob079;
			public static readonly byte[] EmbeddedBlob080;
			public static readonly byte[] EmbeddedBlob081;
			public static readonly byte[] EmbeddedBlob082;
			public static readonly byte[] EmbeddedBlob083;
			public static readonly byte[] EmbeddedBlob084;
			public static readonly byte[] EmbeddedBlob085;
			public static readonly byte[] EmbeddedBlob086;
			public static readonly byte[] EmbeddedBlob087;
			public static readonly byte[] EmbeddedBlob088;
			public static readonly byte[] EmbeddedBlob089;
			public static readonly byte[] EmbeddedBlob090;
			public static readonly byte[] EmbeddedBlob091;
			public static readonly byte[] EmbeddedBlob092;
			public static readonly byte[] EmbeddedBlob093;
			public static readonly byte[] EmbeddedBlob094;
			public static readonly byte[] EmbeddedBlob095;
			public static readonly byte[] EmbeddedBlob096;
			public static readonly byte[] EmbeddedBlob097;
			public static readonly byte[] EmbeddedBlob098;
			public static readonly byte[] EmbeddedBlob099;
			public static readonly byte[] EmbeddedBlob100;
			public static readonly byte[] EmbeddedBlob101;
			public static readonly byte[] EmbeddedBlob102;
			public static readonly byte[] EmbeddedBlob103;
			public static readonly byte[] EmbeddedBlob104;
			public static readonly byte[] EmbeddedBlob105;
			public static readonly byte[] EmbeddedBlob106;
			public static readonly byte[] EmbeddedBlob107;
			public static readonly byte[] EmbeddedBlob108;
			public static readonly byte[] EmbeddedBlob109;
			public static readonly byte[] EmbeddedBlob110;
			public static readonly byte[] EmbeddedBlob111;
			public static readonly byte[] EmbeddedBlob112;
			public static readonly byte[] EmbeddedBlob113;
			public static readonly byte[] EmbeddedBlob114;
		}
	}
}
