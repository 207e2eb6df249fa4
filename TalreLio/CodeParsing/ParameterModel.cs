/*
 * Records a parameter's owning member, type, modifier and name in the base class's value fields,
 * with no further logic.
 */
namespace CodeParsing
{
	using TalreLio.CodeObjectModel.Reflection;
	internal sealed class ParameterModel : ParameterBase
	{
		public ParameterModel(IMember owner, IReturnType returnType, ParameterModifier modifier, string name)
		{
			OwnerMember = owner;
			ReturnTypeValue = returnType;
			ModifierValue = modifier;
			FullyQualifiedNameValue = name;
		}
	}
}
