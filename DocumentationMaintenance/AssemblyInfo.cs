using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("GhostDoc Plug-in for SharpDevelop v2.x (CLR 4.0)")]
[assembly: AssemblyDescription("Generates XML documentation comments for the members of your C# or VB code based on naming patterns, parameter names and other heuristics")]
[assembly: AssemblyCompany("TalreLio Softwre")]
[assembly: AssemblyProduct("GhostDoc for SharpDevelop v2.x")]
[assembly: AssemblyFileVersion("21.2.21305.0")]
[assembly: AssemblyVersion("21.2.21305.0")]
