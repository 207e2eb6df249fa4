/*
 * Resolves, by reflection on the assembly from CodeAnalysisAssemblyLoader, the array-type symbol
 * interface and its element type, rank and sizes properties, so other code can read them without a
 * compile-time reference. Each getter looks up its member once and caches it in a static field.
 * The three property getters go through ArrayTypeSymbolType, so all of them depend on that
 * assembly having loaded.
 */
using System;
using System.Reflection;

namespace DocumentationMaintenance
{
  internal static class ArrayTypeSymbolReflection
  {
    private static Type arrayTypeSymbolType;
    private static PropertyInfo elementTypeProperty;
    private static PropertyInfo rankProperty;
    private static PropertyInfo sizesProperty;

    public static Type ArrayTypeSymbolType
    {
      get
      {
        // A null result from GetType is not remembered as found, so the lookup runs again on the
        // next call.
        if (ArrayTypeSymbolReflection.arrayTypeSymbolType == null)
          ArrayTypeSymbolReflection.arrayTypeSymbolType = CodeAnalysisAssemblyLoader.CodeAnalysisAssembly.GetType("Microsoft.CodeAnalysis.IArrayTypeSymbol");
        return ArrayTypeSymbolReflection.arrayTypeSymbolType;
      }
    }

    public static PropertyInfo ElementTypeProperty
    {
      get
      {
        if (ArrayTypeSymbolReflection.elementTypeProperty == null)
          ArrayTypeSymbolReflection.elementTypeProperty = ArrayTypeSymbolReflection.ArrayTypeSymbolType.GetProperty("ElementType");
        return ArrayTypeSymbolReflection.elementTypeProperty;
      }
    }

    public static PropertyInfo RankProperty
    {
      get
      {
        if (ArrayTypeSymbolReflection.rankProperty == null)
          ArrayTypeSymbolReflection.rankProperty = ArrayTypeSymbolReflection.ArrayTypeSymbolType.GetProperty("Rank");
        return ArrayTypeSymbolReflection.rankProperty;
      }
    }

    public static PropertyInfo SizesProperty
    {
      get
      {
        if (ArrayTypeSymbolReflection.sizesProperty == null)
          ArrayTypeSymbolReflection.sizesProperty = ArrayTypeSymbolReflection.ArrayTypeSymbolType.GetProperty("Sizes");
        return ArrayTypeSymbolReflection.sizesProperty;
      }
    }
  }
}
