using System.Reflection;



#region Assembly Attributes

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Shared Code It Right Package")]
[assembly: AssemblyDescription("Provides services and objects that can be shared across multiple packages")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("TalreLio")]
[assembly: AssemblyProduct("Shared Code It Right Package")]
[assembly: AssemblyCopyright("Copyright © TalreLio 2006")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// The assembly version is the shared library's (023's AssemblyVersion.cs).

#endregion
