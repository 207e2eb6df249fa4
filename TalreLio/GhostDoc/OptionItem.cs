using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
  /// <summary>
  /// Option texts; they pair with the Option entries of ImportItemType.
  /// </summary>
  public enum OptionItem
  {
    /// <summary>Text that is used to represent a True value</summary>
    TrueAsText,
    /// <summary>Text that is used to represent a False value</summary>
    FalseAsText,
    /// <summary>Text that is used to represent a null value</summary>
    NullAsText,
    /// <summary>Initial single line comment inside a method or property body</summary>
    InitialTemplateCustomText
  }
}
