/*
 * Records code-analysis statistics in a SQLite database kept in the shared folder and reads them
 * back as DataTables. The SQLiteConnection property opens the database on first use, creating the
 * file from embedded bytes when it does not exist yet. It also fills a static cache of prepared
 * commands bound to that connection. UpdateStatistics parses semicolon-separated project and rule
 * records and writes each batch in its own transaction, then closes the connection and drops the
 * cache, so the next access reopens both. GetStatisticsRules first rebuilds the Rule table from
 * the rule service when the table is empty or its row count disagrees with the service, then
 * returns rule statistics joined to rule details.
 */
#region Using Directives

using System;
using System.Resources;
using System.Globalization;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Data.SQLite;

using TalreLio.Core;
using TalreLio.Core.Services;

using TalreLio.CodeObjectModel;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;

#endregion

namespace Analysis
{
	internal sealed class StatisticsStore
	{
	    private const string FileName = "Statistics.db";
	    private const string ResName = "TalreLio.CodeItRight.Resources.Statistics.db";
    
	    /// <summary>
	    /// Shared by every instance; null means closed, and the SQLiteConnection property reopens
	    /// it on the next access.
	    /// </summary>
	    private static SQLiteConnection _sqLiteConnection = null;
	    /// <summary>
	    /// Cache of prepared commands keyed by names such as "StatisticsRule.Insert"; each command
	    /// is bound to the connection open when the cache was built, so the cache is rebuilt with
	    /// every reopen.
	    /// </summary>
	    private static Hashtable _listSQLiteCommand = null;
	    
	    #region Properties
	    
	    /// <summary>
	    /// Opens the database and builds the command cache in one step; callers test the result for
	    /// null, which is what they get when no usable database path is found.
	    /// </summary>
	    private SQLiteConnection SQLiteConnection
	    {
		get
		{
		    if (_sqLiteConnection == null)
		    {
			var fullFn = GetCacheFileName();
			if (fullFn != null)
			{
			    // GetCacheFileName returns an empty string when the shared folder is unset or does
			    // not exist, which leaves the connection null.
			    if (fullFn.Length > 0)
			    {
				_sqLiteConnection = new SQLiteConnection(string.Format(CultureInfo.InvariantCulture, "Data Source={0}", fullFn));
				if (_sqLiteConnection != null)
				{
				    _sqLiteConnection.Open();
				    // Must come after the assignment and Open above, because every command builder
				    // reads _sqLiteConnection.
				    InitializeSQLiteCommands();
				}
			    }
			}
		    }
		    
		    return _sqLiteConnection;
		}
	    }
	    
	    #endregion
    
	    /// <summary>
	    /// Holds exception text across calls on this instance; UpdateStatistics returns it.
	    /// </summary>
	    private string strException = string.Empty;
	    
	    public StatisticsStore()
	    {}
	    
	    /// <summary>
	    /// Writes project records first and rule records second. Each helper catches its own
	    /// failures, rolls back only its own batch and overwrites strException with that error. A
	    /// bad project batch therefore does not stop the rule batch, and a rule failure's text
	    /// replaces a project failure's text.
	    /// </summary>
	    public string UpdateStatistics(string strProjectStat, string strRuleStat)
	    {
		try
		{
		    AddStatisticsProject(strProjectStat);
		    AddStatisticsRule(strRuleStat);
		}
		catch(Exception ex)
		{
		    // Reached only for failures outside the helpers' own try blocks, such as opening the
		    // database or beginning a transaction; this appends to the text rather than replacing
		    // it.
		    strException = string.Concat(strException, ex);
		    var handledEx = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
		    handledEx.LogHandler(string.Concat("CirEEClientStatistics -> UpdateStatistics, projectStat: ",
												strProjectStat, ", ruleStat: ", strRuleStat));
		    handledEx.LogExceptionHandler(ex);
		
		}
		finally
		{
		    // Closing and nulling both statics gives each update a fresh connection and command
		    // cache; cached commands would otherwise stay bound to the closed connection.
		    if (_sqLiteConnection != null)
		    {
			_sqLiteConnection.Close();
			_sqLiteConnection = null;
		    }
		    
		    if (_listSQLiteCommand != null)
		    {
			_listSQLiteCommand.Clear();
			_listSQLiteCommand = null;
		    }
		}

		return strException;
	    }
	    
