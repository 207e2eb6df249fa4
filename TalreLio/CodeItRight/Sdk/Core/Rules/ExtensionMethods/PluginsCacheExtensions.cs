using System;
using System.Collections.Generic;
using System.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Rules.ExtensionMethods {
  public static class PluginsCacheExtensions {
    /// <summary>
    /// Creates a new instance of the rule type named by assemblyName and typeName, loading and
    /// caching the type the first time. A type that cannot be found or created gives null.
    /// </summary>
    public static object GetInstance(this Dictionary<string, Type> rules, string assemblyName, string typeName) {
      if (assemblyName == null || typeName == null) {
        return null;
      }
      string key = assemblyName + "|" + typeName;
      Type type;
      lock (rules) {
        if (!rules.TryGetValue(key, out type)) {
          try {
            type = Assembly.Load(assemblyName).GetType(typeName);
          } catch (Exception) {
            type = null;
          }
          rules[key] = type;
        }
      }
      if (type == null) {
        return null;
      }
      try {
        return Activator.CreateInstance(type);
      } catch (Exception) {
        return null;
      }
    }
  }
}
