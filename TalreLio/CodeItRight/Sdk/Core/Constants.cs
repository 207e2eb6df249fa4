/*
 * Holds fixed file names, search patterns and property keys, and builds the paths of the
 * dictionary files. The user and shared dictionaries sit in a "Dic" folder under the application
 * directory, which GetDictionariesDirectory creates on demand. The product dictionary sits in a
 * "Dic" folder under the installed application path, which is only combined here and never
 * created. Every path property is computed anew on each read, so nothing is cached between calls.
 */
using System;
using System.IO;

using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core {
  public sealed class Constants {
    public const string ContextHasChangedShortMessage = "Code element context has changed";
    public const string AdditionContextHasChangedIRMessage = ", please try the correction again";
    public const string AdditionContextHasChangedGridMessage = ", please run analysis again.";
    public const string TaskItemCategory = "User";

    public const string BuiltInProfileFileName = "TalreLio.CodeItRight.Rules.Default.dll";
    public const string SdkCoreAssemblyFileName = "TalreLio.CodeItRight.Sdk.Core.dll";
    public const string CirAssemblyFileName = "TalreLio.CodeItRight.dll";
    public const string SdkAssemblyFileName = "TalreLio.CodeItRight.Sdk.dll";
    /// <summary>
    /// Wildcard pattern for a file search over the product assemblies, not a literal file name.
    /// </summary>
    public const string TalreLioAssemblyFileNamePattern = "TalreLio.CodeItRight.*.dll";
    public const string TalreLioHelpFileNamePattern = "CodeIt.Right.chm";
    public const string TalreLioOtherHelpFileNamePattern = "TalreLio.CodeItRight.*.chm";
    public const string UserDictionaryFileName = "user.dic";
    /// <summary>
    /// Private, so it is reached only through TalreLioDictionary.
    /// </summary>
    const string complangFile = "complang.usr";
    public const string SharedDictionaryFileName = "Shared.dic";    


    /// <summary>
    /// Private constructor stops instances; only the constants and static members are meant to be
    /// used.
    /// </summary>
    private Constants() {}

    /// <summary>
    /// Returns the per-user dictionary folder and tries to create it if absent, so callers need not
    /// check for it first.
    /// </summary>
    static string GetDictionariesDirectory() {
      string path = Path.Combine(TalreLio.Core.Constants.ApplicationDirectory, "Dic");
      if (!Directory.Exists(path)) {
        try {
          DirectoryInfo di = Directory.CreateDirectory(path);
        } catch (Exception ex) {
          // The exception service is looked up only when creation fails; the path is still
          // returned, so a caller can get a path to a folder that does not exist.
          IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
          exService.LogExceptionHandler(ex);
        }
      }
      return path;
    }

    /// <summary>
    /// Every read repeats the existence check and possible creation of the folder.
    /// </summary>
    public static string UserDictionary { get { return Path.Combine(GetDictionariesDirectory(), UserDictionaryFileName); } }
    public static string TalreLioDictionaryFolder { get { return Path.Combine(FileUtilityService.InstalledAppPath, "Dic"); } }
    public static string TalreLioDictionary { get { return Path.Combine(TalreLioDictionaryFolder, complangFile); } }
    public static string SharedDictionary { get { return Path.Combine(GetDictionariesDirectory(), SharedDictionaryFileName); } }

    /// <summary>
    /// Nested holder for property key names and folder or file patterns used with profiles and
    /// updates.
    /// </summary>
    public sealed class Property {
      public const string UseCompilerGeneratedToExclude = "UseCompilerGeneratedToExclude";
      public const string UseGeneratedCodeToExclude = "UseGeneratedCodeToExclude";
      public const string LastUpdateDate = "LastUpdateDate";
      public const string SubscriptionExpirationDate = "SubscriptionExpirationDate";


      public const string CirRuleUpdatesDirectoryName = "Updates";
      public const string CirSetupDirectoryName = "Setup";
      /// <summary>
      /// Glob for a file search, matching any name ending in ".profile.xml".
      /// </summary>
      public const string CirProfileFilePattern = "*.profile.xml";
    }
  }
}
