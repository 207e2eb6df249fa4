using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Type of a literal in source.
    /// </summary>
    public enum LiteralType
    {
        Unknown,
        Null,
        Boolean,
        Char,
        String,
        Integer,
        UnsignedInteger,
        Long,
        UnsignedLong,
        Single,
        Double,
        Decimal,
        DateTime
    }
}
