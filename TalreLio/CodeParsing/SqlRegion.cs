/*
 * Stores a region's coordinates as a database record through SqlService rather than in fields. The
 * constructor creates the record and keeps its id. Every property get or set is then a separate
 * SqlService call, keyed by that id and a named query string such as Region.Get.StartLine.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
namespace CodeParsing
{
	internal sealed class SqlRegion : RegionBase
	{
		/// <summary>
		/// Stays -1 until the constructor stores the id returned by CreateRecord.
		/// </summary>
		private int _recordID = -1;

		public override int StartLine
		{
			get
			{
				return SqlService.GetIntValue(_recordID, "Region.Get.StartLine");
			}
			set
			{
				SqlService.SetIntValue(_recordID, "Region.Set.StartLine", value);
			}
		}

		public override int StartColumn
		{
			get
			{
				return SqlService.GetIntValue(_recordID, "Region.Get.StartColumn");
			}
			set
			{
				SqlService.SetIntValue(_recordID, "Region.Set.StartColumn", value);
			}
		}

		public override int EndLine
		{
			get
			{
				return SqlService.GetIntValue(_recordID, "Region.Get.EndLine");
			}
			set
			{
				SqlService.SetIntValue(_recordID, "Region.Set.EndLine", value);
			}
		}

		public override int EndColumn
		{
			get
			{
				return SqlService.GetIntValue(_recordID, "Region.Get.EndColumn");
			}
			set
			{
				SqlService.SetIntValue(_recordID, "Region.Set.EndColumn", value);
			}
		}

		public override int StartOffset
		{
			get
			{
				return SqlService.GetIntValue(_recordID, "Region.Get.StartOffset");
			}
			set
			{
				SqlService.SetIntValue(_recordID, "Region.Set.StartOffset", value);
			}
		}

		public override int EndOffset
		{
			get
			{
				return SqlService.GetIntValue(_recordID, "Region.Get.EndOffset");
			}
			set
			{
				SqlService.SetIntValue(_recordID, "Region.Set.EndOffset", value);
			}
		}

		public override int Length
		{
			get
			{
				return SqlService.GetIntValue(_recordID, "Region.Get.Length");
			}
			set
			{
				SqlService.SetIntValue(_recordID, "Region.Set.Length", value);
			}
		}

		/// <summary>
		/// Length is not passed to CreateRecord, so a new record's Length must be set separately,
		/// as Clone does.
		/// </summary>
		public SqlRegion(int startLine, int startColumn, int startOffset, int endLine, int endColumn, int endOffset): base()
		{
			_recordID = SqlService.CreateRecord(startLine, startColumn, startOffset, endLine, endColumn, endOffset);
		}

		public override IRegion Clone()
		{
			// Reads the six coordinates back from the database and creates a new record from them.
			// The copy therefore refers to its own record id rather than sharing this one.
			SqlRegion sqlRegion = new SqlRegion(StartLine, StartColumn, StartOffset, EndLine, EndColumn, EndOffset);
			// Copied last because CreateRecord takes no length.
			sqlRegion.Length = Length;
			return sqlRegion;
		}
	}
}
