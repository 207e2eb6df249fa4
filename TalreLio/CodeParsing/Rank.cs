/*
 * Immutable triple of integers whose ordering and equality disagree. LessThan, GreaterThan, their
 * OrEqual forms and Compare look only at first, while Equality, Equals and Inequality require all
 * three fields to match. Zero, Unit and Maximum are preset values created in the static
 * constructor.
 */
using System.Runtime.CompilerServices;

namespace CodeParsing
{
  struct Rank
  {
    readonly int first;
    readonly int second;
    readonly int third;

    static Rank()
    {
      Maximum = new Rank(0, 0xfeefee, 0, true);
      Zero = new Rank(0, 0, 0, true);
      Unit = new Rank(0, 1, 1);
    }

    public Rank(int first, int second, int third)
    {
      this.first = first;
      this.second = second;
      this.third = third;
    }

    /// <summary>
    /// The flag argument is never read, so this builds the same value as the public constructor
    /// given the same three integers.
    /// </summary>
    Rank(int first, int second, int third, bool flag)
    {
      this.first = first;
      this.second = second;
      this.third = third;
    }

    [SpecialName]
    public int Third()
    {
      return third;
    }

    [SpecialName]
    public int First()
    {
      return first;
    }

    /// <summary>
    /// Returns false when second or third is zero, so Zero and Maximum are invalid and Unit is
    /// valid.
    /// </summary>
    [SpecialName]
    public bool IsValid() 
    {
      if (second == 0 || third == 0)
      {
        return false;
      }

      return true;
    }

    [SpecialName]
    public int Second() 
    {
      return second;
    }

    /// <summary>
    /// For example, comparing Rank(3,1,1) with Rank(3,2,2) gives 0, even though Equality returns
    /// false for them.
    /// </summary>
    public static int Compare(
      Rank left, Rank right)
    {
      if (LessThan(left, right))
      {
        return -1;
      }

      if (GreaterThan(left, right))
      {
        return 1;
      }

      return 0;
    }

    public override bool Equals(object obj)
    {
      if (!(obj is Rank))
      {
        return false;
      }

      var v = (Rank)obj;

      if (
        v.first != first ||
        v.second != second)
      {
        return false;
      }

      return v.third == third;
    }

    /// <summary>
    /// Equal ranks share second and third, so they hash alike. first is ignored.
    /// </summary>
    public override int GetHashCode()
    {
      return (second << 16) ^ third;
    }

    [SpecialName]
    public static bool Equality(
      Rank left, Rank right)
    {
      if (
        left.first != right.first ||
        left.second != right.second)
      {
        return false;
      }

      return left.third == right.third;
    }

    [SpecialName]
    public static bool GreaterThan(
      Rank left, Rank right)
    {
      return left.first > right.first;
    }

    [SpecialName]
    public static bool GreaterThanOrEqual(
      Rank left, Rank right)
    {
      return left.first >= right.first;
    }

    [SpecialName]
    public static bool Inequality(
      Rank left, Rank right)
    {
      return !Equality(left, right);
    }

    [SpecialName]
    public static bool LessThan(
      Rank left, Rank right)
    {
      return left.first < right.first;
    }

    [SpecialName]
    public static bool LessThanOrEqual(
      Rank left, Rank right)
    {
      return left.first <= right.first;
    }

    /// <summary>
    /// Shows only second and third, so Unit prints as (1,1).
    /// </summary>
    public override string ToString()
    {
      object[] args = new object[]
      {
        "(", 
        second, 
        ",", 
        third, 
        ")"
      };
      return string.Concat(args);
    }

    public static readonly Rank Zero;
    public static readonly Rank Unit;
    public static readonly Rank Maximum;
  }
}
