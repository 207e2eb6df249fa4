/*
 * BeginProgress takes a label and integer total, Worked takes progress amounts with optional text,
 * Done takes nothing, and BeginExponentProgress takes only a label.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IProgressMonitor
  {
    void BeginProgress(string label, int totalProgress);
    void Worked(int progress);
    void Worked(string text, int progress);
    void Done();

    void BeginExponentProgress(string label);
  }
}
