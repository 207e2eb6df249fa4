/*
 * Describes a node tied to a solution and project, with a settable icon and UserData object, and
 * hooks for activation, expand, collapse, naming updates and invalidation.
 */
using System.Drawing;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface INode
  {
    ISolution Solution { get; }
    IProject Project { get; }
    object UserData { get; set; }
    Image IconImage { get; set; }

    void ActivateItem();
    void BeforeExpand();
    void BeforeCollapse();
    void UpdateNaming();
    void InvalidateNode();
  }
}
