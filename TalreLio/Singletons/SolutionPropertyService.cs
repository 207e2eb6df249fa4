/*
 * Keeps per-solution string settings in a Hashtable that exists only between InitializeService and
 * UnloadService. Once initialized, the service subscribes to solution events. When a solution
 * opens, Load clears the table and reads an XML file named from the solution Location, turning
 * IgnoreFilePattern elements into one pipe-joined ExcludeFilePatterns value, or applies defaults.
 * When the solution closes, Save writes that value back out as XML. GetProperty and SetProperty
 * read and change the same table in between, so they need the service to be initialized first.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace Singletons
{
	/// <summary> This class is used to store values associated with a project. The values are stored in an
    /// XML file called ProjectName.CodeItRight.xml where the project name is the same as the solution. </summary>
	sealed class SolutionPropertyService : AbstractService, ISolutionPropertyService
	{
		/// <summary>
		/// Appended directly to the solution Location string with no separator added.
		/// </summary>
		private const string filename = ".CodeItRight.xml";
        /// <summary>
        /// Every accessor dereferences this, so calls are valid only while the service is
        /// initialized.
        /// </summary>
        private Hashtable table = null;

		/// <summary> Get a property value. </summary>
        /// <param name="key"> Settings key. </param>
        /// <param name="defaultValue"> Default value for settings property. </param>
		/// <returns> The settings property value. </returns>
		public string GetProperty(string key, string defaultValue)
		{
			// A null, empty or absent key yields defaultValue, but a key stored with a null value
			// returns null.
			if (!String.IsNullOrEmpty(key) && table.Contains(key))
				return table[key] as string;

			return defaultValue;
		}

        /// <summary> Get a property value. </summary>
        /// <param name="key"> Settings key. </param>
        /// <param name="defaultValue"> Default value for settings property. </param>
        /// <returns> The settings property value. </returns>
        public bool GetProperty(string key, bool defaultValue)
        {
            bool result;
            if (!String.IsNullOrEmpty(key) && table.Contains(key))
            {
                // Boolean.TryParse ignores case, so "True" and "false" both parse; an unparsable
                // value such as "yes" falls back to defaultValue.
                if (Boolean.TryParse(table[key] as string, out result))
                    return result;
            }

            return defaultValue;
        }

        /// <summary> Set a property value. </summary>
        /// <param name="key"> Settings key. </param>
        /// <param name="val"> New value for settings property. </param>
        public void SetProperty(string key, string val)
        {
            if (!String.IsNullOrEmpty(key))
            {
                // An existing key is overwritten rather than added again, and an empty key is
                // silently ignored.
                if (table.Contains(key))
				    table[key] = val as string;
                else
                    table.Add(key, val as string);
            }
        }

        /// <summary> Start the service. </summary>
        public override void InitializeService()
        {
            base.InitializeService();

            // A fresh table on each start; it stays empty until a solution opens.
            this.table = new Hashtable();

            var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
            if (projectService != null)
            {
                // Each open reloads the table from file and each close writes it back.
                projectService.SolutionOpened += OnSolutionOpened;
                projectService.SolutionClosed += OnSolutionClosed;
            }
        }

        /// <summary> Unload the service. </summary>
        public override void UnloadService()
        {
            base.UnloadService();

            var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
            if (projectService != null)
            {
                projectService.SolutionOpened -= OnSolutionOpened;
                projectService.SolutionClosed -= OnSolutionClosed;
            }

            this.table.Clear();
            this.table = null;
        }

        /// <summary> Handle close solution. </summary>
        private void OnSolutionClosed(object sender, SolutionEventArgs e)
        {
            var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
            if (projectService != null)
            {
                // The path comes from the project service rather than the event args, so nothing
                // is saved when no solution is reported open.
                if (projectService.CurrentOpenSolution != null)
                {
                    FileInfo fileinfo = new FileInfo(projectService.CurrentOpenSolution.Location + filename);
                    Save(fileinfo);
                }
            }
        }

        /// <summary> Handle open solution. </summary>
        private void OnSolutionOpened(object sender, SolutionEventArgs e)
        {
            // File access errors thrown by Load are logged here instead of reaching the event
            // raiser.
            try
            {
                FileInfo fileinfo = new FileInfo(e.Solution.Location + filename);
                Load(fileinfo);
            }
            catch (Exception ex)
            {
                var handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
        }

		/// <summary> Load settings from file. </summary>
        /// <param name="fileinfo"> File to load settings from. </param>
		private void Load(FileInfo fileinfo)
		{
            bool loadDefaults = true;

			lock (this)
			{
                // Clearing first means that a missing file or malformed XML leaves only the
                // defaults, not the previous solution's values.
                table.Clear();

				if (fileinfo.Exists)
				{
                    UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read settings from file \"" + fileinfo.FullName + "\"");
                    string fileContent = null;
                    using (FileStream fileStream = File.Open(fileinfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        fileContent = streamReader.ReadToEnd();
                    }

                    // An empty file is treated like a missing one, because loadDefaults stays
                    // true.
                    if(!String.IsNullOrEmpty(fileContent))
                    {
                        try
                        {
						    XmlDocument doc = new XmlDocument();
						    doc.XmlResolver = null;
						    doc.LoadXml(fileContent);

						    if (doc.DocumentElement != null)
						    {
                            // The // path finds the first IgnoreFilePatterns element anywhere in
                            // the document, and finding it disables the defaults even if it holds
                            // no patterns.
                            XmlNode idpNode = doc.DocumentElement.SelectSingleNode("//IgnoreFilePatterns");
                            if (idpNode != null)
                            {
                                loadDefaults = false;
                                XmlNodeList idpNodes = idpNode.SelectNodes("IgnoreFilePattern");
                                if (idpNodes != null)
                                {
                                   string[] values = new string[idpNodes.Count];

                                   for( int i = 0; i < idpNodes.Count; i++ )
                                   {
                                        XmlElement element = (XmlElement) idpNodes[i];
                                        values[i] = element.InnerText.Trim();
                                   }

                                   SetProperty("ExcludeFilePatterns", String.Join("|",values) );
                                }
                            }
						    }
                        }
                        catch (Exception ex)
                        {
                            // Parse errors are logged here, and if they occur before
                            // IgnoreFilePatterns is found, the defaults are applied below.
                            UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Read: ", ex);
						}
					}
				}
                else
                {
                    UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read-> no property file: " + fileinfo.FullName);
                }
			}

			if (loadDefaults)
			{
                UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read-> set defaults.");
                CreateDefaultInformation();
			}
		}

		/// <summary> Save. </summary>
        /// <param name="fileinfo"> File to save settings to. </param>
		private void Save(FileInfo fileinfo)
		{
            // Each step logs its own failure and carries on, so a failed delete still leads to a
            // write attempt.
            if (!fileinfo.Directory.Exists)
            {
                try
                {
                    fileinfo.Directory.Create();
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Write 1 : ", ex);
                }
            }

            if (fileinfo.Exists)
            {
                try
                {
                    fileinfo.Delete();
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Write 2 : ", ex);
                }
            }

            if (this.table != null)
            {
                // An empty table writes nothing, and because the old file was deleted above, no
                // file remains.
                if (this.table.Count > 0)
                {
                    try
                    {
                        using (FileStream fs = File.Open(fileinfo.FullName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
                        {
                            fs.SetLength(0);
                            using (StreamWriter sw = new StreamWriter(fs))
                            {
								sw.WriteLine( "<CodeItRight>" );
								sw.WriteLine( "  <IgnoreFilePatterns>" );
								// Only ExcludeFilePatterns is written, so other keys set through
								// SetProperty live only in memory.
								var props = GetProperty("ExcludeFilePatterns", String.Empty );
								if( String.IsNullOrEmpty( props ) == false )
								{
									// Empty segments are dropped, so "a||b" writes two elements,
									// while an empty value writes an empty IgnoreFilePatterns
									// element that disables defaults on the next load.
									var values = props.Split( new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries );
									if( values != null && values.Length > 0 )
									{
										foreach( var value in values )
										{
											sw.WriteLine( "    <IgnoreFilePattern>" + value + "</IgnoreFilePattern>" );
										}
									}
								}
								sw.WriteLine( "  </IgnoreFilePatterns>" );
								sw.WriteLine( "</CodeItRight>" );
                                sw.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Write 3 : ", ex);
                    }
                }
            }
		}

		/// <summary> Defaults. </summary>
		private void CreateDefaultInformation()
		{
            // Uses the same | separator that Load joins with and Save splits on.
            SetProperty("ExcludeFilePatterns", "*.min.js|jquery*.js");
		}
	}


}
