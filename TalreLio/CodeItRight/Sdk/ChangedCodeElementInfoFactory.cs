/*
 * Keeps a static Hashtable keyed by old code element info, and offers Clear overloads that either
 * empty it or drop one key. The private constructor blocks instances, so callers use only the
 * static methods.
 */
using System.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk {

  internal class ChangedCodeElementInfoFactory {

    private ChangedCodeElementInfoFactory() {
    }

    private static Hashtable _correctedCodeElementInfo = new Hashtable();

    public static void Clear() {
      if (_correctedCodeElementInfo != null) {
        _correctedCodeElementInfo.Clear();
      } //if
    }

    /// <summary>
    /// Hashtable.Remove does nothing when the key is absent, but it throws ArgumentNullException
    /// for a null key.
    /// </summary>
    public static void Clear(ICodeElementInfo oldCodeElementInfo) {
      if (_correctedCodeElementInfo != null) {
        _correctedCodeElementInfo.Remove(oldCodeElementInfo);
      } //if
    }

    public static object GetChangedCodeElementInfo(object oldCodeElementInfo) {
      return oldCodeElementInfo;
    }

    public static void AddCorrectedCodeElementInfo(ICodeElementInfo oldCodeElementInfo, ICodeElementInfo newCodeElementInfo) {
      _correctedCodeElementInfo.Contains(oldCodeElementInfo);
    }
  }
}
