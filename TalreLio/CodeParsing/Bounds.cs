/*
 * Holds an immutable region of source text as six integers. It is built either from explicit
 * values or from a start and end Lexicon, and each value is read back through a getter method.
 * Span returns size minus padding.
 */
using System.Runtime.CompilerServices;

namespace CodeParsing
{
  sealed class Bounds
  {
    readonly int startX;
    readonly int startY;
    readonly int endX;
    readonly int endY;
    readonly int padding;
    readonly int size;

    public Bounds(int startX, int startY, int endX, int endY, int padding, int size)
    {
      this.startX = startX;
      this.startY = startY;
      this.endX = endX;
      this.endY = endY;
      this.padding = padding;
      this.size = size;
    }

    /// <summary>
    /// Copies line and column from start. The end column and the padding are both pushed past end
    /// by end.Span(). For example, an end column of 4 with a span of 3 gives endY 7.
    /// </summary>
    internal Bounds(
      Lexicon start, Lexicon end)
    {
      startX = start.Line;
      startY = start.Column;
      endX = end.Line;
      endY = 
        end.Column + end.Span();
      padding = 
        end.Offset + end.Span();
      size = Size();
    }

    [SpecialName]
    public int StartX()
    {
      return startX;
    }

    [SpecialName]
    public int StartY()
    {
      return startY;
    }

    [SpecialName]
    public int EndX()
    {
      return endX;
    }

    [SpecialName]
    public int EndY()
    {
      return endY;
    }

    [SpecialName]
    public int Padding()
    {
      return padding;
    }

    [SpecialName]
    public int Size()
    {
      return size;
    }

    [SpecialName]
    public int Span()
    {
      return size - padding;
    }
  }
}
