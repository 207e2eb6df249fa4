/*
 * Collects native interop in one static class: declarations for two service libraries that share
 * entry point names, plus Win32 window, global-memory, path, text-conversion and MAPI calls, and
 * thin managed wrappers over them. Three wrappers call the first service library and, when its
 * result meets a failure condition, retry against the SQS library, so callers see a single result
 * from either source. Thresholds, buffer sizes, shift counts, loop steps and strings come from
 * ConstantPool and StringPool at run time, not from the literal constants at the top. The license
 * check passes only a HashToken digest of the value into native code. Static GUID and regex fields
 * are built when the type initializes, so a pooled value that fails to parse makes every member of
 * the class unusable.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
namespace App.Analysis
{
  /// <summary>
  /// Every member is static, so ModuleHandle, the GUID fields and PathPattern are shared by all
  /// callers in the process.
  /// </summary>
  internal sealed class NativeMethods
  {
    /// <summary>
    /// Plain literal constants for callers; several names repeat one value (Const1, Const1Second,
    /// Const1Third and others are all 1). None of the methods below reads these fields, because
    /// they take their numbers from ConstantPool, so editing a value here changes callers only,
    /// never the wrappers in this class.
    /// </summary>
    public const int Const134217728 = 134217728;
    public const int Const1 = 1;
    public const int Const1Second = 1;
    public const int Const0 = 0;
    public const int ConstNeg2147221248 = -2147221248;
    public const int ConstNeg2147221244 = -2147221244;
    public const int ConstNeg2147205119 = -2147205119;
    public const int ConstNeg2147024882 = -2147024882;
    public const int ConstNeg2147024809 = -2147024809;
    public const int ConstNeg2147467259 = -2147467259;
    public const int ConstNeg2147467262 = -2147467262;
    public const int ConstNeg2147467263 = -2147467263;
    public const int ConstNeg2147418113 = -2147418113;
    public const int ConstNeg2147467261 = -2147467261;
    public const int ConstNeg2147220992 = -2147220992;
    public const int ConstNeg2147220991 = -2147220991;
    public const int ConstNeg2147213344 = -2147213344;
    public const int ConstNeg2147213343 = -2147213343;
    public const int ConstNeg2147213342 = -2147213342;
    public const int ConstNeg2147213341 = -2147213341;
    public const int ConstNeg2147213340 = -2147213340;
    public const int ConstNeg2147213339 = -2147213339;
    public const int ConstNeg2147213334 = -2147213334;
    public const int ConstNeg2147213333 = -2147213333;
    public const int Const0Second = 0;
    public const int Const1Third = 1;
    public const int Const2 = 2;
    public const int Const0Third = 0;
    public const int ConstNeg1 = -1;
    public const int ConstNeg2 = -2;
    public const int ConstNeg3 = -3;
    public const int ConstNeg4 = -4;
    public const int ConstNeg5 = -5;
    public const int ConstNeg6 = -6;
    public const int ConstNeg7 = -7;
    /// <summary>
    /// The unsigned group covers both the top of the uint range (4294967295, then minus one and
    /// minus two) and small counts from 0 to 5; the uint type keeps the large values positive where
    /// a signed field could not.
    /// </summary>
    public const uint UintMax = 4294967295u;
    public const uint UintMaxMinus1 = 4294967294u;
    public const uint UintMaxMinus2 = 4294967293u;
    public const uint UintZero = 0u;
    public const uint UintOne = 1u;
    public const uint UintTwo = 2u;
    public const uint UintZeroSecond = 0u;
    public const uint UintOneSecond = 1u;
    public const uint UintTwoSecond = 2u;
    public const uint UintThree = 3u;
    public const uint UintFour = 4u;
    public const uint UintFive = 5u;
    public const int Const0Fourth = 0;
    public const int Const1Fourth = 1;
    public const int ConstNeg1Second = -1;
    public const int Const268435456 = 268435456;
    public const int ConstNeg8 = -8;
    public const int Const134 = 134;
    public const int Const352 = 352;
    public const int ConstNeg16 = -16;
    public const int ConstNeg20 = -20;
    public const int Const0Fifth = 0;
    public const int Const1Fifth = 1;
    public const int Const5 = 5;
    public const int Const1073741824 = 1073741824;
    public const int Const67108864 = 67108864;
    public const int Const4194304 = 4194304;
    public const int Const16777216 = 16777216;
    public const int Const65536 = 65536;
    public const int Const536870912 = 536870912;
    public const int Const131072 = 131072;
    public const int ConstMinInt = -2147483648;
    public const int Const524288 = 524288;
    public const int Const262144 = 262144;
    public const int Const268435456Second = 268435456;
    public const int Const262144Second = 262144;
    public const int Const1024 = 1024;
    public const int Const1Sixth = 1;
    public const int Const64 = 64;
    public const int Const4 = 4;
    public const int Const128 = 128;
    public const int Const32 = 32;
    public const int Const524288Second = 524288;
    public const int Const8 = 8;
    public const int Const33554432 = 33554432;
    public const int Const4150 = 4150;
    public const int Const16384 = 16384;
    public const int Const771 = 771;
    public const int Const123 = 123;
    public const int Const769 = 769;
    public const int Const768 = 768;
    public const int Const2Second = 2;
    public const int Const256 = 256;
    public const int Const78 = 78;
    public const int Const131 = 131;
    public const int Const130 = 130;
    public const int Const132 = 132;
    public const int Const161 = 161;
    public const int Const164 = 164;
    public const int Const770 = 770;
    public const int Const7 = 7;
    public const int Const21 = 21;
    public const int Const772 = 772;
    public const int Const1024Second = 1024;
    public const int Const4178 = 4178;
    public const int Const4179 = 4179;
    public const int Const4180 = 4180;
    public const int Const2304 = 2304;
    public const int Const2305 = 2305;
    public const int Const2309 = 2309;
    public const int Const2310 = 2310;
    public const int Const2311 = 2311;
    public const int Const2312 = 2312;
    public const int Const2313 = 2313;
    public const int Const2314 = 2314;
    public const int ConstNeg202 = -202;
    public const int ConstNeg201 = -201;
    public const int ConstNeg203 = -203;
    public const int ConstNeg200 = -200;
    public const int Const2Third = 2;
    public const int Const64Second = 64;
    public const int Const8192 = 8192;
    public const int Const16 = 16;
    public const int Const4Second = 4;
    public const int Const1Seventh = 1;
    public const int Const2Fourth = 2;
    public const int Const32Second = 32;
    public const int Const4378 = 4378;
    public const int Const1Eighth = 1;
    public const uint UintOneThird = 1u;
    public const uint UintTwoThird = 2u;
    public const uint UintFour2 = 4u;
    public const uint UintEight = 8u;
    private const int Const100000000 = 100000000;
    /// <summary>
    /// The Services library and the SQS library below export the same entry point names, so each
    /// pair of wrappers differs only in which DLL is loaded. With CharSet.Unicode, strings go out
    /// as UTF-16, and a StringBuilder argument must already have the capacity that the native side
    /// writes into.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "cd", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool ServicesGetInfo(string path, StringBuilder  version);
    [System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "cf", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool ServicesGetId(string path, int removable, StringBuilder  id);
    [System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "iuc", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int ServicesGetStatus(string path);
    /// <summary>
    /// The three ref ints are both input and output, so the native call can read what the caller
    /// put in them and overwrite them; the wrappers reset them before a retry for that reason.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "mk", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool ServicesReadVersion(string path, ref int height, ref int lastWriteTime, ref int width);
    /// <summary>
    /// The v2 library is declared for this one entry point only, and TryReadVersionInfoV2 is its
    /// sole caller here.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.v2.dll", EntryPoint = "mk", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool ServicesV2ReadVersion(string path, ref int height, ref int lastWriteTime, ref int width);
    [System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "gle", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern string ServicesGetLastError();
    [System.Runtime.InteropServices.DllImport("TalreLio.CodeItRight.Services.dll", EntryPoint = "lrk", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool ServicesCheckKey(string p0, string p1);
    [System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "cd", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool SqsGetInfo(string path, StringBuilder  version);
    [System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "cf", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool SqsGetId(string path, int removable, StringBuilder  id);
    /// <summary>
    /// Unlike ServicesGetStatus, this status call takes a second int, which GetServiceStatusCode
    /// forwards only on its fallback path.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "iu", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int SqsGetStatus(string ape, int sqr);
    [System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "mk", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool SqsReadVersion(string path, ref int height, ref int lastWriteTime, ref int width);
    [System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "gle", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern string SqsGetLastError();
    [System.Runtime.InteropServices.DllImport("TalreLio.SQS.Services.dll", EntryPoint = "lrk", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern bool SqsCheckKey(string p0, string p1);
    /// <summary>
    /// The Win32 declarations from here on are public for use by the rest of the program; the ones
    /// with SetLastError = true let callers read the error code through Marshal.GetLastWin32Error
    /// right after the call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GetFileAttributes", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int GetFileAttributes(string entryPath);
    [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
    public static extern IntPtr GetWindowLong(IntPtr a, int b);
    [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
    public static extern bool PostMessage(IntPtr a, int b, IntPtr c, IntPtr d);
    [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    public static extern IntPtr SendMessage(IntPtr a, int b, IntPtr c, IntPtr d);
    [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SetParent", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern IntPtr SetParent(IntPtr a, IntPtr b);
    [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SendMessageA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int SendMessageA(int a, int b, int c, int d);
    [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
    public static extern IntPtr SetWindowLong(IntPtr a, int b, IntPtr c);
    [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SetWindowPos", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern bool SetWindowPos(IntPtr a, IntPtr b, int c, int d, int e, int f, int g);
    [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "ShowWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern bool ShowWindow(IntPtr a, int b);
    /// <summary>
    /// The GlobalAlloc, GlobalLock, GlobalUnlock, GlobalSize, GlobalReAlloc and GlobalFree calls
    /// work on the same handles. HandleRef keeps the managed owner of a handle alive until the
    /// native call returns, so the owner can't be collected and finalized while the call is still
    /// using it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalAlloc", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern IntPtr GlobalAlloc(int a, int b);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalReAlloc", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern IntPtr GlobalReAlloc(System.Runtime.InteropServices.HandleRef a, int b, int c);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalLock", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern IntPtr GlobalLock(System.Runtime.InteropServices.HandleRef p0);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalUnlock", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern bool GlobalUnlock(System.Runtime.InteropServices.HandleRef a);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalFree", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern IntPtr GlobalFree(System.Runtime.InteropServices.HandleRef a);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GlobalSize", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern int GlobalSize(System.Runtime.InteropServices.HandleRef a);
    /// <summary>
    /// The RtlMoveMemory overloads copy c bytes between native memory and a managed string, char
    /// array, StringBuilder or byte array. The count is in bytes, not characters: copying 10 UTF-16
    /// chars needs c = 20, and a count past either end overruns native memory.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern void RtlMoveMemoryUnicode(IntPtr a, string b, int c);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern void RtlMoveMemoryUnicode(IntPtr a, char[] b, int c);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern void RtlMoveMemoryUnicode(StringBuilder  p0, System.Runtime.InteropServices.HandleRef p1, int p2);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern void RtlMoveMemoryUnicode(char[] a, System.Runtime.InteropServices.HandleRef b, int c);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true)]
    public static extern void RtlMoveMemory(IntPtr p0, byte[] p1, int p2);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true)]
    public static extern void RtlMoveMemory(byte[] p0, System.Runtime.InteropServices.HandleRef p1, int p2);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true)]
    public static extern void RtlMoveMemory(IntPtr a, System.Runtime.InteropServices.HandleRef b, int c);
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true)]
    public static extern void RtlMoveMemory(IntPtr a, string b, int c);
    /// <summary>
    /// PathCompactPathEx writes a shortened form of input into output that fits within maxChars
    /// characters, so the builder must hold at least that many.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("shlwapi.dll", EntryPoint = "PathCompactPathEx", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool PathCompactPathEx(StringBuilder  output, string input, int maxChars, int flags);
    /// <summary>
    /// The byte array is marked In and Out so that the bytes written by the conversion are copied
    /// back into the managed array after the call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "WideCharToMultiByte", ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern int WideCharToMultiByte(int a, int b, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string c, int d, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] byte[] e, int f, IntPtr g, IntPtr h);
    [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "HideCaret", CharSet = CharSet.Auto)]
    public static extern bool HideCaret(IntPtr a);
    [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "LockWindowUpdate")]
    public static extern bool LockWindowUpdate(IntPtr a);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Auto)]
    private static extern int GetShortPathName(string longPath, StringBuilder  shortPath, int shortPathLength);
    /// <summary>
    /// MapiLogon marshals its strings as ANSI and returns the session handle through ph by
    /// reference.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("MAPI32.DLL", EntryPoint = "MAPILogon", CharSet = CharSet.Ansi)]
    public static extern int MapiLogon(IntPtr a, string b, string c, int d, int e, ref IntPtr ph);
    /// <summary>
    /// A mutable static, set once during type initialization and writable by any caller afterwards.
    /// </summary>
    public static IntPtr ModuleHandle = SingletonHolder001.Invoke(ConstantPool.ReadInt(1960));
    /// <summary>
    /// Each GUID is parsed from a pooled string when the type initializes; a string that is not a
    /// valid GUID throws there and surfaces as a TypeInitializationException on first use of any
    /// member.
    /// </summary>
    public static readonly Guid Guid01 = new Guid(StringPool.GetString(3857));
    public static readonly Guid Guid02 = new Guid(StringPool.GetString(3934));
    public static readonly Guid Guid03 = new Guid(StringPool.GetString(4011));
    public static readonly Guid Guid04 = new Guid(StringPool.GetString(4088));
    public static readonly Guid Guid05 = new Guid(StringPool.GetString(4165));
    public static readonly Guid Guid06 = new Guid(StringPool.GetString(4242));
    public static readonly Guid Guid07 = new Guid(StringPool.GetString(4319));
    public static readonly Guid Guid08 = new Guid(StringPool.GetString(4396));
    public static readonly Guid Guid09 = new Guid(StringPool.GetString(4473));
    public static readonly Guid Guid10 = new Guid(StringPool.GetString(4550));
    public static readonly Guid Guid11 = new Guid(StringPool.GetString(4627));
    public static readonly Guid Guid12 = new Guid(StringPool.GetString(4704));
    public static readonly Guid Guid13 = new Guid(StringPool.GetString(4781));
    public static readonly Guid Guid14 = new Guid(StringPool.GetString(4858));
    public static readonly Guid Guid15 = new Guid(StringPool.GetString(4935));
    public static readonly Guid Guid16 = new Guid(StringPool.GetString(5012));
    public static readonly Guid Guid17 = new Guid(StringPool.GetString(5089));
    public static readonly Guid Guid18 = new Guid(StringPool.GetString(5166));
    public static readonly Guid Guid19 = new Guid(StringPool.GetString(5243));
    public static readonly Guid Guid20 = new Guid(StringPool.GetString(5320));
    public static readonly Guid Guid21 = new Guid(StringPool.GetString(5397));
    public static readonly Guid Guid22 = new Guid(StringPool.GetString(5474));
    public static readonly Guid Guid23 = new Guid(StringPool.GetString(5551));
    public static readonly Guid Guid24 = new Guid(StringPool.GetString(5628));
    public static readonly Guid Guid25 = new Guid(StringPool.GetString(5705));
    public static readonly Guid Guid26 = new Guid(StringPool.GetString(5782));
    public static readonly Guid Guid27 = new Guid(StringPool.GetString(5859));
    public static readonly Guid Guid28 = new Guid(StringPool.GetString(5936));
    public static readonly Guid Guid29 = new Guid(StringPool.GetString(6013));
    public static readonly Guid Guid30 = new Guid(StringPool.GetString(6090));
    public static readonly Guid Guid31 = new Guid(StringPool.GetString(6167));
    public static readonly Guid Guid32 = new Guid(StringPool.GetString(6244));
    public static readonly Guid Guid33 = new Guid(StringPool.GetString(6321));
    public static readonly Guid Guid34 = new Guid(StringPool.GetString(6398));
    public static readonly Guid Guid35 = new Guid(StringPool.GetString(6475));
    public static readonly Guid Guid36 = new Guid(StringPool.GetString(6552));
    public static readonly Guid Guid37 = new Guid(StringPool.GetString(6629));
    public static readonly Guid Guid38 = new Guid(StringPool.GetString(6706));
    public static readonly Guid Guid39 = new Guid(StringPool.GetString(6783));
    public static readonly Guid Guid40 = new Guid(StringPool.GetString(6860));
    public static readonly Guid Guid41 = new Guid(StringPool.GetString(6937));
    public static readonly Guid Guid42 = new Guid(StringPool.GetString(7014));
    public static readonly Guid Guid43 = new Guid(StringPool.GetString(7091));
    public static readonly Guid Guid44 = new Guid(StringPool.GetString(7168));
    public static readonly Guid Guid45 = new Guid(StringPool.GetString(7245));
    public static readonly Guid Guid46 = new Guid(StringPool.GetString(7322));
    public static readonly Guid Guid47 = new Guid(StringPool.GetString(7399));
    public static readonly Guid Guid48 = new Guid(StringPool.GetString(7476));
    public static readonly Guid Guid49 = new Guid(StringPool.GetString(7553));
    public static readonly Guid Guid50 = new Guid(StringPool.GetString(7630));
    public static readonly Guid Guid51 = new Guid(StringPool.GetString(7707));
    public static readonly Guid Guid52 = new Guid(StringPool.GetString(7784));
    public static readonly Guid GuidEmpty = Guid.Empty;
    public static readonly Guid Guid53 = new Guid(StringPool.GetString(7861));
    public static readonly Guid Guid54 = new Guid(StringPool.GetString(7938));
    public static readonly Guid Guid55 = new Guid(StringPool.GetString(8015));
    public static readonly Guid Guid56 = new Guid(StringPool.GetString(8092));
    public static readonly Guid Guid57 = new Guid(StringPool.GetString(8169));
    /// <summary>
    /// Guid58 reads the same pool index, 3934, as Guid02, so the two fields always hold equal
    /// values.
    /// </summary>
    public static readonly Guid Guid58 = new Guid(StringPool.GetString(3934));
    public static readonly Guid Guid59 = new Guid(StringPool.GetString(8246));
    public static readonly Guid Guid60 = new Guid(StringPool.GetString(8323));
    /// <summary>
    /// Built once and shared; both TryReadVersionInfo variants test each path against it before any
    /// native call.
    /// </summary>
    private static readonly Regex PathPattern = SingletonHolder058.Invoke(StringPool.GetString(8400), (RegexOptions) ConstantPool.ReadInt(1964));
    /// <summary>
    /// Returns true or false by comparing the result of hr against one pooled threshold with a
    /// second pooled value, each step turned into 1 or 0 before the final test against 0.
    /// </summary>
    public static bool IsFailed(int hr)
    {
      return ((hr < ConstantPool.ReadInt(1824) ? 1 : 0) == ConstantPool.ReadInt(1828) ? 1 : 0) != 0;
    }

    /// <summary>
    /// A single signed comparison with a pooled bound; LogFailureUnlessIgnored uses it to decide
    /// whether hr counts as a failure.
    /// </summary>
    public static bool IsNegative(int hr)
    {
      return hr < ConstantPool.ReadInt(1832);
    }

    /// <summary>
    /// Returns hr unchanged, so callers can wrap a call inline and still use its result. A negative
    /// hr is passed to DispatcherHolder only when ignore is null or Array.IndexOf falls below the
    /// pooled bound; IndexOf returns -1 when hr is absent. Calling with no extra arguments yields
    /// an empty array, not null.
    /// </summary>
    public static int LogFailureUnlessIgnored(int hr, params int[] ignore)
    {
      if (IsNegative(hr))
      {
        if (ignore == null || Array.IndexOf(ignore, hr) < ConstantPool.ReadInt(1836))
        {
          DispatcherHolder.Invoke(hr);
        }

      }

      return hr;
    }

    /// <summary>
    /// Shifts hr right and masks it with pooled values, then casts to short, which keeps the low 16
    /// bits and sign-extends them when widened back to int.
    /// </summary>
    public static int GetFacility(int hr)
    {
      return (short) (hr >> ConstantPool.ReadInt(1840) & ConstantPool.ReadInt(1844));
    }

    /// <summary>
    /// The short cast keeps the low 16 bits of the masked value; a result with bit 15 set, such as
    /// 0x8000, comes back as -32768 rather than 32768.
    /// </summary>
    public static int GetErrorCode(int hr)
    {
      return (short) (hr & ConstantPool.ReadInt(1848));
    }

    /// <summary>
    /// The builder's capacity comes from the pool; the shortened text is read back from the
    /// builder, so callers get whatever PathCompactPathEx left there.
    /// </summary>
    public static string CompactPath(string path, int len)
    {
      StringBuilder  path2 = SingletonHolder133.Invoke(ConstantPool.ReadInt(1852));
      bool ok = PathCompactPathEx(path2, path, len, ConstantPool.ReadInt(1856));
      return FeedHolder.Call(path2);
    }

    /// <summary>
    /// The buffer-length argument comes from a helper applied to the same builder, and the returned
    /// string is read from the builder after the call.
    /// </summary>
    public static string GetShortPath(string name)
    {
      StringBuilder  buffer = SingletonHolder133.Invoke(ConstantPool.ReadInt(1860));
      int ret = GetShortPathName(name, buffer, SingletonHolder076.Call(buffer));
      return FeedHolder.Call(buffer);
    }

    /// <summary>
    /// Encodes the string with an encoding chosen by a pooled name, hashes the bytes with the
    /// algorithm the holder supplies, and formats each hash byte with a format string obtained from
    /// UpdateChecker before appending it. A null or empty hash yields string.Empty, not an
    /// exception.
    /// </summary>
    public static string ComputeHashHex(string str)
    {
      System.Text.Encoding encoder = SingletonHolder115.Invoke(StringPool.GetString(3720));
      byte[] bytes = MailerHolder.Call(encoder, str);
      System.Security.Cryptography.HashAlgorithm provider = SingletonHolder089.Invoke();
      byte[] hash = SingletonHolder113.Call(provider, bytes);
      if (hash == null || hash.Length == 0)
      {
        return string.Empty;
      }

      StringBuilder  sb = SingletonHolder081.Invoke();
      // The start index and step are pooled values; a step other than 1 would skip hash bytes.
      for (int index = ConstantPool.ReadInt(1864), len = hash.Length; index < len; index += ConstantPool.ReadInt(1868))
      {
        SingletonHolder015.Call(sb, SingletonHolder005.Invoke(UpdateChecker.DecryptPayload(UpdateChecker.EmbeddedData.EmbeddedData071), hash[index]));
      }

      return FeedHolder.Call(sb);
    }

    /// <summary>
    /// Passes straight to the Services library with no fallback; ver must already have room for
    /// what the native side writes.
    /// </summary>
    public static bool TryGetServiceInfo(string file, StringBuilder ver)
    {
      return ServicesGetInfo(file, ver);
    }

    /// <summary>
    /// Same shape as TryGetServiceInfo, but against the SQS library.
    /// </summary>
    public static bool TryGetSqsInfo(string file, StringBuilder  ver)
    {
      return SqsGetInfo(file, ver);
    }

    /// <summary>
    /// Paths that do not match PathPattern are reported through a helper with a pooled message, and
    /// the method returns a pooled flag without touching native code. Otherwise the Services
    /// library is tried first. If it fails and height has reached a pooled threshold, all three
    /// outputs are reset to pooled values before the SQS retry, so the retry never starts from
    /// values the first call left behind.
    /// </summary>
    public static bool TryReadVersionInfo(string path, ref int height, ref int lastWriteTime, ref int width)
    {
      if (!SingletonHolder130.Call(PathPattern, path))
      {
        SingletonHolder039.Invoke(StringPool.GetString(3745));
        return ConstantPool.ReadInt(1872) != 0;
      }

      bool ok = ServicesReadVersion(path, ref height, ref lastWriteTime, ref width);
      // The fallback needs both conditions: a failed call whose height is below the threshold
      // returns false with the first library's outputs as they are.
      if (!ok && height >= ConstantPool.ReadInt(1876))
      {
        lastWriteTime = ConstantPool.ReadInt(1880);
        height = ConstantPool.ReadInt(1884);
        width = ConstantPool.ReadInt(1888);
        ok = SqsReadVersion(path, ref height, ref lastWriteTime, ref width);
      }

      return ok;
    }

    /// <summary>
    /// Mirrors TryReadVersionInfo, but its first attempt goes to the v2 library; the retry still
    /// goes to the SQS library, and the message, result flag, threshold and reset values come from
    /// separate pool entries.
    /// </summary>
    public static bool TryReadVersionInfoV2(string path, ref int height, ref int lastWriteTime, ref int width)
    {
      if (!SingletonHolder130.Call(PathPattern, path))
      {
        SingletonHolder039.Invoke(StringPool.GetString(3790));
        return ConstantPool.ReadInt(1892) != 0;
      }

      bool ok = ServicesV2ReadVersion(path, ref height, ref lastWriteTime, ref width);
      if (!ok && height >= ConstantPool.ReadInt(1896))
      {
        lastWriteTime = ConstantPool.ReadInt(1900);
        height = ConstantPool.ReadInt(1904);
        width = ConstantPool.ReadInt(1908);
        ok = SqsReadVersion(path, ref height, ref lastWriteTime, ref width);
      }

      return ok;
    }

    /// <summary>
    /// The SQS library is asked only when the Services status falls below a pooled bound, and only
    /// that call receives removable; otherwise the Services code is returned as it is.
    /// </summary>
    public static int GetServiceStatusCode(string path, int removable)
    {
      int rc = ServicesGetStatus(path);
      if (rc < ConstantPool.ReadInt(1912))
      {
        rc = SqsGetStatus(path, removable);
      }

      return rc;
    }

    /// <summary>
    /// The value is replaced by its HashToken digest before the call, so the native side compares
    /// the name against the digest, never the raw value.
    /// </summary>
    public static bool CheckLicenseKeyValue(string name, string value)
    {
      value = HashToken(value);
      bool ok = ServicesCheckKey(name, value);
      return ok;
    }

    /// <summary>
    /// Builds a 32-bit hash over the encoded bytes: each byte is added, then the hash is mixed by a
    /// left shift-add and a right shift-xor, and three more shift steps finish it. Arithmetic is on
    /// uint and wraps modulo 2^32 (0xFFFFFFFF + 1 gives 0). The result is reduced modulo a pooled
    /// divisor and formatted with a pooled format string.
    /// </summary>
    internal static string HashToken(string str)
    {
      // The starting value comes from the pool, so the same input produces the same token only
      // while that pooled value stays the same.
      uint hash = (uint) ConstantPool.ReadInt(1916);
      byte b;
      byte[] buffer = MailerHolder.Call(SingletonHolder044.Invoke(), str);
      for (int i = ConstantPool.ReadInt(1920); i < buffer.Length; i += ConstantPool.ReadInt(1932))
      {
        b = buffer[i];
        hash += b;
        hash += hash << ConstantPool.ReadInt(1924);
        hash ^= hash >> ConstantPool.ReadInt(1928);
      }

      hash += hash << ConstantPool.ReadInt(1936);
      hash ^= hash >> ConstantPool.ReadInt(1940);
      hash += hash << ConstantPool.ReadInt(1944);
      // The remainder is smaller than the pooled divisor, so the token's range is fixed by that
      // divisor; a divisor of 0 would throw DivideByZeroException here.
      int ret = (int) (hash % (uint) ConstantPool.ReadInt(1948));
      return SingletonHolder021.Invoke(ref ret, StringPool.GetString(3841));
    }

    /// <summary>
    /// Starts a builder from one pooled string and appends a second, then takes a string from
    /// LedgerHolder through a chain of holder calls. A pooled substring is handed to a helper along
    /// with string.Empty, and the text is passed through TextHolder. The part selected by a helper
    /// with two pooled integers is appended, and the full builder text is returned.
    /// </summary>
    internal static string BuildSignature()
    {
      StringBuilder  data = BuilderHolder.Invoke(StringPool.GetString(3846));
      StringBuilder  path = SingletonHolder015.Call(data, StringPool.GetString(3849));
      string str = FeedHolder.Call(SourceHolder.Call(InvoiceHolder.Call(LedgerHolder.Invoke())));
      str = TextHolder.Call(SingletonHolder083.Call(str, StringPool.GetString(3854), string.Empty));
      // If the pooled integers point past the end of str, this helper's result depends on how it
      // treats the range, so the length of the text from LedgerHolder bounds which values are
      // usable.
      SingletonHolder015.Call(data, SingletonHolder082.Call(str, ConstantPool.ReadInt(1952), ConstantPool.ReadInt(1956)));
      return FeedHolder.Call(data);
    }
  }
}
