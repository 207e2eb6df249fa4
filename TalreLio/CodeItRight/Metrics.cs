/*
 * Holds summary, structure, count and object-oriented code metrics as plain settable properties,
 * with a public parameterless constructor so that a serializer can create and fill it.
 */
using System;
using System.Xml.Serialization;

namespace TalreLio.CodeItRight
{
	/// <summary>
	/// Main wrapper class for all metrics.
	/// </summary>
	[Serializable]
	public sealed class Metrics
	{
		/// <summary>
		/// Sets nothing, so every count starts at 0 and every average at 0.0 until assigned.
		/// </summary>
		public Metrics()
		{
		}

		/* Summary */
		public int CodeLineCount { get; set; }
		public int LineCount { get; set; }
		public int EmptyLineCount { get; set; }
		public int CommentLineCount { get; set; }
		public int AssemblyCount { get; set; }
		public int FileCount { get; set; }

		/* Structure */
		public int NamespaceCount { get; set; }
		public int TypeCount { get; set; }

		/* Object count */
		public int FieldCount { get; set; }
		public int EventCount { get; set; }
		public int MethodCount { get; set; }
		public int OperatorCount { get; set; }
		public int PropertyCount { get; set; }

		/* OO Metrics */
		public int CyclomaticComplexityMax { get; set; }
		/// <summary>
		/// Averages are double so they keep their fraction, while maxima stay int.
		/// </summary>
		public double CyclomaticComplexityAvg { get; set; }

		public int DepthOfInheritanceMax { get; set; }
		public double DepthOfInheritanceAvg { get; set; }
	}
}
