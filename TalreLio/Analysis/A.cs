/*
 * Gathers the fixed values the rest of the add-in shares, plus a small window hook. VersionInfo
 * holds identifier strings and Guids parsed from the same texts, nested groups of uint command,
 * action and status codes, the string keys under which settings and file filters are stored, and a
 * set of byte-array fields. Its two static methods format the executing assembly's version and
 * pass a byte array, together with the value from CaretHolder.Get(), to
 * SharedInstanceHolder68.Hash. MessageWindow is a NativeWindow that, once attached to a window
 * handle, calls every subscribed ActionCallback when that window gets a left mouse button press,
 * then lets default processing run.
 */
namespace Analysis
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Forms;
    
    /// <summary>
    /// All members are static or const, so callers reach them through the type name and no instance
    /// carries state.
    /// </summary>
    internal sealed class VersionInfo
    {
        
        /// <summary>
        /// Const strings and numbers are copied into each referencing assembly when it is compiled,
        /// so a change to any const in this file reaches other assemblies only after they are
        /// rebuilt.
        /// </summary>
        public const string UpdateCheckExeName = "TalreLio.CodeItRight.UpdateCheck.exe";
        
        /// <summary>
        /// This identifier is written with braces while the ones below are not; Guid parsing
        /// accepts both forms, so ComponentIds.ComGuidHost, built from the same text, equals it by
        /// value.
        /// </summary>
        public const string ClsidPackage = "{485fbbbe-edfa-4775-94f3-79ed9d5ce70e}";
        
        /// <summary>
        /// The Clsid strings from here on are bare hex groups; their letter case differs between
        /// groups, which does not matter once they are parsed as Guids.
        /// </summary>
        public const string ClsidToolWindow = "C67712BC-DBBB-4f72-8637-CF9A2F2E6A69";
        
        public const string ClsidOptionsPage = "DFF4EED1-0C95-4c30-AF21-BE13563A10A7";
        
        public const string ClsidReportPage = "D3B263E2-C32B-492D-875B-AFFFE33E71C2";
        
        public const string ClsidCommandSet = "1F4AC99E-F346-4A76-9400-CBEB2A9C047F";
        
        public const string ClsidEventSink = "85B3EC8D-C00A-472C-ACA0-7B6FCA089599";
        
        public const string ClsidSettingsStore = "BA34F28B-6D50-492D-B33C-7512F26755EC";
        
        public const string ClsidResultsGrid = "8CE72C49-2254-46FB-A8F7-36D55F5B422D";
        
        public const string ClsidStatusBar = "C3DF5D7E-9226-4C8F-9E1C-DCF74710C0FF";
        
        public const string ClsidMetricsPage = "977FE6E2-552D-4db6-8A70-4414F52CFFE8";
        
        /// <summary>
        /// Each Guid field below is parsed once, when the type is initialized, from a literal equal
        /// to one of the Clsid strings. The pairing goes by value, not by name: GuidCommandSet
        /// carries the ClsidToolWindow text, GuidToolWindow the ClsidOptionsPage text,
        /// GuidOptionsPage the ClsidReportPage text and GuidReportPage the ClsidCommandSet text,
        /// while the last five match their namesakes. Compare values before swapping one field for
        /// the other.
        /// </summary>
        public static readonly System.Guid GuidCommandSet = new System.Guid("C67712BC-DBBB-4f72-8637-CF9A2F2E6A69");
        
        public static readonly System.Guid GuidToolWindow = new System.Guid("DFF4EED1-0C95-4c30-AF21-BE13563A10A7");
        
        public static readonly System.Guid GuidOptionsPage = new System.Guid("D3B263E2-C32B-492D-875B-AFFFE33E71C2");
        
        public static readonly System.Guid GuidReportPage = new System.Guid("1F4AC99E-F346-4A76-9400-CBEB2A9C047F");
        
        public static readonly System.Guid GuidEventSink = new System.Guid("85B3EC8D-C00A-472C-ACA0-7B6FCA089599");
        
        public static readonly System.Guid GuidSettingsStore = new System.Guid("BA34F28B-6D50-492D-B33C-7512F26755EC");
        
        public static readonly System.Guid GuidResultsGrid = new System.Guid("8CE72C49-2254-46FB-A8F7-36D55F5B422D");
        
        public static readonly System.Guid GuidStatusBar = new System.Guid("C3DF5D7E-9226-4C8F-9E1C-DCF74710C0FF");
        
        public static readonly System.Guid GuidMetricsPage = new System.Guid("977FE6E2-552D-4db6-8A70-4414F52CFFE8");
        
        /// <summary>
        /// Computes nothing itself: it forwards data and the result of CaretHolder.Get() to
        /// SharedInstanceHolder68.Hash and returns that string unchanged, so null or empty input is
        /// handled, or rejected, by that method.
        /// </summary>
        public static string HashWithMachineKey(byte[] data)
        {
            // CaretHolder.Get() is called on every invocation rather than cached, so each hash
            // uses whatever it returns at that moment.
            return SharedInstanceHolder68.Hash(CaretHolder.Get(), data);
        }

        /// <summary>
        /// Builds "major.minor.build" from the assembly version using the invariant culture.
        /// The build part gets a leading "0" unless its text starts with '1'.
        /// </summary>
        public static string BuildVersionString()
        {
            // Reads the version of the assembly that contains this code, not the calling or entry
            // assembly, so a caller in another assembly still gets this assembly's number.
            System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
            string buildText;
            // Only the build number is padded; major and minor are printed as they are.
            int build = version.Build;
            // int.ToString never returns null or an empty string, so the two outer checks always
            // pass and only the first-character test decides.
            buildText = build.ToString();
            if ((buildText != null))
            {
                if ((buildText.Length > 0))
                {
                    // Examples: build 312 gives "312", which starts with '3', so it becomes
                    // "0312"; build 1024 starts with '1' and stays "1024"; build 5 becomes "05".
                    // Only the first character is tested, so 19 stays "19" while 9 becomes "09".
                    if ((buildText[0] != '1'))
                    {
                        buildText = string.Concat("0", buildText);
                    }
                }
            }
            // The invariant culture governs only the format call; every part is already a string
            // made by the parameterless int.ToString.
            System.Globalization.CultureInfo culture = CultureInfo.InvariantCulture;
            string s = "{0}.{1}.{2}";
            object[] parts = new object[3];
            int major = version.Major;
            parts[0] = major.ToString();
            int minor = version.Minor;
            parts[1] = minor.ToString();
            parts[2] = buildText;
            return string.Format(culture, s, parts);
        }
        
        /// <summary>
        /// The four values differ only in the last hex digit of the first group, so a slip in that
        /// one digit selects a different id without any error.
        /// </summary>
        internal sealed class ComponentIds
        {
            
            public static readonly Guid ComGuidAddIn = new System.Guid("{485fbbb9-edfa-4775-94f3-79ed9d5ce70e}");
            
            public static readonly Guid ComGuidPackage = new System.Guid("{485fbbbb-edfa-4775-94f3-79ed9d5ce70e}");
            
            /// <summary>
            /// This field has no readonly modifier, so any code in the assembly can assign it, and
            /// every later reader sees the assigned value.
            /// </summary>
            public static Guid ComGuidDesigner = new System.Guid("{485fbbbd-edfa-4775-94f3-79ed9d5ce70e}");
            
            /// <summary>
            /// Parses the same text as ClsidPackage above, so the two name one identifier in
            /// different types.
            /// </summary>
            public static readonly System.Guid ComGuidHost = new System.Guid("{485fbbbe-edfa-4775-94f3-79ed9d5ce70e}");
        }
        
        /// <summary>
        /// Plain uint constants; StillRunning is the only one with a descriptive name, the other
        /// two are named by their numbers.
        /// </summary>
        internal sealed class StatusCodes
        {
            
            public const uint StillRunning = 259;
            
            public const uint StatusCode263 = 263;
            
            public const uint StatusCode267 = 267;
        }
        
        /// <summary>
        /// The command ids are not one contiguous range: 8711–8712, 8730–8735, 8747–8751,
        /// 8755–8756, 8762–8767, 8778–8783 and 8794–8799 are absent, and the list ends with jumps
        /// to 9504, 12832, 16928 and 21024. The compiler accepts two consts with the same value, so
        /// a new id has to be checked against this list by hand.
        /// </summary>
        internal sealed class CommandIds
        {
            
            public const uint Command8705 = 8705;
            
            public const uint Command8706 = 8706;
            
            public const uint Command8707 = 8707;
            
            public const uint Command8708 = 8708;
            
            public const uint Command8709 = 8709;
            
            public const uint Command8710 = 8710;
            
            public const uint Command8713 = 8713;
            
            public const uint Command8714 = 8714;
            
            public const uint Command8715 = 8715;
            
            public const uint Command8716 = 8716;
            
            public const uint Command8717 = 8717;
            
            public const uint Command8718 = 8718;
            
            public const uint Command8719 = 8719;
            
            public const uint Command8720 = 8720;
            
            public const uint Command8721 = 8721;
            
            public const uint Command8722 = 8722;
            
            public const uint Command8723 = 8723;
            
            public const uint Command8724 = 8724;
            
            public const uint Command8725 = 8725;
            
            public const uint Command8726 = 8726;
            
            public const uint Command8727 = 8727;
            
            public const uint Command8728 = 8728;
            
            public const uint Command8729 = 8729;
            
            public const uint Command8736 = 8736;
            
            public const uint Command8737 = 8737;
            
            public const uint Command8738 = 8738;
            
            public const uint Command8739 = 8739;
            
            public const uint Command8740 = 8740;
            
            public const uint Command8741 = 8741;
            
            public const uint Command8742 = 8742;
            
            public const uint Command8743 = 8743;
            
            public const uint Command8744 = 8744;
            
            public const uint Command8745 = 8745;
            
            public const uint Command8746 = 8746;
            
            public const uint Command8752 = 8752;
            
            public const uint Command8753 = 8753;
            
            public const uint Command8754 = 8754;
            
            public const uint Command8757 = 8757;
            
            public const uint Command8758 = 8758;
            
            public const uint Command8759 = 8759;
            
            public const uint Command8760 = 8760;
            
            public const uint Command8761 = 8761;
            
            public const uint Command8768 = 8768;
            
            public const uint Command8769 = 8769;
            
            public const uint Command8770 = 8770;
            
            public const uint Command8771 = 8771;
            
            public const uint Command8772 = 8772;
            
            public const uint Command8773 = 8773;
            
            public const uint Command8774 = 8774;
            
            public const uint Command8775 = 8775;
            
            public const uint Command8776 = 8776;
            
            public const uint Command8777 = 8777;
            
            public const uint Command8784 = 8784;
            
            public const uint Command8785 = 8785;
            
            public const uint Command8786 = 8786;
            
            public const uint Command8787 = 8787;
            
            public const uint Command8788 = 8788;
            
            public const uint Command8789 = 8789;
            
            public const uint Command8790 = 8790;
            
            public const uint Command8791 = 8791;
            
            public const uint Command8792 = 8792;
            
            public const uint Command8793 = 8793;
            
            public const uint Command8800 = 8800;
            
            public const uint Command8801 = 8801;
            
            public const uint Command8802 = 8802;
            
            public const uint Command8803 = 8803;
            
            public const uint Command8804 = 8804;
            
            public const uint Command8805 = 8805;
            
            public const uint Command8806 = 8806;
            
            public const uint Command8807 = 8807;
            
            public const uint Command9504 = 9504;
            
            /// <summary>
            /// This and the next two values are each 4096 apart: 12832, 16928, 21024.
            /// </summary>
            public const uint Command12832 = 12832;
            
            public const uint Command16928 = 16928;
            
            public const uint Command21024 = 21024;
        }
        
        /// <summary>
        /// Three uint codes; 300 and 301 are adjacent, while 401 sits in the next hundred.
        /// </summary>
        internal sealed class ActionIds
        {
            
            public const uint ActionLoad300 = 300;
            
            public const uint ActionAnalyze301 = 301;
            
            public const uint ActionReport401 = 401;
        }
        
        /// <summary>
        /// The field names are only for code; the string values are the actual stored keys, and
        /// several differ from their field names: ExcludedRulesGridLayout and
        /// ExcludedFilesGridLayout use keys ending in "2", AnnounceHide uses "Announce_Hide_1",
        /// EeStatisticsDefaultReportName begins with "EE", and both ShowErrorList keys end in
        /// "Report". Renaming a field changes nothing stored; editing a value makes lookups use a
        /// different key, so anything saved under the old key is no longer found.
        /// </summary>
        internal sealed class SettingNames
        {
            
            public const string LoadKey = "Load";
            
            public const string ActiveViolationsGridLayout = "ActiveViolationsGridLayout";
            
            public const string ExcludedViolationsGridLayout = "ExcludedViolationsGridLayout";
            
            public const string ExcludedRulesGridLayout = "ExcludedRulesGridLayout2";
            
            public const string ExcludedModulesGridLayout = "ExcludedModulesGridLayout";
            
            public const string ExcludedFilesGridLayout = "ExcludedFilesGridLayout2";
            
            public const string ExcludedProjectsGridLayout = "ExcludedProjectsGridLayout";
            
            public const string ParseAllSolution = "ParseAllSolution";
            
            public const string PlaceMessagesToOutputWindow = "PlaceMessagesToOutputWindow";
            
            /// <summary>
            /// This key and the next are two lower-case letters each; the text is used as given.
            /// </summary>
            public const string PsKey = "ps";
            
            public const string RsKey = "rs";
            
            public const string StatisticsShowTotals = "StatisticsShowTotals";
            
            public const string StatisticsShowColorRanges = "StatisticsShowColorRanges";
            
            public const string StatisticsDefaultReport = "StatisticsDefaultReport";
            
            public const string StatisticsDefaultReportName = "StatisticsDefaultReportName";
            
            public const string StatisticsShowCharts = "StatisticsShowCharts";
            
            public const string EeStatisticsDefaultReportName = "EEStatisticsDefaultReportName";
            
            public const string MetricsShowGroups = "MetricsShowGroups";
            
            public const string MetricsShowCharts = "MetricsShowCharts";
            
            public const string MetricsDefaultReportName = "MetricsDefaultReportName";
            
            public const string AnnounceHide = "Announce_Hide_1";
            
            public const string ShowErrorListWithoutViolations = "ShowErrorListWithoutViolationsReport";
            
            public const string ShowErrorListWithViolations = "ShowErrorListWithViolationsReport";
            
            public const string DisplaySummaryReportAfterAnalysis = "DisplaySummaryReportAfterAnalysis";
        }
        
        /// <summary>
        /// As with SettingNames, the string is the stored key; here every value matches its field
        /// name exactly, with no suffix.
        /// </summary>
        internal sealed class FileFilterKeys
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
        /// readonly fixes each array reference once the type is initialized, but not its elements,
        /// so any code that can reach a field can change bytes that every other reader then sees;
        /// copy an array before altering it. The fields hold raw bytes, not text: turning one into
        /// a string, key or address is up to the code that reads it.
        /// </summary>
        internal sealed class DataBlobs
        {
            
            public static readonly byte[] Blob001;
            
            public static readonly byte[] Blob002;
            
            public static readonly byte[] Blob003;
            
            public static readonly byte[] Blob004;
            
            public static readonly byte[] Blob005;
            
            public static readonly byte[] Blob006;
            
            public static readonly byte[] Blob007;
            
            public static readonly byte[] Blob008;
            
            public static readonly byte[] Blob009;
            
            public static readonly byte[] Blob010;
            
            public static readonly byte[] Blob011;
            
            public static readonly byte[] Blob012;
            
            public static readonly byte[] Blob013;
            
            public static readonly byte[] Blob014;
            
            public static readonly byte[] Blob015;
            
            public static readonly byte[] Blob016;
            
            public static readonly byte[] Blob017;
            
            public static readonly byte[] Blob018;
            
            public static readonly byte[] Blob019;
            
            public static readonly byte[] Blob020;
            
            public static readonly byte[] Blob021;
            
            public static readonly byte[] Blob022;
            
            public static readonly byte[] Blob023;
            
            public static readonly byte[] Blob024;
            
            public static readonly byte[] Blob025;
            
            public static readonly byte[] Blob026;
            
            public static readonly byte[] Blob027;
            
            public static readonly byte[] Blob028;
            
            public static readonly byte[] Blob029;
            
            public static readonly byte[] Blob030;
            
            public static readonly byte[] Blob031;
            
            public static readonly byte[] Blob032;
            
            public static readonly byte[] Blob033;
            
            public static readonly byte[] Blob034;
            
            public static readonly byte[] Blob035;
            
            public static readonly byte[] Blob036;
            
            public static readonly byte[] Blob037;
            
            public static readonly byte[] Blob038;
            
            public static readonly byte[] Blob039;
            
            public static readonly byte[] Blob040;
            
            public static readonly byte[] Blob041;
            
            public static readonly byte[] Blob042;
            
            public static readonly byte[] Blob043;
            
            public static readonly byte[] Blob044;
            
            public static readonly byte[] Blob045;
            
            public static readonly byte[] Blob046;
            
            public static readonly byte[] Blob047;
            
            public static readonly byte[] Blob048;
            
            public static readonly byte[] Blob049;
            
            public static readonly byte[] Blob050;
            
            public static readonly byte[] Blob051;
            
            public static readonly byte[] Blob052;
            
            public static readonly byte[] Blob053;
            
            public static readonly byte[] Blob054;
            
            public static readonly byte[] Blob055;
            
            public static readonly byte[] Blob056;
            
            public static readonly byte[] Blob057;
            
            public static readonly byte[] Blob058;
            
            public static readonly byte[] Blob059;
            
            public static readonly byte[] Blob060;
            
            public static readonly byte[] Blob061;
            
            public static readonly byte[] Blob062;
            
            public static readonly byte[] Blob063;
            
            public static readonly byte[] Blob064;
            
            public static readonly byte[] Blob065;
            
            public static readonly byte[] Blob066;
            
            public static readonly byte[] Blob067;
            
            public static readonly byte[] Blob068;
            
            public static readonly byte[] Blob069;
            
            public static readonly byte[] Blob070;
            
            public static readonly byte[] Blob071;
            
            public static readonly byte[] Blob072;
            
            public static readonly byte[] Blob073;
            
            public static readonly byte[] Blob074;
            
            public static readonly byte[] Blob075;
            
            public static readonly byte[] Blob076;
            
            public static readonly byte[] Blob077;
            
            public static readonly byte[] Blob078;
            
            public static readonly byte[] Blob079;
            
            public static readonly byte[] Blob080;
            
            public static readonly byte[] Blob081;
            
            public static readonly byte[] Blob082;
            
            public static readonly byte[] Blob083;
            
            public static readonly byte[] Blob084;
            
            public static readonly byte[] Blob085;
            
            public static readonly byte[] Blob086;
            
            public static readonly byte[] Blob087;
            
            public static readonly byte[] Blob088;
            
            public static readonly byte[] Blob089;
            
            public static readonly byte[] Blob090;
            
            public static readonly byte[] Blob091;
            
            public static readonly byte[] Blob092;
            
            public static readonly byte[] Blob093;
            
            public static readonly byte[] Blob094;
            
            public static readonly byte[] Blob095;
            
            public static readonly byte[] Blob096;
            
            public static readonly byte[] Blob097;
            
            public static readonly byte[] Blob098;
            
            public static readonly byte[] Blob099;
            
            public static readonly byte[] Blob100;
            
            public static readonly byte[] Blob101;
            
            public static readonly byte[] Blob102;
            
            public static readonly byte[] Blob103;
            
            public static readonly byte[] Blob104;
            
            public static readonly byte[] Blob105;
            
            public static readonly byte[] Blob106;
            
            public static readonly byte[] Blob107;
            
            public static readonly byte[] Blob108;
            
            public static readonly byte[] Blob109;
            
            public static readonly byte[] Blob110;
            
            public static readonly byte[] Blob111;
            
            public static readonly byte[] Blob112;
            
            public static readonly byte[] Blob113;
            
            public static readonly byte[] Blob114;

            /// <summary>
            /// The named arrays from here on follow the same readonly rule; their names describe
            /// where a value is used, but the bytes are not readable text until a reader converts
            /// them.
            /// </summary>
            public static readonly byte[] AboutTitlePrefix;

            public static readonly byte[] ActivateButtonText;

            public static readonly byte[] ActivationFailedTitle;

            public static readonly byte[] ActivationServiceError;

            public static readonly byte[] ActivationSucceededMessage;

            public static readonly byte[] AddInUnavailableMessage;

            public static readonly byte[] BlockedSerial1;

            public static readonly byte[] BlockedSerial2;

            public static readonly byte[] BlockedSerial3;

            public static readonly byte[] BlockedSerial4;

            public static readonly byte[] BlockedSerial5;

            public static readonly byte[] BlockedSerial6;

            public static readonly byte[] CheckForUpdatesText;

            public static readonly byte[] CheckForUpdatesUrl;

            public static readonly byte[] CheckName0;

            public static readonly byte[] CheckName1;

            public static readonly byte[] CheckName2;

            public static readonly byte[] CheckName3;

            public static readonly byte[] CheckName4;

            public static readonly byte[] CheckName5;

            public static readonly byte[] CheckingSubscriptionText;

            public static readonly byte[] CloseButtonText;

            public static readonly byte[] CompanyValueName;

            public static readonly byte[] CoreVersionCaption;

            public static readonly byte[] EnterSerialButtonText;

            public static readonly byte[] ExpiredOnFormat;

            public static readonly byte[] ExtendUrlFormat;

            public static readonly byte[] FormTitle;

            public static readonly byte[] HintLabelText;

            public static readonly byte[] KeyBlob;

            public static readonly byte[] KeyLabelText;

            public static readonly byte[] LicenseGroupTitle;

            public static readonly byte[] LicenseHeaderFormat;

            public static readonly byte[] LicenseNotFoundNote;

            public static readonly byte[] LicenseNotFoundText;

            public static readonly byte[] LicensePrompt;

            public static readonly byte[] LicenseType;

            public static readonly byte[] LicenseTypeLabelText;

            public static readonly byte[] LicensedHeader;

            public static readonly byte[] LicensedSerialNumber;

            public static readonly byte[] LicensedToKey;

            public static readonly byte[] LicensedToLabelText;

            public static readonly byte[] LicenseeDefaultText;

            public static readonly byte[] NameLabelText;

            public static readonly byte[] NotActivatedText;

            public static readonly byte[] NotRegisteredText;

            public static readonly byte[] OkButtonText;

            public static readonly byte[] OptionsLinkText;

            public static readonly byte[] ProductBlob;

            public static readonly byte[] ProductId;

            public static readonly byte[] ProtectedValueName;

            public static readonly byte[] PurchaseLinkText;

            public static readonly byte[] PurchaseUrl;

            public static readonly byte[] RegistrationCodeKey;

            public static readonly byte[] RegistrationNameKey;

            public static readonly byte[] RuleStatisticsFormat;

            public static readonly byte[] SdkVersionPrefix;

            public static readonly byte[] SerialCodeDefaultText;

            public static readonly byte[] SerialCodeKey;

            public static readonly byte[] SerialCodeLabelText;

            public static readonly byte[] SerialNumberKey;

            public static readonly byte[] SharedFolderKey;

            public static readonly byte[] StatusLabelText;

            public static readonly byte[] SubscriptionActivePrefix;

            public static readonly byte[] SubscriptionExpiredPrefix;

            public static readonly byte[] SubscriptionHeaderText;

            public static readonly byte[] SubscriptionRenewalHtmlFormat;

            public static readonly byte[] SubscriptionUnknownMessage;

            public static readonly byte[] SuccessStatus;

            public static readonly byte[] SupportAddress;

            public static readonly byte[] SupportLabelText;

            public static readonly byte[] SupportLinkErrorMessage;

            public static readonly byte[] SupportLinkPrefix;

            public static readonly byte[] SupportToolTip;

            public static readonly byte[] TrialDaysLeftFormat;

            public static readonly byte[] TrialGroupPrefix;

            public static readonly byte[] TrialNoticeText;

            public static readonly byte[] UniqueSerial;

            public static readonly byte[] UnlicensedMessage;

            public static readonly byte[] UpdateLocation;

            public static readonly byte[] UserMail;

            public static readonly byte[] UserNameValueName;

            public static readonly byte[] VersionBlob;

            public static readonly byte[] VersionFormat;

            public static readonly byte[] VersionPrefix;

            public static readonly byte[] WebAddress;

            public static readonly byte[] WebLabelText;
        }
    }
    
    /// <summary>
    /// NativeWindow receives messages only after a handle is attached through AssignHandle or
    /// CreateHandle; until then WndProc never runs and no callback fires. Subscribers live in one
    /// multicast delegate that is updated without locks.
    /// </summary>
    internal sealed class MessageWindow : System.Windows.Forms.NativeWindow
    {
        
        /// <summary>
        /// 513 is 0x0201, the Win32 left-button-down message; button up, double click and every
        /// other message skip the callback and go straight to default processing.
        /// </summary>
        private const int WmLButtonDown = 513;
        
        /// <summary>
        /// Multicast delegate holding every subscriber, null when there are none; it is changed
        /// only through AddCallback and RemoveCallback.
        /// </summary>
        private ActionCallback callback;
        
        /// <summary>
        /// Lock-free subscribe: takes a snapshot, builds a new combined delegate, and publishes it
        /// only if the field still holds that snapshot. If another thread changed the field
        /// meanwhile, the loop retries from the newer value, so no concurrent add or remove is
        /// lost. Adding the same delegate twice makes it run twice per press; adding null leaves
        /// the list as it was.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal void AddCallback(ActionCallback value)
        {
            ActionCallback current = this.callback;
            ActionCallback previous;
            do
            {
                previous = current;
                ActionCallback combined = (ActionCallback)Delegate.Combine(previous, value);
                // CompareExchange returns what the field held before the call, which equals
                // previous only when the swap took place; any other value ends up as the next
                // snapshot.
                current = System.Threading.Interlocked.CompareExchange(ref this.callback, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        
        /// <summary>
        /// Same retry scheme as AddCallback. Delegate.Remove drops the last occurrence of value's
        /// invocation list from the current list; if value is absent the list is unchanged, and
        /// removing the only subscriber stores null.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal void RemoveCallback(ActionCallback value)
        {
            ActionCallback current = this.callback;
            ActionCallback previous;
            do
            {
                previous = current;
                ActionCallback remaining = (ActionCallback)Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange(ref this.callback, remaining, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        
        /// <summary>
        /// Runs on the thread that owns the window. Subscribers run synchronously before default
        /// handling; if one throws, the exception leaves WndProc and DefWndProc is not reached for
        /// that message.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if ((m.Msg == WmLButtonDown))
            {
                if ((this.callback != null))
                {
                    // Subscribers are invoked with no arguments, so the press position and key
                    // state in m are not passed on to them.
                    this.callback();
                }
            }
            // Every message, the left-button press included, still goes to default processing, so
            // the window keeps its usual behaviour after the subscribers run.
            this.DefWndProc(ref m);
        }
    }
}
