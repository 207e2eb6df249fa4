using System;
using System.Collections.Generic;

namespace Metadata
{
    /// <summary>
    /// The framework types signatures and pseudo-attributes refer to without a reference row
    /// (primitives, System.Array, the marshalling attributes): one type entry per full name.
    /// </summary>
    internal class AttributeKinds
    {
        private static readonly Dictionary<string, ITypeInfo> types = new Dictionary<string, ITypeInfo>();

        public static ITypeInfo FindType(string fullName)
        {
            lock (types)
            {
                ITypeInfo type;
                if (!types.TryGetValue(fullName, out type))
                {
                    type = new RuntimeTypeInfo(string.Empty, fullName);
                    types.Add(fullName, type);
                }
                return type;
            }
        }

        public static ITypeInfo FindType(Type type)
        {
            return FindType(type.FullName);
        }

        public static ITypeInfo VoidType()
        {
            return FindType("System.Void");
        }

        public static ITypeInfo BooleanType()
        {
            return FindType("System.Boolean");
        }

        public static ITypeInfo CharType()
        {
            return FindType("System.Char");
        }

        public static ITypeInfo SByteType()
        {
            return FindType("System.SByte");
        }

        public static ITypeInfo ByteType()
        {
            return FindType("System.Byte");
        }

        public static ITypeInfo Int16Type()
        {
            return FindType("System.Int16");
        }

        public static ITypeInfo UInt16Type()
        {
            return FindType("System.UInt16");
        }

        public static ITypeInfo Int32Type()
        {
            return FindType("System.Int32");
        }

        public static ITypeInfo UInt32Type()
        {
            return FindType("System.UInt32");
        }

        public static ITypeInfo Int64Type()
        {
            return FindType("System.Int64");
        }

        public static ITypeInfo UInt64Type()
        {
            return FindType("System.UInt64");
        }

        public static ITypeInfo SingleType()
        {
            return FindType("System.Single");
        }

        public static ITypeInfo DoubleType()
        {
            return FindType("System.Double");
        }

        public static ITypeInfo StringType()
        {
            return FindType("System.String");
        }

        public static ITypeInfo TypedReferenceType()
        {
            return FindType("System.TypedReference");
        }

        public static ITypeInfo IntPtrType()
        {
            return FindType("System.IntPtr");
        }

        public static ITypeInfo UIntPtrType()
        {
            return FindType("System.UIntPtr");
        }

        public static ITypeInfo ObjectType()
        {
            return FindType("System.Object");
        }

        public static ITypeInfo TypeType()
        {
            return FindType("System.Type");
        }

        public static ITypeInfo GetArrayBase()
        {
            return FindType("System.Array");
        }

        public static ITypeInfo GetValueType()
        {
            return FindType("System.ValueType");
        }

        public static ITypeInfo NonSerialized()
        {
            return FindType("System.NonSerializedAttribute");
        }

        public static ITypeInfo Serializable()
        {
            return FindType("System.SerializableAttribute");
        }
    }
}
