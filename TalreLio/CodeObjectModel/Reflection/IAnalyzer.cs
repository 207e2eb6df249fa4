/*
 * Reads tokens from a compilation unit: Next returns tokens from a reader point, and
 * SetReaderPoint moves that point by line, column and offset or by a region.
 */
using TalreLio.CodeObjectModel.Reflection.CompilationUnit;
using TalreLio.CodeObjectModel.Reflection.Solution.Project;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IAnalyzer
    {
        ICompilationUnit Unit { get; set; }

        IKeyWord Keywords { get; }

        IRegion ReaderPoint { get; }

        IToken LastToken { get; }

        int LastLine { get; }

        int EmptyLines { get; }

        IToken Next();

        void SetReaderPoint(int line, int col, int offset);

        void SetReaderPoint(IRegion region);

        void UpdateLeftEndOfRegion(IRegion region);

        void Clear();

        int GetFileLength();
    }
}
