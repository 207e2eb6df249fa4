using System;

namespace Metadata
{
    /// <summary>
    /// The native types of a marshalling descriptor (ECMA-335 II.23.4).
    /// </summary>
    internal enum NativeType : byte
    {
        Void = 0x01,
        Boolean = 0x02,
        I1 = 0x03,
        U1 = 0x04,
        I2 = 0x05,
        U2 = 0x06,
        I4 = 0x07,
        U4 = 0x08,
        I8 = 0x09,
        U8 = 0x0a,
        R4 = 0x0b,
        R8 = 0x0c,
        Unknown = 0x0d,
        Variant = 0x0e,
        Currency = 0x0f,
        ComObject = 0x10,
        Decimal = 0x11,
        Date = 0x12,
        BStr = 0x13,
        LPStr = 0x14,
        LPWStr = 0x15,
        LPTStr = 0x16,
        FixedSysString = 0x17,
        ObjectRef = 0x18,
        IUnknown = 0x19,
        IDispatch = 0x1a,
        Struct = 0x1b,
        Interface = 0x1c,
        SafeArray = 0x1d,
        FixedArray = 0x1e,
        Int = 0x1f,
        UInt = 0x20,
        ByValString = 0x22,
        AnsiBStr = 0x23,
        TBStr = 0x24,
        VariantBool = 0x25,
        FunctionPtr = 0x26,
        AsAny = 0x28,
        Array = 0x2a,
        LPStruct = 0x2b,
        CustomMarshaler = 0x2c,
        Error = 0x2d,
        Max = 0x50
    }
}
