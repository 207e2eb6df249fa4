/*
 * Passes a method collection and an argument-list expression straight to
 * OverloadResolution.ApplicableFunctionMethod and returns whichever method it picks, through one
 * static call.
 */
#region Using Directives

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Refactoring.ExpressionEvaluator;
#endregion

namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
	/// <summary>
    /// Represent a wrapper for the TalreLio.Refactoring.ExpressionEvaluator.OverloadResolution 
    /// class.
	/// </summary>
	public sealed class OverloadResolutionWrapper
	{
		/// <summary>
		/// The private constructor stops instantiation, so the class is used only through its
		/// static method.
		/// </summary>
		private OverloadResolutionWrapper() {}

		public static IMethod FindBestMethod(MethodCollection methods, IExpression argumentListExpression)
		{
			return OverloadResolution.ApplicableFunctionMethod(methods, argumentListExpression);
		}
	}
}
