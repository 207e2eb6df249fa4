/*
 * Specializes the extract-method save command for decompose conditional. It forwards every
 * constructor argument unchanged to the base class and overrides only the operation tag and the
 * text written to the output. All execution logic stays in the base class.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Refactoring.Commands
{
    public sealed class SaveDecomposeConditionalCommand : SaveExtractMethodCommand
    {
        public SaveDecomposeConditionalCommand(
            IMember member, IMethod newMethod, IRegion selectedRegion,
            MemberChildListDictionary newMethodVariables, MemberChildListDictionary newParentVariables,
            IParameter returnParameter, bool callWithDeclaration, bool disableInsertNewLine)
            : base(
                member, newMethod, selectedRegion, newMethodVariables, newParentVariables,
                returnParameter, callWithDeclaration, disableInsertNewLine
            )
        {
        }

        /// <summary>
        /// Tags this operation as DecomposeConditional instead of the base class's operation.
        /// </summary>
        protected override HistoryItemOperation CurrentOperation
        {
            get { return HistoryItemOperation.DecomposeConditional; }
        }

        protected override string OutputMessageStart
        {
            get { return "\n  ------ Decompose Conditional operation started: ------\n\n"; }
        }

        protected override string OutputMessageSucceedDone
        {
            get
            {
                return "\n  ---------------------- Done ----------------------\n" +
                       "  Decompose Conditional operation was done successfully.\n";
            }
        }

        /// <summary>
        /// Shares the Done banner with the success message and differs only in the closing line.
        /// </summary>
        protected override string OutputMessageFailedDone
        {
            get
            {
                return "\n  ---------------------- Done ----------------------\n" +
                       "  Decompose Conditional operation failed\n";
            }
        }

        /// <summary>
        /// The base class supplies the value for the {0} placeholder; this format ends with a
        /// newline, unlike the description format below.
        /// </summary>
        protected override string OutputMessageInsertMethod
        {
            get { return "  Inserted new function '{0}' ...\n"; }
        }

        /// <summary>
        /// The placeholders take the file name, then the line, then the column, in that order.
        /// </summary>
        protected override string OutputMessageInsertMethodDescription
        {
            get { return "  Inserted new function in file '{0}' at line {1}, col {2} ..."; }
        }
    }
}
