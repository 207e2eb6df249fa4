/*
 * Private static helpers for UpdateWithGenericArguments, kept in a separate part of the class. One
 * walks a return type and all of its nested generic arguments and fully qualifies each name that
 * resolves. The other finds a type parameter's index by name on an owner. Neither helper keeps any
 * state between calls.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal abstract partial class ReturnTypeBase : IReturnType
	{
		/// <summary>
		/// Updates the node before its generic arguments, so both Foo and Bar in Foo&lt;Bar&gt;
		/// become fully qualified. Array types that resolve keep their current name.
		/// </summary>
		private static void DeepUpdateWithGenericArguments(IReturnType clonedResult, ITypeDeclaration currentTypeDeclaration, IMember member, bool isCaseSensitive)
		{
			IClassBase found = clonedResult.FindType(currentTypeDeclaration, member, isCaseSensitive, false);

			if (found != null)
			{
				if (clonedResult.ArrayCount == 0)
				{
					clonedResult.FullyQualifiedName = found.FullyQualifiedName;
				}
			}


			if (clonedResult.GenericArguments != null)
			{
				for (int i = clonedResult.GenericArguments.Count, j = 0; j < i; j++)
				{
					IReturnType rt = clonedResult.GenericArguments[j];
					DeepUpdateWithGenericArguments(rt, currentTypeDeclaration, member, isCaseSensitive);
				}
			}
		}

		/// <summary>
		/// Returns -1 unless the owner exists and the type either did not resolve or resolved to a
		/// type parameter. For example, owner &lt;K,V&gt; and name V give 1.
		/// </summary>
		private static int GetGenericParameterPosition(ITypeParameters rtOwner, IType referencedType, IReturnType realReturnType, bool isCaseSensitive)
		{
			if (rtOwner != null)
			{
				if (referencedType == null || referencedType is ITypeParameter)
				{
					ClassBaseCollection typeParams = rtOwner.TypeParameters;

					if (typeParams != null)
					{
						for (int i = typeParams.Count, j = 0; j < i; j++)
						{
							IClassBase cb = typeParams[j];
							if (String.Compare(cb.Name, realReturnType.Name, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							{
								return j;
							}
						}
					}
				}
			}

			return -1;
		}
	}
}
