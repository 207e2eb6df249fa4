/*
 * Keeps ignore lists of file extensions and of individual files, each entry being one text line
 * that can be read, written, compared and matched against a FileInfo. IgnoreEntry and
 * IgnoreExtension both wrap an extension string: the first compares case-sensitively, the second
 * ignores case. IgnoreFile wraps a FileInfo and can translate between its full path and a path
 * relative to the open solution's folder. The store classes persist these entries through
 * FileBackedRepository: extensions go to a file beside the log file, and ignored files go to a
 * file named after the currently open solution, which is reloaded on each SolutionOpened event.
 */
using System; 
using System.IO; 
using System.Security.Cryptography; 
using System.IO.Compression;
using System.Resources;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Spelling.State;


namespace App 
{ 
 #region IgnoreEntry class
				/// <summary>
				/// Case-sensitive extension entry: equality, hashing and CompareTo all use the
				/// stored string exactly as it is.
				/// </summary>
				internal class IgnoreEntry : ISingleTextLine, IComparable
				{
#region IgnoreEntry Members
						/// <summary>
						/// Stores the extension in lower case, such as "Main.CS" giving ".cs".
						/// Equals compares with case; MatchesFile lower-cases the file's extension.
						/// </summary>
						public IgnoreEntry(FileInfo fromFile)
						{
							  _Extension = fromFile.Extension.ToLower();
						}
						public IgnoreEntry(string extension)
						{
							  // Stored as given, without lower-casing, so an entry built from
							  // ".CS" never matches through MatchesFile, which compares against
							  // the lower-cased file extension.
							  _Extension = extension;
						}
						public IgnoreEntry()
						{
							  _Extension = string.Empty;
						}

						string _Extension;
						public string GetText()
						{
							  return _Extension;
						}
#endregion
#region Object implementation
						public override bool Equals(object obj)
						{
							  IgnoreEntry withExtension = obj as IgnoreEntry;
							  if (withExtension != null)
							  {
									return withExtension._Extension.Equals(_Extension);
							  }
							  return false;
						}
						public override int GetHashCode()
						{
							  return _Extension.GetHashCode();
						}
#endregion
#region ISingleTextLine members
						public void WriteTo(StreamWriter w)
						{
							  w.WriteLine(_Extension);
						}
						public bool MatchesFile(FileInfo check)
						{
							  return check.Extension.ToLower().Equals(_Extension);
						}

						int IComparable.CompareTo(object obj)
						{
							  IgnoreEntry extension;
							  extension = obj as IgnoreEntry;
							  if (extension == null)
							  {
									// Anything that is not an IgnoreEntry, null included, counts
									// as equal in sort order instead of throwing.
									return 0;
							  }
							  return _Extension.CompareTo(extension._Extension);
						}

						void ISingleTextLine.Read(System.IO.StreamReader reader)
						{
							  // Trimming lets a line padded with spaces read back as the bare
							  // extension.
							  _Extension = reader.ReadLine().Trim();
						}

