/*
 * Defines a four-value Mode enum and a COM-imported interface whose one method passes an
 * IHostUiHandler to a native object.
 */
namespace DocumentationMaintenance
{
	using System;

	internal enum Mode
	{
		First = 0,
		Second = 1,
		Third = 2,
		Fourth = 3,
	}

	/// <summary>
	/// Based on IUnknown, so Notify follows its three methods in the vtable; method order must
	/// match the native layout.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport]
	[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	[global::System.Runtime.InteropServices.TypeLibType((short)0x0)]
	[global::System.Runtime.InteropServices.Guid("3050F3F0-98B5-11CF-BB82-00AA00BDCE0B")]
	internal interface INotifySink
	{
		void Notify(IHostUiHandler handler);
	}
}
