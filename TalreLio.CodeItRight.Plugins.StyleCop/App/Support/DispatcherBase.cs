namespace App.Support
{
	/// <summary>
	/// Finds the converter that adapts a source of one type to a target of another.
	/// </summary>
	internal interface DispatcherBase
	{
		IConverter<TSource, TTarget> ResolveRule<TSource, TTarget>(object source);

		IConverter<TSource, TTarget> ResolveRule<TSource, TTarget>(string name, object source);
	}
}
