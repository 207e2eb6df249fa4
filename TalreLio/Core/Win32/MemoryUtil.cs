namespace TalreLio.Core.Win32
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Releases COM objects the add-in took from the host, and forces a full collection.
	/// </summary>
	public sealed class MemoryUtil
	{
		private MemoryUtil()
		{
		}

		/// <summary>
		/// Releases the runtime callable wrapper of a COM object and clears the caller's variable.
		/// </summary>
		public static void ReleaseComObject<T>(ref T comObject)
		{
			if (comObject != null && Marshal.IsComObject(comObject))
			{
				Marshal.ReleaseComObject(comObject);
			}

			comObject = default(T);
		}

		public static void CollectAll()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}
	}
}
