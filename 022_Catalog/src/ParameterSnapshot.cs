/*
 * Captures one parameter, taken from a System.Reflection ParameterInfo or an IMetaProperty, as a
 * name, an EventFlags set, a TypeName and attribute entries, and writes them with WriteTo.
 * MethodSnapshot builds one of these for each parameter of the member it describes. Both
 * constructors start from the parameterless defaults, so null input yields an empty name,
 * EventFlags.None, no attributes and no type. When reading the type or attributes fails, empty
 * values are used instead of the exception propagating.
 */
using System;
using System.IO;
using System.Reflection;

namespace Catalog
{
    /// <summary>
    /// This class stores metadata about a method parameter.
    /// </summary>
    internal sealed class ParameterSnapshot : IBinaryWritable
    {
        #region Fields

        /// <summary>
        /// Contains the name.
        /// </summary>
        private string name;

        /// <summary>
        /// Contains flags for different settings.
        /// </summary>
        private EventFlags flags;

        /// <summary>
        /// Contains metadata about the type.
        /// </summary>
        private TypeName type;

        /// <summary>
        /// Contains a collection of parameter attributes.
        /// </summary>
        private AttributeList attributes;


        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ParameterSnapshot" /> class.
        /// </summary>
        public ParameterSnapshot()
        {
            this.name = string.Empty;
            this.flags = EventFlags.None;
            this.attributes = new AttributeList();
        }
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ParameterSnapshot" /> class.
        /// </summary>
        /// <param name="paramInfo">The reflected parameter.</param>
        public ParameterSnapshot(ParameterInfo paramInfo) : this()
        {
            if (paramInfo != null)
            {
                // Reflection can report a null parameter name. Replacing it with an empty string
                // matters because BinaryWriter.Write throws on a null string.
                this.name = paramInfo.Name;
                if (this.name == null)
                {
                    this.name = string.Empty;
                }

                try
                {
                    this.type = new TypeName(paramInfo.ParameterType);
                }
                catch (Exception)
                {
                    this.type = new TypeName();
                }

                // IsIn maps to RtSpecialName and IsOut to Managed. Both can be set on the same
                // parameter.
                if (paramInfo.IsIn)
                {
                    this.flags |= EventFlags.RtSpecialName;
                }
                if (paramInfo.IsOut)
                {
                    this.flags |= EventFlags.Managed;
                }

                Type paramType = paramInfo.ParameterType;
                if (paramType.IsArray)
                {
                    // Extended is set only for an array type other than System.Array itself whose
                    // parameter carries ParamArrayAttribute, including inherited definitions.
                    if (paramType != typeof(Array))
                    {
                        if (paramInfo.IsDefined(typeof(ParamArrayAttribute), true))
                        {
                            this.flags |= EventFlags.Extended;
                        }
                    }
                }
                // By-ref types have names ending in '&', such as "Int32&" for a ref or out int, so
                // Reserved marks by-ref parameters.
                if ((paramType.Name).EndsWith("&", StringComparison.Ordinal))
                {
                    this.flags |= EventFlags.Reserved;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ParameterSnapshot" /> class.
        /// </summary>
        /// <param name="paramInfo">The reflected parameter.</param>
        public ParameterSnapshot(IMetaProperty paramInfo) : this()
        {
            if (paramInfo != null)
            {
                // A null descriptor becomes an empty string for the same reason as in the
                // reflection constructor.
                this.name = paramInfo.Descriptor();
                if (this.name == null)
                {
                    this.name = string.Empty;
                }

                // If Parameters throws, attributes stays null. Otherwise the whole array is stored
                // as one EntryCollection entry.
                object[] attributes = null;
                try
                {
                    object[] infos = paramInfo.Parameters();
                    attributes = infos;
                }
                catch (Exception)
                {
                }

                if (attributes != null && attributes.Length != 0)
                {
                    this.attributes.Add(
                        new EntryCollection(attributes));
                }

                // If PropertyType throws here, the type is stored as an empty TypeName and the
                // type checks further down are skipped.
                IMetaType codeTypeInfo = null;
                try
                {
                    codeTypeInfo = paramInfo.PropertyType();
                    this.type = new TypeName(codeTypeInfo);
                }
                catch (Exception)
                {
                    this.type = new TypeName();
                }

                // CanWrite maps to RtSpecialName and IsSpecialProperty to Managed, the same bits
                // the reflection constructor uses for in and out.
                if (paramInfo.CanWrite())
                {
                    this.flags |= EventFlags.RtSpecialName;
                }
                if (paramInfo.IsSpecialProperty())
                {
                    this.flags |= EventFlags.Managed;
                }

                // Extended is set only when the type reports IsSerializable, is not System.Array,
                // and the array returned by Parameters is a CustomAttribute[] at runtime
                // containing an entry whose text is exactly "System.ParamArrayAttribute", compared
                // case-sensitively.
                if (codeTypeInfo != null && codeTypeInfo.IsSerializable())
                {
                    if (!codeTypeInfo.Equals(typeof(Array)))
                    {
                        CustomAttribute[] attrs = attributes as CustomAttribute[];
                        if (attrs != null && attrs.Length != 0)
                        {
                            for (int i = attrs.Length, j = 0; j < i; j++)
                            {
                                if (string.Equals(attrs[j].ToString(),
                                    "System.ParamArrayAttribute",
                                    StringComparison.Ordinal))
                                {
                                    this.flags |= EventFlags.Extended;
                                    break;
                                }
                            }
                        }
                    }
                }
                // A label ending in '&' sets Reserved, mirroring the by-ref check in the
                // reflection constructor.
                if (codeTypeInfo != null && (codeTypeInfo.Label()).EndsWith("&", StringComparison.Ordinal))
                {
                    this.flags |= EventFlags.Reserved;
                }
            }
        }

        #endregion


        /// <summary>
        /// Saves the metadata.
        /// </summary>
        /// <param name="binaryWriter">The required writer.</param>
        public void WriteTo(BinaryWriter binaryWriter)
        {
            // A null writer writes nothing.
            if (binaryWriter != null)
            {
                binaryWriter.Write(this.name);
                // The flags are written as a single byte, so only the low eight bits of EventFlags
                // reach the output.
                binaryWriter.Write((byte)this.flags);

                int l = this.attributes.Count;
                binaryWriter.Write((uint)l);
                for (int i = 0; i < l; i++)
                {
                    this.attributes[i].WriteTo(binaryWriter);
                }

                // type is null only when no input was supplied. The early return skips the empty
                // TypeName fallback written below for that case.
                if (this.type != null)
                {
                    this.type.WriteTo(binaryWriter);
                    return;
                }

                new TypeName().WriteTo(binaryWriter);
            }
        }
    }
}
