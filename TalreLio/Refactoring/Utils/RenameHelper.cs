namespace TalreLio.Refactoring.Utils {
using System;
using System.Text;

/// <summary>
/// Provides procedures to convert identifier names between casing styles.
/// </summary>
public sealed class RenameHelper
{
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the RenameHelper class.
	/// </summary>
	public RenameHelper()
	{
	}

	#endregion

	#region Methods (Public)

	#region Method (Static): GetCamelCased(string)

	/// <summary>
	/// Returns the name in camel case.
	/// </summary>
	/// <param name="name">The name to be converted.</param>
	/// <returns>The result camel cased string.</returns>
	public static string GetCamelCased(string name)
	{
		// A null name throws here; an empty one returns empty.
		if (name.Length == 0)
			return String.Empty;

		int i = 0;
		StringBuilder result = new StringBuilder(name);
		// Only one leading underscore is removed, e.g. "__Value" becomes "_value": the loop skips
		// the remaining underscore and lowers the V.
		if (result[0] == '_')
			result.Remove(0, 1);

		for (; i < result.Length; i++)
			if (result[i] != '_')
	        {
	            result[i] = Char.ToLower(result[i]);
	            break;
	        }
			
		return result.ToString();
	}

	#endregion

	#region Method (Static): GetPascalCased(string)

	/// <summary>
	/// Returns the name in pascal case.
	/// </summary>
	/// <param name="name">The name to be converted.</param>
	/// <returns>The result pascal cased string.</returns>
	public static string GetPascalCased(string name)
	{
		// Same rules as camel case but upper-cases the first non-underscore character, e.g.
		// "_count" becomes "Count".
		if (name.Length == 0)
			return String.Empty;

		int i = 0;
		StringBuilder result = new StringBuilder(name);
		if (result[0] == '_')
			result.Remove(0, 1);

		for (; i < result.Length; i++)
			if (result[i] != '_')
			{
				result[i] = Char.ToUpper(result[i]);
				break;
			}

		return result.ToString();
	}

	#endregion

	#region Methods (Static): GetUpperCased(string)

	/// <summary>
	/// Returns the name in upper case.
	/// </summary>
	/// <param name="name">The name to be converted.</param>
	/// <returns>The result upper cased string.</returns>
	public static string GetUpperCased(string name)
	{
		// Removes a single leading underscore and upper-cases the rest with the current culture,
		// e.g. "_maxSize" becomes "MAXSIZE".
		if (name.Length == 0)
			return String.Empty;

		StringBuilder word = new StringBuilder(name);
		if (word[0] == '_')
			word.Remove(0, 1);
		
		return word.ToString().ToUpper();
	}

	#endregion

	#endregion
} // End of class RenameHelper
} // End of namespace TalreLio.Refactoring.Utils
