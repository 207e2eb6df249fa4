/*
 * Collects the Win32, Visual Studio OLE and product-library interop that the analysis package
 * needs. This includes platform-invoke entry points, numeric and GUID constants, COM interface
 * shapes and marshaling structs. The static helpers are thin wrappers around these calls. They
 * test and throw on HRESULTs, split ints into 16-bit words, read and write OLECMDTEXT buffers in
 * place, and shorten paths through shell and kernel APIs. Queries against the native service
 * libraries are routed through the Invoke members of holder instances, not through the private
 * DllImport entries. ComStreamWrapper adapts a COM IStream to System.IO.Stream.
 * ConnectionPointAdvisor pairs Advise with Unadvise and keeps the cookie between the two calls.
 */
using System;
using System.Text;

namespace Analysis
{
	/// <summary>
	/// Apart from its nested types, every member is const or static, so the empty public
	/// constructor yields an instance with no state of its own.
	/// </summary>
	internal sealed class NativeMethods
	{
		public const int Value134217728 = 134217728;

		/// <summary>
		/// Several names share one value; for example Value1, Value1B, Value1C and Value1D all
		/// equal 1. Comparing against any of them gives the same result.
		/// </summary>
		public const int Value1 = 1;

		public const int Value1B = 1;

		public const int Value0 = 0;

		/// <summary>
		/// These negative constants have the high bit set, so IsNegative and ThrowIfFailed treat
		/// every one of them as a failure code.
		/// </summary>
		public const int ValueMinus2147221248 = -2147221248;

		public const int ValueMinus2147221244 = -2147221244;

		public const int ValueMinus2147205119 = -2147205119;

		public const int ValueMinus2147024882 = -2147024882;

		public const int ValueMinus2147024809 = -2147024809;

		public const int ValueMinus2147467259 = -2147467259;

		public const int ValueMinus2147467262 = -2147467262;

		public const int ValueMinus2147467263 = -2147467263;

		public const int ValueMinus2147418113 = -2147418113;

		public const int ValueMinus2147467261 = -2147467261;

		public const int ValueMinus2147220992 = -2147220992;

		public const int ValueMinus2147220991 = -2147220991;

		public const int ValueMinus2147213344 = -2147213344;

		public const int ValueMinus2147213343 = -2147213343;

		public const int ValueMinus2147213342 = -2147213342;

		public const int ValueMinus2147213341 = -2147213341;

		public const int ValueMinus2147213340 = -2147213340;

		public const int ValueMinus2147213339 = -2147213339;

		public const int ValueMinus2147213334 = -2147213334;

		public const int ValueMinus2147213333 = -2147213333;

		public const int Value0B = 0;

		public const int Value1C = 1;

		public const int Value2 = 2;

		public const int Value0C = 0;

		public const int ValueMinus1 = -1;

		public const int ValueMinus2 = -2;

		public const int ValueMinus3 = -3;

		public const int ValueMinus4 = -4;

		public const int ValueMinus5 = -5;

		public const int ValueMinus6 = -6;

		public const int ValueMinus7 = -7;

		/// <summary>
		/// The first two are uint.MaxValue and uint.MaxValue - 1, the third one below that.
		/// Arithmetic on them in uint wraps instead of going negative.
		/// </summary>
		public const uint UnsignedValue4294967295 = 4294967295;

		public const uint UnsignedValue4294967294 = 4294967294;

		public const uint UnsignedValue4294967293 = 4294967293;

		public const uint UnsignedValue0 = 0;

		public const uint UnsignedValue1 = 1;

		public const uint UnsignedValue2 = 2;

		public const uint UnsignedValue0B = 0;

		public const uint UnsignedValue1B = 1;

		public const uint UnsignedValue2B = 2;

		public const uint UnsignedValue3 = 3;

		public const uint UnsignedValue4 = 4;

		public const uint UnsignedValue5 = 5;

		public const int Value0D = 0;

		public const int Value1D = 1;

		public const int ValueMinus1B = -1;

		public const int Value268435456 = 268435456;

		public const int ValueMinus8 = -8;

		public const int Value134 = 134;

		public const int Value352 = 352;

		public const int ValueMinus16 = -16;

		public const int ValueMinus20 = -20;

		public const int Value0E = 0;

		public const int Value1E = 1;

		public const int Value5 = 5;

		public const int Value1073741824 = 1073741824;

		public const int Value67108864 = 67108864;

		public const int Value4194304 = 4194304;

		public const int Value16777216 = 16777216;

		public const int Value65536 = 65536;

		public const int Value536870912 = 536870912;

		public const int Value131072 = 131072;

		public const int ValueMinus2147483648 = -2147483648;

		public const int Value524288 = 524288;

		public const int Value262144 = 262144;

		public const int Value268435456B = 268435456;

		public const int Value262144B = 262144;

		public const int Value1024 = 1024;

		public const int Value1F = 1;

		public const int Value64 = 64;

		public const int Value4 = 4;

		public const int Value128 = 128;

		public const int Value32 = 32;

		public const int Value524288B = 524288;

		public const int Value8 = 8;

		public const int Value33554432 = 33554432;

		public const int Value4150 = 4150;

		public const int Value16384 = 16384;

		public const int Value771 = 771;

		public const int Value123 = 123;

		public const int Value769 = 769;

		public const int Value768 = 768;

		public const int Value2C = 2;

		public const int Value256 = 256;

		public const int Value78 = 78;

		public const int Value131 = 131;

		public const int Value130 = 130;

		public const int Value132 = 132;

		public const int Value161 = 161;

		public const int Value164 = 164;

		public const int Value770 = 770;

		public const int Value7 = 7;

		public const int Value21 = 21;

		public const int Value772 = 772;

		public const int Value1024B = 1024;

		public const int Value4178 = 4178;

		public const int Value4179 = 4179;

		public const int Value4180 = 4180;

		public const int Value2304 = 2304;

		public const int Value2305 = 2305;

		public const int Value2309 = 2309;

		public const int Value2310 = 2310;

		public const int Value2311 = 2311;

		public const int Value2312 = 2312;

		public const int Value2313 = 2313;

		public const int Value2314 = 2314;

		public const int ValueMinus202 = -202;

		public const int ValueMinus201 = -201;

		public const int ValueMinus203 = -203;

		public const int ValueMinus200 = -200;

		public const int Value2D = 2;

		public const int Value64B = 64;

		public const int Value8192 = 8192;

		public const int Value16 = 16;

		public const int Value4B = 4;

		public const int Value1G = 1;

		public const int Value2B = 2;

		public const int Value32B = 32;

		public const int Value4378 = 4378;

