/*
 * Resolves, by reflection, the assembly-symbol interface from the loaded code-analysis assembly,
 * along with its Name property and its GetTypeByMetadataName method. Each is cached in a static
 * field on first use. Member lookups go through AssemblySymbolType, which in turn goes through
 * CodeAnalysisAssemblyLoader.
 */
using System;
using System.Reflection;

namespace DocumentationMaintenance
{
  internal static class AssemblySymbolReflection
  {
    private static Type assemblySymbolType;
    private static PropertyInfo nameProperty;
    private static MethodInfo getTypeByMetadataNameMethod;

    public static Type AssemblySymbolType
    {
      get
      {
        if (AssemblySymbolReflection.assemblySymbolType == null)
          AssemblySymbolReflection.assemblySymbolType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.IAssemblySymbol");
        return AssemblySymbolReflection.assemblySymbolType;
      }
    }

    public static PropertyInfo NameProperty
    {
      get
      {
        if (AssemblySymbolReflection.nameProperty == null)
          AssemblySymbolReflection.nameProperty = AssemblySymbolReflection.AssemblySymbolType.GetProperty("Name");
        return AssemblySymbolReflection.nameProperty;
      }
    }

    public static MethodInfo GetTypeByMetadataNameMethod
    {
      get
      {
        // The flags limit the search to public instance methods; if more than one public overload
        // had this name, GetMethod would throw AmbiguousMatchException.
        if (AssemblySymbolReflection.getTypeByMetadataNameMethod == null)
          AssemblySymbolReflection.getTypeByMetadataNameMethod = AssemblySymbolReflection.AssemblySymbolType.GetMethod("GetTypeByMetadataName", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
        return AssemblySymbolReflection.getTypeByMetadataNameMethod;
      }
    }
  }
}
