using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Refactoring.Commands
{
    /// <summary>
    /// Reuses the extract-method save path unchanged and only swaps the history kind and output
    /// text, so any change to the base save steps also changes this command.
    /// </summary>
    public sealed class SaveDecomposeConditionalCommand : SaveExtractMethodCommand
    {
        /// <summary>
        /// Initializes a new instance of the SaveDecomposeConditionalCommand class.
        /// </summary>
        public SaveDecomposeConditionalCommand(IMember member,
                                               IMethod newMethod,
                                               IRegion selectedRegion,
                                               MemberChildListDictionary newMethodVariables,
                                               MemberChildListDictionary newParentVariables,
                                               IParameter returnParameter,
                                               bool callWithDeclaration,
                                               bool disableInsertNewLine)
            :
                base(member,
                     newMethod,
                     selectedRegion,
                     newMethodVariables,
                     newParentVariables,
                     returnParameter,
                     callWithDeclaration,
                     disableInsertNewLine)
        {
        }

        /// <summary>
        /// Gets the current operation that is performed.
        /// </summary>
        protected override HistoryItemOperation CurrentOperation
        {
            // Tags the undo history entry as a decompose step rather than a plain extract method,
            // so undo lists it under its own name.
            get { return HistoryItemOperation.DecomposeConditional; }
        }

        /// <summary>
        /// Gets the output message that is displayed as the process of performing a refactoring starts.
        /// </summary>
        protected override string OutputMessageStart
        {
            // The leading and trailing newlines keep this banner apart from earlier output in the
            // pane.
            get { return "\n  ------ Decompose Conditional operation started: ------\n\n"; }
        }

        /// <summary>
        /// Gets the output message that is displayed as the process of performing a refactoring is over with success.
        /// </summary>
        protected override string OutputMessageSucceedDone
        {
            get { return "\n  ---------------------- Done ----------------------\n  Decompose Conditional operation was done successfully.\n"; }
        }

        /// <summary>
        /// Gets the output message that is displayed as the process of performing a refactoring is over with failure.
        /// </summary>
        protected override string OutputMessageFailedDone
        {
            get { return "\n  ---------------------- Done ----------------------\n  Decompose Conditional operation failed\n"; }
        }

        /// <summary>
        /// Gets output message when a new method is inserted.
        /// </summary>
        protected override string OutputMessageInsertMethod
        {
            // {0} is filled with the new method's name by the base class; keep the single
            // placeholder, or the formatting call can throw or show the wrong text.
            get { return "  Inserted new function '{0}' ...\n"; }
        }

        /// <summary>
        /// Gets output message when a new method is inserted: description.
        /// </summary>
        protected override string OutputMessageInsertMethodDescription
        {
            // {0} is the file, {1} the line and {2} the column; all three placeholders must stay
            // in this order to match the base class's format arguments.
            get { return "  Inserted new function in file '{0}' at line {1}, col {2} ..."; }
        }
    }
}
