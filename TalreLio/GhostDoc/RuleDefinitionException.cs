using TalreLio.LorvoLor;
using System;
using System.Runtime.Serialization;

namespace TalreLio.GhostDoc{
	/// <summary>
	/// Represents errors in a rule definition.
	/// </summary>
	[Serializable]
	public class RuleDefinitionException : FileFormatException, ISerializable
	{
		#region Constructors
		/// <summary>
		/// Creates a new <b>RuleDefinitionException</b>.
		/// </summary>
		public RuleDefinitionException() : base("Error in rule definition.") { }

		/// <summary>
		/// Creates a new <b>RuleDefinitionException</b>.
		/// </summary>
		public RuleDefinitionException(string message) : base("Error in rule definition: " + message) { }

		/// <summary>
		/// Creates a new <see cref="RuleDefinitionException"/>.
		/// </summary>
		public RuleDefinitionException(Rule rule, string message) : base("Error in rule of type " + rule.GetType().FullName + " (ID: " + rule.ID + "):\n" + message) { }

		/// <summary>
		/// Creates a new <see cref="RuleDefinitionException"/>.
		/// </summary>
		public RuleDefinitionException(Type ruleType, string message) : base("Error in rule of type " + ruleType + ":\n" + message) { }

		/// <summary>
		/// Creates a new <b>RuleDefinitionException</b>.
		/// </summary>
		public RuleDefinitionException(String message,
			Exception innerException) : base(message, innerException) { }
	
		/// <summary>
		/// Creates a new <b>RuleDefinitionException</b>.
		/// </summary>
		protected RuleDefinitionException(SerializationInfo info,
			StreamingContext context) : base(info, context) { }
		#endregion
	}
}
