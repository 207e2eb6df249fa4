/*
 * Wraps the Visual Studio automation model for the add-in: it finds the TextDocument behind a
 * project file or path, and opens the file in the editor when needed while the user's active
 * document stays in front. It then formats, deletes, replaces or inserts text through EditPoints.
 * Every lookup goes through the ApplicationObject property, which holds a DTE from the constructor
 * or fetches it lazily from the package service. COM references used only inside a method are
 * mostly released in finally blocks through MemoryUtil, while references handed back to the caller
 * become the caller's to release. Edit failures on read-only files become SaveCanceledException,
 * and opening a document for editing also asks the source-control text buffer services whether the
 * file may be edited.
 */
using System;
using System.IO;

using EnvDTE;
using EnvDTE80;
using VSLangProj80;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Win32;
using TalreLio.Core.Wrappers;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// An instance built with the parameterless constructor starts without a DTE and resolves it on
    /// the first read of ApplicationObject. The two-argument constructor takes the DTE and the
    /// AddIn from the add-in host instead.
    /// </summary>
    [Serializable]
    public sealed class AmbienceAddInService : AbstractService, IAmbienceAddInService
    {
        #region Variables

        /// <summary>
        /// Null until the constructor supplies it or ApplicationObject resolves it.
        /// GetCSharpTabSize and GetTabSize read this field directly, so they return their default
        /// value until one of those has happened.
        /// </summary>
        private DTE2 _applicationObject;
        /// <summary>
        /// Set only by the two-argument constructor; stays null for the parameterless one or when
        /// the argument is not an AddIn.
        /// </summary>
        private AddIn _addInInstance;

        public static bool LineChanged = false;

        #endregion

        #region Methods

        #region Public

        public AmbienceAddInService() : base()
        {
        }

        public AmbienceAddInService(object appObject, object addInInst) : base()
        {
            // The "as" casts give null for an argument of the wrong type instead of throwing, so a
            // bad argument only shows up later as a missing DTE or add-in.
            _applicationObject = appObject as DTE2;
            _addInInstance = addInInst as AddIn;
        }

        /// <summary>
        /// Win32 call that stops drawing in the given window until it is called again with
        /// IntPtr.Zero. Only one window can be locked at a time, and the call returns false if
        /// another is already locked. OpenFileKeepingActiveDocument uses it in lock/unlock pairs.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "LockWindowUpdate")]
        public static extern bool LockWindowUpdate(IntPtr hWndLock);

        #endregion

        #endregion

        #region Properties

        #region Public

        public DTE2 ApplicationObject
        {
            get
            {
                // Lazy resolution: the DTE is taken from the package service's _DTE service and
                // cached. If the package service is not registered yet, the property returns null
                // and tries again on the next read.
                if (_applicationObject == null)
                {
                    IPackageService packageService
                        = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

                    if (packageService != null)
                    {
                        _applicationObject = packageService.GetService(typeof(_DTE)) as DTE2;
                    }
                }
                return _applicationObject;
            }
        }

        private string _defaultKeyboardSchema = string.Empty;
        public string DefaultKeyboardSchema
        {
            get
            {
                return _defaultKeyboardSchema;
            }
            set
            {
                _defaultKeyboardSchema = value;
            }
        }

        public AddIn AddInInstance
        {
            get
            {
                return _addInInstance;
            }
        }

        /// <summary>
        /// Reads TabSize from the C# text editor options. The code expects the value boxed as a
        /// short; a value of any other type, a missing category or any COM failure lands in the
        /// empty catch and defaultValue is returned.
        /// </summary>
        public int GetCSharpTabSize(int defaultValue)
        {
            if (_applicationObject != null)
            {
                try
                {
                    Property tabSizeProperty
                        = DTEWrapper.GetProperties(_applicationObject, "TextEditor", "CSharp").Item("TabSize");

                    if (tabSizeProperty != null)
                    {
                        return (short)tabSizeProperty.Value;
                    }
                }
                catch (Exception)
                {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Looks up TabSize for the given editor language, falling back to the AllLanguages
        /// category when the language has none. The value is parsed from its string form, so any
        /// numeric property type works. For example, a language without its own category and an
        /// AllLanguages TabSize of "4" gives 4.
        /// </summary>
        public int GetTabSize(int defaultValue, string language)
        {
            if (_applicationObject != null)
            {
                Properties properties = null;
                try
                {
                    properties = DTEWrapper.GetProperties(_applicationObject, "TextEditor", language);
                }
                catch (Exception)
                {
                }
                // This fallback lookup sits outside any try block, so an exception thrown by it
                // reaches the caller instead of producing defaultValue.
                if (properties == null)
                {
                    properties = DTEWrapper.GetProperties(_applicationObject, "TextEditor", "AllLanguages");
                }
                try
                {
                    // When both lookups gave null, the foreach throws inside this try and
                    // defaultValue is returned. The same happens when no property is named TabSize
                    // or its value does not parse as an int.
                    foreach (Property property in properties)
                    {
                        if (property.Name.Equals("TabSize"))
                        {
                            return int.Parse(property.Value.ToString());
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Tries to open the specified project file inside visual studio and return the corresponding
        /// TextDocument object.
        /// </summary>
        /// <param name="projectFile"></param>
        public TextDocument GetOpenedTextDocument(IProjectFile projectFile)
        {
            // An already open document is used as is. Only when none is found is the file opened,
            // and then the lookup runs again, because the TextDocument is reached through the
            // solution and its project items rather than through the Document returned by the open
            // call.
            TextDocument textDocument = GetTextDocument(projectFile);
            if (textDocument == null)
            {
                Document document = OpenFileKeepingActiveDocument(projectFile.FullName);
                textDocument = GetTextDocument(projectFile);
            }
            // The editability check runs whether or not a document was found. A file that source
            // control refuses to release for editing throws SaveCanceledException even when it is
            // already open, and a file that could not be opened still returns null here.
            if (!CanEditFile(projectFile.FullName))
            {
                throw new SaveCanceledException(projectFile.FullName);
            }
            return textDocument;
        }

        /// <summary>
        /// Tries to open the specified file inside visual studio and return the corresponding
        /// TextDocument object.
        /// </summary>
        /// <param name="fileName"></param>
        public TextDocument GetOpenedTextDocument(string fileName)
        {
            // Same sequence as the IProjectFile overload, but the path lookup has no
            // MiscFilesProject fallback, so it depends on FindProjectItem resolving the path.
            TextDocument textDocument = GetTextDocument(fileName);
            if (textDocument == null)
            {
                Document document = OpenFileKeepingActiveDocument(fileName);
                textDocument = GetTextDocument(fileName);
            }
            if (!CanEditFile(fileName))
            {
                throw new SaveCanceledException(fileName);
            }
            return textDocument;
        }

        /// <summary>
        /// Gets the <c>TextDocument</c> object for the specified project file.
        /// </summary>
        /// <param name="projectFile"></param>
        public TextDocument GetTextDocument(IProjectFile projectFile)
        {
            // A null projectFile or a missing DTE gives null without touching COM.
            if (projectFile != null)
            {
                if (ApplicationObject != null)
                {
                    Solution sln = null;
                    ProjectItem projectItem = null;
                    Document document = null;
                    try
                    {
                        // The chain runs solution, then project item, then Document, then
                        // TextDocument. A failed step leaves its variable null, so control moves
                        // on to the next fallback instead of failing the whole lookup.
                        sln = DTEWrapper.GetSolution(ApplicationObject);
                        try
                        {
                            projectItem = sln.FindProjectItem(projectFile.FullName);
                        }
                        /* calling FindProjectItem on solutions different from c# 
                           throws an exception so we must catch this case */
                        catch (Exception)
                        {
                        }
                        if (projectItem != null)
                        {
                            try
                            {
                                document = projectItem.Document;
                            }
                            /* if a project file was added that is not in any project,
                               Visual Studio automatically registers the file in the 
                               hidden MiscFilesProject and we can't get the Document object
                               from there */
                            catch (Exception)
                            {
                            }
                        }
                        /* if the document object is not found trough the project item, it
                           may be a document that was automatically added to
                           the MiscFilesProject */
                        if (document == null)
                        {
                            // Any failure while scanning the open documents is swallowed, and the
                            // document simply stays null.
                            try
                            {
                                // Files that belong to no project are placed by Visual Studio in a
                                // project whose name contains "MiscFilesProject_". For those
                                // files, the open document with the same full path is used.
                                if (projectFile.Project != null &&
                                    projectFile.Project.Name != null &&
                                    projectFile.Project.Name.IndexOf("MiscFilesProject_") >= 0)
                                {
                                    // The first open document whose full path matches, ignoring
                                    // case, is used.
                                    foreach (Document openDocument in ApplicationObject.Documents)
                                    {
                                        if (string.Equals(openDocument.FullName, projectFile.FullName,
                                            StringComparison.OrdinalIgnoreCase))
                                        {
                                            document = openDocument;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                        // Returns the TextDocument as soon as one is found. The Document reference
                        // is released in the finally block, while the TextDocument goes to the
                        // caller to release; FormatProjectFile and CreateEditPoint release theirs.
                        if (document != null)
                        {
                            return document.Object("TextDocument") as TextDocument;
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                    finally
                    {
                        // Runs on the successful return too. Releasing in reverse order of
                        // acquisition keeps each COM wrapper alive until the objects taken from it
                        // are done.
                        MemoryUtil.ReleaseComObject<Document>(ref document);
                        MemoryUtil.ReleaseComObject<ProjectItem>(ref projectItem);
                        MemoryUtil.ReleaseComObject<Solution>(ref sln);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the <c>TextDocument</c> object for the specified file path.
        /// </summary>
        /// <param name="filePath"></param>
        public TextDocument GetTextDocument(string filePath)
        {
            // A null path or a missing DTE gives null. Otherwise the lookup is the solution-based
            // part of the IProjectFile overload, and a file reachable only through the
            // miscellaneous files project yields null.
            if (filePath != null)
            {
                if (ApplicationObject != null)
                {
                    Solution sln = null;
                    ProjectItem projectItem = null;
                    Document document = null;
                    try
                    {
                        sln = DTEWrapper.GetSolution(ApplicationObject);
                        try
                        {
                            projectItem = sln.FindProjectItem(filePath);
                        }
                        /* calling FindProjectItem on solutions different from c# 
                           throws an exception so we must catch this case */
                        catch (Exception)
                        {
                        }
                        if (projectItem != null)
                        {
                            try
                            {
                                document = projectItem.Document;
                            }
                            /* if a project file was added that is not in any project,
                               Visual Studio automatically registers the file in the 
                               hidden MiscFilesProject and we can't get the Document object
                               from there */
                            catch (Exception)
                            {
                            }
                        }
                        if (document != null)
                        {
                            return document.Object("TextDocument") as TextDocument;
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                    finally
                    {
                        // Releases the intermediate COM references even when the TextDocument is
                        // returned from the try block.
                        MemoryUtil.ReleaseComObject<Document>(ref document);
                        MemoryUtil.ReleaseComObject<ProjectItem>(ref projectItem);
                        MemoryUtil.ReleaseComObject<Solution>(ref sln);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the full name of the project file.
        /// </summary>
        /// <param name="projectIDE"></param>
        public string GetIDEProjectFileName(EnvDTE.Project projectIDE)
        {
            string fileName = null;
            try
            {
                if (projectIDE != null)
                {
                    // An unmodeled project (this Kind GUID) has no project file: it, a null project
                    // and any COM failure give null.
                    if (!projectIDE.Kind.Equals("{67294A52-A4F0-11D2-AA88-00C04F688DDE}"))
                    {
                        fileName = projectIDE.FullName;
                    }
                }
            }
            catch (Exception)
            {
            }
            return fileName;
        }

        /// <summary>
        /// Opens the file with the specified full path in the current active VisualStudio document and 
        /// makes it active.
        /// </summary>
        /// <param name="filePath"></param>
        public Document OpenFileInActiveDocument(string filePath)
        {
            Window window = null;
            try
            {
                window = ApplicationObject.ItemOperations.OpenFile(filePath, 
                    EnvDTE.Constants.vsViewKindTextView);
                if (window != null)
                {
                    return window.Document;
                }
            }
            catch (Exception e)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService)))
                    .LogExceptionHandler(e);
            }
            finally
            {
                MemoryUtil.ReleaseComObject<Window>(ref window);
            }
            return null;
        }

        /// <summary>
        /// Returns the full name without the leading global namespace.
        /// </summary>
        /// <param name="fullName"></param>
        public string GetFullNameWithoutGlobal(string fullName)
        {
            // With a global namespace name G, "G" gives an empty string, "N.C" (no G in it) comes
            // back unchanged, and "G.N.C" gives "N.C", because the substring skips G plus one
            // separator character. A null input gives null.
            if (fullName != null)
            {
                // The parser service is fetched on every call and is expected to be registered,
                // since its GlobalNamespace is used without a null check.
                IParserService ps = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                if (fullName.Equals(ps.GlobalNamespace))
                {
                    return string.Empty;
                }
                else if (fullName.IndexOf(ps.GlobalNamespace) < 0)
                {
                    return fullName;
                }
                else
                {
                    return fullName.Substring(ps.GlobalNamespace.Length + 1);
                }
            }
            return null;
        }

        /// <summary>
        /// Formats the text between the region's start and end positions. Both EditPoints are
        /// created at the document start and then moved, because CreateEditPoint copies the
        /// position of the point it is called on. A null file, a null region or a file with no
        /// TextDocument leaves the text unchanged.
        /// </summary>
        public void FormatProjectFileRegion(IProjectFile projectFile, IRegion region)
        {
            if (projectFile != null)
            {
                if (region != null)
                {
                    EditPoint startPoint = null;
                    EditPoint endPoint = null;
                    TextDocument textDocument = null;
                    try
                    {
                        textDocument = GetTextDocument(projectFile);
                        if (textDocument != null)
                        {
                            startPoint = textDocument.StartPoint.CreateEditPoint();
                            endPoint = textDocument.StartPoint.CreateEditPoint();
                            startPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
                            endPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);
                            FormatRegionInTextDocument(startPoint, endPoint);
                        }
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                        MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                        // The TextDocument came from GetTextDocument inside this method, so it is
                        // released here along with the two EditPoints.
                        MemoryUtil.ReleaseComObject<TextDocument>(ref textDocument);
                    }
                }
            }
        }

        /// <summary>
        /// The same as FormatProjectFileRegion for explicit line and column values. The caller
        /// passes the TextDocument in and keeps ownership, so only the EditPoints created here are
        /// released.
        /// </summary>
        public void FormatTextDocumentRegion(TextDocument textDocument, int startLine, int startColumn,
            int endLine, int endColumn)
        {
            if (textDocument != null)
            {
                EditPoint startPoint = null;
                EditPoint endPoint = null;
                try
                {
                    startPoint = textDocument.StartPoint.CreateEditPoint();
                    endPoint = textDocument.StartPoint.CreateEditPoint();
                    startPoint.MoveToLineAndOffset(startLine, startColumn);
                    endPoint.MoveToLineAndOffset(endLine, endColumn);
                    FormatRegionInTextDocument(startPoint, endPoint);
                }
                finally
                {
                    MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                    MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                }
            }
        }

        /// <summary>
        /// The same idea with absolute character offsets counted from the document start, which
        /// spares the caller the conversion to line and column.
        /// </summary>
        public void FormatTextDocumentRegion(TextDocument textDocument, int startOffset, int endOffset)
        {
            if (textDocument != null)
            {
                EditPoint startPoint = null;
                EditPoint endPoint = null;
                try
                {
                    startPoint = textDocument.StartPoint.CreateEditPoint();
                    endPoint = textDocument.StartPoint.CreateEditPoint();
                    startPoint.MoveToAbsoluteOffset(startOffset);
                    endPoint.MoveToAbsoluteOffset(endOffset);
                    FormatRegionInTextDocument(startPoint, endPoint);
                }
                finally
                {
                    MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                    MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                }
            }
        }

        /// <summary>
        /// Auto formats the whole specified IProjectFile instance.
        /// </summary>
        /// <param name="projectFile"></param>
        public void FormatProjectFile(IProjectFile projectFile)
        {
            // Formats the whole file by placing one point at the start of the document and the
            // other at its end. A null projectFile needs no check of its own, because
            // GetTextDocument returns null for it and nothing happens.
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            TextDocument textDocument = null;
            try
            {
                textDocument = GetTextDocument(projectFile);
                if (textDocument != null)
                {
                    startPoint = textDocument.StartPoint.CreateEditPoint();
                    endPoint = textDocument.StartPoint.CreateEditPoint();
                    startPoint.StartOfDocument();
                    endPoint.EndOfDocument();
                    FormatRegionInTextDocument(startPoint, endPoint);
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<EditPoint>(ref endPoint);
                MemoryUtil.ReleaseComObject<TextDocument>(ref textDocument);
            }
        }
        
        /// <summary>
        /// SmartFormat applies the language's formatting rules to the lines between the two points.
        /// A null point does nothing.
        /// </summary>
        public void FormatRegionInTextDocument(EditPoint startPoint, EditPoint endPoint)
        {
            if (startPoint != null)
            {
                if (endPoint != null)
                {
                    try
                    {
                        startPoint.SmartFormat(endPoint);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        // startPoint.Parent is the TextDocument and its Parent the Document, whose
                        // FullName is the file on disk. A read-only file turns the COM failure
                        // into SaveCanceledException; any other cause is rethrown with "throw;" so
                        // the original COMException and its stack trace are kept.
                        if (FileUtilityService.HasAttribute(startPoint.Parent.Parent.FullName,
                            System.IO.FileAttributes.ReadOnly))
                        {
                            throw new SaveCanceledException();
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the text between the two points, with the same read-only mapping of COM failures
        /// as FormatRegionInTextDocument.
        /// </summary>
        public void DeleteRegionInTextDocument(EditPoint startPoint, EditPoint endPoint)
        {
            if (startPoint != null)
            {
                if (endPoint != null)
                {
                    try
                    {
                        startPoint.Delete(endPoint);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        if (FileUtilityService.HasAttribute(startPoint.Parent.Parent.FullName,
                            System.IO.FileAttributes.ReadOnly))
                        {
                            throw new SaveCanceledException();
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the text between the points with insertedText. The autoformat option makes the
        /// editor format the new text as part of the same call, so the caller does not need a
        /// separate SmartFormat pass.
        /// </summary>
        public void ReplaceRegionInTextDocument(EditPoint startPoint, EditPoint endPoint, string insertedText)
        {
            if (startPoint != null)
            {
                if (endPoint != null)
                {
                    try
                    {
                        startPoint.ReplaceText(endPoint, insertedText,
                            (int)vsEPReplaceTextOptions.vsEPReplaceTextAutoformat);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        if (FileUtilityService.HasAttribute(startPoint.Parent.Parent.FullName,
                            System.IO.FileAttributes.ReadOnly))
                        {
                            throw new SaveCanceledException();
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts text at a single point; there is no end point, so only startPoint is checked for
        /// null.
        /// </summary>
        public void InsertTextInTextDocument(EditPoint startPoint, string insertedText)
        {
            if (startPoint != null)
            {
                try
                {
                    startPoint.Insert(insertedText);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    if (FileUtilityService.HasAttribute(startPoint.Parent.Parent.FullName,
                        System.IO.FileAttributes.ReadOnly))
                    {
                        throw new SaveCanceledException();
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the file with the specified path to the given project.
        /// </summary>
        /// <param name="currentProjectDTE"></param>
        /// <param name="filePath"></param>
        public ProjectItem AddProjectItemFromFile(EnvDTE.Project currentProjectDTE, string filePath)
        {
            // Adds an existing file to the given project. A null project gives null.
            ProjectItem projectItem = null;
            if (currentProjectDTE != null)
            {
                try
                {
                    projectItem = currentProjectDTE.ProjectItems.AddFromFile(filePath);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    string fileName = null;
                    try
                    {
                        // The project file's path is needed to tell a read-only project apart from
                        // other failures.
                        fileName = currentProjectDTE.FullName;
                    }
                    catch (Exception)
                    {
                        // If even the project's FullName cannot be read, the add failure is
                        // reported as null instead of an exception.
                        return null;
                    }
                    // A project whose FullName is null also falls through to return null, which
                    // swallows the COM failure.
                    if (fileName != null)
                    {
                        if (FileUtilityService.HasAttribute(fileName, System.IO.FileAttributes.ReadOnly))
                        {
                            throw new SaveCanceledException();
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            return projectItem;
        }

        /// <summary>
        /// Saves the given text document to file and closes it.
        /// </summary>
        /// <param name="textDocument"></param>
        public bool SaveAndCloseDocument(TextDocument textDocument)
        {
            // Returns true when the document was saved and closed, and also when there was nothing
            // to close (null textDocument or no parent Document). It returns false only for a
            // read-only file, which is left open and unsaved. An exception from Close still
            // reaches the caller after the Document is released.
            Document document = null;
            bool readOnly = false;
            if (textDocument != null)
            {
                try
                {
                    document = textDocument.Parent;
                    if (document != null)
                    {
                        readOnly = FileUtilityService.HasAttribute(document.FullName,
                            System.IO.FileAttributes.ReadOnly);
                        if (!readOnly)
                        {
                            document.Close(vsSaveChanges.vsSaveChangesYes);
                        }
                    }
                }
                finally
                {
                    MemoryUtil.ReleaseComObject<Document>(ref document);
                }
            }
            return (readOnly == false);
        }

        /// <summary>
        /// Navigates the IDE's code editor to the given line of the specified file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="line"></param>
        public void NavigateToProjectFileLine(string fileName, int line)
        {
            // A null or empty file name does nothing.
            if (fileName != null)
            {
                if (fileName.Length > 0)
                {
                    // Opens the file in a text view, or brings it forward if it is already open,
                    // before the selection is moved.
                    Window window = ApplicationObject.ItemOperations.OpenFile(fileName,
                        EnvDTE.Constants.vsViewKindTextView);
                    Document activeDocument = null;
                    try
                    {
                        // If the active document cannot be read, navigation is skipped silently.
                        activeDocument = DTEWrapper.GetActiveDocument(ApplicationObject);
                    }
                    catch { }
                    if (activeDocument != null)
                    {
                        TextSelection textSelection = (TextSelection)activeDocument.Selection;
                        textSelection.MoveToLineAndOffset(line, 1, false);
                        textSelection.StartOfLine(vsStartOfLineOptions.vsStartOfLineOptionsFirstText, false);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new EditPoint to be used for text manipulation for VS.NET
        /// </summary>
        /// <param name="projectFile"></param>
        public object CreateEditPoint(IProjectFile projectFile, int line, int column)
        {
            if (projectFile != null)
            {
                EditPoint startPoint = null;
                EditPoint tmpPoint = null;
                TextDocument textDocument = null;
                try
                {
                    textDocument = GetTextDocument(projectFile);
                    if (textDocument != null)
                    {
                        startPoint = textDocument.StartPoint.CreateEditPoint();
                        tmpPoint = textDocument.StartPoint.CreateEditPoint();
                        tmpPoint.MoveToLineAndOffset(line, 1);
                        tmpPoint.EndOfLine();
                        if (tmpPoint.LineCharOffset > column)
                        {
                            startPoint.MoveToLineAndOffset(line, column);
                        }
                        else
                        {
                            startPoint.MoveToPoint(tmpPoint);
                        }
                        // The returned EditPoint is not released here; the caller owns it. It is
                        // typed as object, and GetLineFromEditPoint and GetColumnFromEditPoint
                        // unwrap it again.
                        return startPoint;
                    }
                }
                finally
                {
                    MemoryUtil.ReleaseComObject<TextDocument>(ref textDocument);
                    // Only the TextDocument and the temporary point are released, even on the
                    // return path.
                    MemoryUtil.ReleaseComObject<EditPoint>(ref tmpPoint);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the point's line, or -1 when the argument is null or not an EditPoint.
        /// </summary>
        public int GetLineFromEditPoint(object editPointObj)
        {
            if (editPointObj != null)
            {
                EditPoint editPoint = editPointObj as EditPoint;
                if (editPoint != null)
                {
                    return editPoint.Line;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the point's character offset within its line, or -1 when the argument is null or
        /// not an EditPoint.
        /// </summary>
        public int GetColumnFromEditPoint(object editPointObj)
        {
            if (editPointObj != null)
            {
                EditPoint editPoint = editPointObj as EditPoint;
                if (editPoint != null)
                {
                    return editPoint.LineCharOffset;
                }
            }
            return -1;
        }

        #endregion

        #region Public Overrides

        /// <summary>
        /// Nothing is released on unload; the DTE and add-in references stay as they are.
        /// </summary>
        public override void UnloadService()
        {
        }

        #endregion

        #region Non-Public

        /// <summary>
        /// Opens the file in a text view and then reactivates whatever document was active before,
        /// so the user's view does not change. Drawing of the main window is locked for the
        /// duration when there is a document to return to. It returns the opened Document, or null
        /// when opening failed.
        /// </summary>
        private Document OpenFileKeepingActiveDocument(string fileName)
        {
            Document activeDocument = null;
            try
            {
                activeDocument = DTEWrapper.GetActiveDocument(ApplicationObject);
            }
            catch { }
            if (activeDocument != null)
            {
                try
                {
                    // The lock is taken only when there is an active document to switch back to.
                    // Without one there is no reactivation step, and so nothing to hide.
                    bool retval = LockWindowUpdate(WindowWrapper.GetHWnd(ApplicationObject.MainWindow));
                }
                catch (Exception)
                {
                }
            }
            Window window = null;
            try
            {
                window = ApplicationObject.ItemOperations.OpenFile(fileName, 
                    EnvDTE.Constants.vsViewKindTextView);
                // DoEvents pumps pending window messages so the editor finishes opening the file
                // before the previous document is activated again.
                System.Windows.Forms.Application.DoEvents();
                return window.Document;
            }
            catch (System.IO.FileLoadException)
            {
            }
            catch (Exception exc)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService)))
                    .LogExceptionHandler(exc);
            }
            finally
            {
                // The finally block runs after the successful return as well, so the previous
                // document is always restored and the window unlocked. A COM failure while
                // reactivating is ignored, so that the unlock below still runs.
                try
                {
                    if (activeDocument != null)
                    {
                        activeDocument.Activate();
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
                if (activeDocument != null)
                {
                    try
                    {
                        // Unlocks under the same condition that locked, so each lock is paired
                        // with one unlock.
                        bool retval = LockWindowUpdate(System.IntPtr.Zero);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Releases the Window and the previously active Document. The Document returned
                // from the try block was already taken from the window before this release.
                MemoryUtil.ReleaseComObject<Window>(ref window);
                MemoryUtil.ReleaseComObject<Document>(ref activeDocument);
            }
            return null;
        }

        #endregion

        #region Win32

        /// <summary>
        /// Decides whether the editor may change the file, based on the text manager's
        /// source-control status of the file's buffer. Every path that does not end in an explicit
        /// refusal returns true, including a missing text manager or a failed status query.
        /// </summary>
        static private bool CanEditFile(string fileName)
        {
            IPackageService ps = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            IVsTextManager iTextManager
                = ps.GetService(typeof(SVsTextManager)) as IVsTextManager;
            int nonEditable = 0;
            int statusFlags = 0;
            if (iTextManager != null)
            {
                // A return value of 0 is success; any other value skips the checks and the file
                // counts as editable.
                if (iTextManager.GetBufferSccStatus2(fileName, out nonEditable, out statusFlags) == 0)
                {
                    // The query-edit service is consulted only when the buffer reports itself
                    // non-editable and status bit 256 is set; every other status counts as
                    // editable.
                    if (nonEditable != 0 &&
                        (statusFlags & 256) == 256)
                    {
                        IVsQueryEditQuerySave2 queryEditQuerySave
                            = (IVsQueryEditQuerySave2)ps.GetService(typeof(SVsQueryEditQuerySave));
                        string[] files = { fileName };
                        uint result, outFlags;
                        // Asks to edit this single file, passing flag 64 and no extra file info. A
                        // successful call whose result is QER_EditOK allows the edit.
                        if (queryEditQuerySave.QueryEditFiles(
                            64u,
                            1, files, null, null, out result, out outFlags) == 0
                            && result == (uint)tagVSQueryEditResult.QER_EditOK)
                        {
                            return true;
                        }
                        else if ((outFlags & 32u) == 32u)
                        {
                            if ((System.IO.File.GetAttributes(fileName) &
                            System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            // Reached for editable buffers, failed queries and the cases not refused above.
            return true;
        }

        #endregion

        #endregion
    }
}
