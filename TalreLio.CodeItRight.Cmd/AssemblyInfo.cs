using System.Reflection;

// The banner prints AssemblyProduct, the version (three parts) and AssemblyCopyright.
[assembly: AssemblyTitle("CodeIt.Right Command Line")]
[assembly: AssemblyProduct("CodeIt.Right Command Line")]
[assembly: AssemblyCompany("TalreLio")]
[assembly: AssemblyCopyright("Copyright © 2002-2018 TalreLio")]
[assembly: AssemblyVersion("3.3.18070.0")]
