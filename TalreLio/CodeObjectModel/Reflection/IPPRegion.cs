/*
 * A named scope with a settable integer Index and a separate NameRegion.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IPPRegion: IScope
  {
    string Name { get; }
    int Index { get; set; }
    IRegion NameRegion { get; }
  }
}
