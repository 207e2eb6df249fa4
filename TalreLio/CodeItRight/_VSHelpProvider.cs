/*
 * Declares a COM interface that .NET code calls late-bound through IDispatch, with strings
 * marshaled as BSTR and booleans as VARIANT_BOOL; nothing in .NET implements it.
 */
using System;
using System.Runtime.InteropServices;

namespace TalreLio.CodeItRight
{
    /// <summary>
    /// Calls are dispatched by each member's DispId rather than by name or order, so changing a
    /// DispId sends the call to a different COM member.
    /// </summary>
    [ComImport]
    [Guid("01CE1727-44E5-4F10-8B7D-9D93A5A34D18")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(4304)]
    internal interface _VSHelpProvider
    {
        [DispId(1610809344)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool TryShowHelpTopic([MarshalAs(UnmanagedType.BStr)] string bstrCollection);

        [DispId(1610809345)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetHelpFile();

        [DispId(1610809346)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetHelpContext();

        [DispId(1610809347)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetHelpLanguage();

        [DispId(1610809348)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetHelpTopicUrl([MarshalAs(UnmanagedType.BStr)] string bstrNewName);

        /// <summary>
        /// Without a MarshalAs attribute, both the parameter and the return value cross as plain
        /// 16-bit integers.
        /// </summary>
        [DispId(1610809349)]
        short ResolveHelpOption([MarshalAs(UnmanagedType.BStr)] string bstrCollection, short fDefault);

        [DispId(1610809350)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool IsHelpAvailable([MarshalAs(UnmanagedType.BStr)] string bstrCollection);

        [DispId(1610809351)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool HasHelpTopic([MarshalAs(UnmanagedType.BStr)] string bstrCollection);
    }
}
