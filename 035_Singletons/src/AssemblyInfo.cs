using System.Reflection;
[assembly:AssemblyVersion("3.3.18070.0")]
