/*
 * Declares managed views of COM types from the SHDocVw type library, so .NET code can use them
 * without a generated interop assembly. The delegates define handler signatures for
 * DWebBrowserEvents notifications, and their marshaling attributes turn BSTR and VARIANT_BOOL
 * arguments into string and bool. The four interfaces have no implementation. Each is marked
 * ComImport with a Guid, so casting a runtime callable wrapper to one makes the runtime query the
 * COM object for that interface id. Every member call then goes through IDispatch::Invoke using
 * the member's DispId. ISearchAssistantOC3 returns an ISearches collection whose items are ISearch
 * objects.
 */
using System;

namespace SHDocVw {
    /// <summary>
    /// Handler for a frame asking to open a new window. URL, TargetFrameName and Headers arrive as
    /// strings converted from BSTRs. PostData is passed by reference as a VARIANT. Processed is
    /// marshaled In and Out as a VARIANT_BOOL, so a value the handler assigns is copied back to the
    /// caller after it returns.
    /// </summary>
    public delegate void DWebBrowserEvents_FrameNewWindowEventHandler(
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string URL, int Flags, 
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string TargetFrameName, 
        [System.Runtime.InteropServices.In] 
        ref object PostData,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string Headers, 
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] 
        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] 
        ref bool Processed);

    /// <summary>
    /// Receives only the URL, converted from a BSTR, when a navigation is reported complete.
    /// </summary>
    public delegate void DWebBrowserEvents_NavigateCompleteEventHandler(
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string URL);

    /// <summary>
    /// Has the same parameter list and marshaling as the frame variant above, so one method with
    /// this signature can be bound to either delegate type. Processed again travels both ways.
    /// </summary>
    public delegate void DWebBrowserEvents_NewWindowEventHandler(
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string URL, 
        int Flags, 
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string TargetFrameName, 
        [System.Runtime.InteropServices.In] 
        ref object PostData,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string Headers, 
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] 
        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] 
        ref bool Processed);

    /// <summary>
    /// Both values are plain 32-bit integers with no marshaling attribute. A handler that computes
    /// a fraction must deal with a ProgressMax of zero itself, because nothing here checks it.
    /// </summary>
    public delegate void DWebBrowserEvents_ProgressChangeEventHandler(int Progress, int ProgressMax);

    /// <summary>
    /// Property names the changed property as a string converted from a BSTR.
    /// </summary>
    public delegate void DWebBrowserEvents_PropertyChangeEventHandler(
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string Property);

    /// <summary>
    /// Cancel is an In/Out VARIANT_BOOL. Setting it to true inside the handler is passed back to
    /// the caller as VARIANT_TRUE, and leaving it alone returns the incoming value unchanged.
    /// </summary>
    public delegate void DWebBrowserEvents_QuitEventHandler(
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] 
        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] ref bool Cancel);

    /// <summary>
    /// Text arrives as a managed string converted from a BSTR, like the title handler below.
    /// </summary>
    public delegate void DWebBrowserEvents_StatusTextChangeEventHandler(
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string Text);

    public delegate void DWebBrowserEvents_TitleChangeEventHandler(
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]  
        string Text);

    /// <summary>
    /// Takes no parameters, so the handler gets no details about the activation from the call
    /// itself.
    /// </summary>
    public delegate void DWebBrowserEvents_WindowActivateEventHandler();

    /// <summary>
    /// Like the activate and resize handlers, this carries no arguments, so the new position is not
    /// part of the notification.
    /// </summary>
    public delegate void DWebBrowserEvents_WindowMoveEventHandler();

    public delegate void DWebBrowserEvents_WindowResizeEventHandler();

    /// <summary>
    /// Read-only dispatch interface for a single search entry with three string properties. Because
    /// of InterfaceIsIDispatch, the runtime reaches COM members by DispId, not by declaration
    /// order. Reordering members is harmless, but a wrong DispId silently targets a different
    /// member.
    /// </summary>
    [System.Runtime.InteropServices.Guid("BA9239A4-3DD5-11D2-BF8B-00C04FB93661")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISearch {

        /// <summary>
        /// The DispIds here must match the type library exactly. A mismatch compiles cleanly and
        /// fails or misbehaves only at run time.
        /// </summary>
        string Id {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispId(1610743809)]
            get;
        }

        /// <summary>
        /// Each of the three getters returns a BSTR, which the runtime converts to a managed string
        /// and frees.
        /// </summary>
        string Title {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispId(1610743808)]
            get;
        }

        string URL {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispId(1610743810)]
            get;
        }
    }

    /// <summary>
    /// Collection of ISearch entries. Deriving from IEnumerable lets foreach run over the wrapper.
    /// The runtime serves GetEnumerator through the member with dispatch id -4, which is _NewEnum
    /// below.
    /// </summary>
    [System.Runtime.InteropServices.Guid("47C922A2-3DD5-11D2-BF8B-00C04FB93661")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISearches : System.Collections.IEnumerable {

        /// <summary>
        /// index is an object, so it is marshaled as a VARIANT. Which key types are accepted is
        /// decided on the COM side, not here.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743810)]
        ISearch Item(object index);

        /// <summary>
        /// Returns the raw IUnknown of an enumerator. -4 is the standard COM dispatch id for
        /// new-enumerator members, and that is how IEnumerable is bridged.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        object _NewEnum();

        /// <summary>
        /// Count and Default are getter-only. The interface offers no way to add or remove entries.
        /// </summary>
        int Count {
            [System.Runtime.InteropServices.DispId(1610743808)]
            get;
        }

        string Default {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispId(1610743809)]
            get;
        }
    }

    /// <summary>
    /// Dispatch interface with read-write settings, read-only flags and commands. Properties with
    /// both accessors use one DispId for get and set. IDispatch tells them apart by invoke kind
    /// (property get or property put), so both accessors must keep the same id.
    /// </summary>
    [System.Runtime.InteropServices.Guid("72423E8F-8011-11D2-BE79-00A0C9A83DA3")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISearchAssistantOC3 {

        /// <summary>
        /// Declared as a BSTR on the getter. The setter has no attribute but still passes a string,
        /// which the default dispatch marshaling sends as a BSTR.
        /// </summary>
        string ASProvider {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispId(20)]
            get;
            [System.Runtime.InteropServices.DispId(20)]
            set;
        }

        /// <summary>
        /// A plain integer setting, read and written through DispId 21.
        /// </summary>
        int ASSetting {
            [System.Runtime.InteropServices.DispId(21)]
            get;
            [System.Runtime.InteropServices.DispId(21)]
            set;
        }

        /// <summary>
        /// Setter only, so the value cannot be read back through this interface. Note the bool here
        /// has no VariantBool attribute, unlike the getters below.
        /// </summary>
        bool EventHandled {
            [System.Runtime.InteropServices.DispId(11)]
            set;
        }

        /// <summary>
        /// This and the following boolean getters return VARIANT_BOOL values, which the attribute
        /// maps to bool (nonzero becomes true).
        /// </summary>
        bool InWebFolder {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
            [System.Runtime.InteropServices.DispId(8)]
            get;
        }

        bool SearchAssistantDefault {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
            [System.Runtime.InteropServices.DispId(6)]
            get;
        }

        bool SearchCompanionAvailable {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
            [System.Runtime.InteropServices.DispId(27)]
            get;
        }

        /// <summary>
        /// Returns the collection as an ISearches wrapper. No MarshalAs is given, so the declared
        /// interface type controls marshaling.
        /// </summary>
        SHDocVw.ISearches Searches {
            [System.Runtime.InteropServices.DispId(7)]
            get;
        }

        bool ShellFeaturesEnabled {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
            [System.Runtime.InteropServices.DispId(5)]
            get;
        }

        bool ShowFindPrinter {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
            [System.Runtime.InteropServices.DispId(26)]
            get;
        }

        /// <summary>
        /// One of the few boolean properties with a setter. The getter is explicitly VARIANT_BOOL,
        /// and the setter relies on default dispatch marshaling of bool.
        /// </summary>
        bool UseSearchCompanion {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
            [System.Runtime.InteropServices.DispId(28)]
            get;
            [System.Runtime.InteropServices.DispId(28)]
            set;
        }

        /// <summary>
        /// Read-only integer. Its meaning is defined by the COM object, not by anything in this
        /// code.
        /// </summary>
        int Version {
            [System.Runtime.InteropServices.DispId(24)]
            get;
        }

        /// <summary>
        /// Sends display text as a BSTR together with a caller-chosen integer id.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        void AddNextMenuItem(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string bstrText, 
            int idItem);

        [System.Runtime.InteropServices.DispId(2)]
        void SetDefaultSearchUrl(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string bstrUrl);

        [System.Runtime.InteropServices.DispId(3)]
        void NavigateToDefaultSearch();

        [System.Runtime.InteropServices.DispId(4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
        bool IsRestricted(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string bstrGuid);

        /// <summary>
        /// Writes a named string value. bPerLocale crosses as a VARIANT_BOOL, and the name and
        /// value cross as BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispId(9)]
        void PutProperty(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] 
            bool bPerLocale, 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string bstrName, 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string bstrValue);

        /// <summary>
        /// Reads a named string using the same flag and name marshaling as PutProperty. The result
        /// comes back as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(10)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetProperty(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] 
            bool bPerLocale, 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string bstrName);

        [System.Runtime.InteropServices.DispId(12)]
        void ResetNextMenu();

        [System.Runtime.InteropServices.DispId(13)]
        void FindOnWeb();

        [System.Runtime.InteropServices.DispId(14)]
        void FindFilesOrFolders();

        [System.Runtime.InteropServices.DispId(15)]
        void FindComputer();

        [System.Runtime.InteropServices.DispId(16)]
        void FindPrinter();

        [System.Runtime.InteropServices.DispId(17)]
        void FindPeople();

        /// <summary>
        /// Both flags are VARIANT_BOOLs, and the resulting URL is returned as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(18)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetSearchAssistantURL(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] 
            bool bSubstitute, 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] 
            bool bCustomize);

        [System.Runtime.InteropServices.DispId(19)]
        void NotifySearchSettingsChanged();

        [System.Runtime.InteropServices.DispId(22)]
        void NETDetectNextNavigate();

        /// <summary>
        /// Hands text to the COM object as a BSTR and returns nothing.
        /// </summary>
        [System.Runtime.InteropServices.DispId(23)]
        void PutFindText(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string FindText);

        /// <summary>
        /// Takes a value, a character set name and a UTF-8 flag, and returns the encoded result as
        /// a BSTR. Any encoding rules live on the COM side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(25)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string EncodeString(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string bstrValue, 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string bstrCharSet, 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] 
            bool bUseUTF8);
    }

    /// <summary>
    /// Dispatch interface with view properties and commands for a shell namespace control. Flags,
    /// Mode and TVFlags are uint. A bit value such as 0x80000000 fits there directly, but it would
    /// need an unchecked cast if it were computed as an int.
    /// </summary>
    [System.Runtime.InteropServices.Guid("E572D3C9-37BE-4AE2-825D-D521763E3108")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface IShellNameSpace {

        /// <summary>
        /// String property: the getter returns a BSTR, and the setter passes a string under the
        /// same DispId.
        /// </summary>
        string Columns {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispId(21)]
            get;
            [System.Runtime.InteropServices.DispId(21)]
            set;
        }

        /// <summary>
        /// Getter-only count. It can be read before choosing an argument for SetViewType.
        /// </summary>
        int CountViewTypes {
            [System.Runtime.InteropServices.DispId(22)]
            get;
        }

        /// <summary>
        /// Integer read-write property. It is a separate member from the iDepth argument that
        /// Expand takes.
        /// </summary>
        int Depth {
            [System.Runtime.InteropServices.DispId(17)]
            get;
            [System.Runtime.InteropServices.DispId(17)]
            set;
        }

        int EnumOptions {
            [System.Runtime.InteropServices.DispId(14)]
            get;
            [System.Runtime.InteropServices.DispId(14)]
            set;
        }

        uint Flags {
            [System.Runtime.InteropServices.DispId(19)]
            get;
            [System.Runtime.InteropServices.DispId(19)]
            set;
        }

        uint Mode {
            [System.Runtime.InteropServices.DispId(18)]
            get;
            [System.Runtime.InteropServices.DispId(18)]
            set;
        }

        /// <summary>
        /// Root is an object in both directions, so values are marshaled as VARIANTs. This differs
        /// from SetRoot, which takes a BSTR path.
        /// </summary>
        object Root {
            [System.Runtime.InteropServices.DispId(16)]
            get;
            [System.Runtime.InteropServices.DispId(16)]
            set;
        }

        /// <summary>
        /// The getter is marshaled as IDispatch, so callers get a dispatch wrapper to cast or use
        /// late-bound. The setter has no attribute, so its object argument goes as a VARIANT.
        /// </summary>
        object SelectedItem {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.InteropServices.DispId(15)]
            get;
            [System.Runtime.InteropServices.DispId(15)]
            set;
        }

        /// <summary>
        /// Getter-only VARIANT_BOOL exposed as bool.
        /// </summary>
        bool SubscriptionsEnabled {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
            [System.Runtime.InteropServices.DispId(10)]
            get;
        }

        uint TVFlags {
            [System.Runtime.InteropServices.DispId(20)]
            get;
            [System.Runtime.InteropServices.DispId(20)]
            set;
        }

        /// <summary>
        /// Parameterless commands such as this one pass nothing and return nothing. Any effect is
        /// visible only through the COM object's state.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        void MoveSelectionUp();

        [System.Runtime.InteropServices.DispId(2)]
        void MoveSelectionDown();

        [System.Runtime.InteropServices.DispId(3)]
        void ResetSort();

        [System.Runtime.InteropServices.DispId(4)]
        void NewFolder();

        [System.Runtime.InteropServices.DispId(5)]
        void Synchronize();

        [System.Runtime.InteropServices.DispId(6)]
        void Import();

        [System.Runtime.InteropServices.DispId(7)]
        void Export();

        /// <summary>
        /// The command name is sent as a BSTR and interpreted entirely by the COM object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(8)]
        void InvokeContextMenuCommand(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string strCommand);

        [System.Runtime.InteropServices.DispId(9)]
        void MoveSelectionTo();

        /// <summary>
        /// Returns a VARIANT_BOOL result as bool, like DeleteSubscriptionForSelection below.
        /// </summary>
        [System.Runtime.InteropServices.DispId(11)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
        bool CreateSubscriptionForSelection();

        [System.Runtime.InteropServices.DispId(12)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
        bool DeleteSubscriptionForSelection();

        /// <summary>
        /// Takes the root as a BSTR path, whereas the Root property accepts any VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispId(13)]
        void SetRoot(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string bstrFullPath);

        /// <summary>
        /// iType is a plain int. CountViewTypes gives the number of view types.
        /// </summary>
        [System.Runtime.InteropServices.DispId(23)]
        void SetViewType(int iType);

        /// <summary>
        /// A method rather than a property. It returns an IDispatch object, which callers must cast
        /// or invoke late-bound.
        /// </summary>
        [System.Runtime.InteropServices.DispId(24)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        object SelectedItems();

        /// <summary>
        /// var is marshaled as a VARIANT, so callers can pass any object the COM side accepts,
        /// along with an int depth.
        /// </summary>
        [System.Runtime.InteropServices.DispId(25)]
        void Expand(
            object var, 
            int iDepth);

        /// <summary>
        /// Parameterless command invoked through DispId 26.
        /// </summary>
        [System.Runtime.InteropServices.DispId(26)]
        void UnselectAll();
    }
}
