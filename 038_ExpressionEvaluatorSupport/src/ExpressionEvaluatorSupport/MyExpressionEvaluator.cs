/*
 * Resolves an expression of exactly two identifiers using only the second identifier, and stores
 * the resulting class or namespace in expression.Value. The name is lowercased with the invariant
 * culture before it is matched. Three names map through the parser service to system classes named
 * in full. Two names search a namespace from the enclosing type's namespace declaration, and two
 * map to the project's root namespace. Any other name goes to MyNamespaceResolver. A wrong
 * identifier count, or a parent type that is not an IClassInterface, is logged through the
 * handled-exception service rather than thrown, and Value is not assigned.
 */
using System;
using System.Globalization;

namespace ExpressionEvaluatorSupport
{
    sealed class MyExpressionEvaluator
    {
        const string ApplicationBaseClassName = "Microsoft.VisualBasic.ApplicationServices.ApplicationBase";
        const string ComputerClassName = "Microsoft.VisualBasic.Devices.Computer";
        const string UserClassName = "Microsoft.VisualBasic.ApplicationServices.User";
        const string ApplicationMember = "application";
        const string ComputerMember = "computer";
        const string FormsMember = "forms";
        const string ResourcesMember = "resources";
        const string SettingsMember = "settings";
        const string UserMember = "user";
        const string WebServicesMember = "webservices";
        internal static void Evaluate(TalreLio.CodeObjectModel.Reflection.IExpression expression, bool isCaseSensitive)
        {
            TalreLio.CodeObjectModel.Reflection.IClassInterface parentClass = expression.ParentType as TalreLio.CodeObjectModel.Reflection.IClassInterface;
			if (expression.Identifiers.Count == 2)
			{
				if (parentClass != null)
				{
					TalreLio.CodeObjectModel.Reflection.IParserService parserService = (TalreLio.CodeObjectModel.Reflection.IParserService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
	
					// Lowercasing with the invariant culture makes this switch ignore case
					// whatever isCaseSensitive says, which is why every member constant is
					// lowercase.
					string memberName = expression.Identifiers.LastItem.Name.ToLower(CultureInfo.InvariantCulture);
					switch (memberName)
					{
						case ApplicationMember:
							expression.Value = parserService.GetSystemClass(ApplicationBaseClassName, isCaseSensitive);
							return;
						case ComputerMember:
							expression.Value = parserService.GetSystemClass(ComputerClassName, isCaseSensitive);
							return;
						case UserMember:
							expression.Value = parserService.GetSystemClass(UserClassName, isCaseSensitive);
							return;
						case ResourcesMember:
						case SettingsMember:
							// Finds the enclosing class's type declaration for the expression's
							// own file. The search name keeps the identifier's original casing: an
							// identifier written Settings searches for My.Settings.
							TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration = ((TalreLio.CodeObjectModel.Reflection.IType) parentClass).TypeDeclarations[expression.ProjectFile.FullName].NamespaceDeclaration;
							expression.Value = namespaceDeclaration.SearchNamespace("My." + expression.Identifiers.LastItem.Name, isCaseSensitive);
							return;
						case FormsMember:
						case WebServicesMember:
							expression.Value = parserService.GetNamespace(expression.ProjectFile.Project.RootNamespace, (TalreLio.CodeObjectModel.Reflection.IProject) null, isCaseSensitive);
							return;
					}
					MyNamespaceResolver.ResolveExpression(expression, isCaseSensitive);
					return;
				}
				((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(new ExpressionException(expression, "error: invalid My expression"));
				return;
			}
			((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(new ExpressionException(expression, "error: invalid My expression"));
        }
    }
}
