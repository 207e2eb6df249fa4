using System.Linq;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Security rules of TalreLio.CodeItRight.Rules.Security.dll on parsed C# sources.
    [Collection("ServiceManager")]
    public class SecurityRulesTests
    {
        // Each source holds an element that breaks the rule and one that keeps it: only the first is reported.
        // (Type names differ from row to row: the parser service keeps the types of every file it parsed.)
        private static readonly string[][] Cases =
        {
            new[] { "SE00001", "namespace Sample {\npublic class Handles {\n    public System.IntPtr Handle;\n    public readonly System.IntPtr Fixed; } }", "SE00001 Handle 3" },
            new[] { "SE00003", "namespace Sample {\npublic class Holder {\n    public readonly System.Collections.ArrayList Items;\n    public readonly string Name; } }", "SE00003 Items 3" },
            new[] { "SE00004", "namespace Sample {\ninternal interface IRunner { void Run(); }\npublic class Open : IRunner {\n    public virtual void Run() { } }\npublic sealed class Closed : IRunner {\n    public void Run() { } } }", "SE00004 Open 4" },
            new[] { "SE00005", "using System.Runtime.Serialization;\nusing System.Security.Permissions;\nnamespace Sample {\npublic class Open : ISerializable {\n    public void GetObjectData(SerializationInfo info, StreamingContext context) { } }\npublic class Closed : ISerializable {\n    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]\n    public void GetObjectData(SerializationInfo info, StreamingContext context) { } } }", "SE00005 Open 5" },
            new[] { "SE00008", "using System.Security;\nnamespace Sample {\n[SuppressUnmanagedCodeSecurity]\npublic class Native { }\npublic class Plain { } }", "SE00008 Native 4" },
            new[] { "SE00015", "namespace Sample {\npublic class Form {\n    public void OnClick(object sender, System.EventArgs e) { }\n    public virtual void OnLoad(object sender, System.EventArgs e) { } } }", "SE00015 OnClick 3" },
            new[] { "SE00019", "namespace Sample {\npublic class Holder {\n    public readonly int[] Values;\n    public static readonly int[] Shared; } }", "SE00019 Values 3" },
        };

        [Fact]
        public void EachRuleReportsTheElementThatBreaksIt()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Security", true))
            {
                foreach (string id in new[] { "SE00001", "SE00002", "SE00003", "SE00004", "SE00005", "SE00006", "SE00007", "SE00008", "SE00009", "SE00010", "SE00011", "SE00012", "SE00013", "SE00014", "SE00015", "SE00016", "SE00017", "SE00018", "SE00019", "SE00020", "SE00021" })
                {
                    Assert.NotNull(harness.Rule(id));
                }
                harness.Reference(typeof(System.Security.SuppressUnmanagedCodeSecurityAttribute), typeof(System.Runtime.Serialization.ISerializable), typeof(System.Runtime.Serialization.SerializationInfo),
                    typeof(System.Runtime.Serialization.StreamingContext), typeof(System.Security.Permissions.SecurityPermissionAttribute), typeof(System.EventArgs), typeof(System.Collections.ArrayList), typeof(System.IntPtr));

                var descriptions = new System.Collections.Generic.Dictionary<string, string>();
                foreach (string[] c in Cases)
                {
                    IRule rule = harness.Rule(c[0]);
                    rule.Scopes = RuleScopes.All; // as a profile that checks every element gives it
                    var found = harness.Violations(rule, c[0] + ".cs", c[1]);
                    Assert.Equal(new[] { c[2] }, found.Select(v => v.ToString()));
                    descriptions[c[0]] = found[0].Description;
                }
                // The ExcludeList setting leaves the listed types out.
                Assert.Empty(harness.Violations(harness.Rule("SE00003", "Scopes=All ExcludeList=Sample.Holder"), "Excluded.cs", Cases[1][1]));
                Assert.Equal("The static type 'Native' is marked with SuppressUnmanagedCodeSecurity.", descriptions["SE00008"]);
            }
        }
    }
}
