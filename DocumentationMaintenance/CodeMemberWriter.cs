/*
 * Writes one member element for a code element: HelpTopicWriter turns the element into its
 * reflection name, and MemberWriter writes that name with the output and the member value.
 */
using System.Text;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    internal sealed class CodeMemberWriter
    {
        private readonly MemberWriter memberWriter;

        public CodeMemberWriter()
        {
            this.memberWriter = new MemberWriter();
        }

        public void WriteMember(object member, StringBuilder output, string memberValue, CodeLanguage language, ApiTopicWriter.MemberSource source)
        {
            this.memberWriter.WriteMember(HelpTopicWriter.GetReflectionName(member, language, source), output, memberValue);
        }
    }
}
