/*
 * Forwards each editor-side operation to three worker pools (spelling, documentation maintenance
 * and comment preview) through their shared accessors, so callers deal with one object instead of
 * three. Every forwarding method calls the pools in the same order: spelling first, then
 * documentation maintenance, then preview. The region and flag setters skip the documentation
 * maintenance pool for files that have no entry in the adornment manager. The status queries
 * combine pool and service states so that one busy, enabled or missing part decides the answer.
 */
namespace DocumentationMaintenance
{
    internal class CodeModelFacade
    {
        /// <summary>
        /// singleton class
        /// </summary>
        private static CodeModelFacade instance;

        public CodeModelFacade()
        {
        }

        /// <summary>
        /// Returns the stored object, creating and storing it only when none exists yet.
        /// </summary>
        public static CodeModelFacade GetInstance()
        {
            if ( instance == null )
            {
                instance = new CodeModelFacade();
            }
            return instance;
        }

        /// <summary>
        /// Shuts down or releases all three pools; nothing is started again here, so Reset must be
        /// called to bring the workers back.
        /// </summary>
        public void Reload()
        {
            SpellingWorkersPool.GetInstance().Shutdown();
            DocumentationMaintenanceWorkersPool.Instance().DisposeInstance();
            PreviewCommentWorkersPool.Instance().ReleaseInstance();
        }