						void ISingleTextLine.Write(StreamWriter w)
						{
							  // Calls made through ISingleTextLine reach this trimmed Write; the
							  // public WriteTo writes the value untrimmed.
							  w.WriteLine(_Extension.Trim());
						}
#endregion
				}
#endregion


} 

 namespace TalreLio.Spelling.State 
 { 
  #region IgnoreExtension class
				/// <summary>
				/// Case-insensitive extension entry, so ".CS" and ".cs" are equal, hash alike and
				/// match the same files.
				/// </summary>
				public class IgnoreExtension : TalreLio.Spelling.State.ISingleTextLine, IComparable
				{
#region IgnoreExtension Members
						public IgnoreExtension(FileInfo fromFile)
						{
							  _Extension = fromFile.Extension.ToLower();
						}
						public IgnoreExtension(string extension)
						{
							  _Extension = extension;
						}
						public IgnoreExtension()
						{
							  _Extension = string.Empty;
						}

						string _Extension;
						public string Extension
						{
							  get { return _Extension; }
						}
#endregion
#region Object implementation
						public override bool Equals(object obj)
						{
							  IgnoreExtension withExtension = obj as IgnoreExtension;
							  if (withExtension != null)
							  {
									// Passing true makes string.Compare ignore case under the
									// current culture, which is the comparison the hash below must
									// agree with.
									return (string.Compare(withExtension._Extension, _Extension, true) == 0);
							  }
							  return false;
						}
						public override int GetHashCode()
						{
							  // Uses the same culture-aware, case-ignoring comparison as Equals,
							  // so two entries that are equal also get equal hash codes in hashed
							  // collections.
							  return StringComparer.CurrentCultureIgnoreCase.GetHashCode(_Extension);
						}
#endregion
#region ISingleTextLine members
						public void Write(StreamWriter w)
						{
							  // Writes the value untrimmed; writes through the ISingleTextLine
							  // interface use the explicit Write below, which trims.
							  w.WriteLine(_Extension);
						}
						public bool Matches(FileInfo check)
						{
							  return (string.Compare(check.Extension, _Extension, true) == 0);
						}

						int IComparable.CompareTo(object obj)
						{
							  IgnoreExtension extension;
							  extension = obj as IgnoreExtension;
							  if (extension == null)
							  {
									// A null or a foreign object compares as equal rather than
									// throwing.
									return 0;
							  }
							  return string.Compare(_Extension, extension._Extension, true);
						}

						void ISingleTextLine.Read(System.IO.StreamReader reader)
						{
							  _Extension = reader.ReadLine().Trim();
						}

						void ISingleTextLine.Write(StreamWriter w)
						{
							  w.WriteLine(_Extension.Trim());
						}
#endregion
				}
   #endregion 
 } 

 namespace App 
 { 
  #region IgnoreExtensionStore class
				/// <summary>
				/// Persists the extension ignore list in one shared file that is loaded when the
				/// store is constructed and rewritten after every change.
				/// </summary>
				internal class IgnoreExtensionStore : FileBackedRepository<TalreLio.Spelling.State.IgnoreExtension>
				{
#region IgnoreExtensionStore Members
						public IgnoreExtensionStore()
						{
							  try
							  {
									// A failed load is only logged, so construction still
									// succeeds.
									this.Load(GetFilePath());
							  }
							  catch (Exception ex)
							  {
									((IHandledExceptionService)(ServiceManager.Services.GetService(typeof(IHandledExceptionService)))).LogExceptionHandler(ex);
							  }
						}

						protected internal override void OnChanged()
						{
							  try
							  {
									// The whole list is saved on each change; a failed save is
									// logged and base.OnChanged still runs.
									this.Save(GetFilePath());
							  }
							  catch (Exception ex)
							  {
									((IHandledExceptionService)(ServiceManager.Services.GetService(typeof(IHandledExceptionService)))).LogExceptionHandler(ex);
							  }
							  base.OnChanged();
						}

						/// <summary>
						/// Gets the file name
						/// </summary>
						private FileInfo GetFilePath()
						{
							  // The file sits in the same folder as the exception log, with the
							  // fixed name ignore.extensions.txt.
							  return new FileInfo(Path.Combine(Path.GetDirectoryName(UnhandledExceptionManager.LogFileName), "ignore.extensions.txt"));
						}
#endregion
						public void Add(FileInfo fileNameFileInfo)
						{
							  // The FileInfo constructor lower-cases the extension, so "Main.CS"
							  // is stored as ".cs".
							  Add(new TalreLio.Spelling.State.IgnoreExtension(fileNameFileInfo));
						}
				}
#endregion


} 

 namespace TalreLio.Spelling.State 
 { 
  #region IgnoreFile class
				/// <summary>
				/// Entry for a single ignored file, identified by its full path and compared
				/// without regard to case.
				/// </summary>
				public class IgnoreFile : TalreLio.Spelling.State.ISingleTextLine, IComparable
				{
#region IgnoreFile Members
						public IgnoreFile(FileInfo fromFile)
						{
							  _FileInfo = fromFile;
						}
						public IgnoreFile(string relFilePath)
						{
	// If no solution is open, the argument is used unchanged as the path to check.
	string absFilePath = relFilePath;
	IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
	if (projectService != null)
	{
	if (projectService.CurrentOpenSolution != null)
	{
	if (projectService.CurrentOpenSolution.Location != null)
	{
							 string absPath = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
							 if (null != absPath)
							  {
									absFilePath = FileUtilityService.RelativeToAbsolutePath(absPath, relFilePath);
							  }
	}
	}
	}
							if (absFilePath != null)
							{
									// The file info is set only when the resolved file exists;
									// otherwise it stays null, and FullNameOf, Equals and
									// GetHashCode are written to handle that null.
									if (File.Exists(absFilePath))
									{
											 _FileInfo = new FileInfo(absFilePath);
									}
							}
						}
						public IgnoreFile()
						{
						}
#endregion


						#region Properties
						FileInfo _FileInfo;

						public FileInfo FileInfo
						{
							  get { return _FileInfo; }
						}
						/// <summary>
						/// Gives the path relative to the open solution's folder when it can,
						/// otherwise the full path, or null when no file is set.
						/// </summary>
						public string RelFilePath
						{
							  get
							  {
									IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
									if (projectService != null)
									{
	if (projectService.CurrentOpenSolution != null)
	{
	if (projectService.CurrentOpenSolution.Location != null)
	{
							string absPath = Path.GetDirectoryName(projectService.CurrentOpenSolution.Location);
							if (null != absPath && _FileInfo != null)
							{
									return FileUtilityService.AbsoluteToRelativePath(absPath, _FileInfo.FullName);
							}
	}
	}
									}
									return FullNameOf(_FileInfo);
							  }
						}

						private static string FullNameOf(FileInfo file)
						{
							  return file == null ? null : file.FullName;
						}
#endregion
#region Object implementation
						public override bool Equals(object obj)
						{
							  IgnoreFile withPath = obj as IgnoreFile;
							  if (withPath != null)
							  {
									// Two entries that both have no file info give two nulls here,
									// which string.Compare treats as equal.
									return (string.Compare(FullNameOf(withPath._FileInfo), FullNameOf(_FileInfo), true) == 0);
							  }
							  return false;
						}
						public override int GetHashCode()
						{
							  // Returns 0 for a missing file so that it stays consistent with
							  // Equals, which treats two missing files as equal.
							  return _FileInfo == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(_FileInfo.FullName);
						}
#endregion
#region ISingleTextLine members
						public void Write(StreamWriter w)
						{
							  w.WriteLine(_FileInfo.FullName);
						}
						public bool Matches(FileInfo check)
						{
							  return (string.Compare(check.FullName, _FileInfo.FullName, true) == 0);
						}

						int IComparable.CompareTo(object obj)
						{
							  IgnoreFile list = obj as IgnoreFile;
							  if (list == null)
							  {
									return 0;
							  }
							  // string.Compare orders null before any string, so entries without a
							  // file sort first.
							  return string.Compare(FullNameOf(_FileInfo), FullNameOf(list._FileInfo), true);
						}

						void ISingleTextLine.Read(System.IO.StreamReader reader)
						{
							  // Unlike the string constructor, this does not resolve relative
							  // paths or check that the file exists.
							  _FileInfo = new FileInfo(reader.ReadLine().Trim());
						}

						void ISingleTextLine.Write(StreamWriter w)
						{
							  w.WriteLine(_FileInfo.FullName.Trim());
						}
#endregion
				}
   #endregion 
 } 

 namespace App 
 { 
  #region IgnoreFileStore class
				/// <summary>
				/// Adds a shortcut that wraps a FileInfo in an IgnoreFile before adding it.
				/// </summary>
				internal class IgnoreFileStore : FileBackedRepository<TalreLio.Spelling.State.IgnoreFile>
				{
#region IgnoreFileStore Members
						public void Add(FileInfo fileNameFileInfo)
						{
							  Add(new TalreLio.Spelling.State.IgnoreFile(fileNameFileInfo));
						}
#endregion
				}
				#endregion

				#region IgnoreFileSolutionStore
				/// <summary>
				/// Keeps a separate ignore list for each solution, stored beside the solution file.
				/// </summary>
				internal class IgnoreFileSolutionStore : IgnoreFileStore
				{
						public IgnoreFileSolutionStore()
						{
							 IProjectService projectService = ((IProjectService)(ServiceManager.Services.GetService(typeof(IProjectService))));
							 if (projectService != null)
							 {
									// Nothing is loaded in the constructor; the list only fills
									// once a solution is opened.
									projectService.SolutionOpened += new SolutionEventHandler(ProjectService_SolutionOpened);
							 }     
						}

						void ProjectService_SolutionOpened(object sender, SolutionEventArgs e)
						{
							  try
							  {
							  // The file name is the solution's location with ".ignore.files.txt"
							  // appended, so "App.sln" gives "App.sln.ignore.files.txt".
							  FileInfo path = new FileInfo(e.Solution.Location + ".ignore.files.txt");
							  this.Load(path);
							  }
							  catch(Exception ex)
							  {
									((IHandledExceptionService)(ServiceManager.Services.GetService(typeof(IHandledExceptionService)))).LogExceptionHandler(ex);
							  }
						}

						protected internal override void OnChanged()
						{
						 try
							  {
							     IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
									// When no solution is open, changes are not saved, but
									// base.OnChanged still runs.
									if (projectService.CurrentOpenSolution != null)
									{
									FileInfo path = new FileInfo(projectService.CurrentOpenSolution.Location + ".ignore.files.txt");
								  this.Save(path);
									}
							  }
							  catch (Exception ex)
							  {
									((IHandledExceptionService)(ServiceManager.Services.GetService(typeof(IHandledExceptionService)))).LogExceptionHandler(ex);
							  }
							  base.OnChanged();
						}
				}
				#endregion

} 
