// The sub-namespaces below are imported by files of the code object model and by their users.
// Their types are declared in TalreLio.CodeObjectModel.Reflection, which every importer also
// imports; the declarations make the imported names exist.

namespace TalreLio.CodeObjectModel.Analyzing { }
namespace TalreLio.CodeObjectModel.Locking { }
namespace TalreLio.CodeObjectModel.Parser { }
namespace TalreLio.CodeObjectModel.Parser.RegionParser { }
namespace TalreLio.CodeObjectModel.Parsing { }
namespace TalreLio.CodeObjectModel.Tokenization { }
namespace TalreLio.CodeObjectModel.TypeScript { }
namespace TalreLio.CodeObjectModel.Reflection.CompilationUnit { }
namespace TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody { }
namespace TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody.CreateExpression { }
namespace TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody.InvocationExpression { }
namespace TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody.PrimaryExpression { }
namespace TalreLio.CodeObjectModel.Reflection.CompilationUnit.StatementBody { }
namespace TalreLio.CodeObjectModel.Reflection.DeclarationBody { }
namespace TalreLio.CodeObjectModel.Reflection.DeclarationBody.Members { }
namespace TalreLio.CodeObjectModel.Reflection.DeclarationBody.NameSpace { }
namespace TalreLio.CodeObjectModel.Reflection.DeclarationBody.Statements { }
namespace TalreLio.CodeObjectModel.Reflection.DeclarationBody.TypeParameters { }
namespace TalreLio.CodeObjectModel.Reflection.Solution { }
namespace TalreLio.CodeObjectModel.Reflection.Solution.Project { }
namespace TalreLio.CodeObjectModel.AbstractCodeModel { }
namespace TalreLio.CodeObjectModel.Analysis { }
namespace TalreLio.CodeObjectModel.BusinessClient { }
namespace TalreLio.CodeObjectModel.CodeDom { }
namespace TalreLio.CodeObjectModel.CodeGeneration { }
namespace TalreLio.CodeObjectModel.Collections { }
namespace TalreLio.CodeObjectModel.Formatting { }
namespace TalreLio.CodeObjectModel.Generator { }
namespace TalreLio.CodeObjectModel.Metrics { }
namespace TalreLio.CodeObjectModel.Rule { }
namespace TalreLio.CodeObjectModel.Rule.Localization { }
namespace TalreLio.CodeObjectModel.Rule.Violation { }
namespace TalreLio.CodeObjectModel.Source.Document { }
namespace TalreLio.CodeObjectModel.SourcePath { }
namespace TalreLio.CodeObjectModel.Statistics { }
namespace TalreLio.CodeObjectModel.TypeResolution { }
namespace TalreLio.CodeObjectModel.Utilities { }
namespace TalreLio.CodeObjectModel.Reflection.Ast { }
namespace TalreLio.CodeObjectModel.Reflection.Filters { }
namespace TalreLio.CodeObjectModel.Enumerations { }
namespace TalreLio.CodeObjectModel.Reflection.Implementation { }
namespace TalreLio.CodeObjectModel.Reflection.Implementation.AssemblyParser { }
namespace TalreLio.CodeObjectModel.Reflection.Implementation.Shared { }
