using TalreLio.LorvoLor;
using System;
using System.Runtime.Serialization;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Thrown when the configuration lacks what the engine needs, such as a matching rule.
	/// </summary>
	[Serializable]
	public class CorruptedConfigurationException : Exception
	{
		public CorruptedConfigurationException(string message) : base(message) { }

		protected CorruptedConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
