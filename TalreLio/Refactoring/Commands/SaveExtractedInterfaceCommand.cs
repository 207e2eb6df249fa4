/*
 * Extracts a chosen set of class members into a new interface source file and then edits the class
 * so that it implements that interface. The constructor records the class, the members, the target
 * path and the interface name, picks the type declaration that belongs to the given project file,
 * and resolves the parser, ambience and output services. Run backs up every file holding a
 * declaration of the class and writes the interface file. It then adds that file to the project,
 * rewrites the class and member declarations through the editor's text documents, formats the new
 * file and reparses the class files. If any step throws, the backup is undone. Messages for the
 * edited members collect in processedAdvancedSave and are flushed only when the whole operation
 * succeeds.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;

using EnvDTE;

using TalreLio.CodeObjectModel.CodeGeneration;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Reflection.Ast;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// A one-shot command: all inputs come through the constructor, and Run performs the whole
	/// extraction against that state.
	/// </summary>
	[CLSCompliant(true)]
	public sealed class SaveExtractedInterfaceCommand : AbstractCommand
	{
        #region Private Filelds

		/// <summary>
		/// The class being refactored; its TypeDeclarations are keyed by file full name and can
		/// also be read by index.
		/// </summary>
		private IClassInterface currentClass = null;
		private ITypeDeclaration currentTypeDeclaration = null;
		/// <summary>
		/// The file whose declaration of the class receives the implements clause.
		/// </summary>
		private IProjectFile projectFile = null;
		/// <summary>
		/// Members to move into the interface; UpdateClassDeclaration sorts this collection in
		/// place.
		/// </summary>
		private MemberCollection members = null;

		private IAmbienceAddInService ambienceAddInService = null;
        private IParserService parserService = null;
        private OutputViewService outputService = null;
        private AmbienceReflectionDecorator currentAmbience = null;

        /// <summary>
        /// Target path for the new interface; the file must not exist yet, because it is opened
        /// with FileMode.CreateNew.
        /// </summary>
        private string interfaceFilePath = String.Empty;
        private string interfaceName = String.Empty;
        /// <summary>
        /// Formatted lines for each updated member, built in UpdateClassDeclaration and flushed to
        /// the output view at the end of a successful Run.
        /// </summary>
        private StringCollection processedAdvancedSave = new StringCollection();

        #endregion

        #region Constructor

        public SaveExtractedInterfaceCommand(IProjectFile projectFile, IClassInterface currentClass, MemberCollection members, string interfaceFilePath, string interfaceName) : base()
		{
            this.currentClass = currentClass;
            this.members = members;
            this.interfaceFilePath = interfaceFilePath;
            this.interfaceName = interfaceName;
			this.projectFile = projectFile;
            // Picks the declaration of the class that lives in the given file, since a partial
            // class can have one per file.
            this.currentTypeDeclaration = this.currentClass.TypeDeclarations[projectFile.FullName]; 

			this.parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
			this.ambienceAddInService = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			this.outputService = (OutputViewService) ServiceManager.Services.GetService(typeof(OutputViewService));
            // The ambience is chosen per project file and produces all generated text: the
            // interface body, the implements clause and the member changes.
            this.currentAmbience = AmbienceService.CurrentAmbience(projectFile);
		}

		#endregion

		#region ICommand Implementation

		public override void Run()
		{
			outputService.Clear();
			outputService.AddRow("\n  ------ Extract Interface operation started: ------\n\n");
			
			// This value stays false and is passed to UndoAndPop on both failure paths.
			bool backupAction = false;
			
            ProjectFileCollection pfc = null;

			IBackupService backupService = (IBackupService) ServiceManager.Services.GetService(typeof(IBackupService));
			IUndoContextService undoService = (IUndoContextService) ServiceManager.Services.GetService(typeof(IUndoContextService));
			
			// Every file that declares part of the class is collected so that the backup, and
			// later the reparse, cover all of them.
			TypeDeclarationListDictionary dTypeDeclarations = this.currentClass.TypeDeclarations;
			int projFilesCount = dTypeDeclarations.Count;			
		
			pfc = new ProjectFileCollection();
			for (int i = 0; i < projFilesCount; i++) 
			{
				pfc.Add(dTypeDeclarations[i].ProjectFile);
			}
            // The backup is taken before any file is written, so each catch block can restore the
            // files through UndoAndPop.
            backupService.Backup(pfc, this.interfaceFilePath, HistoryItemOperation.ExtractInterface);

            try
			{
				#region Do Work

                // write the interface declaration to its own file
                WriteInterfaceFile();

                 // Add to the output
                outputService.AddRow(String.Format(CultureInfo.CurrentCulture, "  Added new interface '{0}' in file '{1}' ...\n", this.interfaceName, this.interfaceFilePath));
	
                // add the file to the project
                IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(typeof(IProjectService));
                // Only the side effect of adding the file is needed, so the returned COM item is
                // released at once.
                EnvDTE.ProjectItem item = projectService.AddProjectItemFromFile(this.currentTypeDeclaration.Unit.Project, this.interfaceFilePath, true) as EnvDTE.ProjectItem;
                MemoryUtil.ReleaseComObject<EnvDTE.ProjectItem>(ref item);

                // update the class declaration which will now also implement the interface
                UpdateClassDeclaration(this.projectFile);

                // get the interface project file
                IProjectFile interfaceProjectFile = projectService.GetProjectFileByFileName(this.currentTypeDeclaration.Unit.Project.Name, this.interfaceFilePath);

                // format the interface project file code
                this.ambienceAddInService.FormatProjectFile(interfaceProjectFile);

                // parser service, used to reparse all project files
                IParserService ps = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));

                // reparse all project files
                for (int i = 0; i < projFilesCount; i++)
                {
                    // The same collection that was backed up is walked again, so each reparse
                    // targets a file whose prior state is recorded.
                    IProjectFile pf = pfc[i];
                    try
                    {
                        // Each file is registered with the undo context before it is reparsed.
                        undoService.AddFile(pf);
                        // A ParserException is caught per file and only logged, so one unparsable
                        // file neither stops the loop nor triggers a rollback.
                        IParseInformation pi = ps.ParseFile(pf);
                    }
                    catch(ParserException ex)
                    {
                        IHandledExceptionService iService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        iService.LogExceptionHandler(ex);
                    }
                }
				
				// Member messages are emitted only here, after all edits succeeded; the failure
				// paths never flush them.
				outputService.FlushOutputText(processedAdvancedSave);
				outputService.AddRow("\n  ---------------------- Done ----------------------\n" +
					"  Extract Interface operation was done successfully.\n");
				outputService.ActivateOutputPanes(true);
				#endregion
			}
			catch (SaveCanceledException ex)
			{
				// A canceled save is shown to the user as a dialog and is not logged as an error,
				// but it still rolls back the backup.
				IMessageService msgService = (IMessageService) ServiceManager.Services.GetService(typeof(IMessageService));
				msgService.ShowExclamation(ex.Message, TalreLio.Core.Constants.ApplicationName);
				outputService.AddRow(String.Format(CultureInfo.CurrentCulture, "  warning: {0}\n", ex.Message));
				backupService.UndoAndPop(backupAction);
				outputService.AddRow("\n  ---------------------- Done ----------------------\n" +
					"  Extract Interface operation failed\n");
				outputService.ActivateOutputPanes(false);
			}
			catch (Exception ex)
			{
				// Any other failure, including the IOException raised when the interface file
				// already exists, is logged and rolled back.
				IHandledExceptionService iService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				iService.LogExceptionHandler(ex);
				outputService.AddRow(String.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));
				backupService.UndoAndPop(backupAction);
				outputService.AddRow("\n  ---------------------- Done ----------------------\n" +
					"  Extract Interface operation failed\n");
				outputService.ActivateOutputPanes(false);
			}
		}
		#endregion

        #region Implementation Details

        /// <summary>
        /// Builds the interface text from the class's namespace, its generic type parameters and
        /// the using directives the member signatures need, then writes it out.
        /// </summary>
        private void WriteInterfaceFile()
        {
            // Filled by the parser service with only the usings that the selected member
            // signatures refer to.
            UsingMemberListDictionary requiredUsingMembers = new UsingMemberListDictionary();

            // get the required using members used by the interface
            this.parserService.PopulateUsingFromInterfaceMembersSignature(currentClass, members, requiredUsingMembers);

            string interfaceDeclarationText = currentAmbience.ConvertToInterface(this.currentTypeDeclaration.NamespaceDeclaration, requiredUsingMembers, members, this.GetInterfaceName(), this.currentClass.TypeParameters);

            // CreateNew makes the write fail instead of overwriting an existing file;
            // FileShare.None blocks other access while writing.
            using (FileStream fs = new FileStream(this.interfaceFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            using (StreamWriter sr = new StreamWriter(fs))
            {
                sr.Write(interfaceDeclarationText);
                sr.Flush();
            }
        }

        /// <summary>
        /// First rewrites each selected member so it is marked as implementing the interface, then
        /// inserts the implements clause into the class header and formats the edited header
        /// region.
        /// </summary>
        private void UpdateClassDeclaration(IProjectFile projectFile)
        {
            // get the class member regions 
            IRegion classMembersRegion = this.currentClass.TypeDeclarations[projectFile.FullName].DeclarationIdentifier.Region.Clone();

            TextDocument textDoc = null;
            TextPoint startPoint = null;
            EditPoint sp = null;

            IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(typeof(IProjectService));
            string interfaceName = this.GetInterfaceName();

            // update normal methods - add the interface keyword
            string updatedClassText = currentAmbience.ConvertTypeImplements(this.currentClass.TypeDeclarations[projectFile.FullName], currentClass, interfaceName, currentClass.TypeParameters);
			int lineOffset = (updatedClassText.IndexOf(Environment.NewLine) != -1) ? 1 : 0;
		
            // sort the members
            members.Sort();

            // iterate each member in the member collection
            int membersCount = this.members.Count;
            // Members are handled from the last sorted entry back to the first, so text inserted
            // at one member does not move members visited later that lie above it in the same
            // file.
            for (int i = membersCount - 1; i >= 0; i--)
            {
                // get a reference to the class member and update its member declaration
                IMember classMember = members[i];
                string filePath = classMember.ProjectFile.FullName;
                // A member's file may have no project, in which case a null project name is passed
                // to the lookup.
                IProjectFile pFile = projectService.GetProjectFileByFileName((classMember.ProjectFile.Project != null) ? classMember.ProjectFile.Project.Name : null, filePath);

                try
                {
                    // Member edits go to the opened text document of the member's own file, which
                    // can differ from projectFile for partial classes.
                    textDoc = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(pFile);
                    startPoint = textDoc.StartPoint;
                    sp = startPoint.CreateEditPoint();
                    string classMemberText = currentAmbience.ConvertMethodImplements(classMember, interfaceName);
                    // An empty result means the ambience has no change for this member, and
                    // nothing is inserted or reported for it.
                    if (classMemberText.Length > 0)
                    {
                        
                        // A clone is used so that updating its end position after the insertion
                        // leaves the member's own region unchanged.
                        IRegion memberNameRegion =  classMember.DeclarationRegion.Clone();
                        string tmpResult1 = String.Format(CultureInfo.CurrentCulture, "  Updated member '{0}' which implements interface member '{1}' ...\n", ((IClassContent) classMember).Name, interfaceName + "." + ((IClassContent) classMember).Name);
                        string tmpResult2 = String.Format(CultureInfo.CurrentCulture, "  Updated member '{0}' which implements interface member '{1}' in file '{2}' at line {3}, col {4} ...",
                            ((IClassContent) classMember).Name,
                            interfaceName + "." + ((IClassContent) classMember).Name,
                            filePath,
                            memberNameRegion.EndLine + lineOffset,
                            memberNameRegion.EndColumn);

                        processedAdvancedSave.Add(TalreLio.Core.Services.OutputViewService.PrepareOutputText(tmpResult1, filePath, memberNameRegion.EndLine + lineOffset, memberNameRegion.EndColumn));
                        outputService.AddRowWithForceTaskList(tmpResult2, filePath, memberNameRegion.EndLine + lineOffset);
            
                        // The generated text is inserted at the end of the member's declaration
                        // region; the reported position uses the unshifted column but the line
                        // adjusted by lineOffset.
                        sp.MoveToLineAndOffset(memberNameRegion.EndLine, memberNameRegion.EndColumn);
                        this.ambienceAddInService.InsertTextInTextDocument(sp, classMemberText);
                        memberNameRegion.EndLine = sp.Line;
                        memberNameRegion.EndColumn = sp.DisplayColumn;
                    }
                }
                finally
                {
                    // The COM edit objects are released on every iteration, even when the insert
                    // throws.
                    MemoryUtil.ReleaseComObject<EditPoint>(ref sp);
                    MemoryUtil.ReleaseComObject<TextPoint>(ref startPoint);
                    MemoryUtil.ReleaseComObject<TextDocument>(ref textDoc);
                }
            }

            // update class declaration - add the interface declaration
            IRegion classDeclaration = new DefaultRegion();
            // Set when the header already has a base list or generic type parameters; the
            // insertion point is then moved to the start of its line.
            bool isTypeParameter = false;

            ITypeDeclaration td = this.currentClass.TypeDeclarations[projectFile.FullName];

            // check if has any attributes
            if (td.BaseIdentifiers.Count == 0)
            {
                // With no base list, the clause goes after the type name, or after the last type
                // parameter when the class is generic.
                if (td.DeclarationIdentifier != null)
                {
                    classDeclaration.StartLine = td.DeclarationIdentifier.Region.EndLine;
                    classDeclaration.StartColumn = td.DeclarationIdentifier.Region.EndColumn;

                    if (this.currentClass.TypeParameters != null)
                    {
                        if (this.currentClass.TypeParameters.Count > 0)
                        {
                            // Only the last type parameter matters, because the clause must follow
                            // the whole parameter list.
                            IClassBase cb = this.currentClass.TypeParameters[this.currentClass.TypeParameters.Count - 1];
                            if (cb.TypeDeclarations != null)
                            {
                                if (cb.TypeDeclarations.Count > 0)
                                {
                                    ITypeDeclaration cbTd = cb.TypeDeclarations[projectFile.FullName];
                                    // If the last parameter has no declaration in this file, the
                                    // position after the type name is kept.
                                    if (cbTd != null)
                                    {
                                        classDeclaration.StartLine = cbTd.DeclarationIdentifier.Region.EndLine;
                                        classDeclaration.StartColumn = cbTd.DeclarationIdentifier.Region.EndColumn;
                                    }
                                }
                            }
                            isTypeParameter = true;
                        }
                    }
                }
            }
            else
            {
                // With an existing base list, the insertion point is its end.
                classDeclaration.StartLine = td.BaseTypesDeclarationRegion.EndLine;
                classDeclaration.StartColumn = td.BaseTypesDeclarationRegion.EndColumn;
                isTypeParameter = true;
            }

            try
            {
                textDoc = this.ambienceAddInService.GetTextDocument(projectFile);
                startPoint = textDoc.StartPoint;
                sp = startPoint.CreateEditPoint();
                
                sp.MoveToLineAndOffset(classDeclaration.StartLine, classDeclaration.StartColumn);

                if (isTypeParameter)
                {
                    // A second edit point is moved to column 1 of the current line; it replaces sp
                    // only if that move stayed on the same line.
                    EditPoint ep = textDoc.StartPoint.CreateEditPoint();
                    ep.MoveToLineAndOffset(sp.Line, sp.DisplayColumn);
                    ep.MoveToLineAndOffset(ep.Line, 1);
                    if (ep.Line == sp.Line)
                    {
                        sp = ep;
                    }
                }
                
                // The implements clause text from ConvertTypeImplements is inserted at the chosen
                // point.
                this.ambienceAddInService.InsertTextInTextDocument(sp, updatedClassText);

                // The format region spans from the start of the type name to the end of the
                // inserted text, so only the edited header is reformatted.
                classDeclaration.EndLine = sp.Line;
                classDeclaration.EndColumn = sp.DisplayColumn;

                classDeclaration.StartLine = td.DeclarationIdentifier.Region.StartLine;
                classDeclaration.StartColumn = td.DeclarationIdentifier.Region.StartColumn;

                this.ambienceAddInService.FormatProjectFileRegion(projectFile, classDeclaration);
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref sp);
                MemoryUtil.ReleaseComObject<TextPoint>(ref startPoint);
                MemoryUtil.ReleaseComObject<TextDocument>(ref textDoc);
            }
        }

        /// <summary>
        /// Single accessor for the interface name used in all generated text.
        /// </summary>
        private string GetInterfaceName()
        {
            return this.interfaceName;
        }

        
        #endregion

        #region Clean Up

        /// <summary>
        /// All references, including base cleanup, are dropped only when disposing is true; the
        /// finalizer path does nothing here.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                base.Dispose(disposing);

                this.ambienceAddInService = null;
                this.currentAmbience = null;
                this.parserService = null;
                this.outputService = null;

                this.currentClass = null;
				this.members = null;
				this.processedAdvancedSave = null;
            }
		}

        #endregion
    }
}
