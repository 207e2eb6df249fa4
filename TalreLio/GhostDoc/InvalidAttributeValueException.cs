using TalreLio.LorvoLor;
using System;
using System.Runtime.Serialization;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Thrown when an attribute of a configuration tag has a value that cannot be read.
	/// </summary>
	[Serializable]
	public class InvalidAttributeValueException : FileFormatException
	{
		public InvalidAttributeValueException(string attributeName, string value)
			: base("Invalid value \"" + value + "\" of attribute \"" + attributeName + "\".") { }

		protected InvalidAttributeValueException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
