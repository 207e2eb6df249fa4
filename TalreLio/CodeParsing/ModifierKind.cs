/*
 * Integer constants None, Single and Multiple; the private constructor stops instantiation.
 */
using System;

namespace CodeParsing
{
	internal sealed class ModifierKind
	{
		public const int None = 0;
		public const int Single = 1;
		public const int Multiple = 2;

		private ModifierKind()
		{
		}
	}
}
