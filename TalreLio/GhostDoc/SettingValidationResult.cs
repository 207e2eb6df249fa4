using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
	/// <summary>
	/// The outcome of validating a setting value.
	/// </summary>
	public class SettingValidationResult
	{
		public static readonly SettingValidationResult Success = new SettingValidationResult(true, string.Empty);

		public bool ValidationSuccessful { get; private set; }

		public string Message { get; private set; }

		public SettingValidationResult(bool validationSuccessful, string message)
		{
			ValidationSuccessful = validationSuccessful;
			Message = message;
		}
	}
}
