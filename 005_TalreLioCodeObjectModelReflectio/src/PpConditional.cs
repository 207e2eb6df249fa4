/*
 * Holds the SkipSection and PpSectionProcessed flags for one PreprocessingConditionalStack entry,
 * which clones entries when it copies its array.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class PpConditional : ICloneable
	{
		public bool SkipSection;
		public bool PpSectionProcessed;

		public PpConditional(bool skipSection, bool ppSectionProcessed)
		{
			SkipSection = skipSection;
			PpSectionProcessed = ppSectionProcessed;
		}

		public object Clone()
		{
			// A shallow copy is enough because both fields are booleans.
			return MemberwiseClone();
		}
	}
}
