/*
 * Looks up, by reflection, the attribute-data class in the code-analysis assembly and its
 * AttributeClass property, caching each the first time it is found. The property lookup needs
 * AttributeDataType, so both rest on CodeAnalysisAssemblyLoader providing the assembly.
 */
using System;
using System.Reflection;

namespace DocumentationMaintenance
{
  internal static class AttributeDataReflection
  {
    private static Type attributeDataType;
    private static PropertyInfo attributeClassProperty;

    public static Type AttributeDataType
    {
      get
      {
        if (AttributeDataReflection.attributeDataType == null)
          AttributeDataReflection.attributeDataType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.AttributeData");
        return AttributeDataReflection.attributeDataType;
      }
    }

    public static PropertyInfo AttributeClassProperty
    {
      get
      {
        // The lookup is retried on each call for as long as it yields null.
        if (AttributeDataReflection.attributeClassProperty == null)
          AttributeDataReflection.attributeClassProperty = AttributeDataReflection.AttributeDataType.GetProperty("AttributeClass");
        return AttributeDataReflection.attributeClassProperty;
      }
    }
  }
}
