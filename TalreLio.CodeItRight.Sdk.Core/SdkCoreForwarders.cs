using System.Runtime.CompilerServices;

// The SDK core (part 020) is built into the shared library; the options' StyleCop page still opens
// it by its file name (TalreLio.CodeItRight.Sdk.Core.dll) and asks it for the severity enum and its
// attribute by name, so this assembly of that name forwards them to the library.
[assembly: TypeForwardedTo(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel))]
[assembly: TypeForwardedTo(typeof(TalreLio.CodeItRight.Sdk.Core.Rules.ElementAttribute))]
