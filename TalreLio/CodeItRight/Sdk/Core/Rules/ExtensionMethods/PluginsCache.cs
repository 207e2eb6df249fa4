using System;
using System.Collections.Generic;

namespace TalreLio.CodeItRight.Sdk.Core.Rules.ExtensionMethods {
  /// <summary>
  /// The rule types met so far, keyed by assembly and type name, so saved rules and violations
  /// (the typeName and assemblyName attributes IRule.Write puts out) can be created again.
  /// </summary>
  public sealed class PluginsCache {
    static readonly PluginsCache _instance = new PluginsCache();
    readonly Dictionary<string, Type> _initializedRules = new Dictionary<string, Type>();

    PluginsCache() { }

    public static PluginsCache Instance {
      get { return _instance; }
    }

    public Dictionary<string, Type> InitializedRules {
      get { return _initializedRules; }
    }
  }
}