	    /// <summary>
	    /// Each non-empty segment is RuleId,Violations,Fixes,Failed,ProjectName with an optional
	    /// sixth yyyy-MM-dd date. Example: "R1,3,1,0,App" adds or merges a row for rule R1 in
	    /// project App dated today.
	    /// </summary>
	    private void AddStatisticsRule(string strRuleStat)
	    {
		if (SQLiteConnection != null)
		{
		    SQLiteTransaction aTransaction = SQLiteConnection.BeginTransaction();
		    
		    try
		    {
			var segments = strRuleStat.Split(';');
			if((segments != null) && (segments.Length > 0))
			{
			    var ruleId = string.Empty;
			    var violations = 0;
			    var fixes = 0;
			    var failed = 0;
			    var projectName = string.Empty;

			    var maxCount = segments.Length;
			    if(maxCount > 0)
			    {
				foreach(string statParams in segments)
				{
				    // Skips empty segments, such as the one after a trailing semicolon.
				    if (statParams.Length > 0)
				    {
					var statRuleParams = statParams.Split(',');
					// Segments with fewer than five fields are ignored without error; a
					// non-numeric count or a null input string throws and rolls back the whole
					// batch.
					if((statRuleParams != null) && (statRuleParams.Length >= 5))
					{
					    ruleId = statRuleParams[0];
					    violations = Convert.ToInt32(statRuleParams[1]);
					    fixes = Convert.ToInt32(statRuleParams[2]);
					    failed = Convert.ToInt32(statRuleParams[3]);
					    projectName = statRuleParams[4];
					    
					    var theDate = DateTime.Now;
					    // The date is read only when there are exactly six fields; seven or more
					    // fall back to the current date. ParseExact throws on any other format,
					    // which rolls back the batch.
					    if(statRuleParams.Length == 6) theDate = DateTime.ParseExact(statRuleParams[5], "yyyy-MM-dd", CultureInfo.InvariantCulture);
					    
					    var year = Convert.ToInt32(theDate.Year);
					    var month = Convert.ToInt32(theDate.Month);
					    var day = Convert.ToInt32(theDate.Day);

					    InsertRecord(ruleId, violations, fixes, failed, projectName, year, month, day);
					}
				    }
				}
			    }
			}
		    }
		    catch (Exception ex)
		    {
			// Setting the transaction to null keeps the finally block from committing after the
			// rollback.
			strException = Convert.ToString(ex);
			if (aTransaction != null)
			{
			    aTransaction.Rollback();
			    aTransaction = null;
			}
		    }
		    finally
		    {
			if (aTransaction != null)
			{
			    // Processes pending Windows messages before the commit.
			    Application.DoEvents();
			    aTransaction.Commit();
			}
		    }
		}
	    }
	    
