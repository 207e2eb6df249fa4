using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;

[assembly : AssemblyCulture("")]
[assembly : AssemblyVersion("3.3.18070.10")]
[assembly : ComVisible(false)]
[assembly : AssemblyProduct("CodeItRight Registration Tool")]
[assembly : AssemblyCompany("TalreLio")]
[assembly : AssemblyCopyright("Copyright © TalreLio 2003-2004")]
[assembly : AssemblyTrademark("TalreLio")]
[assembly : AssemblyTitle("CodeItRight Registration Tool")]
[assembly : AssemblyDescription("A tool for registering CodeItRight\'s Visual Studio .Net add-in.")]
[assembly : AssemblyConfiguration("")]
[assembly : CLSCompliant(true)]
[assembly : SecurityTransparent]
