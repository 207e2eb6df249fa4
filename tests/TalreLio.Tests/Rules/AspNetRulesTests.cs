using System.IO;
using System.Linq;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The ASP.NET rules of TalreLio.CodeItRight.Rules.AspNet.dll on a web project's web.config and pages.
    [Collection("ServiceManager")]
    public class AspNetRulesTests
    {
        // A web.config rule, its element path and attribute, the values that keep it, one that breaks it.
        private static readonly string[][] WebConfig =
        {
            new[] { "AN00018", "system.web/compilation", "debug", "false", "true" },
            new[] { "AN00019", "system.web/customErrors", "mode", "On;RemoteOnly", "Off" },
            new[] { "AN00020", "system.web/authentication/forms", "protection", "All", "None" },
            new[] { "AN00021", "system.web/authentication/forms", "enableCrossAppRedirects", "false", "true" },
            new[] { "AN00022", "system.web/authentication/forms", "requireSSL", "true", "false" },
            new[] { "AN00023", "system.web/httpCookies", "httpOnlyCookies", "true", "false" },
            new[] { "AN00024", "system.web/httpCookies", "requireSSL", "true", "false" },
            new[] { "AN00025", "system.web/trace", "enabled", "false", "true" },
            new[] { "AN00026", "system.web/roleManager", "cookieProtection", "All", "None" },
            new[] { "AN00027", "system.web/roleManager", "cookieRequireSSL", "true", "false" },
            new[] { "AN00028", "system.web/roleManager", "cookieSlidingExpiration", "false", "true" },
            new[] { "AN00029", "system.web/pages", "enableViewStateMac", "true", "false" },
            new[] { "AN00030", "system.web/pages", "enableEventValidation", "true", "false" },
            new[] { "AN00031", "system.web/pages", "validateRequest", "true", "false" },
            new[] { "AN00032", "system.web/pages", "viewStateEncryptionMode", "Always", "Never" },
            new[] { "AN00033", "system.web/httpRuntime", "enableHeaderChecking", "true", "false" },
            new[] { "AN00034", "system.web/authentication/forms", "slidingExpiration", "false", "true" },
            new[] { "AN00035", "system.web/authentication", "mode", "Windows;Forms", "None" },
        };

        // A page directive rule, its directive, the value that keeps it, one that breaks it.
        private static readonly string[][] Directives =
        {
            new[] { "AN00013", "EnableEventValidation", "true", "false" },
            new[] { "AN00014", "ValidateRequest", "true", "false" },
            new[] { "AN00015", "ViewStateEncryptionMode", "Always", "Never" },
            new[] { "AN00016", "EnableViewStateMac", "true", "false" },
            new[] { "AN00017", "EnableViewState", "true", "false" },
        };

        // A code rule, its settings, the file, a source with a breaking element (line 3 or 4) and a keeping one, what is reported.
        private const string Code = "using System.Web; using System.Web.UI;\nnamespace Site {{\npublic class {0} : Page {{\n    public void Run({1}) {{ {2} }}\n    public void Keep({1}) {{ {3} }} }} }}";
        private const string Markup = "<%@ Page Language=\"C#\" %>\n<html><body><form runat=\"server\">\n{0}\n{1}\n</form></body></html>";
        private static readonly string[][] CodeRules =
        {
            new[] { "AN00001", "", "Cache.cs", string.Format(Code, "Cache", "HttpResponse r", "r.Expires = 5;", "r.BufferOutput = true;"), "AN00001 Expression 4" },
            new[] { "AN00002", "", "Eval.aspx", string.Format(Markup, "<asp:Label runat=\"server\" Text='<%# DataBinder.Eval(Container.DataItem, \"Name\") %>' />", "<asp:Label runat=\"server\" Text='<%# Container.DataItem %>' />"), "AN00002 Expression 3" },
            new[] { "AN00003", "", "Bind.cs", string.Format(Code, "Bind", "Control c", "Page.DataBind();", "c.DataBind();"), "AN00003 Expression 4" },
            new[] { "AN00004", "", "Upload.cs", string.Format(Code, "Upload", "HttpPostedFile f", "f.SaveAs(\"a\");", "f.InputStream.Flush();"), "AN00004 Expression 4" },
            new[] { "AN00005", "", "Post.aspx", string.Format(Markup, "<asp:CheckBox ID=\"c\" runat=\"server\" AutoPostBack=\"true\" />", "<asp:CheckBox ID=\"d\" runat=\"server\" AutoPostBack=\"false\" />"), "AN00005 Expression 3" },
            new[] { "AN00012", "Scopes=All", "InputController.cs", "using System.Web.Mvc;\nnamespace Site {\npublic class InputController : Controller {\n    [ValidateInput(false)] public ActionResult Save() { return null; }\n    [ValidateInput(true)] public ActionResult Delete() { return null; } } }", "AN00012 Save 4" },
        };

        // The web project's web.config with one element on each line (the path's last one on line <depth + 1>).
        private static string Config(string path, string attributes)
        {
            string[] names = path.Split('/');
            string open = string.Concat(names.Select((n, i) => new string(' ', i) + "<" + n + (i == names.Length - 1 ? " " + attributes + " />" : ">") + "\n"));
            return "<configuration>\n" + open + string.Concat(names.Take(names.Length - 1).Reverse().Select(n => "</" + n + ">\n")) + "</configuration>";
        }

        private static System.Collections.Generic.IEnumerable<string> Check(RuleHarness harness, string id, string settings, string webConfig)
        {
            string folder = Path.GetDirectoryName(harness.Project.Object.FileName);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "web.config"), webConfig);
            return harness.Violations(harness.Rule(id, settings), id + ".cs", "namespace Site { }").Select(v => v.ToString());
        }

        [Fact]
        public void EachRuleReportsTheSettingOrDirectiveThatBreaksIt()
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.AspNet", true))
            {
                // AN00008 and AN00009 are the abstract bases of the directive and web.config rules.
                foreach (string id in new[] { "AN00001", "AN00002", "AN00003", "AN00004", "AN00005", "AN00006", "AN00007", "AN00010", "AN00011", "AN00012", "AN0036" }.Concat(WebConfig.Select(r => r[0])).Concat(Directives.Select(r => r[0])))
                {
                    Assert.NotNull(harness.Rule(id));
                }
                harness.Project.SetupGet(p => p.IsAspProject).Returns(true);
                harness.Projects.SetupGet(p => p.AspNetSupportedExtensions).Returns(new System.Collections.Hashtable { { ".aspx", null } });

                // The web.config rules take their element, attribute and values from the profile.
                foreach (string[] r in WebConfig)
                {
                    string settings = "AttributeXPath=/configuration/" + r[1] + " AttributeToCheck=" + r[2] + " AttributeExpectedValues=" + r[3] + " AttributeDefaultValue=" + r[3].Split(';')[0];
                    int line = r[1].Split('/').Length + 1;
                    Assert.Equal(new[] { r[0] + " Sample " + line }, Check(harness, r[0], settings, Config(r[1], r[2] + "=\"" + r[4] + "\"")));
                    Assert.Empty(Check(harness, r[0], settings, Config(r[1], r[2] + "=\"" + r[3].Split(';').Last() + "\"")));
                }
                // With a default that breaks the rule, a web.config that leaves the attribute out is reported too.
                Assert.Empty(Check(harness, "AN00018", "AttributeXPath=/configuration/system.web/compilation AttributeToCheck=debug AttributeExpectedValues=false AttributeDefaultValue=false", Config("system.web/compilation", "")));
                Assert.NotEmpty(Check(harness, "AN00018", "AttributeXPath=/configuration/system.web/compilation AttributeToCheck=debug AttributeExpectedValues=false AttributeDefaultValue=true", Config("system.web/compilation", "")));
                Assert.NotEmpty(Check(harness, "AN00018", "AttributeXPath=/configuration/system.web/compilation AttributeToCheck=debug AttributeExpectedValues=false", Config("system.web/compilation", "debug=\"true\"")));
                var debug = harness.Violations(harness.Rule("AN00018", "AttributeXPath=/configuration/system.web/compilation AttributeToCheck=debug AttributeExpectedValues=false"), "Debug.cs", "namespace Site { }");
                Assert.Equal("The setting breaks the rule 'Compilation debug should be disabled in web.config'.", debug.Single().Description);

                Assert.Equal(new[] { "AN00007 Sample 0" }, Check(harness, "AN00007", "", Config("system.web/customErrors", "mode=\"Off\"")));
                Assert.Empty(Check(harness, "AN00007", "", Config("system.web/customErrors", "mode=\"On\"")));
                const string ErrorPage = "PrimaryXPathCondition=/configuration/system.web/customErrors AttributeXPath=/configuration/system.web/customErrors AttributeToCheck=defaultRedirect";
                Assert.NotEmpty(Check(harness, "AN00010", ErrorPage, Config("system.web/customErrors", "mode=\"On\"")));
                Assert.Empty(Check(harness, "AN00010", ErrorPage, Config("system.web/customErrors", "mode=\"On\" defaultRedirect=\"Error.aspx\"")));
                const string Credentials = "PrimaryXPathCondition=/configuration/system.web/authentication/forms SecondaryXPathCondition=/configuration/system.web/authentication/forms/credentials";
                Assert.NotEmpty(Check(harness, "AN00011", Credentials, Config("system.web/authentication/forms/credentials", "passwordFormat=\"Clear\"")));
                Assert.Empty(Check(harness, "AN00011", Credentials, Config("system.web/authentication/forms", "loginUrl=\"Login.aspx\"")));

                // A Global.asax class without an Application_Error handler with a body (all scopes, as a profile that checks every type gives).
                harness.Reference(typeof(System.Web.HttpApplication), typeof(System.EventArgs));
                const string Global = "namespace {0} {{\npublic class Global : System.Web.HttpApplication {{\n    protected void Application_{1}(object sender, System.EventArgs e) {{ Start(); }}\n    void Start() {{ }} }} }}";
                Assert.Equal(new[] { "AN00006 Global 2" }, harness.Violations(harness.Rule("AN00006", "Scopes=All"), "Global.asax.cs", string.Format(Global, "Sample", "Start")).Select(v => v.ToString()));
                Assert.Empty(harness.Violations(harness.Rule("AN00006", "Scopes=All"), "Global.asax.cs", string.Format(Global, "Site", "Error")));

                // An MVC action that accepts POST without the anti-forgery token check (all scopes, as for AN00006).
                foreach (string name in new[] { "Controller", "ActionResult", "HttpPostAttribute", "ValidateAntiForgeryTokenAttribute", "ValidateInputAttribute" })
                {
                    harness.Reference(System.Type.GetType("System.Web.Mvc." + name + ", System.Web.Mvc, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true));
                }
                string controller = "using System.Web.Mvc;\nnamespace Site {\npublic class AccountController : Controller {\n    [HttpPost] public ActionResult Save() { return null; }\n    [HttpPost] [ValidateAntiForgeryToken] public ActionResult Delete() { return null; } } }";
                Assert.Equal(new[] { "AN0036 Save 4" }, harness.Violations(harness.Rule("AN0036", "Scopes=All"), "AccountController.cs", controller).Select(v => v.ToString()));

                // The rules on expressions and actions of code and pages.
                harness.Reference(typeof(object), typeof(void), typeof(bool), typeof(int), typeof(string), typeof(System.Web.HttpResponse), typeof(System.Web.HttpPostedFile), typeof(System.IO.Stream), typeof(System.Web.UI.Page), typeof(System.Web.UI.Control), typeof(System.Web.UI.DataBinder));
                foreach (string[] r in CodeRules)
                {
                    Assert.Equal(r[0] + " " + r[4], r[0] + " " + string.Join(", ", harness.Violations(harness.Rule(r[0], r[1]), r[2], r[3])));
                }
                Assert.Equal("The deprecated member 'Expires' of the Response object is used.", harness.Violations(harness.Rule("AN00001"), "Cache2.cs", CodeRules[0][3].Replace("Cache", "Cache2")).Single().Description.Trim());

                // The directive rules read the page's @ Page directive, as the profile names it.
                foreach (string[] r in Directives)
                {
                    string settings = "DirectiveToCheck=" + r[1] + " DirectiveExpectedValue=" + r[2];
                    var found = harness.Violations(harness.Rule(r[0], settings), r[0] + ".aspx", "<%@ Page Language=\"C#\" " + r[1] + "=\"" + r[3] + "\" %>\n<html><body></body></html>");
                    Assert.Equal(new[] { r[0] + " " + r[0] + ".aspx 1" }, found.Select(v => v.ToString()));
                    Assert.Empty(harness.Violations(harness.Rule(r[0], settings), r[0] + "b.aspx", "<%@ Page Language=\"C#\" " + r[1] + "=\"" + r[2] + "\" %>\n<html><body></body></html>"));
                }
            }
        }
    }
}
