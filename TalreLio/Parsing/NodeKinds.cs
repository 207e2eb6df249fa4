namespace Parsing
{
	/// <summary>
	/// Node kind values.
	/// </summary>
	internal sealed class NodeKinds
	{
		public const int None = 0;
		public const int Class = 1;
		public const int Struct = 2;

		/// <summary>
		/// The private constructor keeps the class from being created; it only holds constants.
		/// </summary>
		private NodeKinds()
		{
		}
	}
}
