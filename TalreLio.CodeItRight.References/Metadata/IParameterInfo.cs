namespace Metadata
{
    /// <summary>
    /// A parameter of a method read from metadata (MemberBinding): position, type, name, flags and default value.
    /// </summary>
    internal interface IParameterInfo
    {
        int Index();
        ITypeInfo DeclaringType();
        string Name();
        int Arity();
        MemberAttributes Attributes();
        bool IsStatic();
        bool IsVirtual();
        bool IsFinal();
        bool IsAbstract();
        bool IsSpecialName();
        object DefaultValue();
        IArchiveItem Owner();
        CustomAttribute[] GetParameters();
    }
}
