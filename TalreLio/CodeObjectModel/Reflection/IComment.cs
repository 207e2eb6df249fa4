/*
 * A comment with a settable parent and its unit; GetTextFromBuffer takes a StringBuilder buffer.
 */
using System.Text;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IComment : IScope
    {
        object Parent { get; set; }

        string Text { get; }

        ICompilationUnit Unit { get; }

        string GetTextFromBuffer(StringBuilder buffer);
    }
}
