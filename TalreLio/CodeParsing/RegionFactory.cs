/*
 * Chooses a region implementation from the SqlService.UseDB flag. It returns a database-backed
 * SqlRegion when the flag is set and an in-memory SimpleRegion otherwise, both built from the same
 * six coordinates.
 */
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class RegionFactory
	{
		private RegionFactory()
		{
		}

		public static IRegion CreateRegion(int startLine, int startColumn, int startOffset, int endLine, int endColumn, int endOffset)
		{
			if (!SqlService.UseDB)
			{
				return new SimpleRegion(startLine, startColumn, startOffset, endLine, endColumn, endOffset);
			}
			return new SqlRegion(startLine, startColumn, startOffset, endLine, endColumn, endOffset);
		}
	}
}
