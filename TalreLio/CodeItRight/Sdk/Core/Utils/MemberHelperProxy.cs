/*
 * Forwards name-based member searches and overload checks to MemberHelper; FindMembers hands back
 * that result typed only as object.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Refactoring.Utils;

    public sealed class MemberHelperProxy
    {
        private MemberHelperProxy()
        { }

        public static object FindMembers(IType type, string memberName, bool isCaseSensitive, bool isCollectMethods)
        {
            return MemberHelper.FindMembers(type, memberName, isCaseSensitive, isCollectMethods);
        }

        public static bool IsContainsOverloads(IMember currentMember, bool isCaseSensitive, bool isCheckMemberOverload)
        {
            return MemberHelper.IsContainsOverloads(currentMember, isCaseSensitive, isCheckMemberOverload);
        }
    }
}