	    /// <summary>
	    /// Each segment is ProjectName,Lines,Files,ComputerName, or
	    /// ProjectName,Lines,Files,yyyy-MM-dd,ComputerName. Unlike rule records, every valid
	    /// segment inserts a new row and nothing is merged.
	    /// </summary>
	    private void AddStatisticsProject(string strProjectStat)
	    {
		if (SQLiteConnection != null)
		{
		    SQLiteTransaction aTransaction = SQLiteConnection.BeginTransaction();
		    
		    try
		    {
			var segments = strProjectStat.Split(';');
			if((segments != null) && (segments.Length > 0))
			{
			    var projectName = string.Empty;
			    var lines = 0;
			    var files = 0;
			    var computerName = string.Empty;

			    var maxCount = segments.Length;
			    if(maxCount > 0)
			    {
				const string sInsProjectSql = "INSERT INTO StatisticsProject([ProjectName], [Lines], [Files], [ComputerName], [Year], [Month], [Day]) VALUES (@ProjectName, @Lines, @Files, @ComputerName, @Year, @Month, @Day);";
				
				// One command serves every segment; its parameters are cleared and added again for
				// each row.
				var sqlCommand = new SQLiteCommand(SQLiteConnection);
				sqlCommand.CommandText = sInsProjectSql;
				foreach(string statParams in segments)
				{
				    if (statParams.Length > 0)
				    {
					var segmentPs = statParams.Split(',');
					if((segmentPs != null) && (segmentPs.Length >= 4))
					{
					    projectName = segmentPs[0];
					    lines = Convert.ToInt32(segmentPs[1]);
					    files = Convert.ToInt32(segmentPs[2]);
					    var theDate = DateTime.Now;
					    
					    // The field count picks the layout. With exactly five fields the date is
					    // at index 3 and the computer name at 4; with four, or six or more, index
					    // 3 is the computer name and the date is today. Example: "App,1200,35,PC1"
					    // stores 1200 lines, 35 files and computer PC1 under today's year, month
					    // and day.
					    if(segmentPs.Length == 5) 
					    {
						theDate = DateTime.ParseExact(segmentPs[3], "yyyy-MM-dd", CultureInfo.InvariantCulture);
						computerName = segmentPs[4];
					    }
					    else {
						computerName = segmentPs[3];
					    }
					    
					    var year = Convert.ToInt32(theDate.Year);
					    var month = Convert.ToInt32(theDate.Month);
					    var day = Convert.ToInt32(theDate.Day);
					    
					    sqlCommand.Parameters.Clear();
					    sqlCommand.Parameters.AddWithValue("@ProjectName", projectName);
					    sqlCommand.Parameters.AddWithValue("@Lines", lines);
					    sqlCommand.Parameters.AddWithValue("@Files", files);
					    sqlCommand.Parameters.AddWithValue("@ComputerName", computerName);
					    sqlCommand.Parameters.AddWithValue("@Year", year);
					    sqlCommand.Parameters.AddWithValue("@Month", month);
					    sqlCommand.Parameters.AddWithValue("@Day", day);
					    var nRowAffected = sqlCommand.ExecuteNonQuery();
					}
				    }
				}
			    }
			}
		    }
		    catch (Exception ex)
		    {
			strException = Convert.ToString(ex);
			if (aTransaction != null)
			{
			    aTransaction.Rollback();
			    aTransaction = null;
			}
		    }
		    finally
		    {
			if (aTransaction != null)
			{
			    aTransaction.Commit();
			}
		    }
		}
	    }
	    
