using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
  /// <summary>Represents the method that will handle the 
  /// <see cref="GhostDocOptions.Refresh">Refresh</see> event of a
  /// <see cref="GhostDocOptions"/>.</summary>
  public delegate void RefreshErrorEventHandler(object sender, RefreshErrorEventArgs e);
}
