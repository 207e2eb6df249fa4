using TalreLio.LorvoLor;
using System;
using System.Runtime.Serialization;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// The base of the errors met while reading a configuration or rule file.
	/// </summary>
	[Serializable]
	public class FileFormatException : Exception
	{
		public FileFormatException() { }

		public FileFormatException(string message) : base(message) { }

		public FileFormatException(string message, Exception innerException) : base(message, innerException) { }

		protected FileFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
