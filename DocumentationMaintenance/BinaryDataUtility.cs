namespace DocumentationMaintenance {
    internal static class BinaryDataUtility {
        
        public const int InitialValue = 0;
        
        public static string ToHexDigest(byte[] data) {
            return SelfHolder010.c0012a3cfd6f80130a0508007ae497b4b(SingletonHolder0334.c9495450a44f85fef6ae7cb241984a67a(), data);
        }
        
        internal class EncodedBlobs {
            
            public static readonly byte[] ResourceBlob001;
            
            public static readonly byte[] ResourceBlob002;
            
            public static readonly byte[] ResourceBlob003;
            
            public static readonly byte[] ResourceBlob004;
            
            public static readonly byte[] ResourceBlob005;
            
            public static readonly byte[] ResourceBlob006;
            
            public static readonly byte[] ResourceBlob007;
            
            public static readonly byte[] ResourceBlob008;
            
            public static readonly byte[] ResourceBlob009;
            
            public static readonly byte[] ResourceBlob010;
            
            public static readonly byte[] ResourceBlob011;
            
            public static readonly byte[] ResourceBlob012;
            
            public static readonly byte[] ResourceBlob013;
            
            public static readonly byte[] ResourceBlob014;
            
            public static readonly byte[] ResourceBlob015;
            
            public static readonly byte[] ResourceBlob016;
            
            public static readonly byte[] ResourceBlob017;
            
            public static readonly byte[] ResourceBlob018;
            
            public static readonly byte[] ResourceBlob019;
            
            public static readonly byte[] ResourceBlob020;
            
            public static readonly byte[] ResourceBlob021;
            
            public static readonly byte[] ResourceBlob022;
            
            public static readonly byte[] ResourceBlob023;
            
            public static readonly byte[] ResourceBlob024;
            
            public static readonly byte[] ResourceBlob025;
            
            public static readonly byte[] ResourceBlob026;
            
            public static readonly byte[] ResourceBlob027;
            
            public static readonly byte[] ResourceBlob028;
            
            public static readonly byte[] ResourceBlob029;
            
            public static readonly byte[] ResourceBlob030;
            
            public static readonly byte[] ResourceBlob031;
            
            public static readonly byte[] ResourceBlob032;
            
            public static readonly byte[] ResourceBlob033;
            
            public static readonly byte[] ResourceBlob034;
            
            public static readonly byte[] ResourceBlob035;
            
            public static readonly byte[] ResourceBlob036;
            
            public static readonly byte[] ResourceBlob037;
            
            public static readonly byte[] ResourceBlob038;
            
            public static readonly byte[] ResourceBlob039;
            
            public static readonly byte[] ResourceBlob040;
            
            public static readonly byte[] ResourceBlob041;
            
            public static readonly byte[] ResourceBlob042;
            
            public static readonly byte[] ResourceBlob043;
            
            public static readonly byte[] ResourceBlob044;
            
            public static readonly byte[] ResourceBlob045;
            
            public static readonly byte[] ResourceBlob046;
            
            public static readonly byte[] ResourceBlob047;
            
            public static readonly byte[] ResourceBlob048;
            
            public static readonly byte[] ResourceBlob049;
            
            public static readonly byte[] ResourceBlob050;
            
            public static readonly byte[] ResourceBlob051;
            
            public static readonly byte[] ResourceBlob052;
            
            public static readonly byte[] ResourceBlob053;
            
            public static readonly byte[] ResourceBlob054;
            
            public static readonly byte[] ResourceBlob055;
            
            public static readonly byte[] ResourceBlob056;
            
            public static readonly byte[] ResourceBlob057;
            
            public static readonly byte[] ResourceBlob058;
            
            public static readonly byte[] ResourceBlob059;
            
            public static readonly byte[] ResourceBlob060;
            
            public static readonly byte[] ResourceBlob061;
            
            public static readonly byte[] ResourceBlob062;
            
            public static readonly byte[] ResourceBlob063;
            
            public static readonly byte[] ResourceBlob064;
            
            public static readonly byte[] ResourceBlob065;
            
            public static readonly byte[] ResourceBlob066;
            
            public static readonly byte[] ResourceBlob067;
            
            public static readonly byte[] ResourceBlob068;
            
            public static readonly byte[] ResourceBlob069;
            
            public static readonly byte[] ResourceBlob070;
            
            public static readonly byte[] ResourceBlob071;
            
            public static readonly byte[] ResourceBlob072;
            
            public static readonly byte[] ResourceBlob073;
            
            public static readonly byte[] ResourceBlob074;
            
            public static readonly byte[] ResourceBlob075;
            
            public static readonly byte[] ResourceBlob076;
            
            public static readonly byte[] ResourceBlob077;
            
            public static readonly byte[] ResourceBlob078;
            
            public static readonly byte[] ResourceBlob079;
            
            public static readonly byte[] ResourceBlob080;
            
            public static readonly byte[] ResourceBlob081;
            
            public static readonly byte[] ResourceBlob082;
            
            public static readonly byte[] ResourceBlob083;
            
            public static readonly byte[] ResourceBlob084;
            
            public static readonly byte[] ResourceBlob085;
            
            public static readonly byte[] ResourceBlob086;
            
            public static readonly byte[] ResourceBlob087;
            
            public static readonly byte[] ResourceBlob088;
            
            public static readonly byte[] ResourceBlob089;
            
            public static readonly byte[] ResourceBlob090;
            
            public static readonly byte[] ResourceBlob091;
            
            public static readonly byte[] ResourceBlob092;
            
            public static readonly byte[] ResourceBlob093;
            
            public static readonly byte[] ResourceBlob094;
            
            public static readonly byte[] ResourceBlob095;
            
            public static readonly byte[] ResourceBlob096;
            
            public static readonly byte[] ResourceBlob097;
            
            public static readonly byte[] ResourceBlob098;
            
            public static readonly byte[] ResourceBlob099;
            
            public static readonly byte[] ResourceBlob100;
            
            public static readonly byte[] ResourceBlob101;
            
            public static readonly byte[] ResourceBlob102;
            
            public static readonly byte[] ResourceBlob103;
            
            public static readonly byte[] ResourceBlob104;
            
            public static readonly byte[] ResourceBlob105;
            
            public static readonly byte[] ResourceBlob106;
            
            public static readonly byte[] ResourceBlob107;
            
            public static readonly byte[] ResourceBlob108;
            
            public static readonly byte[] ResourceBlob109;
            
            public static readonly byte[] ResourceBlob110;
            
            public static readonly byte[] ResourceBlob111;
            
            public static readonly byte[] ResourceBlob112;
            
            public static readonly byte[] ResourceBlob113;
            
            public static readonly byte[] ResourceBlob114;
            
            public static readonly byte[] ResourceBlob115;
            
            public static readonly byte[] ResourceBlob116;
            
            public static readonly byte[] ResourceBlob117;
            
            public static readonly byte[] ResourceBlob118;
            
            public static readonly byte[] ResourceBlob119;
            
            public static readonly byte[] ResourceBlob120;
            
            public static readonly byte[] ResourceBlob121;
            
            public static readonly byte[] ResourceBlob122;
            
            public static readonly byte[] ResourceBlob123;
            
            public static readonly byte[] ResourceBlob124;
            
            public static readonly byte[] ResourceBlob125;
            
            public static readonly byte[] ResourceBlob126;
            
            public static readonly byte[] ResourceBlob127;
            
            public static readonly byte[] ResourceBlob128;
            
            public static readonly byte[] ResourceBlob129;
            
            public static readonly byte[] ResourceBlob130;
            
            public static readonly byte[] ResourceBlob131;
        }
        
        internal class OptionKeys {
            
            public static bool SettingsLoaded;
            
            public const string LoadKey = "Load";
            
            public const string TempFolderPathKey = "TempFolderPath";
            
            public const string DetectProxyKey = "DetectProxy";
            
            public const string ProxyHostKey = "ProxyHost";
            
            public const string ProxyPasswordKey = "ProxyPassword";
            
            public const string ProxyPortKey = "ProxyPort";
            
            public const string ProxyRequiresAuthenticationKey = "ProxyRequiresAuthentication";
            
            public const string ProxyUserNameKey = "ProxyUserName";
            
            public const string CheckNewVersionKey = "CheckNewVersion";
            
            public const string CheckUpdateFrequencyKey = "CheckUpdateFrequency";
            
            public const string LastUpdateDateKey = "LastUpdateDate";
            
            public const string SpellingErrorColorKey = "SpellingErrorColor";
            
            public const string SpellCheckAsYouTypeKey = "SpellCheckAsYouType";
            
            public const string CamelCaseAsSeparatorKey = "CamelCaseAsSeparator";
            
            public const string IgnoreWordsWithNumbersKey = "IgnoreWordsWithNumbers";
            
            public const string IgnoreNonLetterWordBoundariesKey = "IgnoreNonLetterWordBoundaries";
            
            public const string IgnoreEmailAddressesKey = "IgnoreEmailAddresses";
            
            public const string IgnoreUrlsKey = "IgnoreUrls";
            
            public const string CheckSourceSymbolNamesKey = "CheckSourceSymbolNames";
            
            public const string CheckSourceCommentsKey = "CheckSourceComments";
            
            public const string CheckSourceStringLiteralsKey = "CheckSourceStringLiterals";
            
            public const string CheckXmlTagsKey = "CheckXmlTags";
            
            public const string CheckXmlContentKey = "CheckXmlContent";
            
            public const string CheckXmlCommentsKey = "CheckXmlComments";
            
            public const string MaximumErrorsPerDocumentKey = "MaximumErrorsPerDocument";
            
            public const string EnableSpellCheckingKey = "EnableSpellChecking";
            
            public const string EnableDocumentationHintsKey = "EnableDocumentationHints";
            
            public const string RealtimePreviewKey = "RealtimePreview";
            
            public const string CurrentSpellDictionaryKey = "CurrentSpellDictionary";
            
            public const string MaximumNumberOfSuggestionsKey = "MaximumNumberOfSuggestions";
            
            public const string ShowExisingFileHeaderWarningMessageKey = "ShowExisingFileHeaderWarningMessage";
            
            public const string ShowDocumentProjectFinalMessageKey = "ShowDocumentProjectFinalMessage";
            
            public const string SpellingSmartTagVisibilityIntervalKey = "SpellingSmartTagVisibilityInterval";
            
            public const string SpellingSmartTagStartDelayIntervalKey = "SpellingSmartTagStartDelayInterval";
            
            public const string LicenseActivationUrlKey = "LicenseActivationUrl";
            
            public const string MinimumWordLengthKey = "MinimumWordLength";
            
            public const string InstallationTimestampKey = "InstallationTimestamp";
            
            public const string IsToolbarVisibleKey = "IsToolbarVisible";
            
            public const string ConfigurationFolderPathKey = "ConfigurationFolderPath";
            
            public const string OptionDialogWidthKey = "OptionDialogWidth";
            
            public const string OptionDialogHeightKey = "OptionDialogHeight";
            
            public const string TripleSlashShortcutKey = "TripleSlashShortcut";
            
            public const string ShowMappedFolderWarningKey = "ShowMappedFolderWarning";
            
            public const string AddTodoTaskKey = "AddTODOTask";
            
            public const string AddAutoGenerateDocTagKey = "AddAutoGenerateDocTag";
            
            public const string AlwaysAddTodoOnRegenerateKey = "AlwaysAddTodoOnRegenerate";
            
            public const string TodoTaskTextKey = "TODOTaskText";
            
            public const string HighlightAutoGeneratedSummaryKey = "HighlightAutoGeneratedSummary";
            
            public const string AutoGenerateDocTagValue = "<autogeneratedoc />";
            
            public const string HtmlHelpWorkshopPathKey = "HTMLHelpWorkshopPath";
            
            public const string RemoveDefaultCommentsMatchTemplateKey = "RemoveDefaultCommentsMatchTemplate";
            
            public const string RemoveDefaultCommentsMarkedWithTodoKey = "RemoveDefaultCommentsMarkedWithTODO";
            
            public const string RemoveDefaultCommentsMarkedWithAutogeneratedocKey = "RemoveDefaultCommentsMarkedWithAutogeneratedoc";
            
            public const string RemoveDefaultCommentsInheritedKey = "RemoveDefaultCommentsInherited";
            
            public const string RemoveDefaultCommentsTagsToCompareKey = "RemoveDefaultCommentsTagsToCompare";
            
            public const string RemoveDefaultCommentsTemplateLibraryFilePathKey = "RemoveDefaultCommentsTemplateLibraryFilePath";
            
            public const string FindMissingDocumentationPublicKey = "FindMissingDocumentationPublic";
            
            public const string FindMissingDocumentationInternalKey = "FindMissingDocumentationInternal";
            
            public const string FindMissingDocumentationProtectedKey = "FindMissingDocumentationProtected";
            
            public const string FindMissingDocumentationPrivateKey = "FindMissingDocumentationPrivate";
            
            public const string FindMissingDocumentationInheritedKey = "FindMissingDocumentationInherited";
            
            public const string SyncWithMemberSignaturePublicKey = "SyncWithMemberSignaturePublic";
            
            public const string SyncWithMemberSignatureInternalKey = "SyncWithMemberSignatureInternal";
            
            public const string SyncWithMemberSignatureProtectedKey = "SyncWithMemberSignatureProtected";
            
            public const string SyncWithMemberSignaturePrivateKey = "SyncWithMemberSignaturePrivate";
            
            public const string SyncWithMemberSignatureInheritedKey = "SyncWithMemberSignatureInherited";
            
            public const string SyncWithMemberSignatureTemplateLibraryFilePathKey = "SyncWithMemberSignatureTemplateLibraryFilePath";
            
            public const string SkipInheritedCommentsKey = "SkipInheritedComments";
            
            public const string SearchInheritedCommentsOnlyWithinProjectKey = "SearchInheritedCommentsOnlyWithinProject";
            
            public const string ShowOnlyMissingCommentsHintsForLargeFilesKey = "ShowOnlyMissingCommentsHintsForLargeFiles";
            
            public const string UseInheritdocTagKey = "UseInheritdocTag";
            
            public const string WysiwygKeepSingleLineKey = "WYSIWYGKeepSingleLine";
            
            public const string WysiwygKeepSingleLineLineCharsKey = "WYSIWYGKeepSingleLineLineChars";
            
            public const int DefaultWysiwygLineLimit = 200;
            
            public const string WysiwygReplacePwithParaKey = "WYSIWYGReplacePwithPara";
            
            public const string WysiwygReplaceHardSpacesKey = "WYSIWYGReplaceHardSpaces";
            
            public const string UseWysiwygForDocumentThisKey = "UseWYSIWYGForDocumentThis";
            
            public const string UseAlternativeEditorLoadMethodKey = "UseAlternativeEditorLoadMethod";
            
            public const string ShowWysiwygContextMenuKey = "ShowWYSIWYGContextMenu";
            
            public const string StatsKey = "Stats";
            
            public const string DontCacheCommentEditorKey = "DontCacheCommentEditor";
            
            public const string SubscriptionExpirationDateKey = "SubscriptionExpirationDate";
            
            public const string HelpFileHeaderTextKey = "HelpFileHeaderText";
            
            public const string HelpFileFooterTextKey = "HelpFileFooterText";
            
            public const string HelpFileDocumentPublicsKey = "HelpFileDocumentPublics";
            
            public const string HelpFileDocumentInternalsKey = "HelpFileDocumentInternals";
            
            public const string HelpFileDocumentProtectedKey = "HelpFileDocumentProtected";
            
            public const string HelpFileDocumentPrivatesKey = "HelpFileDocumentPrivates";
            
            public const string HelpFileTagsEnabledKey = "HelpFileTagsEnabled";
            
            public const string HelpFileTagListKey = "HelpFileTagList";
            
            public const string HelpFileSyntaxLanguageCSharpKey = "HelpFileSyntaxLanguageCSharp";
            
            public const string HelpFileSyntaxLanguageVbNetKey = "HelpFileSyntaxLanguageVBNET";
            
            public const string HelpFileSyntaxLanguageCPlusPlusKey = "HelpFileSyntaxLanguageCPlusPlus";
            
            public const string HelpFileSelectedProjectsKey = "HelpFileSelectedProjects";
            
            public const string HelpFileOutputPathKey = "HelpFileOutputPath";
            
            public const string HelpFileFormatHtmlHelp1Key = "HelpFileFormatHtmlHelp1";
            
            public const string HelpFileFormatMsHelp2Key = "HelpFileFormatMSHelp2";
            
            public const string HelpFileFormatVsIntelliSenseFileKey = "HelpFileFormatVSIntelliSenseFile";
            
            public const string HelpFileFormatMsHelpViewerKey = "HelpFileFormatMSHelpViewer";
            
            public const string HelpFileFormatWebSiteKey = "HelpFileFormatWebSite";
            
            public const string HelpConfigurationsKey = "HelpConfigurations";
            
            public const string ShowSpellingTooltipKey = "ShowSpellingTooltip";
            
            public const string ResolveCrefsKey = "ResolveCrefs";
            
            public const string HelpFileDocumentInheritedMembersKey = "HelpFileDocumentInheritedMembers";
            
            public const string ShowDocumentationHintsInEditorKey = "ShowDocumentationHintsInEditor";
            
            public const string HelpFileDocumentFileInternalsKey = "HelpFileDocumentFileInternals";
            
            public const string HelpFileDocumentFileProtectedKey = "HelpFileDocumentFileProtected";
            
            public const string HelpFileDocumentFilePrivatesKey = "HelpFileDocumentFilePrivates";
            
            public const string DisableUndoAndSaveDocumentProjectKey = "DisableUndoAndSaveDocumentProject";
            
            public const string ClassicLookChmKey = "ClassicLookCHM";
            
            public const string UseCurlyForGenericsKey = "UseCurlyForGenerics";
        }
    }
}
