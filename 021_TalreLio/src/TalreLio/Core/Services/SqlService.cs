/*
 * Offers static calls for reading, writing and creating records keyed by an integer id and a name,
 * grouped in transactions per project file. In the code shown, none of these calls keeps any
 * state. UseDB reports false, the value getters return -1 or null, the setters and transaction
 * calls have no effect, and every CreateRecord variant returns -1.
 */
using System.Data.SqlClient;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Services
{
	public sealed class SqlService : AbstractService
	{
		public SqlService()
		{
		}
		
		/// <summary>
		/// Fixed at false, so a caller that checks it before using the other calls never goes on to
		/// use them.
		/// </summary>
		public static bool UseDB
		{
			get { return false; }
		}
		
		public override void InitializeService()
		{
		}
		
		public override void UnloadService()
		{
		}
		
		public static void Clear()
		{
		}
		
		public static void BeginTransaction(IProjectFile projectFile)
		{
		}
		
		public static void EndTransaction()
		{
		}
		
		public static int GetIntValue(int id, string name)
		{
			return -1;
		}
		
		public static string GetStringValue(int id, string name)
		{
			return null;
		}

		public static void SetIntValue(int id, string name, int value)
		{
		}

		public static void SetStringValue(int id, string name, string value)
		{
		}
		
		/// <summary>
		/// The six positions describe a source span. The result is -1 whatever the span, as for
		/// every other Create call here.
		/// </summary>
		public static int CreateRecord(int beginLine, int beginColumn, int startOffset, int endLine, int endColumn, int endOffset)
		{
			return -1;
		}
		
		public static int CreateRecord(string name, IdentifierType type)
		{
			return -1;
		}

		public static int CreateRecord(string fullyQualifiedName, string name, IdentifierType type)
		{
			return -1;
		}
		
		public static int CreateTypeRecord(string fullyQualifiedName)
		{
			return -1;
		}

		public static int CreateProjectFileRecord(string name, string fullName)
		{
			return -1;
		}
		
		public static int CreateRecord(string fullyQualifiedName)
		{
			return -1;
		}

		public static int CreateMemberRecord(string fullyQualifiedName)
		{
			return -1;
		}
	}
}
