/*
 * Ties a RuleConfiguration to a file on disk and can reload it when the file changes. The
 * constructor resolves the path, and Load and Save read and write the configuration. Turning on
 * AutomaticRefreshEnabled creates a FileSystemWatcher whose change events go to HandleFileChange.
 * That handler raises FileHasChanged so a subscriber can cancel, then reloads, and reports load
 * failures through RefreshErrorOccurred instead of throwing. Shared flags and timestamps keep this
 * object's own loads and saves from triggering a reload.
 */
using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace TalreLio.GhostDoc
{
    public partial class RuleConfigurationFile
    {
        public event CancelEventHandler FileHasChanged;
        public event RefreshErrorEventHandler RefreshErrorOccurred;
        public const string RuleConfigurationFileName = "Configuration.gdc";

        /// <summary>
        /// Cleared while Load, Save or the AutomaticRefreshEnabled setter is running, so
        /// HandleFileChange ignores events that arrive meanwhile.
        /// </summary>
        private bool m_bAutomaticRefreshEnabledInternally = true;
        /// <summary>
        /// Holds the caller's setting from AutomaticRefreshEnabled. It starts false, so no watcher
        /// exists until refresh is switched on.
        /// </summary>
        private bool m_bAutomaticRefreshEnabledExternally;
        /// <summary>
        /// True while a reload is in progress, so a change event arriving during it is not handled
        /// a second time.
        /// </summary>
        private bool m_bAutomaticRefreshHappening;
        /// <summary>
        /// Time of the last change event that got past the first checks. It starts the four-second
        /// window.
        /// </summary>
        private DateTime m_dtmPreviousEvent = DateTime.Now;
        private RuleConfiguration m_objConfiguration;
        private string m_strConfigurationFilePath;
        private FileSystemWatcher m_objFileSystemWatcher;
        /// <summary>
        /// Write time of the file as last seen by a reload or by Save. A reload needs a later write
        /// time than this.
        /// </summary>
        private DateTime m_PreviousModificationDate = DateTime.Now;

        private static readonly Version Version10 = new Version(1, 0);
        private static readonly Version Version11 = new Version(1, 1);
        private static readonly Version Version12 = new Version(1, 2);

        private static object s_objLock = new object();

        /// <summary>
        /// Set for the whole of Save, so change events caused by its own write are ignored.
        /// </summary>
        private bool _suppressFileChangeEvent = false;

        /// <summary>
        /// Random number that only tells instances apart in the log.
        /// </summary>
        private int _hash;

        private void HandleFileChange(object sender, FileSystemEventArgs args)
        {
            if (_suppressFileChangeEvent)
                return;

            if (args.ChangeType != WatcherChangeTypes.Changed)
            {
                return;
            }

            // One write can raise several Changed events, so only the first in any four-second
            // window is handled. For example, with events at 10.0 s and 12.5 s, the second is
            // dropped because 2.5 is less than 4.
            if ((DateTime.Now - m_dtmPreviousEvent).TotalSeconds < 4)
            {
                return;
            }

            m_dtmPreviousEvent = DateTime.Now;

            if (!m_bAutomaticRefreshHappening && m_bAutomaticRefreshEnabledExternally && m_bAutomaticRefreshEnabledInternally)
            {
                var dt = File.GetLastWriteTime(m_strConfigurationFilePath);

                // Skips writes already seen, such as the one Save recorded. Cancelling below still
                // records the time, so the same write will not trigger again.
                if (dt > m_PreviousModificationDate)
                {
                    m_PreviousModificationDate = dt;

                    m_bAutomaticRefreshHappening = true;
                    var eventArgs = new CancelEventArgs();
                    eventArgs.Cancel = false;

                    Logging.WriteInformation("RuleConfigurationFile HandleFileChange, hash: " + _hash);

                    if (FileHasChanged != null)
                    {
                        FileHasChanged(this, eventArgs);
                    }

                    if (!eventArgs.Cancel)
                    {
                        try
                        {
                            Logging.WriteInformation("RuleConfigurationFile reload file, hash: " + _hash);
                            Application.DoEvents();
                            LoadAndUpgradeIfNecessary(m_strConfigurationFilePath);
                        }
                        catch (Exception ex)
                        {
                            if (RefreshErrorOccurred != null)
                            {
                                RefreshErrorOccurred(this, new RefreshErrorEventArgs(ex.Message));
                            }
                        }
                    }

                    // Reached after success, cancellation or failure alike, because the catch
                    // handles every exception.
                    m_bAutomaticRefreshHappening = false;
                }
            }
        }

        private void LoadAndUpgradeIfNecessary(string filePath)
        {
            // Loads into the existing RuleConfiguration object, so references to Configuration
            // stay valid.
            m_objConfiguration.Load(filePath);
        }

        public string FilePath
        {
            get { return m_strConfigurationFilePath; }
            set { m_strConfigurationFilePath = value; }
        }

        public RuleConfiguration Configuration
        {
            get { return m_objConfiguration; }
            set { m_objConfiguration = value; }
        }

        public bool Exists
        {
            get { return File.Exists(m_strConfigurationFilePath); }
        }

        public bool AutomaticRefreshEnabled
        {
            get { return m_bAutomaticRefreshEnabledExternally; }
            set
            {
                if (m_bAutomaticRefreshEnabledExternally == value)
                {
                    return;
                }

                m_dtmPreviousEvent = DateTime.Now;
                // Blocks HandleFileChange until the setter finishes. Resetting the event time
                // restarts the four-second window.
                m_bAutomaticRefreshEnabledInternally = false;
                m_bAutomaticRefreshEnabledExternally = value;

                if (m_bAutomaticRefreshEnabledExternally)
                {
                    // The watcher is created once and reused. Turning refresh off only stops its
                    // events.
                    if (m_objFileSystemWatcher == null)
                    {
                        m_objFileSystemWatcher = new FileSystemWatcher(
                            Path.GetDirectoryName(m_strConfigurationFilePath),
                            Path.GetFileName(m_strConfigurationFilePath));
                        m_objFileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
                        m_objFileSystemWatcher.Changed += HandleFileChange;
                    }
                }

                if (m_objFileSystemWatcher != null)
                {
                    m_objFileSystemWatcher.EnableRaisingEvents = m_bAutomaticRefreshEnabledExternally;
                }
                m_bAutomaticRefreshEnabledInternally = true;
            }
        }

        public RuleConfigurationFile(string filename)
        {
            Random rnd = new Random();
            _hash = rnd.Next();

            Logging.WriteInformation("Create RuleConfigurationFile instance for file: \"" + filename + "\", hash: " + _hash);

            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            // A failure here is logged but not rethrown, which leaves Configuration null.
            try
            {
                m_objConfiguration = new RuleConfiguration();
            }
            catch (Exception ex)
            {
                Logging.WriteError("RuleConfigurationFile ctor", ex);
            }

            string directoryName = Path.GetDirectoryName(filename);
            // A bare name such as "Configuration.gdc" or "./Configuration.gdc" is placed in the
            // directory of the executing assembly. Any other path is kept as given.
            if (directoryName.Length == 0 || directoryName == ".")
            {
                Uri uri = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);

                m_strConfigurationFilePath = Path.Combine(Path.GetDirectoryName(uri.LocalPath),
                                                          Path.GetFileName(filename));
            }
            else
            {
                m_strConfigurationFilePath = filename;
            }
        }

        public void Load()
        {
            // Refresh is blocked during the load, so a change event cannot start a reload at the
            // same time.
            m_bAutomaticRefreshEnabledInternally = false;

            LoadAndUpgradeIfNecessary(m_strConfigurationFilePath);

            if (m_bAutomaticRefreshEnabledExternally)
            {
                if (m_objFileSystemWatcher == null)
                {
                    m_objFileSystemWatcher = new FileSystemWatcher(
                        Path.GetDirectoryName(m_strConfigurationFilePath),
                        Path.GetFileName(m_strConfigurationFilePath));
                    m_objFileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
                    m_objFileSystemWatcher.Changed += HandleFileChange;
                }
            }

            m_bAutomaticRefreshEnabledInternally = true;
        }

        public void LoadFrom(string filePath)
        {
            // Loading the file's own path goes through Load, so its flag and watcher handling
            // apply. Any other path loads into the same configuration without changing FilePath.
            if (filePath == m_strConfigurationFilePath)
            {
                Load();
                return;
            }

            LoadAndUpgradeIfNecessary(filePath);
        }

        public void Save()
        {
            // The internal flag, the disabled watcher and the suppress flag together keep the
            // write below from triggering a reload.
            m_bAutomaticRefreshEnabledInternally = false;

            if (m_objFileSystemWatcher != null)
            {
                m_objFileSystemWatcher.EnableRaisingEvents = false;
            }

            _suppressFileChangeEvent = true;

            try
            {
                string directoryName = Path.GetDirectoryName(m_strConfigurationFilePath);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                m_dtmPreviousEvent = DateTime.Now;

                Logging.WriteInformation("RuleConfigurationFile Save, hash: " + _hash);
                m_objConfiguration.Save(m_strConfigurationFilePath);
                // Recording the new write time makes HandleFileChange treat this write as already
                // seen.
                m_PreviousModificationDate = File.GetLastWriteTime(m_strConfigurationFilePath);
                // Message processing and the half-second pause happen while events are still
                // suppressed, so notifications from this write arrive before they are re-enabled.
                Application.DoEvents();
                Thread.Sleep(500);
            }
            finally
            {
                if (m_bAutomaticRefreshEnabledExternally)
                {
                    m_objFileSystemWatcher.EnableRaisingEvents = true;
                }

                // Cleared even when saving throws.
                _suppressFileChangeEvent = false;
            }

            m_bAutomaticRefreshEnabledInternally = true;
        }

        public void SaveAs(string filePath)
        {
            // Writes to another path without the flags, watcher handling or write-time tracking
            // that Save uses.
            m_objConfiguration.Save(filePath);
        }
    }
}
