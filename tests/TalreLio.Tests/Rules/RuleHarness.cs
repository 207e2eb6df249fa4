using System;
using System.IO;
using System.Linq;
using System.Text;
using Moq;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

namespace TalreLio.Tests.Rules
{
    // As the analysis joins them: RuleService loads the built rule assembly from the Rules folder,
    // ParserService parses the source file, and the rule checks the parsed elements.
    internal sealed class RuleHarness : IDisposable
    {
        private readonly RuleService rules = new RuleService();

        // The info wrappers find their code element again through the parser service.
        public readonly Mock<IProjectService> Projects = new Mock<IProjectService>();

        public readonly Mock<IParserService> Parser = new Mock<IParserService> { DefaultValue = DefaultValue.Mock };

        public RuleHarness(string ruleAssembly)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!System.IO.File.Exists(Path.Combine(dir, "out", "TalreLio.dll")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            string folder = Path.Combine(FileUtilityService.InstalledAppPath, "Rules");
            Directory.CreateDirectory(folder);
            System.IO.File.Copy(Path.Combine(dir, "out", ruleAssembly + ".dll"), Path.Combine(folder, ruleAssembly + ".dll"), true);
            ServiceManager.Services.AddService(new Mock<IHandledExceptionService>().As<IService>().Object);
            var projects = Projects;
            projects.SetupGet(p => p.AspNetSupportedExtensions).Returns(new System.Collections.Hashtable());
            projects.SetupGet(p => p.JavascriptSupportedExtensions).Returns(new System.Collections.Hashtable());
            ServiceManager.Services.AddService(projects.As<IService>().Object);
            ServiceManager.Services.AddService(Parser.As<IService>().Object);
            ServiceManager.Services.InitializeServices();
            rules.InitializeService();
        }

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
        }

        public IRule Rule(string id)
        {
            return rules.FindRuleByRuleID(id);
        }

        // The parser (ParserService.ParseFile) is not in the build yet: the elements are made as it
        // makes them, a member of a type of a C# file of the project, with its modifiers and line.
        public static IProjectFile File(string name)
        {
            var project = new Mock<IProject> { DefaultValue = DefaultValue.Mock };
            project.SetupGet(p => p.Name).Returns("Sample");
            project.SetupGet(p => p.Language).Returns(ProjectLanguage.CSharp);
            var file = new Mock<IProjectFile> { DefaultValue = DefaultValue.Mock };
            file.SetupGet(f => f.FullName).Returns(Path.Combine(Path.GetTempPath(), name));
            file.SetupGet(f => f.Name).Returns(name);
            file.SetupGet(f => f.Project).Returns(project.Object);
            return file.Object;
        }

        public static Mock<T> Element<T>(string ns, string name, MemberModifiers modifiers) where T : class, IClassContent, IDecoration
        {
            var element = new Mock<T> { DefaultValue = DefaultValue.Mock };
            element.SetupGet(m => m.Name).Returns(name);
            element.SetupGet(m => m.FullyQualifiedName).Returns(ns + "." + name);
            element.SetupGet(m => m.Modifiers).Returns(modifiers);
            return element;
        }

        public static Mock<T> Type<T>(string ns, string name) where T : class, IClassBase
        {
            var type = Element<T>(ns, name, MemberModifiers.Public);
            type.SetupGet(t => t.Namespace).Returns(Mock.Of<INamespace>(n => n.FullyQualifiedName == ns && n.Projects == new ProjectDictionary()));
            var declarations = new TypeDeclarationListDictionary();
            declarations.Add(Mock.Of<ITypeDeclaration>(d => d.ProjectFile == File(name + ".cs")));
            type.SetupGet(t => t.TypeDeclarations).Returns(declarations);
            return type;
        }

        // A return type as written (not resolved to a type); the parser's return types clone
        // themselves for the info wrappers.
        public static IReturnType ReturnType(string fullName)
        {
            var type = new Mock<IReturnType>();
            type.SetupGet(t => t.FullyQualifiedName).Returns(fullName);
            type.SetupGet(t => t.Name).Returns(fullName.Substring(fullName.LastIndexOf('.') + 1));
            type.As<ICloneable>().Setup(c => c.Clone()).Returns(() => type.Object);
            return type.Object;
        }

        // The parser service finds the member again in its declaring type.
        public void Declare(Mock<IClass> type, IMember member)
        {
            var members = new MemberCollection();
            members.Add(member);
            type.Setup(t => t.SearchMembers(member.Name)).Returns(members);
            Parser.Setup(p => p.GetClass(It.IsAny<string>(), type.Object.FullyQualifiedName, It.IsAny<bool>())).Returns(type.Object);
        }

        public static Mock<T> Member<T>(IType parent, string name, MemberModifiers modifiers, int line) where T : class, IMember
        {
            var member = Element<T>(parent.FullyQualifiedName, name, modifiers);
            member.SetupGet(m => m.ProjectFile).Returns(File(parent.Name + ".cs"));
            member.SetupGet(m => m.Parent).Returns(parent);
            IRegion region = Mock.Of<IRegion>(r => r.StartLine == line && r.EndLine == line);
            member.SetupGet(m => m.Region).Returns(region);
            member.SetupGet(m => m.DeclarationRegion).Returns(region);
            member.SetupGet(m => m.ImplementInterfaceMembers).Returns(new MemberCollection());
            member.SetupGet(m => m.DeclarationIdentifier).Returns(Mock.Of<IIdentifier>(i => i.Name == name && i.Region == region));
            return member;
        }
    }
}
