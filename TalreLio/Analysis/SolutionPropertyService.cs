/*
 * Keeps a per-solution table of string settings in memory. The table is loaded from an XML file
 * next to the solution when a solution opens and written back to that file when it closes.
 * InitializeService creates the table and subscribes to the project service's open and close
 * events, and UnloadService unsubscribes and discards it, so the getters and setters work only
 * between these two calls. On open, the file's IgnoreFilePattern elements are joined with '|' into
 * the single "ExcludeFilePatterns" key, or defaults are set; on close that key is split back into
 * elements.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;

using TalreLio.Core.Services;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core.ExceptionHandling;

namespace Analysis
{
	/// <summary>
	/// This class encapsulates all settings that are stored at files relative 
	/// to the current open project solutions.
	/// </summary>
	internal sealed class SolutionPropertyService : AbstractService, ISolutionPropertyService
	{
		/// <summary>
		/// Appended to the solution's Location, so a Location ending in "App.sln" gives a settings
		/// file ending in "App.sln.CodeItRight.xml".
		/// </summary>
		private const string PropertyFileExtension = ".CodeItRight.xml";

		/// <summary>
		/// Null before InitializeService and after UnloadService, so a getter or setter called with
		/// a non-empty key at those times fails with a null reference.
		/// </summary>
		private Hashtable properties;

		public SolutionPropertyService() : base()
		{
			// do nothing.
		}

		/// <summary>
		/// Get property of type string.
		/// </summary>
		public string GetProperty(string key, string defaultvalue) 
		{
			if(!string.IsNullOrEmpty(key))
			{
				if(properties.ContainsKey(key)) 
				{
					// A key that is present but holds null returns null here, not defaultvalue.
					return properties[key] as string;
				}
			}
			return defaultvalue;
		}

		/// <summary>
		/// Get property of type bool.
		/// </summary>
		public bool GetProperty(string key, bool defaultvalue) 
		{
			bool result = default;
			if(!string.IsNullOrEmpty(key))
			{
				if(properties.ContainsKey(key)) 
				{
					// Only text that bool.TryParse accepts, such as "true" or "False", is
					// returned; any other stored text, for example "yes", falls back to
					// defaultvalue.
					if(bool.TryParse(properties[key].ToString(), out result))
					{
						return result;
					}
				}
			}
			return defaultvalue;
		}
		
		/// <summary>
		/// Set property.
		/// </summary>
		public void SetProperty(string key, string val) 
		{
			// Null or empty keys are ignored without error, and setting an existing key again
			// keeps only the last value.
			if(!string.IsNullOrEmpty(key))
			{
				if(properties.ContainsKey(key)) 
				{
					properties[key] = val;
				} 
				else 
				{
					properties.Add(key, val);
				}
			}
		}

		/// <summary>
		/// Initialize service
		/// </summary>
		public override void InitializeService() 
		{
			base.InitializeService();
			
			// The table is created before the event subscriptions, so a solution-opened event
			// raised right afterwards finds it ready.
			properties = new Hashtable();

			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
				typeof(IProjectService)
			);
			// Without a project service no events are wired, so no settings file is ever read or
			// written.
			if(projectService != null)
			{
				projectService.SolutionOpened +=
					new SolutionEventHandler(OnSolutionOpened);
				projectService.SolutionClosed +=
					new SolutionEventHandler(OnSolutionClosed);
			}
		}

		/// <summary>
		/// Unload service
		/// </summary>
		public override void UnloadService() 
		{
			base.UnloadService();
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
				typeof(IProjectService)
			);
			if(projectService != null)
			{
				// New delegate instances still remove the earlier handlers, because delegate
				// equality compares the target and the method.
				projectService.SolutionOpened -=
					new SolutionEventHandler(OnSolutionOpened);
				projectService.SolutionClosed -=
					new SolutionEventHandler(OnSolutionClosed);
			}
			
			properties.Clear(); 
			
			properties = null;
		}

		/// <summary>
		/// Save properties when solution is closed.
		/// </summary>
		private void OnSolutionClosed(object sender, SolutionEventArgs e) 
		{
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
				typeof(IProjectService)
			);
			if(projectService != null)
			{
				// Uses the project service's current solution rather than the event argument, and
				// writes only while one is still set.
				if(projectService.CurrentOpenSolution != null) 
				{
					FileInfo fileName = new FileInfo(string.Concat(projectService.CurrentOpenSolution.Location, PropertyFileExtension));
					WriteProperties(fileName);
				}
			}
		}
		
		/// <summary>
		/// Read solution properties.
		/// </summary>
		private void OnSolutionOpened(object sender, SolutionEventArgs e) 
		{
			// Errors from reading the file, including I/O errors, are logged through the
			// handled-exception service instead of reaching whoever raised the event.
			try
			{
				FileInfo fileName = new FileInfo(string.Concat(e.Solution.Location, PropertyFileExtension));
				ReadProperties(fileName);
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService
					(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Read properties from file.
		/// </summary>
		private void ReadProperties(FileInfo filename) 
		{
			bool doSetDefault = true;
			// The lock guards clearing and refilling the table, and SetPropertyDefaults runs only
			// after the lock is released.
			Monitor.Enter(this);
			try 
			{
				// Clearing first keeps settings of a previously opened solution from carrying
				// over.
				properties.Clear();

				if (filename.Exists)
				{
					UnhandledExceptionManager.LogHandler(string.Concat(
						"SolutionPropertyService->Read settings from file \"",
						filename.FullName,
						"\""
					));

					string fileContents = null;
					
					using (FileStream fs = new FileStream(
						       filename.FullName, 
						       FileMode.Open,
						       FileAccess.Read,
						       FileShare.Read))
					{
						using (StreamReader sw = new StreamReader(fs))
						{
							fileContents = sw.ReadToEnd();
						}
					}
					
					if (!string.IsNullOrEmpty(fileContents))
					{
						//Lets try to find IgnoreFilePattern nodes
						try
						{
							XmlDocument doc = new XmlDocument();
							// Without a resolver, external DTDs and entities are not loaded while
							// parsing.
							doc.XmlResolver = null;
							doc.LoadXml(fileContents);
							if(doc.DocumentElement != null)
							{
								// The "//" path searches the whole document, so the first
								// IgnoreFilePatterns element at any depth is used.
								XmlNode rootNode = doc.DocumentElement.SelectSingleNode("//IgnoreFilePatterns");
								if (rootNode != null)
								{
									// Once this node exists, defaults are skipped even when it is
									// empty: zero patterns join to "" and ExcludeFilePatterns
									// becomes empty.
									doSetDefault = false;
									XmlNodeList fileList = rootNode.SelectNodes("IgnoreFilePattern");
									if(fileList != null)
									{
										string[] filePatterns = (string[])Array.CreateInstance(typeof(string), fileList.Count);
										for (int i = 0; i < fileList.Count; i++)
										{
											XmlElement fileNameNode = (XmlElement)fileList[i];
											filePatterns[i] = fileNameNode.InnerText.Trim();
										}
										SetProperty("ExcludeFilePatterns", string.Join("|", filePatterns));
									}
								}
							}
						}
						catch(Exception ex)
						{
							// For malformed XML, doSetDefault is still true because parsing failed
							// before the node was found, so defaults follow.
							UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Read: ", ex);
						}
					}
				}
				else 
				{
					UnhandledExceptionManager.LogHandler(string.Concat(
						"SolutionPropertyService->Read-> no property file: ",
						filename.FullName
						)
					);
				}
			} 
			finally 
			{
				Monitor.Exit(this);
			}
			// Defaults apply when the file is missing or empty, when its XML fails to parse, or
			// when it has no IgnoreFilePatterns node.
			if(doSetDefault)
			{
				UnhandledExceptionManager.LogHandler("SolutionPropertyService->Read-> set defaults.");
				SetPropertyDefaults();
			}
		}

		/// <summary>
		/// Write properties into specified file.
		/// </summary>
		private void WriteProperties(FileInfo filename) 
		{
			// Failures to create the directory or delete the old file are only logged, and writing
			// is still attempted afterwards.
			if (!filename.Directory.Exists)
			{
				try
				{
					filename.Directory.Create();
				}
				catch(Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Write 1 : ", ex);
				}
			}
			if (filename.Exists)
			{
				try
				{
					filename.Delete();
				}
				catch(Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Write 2 : ", ex);
				}
			}
			if(properties != null) 
			{
				// An empty table writes no file, even though the old file may already have been
				// deleted above.
				if(properties.Count > 0) 
				{
					try 
					{
						using (FileStream fs = new FileStream(
							       filename.FullName, 
							       FileMode.OpenOrCreate,
							       FileAccess.Write,
							       FileShare.Write))
						{
							// Truncation drops stale content in case the earlier delete failed and
							// a longer file remains.
							fs.SetLength(0);
							using (StreamWriter sw = new StreamWriter(fs))
							{
								sw.WriteLine("<CodeItRight>");
								sw.WriteLine("  <IgnoreFilePatterns>");
								string excludeFilePatterns = GetProperty("ExcludeFilePatterns", string.Empty);
								if(!string.IsNullOrEmpty(excludeFilePatterns))
								{
									// Empty segments are dropped, so "a||b" writes two
									// IgnoreFilePattern elements.
									string[] filePatterns = excludeFilePatterns.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
									if(filePatterns != null && filePatterns.Length > 0)
									{
										foreach(string filePattern in filePatterns)
										{
											sw.WriteLine(string.Concat("    <IgnoreFilePattern>", filePattern, "</IgnoreFilePattern>"));
										}
									}
								}
								sw.WriteLine("  </IgnoreFilePatterns>");
								sw.WriteLine("</CodeItRight>");
								sw.Flush();
							}
						}
					}
					catch(Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("SolutionPropertyService->Write 3 : ", ex);
					}
				}
			}
		}

		/// <summary>
		/// Set default property values.
		/// </summary>
		private void SetPropertyDefaults() 
		{
			// Two patterns separated by '|', the same format that ReadProperties builds from the
			// file.
			SetProperty("ExcludeFilePatterns", "*.min.js|jquery*.js");
		}
	}
}
