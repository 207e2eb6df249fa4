using System.Linq;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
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
            new[] { "SE00007", "using System.Security.Permissions;\nnamespace Sample {\npublic class Guarded {\n    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]\n    public virtual void Save() { }\n    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]\n    public virtual void Load() { } }\npublic class Derived : Guarded {\n    public override void Save() { }\n    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]\n    public override void Load() { } } }", "SE00007 Save 9" },
            new[] { "SE00009", "using System.Security.Permissions;\nnamespace Sample {\npublic class Exposer {\n    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]\n    public void Native() { }\n    public void Open() { Native(); }\n    [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]\n    public void Inner() { }\n    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]\n    public void Checked() { Inner(); } } }", "SE00009 Native 6" },
            new[] { "SE00010", "using System.Security.Permissions;\n[assembly: System.Security.SecurityTransparent]\nnamespace Sample {\npublic class Asserter {\n    [SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]\n    public void Run() { }\n    [System.Security.SecurityCritical]\n    [SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]\n    public void Trusted() { } } }", "SE00010 Run 6" },
            new[] { "SE00011", "using System.Security.Permissions;\nnamespace Sample {\npublic class Secure {\n    [SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]\n    public void Run() { }\n    [SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]\n    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]\n    public void Checked() { } } }", "SE00011 Run 5" },
            new[] { "SE00012", "using System.Security.Permissions;\nnamespace Sample {\n[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]\npublic class Linked {\n    public virtual void Run() { } }\n[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]\npublic sealed class Final {\n    public void Run() { } } }", "SE00012 Linked 5" },
            new[] { "SE00013", "using System.Security.Permissions;\nnamespace Sample {\n[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]\npublic class Secured {\n    public int Count;\n    public static int Total; } }", "SE00013 Count 5" },
            // A private field of a secured type is not exposed, so only the public one is reported.
            new[] { "SE00013", "using System.Security.Permissions;\nnamespace Sample {\n[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]\npublic class Guarded {\n    public int Count;\n    private int total; } }", "SE00013 Count 5" },
            new[] { "SE00014", "using System.Runtime.Serialization;\nusing System.Security.Permissions;\nnamespace Sample {\npublic class Payload : ISerializable {\n    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]\n    public Payload() { }\n    protected Payload(SerializationInfo info, StreamingContext context) { }\n    public void GetObjectData(SerializationInfo info, StreamingContext context) { } }\npublic class Guard : ISerializable {\n    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]\n    public Guard() { }\n    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]\n    protected Guard(SerializationInfo info, StreamingContext context) { }\n    public void GetObjectData(SerializationInfo info, StreamingContext context) { } } }", "SE00014 Payload 7" },
            new[] { "SE00016", "using System.Security.Permissions;\nnamespace Sample {\npublic class Denier {\n    [SecurityPermission(SecurityAction.Deny, UnmanagedCode = true)]\n    public void Run() { }\n    public void Plain() { } } }", "SE00016 Run 5" },
            new[] { "SE00017", "using System.Security.Permissions;\nnamespace Sample {\n[SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]\npublic struct Valued {\n    public int X; }\npublic struct Bare {\n    public int X; } }", "SE00017 Valued 4" },
            new[] { "SE00018", "using System.Security.Permissions;\nnamespace Sample {\n[SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]\npublic class Superset {\n    [SecurityPermission(SecurityAction.Demand, ControlThread = true)]\n    public void Narrow() { }\n    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]\n    public void Same() { } } }", "SE00018 Narrow 6" },
            new[] { "SE00021", "using System.Security.Principal;\nnamespace Sample {\npublic class Impersonator : WindowsImpersonationContext {\n    public void Open() {\n        try { }\n        finally { Undo(); } }\n    public void Wrapped() {\n        try {\n            try { }\n            finally { Undo(); } }\n        catch { throw; } } } }", "SE00021 Open 6" },
            new[] { "SE00019", "namespace Sample {\npublic class Holder {\n    private readonly int[] Values;\n    public static readonly int[] Shared; } }", "SE00019 Shared 4" },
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
                    typeof(System.Runtime.Serialization.StreamingContext), typeof(System.Security.Permissions.SecurityPermissionAttribute), typeof(System.EventArgs), typeof(System.Collections.ArrayList), typeof(System.IntPtr),
                    typeof(System.Security.SecurityCriticalAttribute), typeof(System.Security.SecurityTransparentAttribute), typeof(System.Security.Permissions.CodeAccessSecurityAttribute), typeof(System.Security.Permissions.SecurityAttribute),
                    typeof(System.Security.Principal.WindowsImpersonationContext), typeof(System.Security.AllowPartiallyTrustedCallersAttribute));

                var descriptions = new System.Collections.Generic.Dictionary<string, string>();
                foreach (string[] c in Cases)
                {
                    IRule rule = harness.Rule(c[0]);
                    rule.Scopes = RuleScopes.All; // as a profile that checks every element gives it
                    var found = harness.Violations(rule, c[0] + ".cs", c[1]);
                    Assert.Equal(new[] { c[2] }, found.Select(v => v.ToString()));
                    descriptions[c[0]] = found[0].Description;
                }
                // An Undo call after a try-finally, outside any finally, is not reported.
                Assert.Empty(harness.Violations(harness.Rule("SE00021", "Scopes=All"), "Later.cs", "using System.Security.Principal;\nnamespace Sample {\npublic class Later : WindowsImpersonationContext {\n    public void Open() {\n        try { }\n        finally { }\n        Undo(); } } }"));
                // The ExcludeList setting leaves the listed types out.
                Assert.Empty(harness.Violations(harness.Rule("SE00003", "Scopes=All ExcludeList=Sample.Holder"), "Excluded.cs", Cases[1][1]));
                // SE00006 checks the project: an assembly without a security request is reported (by the hosts
                // up to 8.0, which still honour such requests), one that declares its minimum is not.
                TalreLio.Core.Constants.Version = "8.0";
                Assert.Equal(new[] { "SE00006 Sample 0" }, harness.Violations("SE00006", "Bare.cs", "namespace Sample {\npublic class Unasked {\n    public void Run() { } } }").Select(v => v.ToString()));
                Assert.Empty(harness.Violations("SE00006", "Asked.cs", "using System.Security.Permissions;\n[assembly: SecurityPermission(SecurityAction.RequestMinimum, UnmanagedCode = false)]\nnamespace Sample {\npublic class Asked {\n    public void Run() { } } }"));
                // SE00002, SE00020: the base type and the called method are of project Lib, whose assembly lacks APTCA
                // (reported); once Lib's assembly has it too, nothing is.
                var lib = harness.AddProject("Lib");
                IProjectFile parsed;
                const string derived = "[assembly: System.Security.AllowPartiallyTrustedCallers]\nnamespace Sample {\npublic class Derived@ : Lib.Base# {\n    public void Run() { Call(); } } }";
                for (int i = 0; i < 2; i++)
                {
                    harness.Parse("Lib" + i + ".cs", (i == 0 ? "" : "[assembly: System.Security.AllowPartiallyTrustedCallers]\n") + "namespace Lib {\npublic class Base" + i + " {\n    public static void Call() { } } }", ProjectLanguage.CSharp, out parsed, lib);
                    var found = harness.Violations(harness.Rule("SE00002", "Scopes=All"), "Derived" + i + ".cs", derived.Replace("@", i.ToString()).Replace("#", i.ToString()));
                    found.AddRange(harness.Violations(harness.Rule("SE00020", "Scopes=All"), "Caller" + i + ".cs", derived.Replace("@", i + "c").Replace("#", i.ToString())));
                    Assert.Equal(i == 0 ? new[] { "SE00002 Derived0 3", "SE00020 Run 4" } : new string[0], found.Select(v => v.ToString()));
                    found.ForEach(v => descriptions[v.Rule] = v.Description);
                }
                Assert.All(descriptions, d => Assert.True(d.Value.Length > 0 && !d.Value.Contains("{"), d.Key));
                Assert.Equal("'Derived0' in the partially trusted assembly 'Sample' extends 'Base0' from 'Lib', which does not allow partially trusted callers.", descriptions["SE00002"]);
                Assert.Equal("The static type 'Native' is marked with SuppressUnmanagedCodeSecurity.", descriptions["SE00008"]);
                Assert.Equal("The Public method 'Save' of 'Derived' lacks the link demand of its base in 'Guarded'.", descriptions["SE00007"]);
            }
        }

        // SE00010: a type marked security critical itself (as its correction marks it, or with the Everything scope)
        // may assert in a transparent assembly; only the unmarked type is reported.
        [Fact]
        public void ATypeMarkedCriticalItselfMayAssert()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Security", true))
            {
                harness.Reference(typeof(System.Security.SecurityCriticalAttribute), typeof(System.Security.SecurityCriticalScope), typeof(System.Security.SecurityTransparentAttribute),
                    typeof(System.Security.Permissions.SecurityPermissionAttribute), typeof(System.Security.Permissions.CodeAccessSecurityAttribute), typeof(System.Security.Permissions.SecurityAttribute));
                var found = harness.Violations(harness.Rule("SE00010", "Scopes=All"), "Types.cs", "using System.Security;\nusing System.Security.Permissions;\n[assembly: SecurityTransparent]\nnamespace Sample {\n[SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]\npublic class Open { }\n[SecurityCritical]\n[SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]\npublic class Trusted { }\n[SecurityCritical(SecurityCriticalScope.Everything)]\n[SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]\npublic class Whole { } }");
                Assert.Equal(new[] { "SE00010 Open 6" }, found.Select(v => v.ToString()));
            }
        }

        // SE00020: a method that demands full trust ("Unrestricted = true", as source writes it) is not checked for its calls.
        [Fact]
        public void AnUnrestrictedDemandLeavesTheCallsUnchecked()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Security", true))
            {
                harness.Reference(typeof(System.Security.Permissions.SecurityPermissionAttribute), typeof(System.Security.Permissions.CodeAccessSecurityAttribute), typeof(System.Security.Permissions.SecurityAttribute), typeof(System.Security.AllowPartiallyTrustedCallersAttribute));
                IProjectFile parsed;
                harness.Parse("Lib.cs", "namespace Lib {\npublic class Base {\n    public static void Call() { } } }", ProjectLanguage.CSharp, out parsed, harness.AddProject("Lib"));
                var found = harness.Violations(harness.Rule("SE00020", "Scopes=All"), "Caller.cs", "using System.Security.Permissions;\n[assembly: System.Security.AllowPartiallyTrustedCallers]\nnamespace Sample {\npublic class Caller : Lib.Base {\n    public void Run() { Call(); }\n    [SecurityPermission(SecurityAction.Demand, Unrestricted = true)]\n    public void Trusted() { Call(); } } }");
                Assert.Equal(new[] { "SE00020 Run 5" }, found.Select(v => v.ToString()));
            }
        }
    }
}
