/*
 * Holds the two flags tracked for one preprocessor conditional section. Clone copies both flags,
 * since a memberwise copy of two bools is complete.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class PpConditional : ICloneable		
  {
    public bool SkipSection;
    public bool PpSectionProcessed;

    public PpConditional(bool skipSection, bool ppSectionProcessed)
    {
      this.SkipSection = skipSection;
      this.PpSectionProcessed = ppSectionProcessed;
    }

    #region ICloneable Implementation
    public object Clone()
    {
      return MemberwiseClone();
    }
    #endregion
  }
}
