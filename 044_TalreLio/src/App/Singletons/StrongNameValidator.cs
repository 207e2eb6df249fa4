/*
 * Checks that the running assembly's public key token matches a fixed expected value and that its
 * strong-name signature verifies, and throws with a combined message when either check fails.
 * VerifyCurrentAssembly picks one of two paths from a runtime version number. At 4 or above it
 * uses the nested ClrMetaHost class, which walks a chain of COM interfaces to reach a signature
 * verifier. Below 4 it calls StrongNameSignatureVerificationEx in mscoree.dll directly. Both paths
 * share the same token comparison, the same handling of a missing assembly location and the same
 * way of building the failure message.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
namespace App.Singletons
{
    internal sealed class StrongNameValidator
    {
        public StrongNameValidator()
        {
        }
        /// <summary>
        /// CharSet.Unicode marshals the path as UTF-16, and the two U1 attributes pass each bool as
        /// a single byte. The bool return keeps default marshalling, which reads a four-byte Win32
        /// BOOL.
        /// </summary>
        [DllImport("mscoree.dll", EntryPoint = "StrongNameSignatureVerificationEx", CharSet = CharSet.Unicode)]
        internal static extern bool StrongNameSignatureVerificationEx(string filePath, [MarshalAs(UnmanagedType.U1)] bool forceVerification, [MarshalAs(UnmanagedType.U1)] ref bool wasVerified);

        internal static void VerifyCurrentAssembly()
        {
            // The literal is passed unchanged to whichever path runs. Each path converts it to
            // bytes through SingletonHolder080 before comparing.
            String expectedPublicKeyToken = "P+mXwHhhAh8=";
            // A value of 4 or more from SingletonHolder095 selects the COM host path. Anything
            // lower selects the direct P/Invoke path. Neither path returns a result: both signal
            // failure only by throwing.
            if (SingletonHolder095.Apply(RuntimeVersionHolder.Invoke()) >= 4)
            {
                StrongNameValidator.ClrMetaHost.VerifyAssemblyViaHost(expectedPublicKeyToken);
            }
            else
            {
                StrongNameValidator.VerifyAssemblyAt(expectedPublicKeyToken);
            }

            return;
        }

        /// <summary>
        /// Failure is reported only by the exception thrown at the end. Every exception raised
        /// inside the try block is captured, so it can be folded into that single message rather
        /// than escaping on its own.
        /// </summary>
        internal static void VerifyAssemblyAt(String expectedPublicKeyToken)
        {
            Exception failure = null;
            Boolean isValid = false;
            try
            {
                // A null or empty token, or a null byte conversion, skips the token comparison,
                // and only the signature check runs.
                if (expectedPublicKeyToken != null && StringLengthHolder.Apply(expectedPublicKeyToken) > 0)
                {
                    Byte[] expectedToken = SingletonHolder080.Invoke(expectedPublicKeyToken);
                    if (expectedToken != null)
                    {
                        Byte[] actualToken = PublicKeyTokenHolder.Apply(SingletonHolder124.Apply(SingletonHolder063.Invoke()));
                        // The loop runs over the length of the expected token. If the actual token
                        // is shorter or null, the indexing throws. That exception is caught below
                        // and reported as a validation failure.
                        for (int index = 0; index < expectedToken.Length; index++)
                        {
                            if (expectedToken[index] != actualToken[index])
                            {
                                throw SingletonHolder091.Invoke("Public key mistmatch");
                            }
                        }
                    }
                }

                Boolean wasVerified = false;
                String location = SingletonHolder112.Apply(SingletonHolder063.Invoke());
                // With a null or empty location, the native call is skipped and isValid becomes
                // true, so only the token comparison above applies.
                if (location == null || StringLengthHolder.Apply(location) == 0)
                {
                    isValid = true;
                }
                else
                {
                    Boolean apiResult = StrongNameSignatureVerificationEx(location, true, ref wasVerified);
                    // Success needs both flags. For example, wasVerified false with apiResult true
                    // gives isValid false and throws, which records the two values and the
                    // location.
                    isValid = !wasVerified ? false : apiResult;
                    if (!isValid)
                    {
                        throw SingletonHolder091.Invoke(SingletonHolder129.Invoke("Verification via API failed. Verified = {0}, Return={1}, Location={2}", wasVerified, apiResult, location));
                    }
                }
            }
            catch (Exception exception)
            {
                failure = exception;
            }

            // isValid is still false whenever anything threw before it was set. For a token
            // mismatch, the captured exception's text from SingletonHolder006 is appended to the
            // assembly-name message before the final throw.
            if (!isValid)
            {
                String message = SingletonHolder093.Invoke("Strong name validation for the assembly '", SingletonHolder020.Apply(SingletonHolder124.Apply(SingletonHolder063.Invoke())), "'  failed. Assembly not strong-named or is tampered. ");
                if (failure != null)
                {
                    message = KelpHolder.Invoke(message, SingletonHolder006.Apply(failure));
                }

                throw SingletonHolder091.Invoke(message);
            }

            return;
        }

        /// <summary>
        /// Holds the COM path used for runtime versions of 4 or more: interop declarations, the
        /// GUIDs they need, and a method that walks from CLRCreateInstance to a verifier object.
        /// </summary>
        private sealed class ClrMetaHost
        {
            public ClrMetaHost()
            {
            }
            [DllImport("mscoree.dll", EntryPoint = "CLRCreateInstance")]
            private static extern Int32 CreateClrInstance(ref Guid classId, ref Guid interfaceId, ref IntPtr instance);
            /// <summary>
            /// The interface is IUnknown-based, so calls go by declaration order, not by name.
            /// GetInterface must stay the first member, and no member may be reordered or removed.
            /// </summary>
            [ComImport()]
            [Guid("D332DB9E-B9B3-4125-8207-A14884F53216")]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            private interface IRuntimeInfo
            {
                [PreserveSig()]
                Int32 GetInterface(String version, ref Guid interfaceId, out IntPtr instance);
                [PreserveSig()]
                Int32 GetVersionString(String value, StringBuilder buffer, ref UInt32 bufferLength);
                [PreserveSig()]
                Int32 GetLoadedModules();
                [PreserveSig()]
                Int32 GetProcessHandle();
                [PreserveSig()]
                Int32 GetHostMode();
                [PreserveSig()]
                Int32 GetConfigPath();
                [PreserveSig()]
                Int32 GetRuntimeDirectory();
            }

            /// <summary>
            /// VerifySignature is the 21st declared member, so the 20 members before it decide
            /// which native slot it calls. Any insertion, removal or reordering above it changes
            /// which slot is called.
            /// </summary>
            [ComImport()]
            [Guid("9FD93CCF-3280-4391-B3A9-96E1CDE77C8D")]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            private interface IStrongNameVerifier
            {
                [PreserveSig()]
                Int32 GetSignatureStatus();
                [PreserveSig()]
                Int32 GetKeyBlob();
                [PreserveSig()]
                Int32 GetPublicKey();
                [PreserveSig()]
                Int32 GetHashAlgorithm();
                [PreserveSig()]
                Int32 GetKeySize();
                [PreserveSig()]
                Int32 GetFlags();
                [PreserveSig()]
                Int32 GetSignerName();
                [PreserveSig()]
                Int32 GetCertificate();
                [PreserveSig()]
                Int32 GetTimestamp();
                [PreserveSig()]
                Int32 GetAssemblyName();
                [PreserveSig()]
                Int32 GetAssemblyVersion();
                [PreserveSig()]
                Int32 GetCultureName();
                [PreserveSig()]
                Int32 GetModuleCount();
                [PreserveSig()]
                Int32 GetResourceCount();
                [PreserveSig()]
                Int32 GetTypeCount();
                [PreserveSig()]
                Int32 GetMethodCount();
                [PreserveSig()]
                Int32 GetEntryPoint();
                [PreserveSig()]
                Int32 GetImageBase();
                [PreserveSig()]
                Int32 GetSectionCount();
                [PreserveSig()]
                Int32 GetRelocationCount();
                /// <summary>
                /// The bools are bytes: 1 forces verification, and a nonzero wasVerified means the
                /// check actually ran. PreserveSig returns the HRESULT as an Int32 instead of
                /// throwing.
                /// </summary>
                [PreserveSig()]
                Int32 VerifySignature(String filePath, Byte forceVerification, ref Byte wasVerified);
                [PreserveSig()]
                Int32 GetImportCount();
                [PreserveSig()]
                Int32 GetExportCount();
                [PreserveSig()]
                Int32 GetDebugInfo();
                [PreserveSig()]
                Int32 GetResourceData();
            }

            /// <summary>
            /// GetRuntimeHost sits seventh in declaration order. Its slot position, not its name,
            /// decides what native method runs.
            /// </summary>
            [ComImport()]
            [Guid("BD39D1D2-BA2F-486a-89B0-B4B0CB466891")]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            private interface IRuntimeHostFactory
            {
                [PreserveSig()]
                Int32 GetHostHandle();
                [PreserveSig()]
                Int32 GetHostCount();
                [PreserveSig()]
                Int32 GetHostName();
                [PreserveSig()]
                Int32 GetHostPath();
                [PreserveSig()]
                Int32 GetHostVersion();
                [PreserveSig()]
                Int32 GetHostFlags();
                [PreserveSig()]
                Int32 GetRuntimeHost(ref Guid classId, ref Guid interfaceId, ref IntPtr instance);
                [PreserveSig()]
                Int32 GetHostState();
                [PreserveSig()]
                Int32 GetHostMemory();
                [PreserveSig()]
                Int32 GetHostThreads();
                [PreserveSig()]
                Int32 GetHostDomain();
                [PreserveSig()]
                Int32 GetHostLoader();
            }

            /// <summary>
            /// These GUIDs are non-readonly static fields because they are passed by ref to native
            /// calls, and C# forbids passing a static readonly field by ref outside a static
            /// constructor.
            /// </summary>
            private static Guid verifierClassId = new Guid(0xB79B0ACD, 0xF5CD, 0x409b, 0xB5, 0xA5, 0xA1, 0x62, 0x44, 0x61, 0x0B, 0x92);
            private static Guid verifierInterfaceId = new Guid(0x9FD93CCF, 0x3280, 0x4391, 0xB3, 0xA9, 0x96, 0xE1, 0xCD, 0xE7, 0x7C, 0x8D);
            private static Guid hostClassId = new Guid(0x9280188D, 0xE8E, 0x4867, 0xB3, 0xC, 0x7F, 0xA8, 0x38, 0x84, 0xE8, 0xDE);
            private static Guid runtimeInfoInterfaceId = new Guid(0xD332DB9E, 0xB9B3, 0x4125, 0x82, 0x07, 0xA1, 0x48, 0x84, 0xF5, 0x32, 0x16);
            private static Guid hostFactoryInterfaceId = new Guid(0xBD39D1D2, 0xBA2F, 0x486a, 0x89, 0xB0, 0xB4, 0xB0, 0xCB, 0x46, 0x68, 0x91);
            /// <summary>
            /// Follows the same steps as VerifyAssemblyAt, except that the signature result comes
            /// from VerifyWithStrongName. An exception thrown inside it, for example from a failed
            /// interface cast, is caught here and ends in the same combined failure message.
            /// </summary>
            internal static void VerifyAssemblyViaHost(String expectedPublicKeyToken)
            {
                Boolean isValid = false;
                Exception failure = null;
                try
                {
                    if (expectedPublicKeyToken != null && StringLengthHolder.Apply(expectedPublicKeyToken) > 0)
                    {
                        Byte[] expectedToken = SingletonHolder080.Invoke(expectedPublicKeyToken);
                        if (expectedToken != null)
                        {
                            Byte[] actualToken = PublicKeyTokenHolder.Apply(SingletonHolder124.Apply(SingletonHolder063.Invoke()));
                            for (int index = 0; index < expectedToken.Length; index++)
                            {
                                if (expectedToken[index] != actualToken[index])
                                {
                                    throw SingletonHolder091.Invoke("Public Key mistmatch");
                                }
                            }
                        }
                    }

                    String location = SingletonHolder112.Apply(SingletonHolder063.Invoke());
                    if (location == null || StringLengthHolder.Apply(location) == 0)
                    {
                        isValid = true;
                    }
                    else
                    {
                        // A false result here covers every failure along the COM chain: a nonzero
                        // HRESULT, a zero pointer, or a negative verification.
                        isValid = ClrMetaHost.VerifyWithStrongName(location);
                        if (!isValid)
                        {
                            throw SingletonHolder091.Invoke("Verification via API failed.");
                        }
                    }
                }
                catch (Exception exception)
                {
                    failure = exception;
                }

                if (!isValid)
                {
                    String message = SingletonHolder093.Invoke("Strong name validation for the assembly '", SingletonHolder020.Apply(SingletonHolder124.Apply(SingletonHolder063.Invoke())), "'  failed. Assembly not strong-named or is tampered. ");
                    if (failure != null)
                    {
                        message = KelpHolder.Invoke(message, SingletonHolder006.Apply(failure));
                    }

                    throw SingletonHolder091.Invoke(message);
                }

                return;
            }

            /// <summary>
            /// Steps through CLRCreateInstance, then IRuntimeInfo.GetInterface, then
            /// IRuntimeHostFactory.GetRuntimeHost, then IStrongNameVerifier.VerifySignature. Each
            /// step needs a zero result and a pointer for which SingletonHolder144 reports true
            /// before the next step runs. Any step that fails skips the rest and reaches the false
            /// return at the end.
            /// </summary>
            private static Boolean VerifyWithStrongName(String location)
            {
                IRuntimeInfo runtimeInfo = null;
                IRuntimeHostFactory hostFactory = null;
                IStrongNameVerifier verifier = null;
                try
                {
                    IntPtr pointer = IntPtr.Zero;
                    int result = ClrMetaHost.CreateClrInstance(ref hostClassId, ref runtimeInfoInterfaceId, ref pointer);
                    if (result == 0)
                    {
                        if (SingletonHolder144.Invoke(pointer, IntPtr.Zero))
                        {
                            // If the "as" cast yields null, the next interface call throws
                            // NullReferenceException. The finally block still runs, and the caller
                            // records the exception as the failure.
                            runtimeInfo = SingletonHolder106.Invoke(pointer) as IRuntimeInfo;
                            // Once wrapped, the raw pointer goes to ReleaseHolder and is reset to
                            // zero. This ensures the next out or ref call starts from an empty
                            // pointer.
                            ReleaseHolder.Invoke(pointer);
                            String version = SingletonHolder027.Apply(RuntimeVersionHolder.Invoke());
                            // The version passed to GetInterface is "v" followed by the text
                            // SingletonHolder036 takes from the start of the version string,
                            // bounded by the position SingletonHolder064 returns for '.'.
                            version = KelpHolder.Invoke("v", SingletonHolder036.Apply(version, 0, SingletonHolder064.Apply(version, '.')));
                            pointer = IntPtr.Zero;
                            result = runtimeInfo.GetInterface(version, ref hostFactoryInterfaceId, out pointer);
                            if (result == 0)
                            {
                                if (SingletonHolder144.Invoke(pointer, IntPtr.Zero))
                                {
                                    hostFactory = SingletonHolder106.Invoke(pointer) as IRuntimeHostFactory;
                                    ReleaseHolder.Invoke(pointer);
                                    pointer = IntPtr.Zero;
                                    result = hostFactory.GetRuntimeHost(ref verifierClassId, ref verifierInterfaceId, ref pointer);
                                    if (result == 0)
                                    {
                                        if (SingletonHolder144.Invoke(pointer, IntPtr.Zero))
                                        {
                                            verifier = SingletonHolder106.Invoke(pointer) as IStrongNameVerifier;
                                            ReleaseHolder.Invoke(pointer);
                                            Byte wasVerified = 0;
                                            result = verifier.VerifySignature(location, 1, ref wasVerified);
                                            // Returns true only when VerifySignature returns
                                            // HRESULT 0 and sets wasVerified to a nonzero byte. A
                                            // zero HRESULT with wasVerified 0 still gives false.
                                            return (result == 0) && (wasVerified != 0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The wrappers go to SingletonHolder044 in reverse order of acquisition. This
                    // runs on the early return, on a fall-through and on an exception. The
                    // returned counts are not used.
                    if (verifier != null)
                    {
                        Int32 verifierCount = SingletonHolder044.Invoke(verifier);
                        verifier = null;
                    }

                    if (hostFactory != null)
                    {
                        Int32 hostFactoryCount = SingletonHolder044.Invoke(hostFactory);
                        hostFactory = null;
                    }

                    if (runtimeInfo != null)
                    {
                        Int32 runtimeInfoCount = SingletonHolder044.Invoke(runtimeInfo);
                        runtimeInfo = null;
                    }
                }

                return false;
            }
        }
    }
}
