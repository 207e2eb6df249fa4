using TalreLio.LorvoLor;
using System;
using System.Runtime.Serialization;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Thrown when a configuration file holds a tag where another one was expected.
	/// </summary>
	[Serializable]
	public class InvalidTagException : FileFormatException
	{
		public InvalidTagException(string foundTagName) : base("Invalid tag \"" + foundTagName + "\".") { Tag = foundTagName; }

		public InvalidTagException(string expectedTagName, string foundTagName)
			: base("Invalid tag \"" + foundTagName + "\", expected \"" + expectedTagName + "\".") { Tag = foundTagName; }

		protected InvalidTagException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// The tag that was found.
		/// </summary>
		public string Tag { get; private set; }
	}
}
