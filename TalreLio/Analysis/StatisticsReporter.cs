/*
 * Records project and rule statistics as comma-separated lines in a local data file and uploads
 * them from a background thread when asked. ReloadService, run by InitializeService, must set the
 * file path first. The Update methods then append through AddStatistics, which moves the file to a
 * timestamped copy once it grows past its size limit. SendStatisticsFile reads copies and the
 * current file with ReadText, turns them into a project string and a rule string, and hands both
 * to StatisticsStore, deleting each file whose upload returns an empty result. AddStatistics and
 * ReadText hold a named mutex while they touch a file, and the SendStatistics property, checked by
 * each update and send call, turns the work off.
 */
using System;
using System.Globalization;
using System.Text;

using System.IO;
using System.Threading;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace Analysis
{
  /// <summary>
  /// A service to calculate and send statistics.
  /// </summary>
  internal sealed class StatisticsReporter : AbstractService, IStatisticsService
  {
    #region Constants

    /// <summary>Format of a saved date & time.</summary>
    internal const string DateFormat = "yyyy-MM-dd";

    /// <summary>
    /// Copies are named from NewStatisticsName plus an underscore and a timestamp, as in
    /// Statistics_&lt;timestamp&gt;.data, which is the shape the StatisticsName pattern matches.
    /// </summary>
    private const string StatisticsDirectoryName = "Statistics";
    private const string StatisticsName = "Statistics_*.data";
    private const string NewStatisticsName = "Statistics.data";
    /// <summary>
    /// 51,200 bytes; AddStatistics starts the file over once its length exceeds this.
    /// </summary>
    private const int MaxSizeBytes = 50 * 1024;
    private const int MaxDataLines = 50;
    /// <summary>
    /// Number of passes SendStatisticsFile makes over the copied files per run; ReadText also uses
    /// it as the length of the three-character RU, and PR, prefixes it strips.
    /// </summary>
    private const int MaxTries = 3;

    #endregion

    #region Instance Variables

    /// <summary>
    /// The mutex is named, so any process opening a mutex of the same name shares it with this one;
    /// AddStatistics and ReadText hold it around each file access.
    /// </summary>
    private static Mutex fileMutex = new Mutex(false,
      "CodeItRight Statistics Mutex");

    /// <summary>
    /// Set while the background upload runs so SendStatistics does not start a second one.
    /// </summary>
    private bool isBusy = false;
    /// <summary>
    /// Empty until ReloadService sets it to the Statistics.data path under the application
    /// directory.
    /// </summary>
    private string filename = String.Empty;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new <see cref="StatisticsReporter"/> instance.
    /// </summary>
    public StatisticsReporter()
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Updates project statistics.
    /// </summary>
    /// <param name="solutionName">The solution name.</param>
    /// <param name="lines">The number of lines.</param>
    /// <param name="projectFilesCount">The number of project files.</param>
    public void UpdateProjectStatistics(string solutionName, int lines,
      int projectFilesCount)
    {
      // Nothing is written when the SendStatistics property is off.
      if (!DoStatistics())
      {
        return;
      }

      // PR,solution,lines,filesCount,date;

      string baseData = "PR,{0},{1},{2},{3}";
      // Produces one line such as PR,Sln,1200,15,<date>, with the date in invariant yyyy-MM-dd;
      // ReadText later strips PR, and appends the server id.
      string data = String.Format(baseData, solutionName, lines,
        projectFilesCount,
        DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));

      AddStatistics(this.filename, data);
    }

    /// <summary>
    /// Updates rule statistics.
    /// </summary>
    /// <param name="ruleId">The rule id.</param>
    /// <param name="violated">Number of errors.</param>
    /// <param name="fixd">Number of fixes.</param>
    /// <param name="failed">Number of fix fails.</param>
    /// <param name="solutionName">The solution name.</param>
    public void UpdateRuleStatistics(string ruleId, int violated,
      int fixd, int failed, string solutionName)
    {
      if (!DoStatistics())
      {
        return;
      }

      string baseData = "RU,";
      // The format string comes from VersionInfo rather than a literal and is filled with six
      // values: rule id, three counts, solution name and date.
      string format = VersionInfo.HashWithMachineKey(
        VersionInfo.DataBlobs.RuleStatisticsFormat);

      string data = String.Format(format, ruleId, violated.ToString(),
        fixd.ToString(), failed.ToString(), solutionName,
        DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));

      // The RU, prefix is what ReadText uses to sort this line into the rule string.
      AddStatistics(this.filename, baseData + data);
    }

    /// <summary>
    /// Sends the statistics.
    /// </summary>
    public void SendStatistics()
    {
      if (!this.DoStatistics())
      {
        return;
      }

      // Skips the call while an upload thread from an earlier call is still running.
      if (this.isBusy)
      {
        return;
      }

      // Uploading runs on a lowest-priority background thread, so the caller is not blocked and
      // the thread does not keep the process alive at exit.
      Thread thread = new Thread(
        new ThreadStart(this.SendStatisticsFile));
      thread.IsBackground = true;
      thread.Priority = ThreadPriority.Lowest;
      thread.Start();
    }

    /// <summary>
    /// Reloads the service.
    /// </summary>
    public void ReloadService()
    {
      IPropertyService propertyService = (IPropertyService)
        ServiceManager.Services.GetService(typeof(IPropertyService));

      // Reset ids
      propertyService.SetProperty("ps", String.Empty);
      propertyService.SetProperty("rs", String.Empty);

      // Create Statistics directory
      string userRoot = TalreLio.Core.Constants.ApplicationDirectory;
      string directory = Path.Combine(userRoot, StatisticsDirectoryName);
      // The folder is created only when missing; the returned DirectoryInfo is not used.
      if (!Directory.Exists(directory))
      {
        DirectoryInfo info = Directory.CreateDirectory(directory);
      }

      // Set file name
      this.filename = Path.Combine(directory, NewStatisticsName);

      // Check settings
      string sendStatistics = propertyService.GetProperty(
        "SendStatistics", String.Empty);
      // The registry value is consulted only when no SendStatistics setting exists yet: 1 stores
      // false, 0 stores true, and any other value leaves the property unset, which DoStatistics
      // treats as on.
      if (sendStatistics == null || sendStatistics.Length == 0)
      {
        string disableStatistics = RegistryAccess.GetLocalMachineCompanyValue(
          "DisableStatistics", String.Empty);

        if (disableStatistics != null)
        {
          if (disableStatistics.Length > 0)
          {
            if (disableStatistics == "1")
            {
              propertyService.SetProperty(
                "SendStatistics", false.ToString());
            }
            else if (disableStatistics == "0")
            {
              propertyService.SetProperty(
                "SendStatistics", true.ToString());
            }
          }
        }
      }
    }

    /// <summary>
    /// Initializes the service.
    /// </summary>
    public override void InitializeService()
    {
      this.ReloadService();
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public override void UnloadService()
    {
    }

    #endregion

    #region Private Static Methods

    /// <summary>
    /// Sends the statistics file.
    /// </summary>
    private void SendStatisticsFile()
    {
      // Cleared in the finally block so a failed upload does not block later SendStatistics calls.
      this.isBusy = true;

      try
      {
        // Each pass takes the first copied file after sorting; a successful upload deletes it so
        // the next pass reaches another, while a failed one leaves it to be tried again. An empty
        // name means none exist, and File.Exists rejects it.
        for (int i = 0; i < MaxTries; i++)
        {
          string oldServerFile = this.GetLastStatisticsId();

          if (oldServerFile != null && File.Exists(oldServerFile))
          {
            this.MergeIdsWithLocalStatistics(oldServerFile);
          }
        }

        // The current file is sent after the copies; if its upload succeeds it is deleted, and the
        // next AddStatistics recreates it through FileMode.Append.
        if (this.filename != null && File.Exists(this.filename))
        {
          this.MergeIdsWithLocalStatistics(this.filename);
        }
      }
      finally
      {
        this.isBusy = false;
      }
    }

    /// <summary>
    /// Adds statistics.
    /// </summary>
    /// <param name="file">The file.</param>
    /// <param name="data">The data.</param>
    private static void AddStatistics(string file, string data)
    {
      try
      {
        // Make sure no other thread changes the statistics file
        bool b = fileMutex.WaitOne();

        // Set when the file was full and copied away, so it is emptied instead of appended to.
        bool newFile = false;

        if (File.Exists(file))
        {
          FileInfo info = new FileInfo(file);
          if (info.Length > MaxSizeBytes)
          {
            // Get a new name for the file
            string directory = Path.GetDirectoryName(file);
            string filename = Path.GetFileNameWithoutExtension(file);
            string extension = Path.GetExtension(file);
            // Milliseconds in the stamp keep copies distinct, and the copy overwrites a file that
            // already has the same name.
            string date = DateTime.Now.ToString("yyyy-MM-dd.HH.mm.ss.fff");
            string newFilename = Path.Combine(directory,
              String.Concat(filename, "_", date, extension));

            // Copy this file because it is full
            File.Copy(file, newFilename, true);

            // Create a new file
            newFile = true;
          }
        }

        // Append creates the file when missing and writes at its end.
        FileMode mode = FileMode.Append;

        if (newFile)
        {
          mode = FileMode.OpenOrCreate;
        }

        // Open the file
        using (Stream stream = new FileStream(file, mode,
          FileAccess.Write, FileShare.ReadWrite))
        {
          // OpenOrCreate keeps old content, so the length is reset to start the file over after
          // its copy was saved.
          if (newFile)
            stream.SetLength(0);

          // write the file
          using (StreamWriter writer = new StreamWriter(stream))
          {
            writer.WriteLine(data);
            writer.Flush();
            writer.Close();
          }
        }
      }
      catch (IOException e)
      {
        // IO errors are logged as a short message, while other exceptions go to the full exception
        // log.
        IHandledExceptionService exceptionHandlerService =
          (IHandledExceptionService)ServiceManager.Services.GetService(
          typeof(IHandledExceptionService));

        exceptionHandlerService.LogHandler("Add statistics error: " + e.Message);
      }
      catch (Exception e)
      {
        IHandledExceptionService exceptionHandlerService =
          (IHandledExceptionService)ServiceManager.Services.GetService(
          typeof(IHandledExceptionService));

        exceptionHandlerService.LogExceptionHandler(e);
      }
      finally
      {
        // Released in finally so a failure while writing does not leave other writers waiting.
        fileMutex.ReleaseMutex();
      }
    }

    /// <summary>
    /// Gets the text.
    /// </summary>
    /// <param name="file">The file.</param>
    /// <param name="ps">The project stats.</param>
    /// <param name="rs">The rule stats.</param>
    private static void ReadText(string file, out string ps, out string rs)
    {
      try
      {
        bool b = fileMutex.WaitOne();

        if (File.Exists(file))
        {
          // Read the file
          using (FileStream stream = new FileStream(file, FileMode.Open,
                                                    FileAccess.Read,
                                                    FileShare.ReadWrite))
          {
            using (StreamReader reader = new StreamReader(stream))
            {
              StringBuilder pb = new StringBuilder();
              StringBuilder rb = new StringBuilder();

              string serverId = GetUrl();

              string updateServerId;
              // GetUrl returns URLs.Statistics, which must be empty or an integer: empty gives -1,
              // 007 becomes 7, and a non-numeric value makes Int32.Parse throw, which the catch
              // below turns into empty results.
              if (serverId == null || serverId.Length <= 0)
              {
                updateServerId = "-1";
              }
              else
              {
                int tmp = Int32.Parse(serverId);
                updateServerId = tmp.ToString();
              }

              string line;
              while ((line = reader.ReadLine()) != null)
              {
                if (line != null)
                {
                  // Lines of three characters or fewer are skipped, and Substring drops the
                  // three-character prefix. PR,Sln,1200,15,<date> becomes Sln,1200,15,<date>,-1;
                  // when no server id is set, RU lines get only the semicolon, and other prefixes
                  // are ignored.
                  if (line.Length > MaxTries)
                  {
                    if (line.StartsWith("RU,", StringComparison.Ordinal))
                    {
                      rb.Append(line.Substring(MaxTries) + ";");
                    }
                    else if (line.StartsWith("PR,", StringComparison.Ordinal))
                    {
                      pb.Append(
                        line.Substring(MaxTries)
                        + ","
                        + updateServerId + ";");
                    }
                  }
                }
              }
              reader.Close();

              ps = pb.ToString();
              rs = rb.ToString();
            }
          }
        }
        else
        {
          // A missing file gives two empty strings, which MergeIdsWithLocalStatistics treats as
          // nothing to send.
          ps = string.Empty;
          rs = string.Empty;
        }
      }
      catch (Exception e)
      {
        IHandledExceptionService exceptionHandlerService =
          (IHandledExceptionService)ServiceManager.Services.GetService(
          typeof(IHandledExceptionService));
        exceptionHandlerService.LogExceptionHandler(e);

        ps = string.Empty;
        rs = string.Empty;
      }
      finally
      {
        fileMutex.ReleaseMutex();
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the latest old statistics.
    /// </summary>
    /// <returns>Returns the latest statistics else an empty string.</returns>
    private string GetLastStatisticsId()
    {
      // Copied files are looked for only when the current file exists, and only in its folder; the
      // first entry after SortFilesByCreationTimeInDirectory is returned.
      if (File.Exists(this.filename))
      {
        DirectoryInfo info = Directory.GetParent(
          this.filename);

        if (info != null)
        {
          // Get old statistics
          FileInfo[] infos = info.GetFiles(StatisticsName);
          if (infos != null && infos.Length > 0)
          {
            FileUtilityService.SortFilesByCreationTimeInDirectory(infos);
            return infos[0].FullName;
          }
        }
      }

      // Empty means no copied file was found; File.Exists returns false for it.
      return String.Empty;
    }

    private bool DoStatistics()
    {
      IPropertyService propertyService = (IPropertyService)ServiceManager
        .Services.GetService(typeof(IPropertyService));

      // An unset property counts as enabled, since true is passed as the default.
      if (propertyService.GetProperty("SendStatistics", true))
      {
        return true;
      }

      return false;
    }

    private static string GetUrl()
    {
      return URLs.Statistics;
    }

    private void MergeIdsWithLocalStatistics(string oldServerFile)
    {
      string ps = string.Empty;
      string rs = string.Empty;

      StatisticsReporter.ReadText(oldServerFile, out ps, out rs);

      int psLength = ps.Length;
      int rsLength = rs.Length;

      // Nothing is uploaded when the file held no usable PR or RU lines, and such a file is kept.
      if (psLength > 0 || rsLength > 0)
      {
        try
        {
          StatisticsStore uploadService = new StatisticsStore();

          Thread.Sleep(1000);
          string data = string.Concat(ps, "|", rs, "|",
                                      NativeMethods.GetNativeLastMessage(ps + "|" + rs));

          byte[] dataStream = Encoding.UTF8.GetBytes(data);

          // Only ps and rs go to the upload; an empty result marks success and deletes the file,
          // while a non-empty result or an exception keeps it for a later run.
          string result = uploadService.UpdateStatistics(ps, rs);

          if (result.Length == 0)
          {
            File.Delete(oldServerFile);
          }
        }
        catch (System.Net.WebException e)
        {
          // Network failures are logged as a short message and other exceptions in full; neither
          // leaves the method.
          IHandledExceptionService exceptionHandlerService =
            (IHandledExceptionService)ServiceManager.Services.GetService(
            typeof(IHandledExceptionService));
          exceptionHandlerService.LogHandler(
            "Statistics: " + e.Message);
        }
        catch (Exception e)
        {
          IHandledExceptionService exceptionHandlerService =
            (IHandledExceptionService)ServiceManager.Services.GetService(
            typeof(IHandledExceptionService));
          exceptionHandlerService.LogExceptionHandler(e);
        }
      }
    }

    #endregion
  }
}