		public const int Value1H = 1;

		public const uint UnsignedValue1C = 1;

		public const uint UnsignedValue2C = 2;

		public const uint UnsignedValue4B = 4;

		public const uint UnsignedValue8 = 8;

		private const int Value100000000 = 100000000;

		/// <summary>
		/// Starts as a native-size -1 when the type initializes. The field is declared without
		/// readonly, so it holds whatever value was last assigned to it.
		/// </summary>
		public static nint InvalidHandle = new global::System.IntPtr(-1);

		/// <summary>
		/// Taken from the Guid attributes of the Visual Studio interop interface types, so these
		/// always match the definitions in those assemblies.
		/// </summary>
		public static readonly Guid ServiceProviderGuid = typeof(global::Microsoft.VisualStudio.OLE.Interop.IServiceProvider).GUID;

		public static readonly Guid ObjectWithSiteGuid = typeof(global::Microsoft.VisualStudio.OLE.Interop.IObjectWithSite).GUID;

		/// <summary>
		/// Parsed from literals when the type initializes. Parsing ignores case, and ClassGuid05
		/// and ClassGuid62 hold the same value, so equality checks against either one match alike.
		/// </summary>
		public static readonly Guid ClassGuid03 = new Guid("{00000000-0000-0000-C000-000000000046}");

		public static readonly Guid ClassGuid04 = new Guid("{EEFA5220-E298-11d0-8F78-00A0C9110057}");

		public static readonly Guid ClassGuid05 = new Guid("{5EFC7975-14BC-11CF-9B2B-00AA00573819}");

		public static readonly Guid ClassGuid06 = new Guid("{62C81794-A9EC-11D0-8198-00A0C91BBEE3}");

		public static readonly Guid ClassGuid07 = new Guid("{1B437D20-F8FE-11D2-A6AE-00104BCC7269}");

		public static readonly Guid ClassGuid08 = new Guid("{58E975A0-F8FE-11D2-A6AE-00104BCC7269}");

		public static readonly Guid ClassGuid09 = new Guid("{C76D83F8-A489-11D0-8195-00A0C91BBEE3}");

		public static readonly Guid ClassGuid10 = new Guid("{8B382828-6202-11d1-8870-0000F87579D2}");

		public static readonly Guid ClassGuid11 = new Guid("{5742D216-8071-4779-BF5F-A24D5F3142BA}");

		public static readonly Guid ClassGuid12 = new Guid("{DA9FB551-C724-11d0-AE1F-00A0C90FFFC3}");

		public static readonly Guid ClassGuid13 = new Guid("{DCF2A94A-45B0-11d1-ADBF-00C04FB6BE4C}");

		public static readonly Guid ClassGuid14 = new Guid("{A2FE74E1-B743-11d0-AE1A-00A0C90FFFC3}");

		public static readonly Guid ClassGuid15 = new Guid("{D1DCDB85-C5E8-11d2-BFCA-00C04F990235}");

		public static readonly Guid ClassGuid16 = new Guid("{65482c72-defa-41b7-902c-11c091889c83}");

		public static readonly Guid ClassGuid17 = new Guid("{e69cd190-1276-11d1-9f64-00a0c911004f}");

		public static readonly Guid ClassGuid18 = new Guid("{7D960B07-7AF8-11D0-8E5E-00A0C911005A}");

		public static readonly Guid ClassGuid19 = new Guid("{6AC5EF80-12BF-11D1-8E9B-00A0C911005A}");

		public static readonly Guid ClassGuid20 = new Guid("{8137C9E8-35FE-4AF2-87B0-DE3C45F395FD}");

		public static readonly Guid ClassGuid21 = new Guid("{1BD8A850-02D1-11d1-BEE7-00A0C913D1F8}");

		public static readonly Guid ClassGuid22 = new Guid("{FC076020-078A-11D1-A7DF-00A0C9110051}");

		public static readonly Guid ClassGuid23 = new Guid("{3c24d581-5591-4884-a571-9fe89915cd64}");

		public static readonly Guid ClassGuid24 = new Guid("{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}");

		public static readonly Guid ClassGuid25 = new Guid("{6bb5f8ef-4483-11d3-8bcf-00c04f8ec28c}");

		public static readonly Guid ClassGuid26 = new Guid("{6bb5f8f0-4483-11d3-8bcf-00c04f8ec28c}");

		public static readonly Guid ClassGuid27 = new Guid("{EA6618E8-6E24-4528-94BE-6889FE16485C}");

		public static readonly Guid ClassGuid28 = new Guid("{adfc4e60-0397-11d1-9f4e-00a0c911004f}");

		public static readonly Guid ClassGuid29 = new Guid("{adfc4e61-0397-11d1-9f4e-00a0c911004f}");

		public static readonly Guid ClassGuid30 = new Guid("{b706f393-2e5b-49e7-9e2e-b1825f639b63}");

		public static readonly Guid ClassGuid31 = new Guid("{adfc4e62-0397-11d1-9f4e-00a0c911004f}");

		public static readonly Guid ClassGuid32 = new Guid("{adfc4e63-0397-11d1-9f4e-00a0c911004f}");

		public static readonly Guid ClassGuid33 = new Guid("{adfc4e64-0397-11d1-9f4e-00a0c911004f}");

		public static readonly Guid ClassGuid34 = new Guid("{f1536ef8-92ec-443c-9ed7-fdadf150da82}");

		public static readonly Guid ClassGuid35 = new Guid("{adfc4e65-0397-11d1-9f4e-00a0c911004f}");

		public static readonly Guid ClassGuid36 = new Guid("{adfc4e66-0397-11d1-9f4e-00a0c911004f}");

		public static readonly Guid ClassGuid37 = new Guid("{93694fa0-0397-11d1-9f4e-00a0c911004f}");

		public static readonly Guid ClassGuid38 = new Guid("{8fe2df1d-e0da-4ebe-9d5c-415d40e487b5}");

		public static readonly Guid ClassGuid39 = new Guid("{1880202e-fc20-11d2-8bb1-00c04f8ec28c}");

		public static readonly Guid ClassGuid40 = new Guid("{1880202f-fc20-11d2-8bb1-00c04f8ec28c}");

		public static readonly Guid ClassGuid41 = new Guid("{18802030-fc20-11d2-8bb1-00c04f8ec28c}");

		public static readonly Guid ClassGuid42 = new Guid("{36ac1c0d-fe86-11d2-8bb1-00c04f8ec28c}");

		public static readonly Guid ClassGuid43 = new Guid("{18802033-fc20-11d2-8bb1-00c04f8ec28c}");

