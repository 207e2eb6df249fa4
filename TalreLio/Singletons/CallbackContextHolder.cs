/*
 * Holds a WaitCallback, its state object and an ExecutionContext together; the internal
 * constructor sets them once and the getters return them unchecked.
 */
using System.Threading;
namespace Singletons
{
  sealed class CallbackContextHolder
  {
    internal CallbackContextHolder(WaitCallback callback, object state, ExecutionContext context)
    {
      _callback = callback;
      _state = state;
      _context = context;
    }

    internal WaitCallback GetCallback()
    {
      return _callback;
    }

    internal object GetState()
    {
      return _state;
    }

    internal ExecutionContext GetContext()
    {
      return _context;
    }

    WaitCallback _callback;
    object _state;
    ExecutionContext _context;
  }
}
