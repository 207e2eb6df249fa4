/*
 * Captures a method parameter's name, flags, attribute values and type name from either a
 * reflection ParameterInfo or an IParameterInfo, and serializes them through WriteTo. Both
 * constructors fill the same fields. When type resolution throws, they fall back to an empty
 * TypeNameNode. WriteTo emits the name, a one-byte flags value, an attribute-entry count followed
 * by each entry, and finally the type name.
 */
using System;
using System.IO;
using System.Reflection;

namespace Metadata {
    internal sealed class ParameterMetadata : IBinaryWritable {
        /// <summary>
        /// Starts empty so WriteTo never hands a null string to BinaryWriter.Write, which would
        /// throw.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Constructors OR individual bits onto this starting value.
        /// </summary>
        private ParameterFlags flags = ParameterFlags.None2;

        private TypeNameNode typeName;

        /// <summary>
        /// Only the IParameterInfo constructor adds to this list, so a ParameterInfo-built instance
        /// always serializes a count of zero.
        /// </summary>
        private AttributeList attributes = new AttributeList();

        public ParameterMetadata() {
        }

        public ParameterMetadata(ParameterInfo parameter) : this() {
            if (parameter != null) {
                name = parameter.Name;
                if (name == null) {
                    name = string.Empty;
                }
                try {
                    // Any failure while building the type name leaves an empty node rather than
                    // aborting the whole parameter.
                    typeName = new TypeNameNode(parameter.ParameterType);
                } catch (Exception) {
                    typeName = new TypeNameNode();
                }
                if (parameter.IsOut) {
                    flags |= ParameterFlags.IsOut;
                }
                if (parameter.IsIn) {
                    flags |= ParameterFlags.IsIn;
                }
                Type parameterType = parameter.ParameterType;
                // The param-array check runs only for array types other than System.Array itself,
                // and it looks at inherited attribute definitions too.
                if (parameterType.IsArray) {
                    if (!ReferenceEquals(parameterType, typeof(Array))) {
                        if (parameter.IsDefined(typeof(ParamArrayAttribute), true)) {
                            flags |= ParameterFlags.IsParamArray;
                        }
                    }
                }
                // By-reference types are detected from the trailing '&' in the type name, e.g.
                // "Int32&".
                if (parameterType.Name.EndsWith("&", StringComparison.Ordinal)) {
                    flags |= ParameterFlags.IsByRef;
                }
            }
        }

        public ParameterMetadata(IParameterInfo parameter) : this() {
            if (parameter != null) {
                name = parameter.Name();
                if (name == null) {
                    name = string.Empty;
                }
                // Failures from GetParameters are swallowed. When values come back, all of them
                // are wrapped in a single SerializableList entry, so the attribute count is 0 or
                // 1.
                object[] values = null;
                try {
                    values = parameter.GetParameters();
                } catch (Exception) {
                }
                if (values != null && values.Length > 0) {
                    attributes.Add(new SerializableList(values));
                }
                try {
                    typeName = new TypeNameNode(parameter.DeclaringType());
                } catch (Exception) {
                    typeName = new TypeNameNode();
                }
                if (parameter.IsVirtual()) {
                    flags |= ParameterFlags.IsOut;
                }
                if (parameter.IsStatic()) {
                    flags |= ParameterFlags.IsIn;
                }
                ITypeInfo parameterType = parameter.DeclaringType();
                if (parameterType.IsArray()) {
                    if (!AttributeUtil.Invoke(
                        parameterType, typeof(Array))) {
                        // Reuses the same values array and scans it only when it is actually a
                        // CustomAttribute[]. The first entry whose ToString is exactly
                        // "System.ParamArrayAttribute" sets the flag and ends the loop.
                        var customAttributes = values as CustomAttribute[];
                        if (customAttributes != null && customAttributes.Length > 0) {
                            for (int count = customAttributes.Length, index = 0; index < count; index++) {
                                CustomAttribute attribute = customAttributes[index];
                                if (
                                    string.Equals(attribute.ToString(), "System.ParamArrayAttribute", StringComparison.Ordinal)) {
                                    flags |= ParameterFlags.IsParamArray;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (parameterType.Caption().EndsWith("&", StringComparison.Ordinal)) {
                    flags |= ParameterFlags.IsByRef;
                }
            }
        }

        public void WriteTo(BinaryWriter writer) {
            if (writer != null) {
                writer.Write(name);
                // The flags value is narrowed to a single byte on the wire.
                writer.Write((byte) (int) flags);
                int count = attributes.Count;
                writer.Write((uint) count);
                for (int index = 0; index < count; index++) {
                    IBinaryWritable item = attributes[index];
                    item.WriteTo(writer);
                }
                // The default constructor leaves typeName null, so an empty node is written
                // instead and a reader always finds a type-name record.
                if (typeName != null) {
                    typeName.WriteTo(writer);
                } else {
                    new TypeNameNode().WriteTo(writer);
                }
            }
        }
    }
}
