using System;
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	/// <summary>
	/// An identifier that cannot be resolved; the message tells where the identifier stands.
	/// </summary>
	public sealed class IdentifierErrorException : Exception
	{
		public IdentifierErrorException(IIdentifier identifier, string message)
			: base(String.Format(CultureInfo.CurrentUICulture, ResolveErrorMessages.LocationFormat,
				message, identifier.Name, identifier.Region.StartLine, identifier.Region.StartColumn))
		{
		}
	}
}
