using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Resources;

namespace DocComments {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Dieses Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode()]
    internal class Resources2 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources2() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TalreLio.GhostDoc.Properties.Resources", typeof(Resources2).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap About {
            get {
                object obj = ResourceManager.GetObject("About", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string AcronymsHelp {
            get {
                return ResourceManager.GetString("AcronymsHelp", resourceCulture);
            }
        }
        
        internal static string AssignHotkeyDialog {
            get {
                return ResourceManager.GetString("AssignHotkeyDialog", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap CheckAll {
            get {
                object obj = ResourceManager.GetObject("CheckAll", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CopyFromBaseMemberHint {
            get {
                object obj = ResourceManager.GetObject("CopyFromBaseMemberHint", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Icon CorrectOption {
            get {
                object obj = ResourceManager.GetObject("CorrectOption", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap DefaultCommentHint {
            get {
                object obj = ResourceManager.GetObject("DefaultCommentHint", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Export {
            get {
                object obj = ResourceManager.GetObject("Export", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ExportConfigurationDialog {
            get {
                return ResourceManager.GetString("ExportConfigurationDialog", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Hint {
            get {
                object obj = ResourceManager.GetObject("Hint", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string HtmlAcronyms {
            get {
                return ResourceManager.GetString("HtmlAcronyms", resourceCulture);
            }
        }
        
        internal static string HtmlCustomText {
            get {
                return ResourceManager.GetString("HtmlCustomText", resourceCulture);
            }
        }
        
        internal static byte[] HtmlHelp {
            get {
                object obj = ResourceManager.GetObject("HtmlHelp", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] HtmlHelpWYSIWYG {
            get {
                object obj = ResourceManager.GetObject("HtmlHelpWYSIWYG", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HtmlHelpFile {
            get {
                return ResourceManager.GetString("HtmlHelpFile", resourceCulture);
            }
        }
        
        internal static string HintNamingMethod {
            get {
                return ResourceManager.GetString("HintNamingMethod", resourceCulture);
            }
        }
        
        internal static string HtmlMacros {
            get {
                return ResourceManager.GetString("HtmlMacros", resourceCulture);
            }
        }
        
        internal static string HtmlNoTheWords {
            get {
                return ResourceManager.GetString("HtmlNoTheWords", resourceCulture);
            }
        }
        
        internal static string HtmlOfTheReordering {
            get {
                return ResourceManager.GetString("HtmlOfTheReordering", resourceCulture);
            }
        }
        
        internal static string HtmlRulesHelp {
            get {
                return ResourceManager.GetString("HtmlRulesHelp", resourceCulture);
            }
        }
        
        internal static string HtmlRulesHelpPro {
            get {
                return ResourceManager.GetString("HtmlRulesHelpPro", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap IgnoreCommentHint {
            get {
                object obj = ResourceManager.GetObject("IgnoreCommentHint", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Icon IgnoreOption {
            get {
                object obj = ResourceManager.GetObject("IgnoreOption", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Import {
            get {
                object obj = ResourceManager.GetObject("Import", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ImportConfigurationDialog {
            get {
                return ResourceManager.GetString("ImportConfigurationDialog", resourceCulture);
            }
        }
        
        internal static string ImportConfigurationDialogForUpdate {
            get {
                return ResourceManager.GetString("ImportConfigurationDialogForUpdate", resourceCulture);
            }
        }
        
        internal static string InitializeConfigurationDialog {
            get {
                return ResourceManager.GetString("InitializeConfigurationDialog", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap MarkEditedHint {
            get {
                object obj = ResourceManager.GetObject("MarkEditedHint", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MissingCommentHint {
            get {
                object obj = ResourceManager.GetObject("MissingCommentHint", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string MissingCustomKeyboardScheme {
            get {
                return ResourceManager.GetString("MissingCustomKeyboardScheme", resourceCulture);
            }
        }
        
        internal static string NoTheWordsHelp {
            get {
                return ResourceManager.GetString("NoTheWordsHelp", resourceCulture);
            }
        }
        
        internal static string OfTheReorderingHelp {
            get {
                return ResourceManager.GetString("OfTheReorderingHelp", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon Options {
            get {
                object obj = ResourceManager.GetObject("Options", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string OptionsHelp {
            get {
                return ResourceManager.GetString("OptionsHelp", resourceCulture);
            }
        }
        
        internal static string OptionsHelpPro {
            get {
                return ResourceManager.GetString("OptionsHelpPro", resourceCulture);
            }
        }

        internal static string RulesHelp {
            get {
                return ResourceManager.GetString("RulesHelp", resourceCulture);
            }
        }
        
        internal static string RulesHelpPro {
            get {
                return ResourceManager.GetString("RulesHelpPro", resourceCulture);
            }
        }
        
        internal static byte[] Schema {
            get {
                object obj = ResourceManager.GetObject("Schema", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string SetupFinishedDialog {
            get {
                return ResourceManager.GetString("SetupFinishedDialog", resourceCulture);
            }
        }
        
        internal static string SetupFinishedDialog_DT {
            get {
                return ResourceManager.GetString("SetupFinishedDialog_DT", resourceCulture);
            }
        }

        internal static string SetupFinishedDialogPro {
            get {
                return ResourceManager.GetString("SetupFinishedDialogPro", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap SyncWithMemberSignatureHint {
            get {
                object obj = ResourceManager.GetObject("SyncWithMemberSignatureHint", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ToolWord {
            get {
                object obj = ResourceManager.GetObject("ToolWord", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap UncheckAll {
            get {
                object obj = ResourceManager.GetObject("UncheckAll", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string UnexpectedError {
            get {
                return ResourceManager.GetString("UnexpectedError", resourceCulture);
            }
        }
        
        internal static string UpgradeConfigurationDialog {
            get {
                return ResourceManager.GetString("UpgradeConfigurationDialog", resourceCulture);
            }
        }
    }
}
