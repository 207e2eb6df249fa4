namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// The key of a project's assembly attributes: the target the attribute sections apply to.
	/// </summary>
	public enum AttributeTarget
	{
		Assembly
	}
}
