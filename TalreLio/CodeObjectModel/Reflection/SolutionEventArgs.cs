/*
 * Event data that carries a single solution.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class SolutionEventArgs : EventArgs
  {
    private ISolution _solution;

    public SolutionEventArgs(ISolution solution)
    {
      _solution = solution;
    }

    public ISolution Solution
    {
      get
      {
        return _solution;
      }
    }
  }
}
