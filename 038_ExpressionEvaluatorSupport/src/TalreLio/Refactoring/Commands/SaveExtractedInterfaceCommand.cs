/*
 * Extracts a chosen set of class members into a new interface source file, adds that file to the
 * project and edits the class so it implements the interface. The constructor captures the class,
 * the members, the target path and name, and looks up the services that later steps share. Run
 * backs up every file that declares the class, writes the interface through CreateInterface, adds
 * the file to the project, then calls AddHistoryItem to edit member declarations and the class
 * base list. After that it reparses the files and reports progress to the output view. On a
 * failure it restores the backup; output rows collected in usedRowTokens during AddHistoryItem are
 * flushed by Run at the end.
 */
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Refactoring.Utils;
using System.Globalization;
using System.IO;


namespace TalreLio.Refactoring.Commands
{
    public sealed class SaveExtractedInterfaceCommand : AbstractCommand
    {
        private TalreLio.CodeObjectModel.Reflection.IClassInterface currentClass;
        private TalreLio.CodeObjectModel.Reflection.ITypeDeclaration currentTypeDeclaration;
        private TalreLio.CodeObjectModel.Reflection.IProjectFile currentProjectFile;
        /// <summary>
        /// AddHistoryItem sorts this collection and then works through it from its last member to
        /// its first.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.MemberCollection selectedMembers;
        private TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambienceService;
        private TalreLio.CodeObjectModel.Reflection.IParserService parserService;
        private TalreLio.Core.Services.OutputViewService outputViewService;
        private TalreLio.Core.Services.AmbienceReflectionDecorator ambienceReflectionDecorator;
        /// <summary>
        /// Target path of the generated file; it is opened with FileMode.CreateNew, so an existing
        /// file at this path makes CreateInterface throw and Run roll back.
        /// </summary>
        private string interfaceFilePath = string.Empty;
        private string name = string.Empty;
        /// <summary>
        /// Filled by AddHistoryItem with one prepared output row per updated member, and flushed by
        /// Run only after every declaring file has been reparsed.
        /// </summary>
        private System.Collections.Specialized.StringCollection usedRowTokens = new System.Collections.Specialized.StringCollection();
      