		public static readonly Guid ClassGuid44 = new Guid("{18802034-fc20-11d2-8bb1-00c04f8ec28c}");

		public static readonly Guid ClassGuid45 = new Guid("{18802035-fc20-11d2-8bb1-00c04f8ec28c}");

		public static readonly Guid ClassGuid46 = new Guid("{18802036-fc20-11d2-8bb1-00c04f8ec28c}");

		public static readonly Guid ClassGuid47 = new Guid("{18802037-fc20-11d2-8bb1-00c04f8ec28c}");

		public static readonly Guid ClassGuid48 = new Guid("{BC5955D5-aa0d-11d0-a8c5-00a0c921a4d2}");

		public static readonly Guid ClassGuid49 = new Guid("{4A9B7E50-aa16-11d0-a8c5-00a0c921a4d2}");

		public static readonly Guid ClassGuid50 = new Guid("{35222106-bb44-11d0-8c46-00c04fc2aae2}");

		public static readonly Guid ClassGuid51 = new Guid("{21af45b0-ffa5-11d0-b63f-00a0c922e851}");

		public static readonly Guid ClassGuid52 = new Guid("{99913f1f-1ee3-11d1-8a6e-00c04f682e21}");

		public static readonly Guid ClassGuid53 = new Guid("{9A341D95-5A64-11d3-BFF9-00C04F990235}");

		public static readonly Guid ClassGuid54 = new Guid("{9A341D96-5A64-11d3-BFF9-00C04F990235}");

		public static readonly Guid ClassGuid55 = new Guid("{9A341D97-5A64-11d3-BFF9-00C04F990235}");

		public static readonly Guid EmptyGuid = Guid.Empty;

		public static readonly Guid ClassGuid57 = new Guid("{7651A700-06E5-11D1-8EBD-00A0C90F26EA}");

		public static readonly Guid ClassGuid58 = new Guid("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");

		public static readonly Guid ClassGuid59 = new Guid("{7651A702-06E5-11D1-8EBD-00A0C90F26EA}");

		public static readonly Guid ClassGuid60 = new Guid("{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");

		public static readonly Guid ClassGuid61 = new Guid("{7651A704-06E5-11D1-8EBD-00A0C90F26EA}");

		public static readonly Guid ClassGuid62 = new Guid("{5EFC7975-14BC-11CF-9B2B-00AA00573819}");

		public static readonly Guid ClassGuid63 = new Guid("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}");

		public static readonly Guid ClassGuid64 = new Guid("{60481700-078b-11d1-aaf8-00a0c9055a90}");

		/// <summary>
		/// Matches a whole string of one or more ASCII letters, digits or hyphens. "ab-12" matches,
		/// while "ab_12" and the empty string do not. It is compiled once, when the type
		/// initializes.
		/// </summary>
		private static readonly global::System.Text.RegularExpressions.Regex AlphaNumericDashPattern = new global::System.Text.RegularExpressions.Regex("^[A-Za-z0-9-]+$", global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.Singleline);

		/// <summary>
		/// Entry points of the product's native service library, marshaled as UTF-16. For a
		/// StringBuilder argument, the native side writes into the builder's buffer, so the
		/// builder's capacity sets how much room it has.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "cd", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool ServicesCd(string text, global::System.Text.StringBuilder result);

