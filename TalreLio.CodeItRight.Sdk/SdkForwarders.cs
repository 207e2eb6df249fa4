using System.Runtime.CompilerServices;

// The SDK (parts 014 and 020) is built into the shared library; the engine still opens the SDK by its
// file name (TalreLio.CodeItRight.Sdk.dll) and asks it for the element factory by name, so this
// assembly of that name forwards the factory to the library.
[assembly: TypeForwardedTo(typeof(TalreLio.CodeItRight.Sdk.CodeElementInfoFactory))]
