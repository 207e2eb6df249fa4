/*
 * Declares a COM interface for reading, writing, sizing, locking and describing a store of bytes
 * at given offsets.
 */
namespace ErrorReporting
{
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;

	/// <summary>
	/// The methods must keep this order, since each declaration maps to the next slot after the
	/// three IUnknown slots.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000000a-0000-0000-C000-000000000046")]
	internal interface IByteStorage
	{
		/// <summary>
		/// Without PreserveSig, a failing HRESULT throws, and the int result comes from the native
		/// trailing out parameter.
		/// </summary>
		int ReadAt(long offset, nint buffer, int count);

		int WriteAt(long offset, nint buffer, int count);

		void Flush();

		void SetSize(long size);

		void LockRange(
			long offset,
			long length,
			int lockType);

		void UnlockRange(
			long offset,
			long length,
			int lockType);

		void GetStatistics(
			ref System.Runtime.InteropServices.ComTypes.STATSTG statistics,
			int statFlag);
	}
}
