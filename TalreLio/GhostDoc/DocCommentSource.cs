using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
  /// <summary>
  /// Where a doc comment is taken from.
  /// </summary>
  public enum DocCommentSource
  {
    ///<summary>Use an existing doc comment (from a catalog) from the same code file.</summary>
    Existing,
    ///<summary>Use an inherited doc comment (from an interface, base class).</summary>
    Inherited,
    ///<summary>A doc comment read from anywhere else, e.g. an element's own text.</summary>
    OtherSource
  }
}
