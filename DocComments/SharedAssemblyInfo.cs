using System.Reflection;

[assembly: AssemblyCompany("TalreLio")]
[assembly: AssemblyProduct("LorvoLor")]
[assembly: AssemblyVersion("5.9.18070.0")]
[assembly: AssemblyFileVersion("5.9.18070.0")]
