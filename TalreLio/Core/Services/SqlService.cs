using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using TalreLio.CodeObjectModel.Reflection;


namespace TalreLio.Core.Services
{
	/// <summary>
	/// Provides SQL services.
	/// </summary>
	public sealed class SqlService : AbstractService
	{
		#region Private fields

		private static string dbPath; //Path to the db file

		private static SQLiteConnection connection;
		private static Hashtable commands;
		private static SQLiteTransaction transaction;
		private static IProjectFile projectFile;
		private static bool useDB;

		#endregion


		#region Public properties

		/// <summary>
		/// Gets true if iformation is stored in DB.
		/// </summary>
		public static bool UseDB
		{
			get { return useDB; }
		}

		#endregion


		#region Private properties

		/// <summary>
		/// Gets a connection to the database.
		/// </summary>
		private static SQLiteConnection Connection
		{
			get
			{
				// With UseDB off the connection is never created, and every caller sees null or
				// the -1 and null fallbacks.
				if (useDB)
				{
					// Lazy creation: the first access makes a fresh temp database and prepares all
					// commands, and Clear sets this back to null so the next access starts over
					// with a new empty file.
					if (connection == null)
					{
						CheckFile();
						// Must follow CheckFile, because each command is created from the
						// connection opened there.
						InitCommands();
					}
				}

				return connection;
			}
		}

		#endregion


		#region Public methods

		/// <summary>
		/// Initializes the service.
		/// </summary>
		public override void InitializeService()
		{
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			// Read once at start-up; after this, changing the property has no effect until the
			// service is initialized again.
			useDB = propertyService.GetProperty<bool>("StoreInfoInDB", false);

			if (useDB)
			{
				ProjectService projectService = (ProjectService)ServiceManager.Services.GetService(
					typeof(ProjectService));
				// The handler is hooked only when the database is used, and UnloadService unhooks
				// it under the same condition.
				projectService.SolutionClosed += new SolutionEventHandler(projectService_SolutionClosed);
			}
		}

		/// <summary>
		/// Unloads the service.
		/// </summary>
		public override void UnloadService()
		{
			if (useDB)
			{
				ProjectService projectService = (ProjectService)ServiceManager.Services.GetService(
					typeof(ProjectService));
				projectService.SolutionClosed -= new SolutionEventHandler(projectService_SolutionClosed);

				Clear();
			}
		}

