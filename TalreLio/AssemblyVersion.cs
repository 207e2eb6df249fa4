using System.Reflection;

[assembly: AssemblyFileVersion("3.3.18070.0")]
[assembly: AssemblyVersion("3.3.18070.0")]
