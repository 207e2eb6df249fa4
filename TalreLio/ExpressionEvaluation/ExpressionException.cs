using System;
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	/// <summary>
	/// An expression that cannot be evaluated; the message tells where the expression stands.
	/// </summary>
	public sealed class ExpressionException : Exception
	{
		public ExpressionException(string message)
			: base(message)
		{
		}

		public ExpressionException(IExpression expression, string message)
			: base(String.Format(CultureInfo.CurrentUICulture, ResolveErrorMessages.LocationFormat,
				message, expression.ProjectFile.FullName, expression.Region.StartLine, expression.Region.StartColumn))
		{
		}
	}
}