		/// <summary>
		/// Closes connection to the database and releases all memory.
		/// </summary>
		public static void Clear()
		{
			if (useDB)
			{
				// The transaction is disposed without a commit, so any work since the last
				// EndTransaction is rolled back.
				if (transaction != null)
				{
					transaction.Dispose();
					transaction = null;
				}

				if (commands != null)
				{
					// Commands hold references to the connection, so they are disposed before it.
					foreach (SQLiteCommand command in commands.Values)
					{
						command.Dispose();
					}
					commands.Clear();
					commands = null;
				}

				if (connection != null)
				{
					connection.Dispose();
					connection = null;
				}

				projectFile = null;

				// The file may still be locked or already gone; a failed delete is ignored so that
				// closing a solution or unloading never fails because of it.
				try
				{
					if (File.Exists(dbPath))
					{
						File.Delete(dbPath);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Begin a transaction.
		/// </summary>
		/// <param name="projectFile">Project file that will be passed to the current transaction.</param>
		public static void BeginTransaction(IProjectFile projectFile)
		{
			if (useDB)
			{
				// The project file is only kept for the current transaction and is cleared again
				// by Clear.
				SqlService.projectFile = projectFile;

				// Going through Connection opens the database on first use.
				transaction = Connection.BeginTransaction();
			}
		}

		/// <summary>
		/// Ends a transaction.
		/// </summary>
		public static void EndTransaction()
		{
			if (useDB)
			{
				// Calling this without an open transaction does nothing.
				if (transaction != null)
				{
					transaction.Commit();
					transaction = null;
				}
			}
		}

		/// <summary>
		/// Gets an integer value that is stored in a database.
		/// </summary>
		/// <param name="id">ID of the record.</param>
		/// <param name="name">Name of the command.</param>
		/// <returns>Integer value of the record.</returns>
		public static int GetIntValue(int id, string name)
		{
			// The command table exists only after Connection has been read once with UseDB on;
			// until then every read returns -1 without touching the database.
			if (commands != null)
			{
				// An unknown command name gives null from the Hashtable, and the next line then
				// throws a NullReferenceException rather than returning a fallback value.
				SQLiteCommand command = (SQLiteCommand)commands[name];

				// Every get command has @id as its only parameter, so index 0 always binds the
				// record id.
				command.Parameters[0].Value = id;

				// ExecuteScalar returns null when no row has the id, and Convert.ToInt32 turns
				// null into 0, so a missing record reads as 0 rather than -1.
				return Convert.ToInt32(command.ExecuteScalar());
			}

			return -1;
		}

		/// <summary>
		/// Gets a string value that is stored in a database.
		/// </summary>
		/// <param name="id">ID of the record.</param>
		/// <param name="name">Name of the command.</param>
		/// <returns>String value of the record.</returns>
		public static string GetStringValue(int id, string name)
		{
			// Reading Connection here opens the database and builds the commands on first use,
			// unlike GetIntValue, which relies on an earlier call having done so.
			if (Connection != null)
			{
				if (commands != null)
				{
					SQLiteCommand command = (SQLiteCommand)commands[name];

					command.Parameters[0].Value = id;

					// A missing record or a NULL column gives null from ExecuteScalar;
					// Convert.ToString turns null into an empty string here, so callers never get
					// null once the database is open.
					return Convert.ToString(command.ExecuteScalar());
				}
			}

			return null;
		}

		/// <summary>
		/// Changes an integer value of a record in the database.
		/// </summary>
		/// <param name="id">ID of the record.</param>
		/// <param name="name">Name of the record.</param>
		/// <param name="value">New value.</param>
		public static void SetIntValue(int id, string name, int value)
		{
			if (commands != null)
			{
				SQLiteCommand command = (SQLiteCommand)commands[name];

				// Set commands add @id before @value, so index 0 is the id and index 1 the new
				// value.
				command.Parameters[0].Value = id;
				command.Parameters[1].Value = value;

				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Changes a string value of a record in the database.
		/// </summary>
		/// <param name="id">ID of the record.</param>
		/// <param name="name">Name of the record.</param>
		/// <param name="value">New value.</param>
		public static void SetStringValue(int id, string name, string value)
		{
			if (commands != null)
			{
				SQLiteCommand command = (SQLiteCommand)commands[name];

				command.Parameters[0].Value = id;
				command.Parameters[1].Value = value;

				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Creates a new region record.
		/// </summary>
		/// <param name="beginLine">Begin line.</param>
		/// <param name="beginColumn">Begin column.</param>
		/// <param name="startOffset">Start offset.</param>
		/// <param name="endLine">End line.</param>
		/// <param name="endColumn">End column.</param>
		/// <param name="endOffset">End offset.</param>
		/// <returns>ID of the new record.</returns>
		public static int CreateRecord(int beginLine, int beginColumn, int startOffset, int endLine, int endColumn,
			int endOffset)
		{
			if (commands != null)
			{
				SQLiteCommand command = (SQLiteCommand)commands["Region.Create"];

				command.Parameters[0].Value = beginLine;
				command.Parameters[1].Value = beginColumn;
				command.Parameters[2].Value = startOffset;
				// Parameters are filled by position, not by name: index 3 is @endOffset and index
				// 4 is @endLine, matching the column order in the INSERT text, so endOffset is
				// written before endLine here even though the method signature lists it last.
				command.Parameters[3].Value = endOffset;
				command.Parameters[4].Value = endLine;
				command.Parameters[5].Value = endColumn;

				// The command text ends with SELECT last_insert_rowid(), so the scalar result is
				// the id of the row just inserted on this connection.
				return Convert.ToInt32(command.ExecuteScalar());
			}

			return -1;
		}

		/// <summary>
		/// Creates a new identifier record.
		/// </summary>
		/// <param name="name">Name of the identifier.</param>
		/// <param name="type">Type of the identifier.</param>
		/// <returns>ID of the new record.</returns>
		public static int CreateRecord(string name, IdentifierType type)
		{
			if (commands != null)
			{
				SQLiteCommand command = (SQLiteCommand)commands["Identifier.Create"];

				// Position 0 is @type and 1 is @name in the INSERT text, the reverse of this
				// method's parameter order; the values must follow the command's parameter order.
				command.Parameters[0].Value = type;
				command.Parameters[1].Value = name;

				return Convert.ToInt32(command.ExecuteScalar());
			}

			return -1;
		}

		/// <summary>
		/// Creates a new identifier record.
		/// </summary>
		/// <param name="fullyQualifiedName">Fully qualified name of the identifier.</param>
		/// <param name="name">Name of the identifier.</param>
		/// <param name="type">Type of the identifier.</param>
		/// <returns>ID of the new record.</returns>
		public static int CreateRecord(string fullyQualifiedName, string name, IdentifierType type)
		{
			if (commands != null)
			{
				SQLiteCommand command = (SQLiteCommand)commands["TypeIdentifier.Create"];

				// Same positional order as the identifier insert, with @fullyQualifiedName added
				// as the third parameter.
				command.Parameters[0].Value = type;
				command.Parameters[1].Value = name;
				command.Parameters[2].Value = fullyQualifiedName;

				return Convert.ToInt32(command.ExecuteScalar());
			}

			return -1;
		}

		/// <summary>
		/// Creates a new type record.
		/// </summary>
		/// <param name="fullyQualifiedName">Fully qualified name of the type.</param>
		/// <returns>ID of the new record.</returns>
		public static int CreateTypeRecord(string fullyQualifiedName)
		{
			if (commands != null)
			{
				SQLiteCommand command = (SQLiteCommand)commands["Type.Create"];

				command.Parameters[0].Value = fullyQualifiedName;

				return Convert.ToInt32(command.ExecuteScalar());
			}

			return -1;
		}

		/// <summary>
		/// Creates a new project file record.
		/// </summary>
		/// <param name="name">Name of the project file.</param>
		/// <param name="fullName">Full name of the project file.</param>
		/// <returns>ID of the new record.</returns>
		public static int CreateProjectFileRecord(string name, string fullName)
		{
			// As with GetStringValue, touching Connection creates the database file and the
			// command table on first use; the other Create methods return -1 until something has
			// done this.
			if (Connection != null)
			{
				if (commands != null)
				{
					SQLiteCommand command = (SQLiteCommand)commands["ProjectFile.Create"];

					command.Parameters[0].Value = name;
					command.Parameters[1].Value = fullName;

					return Convert.ToInt32(command.ExecuteScalar());
				}
			}

			return -1;
		}

		/// <summary>
		/// Creates a new return type record.
		/// </summary>
		/// <param name="fullyQualifiedName">Fully qualified name of the identifier return type.</param>
		/// <returns>ID of the new record.</returns>
		public static int CreateRecord(string fullyQualifiedName)
		{
			if (commands != null)
			{
				SQLiteCommand command = (SQLiteCommand)commands["ReturnType.Create"];

				command.Parameters[0].Value = fullyQualifiedName;

				return Convert.ToInt32(command.ExecuteScalar());
			}

			return -1;
		}

		/// <summary>
		/// Creates a new member record.
		/// </summary>
		/// <param name="fullyQualifiedName">Fully qualified name of the member.</param>
		/// <returns>ID of the new record.</returns>
		public static int CreateMemberRecord(string fullyQualifiedName)
		{
			if (commands != null)
			{
				SQLiteCommand command = (SQLiteCommand)commands["Member.Create"];

				command.Parameters[0].Value = fullyQualifiedName;

				return Convert.ToInt32(command.ExecuteScalar());
			}

			return -1;
		}

		#endregion


		#region Private methods

		/// <summary>
		/// Creates a command that retrieves a simple value from the database.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="columnName">Name of the column.</param>
		/// <returns>New command.</returns>
		private static SQLiteCommand CreateGetCommand(String tableName, String columnName)
		{
			SQLiteCommand command = Connection.CreateCommand();

			// Table and column names are inserted into the SQL text because they cannot be bound
			// as parameters; only the fixed names from InitCommands are passed in.
			command.CommandText = String.Format("SELECT [{0}] FROM [{1}] WHERE ID = @id", columnName, tableName);
			// The id is bound as a 64-bit value to match SQLite row ids, while the public methods
			// take an int.
			command.Parameters.Add("@id", DbType.Int64);

			return command;
		}

		/// <summary>
		/// Creates a command that updates a simple value in the database.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="type">Type of the valie to update.</param>
		/// <returns>New command.</returns>
		private static SQLiteCommand CreateSetCommand(String tableName, String columnName, DbType type)
		{
			SQLiteCommand command = Connection.CreateCommand();

			// The format arguments are column then table, so {1} is the table and {0} the column.
			command.CommandText = String.Format("UPDATE [{1}] SET [{0}] = @value WHERE ID = @id", columnName,
				tableName);
			command.Parameters.Add("@id", DbType.Int64);
			command.Parameters.Add("@value", type);

			return command;
		}

		/// <summary>
		/// Creates a command that inserts a new region record to the database.
		/// </summary>
		/// <returns>New command.</returns>
		private static SQLiteCommand CreateRegionCommand()
		{
			SQLiteCommand command = Connection.CreateCommand();

			command.CommandText = @"INSERT INTO [Region] ([StartLine], [StartColumn], [StartOffset], [EndOffset], " +
				@"[EndLine], [EndColumn]) VALUES (@startLine, @startColumn, @startOffset, @endOffset, @endLine, " +
				@"@endColumn);SELECT last_insert_rowid();";
			command.Parameters.Add("@startLine", DbType.Int32);
			command.Parameters.Add("@startColumn", DbType.Int32);
			command.Parameters.Add("@startOffset", DbType.Int32);
			command.Parameters.Add("@endOffset", DbType.Int32);
			command.Parameters.Add("@endLine", DbType.Int32);
			command.Parameters.Add("@endColumn", DbType.Int32);

			return command;
		}

		/// <summary>
		/// Creates a command that inserts a new identifier record to the database.
		/// </summary>
		/// <returns>New command.</returns>
		private static SQLiteCommand CreateIdentifierCommand()
		{
			SQLiteCommand command = Connection.CreateCommand();

			command.CommandText =
				"INSERT INTO [Identifier] ([Type], [Name]) VALUES (@type, @name);SELECT last_insert_rowid();";
			command.Parameters.Add("@type", DbType.Int32);
			command.Parameters.Add("@name", DbType.String);

			return command;
		}

		/// <summary>
		/// Creates a command that inserts a new type identifier record to the database.
		/// </summary>
		/// <returns>New command.</returns>
		private static SQLiteCommand CreateTypeIdentifierCommand()
		{
			SQLiteCommand command = Connection.CreateCommand();

			command.CommandText = "INSERT INTO [TypeIdentifier] ([Type], [Name], [FullyQualifiedName]) " +
				"VALUES (@type, @name, @fullyQualifiedName);SELECT last_insert_rowid();";
			command.Parameters.Add("@type", DbType.Int32);
			command.Parameters.Add("@name", DbType.String);
			command.Parameters.Add("@fullyQualifiedName", DbType.String);

			return command;
		}

		/// <summary>
		/// Creates a command that inserts a new return type record to the database.
		/// </summary>
		/// <returns>New command.</returns>
		private static SQLiteCommand CreateReturnTypeCommand()
		{
			SQLiteCommand command = Connection.CreateCommand();

			command.CommandText =
				"INSERT INTO [ReturnType] ([FullyQualifiedName]) VALUES (@fullyQualifiedName);" +
				"SELECT last_insert_rowid();";
			command.Parameters.Add("@fullyQualifiedName", DbType.String);

			return command;
		}

		/// <summary>
		/// Creates a command that inserts a new type record to the database.
		/// </summary>
		/// <returns>New command.</returns>
		private static SQLiteCommand CreateTypeCommand()
		{
			SQLiteCommand command = Connection.CreateCommand();

			command.CommandText = "INSERT INTO [Type] ([FullyQualifiedName]) VALUES (@fullyQualifiedName);" +
				"SELECT last_insert_rowid();";
			command.Parameters.Add("@fullyQualifiedName", DbType.String);

			return command;
		}

		/// <summary>
		/// Creates a command that inserts a new project file record to the database.
		/// </summary>
		/// <returns>New command.</returns>
		private static SQLiteCommand CreateProjectFileCommand()
		{
			SQLiteCommand command = Connection.CreateCommand();

			command.CommandText = "INSERT INTO [ProjectFile] ([Name], [FullName]) " +
				"VALUES (@name, @fullName);SELECT last_insert_rowid();";
			command.Parameters.Add("@name", DbType.String);
			command.Parameters.Add("@fullName", DbType.String);

			return command;
		}

		/// <summary>
		/// Creates a command that inserts a new member record to the database.
		/// </summary>
		/// <returns>New command.</returns>
		private static SQLiteCommand CreateMemberCommand()
		{
			SQLiteCommand command = Connection.CreateCommand();

			command.CommandText =
				"INSERT INTO [Member] ([FullyQualifiedName]) VALUES (@fullyQualifiedName);" +
				"SELECT last_insert_rowid();";
			command.Parameters.Add("@fullyQualifiedName", DbType.String);

			return command;
		}

		/// <summary>
		/// Creates the database file and opens a connection to it.
		/// </summary>
		private static void CheckFile()
		{
			// Every new connection gets its own new temp copy of the empty database, so nothing is
			// kept from an earlier session.
			dbPath = GetTempFile();

			// Open the database
			CultureInfo culture = CultureInfo.CurrentCulture;
			string format = "Data Source={0}";
			// The path comes from the temp folder and is written into the connection string
			// without quoting.
			string connectionString = String.Format(culture, format, dbPath);
			connection = new SQLiteConnection(connectionString);
			connection.Open();
		}

		/// <summary>
		/// Creates SQL commands.
		/// </summary>
		private static void InitCommands()
		{
			// Keys follow the pattern "Table.Get.Column", "Table.Set.Column" or "Table.Create";
			// callers pass these strings as the name argument. Adding a duplicate key throws.
			commands = new Hashtable();

			// Get commands for type Region
			commands.Add("Region.Get.StartLine", CreateGetCommand("Region", "StartLine"));
			commands.Add("Region.Get.StartColumn", CreateGetCommand("Region", "StartColumn"));
			commands.Add("Region.Get.EndLine", CreateGetCommand("Region", "EndLine"));
			commands.Add("Region.Get.EndColumn", CreateGetCommand("Region", "EndColumn"));
			commands.Add("Region.Get.StartOffset", CreateGetCommand("Region", "StartOffset"));
			commands.Add("Region.Get.EndOffset", CreateGetCommand("Region", "EndOffset"));
			commands.Add("Region.Get.Length", CreateGetCommand("Region", "Length"));

			// Set commands for type Region
			commands.Add("Region.Set.StartLine", CreateSetCommand("Region", "StartLine", DbType.Int32));
			commands.Add("Region.Set.StartColumn", CreateSetCommand("Region", "StartColumn", DbType.Int32));
			commands.Add("Region.Set.EndLine", CreateSetCommand("Region", "EndLine", DbType.Int32));
			commands.Add("Region.Set.EndColumn", CreateSetCommand("Region", "EndColumn", DbType.Int32));
			commands.Add("Region.Set.StartOffset", CreateSetCommand("Region", "StartOffset", DbType.Int32));
			commands.Add("Region.Set.EndOffset", CreateSetCommand("Region", "EndOffset", DbType.Int32));
			commands.Add("Region.Set.Length", CreateSetCommand("Region", "Length", DbType.Int32));

			// Get commands for type Identifier
			commands.Add("Identifier.Get.Type", CreateGetCommand("Identifier", "Type"));
			commands.Add("Identifier.Get.Name", CreateGetCommand("Identifier", "Name"));

			// Set commands for type Identifier
			commands.Add("Identifier.Set.Type", CreateSetCommand("Identifier", "Type", DbType.Int32));
			commands.Add("Identifier.Set.Name", CreateSetCommand("Identifier", "Name", DbType.String));

			// Get commands for type TypeIdentifier
			commands.Add("TypeIdentifier.Get.FullyQualifiedName",
				CreateGetCommand("TypeIdentifier", "FullyQualifiedName"));

			// Set commands for type TypeIdentifier
			commands.Add("TypeIdentifier.Set.FullyQualifiedName",
				CreateSetCommand("TypeIdentifier", "FullyQualifiedName", DbType.String));

			// Get commands for type ReturnType
			commands.Add("ReturnType.Get.FullyQualifiedName", CreateGetCommand("ReturnType", "FullyQualifiedName"));

			// Set commands for type ReturnType
			commands.Add("ReturnType.Set.FullyQualifiedName",
				CreateSetCommand("ReturnType", "FullyQualifiedName", DbType.String));

			// Get commands for type Member
			commands.Add("Member.Get.FullyQualifiedName", CreateGetCommand("Member", "FullyQualifiedName"));

			// Set commands for type Member
			commands.Add("Member.Set.FullyQualifiedName", CreateSetCommand("Member", "FullyQualifiedName", DbType.String));

			// Get commands for type Type
			commands.Add("Type.Get.FullyQualifiedName", CreateGetCommand("Type", "FullyQualifiedName"));

			// Set commands for type Type
			commands.Add("Type.Set.FullyQualifiedName", CreateSetCommand("Type", "FullyQualifiedName", DbType.String));

			// Get commands for type ProjectFile
			commands.Add("ProjectFile.Get.Name", CreateGetCommand("ProjectFile", "Name"));
			commands.Add("ProjectFile.Get.FullName", CreateGetCommand("ProjectFile", "FullName"));

			// Set commands for type ProjectFile
			commands.Add("ProjectFile.Set.FullName", CreateSetCommand("ProjectFile", "FullName", DbType.String));

			// Create commands
			commands.Add("Region.Create", CreateRegionCommand());
			commands.Add("Identifier.Create", CreateIdentifierCommand());
			commands.Add("TypeIdentifier.Create", CreateTypeIdentifierCommand());
			commands.Add("ReturnType.Create", CreateReturnTypeCommand());
			commands.Add("Member.Create", CreateMemberCommand());
			commands.Add("Type.Create", CreateTypeCommand());
			commands.Add("ProjectFile.Create", CreateProjectFileCommand());
		}

		//Gets a string with a full path to a temporary file that holds an empty database.
		private static String GetTempFile()
		{
			//Name of the temp file
			string path = Path.GetTempFileName();

			// The resource bytes are the empty database template; copying them over the file made
			// by GetTempFileName gives a database that already has the tables the commands use.
			MemoryStream file = new MemoryStream(ErrorReporting.ResourceStrings.EmptyDb);

			// OpenOrCreate together with a template at least as long as the zero-length temp file
			// means the whole file is replaced by the template bytes.
			using (Stream outputStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
			{
				// The copy runs in 32 KB chunks until Read returns 0, at the end of the template.
				byte[] fileBytes = new byte[32768];
				int bytesRead;
				while ((bytesRead = file.Read(fileBytes, 0, fileBytes.Length)) > 0)
				{
					outputStream.Write(fileBytes, 0, bytesRead);
				}
			}
			file.Dispose();
			file.Close();

			return path;
		}

		#endregion


		#region Event controllers

		private void projectService_SolutionClosed(object sender, SolutionEventArgs e)
		{
			Clear();
		}

		#endregion
	}
}
