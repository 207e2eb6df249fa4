/*
 * Wraps one immutable integer, which is read only through Value().
 */
using System.Runtime.CompilerServices;

namespace CodeParsing
{
  struct Handle
  {
    readonly int value;

    public Handle(int data)
    {
      value = data;
    }

    [SpecialName]
    public int Value()
    {
      return value;
    }
  }
}
