using TalreLio.LorvoLor;
using System;
using System.Runtime.Serialization;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Thrown when a configuration tag lacks a required attribute.
	/// </summary>
	[Serializable]
	public class MissingAttributeException : FileFormatException
	{
		public MissingAttributeException(string attributeName, string tagName)
			: base("Attribute \"" + attributeName + "\" is missing in tag \"" + tagName + "\".") { }

		protected MissingAttributeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
