/*
 * A mutable line and column position with value equality, used to test containment in a TextSpan
 * and to shift by whole lines.
 */
namespace TalreLio.Spelling
{
  public class TextPoint
  {
    private uint line;
    private uint column;

    public TextPoint(uint line, uint column)
    {
      this.line = line;
      this.column = column;
    }

    public uint Line
    {
      get
      {
        return this.line;
      }
    }

    public uint Column
    {
      get
      {
        return this.column;
      }
    }

    public bool IsInside(TextSpan check)
    {
      if (this.Line >= check.Start.Line && this.Line <= check.End.Line)
      {
        // Both ends are inclusive: for span (2,5)-(4,3), point (2,4) is outside, while (3,100) and
        // (4,3) are inside.
        if (this.Line == check.Start.Line && this.Column < check.Start.Column || this.Line == check.End.Line && this.Column > check.End.Column)
          return false;
        return true;
      }
      return false;
    }

    public void OffsetLine(int offset)
    {
      int num = (int) this.line + offset;
      int value;
      if (num >= 0)
        value = num;
      else
        value = 0;
      this.line = (uint) value;
    }

    public override bool Equals(object obj)
    {
      if (!(obj is TextPoint))
        return false;
      TextPoint textPoint = (TextPoint) obj;
      return textPoint.Column == this.Column && textPoint.Line == this.Line;
    }

    public override int GetHashCode()
    {
      // Point (3,7) hashes to 3000007; the product is truncated to int for large line numbers.
      return (int) ((long) this.Line * 1000000L + (long) this.Column);
    }

    public override string ToString()
    {
      return string.Format("{0} ({1}:{2})", base.ToString(), this.Line, this.Column);
    }
  }
}
