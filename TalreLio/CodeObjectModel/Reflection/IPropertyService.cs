/*
 * Reads and writes settings under string keys: typed GetProperty overloads take a default, and
 * there are encrypted variants, unified variants with an optional decrypt or crypt flag, bulk
 * global properties and ReloadService.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IPropertyService
  {
    object GetProperty(string key, object defaultvalue);
    object GetProperty(string key);

    /// <summary>
    /// The stored value converted to T, or defaultvalue when the key is missing.
    /// </summary>
    T GetProperty<T>(string key, T defaultvalue);

    /// <summary>
    /// C# picks among these overloads by the static type of the default, so passing 5 selects the
    /// int overload over GetProperty&lt;T&gt;, because a non-generic exact match beats a generic
    /// one.
    /// </summary>
    int GetProperty(string key, int defaultvalue);

    bool GetProperty(string key, bool defaultvalue);

    short GetProperty(string key, short defaultvalue);

    byte GetProperty(string key, byte defaultvalue);

    string GetProperty(string key, string defaultvalue);

    string GetDecryptedProperty(string key, string defaultvalue);
    
    Enum GetProperty(string key, Enum defaultvalue);

    string GetUnifiedProperty(string key, string defaultvalue);

    int GetUnifiedProperty(string key, int defaultvalue);

    bool GetUnifiedProperty(string key, bool defaultvalue);

    string GetUnifiedProperty(string key, string defaultvalue, bool decrypt);

    /// <summary>
    /// Each key and value setter takes the value as a string, unlike the typed getters.
    /// </summary>
    void SetProperty(string key, string val);

    void SetCryptedProperty(string key, string val);

    GlobalProperty[] GetGlobalProperties();

    void SetGlobalProperties(GlobalProperty[] properties);

    void SetUnifiedProperty(string key, string val);

    void SetUnifiedProperty(string key, string val, bool crypt);

    void ReloadService();
  }
}
