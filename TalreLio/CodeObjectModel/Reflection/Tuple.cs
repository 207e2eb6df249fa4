using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Immutable pair of two typed values. The setters are private and used only by the
	/// constructor.
	/// </summary>
	public sealed class Tuple<T1, T2>
	{
    private T1 _first;
    private T2 _second;

    public Tuple(T1 first, T2 second)
    {
      First = first;
      Second = second;
    }

    public T1 First
    {
      get
      {
        return _first;
      }
      private set 
      {
        _first = value;
      }
    }

    public T2 Second
    {
      get
      {
        return _second;
      }
      private set
      {
        _second = value;
      }
    }
	}
}