        public SaveExtractedInterfaceCommand(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile,
            TalreLio.CodeObjectModel.Reflection.IClassInterface currentClass,
            TalreLio.CodeObjectModel.Reflection.MemberCollection members,
            string interfaceFilePath,
            string interfaceName)
        {
            this.currentClass = currentClass;
            this.selectedMembers = members;
            this.interfaceFilePath = interfaceFilePath;
            this.name = interfaceName;
            this.currentProjectFile = projectFile;
            // A class may be declared in several files, keyed by file full name; this picks the
            // declaration in the given file, whose Unit.Project later receives the new interface
            // file.
            this.currentTypeDeclaration = currentClass.TypeDeclarations[projectFile.FullName];

            // Services are resolved once here with an "as" cast, so an unregistered service leaves
            // a null field and the first call through it in Run throws.
            this.parserService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService))
                as TalreLio.CodeObjectModel.Reflection.IParserService;
            this.ambienceService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService))
                as TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService;
            this.outputViewService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.OutputViewService))
                as TalreLio.Core.Services.OutputViewService;
            // This decorator produces both the interface text and the text that makes the class
            // and its members implement it.
            this.ambienceReflectionDecorator = TalreLio.Core.Services.AmbienceService.CurrentAmbience(projectFile);
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        public override void Run()
        {
            // The pane is cleared so the rows written by this run, including the final flush,
            // stand on their own.
            this.outputViewService.Clear();
            this.outputViewService.AddRow("\n  ------ Extract Interface operation started: ------\n\n");

            // Holds false through the whole method and is passed as is to UndoAndPop in both
            // failure handlers.
            bool haveAddedBase = false;

            // create an undo/redo context
            TalreLio.CodeObjectModel.Reflection.IBackupService backupService
                = ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IBackupService))
                as TalreLio.CodeObjectModel.Reflection.IBackupService;
            TalreLio.CodeObjectModel.Reflection.IUndoContextService undoService
                = ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IUndoContextService))
                as TalreLio.CodeObjectModel.Reflection.IUndoContextService;

            // history operation to add interface
            TalreLio.CodeObjectModel.Reflection.TypeDeclarationListDictionary declarationList = ((TalreLio.CodeObjectModel.Reflection.IType)this.currentClass).TypeDeclarations;
            // One project file per declaration is collected so the backup covers every part of the
            // class; for example, declarations in A.cs and B.cs give a two-file collection.
            int declarationCount = declarationList.Count;
            TalreLio.CodeObjectModel.Reflection.ProjectFileCollection projectFiles = new TalreLio.CodeObjectModel.Reflection.ProjectFileCollection();
            for(int i = 0; i < declarationCount; i++)
            {
                projectFiles.Add(declarationList[i].ProjectFile);
            }
            // Backup is taken before the try block, so both catch handlers can restore these files
            // with UndoAndPop; the interface path is recorded along with them.
            backupService.Backup(projectFiles, this.interfaceFilePath, TalreLio.CodeObjectModel.Reflection.HistoryItemOperation.ExtractInterface);
            try
            {
                // create the new file with the generated interface
                this.CreateInterface();
                // Runs only after CreateInterface returns, so this row is written only once the
                // file exists on disk.
                this.outputViewService.AddRow(System.String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                    "  Added new interface '{0}' in file '{1}' ...\n",
                    this.name,
                    this.interfaceFilePath));

                // add new file to the project
                TalreLio.CodeObjectModel.Reflection.IProjectService projectService 
                    = ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService))
                    as TalreLio.CodeObjectModel.Reflection.IProjectService;
                // The file must already exist for AddProjectItemFromFile; the returned COM item is
                // not needed and is released at once.
                EnvDTE.ProjectItem newProjectItem = projectService.AddProjectItemFromFile(this.currentTypeDeclaration.Unit.Project, this.interfaceFilePath, true) as EnvDTE.ProjectItem;
                MemoryUtil.ReleaseComObject<EnvDTE.ProjectItem>(ref newProjectItem);

                // add entry to the undo/redo context
                this.AddHistoryItem(this.currentProjectFile);

                // get IProjectFile for new interface file
                TalreLio.CodeObjectModel.Reflection.IProjectFile newInterfaceProjectFile = projectService.GetProjectFileByFileName(
                    this.currentTypeDeclaration.Unit.Project.Name, this.interfaceFilePath);
                this.ambienceService.FormatProjectFile(newInterfaceProjectFile);

                TalreLio.CodeObjectModel.Reflection.IParserService parserService 
                    = ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService))
                    as TalreLio.CodeObjectModel.Reflection.IParserService;
                // Each declaring file is registered with the undo service and reparsed so the
                // model reflects the inserted text; a ParserException is logged for that file only
                // and does not stop the loop or roll anything back.
                for(int i = 0; i < declarationCount; i++)
                {
                    TalreLio.CodeObjectModel.Reflection.IProjectFile currentProjectFile = projectFiles[i];
                    try
                    {
                        // add entry to the undo/redo context
                        undoService.AddFile(currentProjectFile);

                        TalreLio.CodeObjectModel.Reflection.IParseInformation parserInfomation = parserService.ParseFile(currentProjectFile);
                    }
                    catch(TalreLio.CodeObjectModel.Reflection.ParserException ex)
                    {
                        ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService) ServiceManager.Services.GetService(
                            typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
                    }
                }

                // format rows
                this.outputViewService.FlushOutputText(this.usedRowTokens);
                this.outputViewService.AddRow("\n  ---------------------- Done ----------------------\n" +
                    "  Extract Interface operation was done successfully.\n");
                this.outputViewService.ActivateOutputPanes(true);
            }
            catch(SaveCanceledException scEx)
            {
                ((TalreLio.CodeObjectModel.Reflection.IMessageService) ServiceManager.Services.GetService(
                    typeof(TalreLio.CodeObjectModel.Reflection.IMessageService))).ShowExclamation(
                    scEx.Message, TalreLio.Core.Constants.ApplicationName);

                this.outputViewService.AddRow(System.String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                    "  warning: {0}\n", scEx.Message));
                backupService.UndoAndPop(haveAddedBase);
                this.outputViewService.AddRow("\n  ---------------------- Done ----------------------\n" +
                    "  Extract Interface operation failed\n");
                this.outputViewService.ActivateOutputPanes(false);
            }
            catch(System.Exception ex)
            {
                (ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)) as TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).LogExceptionHandler(ex);
                
                this.outputViewService.AddRow(System.String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                    "  error: {0}\n", ex.Message));
                backupService.UndoAndPop(haveAddedBase);
                this.outputViewService.AddRow("\n  ---------------------- Done ----------------------\n" +
                    "  Extract Interface operation failed\n");
                this.outputViewService.ActivateOutputPanes(false);
            }
        }

        /// <summary>
        /// Builds the interface source and writes it to interfaceFilePath. The using list is
        /// derived from the selected members' signatures, and the text is placed in the namespace
        /// of the current declaration with the class's type parameters. FileMode.CreateNew with
        /// FileShare.None makes an existing file raise an IOException instead of being overwritten.
        /// StreamWriter built over a stream writes UTF-8 without a byte order mark.
        /// </summary>
        private void CreateInterface()
        {
            TalreLio.CodeObjectModel.Reflection.UsingMemberListDictionary usingMemberList = new TalreLio.CodeObjectModel.Reflection.UsingMemberListDictionary();
            // Fills usingMemberList with the using entries the member signatures need in the new
            // file.
            parserService.PopulateUsingFromInterfaceMembersSignature(
                this.currentClass,
                this.selectedMembers,
                usingMemberList);

            System.String nestedType = ambienceReflectionDecorator.ConvertToInterface(
                this.currentTypeDeclaration.NamespaceDeclaration,
                usingMemberList,
                this.selectedMembers,
                this.name,
                this.currentClass.TypeParameters);

            using(System.IO.FileStream interfaceFile = new System.IO.FileStream(this.interfaceFilePath,
                System.IO.FileMode.CreateNew,
                System.IO.FileAccess.Write,
                System.IO.FileShare.None))
            {
                using(System.IO.StreamWriter writer = new System.IO.StreamWriter(interfaceFile))
                {
                    writer.Write(nestedType);
                    writer.Flush();
                }
            }
        }

        /// <summary>
        /// Edits the class source in two phases. First, each selected member gets the text from
        /// ConvertMethodImplements inserted at the end of its declaration region, in that member's
        /// own file. Then the implements text is inserted after the base list, or after the name or
        /// last type parameter when there is no base list, and the class header region is
        /// formatted. The text document comes from the currentProjectFile field, while the
        /// projectFile argument is used only for the final FormatProjectFileRegion call.
        /// </summary>
        private void AddHistoryItem(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile)
        {
            // save primary type region and inner region
            TalreLio.CodeObjectModel.Reflection.IRegion updateRegion =
                ((TalreLio.CodeObjectModel.Reflection.IScope)this.currentClass.TypeDeclarations[this.currentProjectFile.FullName].DeclarationIdentifier).Region.Clone();

            EnvDTE.TextDocument textDocument = null;
            EnvDTE.TextPoint textPoint = null;
            EnvDTE.EditPoint editPoint = null;
            TalreLio.CodeObjectModel.Reflection.IProjectService projectService
                = ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService))
                as TalreLio.CodeObjectModel.Reflection.IProjectService;
            // Yields the interface name passed to the constructor.
            string interfaceName = this.GetInnerClassName(interfaceFilePath);
            System.String classImplement = this.ambienceReflectionDecorator.ConvertTypeImplements(
                this.currentClass.TypeDeclarations[this.currentProjectFile.FullName],
                this.currentClass,
                interfaceName,
                this.currentClass.TypeParameters);
            int addedLineCount = classImplement.IndexOf(System.Environment.NewLine) >= 0 ? 1 : 0;
            // sort members first!
            this.selectedMembers.Sort();
            for(int i = this.selectedMembers.Count - 1; i >= 0; i--)
            {
                TalreLio.CodeObjectModel.Reflection.IMember currentMember = this.selectedMembers[i];

                string projectFileName = currentMember.ProjectFile.FullName;
                // A member whose project file has no project is looked up with a null project
                // name.
                TalreLio.CodeObjectModel.Reflection.IProjectFile memberProjectFile = projectService.GetProjectFileByFileName(currentMember.ProjectFile.Project == null ? null : currentMember.ProjectFile.Project.Name, projectFileName);
                try
                {
                    // Each member may live in a different file of a partial class, so its own
                    // document is opened; the COM objects are released in the finally block on
                    // every iteration.
                    textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(memberProjectFile);
                    textPoint = textDocument.StartPoint;
                    editPoint = textPoint.CreateEditPoint();

                    System.String methodText = this.ambienceReflectionDecorator.ConvertMethodImplements(
                        currentMember,
                        interfaceName);

                    // Empty text means the member needs no change, and no output row is written
                    // for it.
                    if(methodText.Length > 0)
                    {
                        // After the loop, updateRegion holds the region of the last member that
                        // was changed, or the class identifier region if none was changed.
                        updateRegion = currentMember.DeclarationRegion.Clone();

                        string updateTaskListMessage = System.String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                            "  Updated member '{0}' which implements interface member '{1}' ...\n",
                            currentMember.Name,
                            System.String.Format("{0}.{1}", interfaceName, currentMember.Name));
                        string reportMessage = System.String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                            "  Updated member '{0}' which implements interface member '{1}' in file '{2}' at line {3}, col {4} ...",
                            currentMember.Name,
                            System.String.Format("{0}.{1}", interfaceName, currentMember.Name),
                            projectFileName,
                            updateRegion.EndLine + addedLineCount,
                            updateRegion.EndColumn);
                        int tokenIdx = this.usedRowTokens.Add(TalreLio.Core.Services.OutputViewService.PrepareOutputText(updateTaskListMessage, projectFileName, updateRegion.EndLine + addedLineCount, updateRegion.EndColumn));

                        this.outputViewService.AddRowWithForceTaskList(reportMessage, projectFileName, updateRegion.EndLine + addedLineCount);

                        // Original coordinates are used here, without addedLineCount, because the
                        // implements text has not been inserted yet.
                        editPoint.MoveToLineAndOffset(updateRegion.EndLine, updateRegion.EndColumn);
                        this.ambienceService.InsertTextInTextDocument(editPoint, methodText);

                        // save end line of inserted region
                        updateRegion.EndLine = editPoint.Line;
                        updateRegion.EndColumn = editPoint.LineCharOffset;
                    }
                }
                finally
                {
                    MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref editPoint);
                    MemoryUtil.ReleaseComObject<EnvDTE.TextPoint>(ref textPoint);
                    MemoryUtil.ReleaseComObject<EnvDTE.TextDocument>(ref textDocument);
                }
            }

            // Set when the insertion point is the end of an existing base list or of a type
            // parameter, which enables the one-character step back below.
            bool checkedSubLevels = false;

            // the implements should be done in the same file
            TalreLio.CodeObjectModel.Reflection.ITypeDeclaration typeDeclaration
                = this.currentClass.TypeDeclarations[this.currentProjectFile.FullName];

            // With no base list, text goes right after the type name, or after the last type
            // parameter's declaration in this file when the class is generic and that declaration
            // exists.
            if(typeDeclaration.BaseIdentifiers.Count == 0)
            {
                updateRegion.StartLine = typeDeclaration.DeclarationIdentifier.Region.EndLine;
                updateRegion.StartColumn = typeDeclaration.DeclarationIdentifier.Region.EndColumn;

                if(this.currentClass.TypeParameters != null)
                {
                    if(this.currentClass.TypeParameters.Count > 0)
                    {
                        TalreLio.CodeObjectModel.Reflection.IClassBase typeParameter
                            = this.currentClass.TypeParameters[
                            this.currentClass.TypeParameters.Count - 1];

                        if(typeParameter.TypeDeclarations != null)
                        {
                            if(typeParameter.TypeDeclarations.Count > 0)
                            {
                                TalreLio.CodeObjectModel.Reflection.ITypeDeclaration typeParameterDeclaration
                                    = typeParameter.TypeDeclarations[this.currentProjectFile.FullName];

                                if(typeParameterDeclaration != null)
                                {
                                    updateRegion.StartLine = typeParameterDeclaration.DeclarationIdentifier.Region.EndLine;
                                    updateRegion.StartColumn = typeParameterDeclaration.DeclarationIdentifier.Region.EndColumn;
                                }
                            }
                        }

                        checkedSubLevels = true;
                    }
                }
            }
            else
            {
                // With an existing base list, text goes after its end.
                updateRegion.StartLine = typeDeclaration.BaseTypesDeclarationRegion.EndLine;
                updateRegion.StartColumn = typeDeclaration.BaseTypesDeclarationRegion.EndColumn;

                checkedSubLevels = true;
            }

            try
            {
                textDocument = this.ambienceService.GetTextDocument(currentProjectFile);
                textPoint = textDocument.StartPoint;
                editPoint = textPoint.CreateEditPoint();
                editPoint.MoveToLineAndOffset(updateRegion.StartLine, updateRegion.StartColumn);

                if(checkedSubLevels)
                {
                    // A second point one character to the left is used only if it stays on the
                    // same line, so the text goes before the last character of the region; when
                    // the point sits at the start of a line, CharLeft moves to the previous line
                    // and the original point is kept.
                    EnvDTE.EditPoint methodStartPoint = textPoint.CreateEditPoint();
                    methodStartPoint.MoveToLineAndOffset(editPoint.Line, editPoint.LineCharOffset);
                    methodStartPoint.CharLeft(1);

                    if(methodStartPoint.Line == editPoint.Line)
                    {
                        editPoint = methodStartPoint;
                    }
                }

                this.ambienceService.InsertTextInTextDocument(editPoint, classImplement);

                // save end line of inserted region
                updateRegion.EndLine = editPoint.Line;
                updateRegion.EndColumn = editPoint.LineCharOffset;
                // The region is widened to span from the start of the class identifier to the end
                // of the inserted text, so formatting covers the whole edited header.
                updateRegion.StartLine = typeDeclaration.DeclarationIdentifier.Region.StartLine;
                updateRegion.StartColumn = typeDeclaration.DeclarationIdentifier.Region.StartColumn;

                this.ambienceService.FormatProjectFileRegion(projectFile, updateRegion);
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EnvDTE.EditPoint>(ref editPoint);
                MemoryUtil.ReleaseComObject<EnvDTE.TextPoint>(ref textPoint);
                MemoryUtil.ReleaseComObject<EnvDTE.TextDocument>(ref textDocument);
            }
        }

        /// <summary>
        /// Gets inner interface name
        /// </summary>
        /// <param name="interfaceFilePath"></param>
        /// <returns></returns>
        private string GetInnerClassName(string interfaceFilePath)
        {
            string innerClassName = this.name;

            return innerClassName;
        }

        /// <summary>
        /// References are dropped only when disposing is true, after the base disposal. Run must
        /// not be called afterwards, because outputViewService is then null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                base.Dispose(disposing);

                this.ambienceService = null;
                this.ambienceReflectionDecorator = null;
                this.parserService = null;
                this.outputViewService = null;
                this.currentClass = null;
                this.selectedMembers = null;
                this.usedRowTokens = null;
            }
        }
    }
}
