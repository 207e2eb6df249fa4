/*
 * Resolves a two-part My expression by setting the expression's Value from its last identifier.
 * Three keys map to fixed Visual Basic system classes, and resources and settings map to a
 * My-prefixed namespace in the parent type's declarations. Forms and web services map to the
 * project's root namespace, and any other name goes to MyNamespaceResolver. Any other shape is not
 * resolved; an ExpressionException is logged through the handled-exception service instead.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	internal sealed class MyExpressionResolver
	{
		const string ApplicationBaseTypeName = "Microsoft.VisualBasic.ApplicationServices.ApplicationBase";
		const string ComputerTypeName = "Microsoft.VisualBasic.Devices.Computer";
		const string UserTypeName = "Microsoft.VisualBasic.ApplicationServices.User";
		const string ApplicationKey = "application";
		const string ComputerKey = "computer";
		const string FormsKey = "forms";
		const string ResourcesKey = "resources";
		const string SettingsKey = "settings";
		const string UserKey = "user";
		const string WebServicesKey = "webservices";

		internal static void ResolveMyExpression(IExpression expression, bool caseSensitive)
		{
			// Resolution needs a class or interface as parent; the resources and settings case
			// reads its TypeDeclarations.
			IClassInterface classInterface = expression.ParentType as IClassInterface;
			
			// Exactly two identifiers are required, as in My.Computer; a longer chain is logged as
			// invalid.
			if (expression.Identifiers.Count == 2)
			{
				if (classInterface != null) {
					IParserService service = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
					// The keys are all lowercase, so the switch matches whatever the caseSensitive
					// flag says; the flag only reaches the lookups below. For example, My.Computer
					// gives "computer".
					string s = expression.Identifiers.LastItem.Name.ToLower();
					switch (s) {
						case ApplicationKey:
							expression.Value = service.GetSystemClass(ApplicationBaseTypeName, caseSensitive);
							break;
						case ComputerKey:
							expression.Value = service.GetSystemClass(ComputerTypeName, caseSensitive);
							break;
						case UserKey:
							expression.Value = service.GetSystemClass(UserTypeName, caseSensitive);
							break;
						case ResourcesKey:
						case SettingsKey:
							// Declarations are keyed by the project file's full name. The search
							// keeps the identifier's original case, so My.Settings searches for
							// "My.Settings".
							ITypeDeclaration classDeclarations = classInterface.TypeDeclarations[expression.ProjectFile.FullName];
							INamespaceDeclaration nameDeclarations = classDeclarations.NamespaceDeclaration;
							expression.Value = nameDeclarations.SearchNamespace("My." + expression.Identifiers.LastItem.Name, caseSensitive);
							break;
						case FormsKey:
						case WebServicesKey:
							// Forms and web services resolve to the project's root namespace
							// rather than to a specific type.
							expression.Value = service.GetNamespace(expression.ProjectFile.Project.RootNamespace, null, caseSensitive);
							break;
						default:
							MyNamespaceResolver.ResolveMemberAccess(expression, caseSensitive);
							break;
					}
				}
				else {
					IHandledExceptionService eService = (IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					eService.LogExceptionHandler(new ExpressionException(expression, "error: invalid My expression"));
				}
			}
			else{
				IHandledExceptionService eService = (IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				eService.LogExceptionHandler(new ExpressionException(expression, "error: invalid My expression"));
			}
		}
	}
}
