namespace TalreLio.Refactoring.Utils {
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

/// <summary>
/// MemberHelper class.
/// </summary>
public sealed class MemberHelper
{
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the MemberHelper class.
	/// </summary>
	public MemberHelper()
	{
	}

	#endregion

	#region Methods (Public)

	#region Method : FindMembers(IType, string, bool, bool)

	/// <summary>
	///  Search for a member corresponding to the input string.
	/// </summary>
	/// <param name="type">Search in to.</param>
	/// <param name="memberName">The member name.</param>
	/// <param name="isCaseSensitive">True if is case sesitive search.</param>
	/// <param name="isCollectMethods">True if is to collect methods.</param>
	public static object FindMembers(IType type, string memberName, bool isCaseSensitive, bool isCollectMethods)
	{
		return ExpressionEvaluation.MemberResolver.FindMember(type, memberName, false, isCaseSensitive, isCollectMethods);
	}

	#endregion

	#region Method (Static): IsContainsOverloads(IMember, bool, bool)

	/// <summary>
	/// Determines whether the member implements interface members, is abstract
	/// or virtual, or has overloads in its declaring type.
	/// </summary>
	/// <param name="currentMember">The current reflection member.</param>
	/// <param name="isCaseSensitive">Is case sensitive member lookup.</param>
	/// <param name="isCheckMemberOverload">The check member overload.</param>
	/// <returns>
	///  True if the member is overridable or overloaded; otherwise false.
	/// </returns>
	public static bool IsContainsOverloads(IMember currentMember, bool isCaseSensitive, bool isCheckMemberOverload)
	{
		if (currentMember == null)
			return false;

		// Only members of a class or interface can be overloaded or overridden here; anything else
		// reports false.
		IClassInterface typeDeclaration = currentMember.Parent as IClassInterface;
		if (typeDeclaration == null)
			return false;

		// If the interface members list is bigger than zero the member is overload.
		// else updates the member interfaces recursive.
		if (currentMember.ImplementInterfaceMembers.Count == 0)
		{
			// An empty implementation list may just mean the base types were not resolved yet, so
			// the parser refreshes base types and members before the list is checked again.
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			parserService.UpdateClassInterfaceBaseTypesAndMembers(typeDeclaration, isCaseSensitive, true);
		}

		// Verify if this is an overload member
		if (currentMember.ImplementInterfaceMembers.Count > 0
			|| currentMember.InterfaceContent
			|| currentMember.IsAbstract
			|| currentMember.IsVirtual)
		{
			return true;
		}

		// Searches in the type and verify if has the same member.
		if (isCheckMemberOverload)
		{
			// Filter is given the current member, so the result normally includes it; more than
			// one entry means other members share the name.
			MemberCollection matchingMembers = typeDeclaration.InnerMembers.Filter(currentMember, isCaseSensitive);
			int matchingCount = matchingMembers.Count;
			if (matchingCount > 1)
			{
				for (int i = 0; i < matchingCount; i++)
				{
					IMember match = matchingMembers[i];
					if (match == currentMember)
						continue;
					// Matches that implement interface members or are interface content are
					// ignored; only a plain same-named member counts as an overload.
					if (match.ImplementInterfaceMembers.Count > 0)
						continue;
					if (match.InterfaceContent)
						continue;

					return true;
				}

				return false;
			}

			return (matchingCount > 1);
		}

		return false;
	}

	#endregion

	#endregion
} // End of class MemberHelper
} // End of namespace TalreLio.Refactoring.Utils
