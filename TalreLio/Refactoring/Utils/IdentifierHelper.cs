namespace TalreLio.Refactoring.Utils {
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

/// <summary>
/// IdentifierHelper class.
/// </summary>
public sealed class IdentifierHelper
{
	#region Constructors

	/// <summary>
	/// Initializes a IdentifierHelper.
	/// </summary>
	public IdentifierHelper()
	{
	}

	#endregion

	#region Methods (Public)

	#region Method (Static): GetIdentifiersFromMember(IMember, out IdentifierCollection)

	/// <summary>
	/// Gets the code owner A IClassBase components methods and extracts theirs
	/// code owner A ITypeDeclarationIdentifier components.
	/// </summary>
	/// <param name="codeMember">The memmber type.</param>
	/// <param name="identifiers">The code declaration identifiers.</param>
	public static void GetIdentifiersFromMember(IMember codeMember, out IdentifierCollection identifiers)
	{
		// The out collection is always created first, so callers get an empty collection rather
		// than null on null input or failure.
		identifiers = new IdentifierCollection();
		if (codeMember == null)
			return;

		try
		{
			IdentifierCollection memberIdentifiers = codeMember.Identifiers;
			// The declaration identifier is added only when the member's own identifier list lacks
			// it, so it appears once and comes before the other identifiers.
			if (memberIdentifiers.IndexOf(codeMember.DeclarationIdentifier) < 0)
				identifiers.Add(codeMember.DeclarationIdentifier);
			identifiers.AddRange(memberIdentifiers);
		}
		catch (Exception exc)
		{
			IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
			exceptionService.LogExceptionHandler(exc);
		}
	}

	#endregion

	#region Method (Static): GetIdentifiersFromType(IProjectFile, IClassBase, out IdentifierCollection)

	/// <summary>
	/// Gets the code owner A IClassBase components members and extracts theirs code owner A IMemberIdentifier components.
	/// </summary>
	/// <param name="projectFile">The source project file.</param>
	/// <param name="codeType">The code class base.</param>
	/// <param name="identifiers">The code declaration identifiers.</param>
	public static void GetIdentifiersFromType(IProjectFile projectFile, IClassBase codeType, out IdentifierCollection identifiers)
	{
		identifiers = new IdentifierCollection();
		if (codeType == null)
			return;

		try
		{
			// Looks the declaration up by the file's full name, so a type declared in another file
			// than projectFile makes this throw and end up in the catch block with an empty or
			// partial result.
			identifiers.Add(codeType.TypeDeclarations[projectFile.FullName].DeclarationIdentifier);

			IClassInterface codeClassInterface = codeType as IClassInterface;
			if (codeClassInterface != null)
			{
				ClassBaseCollection codeTypeParameters = codeClassInterface.TypeParameters;
				int typeParameterCount = codeTypeParameters.Count;

				// Type parameters contribute every one of their declarations, so a generic type
				// yields its own identifier followed by one per type parameter declaration.
				for (int j = 0; j < typeParameterCount; j++)
				{
					IClassBase codeTypeParameter = codeTypeParameters[j];
					if (codeTypeParameter.TypeDeclarations != null)
					{
						int declarationCount = codeTypeParameter.TypeDeclarations.Count;
						for (int k = 0; k < declarationCount; k++)
						{
							ITypeDeclaration codeDeclaration = codeTypeParameter.TypeDeclarations[k];
							identifiers.Add(codeDeclaration.DeclarationIdentifier);
						}
					}
				}
			}
		}
		catch (Exception exc)
		{
			IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
			exceptionService.LogExceptionHandler(exc);
		}
	}

	#endregion

	#region Method (Static): GetIdentifiersFromNamespace(INamespaceDeclaration, out IdentifierCollection)

	/// <summary>
	/// Gets the code owner A namespace body components and extracts theirs code
	/// owner A INamespaceDeclarationIdentifier components.
	/// </summary>
	/// <param name="namespaceObject">The code namespace declaration.</param>
	/// <param name="identifiers">The code namespace identifiers.</param>
	public static void GetIdentifiersFromNamespace(INamespaceDeclaration namespaceObject, out IdentifierCollection identifiers)
	{
		identifiers = new IdentifierCollection();
		if (namespaceObject == null)
			return;

		try
		{
			// Namespace identifiers come straight from the declaration, one per declaration site.
			identifiers.AddRange(namespaceObject.DeclarationIdentifiers);
		}
		catch (Exception exc)
		{
			IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
			exceptionService.LogExceptionHandler(exc);
		}
	}

	#endregion

	#endregion
} // End of class IdentifierHelper
} // End of namespace TalreLio.Refactoring.Utils
