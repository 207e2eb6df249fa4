using TalreLio.LorvoLor;
using System;
using System.Runtime.Serialization;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Thrown when a configuration file has a format version this build cannot read.
	/// </summary>
	[Serializable]
	public class InvalidVersionException : FileFormatException
	{
		public InvalidVersionException(Version foundVersion, Version supportedVersion)
			: base("Format version " + foundVersion + " is not supported (supported up to " + supportedVersion + ").") { }

		protected InvalidVersionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
