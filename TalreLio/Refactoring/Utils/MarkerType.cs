namespace TalreLio.Refactoring.Utils
{
	/// <summary>
	/// The text marker shown over changed text; the value is the marker index of the text marker service.
	/// </summary>
	public enum MarkerType
	{
		Inserted = 1,
		Deleted = 2
	}
}
