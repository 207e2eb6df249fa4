/*
 * Checks at run time that the executing assembly has a valid strong-name signature, and reports
 * failure only by throwing. VerifyStrongName picks a path by runtime major version. Version 4 or
 * higher goes through NativeVerifier, which walks a chain of COM hosting interfaces. Earlier
 * versions call StrongNameSignatureVerificationEx from mscoree.dll directly. Both paths first
 * compare a Base64 public key token with the assembly's own token, then verify the file at the
 * assembly's Location. Each path gathers any failure into one exception whose message ends with
 * the inner exception's text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Reflection;

namespace CodeParsing
{
	internal sealed class StrongNameVerifier  
	{
		#region Extern
		/// <summary>
		/// The U1 marshalling passes each bool argument as a single byte.
		/// </summary>
		[DllImport("mscoree.dll", CharSet=CharSet.Unicode)]
		internal static extern bool StrongNameSignatureVerificationEx(string wszFilePath, [MarshalAs(UnmanagedType.U1)] bool fForceVerification, [MarshalAs(UnmanagedType.U1)] ref bool pfWasVerified);
		#endregion
		#region Verification  
		/// <summary>
		/// The same expected token string goes to whichever verifier runs, and neither path returns
		/// a value.
		/// </summary>
		internal static void VerifyStrongName()   
		{   
			string w = "/ZMJFRcEICo=";  
			if (Environment.Version.Major >= 4)   
			{   
				StrongNameVerifier.NativeVerifier.VerifyStrongNameNative(w);   
				return;   
			}   
			StrongNameVerifier.VerifyStrongNameFallback(w);   
		}
		/// <summary>
		/// Every exception raised inside the try, including the token mismatch, is caught and
		/// rethrown as a single wrapped exception below.
		/// </summary>
		internal static void VerifyStrongNameFallback(string w)
		{
			Exception ex = null;
			bool result = false;
			
			try
			{
				byte[] pk1, pk2;
				if (w != null && w.Length > 0)
				{
					pk1 = Convert.FromBase64String(w);
					if (pk1 != null)
					{
						pk2 = new AssemblyName(Assembly.GetExecutingAssembly().FullName).GetPublicKeyToken();
						// The loop covers the decoded bytes and compares each one with the same
						// position in the assembly's token. The first differing byte throws.
						for (int i = 0; i < pk1.Length; i++)
						{
							if (pk1[i] != pk2[i])
								throw new Exception("Public key mistmatch");
						}
					}
				}

				bool verified = false;
				string location = Assembly.GetExecutingAssembly().Location;
				// An empty Location, as for an assembly loaded from a byte array, counts as
				// passing, and no signature is checked.
				if (location == null || location.Length == 0) result = true;
				else
				{
						bool returned = StrongNameSignatureVerificationEx(location, true, ref verified);
						// Both the return value and the verified flag must be true. For example,
						// returned true with verified false gives result false, and the thrown
						// message records both values and the path.
						result = verified ? returned : false;
						if (!result) throw new Exception(string.Format("Verification via API failed. Verified = {0}, Return={1}, Location={2}", verified, returned, location));
				}

			}
			catch (Exception e)
			{
				ex = e;
			}
			
			// result stays false whenever the try exited through an exception, so every caught
			// failure reaches this throw.
			if (result == false)
			{
				string message = "Strong name validation for the assembly '" + Assembly.GetExecutingAssembly().GetName().Name + "'  failed. Assembly not strong-named or is tampered. ";
				if (ex != null)
				{
					message += ex.ToString();
				}
				throw new Exception(message);
			}
		}
		#endregion
		#region NativeVerifier  
		/// <summary>
		/// Used by VerifyStrongName when the runtime's major version is 4 or higher, in place of
		/// the direct mscoree call.
		/// </summary>
		private sealed class NativeVerifier
		{
			#region Extern
			[DllImport("mscoree.dll")]
			static extern int CLRCreateInstance(ref Guid clsid, ref Guid riid, ref IntPtr ppInterface);
			/// <summary>
			/// These IDs are static fields because the imported methods take them by ref.
			/// </summary>
			static Guid CLSID_CLRStrongName = new Guid(0xB79B0ACD, 0xF5CD, 0x409b, 0xB5, 0xA5, 0xA1, 0x62, 0x44, 0x61, 0x0B, 0x92);
			static Guid IID_ICLRStrongName = new Guid(0x9FD93CCF, 0x3280, 0x4391, 0xB3, 0xA9, 0x96, 0xE1, 0xCD, 0xE7, 0x7C, 0x8D);
			static Guid CLSID_CLRMetaHost = new Guid(0x9280188D, 0x0E8E, 0x4867, 0xB3, 0x0C, 0x7F, 0xA8, 0x38, 0x84, 0xE8, 0xDE);
			static Guid IID_ICLRMetaHost	= new Guid(0xD332DB9E, 0xB9B3, 0x4125, 0x82, 0x07, 0xA1, 0x48, 0x84, 0xF5, 0x32, 0x16);
			static Guid IID_ICLRRuntimeInfo = new Guid(0xBD39D1D2, 0xBA2F, 0x486a, 0x89, 0xB0, 0xB4, 0xB0, 0xCB, 0x46, 0x68, 0x91);
			#endregion
			#region Methods
			/// <summary>
			/// Keeps the same token check and empty-Location rule as the fallback, but a false
			/// result from the COM chain throws a message without flag details.
			/// </summary>
			internal static void VerifyStrongNameNative(string w)
			{
				bool result = false;
				Exception ex = null;
			
				try
				{
					byte[] pk1, pk2;
					if (w != null && w.Length > 0)
					{
						pk1 = Convert.FromBase64String(w);
						if (pk1 != null)
						{
							pk2 = new AssemblyName(Assembly.GetExecutingAssembly().FullName).GetPublicKeyToken();
							for (int i = 0; i < pk1.Length; i++)
							{
								if (pk1[i] != pk2[i])
									throw new Exception("Public Key mistmatch");
							}
						}
					}
				
					string location = Assembly.GetExecutingAssembly().Location;
					if (location == null || location.Length == 0) result = true;
					else 
					{
						result = VerifyAssemblyWithStrongNameAPI(location);
						if (!result) throw new Exception("Verification via API failed.");
					}

				}
				catch (Exception e)
				{
					ex = e;
				}
			
				if (result == false)
				{
					string message = "Strong name validation for the assembly '" + Assembly.GetExecutingAssembly().GetName().Name + "'  failed. Assembly not strong-named or is tampered. ";
					if (ex != null)
					{
						message += ex.ToString();
					}
					throw new Exception(message);
				}
			}
			/// <summary>
			/// Steps from the metahost to runtime info to the strong-name object. Each step must
			/// return HRESULT 0 and a non-null pointer, or the method falls through and returns
			/// false.
			/// </summary>
			private static bool VerifyAssemblyWithStrongNameAPI(string location)
			{
				IRuntimeLocator metaHost = null;
				IRuntimeHost runtimeInfo = null;
				IStrongNameVerifier strongName = null;
			
				try
				{
					IntPtr pv = IntPtr.Zero;
					int hResult = CLRCreateInstance(ref CLSID_CLRMetaHost, ref IID_ICLRMetaHost, ref pv);
					if (hResult == 0)
					{
						if (pv != IntPtr.Zero)
						{
							metaHost = Marshal.GetObjectForIUnknown(pv) as IRuntimeLocator;
							// The wrapper from GetObjectForIUnknown holds its own reference, so
							// the raw pointer's reference is released at once. The same pattern
							// repeats for each later pointer.
							int iret = Marshal.Release(pv);  
							
							// The runtime is requested by its full installed version string, for
							// example "v4.0.30319".
							string clrVersion = RuntimeEnvironment.GetSystemVersion();
							pv = IntPtr.Zero;
							
							// Asks for the runtime that matches the one running this code.
							hResult = metaHost.GetRuntime(clrVersion, ref IID_ICLRRuntimeInfo, out pv);
							if (hResult == 0)
							{
								if (pv != IntPtr.Zero)
								{
									runtimeInfo = Marshal.GetObjectForIUnknown(pv) as IRuntimeHost;
									iret = Marshal.Release(pv);  
									
									pv = IntPtr.Zero;
									hResult = runtimeInfo.GetInterface(ref CLSID_CLRStrongName, ref IID_ICLRStrongName, ref pv); 
									if (hResult == 0)
									{
										if (pv != IntPtr.Zero)
										{
											strongName = Marshal.GetObjectForIUnknown(pv) as IStrongNameVerifier;
											iret = Marshal.Release(pv);
											byte cbVerified = 0;
											// Passes 1 as the force flag. The check passes only
											// when the HRESULT is 0 and the verified byte is
											// nonzero.
											hResult = strongName.VerifySignature(location, 1, ref cbVerified);
											return (hResult == 0) && (cbVerified != 0);
										}
									}
								}
							}
						}
					}
				}
				finally
				{
					// Runs after the return at the verification call too, since that result is
					// computed before the wrappers are released. Releases go in reverse order of
					// acquisition.
					if (strongName != null)
					{
                        int iret = Marshal.ReleaseComObject(strongName);
                        strongName = null;
					}
                    if (runtimeInfo != null)
                    {
                        int iret = Marshal.ReleaseComObject(runtimeInfo);
                        runtimeInfo = null;
                    }
					if (metaHost != null)
					{
                        int iret = Marshal.ReleaseComObject(metaHost);
                        metaHost = null;
					}
				}
				// Reached when any HRESULT is nonzero or any returned pointer is null.
				return false;
			}
			#endregion
			#region Interfaces
			/// <summary>
			/// Calls on IUnknown-based interfaces are dispatched by slot order, so the ReservedSlot
			/// placeholders keep each used method at its place. Here GetRuntime sits in the first
			/// slot.
			/// </summary>
			[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("D332DB9E-B9B3-4125-8207-A14884F53216")]
			private interface IRuntimeLocator
			{ 
				[PreserveSig()]int GetRuntime([MarshalAs(UnmanagedType.LPWStr)] string clr_version, ref Guid iid, out IntPtr pv);
				[PreserveSig()]int GetVersionString([MarshalAs(UnmanagedType.LPWStr)] string server, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder buffer, ref uint size);
				[PreserveSig()]int ReservedSlot3();
				[PreserveSig()]int ReservedSlot4();
				[PreserveSig()]int ReservedSlot5();
				[PreserveSig()]int ReservedSlot6();
				[PreserveSig()]int ReservedSlot7();
			}
			/// <summary>
			/// Six placeholders put GetInterface in the seventh slot. Removing or reordering one
			/// would call a different method.
			/// </summary>
			[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("BD39D1D2-BA2F-486a-89B0-B4B0CB466891")]
			private interface IRuntimeHost
			{ 
				[PreserveSig()]int ReservedSlot1();
				[PreserveSig()]int ReservedSlot2();
				[PreserveSig()]int ReservedSlot3();
				[PreserveSig()]int ReservedSlot4();
				[PreserveSig()]int ReservedSlot5();
				[PreserveSig()]int ReservedSlot6();
				[PreserveSig()]int GetInterface(ref Guid clsid, ref Guid riid, ref IntPtr pv);
				[PreserveSig()]int ReservedSlot8();
				[PreserveSig()]int ReservedSlot9();
				[PreserveSig()]int ReservedSlot10();
				[PreserveSig()]int ReservedSlot11();
				[PreserveSig()]int ReservedSlot12();
			}
			/// <summary>
			/// Twenty placeholders put VerifySignature in the twenty-first slot, which is the one
			/// VerifyAssemblyWithStrongNameAPI calls.
			/// </summary>
			[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("9FD93CCF-3280-4391-B3A9-96E1CDE77C8D")]
			private interface IStrongNameVerifier
			{
				[PreserveSig()]int ReservedSlot1();
				[PreserveSig()]int ReservedSlot2();
				[PreserveSig()]int ReservedSlot3();
				[PreserveSig()]int ReservedSlot4();
				[PreserveSig()]int ReservedSlot5();
				[PreserveSig()]int ReservedSlot6();
				[PreserveSig()]int ReservedSlot7();
				[PreserveSig()]int ReservedSlot8();
				[PreserveSig()]int ReservedSlot9();
				[PreserveSig()]int ReservedSlot10();
				[PreserveSig()]int ReservedSlot11();
				[PreserveSig()]int ReservedSlot12();
				[PreserveSig()]int ReservedSlot13();
				[PreserveSig()]int ReservedSlot14();
				[PreserveSig()]int ReservedSlot15();
				[PreserveSig()]int ReservedSlot16();
				[PreserveSig()]int ReservedSlot17();
				[PreserveSig()]int ReservedSlot18();
				[PreserveSig()]int ReservedSlot19();
				[PreserveSig()]int ReservedSlot20();
				[PreserveSig()]int VerifySignature([MarshalAs(UnmanagedType.LPWStr)] string filePath, byte forceVerification, ref byte wasVerified);
				[PreserveSig()]int ReservedSlot21();
				[PreserveSig()]int ReservedSlot22();
				[PreserveSig()]int ReservedSlot23();
				[PreserveSig()]int ReservedSlot24();
			}
			#endregion
		}
		#endregion

	}
}