        /// <summary>
        /// Returns true if any pool reports work in progress; the checks stop at the first busy
        /// pool, so later pools are not queried.
        /// </summary>
        public bool IsBusy()
        {
            if ( !SpellingWorkersPool.GetInstance().IsWorking() )
            {
                if ( !DocumentationMaintenanceWorkersPool.Instance().IsRunning() )
                {
                    return PreviewCommentWorkersPool.Instance().IsWorking;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads feature settings rather than any undo history: returns true when spell checking,
        /// editor hints or realtime preview is enabled. For example, with only realtime preview on,
        /// the first two checks fail and the last returns true.
        /// </summary>
        public bool CanUndo()
        {
            if ( !SpellCheckerService.IsSpellCheckingEnabled() )
            {
                if ( !DocumentationMaintenanceService.IsEditorHintEnabled() )
                {
                    return XmlCommentService.IsRealtimePreviewEnabled();
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same three settings and order as CanUndo, so both methods always return the
        /// same value.
        /// </summary>
        public bool CanRedo()
        {
            if ( !SpellCheckerService.IsSpellCheckingEnabled() )
            {
                if ( !DocumentationMaintenanceService.IsEditorHintEnabled() )
                {
                    return XmlCommentService.IsRealtimePreviewEnabled();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false at the first failing condition: a missing project service or rule service,
        /// a missing or busy spell checker, running maintenance workers, or busy preview services.
        /// </summary>
        public bool IsReady()
        {
            if ( ( TalreLio.CodeObjectModel.Reflection.IProjectService ) TalreLio.Core.Services.ServiceManager.Services.GetService( typeof( TalreLio.CodeObjectModel.Reflection.IProjectService ) ) == null ) {
                return false;
            }
            if ( ( RuleService ) TalreLio.Core.Services.ServiceManager.Services.GetService( typeof( RuleService ) ) == null ) {
                return false;
            }
            SpellCheckerService spellCheckerService = ( SpellCheckerService ) TalreLio.Core.Services.ServiceManager.Services.GetService( typeof( SpellCheckerService ) );
            // The null test comes first because the condition short-circuits, so IsBusy is never
            // read from a missing service.
            if ( spellCheckerService == null || spellCheckerService.IsBusy ) {
                return false;
            }
            if ( DocumentationMaintenanceWorkersPool.Instance().Workers().IsRunning() ) {
                return false;
            }
            if ( PreviewCommentWorkersPool.Instance().Services.IsBusy ) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets each pool's stored timestamp or hash for this file.
        /// </summary>
        public void AddFile(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile)
        {
            SpellingWorkersPool.GetInstance().ResetFileTimestamp(projectFile);
            DocumentationMaintenanceWorkersPool.Instance().ResetFileHash(projectFile);
            PreviewCommentWorkersPool.Instance().ClearFileTimestamp(projectFile);
        }

        /// <summary>
        /// Passes the file name and both flags unchanged to each pool; the preview pool receives
        /// them through AddProject.
        /// </summary>
        public void SetFileFlags(string fileName, bool firstOption, bool secondOption)
        {
            SpellingWorkersPool.GetInstance().AddProjectFiles(fileName, firstOption, secondOption);
            DocumentationMaintenanceWorkersPool.Instance().AddProjectFiles(fileName, firstOption, secondOption);
            PreviewCommentWorkersPool.Instance().AddProject(fileName, firstOption, secondOption);
        }

        /// <summary>
        /// Drops this file's cached entries from each pool.
        /// </summary>
        public void RemoveFile(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile)
        {
            SpellingWorkersPool.GetInstance().RemoveFileFromCache(projectFile);
            DocumentationMaintenanceWorkersPool.Instance().RemoveFileFromCache(projectFile);
            PreviewCommentWorkersPool.Instance().RemoveFileFromCache(projectFile);
        }

        /// <summary>
        /// Clears every pool's whole cache, not only one file's entries.
        /// </summary>
        public void Save()
        {
            SpellingWorkersPool.GetInstance().ClearCache();
            DocumentationMaintenanceWorkersPool.Instance().ClearCache();
            PreviewCommentWorkersPool.Instance().ClearCache();
        }

        /// <summary>
        /// Has each pool take in the currently open documents.
        /// </summary>
        public void Close()
        {
            SpellingWorkersPool.GetInstance().AddOpenDocuments();
            DocumentationMaintenanceWorkersPool.Instance().AddOpenDocuments();
            PreviewCommentWorkersPool.Instance().AddOpenDocuments();
        }

        public void SetRegions(string fileName, TalreLio.CodeObjectModel.Reflection.RegionCollection regions)
        {
            SpellingWorkersPool.GetInstance().AddFileRegions( fileName, regions );
            // Only files that have an adornment entry reach the maintenance pool; spelling and
            // preview get the regions in either case.
            if( PathComparer.ContainsPath( AdornmentManager.Instance().AdornmentsByFile , fileName ) ) {
                DocumentationMaintenanceWorkersPool.Instance().AddFileRegions(fileName, regions);
            }
            PreviewCommentWorkersPool.Instance().AddFileRegions(fileName, regions);
        }

        /// <summary>
        /// Applies the same adornment check as SetRegions before forwarding to the maintenance
        /// pool.
        /// </summary>
        public void SetFlag(string fileName, bool firstOption)
        {
            SpellingWorkersPool.GetInstance().AddFile(fileName, firstOption);
            if( PathComparer.ContainsPath( AdornmentManager.Instance().AdornmentsByFile , fileName ) ) {
                DocumentationMaintenanceWorkersPool.Instance().AddFile(fileName, firstOption);
            }
            PreviewCommentWorkersPool.Instance().AddFile(fileName, firstOption);
        }

        /// <summary>
        /// Same as the one-flag overload, but passes both flags.
        /// </summary>
        public void SetFlag(string fileName, bool firstOption, bool secondOption)
        {
            SpellingWorkersPool.GetInstance().AddFile(fileName, firstOption, secondOption);
            if( PathComparer.ContainsPath( AdornmentManager.Instance().AdornmentsByFile , fileName ) ) {
                DocumentationMaintenanceWorkersPool.Instance().AddFile(fileName, firstOption, secondOption);
            }
            PreviewCommentWorkersPool.Instance().AddFile(fileName, firstOption, secondOption);
        }

        /// <summary>
        /// Starts the workers of all three pools, which is the step that follows Reload.
        /// </summary>
        public void Reset()
        {
            SpellingWorkersPool.GetInstance().StartWorker();
            DocumentationMaintenanceWorkersPool.Instance().Start();
            PreviewCommentWorkersPool.Instance().Start();
        }

        /// <summary>
        /// Stops the workers of all three pools.
        /// </summary>
        public void Refresh()
        {
            SpellingWorkersPool.GetInstance().Stop();
            DocumentationMaintenanceWorkersPool.Instance().Stop();
            PreviewCommentWorkersPool.Instance().Stop();
        }
    }
}
