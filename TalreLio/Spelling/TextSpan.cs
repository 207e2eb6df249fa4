/*
 * A pair of points whose area counts the characters between them, treating every full line as 1000
 * columns.
 */
namespace TalreLio.Spelling
{
  public struct TextSpan
  {
    public readonly TextPoint Start;
    public readonly TextPoint End;

    public TextSpan(TextPoint start, TextPoint end)
    {
      this.Start = start;
      this.End = end;
    }

    public uint SpanArea
    {
      get
      {
        if (this.End.Line < this.Start.Line)
          return 0U;
        uint num = 0U;
        uint line = this.Start.Line;
        while (line <= this.End.Line)
        {
          if (line != this.Start.Line || line != this.End.Line)
          {
            if (line == this.Start.Line)
              num += 1000U - this.Start.Column;
            else if (line == this.End.Line)
              num += this.End.Column;
            else
              num += 1000U;
          }
          else
            num += this.End.Column - this.Start.Column;
          ++line;
        }
        return num;
      }
    }
  }
}
