/*
 * Describes a settable span with start and end line, column and offset plus Length, with
 * intersection and containment tests and Clone; IsInsideRegion returns a bool for a region but an
 * int for a column and line.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IRegion: IComparable
  {
    int StartLine { get; set; }
    int StartColumn { get; set; }
    int StartOffset { get; set; }
    int EndOffset { get; set; }
    int Length { get; set; }
    int EndLine { get; set; }
    int EndColumn { get; set; }

    bool IsIntersectRegion(int startLine, int startColumn, int endLine, int endColumn);
    bool IsInsideRegion(IRegion region);
    int IsInsideRegion(int column, int line);
    IRegion Clone();
  }
}
