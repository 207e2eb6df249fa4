using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Checks that every "$(" of a template string is closed by ")".
	/// </summary>
	public class TemplateStringSettingValidator
	{
		public SettingValidationResult Validate(object value)
		{
			string text = value as string;
			if (text == null)
			{
				return SettingValidationResult.Success;
			}
			int index = 0;
			while ((index = text.IndexOf("$(", index)) != -1)
			{
				int end = text.IndexOf(")", index + 2);
				if (end == -1)
				{
					return new SettingValidationResult(false, "The macro at position " + index + " is not closed by \")\".");
				}
				index = end + 1;
			}
			return SettingValidationResult.Success;
		}
	}
}