		[global::System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "cf", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool ServicesCf(string text, int value, global::System.Text.StringBuilder result);

		[global::System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "iuc", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern int ServicesIuc(string text);

		[global::System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "mk", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool ServicesMk(string text, ref int first, ref int second, ref int third);

		/// <summary>
		/// Same entry name as the declaration above but bound to the v2 library. The runtime loads
		/// each library only when one of its entries is first called.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.v2.dll", EntryPoint = "mk", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool ServicesV2Mk(string text, ref int first, ref int second, ref int third);

		/// <summary>
		/// For a string return value, the marshaler builds a managed string from the native pointer
		/// it receives.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "gle", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern string ServicesGle();

		[global::System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "lrk", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool ServicesLrk(string first, string second);

		/// <summary>
		/// These SQS declarations repeat the service set above against a second library. Here iu
		/// takes an extra int argument that iuc does not.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "cd", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool SqsCd(string text, global::System.Text.StringBuilder result);

		[global::System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "cf", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool SqsCf(string text, int value, global::System.Text.StringBuilder result);

		[global::System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "iu", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern int SqsIu(string text, int value);

		[global::System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "mk", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool SqsMk(string text, ref int first, ref int second, ref int third);

		[global::System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "gle", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern string SqsGle();

		[global::System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "lrk", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern bool SqsLrk(string first, string second);

		/// <summary>
		/// SetLastError lets a caller read Marshal.GetLastWin32Error right after a failing call,
		/// before other interop calls overwrite that value.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GetFileAttributes", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern int GetFileAttributes(string fileName);

		[global::System.Runtime.InteropServices.DllImport("User32", EntryPoint = "DestroyIcon")]
		public static extern bool DestroyIcon(nint hIcon);

		/// <summary>
		/// ExactSpelling is not set and CharSet is Auto, so the runtime looks for the W or A export
		/// that matches this entry name.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("User32", EntryPoint = "GetWindowLong", CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		public static extern nint GetWindowLong(nint hWnd, int index);

		[global::System.Runtime.InteropServices.DllImport("User32", EntryPoint = "PostMessage", CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool PostMessage(nint hWnd, int msg, nint wParam, nint lParam);

		[global::System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SendMessage", CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		public static extern nint SendMessage(nint hWnd, int msg, nint wParam, nint lParam);

		[global::System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SetParent", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		public static extern nint SetParent(nint hWndChild, nint hWndNewParent);

		/// <summary>
		/// Bound exactly to the ANSI export, with plain 32-bit int handle and parameters, unlike
		/// SendMessage above, which takes native-size values.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SendMessageA", ExactSpelling = true, CharSet = global::System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int SendMessageA(int hWnd, int msg, int wParam, int lParam);

		[global::System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SetWindowLong", CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		public static extern nint SetWindowLong(nint hWnd, int index, nint newValue);

		[global::System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SetWindowPos", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		public static extern bool SetWindowPos(nint hWnd, nint hWndInsertAfter, int x, int y, int width, int height, int flags);

		[global::System.Runtime.InteropServices.DllImport("User32", EntryPoint = "ShowWindow", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		public static extern bool ShowWindow(nint hWnd, int command);

		/// <summary>
		/// These calls work on HGLOBAL blocks: GlobalAlloc returns the handle, GlobalLock gives a
		/// pointer that stays valid until GlobalUnlock, and GlobalFree releases the block.
		/// HandleRef keeps the owning managed object alive for the length of each call.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalAlloc", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		public static extern nint GlobalAlloc(int flags, int bytes);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalReAlloc", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		public static extern nint GlobalReAlloc(global::System.Runtime.InteropServices.HandleRef handle, int bytes, int flags);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalLock", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		public static extern nint GlobalLock(global::System.Runtime.InteropServices.HandleRef handle);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalUnlock", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		public static extern bool GlobalUnlock(global::System.Runtime.InteropServices.HandleRef handle);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalFree", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		public static extern nint GlobalFree(global::System.Runtime.InteropServices.HandleRef handle);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalSize", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		public static extern int GlobalSize(global::System.Runtime.InteropServices.HandleRef handle);

		/// <summary>
		/// These overloads bind the same kernel32 copy routine to different managed argument types.
		/// The length is always in bytes, so ten UTF-16 characters need a length of 20.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true)]
		public static extern void RtlMoveMemory(nint destination, string source, int length);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true)]
		public static extern void RtlMoveMemoryChars(nint destination, char[] source, int length);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true)]
		public static extern void RtlMoveMemoryFromBuilder(global::System.Text.StringBuilder destination, global::System.Runtime.InteropServices.HandleRef source, int length);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true)]
		public static extern void RtlMoveMemoryToHandle(char[] destination, global::System.Runtime.InteropServices.HandleRef source, int length);

		/// <summary>
		/// No CharSet is given here, but byte arrays are copied as raw bytes, so no text conversion
		/// applies.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true)]
		public static extern void RtlMoveMemoryBytes(nint destination, byte[] source, int length);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true)]
		public static extern void RtlMoveMemoryBytesFrom(byte[] destination, global::System.Runtime.InteropServices.HandleRef source, int length);

		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true)]
		public static extern void RtlMoveMemoryHandle(nint destination, global::System.Runtime.InteropServices.HandleRef source, int length);

		/// <summary>
		/// Unlike RtlMoveMemory above, this overload has no CharSet, so the string goes through the
		/// default ANSI conversion before the bytes are copied.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true)]
		public static extern void RtlMoveMemoryString(nint destination, string source, int length);

		/// <summary>
		/// The PathCompactPathEx function truncates a string to fit within a specified number of display characters by replacing a portion of the string with ellipses (\"...\").
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("shlwapi.dll", EntryPoint = "PathCompactPathEx", CharSet = global::System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		private static extern bool PathCompactPathEx(global::System.Text.StringBuilder result, string path, int maxChars, int flags);

		/// <summary>
		/// With multiByteLength set to 0, the function returns the number of bytes the conversion
		/// would need and converts nothing, so a caller can size the buffer and then call again. In
		/// and Out make the converted bytes come back into the managed array.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "WideCharToMultiByte", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true)]
		public static extern int WideCharToMultiByte(
			int codePage, int flags, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string wideText, 
			int wideLength, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Out] byte[] multiByteBuffer, 
			int multiByteLength, nint defaultChar, 
			nint usedDefaultChar);

		[global::System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "HideCaret", CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool HideCaret(nint hWnd);

		/// <summary>
		/// Passing zero releases the lock. Only one window can hold the update lock at a time.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "LockWindowUpdate")]
		public static extern bool LockWindowUpdate(nint hWnd);

		/// <summary>
		/// If bufferLength is too small, the return value is the size needed, not the number of
		/// characters written.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		private static extern int GetShortPathName(string longPath, global::System.Text.StringBuilder shortPath, int bufferLength);

		/// <summary>
		/// The session handle is written through the ref argument, and MAPISendMail takes that
		/// handle as its first argument.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MAPI32.DLL", EntryPoint = "MAPILogon", CharSet = global::System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern int MAPILogon(nint uiParam, string profileName, string password, int flags, int reserved, ref nint session);

		/// <summary>
		/// MapiMessage is a class, so it is marshaled as a pointer to its sequential field block,
		/// which is the form this entry expects.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MAPI32.DLL", EntryPoint = "MAPISendMail")]
		public static extern int MAPISendMail(nint session, nint uiParam, global::Analysis.NativeMethods.MapiMessage message, int flags, int reserved);

		/// <summary>
		/// The runtime fills X and Y of the caller's Point2 in place through the ref argument.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("User32", EntryPoint = "GetCursorPos", SetLastError = true)]
		public static extern bool GetCursorPos(ref global::Analysis.NativeMethods.Point2 point);

		public NativeMethods()
		{

		}

		/// <summary>
		/// Zero counts as success here, as it does for HRESULTs, so both zero and positive codes
		/// return true.
		/// </summary>
		public static bool IsNonNegative(int value)
		{
			return value >= 0;
		}

		public static bool IsNegative(int value)
		{
			return value < 0;
		}

		/// <summary>
		/// Returns hresult unchanged when it is non-negative or appears in allowed. Otherwise
		/// Marshal.ThrowExceptionForHR raises the exception that matches the code. With no extra
		/// arguments, allowed is empty and every failure throws. For example,
		/// ThrowIfFailed(-2147467259) throws, while ThrowIfFailed(-2147467259, -2147467259) returns
		/// -2147467259.
		/// </summary>
		public static int ThrowIfFailed(int hresult, params int[] allowed)
		{
			if (IsNegative(hresult))
			{
				if ((allowed == null) || (System.Array.IndexOf(allowed, hresult) < 0))
				{
					global::System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hresult);
				}
			}
			// Positive success codes also come back as given, so callers can still tell them apart
			// from zero.
			return hresult;
		}

		/// <summary>
		/// Shifts the upper 16 bits down, masks them and casts through short, so the result is
		/// sign-extended. 0x80010002 gives -32767 and 0x00030004 gives 3.
		/// </summary>
		public static int HighWord(int value)
		{
			return (short)((value >> Value16) & 0xFFFF);
		}

		/// <summary>
		/// Keeps the low 16 bits and sign-extends them through short. 0x0000FFFF gives -1 and
		/// 0x00030004 gives 4.
		/// </summary>
		public static int LowWord(int value)
		{
			return (short)(value & 0xFFFF);
		}

		/// <summary>
		/// Writes text in place into the OLECMDTEXT block that the native caller owns. It copies at
		/// most cwBuf - 1 UTF-16 characters into the inline rgwz array, writes a zero character
		/// after them and sets cwActual to the copied count plus one. With cwBuf 5 and text
		/// "Refresh", it copies "Refr", puts the zero 8 bytes past rgwz and sets cwActual to 5.
		/// </summary>
		public static void SetCommandText(nint commandText, string text)
		{
			// This managed copy is used only to read cwBuf. Every write below goes straight to
			// native memory at a field offset, not through the copy.
			global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT _OLECMDTEXT = (global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT)global::System.Runtime.InteropServices.Marshal.PtrToStructure(commandText, typeof(global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT));
			char[] chars = text.ToCharArray();

			// The offsets come from the marshaled layout, so the writes land on the same fields
			// the native caller reads.
			int rgwzOffset = (int) global::System.Runtime.InteropServices.Marshal.OffsetOf(typeof(global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT), "rgwz");
			int actualOffset = (int) global::System.Runtime.InteropServices.Marshal.OffsetOf(typeof(global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT), "cwActual");

			// One slot is kept back for the terminator written next. Empty text copies nothing and
			// still sets cwActual to 1.
			int max = System.Math.Min((int)_OLECMDTEXT.cwBuf - 1, chars.Length);

			System.Runtime.InteropServices.Marshal.Copy(chars, 0, new global::System.IntPtr((long)commandText + rgwzOffset), max);
			// max * 2 turns the character count into bytes, because each rgwz element is a
			// two-byte UTF-16 unit.
			System.Runtime.InteropServices.Marshal.WriteInt16(new global::System.IntPtr((long)commandText + rgwzOffset + (max*2)), 0);
			// cwActual includes the terminator, and ReadCommandText depends on that when it
			// subtracts one.
			System.Runtime.InteropServices.Marshal.WriteInt32(new global::System.IntPtr((long)commandText + actualOffset), max + 1);
		}

		/// <summary>
		/// Returns whatever text PathCompactPathEx left in a 260-character buffer. maxChars counts
		/// the terminating null, so maxChars 10 leaves at most nine visible characters, some of
		/// them the ellipsis.
		/// </summary>
		public static string CompactPath(string path, int maxChars)
		{
			global::System.Text.StringBuilder ioFilePath = new global::System.Text.StringBuilder(260);
			bool compacted = PathCompactPathEx(ioFilePath, path, maxChars, 0);
			return ioFilePath.ToString();
		}

		/// <summary>
		/// Fills a 255-character buffer through GetShortPathName and returns the builder's contents
		/// as they stand after the call.
		/// </summary>
		public static string GetShortPath(string longPath)
		{
			global::System.Text.StringBuilder shortPath = new global::System.Text.StringBuilder(255);
			int length = GetShortPathName(longPath, shortPath, shortPath.Capacity);
			return shortPath.ToString();
		}

		/// <summary>
		/// Passes text to the Invoke of LastMessageHolder.Current and returns its string unchanged.
		/// The Query methods below follow the same pattern, each with its own holder instance.
		/// </summary>
		public static string GetNativeLastMessage(string text)
		{
			return LastMessageHolder.Current.Invoke(text);
		}

		public static bool QueryNativeValue(string text, global::System.Text.StringBuilder result)
		{
			return InstanceHolder0224.PrimaryInstance.Invoke(text, result);
		}

		public static bool QueryNativeValueAlt(string text, global::System.Text.StringBuilder result)
		{
			return CurrentHolder100.Current.Invoke(text, result);
		}

		/// <summary>
		/// The three ref arguments let the holder's Invoke write values back into the caller's
		/// variables, as ServicesMk declares them.
		/// </summary>
		public static bool QueryNativeVersion(string text, ref int first, ref int second, ref int third)
		{
			return BeaconHolder.Default.Invoke(text, ref first, ref second, ref third);
		}

		/// <summary>
		/// Same shape as QueryNativeVersion, but it goes through a different holder instance,
		/// matching the separate v2 library declaration.
		/// </summary>
		public static bool QueryNativeVersionV2(string text, ref int first, ref int second, ref int third)
		{
			return InstanceHolder1092.Default.Invoke(text, ref first, ref second, ref third);
		}

		public static int QueryNativeCount(string text, int value)
		{
			return SingletonHolder0762.Singleton.Invoke(text, value);
		}

		public static string GenerateUniqueName()
		{
			global::System.Text.StringBuilder name = new global::System.Text.StringBuilder("C");
			global::System.Text.StringBuilder appended = name.Append("EE");
			string version = global::System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			version = version.Replace(".", string.Empty);
			global::System.Text.StringBuilder result = name.Append(version.Substring(0, 1));
			return name.ToString();
		}

		public static bool CheckNativePair(string first, string second)
		{
			return InstanceHolder1203.Default.Invoke(first, second);
		}

		/// <summary>
		/// Returns whatever string the Invoke of InstanceHolder1294.PrimaryInstance produces for
		/// text.
		/// </summary>
		internal static string ConvertToNativeText(string text)
		{
			return InstanceHolder1294.PrimaryInstance.Invoke(text);
		}

		/// <summary>
		/// Static helpers that read and write the text part of a native OLECMDTEXT block by field
		/// offset. The empty constructor exists only because the class is not static.
		/// </summary>
		public sealed class OleCommandText
		{
			public OleCommandText()
			{

			}

			/// <summary>
			/// Reads cwActual from a marshaled copy of the header and copies cwActual - 1
			/// characters from rgwz, which leaves off the terminator that WriteCommandText counts.
			/// A cwActual of 0 returns an empty string; a cwActual of 5 returns four characters.
			/// </summary>
			public static string ReadCommandText(nint commandText)
			{
				global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT _OLECMDTEXT = (global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT)global::System.Runtime.InteropServices.Marshal.PtrToStructure(commandText, typeof(global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT));
				int rgwzOffset = (int)global::System.Runtime.InteropServices.Marshal.OffsetOf(typeof(global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT), "rgwz");
				if (_OLECMDTEXT.cwActual == 0) { return ""; }
				char[] chars = new char[_OLECMDTEXT.cwActual - 1];
				global::System.Runtime.InteropServices.Marshal.Copy(new global::System.IntPtr((long)commandText + rgwzOffset), chars, 0, chars.Length);
				global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder(chars.Length);
				global::System.Text.StringBuilder sb2 = sb.Append(chars);
				return sb.ToString();
			}

			/// <summary>
			/// Performs the same bounded write as SetCommandText, so ReadCommandText reads back the
			/// input cut to cwBuf - 1 characters.
			/// </summary>
			public static void WriteCommandText(nint commandText, string text)
			{
				global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT _OLECMDTEXT = (global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT)global::System.Runtime.InteropServices.Marshal.PtrToStructure(commandText, typeof(global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT));
				char[] chars = text.ToCharArray();

				int rgwzOffset = (int) global::System.Runtime.InteropServices.Marshal.OffsetOf(typeof(global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT), "rgwz");
				int actualOffset = (int) global::System.Runtime.InteropServices.Marshal.OffsetOf(typeof(global::Microsoft.VisualStudio.OLE.Interop.OLECMDTEXT), "cwActual");

				int max = System.Math.Min((int)_OLECMDTEXT.cwBuf - 1, chars.Length);

				System.Runtime.InteropServices.Marshal.Copy(chars, 0, new global::System.IntPtr((long)commandText + rgwzOffset), max);
				System.Runtime.InteropServices.Marshal.WriteInt16(new global::System.IntPtr((long)commandText + rgwzOffset + (max*2)), 0);
				System.Runtime.InteropServices.Marshal.WriteInt32(new global::System.IntPtr((long)commandText + actualOffset), max + 1);
			}
		}

		/// <summary>
		/// Presents a COM IStream as a .NET Stream by forwarding reads, writes, seeks and size
		/// changes. CanRead, CanWrite and CanSeek always report true without asking the underlying
		/// stream. After Close the field is null; Flush and Close check for that, but the other
		/// members call through the field directly.
		/// </summary>
		public sealed class ComStreamWrapper : global::System.IO.Stream, global::System.IDisposable
		{
			private global::Microsoft.VisualStudio.OLE.Interop.IStream comStream;

			public ComStreamWrapper(global::Microsoft.VisualStudio.OLE.Interop.IStream stream)
			{
				comStream = stream;
			}

			/// <summary>
			/// The getter seeks zero bytes from the current position to learn where it is. The
			/// setter seeks from the start, so the assigned value is an absolute offset.
			/// </summary>
			public override long Position
			{
				get
				{
					return Seek(0, System.IO.SeekOrigin.Current);
				}
				set
				{
					long newPosition = Seek(value, System.IO.SeekOrigin.Begin);
				}
			}

			public override bool CanWrite
			{
				get
				{
					return true;
				}
			}

			public override bool CanSeek
			{
				get
				{
					return true;
				}
			}

			public override bool CanRead
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Saves the position, seeks to the end to get the size, then restores the position, so
			/// the stream pointer moves twice but ends where it began.
			/// </summary>
			public override long Length
			{
				get
				{
					long current = Position;
					long end = Seek(0, System.IO.SeekOrigin.End);
					Position = current;
					return end;
				}
			}

			/// <summary>
			/// Raises NotSupportedException with a COMException carrying ValueMinus2147467263 as
			/// its inner exception.
			/// </summary>
			private void ThrowNotSupported(string message)
			{
				System.NotSupportedException ExceptionToThrow = new System.NotSupportedException(message, new global::System.Runtime.InteropServices.COMException("", ValueMinus2147467263));
				throw ExceptionToThrow;
			}

			/// <summary>
			/// Commits with flag 0 and discards any exception, so a stream that rejects Commit
			/// still lets Flush and Close complete.
			/// </summary>
			public override void Flush()
			{
				if (comStream != null)
				{
					try
					{
						comStream.Commit(0);
					}
					catch (System.Exception)
					{
					}
				}
			}

			/// <summary>
			/// Reads up to count bytes. When index is nonzero, it reads into a temporary array of
			/// buffer.Length - index bytes and then copies bytesRead bytes into buffer starting at
			/// index. With a 10-byte buffer, index 4 and count 6, the data lands at positions 4 to
			/// 9. The return value is the count the IStream reported.
			/// </summary>
			public override int Read(byte[] buffer, int index, int count)
			{
				uint bytesRead = 0;

				byte[] readBuffer = buffer;

				if (index != 0)
				{
					readBuffer = new byte[buffer.Length - index];
					System.Array.Copy(buffer, readBuffer, 0);
				}

				comStream.Read(readBuffer, (uint)count, out bytesRead);

				if (index != 0)
				{
					System.Array.Copy(readBuffer, 0, buffer, index, (int)bytesRead);
				}

				return (int)bytesRead;
			}

			/// <summary>
			/// value is cast to ulong, so a negative length wraps to a very large unsigned size
			/// before it reaches SetSize.
			/// </summary>
			public override void SetLength(long value)
			{
				global::Microsoft.VisualStudio.OLE.Interop.ULARGE_INTEGER uli;
				uli = new global::Microsoft.VisualStudio.OLE.Interop.ULARGE_INTEGER();
				uli.QuadPart = (ulong)value;
				comStream.SetSize(uli);
			}

			/// <summary>
			/// SeekOrigin's values Begin 0, Current 1 and End 2 line up with the IStream seek
			/// origins, so origin is cast straight through. The new absolute position comes back
			/// through the one-element array.
			/// </summary>
			public override long Seek(long offset, System.IO.SeekOrigin origin)
			{
				global::Microsoft.VisualStudio.OLE.Interop.LARGE_INTEGER offsetLarge;
				offsetLarge = new global::Microsoft.VisualStudio.OLE.Interop.LARGE_INTEGER();
				global::Microsoft.VisualStudio.OLE.Interop.ULARGE_INTEGER[] offsetResult = new global::Microsoft.VisualStudio.OLE.Interop.ULARGE_INTEGER[1];
				offsetResult[0] = new global::Microsoft.VisualStudio.OLE.Interop.ULARGE_INTEGER();

				offsetLarge.QuadPart = offset;
				comStream.Seek(offsetLarge, (uint)(int)origin, offsetResult);
				return (long)offsetResult[0].QuadPart;
			}

			/// <summary>
			/// Writes count bytes starting at index; a count of zero or less writes nothing. When
			/// index is nonzero, it copies the tail of buffer into a new array, so a 10-byte buffer
			/// with index 3 gives a 7-byte array. A short write raises an exception instead of
			/// returning the partial count.
			/// </summary>
			public override void Write(byte[] buffer, int index, int count)
			{
				uint bytesWritten = 0;

				if (count > 0)
				{
					byte[] writeBuffer = buffer;

					if (index != 0)
					{
						writeBuffer = new byte[buffer.Length - index];
						System.Array.Copy(buffer, index, writeBuffer, 0, writeBuffer.Length);
					}

					comStream.Write(writeBuffer, (uint)count, out bytesWritten);

					if (bytesWritten != count)
					{
						throw (new System.Exception("Didn't write enough bytes to IStream!"));
					}
				}
			}

			/// <summary>
			/// Flushes once, drops the stream reference and suppresses finalization. A second Close
			/// finds the field null and does nothing.
			/// </summary>
			public override void Close()
			{
				if (comStream != null)
				{
					Flush();
					comStream = null;
					System.GC.SuppressFinalize(this);
				}
			}
		}

		/// <summary>
		/// Links a sink object to the source's connection point for one event interface and keeps
		/// the cookie so Disconnect can undo the link. A cookie of 0 means no live connection.
		/// </summary>
		public sealed class ConnectionPointAdvisor
		{
			private global::Microsoft.VisualStudio.OLE.Interop.IConnectionPoint connectionPoint;
			private uint cookie;

			/// <summary>
			/// Uses throwOnFailure true, so a failed connection surfaces as an exception from the
			/// constructor.
			/// </summary>
			public ConnectionPointAdvisor(object source, object sink, System.Type eventInterface) : this(source, sink, eventInterface, true)
			{

			}

			/// <summary>
			/// Each failure has its own exception type. A source without IConnectionPointContainer,
			/// or a sink that is null or not an instance of eventInterface, gives
			/// InvalidCastException. A missing connection point gives ArgumentException, and a
			/// failing Advise gives a plain Exception. With throwOnFailure false the object is
			/// still built, and Disconnect then does nothing because the connection point or cookie
			/// was never set.
			/// </summary>
			public ConnectionPointAdvisor(object source, object sink, System.Type eventInterface, bool throwOnFailure)
			{
				System.Exception failureReason = null;

				if (source is global::Microsoft.VisualStudio.OLE.Interop.IConnectionPointContainer)
				{
					global::Microsoft.VisualStudio.OLE.Interop.IConnectionPointContainer container = (global::Microsoft.VisualStudio.OLE.Interop.IConnectionPointContainer)source;

					try 
					{
						// Find the requested outgoing interface
						System.Guid g = eventInterface.GUID;
						// Any exception from FindConnectionPoint is discarded and handled the same
						// as a null connection point.
						container.FindConnectionPoint(ref g, out connectionPoint);
					}
					catch (System.Exception) 
					{
						connectionPoint = null;
					}
					
					if (connectionPoint == null)
					{
						failureReason = new System.ArgumentException();
					}
					else if (sink == null || ! eventInterface.IsInstanceOfType(sink))
					{
						// Check whether the target really implements the given source interface
						failureReason = new System.InvalidCastException();
					}
					else
					{
						// Establish the connection
						try 
						{
							// On success, Advise writes the connection cookie straight into the
							// field that Disconnect later passes to Unadvise.
							connectionPoint.Advise(sink, out cookie);
						}
						catch 
						{
							cookie = 0;
							connectionPoint = null;
							failureReason = new System.Exception();
						}
					}
				}
				else
				{
					failureReason = new System.InvalidCastException();
				}

				if (throwOnFailure)
				{
					// Success needs both a connection point and a nonzero cookie. If Advise
					// succeeded but returned 0, no failureReason was set, so the fallback
					// ArgumentException is thrown.
					if (connectionPoint == null || cookie == 0)
					{
						if (failureReason == null)
							throw new System.ArgumentException();
						else
							throw failureReason;
					}
				}
			}

			public void Disconnect()
			{
				Disconnect(false);
			}

			/// <summary>
			/// Unadvises only while a cookie is held, then clears both fields. With release true,
			/// the connection point is first passed to MemoryUtil.ReleaseComObject. Repeated calls
			/// find a null connection point and return without acting.
			/// </summary>
			public void Disconnect(bool release)
			{
				if (connectionPoint != null)
				{
					if (cookie != 0)
					{
						connectionPoint.Unadvise(cookie);
						cookie = 0;
						if (release)
						{
							TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<global::Microsoft.VisualStudio.OLE.Interop.IConnectionPoint>(ref connectionPoint);
						}
						connectionPoint = null;
					}
				}
			}
		}

		/// <summary>
		/// The sequential field order follows the message block MAPISendMail reads, and the strings
		/// use the default ANSI marshaling. Zero counts and zero pointers stand for no originator,
		/// no recipients and no attached files.
		/// </summary>
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential)]
		internal sealed class MapiMessage
		{
			public int Reserved = 0;

			public string Subject;

			public string NoteText;

			public string MessageType;

			public string DateReceived;

			public string ConversationId;

			public int Flags = 0;

			public nint Originator = global::System.IntPtr.Zero;

			public int RecipientCount = 0;

			public nint Recipients = global::System.IntPtr.Zero;

			public int FileCount = 0;

			public nint Files = global::System.IntPtr.Zero;
		}

		/// <summary>
		/// PreserveSig makes each method return its int exactly as the native side produces it,
		/// with no conversion of failure codes into exceptions.
		/// </summary>
		[global::System.Runtime.InteropServices.ComImport]
		[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
		[global::System.Runtime.InteropServices.Guid("EA1A87AD-7BC5-4349-B3BE-CADC301F17A3")]
		internal interface IStatusProvider
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
			int GetStatus();

			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
			int GetStatusCode();
		}

		/// <summary>
		/// A struct with X before Y, which matches the two-int point layout that GetCursorPos fills
		/// in.
		/// </summary>
		public struct Point2
		{
			public int X;

			public int Y;
		}

		/// <summary>
		/// AddFile and RemoveFile keep PreserveSig, so callers see raw result codes. GetFiles and
		/// ContainsFile use default COM interop, which throws on a failing HRESULT and returns the
		/// out value as the result.
		/// </summary>
		[global::System.Runtime.InteropServices.ComImport]
		[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
		[global::System.Runtime.InteropServices.Guid("9BDA66AE-CA28-4E22-AA27-8A7218A0E3FA")]
		internal interface ITextFileList
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
			int AddFile(string fileName);

			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
			int RemoveFile(string fileName);

			global::Microsoft.VisualStudio.TextManager.Interop.IVsEnumBSTR GetFiles();
			
			bool ContainsFile(string fileName);
		}

		/// <summary>
		/// The members are not in numeric order. Any int still casts to this type, named or not.
		/// </summary>
		internal enum CommandCode : int
		{
			Code110 = 110,

			Code111 = 111,

			Code27 = 27,

			Code216 = 216,

			Code217 = 217,

			Code218 = 218,

			Code219 = 219,

			Code221 = 221,

			Code222 = 222,

			Code223 = 223,

			Code224 = 224,

			Code225 = 225,

			Code226 = 226,

			Code227 = 227,

			Code228 = 228,

			Code229 = 229,

			Code959 = 959,

			Code15 = 15,

			Code16 = 16,

			Code17 = 17,

			Code26 = 26,

			Code29 = 29,

			Code31 = 31,

			Code43 = 43,

			Code97 = 97,

			Code230 = 230,

			Code231 = 231
		}

		/// <summary>
		/// Has no zero member, so default(StepKind) is 0 and matches no name. It is the argument
		/// type of IStateHolder.SetFlags.
		/// </summary>
		internal enum StepKind : int
		{
			StepOne = 1,

			StepTwo = 2,

			StepThree = 3
		}

		internal enum PhaseKind : int
		{
			PhaseZero = 0,

			PhaseOne = 1,

			PhaseTwo = 2,

			PhaseThree = 3,

			PhaseFour = 4,

			PhaseFive = 5,

			PhaseSix = 6,

			PhaseSeven = 7
		}

		/// <summary>
		/// Runs from 1 to 139 with 95 left out, so casting 95 gives an unnamed value that
		/// Enum.IsDefined rejects.
		/// </summary>
		internal enum OptionKind : int
		{
			Option1 = 1,

			Option2 = 2,

			Option3 = 3,

			Option4 = 4,

			Option5 = 5,

			Option6 = 6,

			Option7 = 7,

			Option8 = 8,

			Option9 = 9,

			Option10 = 10,

			Option11 = 11,

			Option12 = 12,

			Option13 = 13,

			Option14 = 14,

			Option15 = 15,

			Option16 = 16,

			Option17 = 17,

			Option18 = 18,

			Option19 = 19,

			Option20 = 20,

			Option21 = 21,

			Option22 = 22,

			Option23 = 23,

			Option24 = 24,

			Option25 = 25,

			Option26 = 26,

			Option27 = 27,

			Option28 = 28,

			Option29 = 29,

			Option30 = 30,

			Option31 = 31,

			Option32 = 32,

			Option33 = 33,

			Option34 = 34,

			Option35 = 35,

			Option36 = 36,

			Option37 = 37,

			Option38 = 38,

			Option39 = 39,

			Option40 = 40,

			Option41 = 41,

			Option42 = 42,

			Option43 = 43,

			Option44 = 44,

			Option45 = 45,

			Option46 = 46,

			Option47 = 47,

			Option48 = 48,

			Option49 = 49,

			Option50 = 50,

			Option51 = 51,

			Option52 = 52,

			Option53 = 53,

			Option54 = 54,

			Option55 = 55,

			Option56 = 56,

			Option57 = 57,

			Option58 = 58,

			Option59 = 59,

			Option60 = 60,

			Option61 = 61,

			Option62 = 62,

			Option63 = 63,

			Option64 = 64,

			Option65 = 65,

			Option66 = 66,

			Option67 = 67,

			Option68 = 68,

			Option69 = 69,

			Option70 = 70,

			Option71 = 71,

			Option72 = 72,

			Option73 = 73,

			Option74 = 74,

			Option75 = 75,

			Option76 = 76,

			Option77 = 77,

			Option78 = 78,

			Option79 = 79,

			Option80 = 80,

			Option81 = 81,

			Option82 = 82,

			Option83 = 83,

			Option84 = 84,

			Option85 = 85,

			Option86 = 86,

			Option87 = 87,

			Option88 = 88,

			Option89 = 89,

			Option90 = 90,

			Option91 = 91,

			Option92 = 92,

			Option93 = 93,

			Option94 = 94,

			Option96 = 96,

			Option97 = 97,

			Option98 = 98,

			Option99 = 99,

			Option100 = 100,

			Option101 = 101,

			Option102 = 102,

			Option103 = 103,

			Option104 = 104,

			Option105 = 105,

			Option106 = 106,

			Option107 = 107,

			Option108 = 108,

			Option109 = 109,

			Option110 = 110,

			Option111 = 111,

			Option112 = 112,

			Option113 = 113,

			Option114 = 114,

			Option115 = 115,

			Option116 = 116,

			Option117 = 117,

			Option118 = 118,

			Option119 = 119,

			Option120 = 120,

			Option121 = 121,

			Option122 = 122,

			Option123 = 123,

			Option124 = 124,

			Option125 = 125,

			Option126 = 126,

			Option127 = 127,

			Option128 = 128,

			Option129 = 129,

			Option130 = 130,

			Option131 = 131,

			Option132 = 132,

			Option133 = 133,

			Option134 = 134,

			Option135 = 135,

			Option136 = 136,

			Option137 = 137,

			Option138 = 138,

			Option139 = 139
		}

		/// <summary>
		/// None of these methods use PreserveSig, so a failing HRESULT from any of them becomes an
		/// exception, and int results come from the native out value.
		/// </summary>
		[global::System.Runtime.InteropServices.ComImport]
		[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
		[global::System.Runtime.InteropServices.Guid("A55CCBCC-7031-432d-B30A-A68DE7BDAD75")]
		internal interface IStateHolder
		{
			void SetFlags(global::Analysis.NativeMethods.StepKind step);

			void SetMode(int mode);

			int GetState();

			int GetValue(int index);

			int GetCount();
		}

		/// <summary>
		/// No member is zero, so an unset LevelKind field holds 0, which matches no name.
		/// </summary>
		internal enum LevelKind : int
		{
			Level1 = 1,

			Level2 = 2,

			Level3 = 3,

			Level4 = 4,

			Level5 = 5,

			Level6 = 6
		}

		/// <summary>
		/// Handle is native-size, so the struct takes 12 bytes in a 32-bit process and 16 bytes in
		/// a 64-bit one.
		/// </summary>
		internal struct PositionInfo
		{
			public nint Handle;

			public int Column;

			public int Row;
		}

		/// <summary>
		/// Values 1 to 11 are contiguous, and the last member jumps to 32000.
		/// </summary>
		internal enum ModeKind : int
		{
			Mode1 = 1,

			Mode2 = 2,

			Mode3 = 3,

			Mode4 = 4,

			Mode5 = 5,

			Mode6 = 6,

			Mode7 = 7,

			Mode8 = 8,

			Mode9 = 9,

			Mode10 = 10,

			Mode11 = 11,

			Mode32000 = 32000
		}

		/// <summary>
		/// Fields follow the LOGFONT layout: five ints, eight bytes, then an inline face name of 32
		/// characters. With CharSet.Auto that name buffer is UTF-16, 64 bytes, which makes 92 bytes
		/// in all.
		/// </summary>
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
		internal struct FontDescriptor
		{
			public int Height;

			public int Width;

			public int Escapement;

			public int Orientation;

			public int Weight;

			public byte Italic;

			public byte Underline;

			public byte StrikeOut;

			public byte CharSet;

			public byte OutPrecision;

			public byte ClipPrecision;

			public byte Quality;

			public byte PitchAndFamily;

			/// <summary>
			/// A longer FaceName is cut to 31 characters when marshaled, because the last of the 32
			/// slots holds the terminator.
			/// </summary>
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
			public string FaceName;
		}
	}
}