	    /// <summary>
	    /// Returns the database path in the shared folder, or an empty string when that folder is
	    /// unset or does not exist. An existing file is returned as it is, so stored statistics are
	    /// kept. Otherwise the embedded database bytes are written to a temp file in 32 KB chunks
	    /// and copied to that path.
	    /// </summary>
	    private static string GetCacheFileName()
	    {
		var cacheFileName = string.Empty;
		
		var sharedFolder = TalreLio.Core.Constants.Folder.SharedFolder;
		if (sharedFolder != null)
		{
		    if (sharedFolder.Length > 0)
		    {
			if (Directory.Exists(sharedFolder))
			{
			    cacheFileName = Path.Combine(sharedFolder, FileName);
			    if(File.Exists(cacheFileName)) return cacheFileName;
			
			    var tmpFileName = Path.GetTempFileName();
			    
			    var executingAssembly = Assembly.GetExecutingAssembly();
			    var aDBStream = new MemoryStream(IconResources.StatisticsDB);
			    try
			    {
				if(aDBStream != null)
				{
				    using(Stream aDBStreamMain = new FileStream(tmpFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
				    {
					if(aDBStreamMain != null)
					{
					    // 32K byte read
					    byte[] dbdata = new byte[32768];
					    int bytesRead;
					    while ((bytesRead = aDBStream.Read(dbdata, 0, dbdata.Length)) > 0)
					    {
						aDBStreamMain.Write(dbdata, 0, bytesRead);
					    }
					}
				    }
				}
			    }
			    finally 
			    {
				if(aDBStream != null)
				    aDBStream.Close();
			    }
			    File.Copy(tmpFileName, cacheFileName);
			}
		    }
		}

		return cacheFileName;
	    }
	    
	    /// <summary>
	    /// Every command is created against _sqLiteConnection, so this runs only after the
	    /// connection is open. The methods below look commands up by these exact key strings.
	    /// </summary>
	    private static void InitializeSQLiteCommands()
	    {
		_listSQLiteCommand = new Hashtable();
		
		_listSQLiteCommand.Add("Rule.SelectCount", GetRuleSelectCount());
		_listSQLiteCommand.Add("Rule.DeleteAll", GetRuleDeleteAll());
		_listSQLiteCommand.Add("StatisticsRuleDS.SelectAll", GetStatisticsRuleDS_SelectAll());
		_listSQLiteCommand.Add("StatisticsRuleDS.Select", GetStatisticsRuleDS_Select());
		_listSQLiteCommand.Add("StatisticsProjectDS.Select", GetStatisticsProjectDS_Select());
		
		_listSQLiteCommand.Add("StatisticsRule.Select", GetStatisticsRule_Select());
		_listSQLiteCommand.Add("StatisticsRule.Insert", GetStatisticsRule_Insert());
		_listSQLiteCommand.Add("StatisticsRule.Update", GetStatisticsRule_Update());
	    }
	    
	    #region SQLite Commands
	    
	    private static SQLiteCommand GetRuleSelectCount()
	    {
		const string sqlSelect = "SELECT count(*) FROM [Rule]";
		
		var sqlCommand = new SQLiteCommand(_sqLiteConnection); 
		sqlCommand.CommandText = sqlSelect;

		return sqlCommand;
	    }
	    
	    private static SQLiteCommand GetRuleDeleteAll()
	    {
		const string sqlDelete = "DELETE FROM [Rule]";
		
		var sqlCommand = new SQLiteCommand(_sqLiteConnection); 
		sqlCommand.CommandText = sqlDelete;

		return sqlCommand;
	    }
	    
	    private static SQLiteCommand GetStatisticsRuleDS_SelectAll()
	    {
		const string sqlSelect = "SELECT count(*) FROM [StatisticsRule]";
		
		var sqlCommand = new SQLiteCommand(_sqLiteConnection); 
		sqlCommand.CommandText = sqlSelect;

		return sqlCommand;
	    }
	    
	    /// <summary>
	    /// The left join keeps statistics rows whose RuleId has no match in Rule, with null Rule
	    /// columns for them.
	    /// </summary>
	    private static SQLiteCommand GetStatisticsRuleDS_Select()
	    {
		const string sqlSelect = "SELECT [StatisticsRule].*, [Rule].* FROM [StatisticsRule] LEFT JOIN [Rule] ON [StatisticsRule].RuleId = [Rule].RuleId";
		
		var sqlCommand = new SQLiteCommand(_sqLiteConnection); 
		sqlCommand.CommandText = sqlSelect;

		return sqlCommand;
	    }
	    
	    private static SQLiteCommand GetStatisticsProjectDS_Select()
	    {
		const string sqlSelect = "SELECT * FROM [StatisticsProject]";
		
		var sqlCommand = new SQLiteCommand(_sqLiteConnection); 
		sqlCommand.CommandText = sqlSelect;

		return sqlCommand;
	    }
	    
	    /// <summary>
	    /// Finds the single row for one rule, project and calendar day;
	    /// InsertOrUpdateExistingRecord relies on this key to merge counts.
	    /// </summary>
	    private static SQLiteCommand GetStatisticsRule_Select()
	    {
		const string sqlSelect = "SELECT [ID], [Violations], [Fixes], [Failed] FROM [StatisticsRule] WHERE [RuleId] = @RuleId AND [ProjectName] = @ProjectName AND [Year] = @Year AND [Month] = @Month AND [Day] = @Day LIMIT 1;";
		
		var sqlCommand = new SQLiteCommand(_sqLiteConnection); 
		sqlCommand.CommandText = sqlSelect;
		
		sqlCommand.Parameters.Add("@RuleId", DbType.String);
		sqlCommand.Parameters.Add("@ProjectName", DbType.String);
		sqlCommand.Parameters.Add("@Year", DbType.Int16);
		sqlCommand.Parameters.Add("@Month", DbType.Int16);
		sqlCommand.Parameters.Add("@Day", DbType.Int16);

		return sqlCommand;
	    }
	    
	    /// <summary>
	    /// InsertRecord sets these parameters by index, so their order here must match the order
	    /// used there.
	    /// </summary>
	    private static SQLiteCommand GetStatisticsRule_Insert()
	    {
		const string sqlInsert = "INSERT INTO [StatisticsRule] ([RuleId], [Violations], [Fixes], [Failed], [ProjectName], [Year], [Month], [Day]) VALUES (@RuleId, @Violations, @Fixes, @Failed, @ProjectName, @Year, @Month, @Day);SELECT last_insert_rowid();";
		
		var sqlCommand = new SQLiteCommand(_sqLiteConnection); 
		sqlCommand.CommandText = sqlInsert;

		sqlCommand.Parameters.Add("@RuleId", DbType.String);
		sqlCommand.Parameters.Add("@Violations", DbType.Int16);
		sqlCommand.Parameters.Add("@Fixes", DbType.Int16);
		sqlCommand.Parameters.Add("@Failed", DbType.Int16);
		sqlCommand.Parameters.Add("@ProjectName", DbType.String);
		sqlCommand.Parameters.Add("@Year", DbType.Int16);
		sqlCommand.Parameters.Add("@Month", DbType.Int16);
		sqlCommand.Parameters.Add("@Day", DbType.Int16);
		
		return sqlCommand;
	    }
	    
	    /// <summary>
	    /// Parameter order is id, Violations, Fixes, Failed, matching the indexes
	    /// InsertOrUpdateExistingRecord assigns.
	    /// </summary>
	    private static SQLiteCommand GetStatisticsRule_Update()
	    {
		const string sqlUpdate = "UPDATE [StatisticsRule] SET [Violations] = @Violations, [Fixes] = @Fixes, [Failed] = @Failed WHERE ID = @id";
		
		var sqlCommand = new SQLiteCommand(_sqLiteConnection); 
		sqlCommand.CommandText = sqlUpdate;

		sqlCommand.Parameters.Add("@id", DbType.Int64);
		sqlCommand.Parameters.Add("@Violations", DbType.Int16);
		sqlCommand.Parameters.Add("@Fixes", DbType.Int16);
		sqlCommand.Parameters.Add("@Failed", DbType.Int16);
		
		return sqlCommand;
	    }
	    #endregion
	    
	    /// <summary>
	    /// Returns rule statistics with rule details, or null when the database is unavailable or a
	    /// logged failure occurs. The connection is closed afterwards, and the command cache is
	    /// rebuilt on the next open.
	    /// </summary>
	    public DataTable GetStatisticsRules()
	    {
		var ruleService = (IRuleService)ServiceManager.Services.GetService(typeof(IRuleService));
		try
		{ 
		    if (SQLiteConnection != null)
		    {
			if (_listSQLiteCommand != null)
			{
			    UpdateRulesIfNeeded();
			    
			    var cmdSelect = (SQLiteCommand)_listSQLiteCommand["StatisticsRuleDS.Select"];
			    var aAdapter = new SQLiteDataAdapter(cmdSelect);
			    
			    var aDataSet = new DataSet();
			    aDataSet.Locale = CultureInfo.InvariantCulture;
			    aAdapter.Fill(aDataSet);
			    // The adapter fills one table from the join, so Tables[0] holds the result.
			    return aDataSet.Tables[0];
			}
		    }
		}
		catch(Exception ex)
		{
		    var handledEx = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
		    handledEx.LogExceptionHandler(ex);	
		}
		finally
		{
		    // Runs after the return above as well; the filled table lives in memory, so closing
		    // here leaves the returned data intact.
		    if (_sqLiteConnection != null)
		    {
			_sqLiteConnection.Close();
			_sqLiteConnection = null;
		    }
		}

		return null;
	    }
	    
	    /// <summary>
	    /// Returns every project statistics row, or null when the database is unavailable or the
	    /// read fails. The connection stays open afterwards, so a later call reuses it and its
	    /// cached commands.
	    /// </summary>
	    public DataTable GetStatisticsProjects()
	    {
		var ruleService = (IRuleService)ServiceManager.Services.GetService(typeof(IRuleService));
		// Opens the connection, and may create the database file, before the null check below. A
		// missing database leaves the transaction null, and the method returns null.
		var aTransaction = SQLiteConnection != null ? SQLiteConnection.BeginTransaction() : null;
		try
		{
		    if (SQLiteConnection != null)
		    {
			if (_listSQLiteCommand != null)
			{
			    var cmdSelect = (SQLiteCommand)_listSQLiteCommand["StatisticsProjectDS.Select"];
			    var aAdapter = new SQLiteDataAdapter(cmdSelect);
			    
			    var aDataSet = new DataSet();
			    aAdapter.Fill(aDataSet);
			    return aDataSet.Tables[0];
			}
		    }
		}
		catch(Exception ex)
		{
		    var handledEx = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
		    handledEx.LogExceptionHandler(ex);	
		
		    if (aTransaction != null)
		    {
			aTransaction.Rollback();
			aTransaction = null;
		    }
		}
		finally
		{
		    if (aTransaction != null)
		    {
			aTransaction.Commit();
		    }
		}

		return null;
	    }
	    
	    #region Rule Methods
	    
	    /// <summary>
	    /// Rebuilds the Rule table from the rule service unless the table already holds as many
	    /// rows as the service reports rules and that count is above zero. Example: 120 rows
	    /// against 125 service rules triggers a full delete and reinsert, while 125 against 125
	    /// returns at once.
	    /// </summary>
	    private void UpdateRulesIfNeeded()
	    {
		var handledEx = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
		var ruleService = (IRuleService)ServiceManager.Services.GetService(typeof(IRuleService));
		if (SQLiteConnection != null)
		{
		    if (_listSQLiteCommand != null)
		    {
			var sqlCommand = (SQLiteCommand)_listSQLiteCommand["Rule.SelectCount"];
			// count(*) comes back as a boxed long, which has to be unboxed to long before
			// narrowing to int.
			var nRuleCount = (int)(long)sqlCommand.ExecuteScalar();
			if (nRuleCount > 0)
			{
			    var tmp = ruleService.GetRulesCount();
			    if ((tmp > 0) && (tmp == nRuleCount))
				return;
			}
		    
			var rules = ruleService.GetAllRules();
			if (rules != null)
			{
			    const string sInsRuleSql = "INSERT INTO [Rule] ([RuleId], [Name], [Title], [Category]) VALUES (@RuleId, @Name, @Title, @Category);";
			    
			    var insCommand = new SQLiteCommand(SQLiteConnection);
			    
			    var insRows = new ArrayList();
			    var listRuleNames = new CaseInsensitiveDictionary(new Hashtable());
			    var maxCount = rules.Count;
			    for (var i = 0; i < maxCount; i++)
			    {
				var rule = rules[i];
				// A repeated ID keeps the first rule. The later one is written to the output view
				// when that service exists, logged, and not inserted.
				if (listRuleNames.Contains(rule.ID))
				{
				    var anotherRule = (IRule)listRuleNames[rule.ID];
				    var msg = string.Format(CultureInfo.CurrentCulture, "Rule '{0}' conflicts with the rule '{1}' by RuleID: {2}",
					    rule.Name, anotherRule == null ? string.Empty : anotherRule.Name, rule.ID);
					    
				    var outputService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
				    if (outputService != null)
				    {
					outputService.AddRow(msg);
					outputService.Activate();
				    }
				    
				    handledEx.LogHandler(msg);
				}
				else
				{
				    // Single quotes in name, title and category are replaced with double quotes
				    // before storage.
				    insRows.Add(new object[] {
									rule.ID, 
									rule.Name.Replace("'", "\""), 
									rule.Title.Replace("'", "\""),
									rule.Category.Replace("'", "\"")
								});
				    
				    listRuleNames.Add(rule.ID, rule);
				}
			    }
			    
			    insCommand.CommandText = sInsRuleSql;
			    
			    // The delete and the inserts share one transaction, so a failure rolls back to the
			    // previous Rule contents rather than leaving the table empty.
			    var aTransaction = SQLiteConnection.BeginTransaction();
			    try
			    {
				#region DELETE ALL
                            //-----DELETE ALL---------------------------------
				var cmdDelAll = (SQLiteCommand)_listSQLiteCommand["Rule.DeleteAll"];
				var nRowAffectedDelAll = cmdDelAll.ExecuteNonQuery();
				#endregion
					
				#region Insert all
                            //-----Insert all---------------------------------
				var nAddedRowCount = 0;
				foreach (object[] row in insRows)
				{
				    insCommand.Parameters.Clear();
				    insCommand.Parameters.AddWithValue("@RuleId", row[0]);
				    insCommand.Parameters.AddWithValue("@Name", row[1]);
				    insCommand.Parameters.AddWithValue("@Title", row[2]);
				    insCommand.Parameters.AddWithValue("@Category", row[3]);
				    nAddedRowCount += insCommand.ExecuteNonQuery();
				}
				#endregion
			    }
			    catch (System.Data.SQLite.SQLiteException ex)
			    {
				handledEx.LogExceptionHandler(ex);	
				if (aTransaction != null)
				{
				    aTransaction.Rollback();
				    aTransaction = null;
				}
			    }
			    catch (Exception ex)
			    {
				handledEx.LogExceptionHandler(ex);	
				if (aTransaction != null)
				{
				    aTransaction.Rollback();
				    aTransaction = null;
				}
			    }
			    finally
			    {
				if (aTransaction != null)
				{
				    aTransaction.Commit();
				}
			    }
			}
		    }
		}
	    }
	    
	    #endregion
	    
	    #region Statistics methods
	    
	    /// <summary>
	    /// Adds one day's counts for a rule and project: they are merged into an existing row when
	    /// one matches, otherwise a new row is inserted.
	    /// </summary>
	    private void InsertRecord(string RuleId, int violations, int fixes, int failed, string ProjectName, int Year, int Month, int Day)
	    {
		if (SQLiteConnection != null)
		{
		    if (_listSQLiteCommand != null)
		    {
			if(InsertOrUpdateExistingRecord(RuleId, ProjectName, violations, fixes, failed, Year, Month, Day))
			    return;
			
			var cmdInsert = (SQLiteCommand)_listSQLiteCommand["StatisticsRule.Insert"];
    
			cmdInsert.Parameters[0].Value = RuleId;
			cmdInsert.Parameters[1].Value = violations;
			cmdInsert.Parameters[2].Value = fixes;
			cmdInsert.Parameters[3].Value = failed;
			cmdInsert.Parameters[4].Value = ProjectName;
			cmdInsert.Parameters[5].Value = Year;
			cmdInsert.Parameters[6].Value = Month;
			cmdInsert.Parameters[7].Value = Day;
    
			var nRowAffected = cmdInsert.ExecuteNonQuery();
		    }
		}
	    }
	    
	    /// <summary>
	    /// Looks up the row for this rule, project and day. If one is found, the new counts are
	    /// added to the stored ones and the method returns true; otherwise it returns false so the
	    /// caller inserts. Example: stored Violations 3 plus incoming 2 is written back as 5.
	    /// </summary>
	    private bool InsertOrUpdateExistingRecord(string RuleId, string ProjectName, int violations, int fixes, int failed, int Year, int Month, int Day)
	    {
		var cmdSelect = (SQLiteCommand)_listSQLiteCommand["StatisticsRule.Select"];
	    
		cmdSelect.Parameters[0].Value = RuleId;
		cmdSelect.Parameters[1].Value = ProjectName;
		cmdSelect.Parameters[2].Value = Year;
		cmdSelect.Parameters[3].Value = Month;
		cmdSelect.Parameters[4].Value = Day;
		
		var reader = cmdSelect.ExecuteReader();
		try
		{
		    if (reader != null)
		    {
			if (reader.Read())
			{
			    // SQLite integer columns are read as Int64, so the unboxing casts must use that
			    // type.
			    var aRecordId = (Int64)reader["ID"];
			    var aViolations = (Int64)reader["Violations"];
			    var aFixes = (Int64)reader["Fixes"];
			    var aFailed = (Int64)reader["Failed"];
			    
			    var cmdUpdate = (SQLiteCommand)_listSQLiteCommand["StatisticsRule.Update"];
    
			    cmdUpdate.Parameters[0].Value = aRecordId;
			    cmdUpdate.Parameters[1].Value = aViolations + violations;
			    cmdUpdate.Parameters[2].Value = aFixes + fixes;
			    cmdUpdate.Parameters[3].Value = aFailed + failed;
    
			    var nRowAffected = cmdUpdate.ExecuteNonQuery();
			    
			    return true;
			}
		    }
		}
		finally 
		{
		    // The reader stays open through the update and is closed here on both paths.
		    if (reader != null)
			reader.Close();
		}
		
		return false;
	    }
	    #endregion
	}
}
