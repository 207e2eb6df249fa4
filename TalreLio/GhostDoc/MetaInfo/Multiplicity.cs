/*
 * Distinguishes single from multiple instances; SingleInstance has value zero, the default.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc.MetaInfo
{
  public enum Multiplicity
  {
    SingleInstance,
    MultipleInstances
  }
}
