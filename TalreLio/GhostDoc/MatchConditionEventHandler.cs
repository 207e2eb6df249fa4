using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
  /// <summary>Represents the method that will handle the 
  /// <see cref="MatchCondition.Evaluate">Evaluate</see> event of a 
  /// <see cref="MatchCondition"/>.</summary>
  public delegate void MatchConditionEventHandler(object sender, MatchConditionEventArgs e);
}
