namespace Parsing
{
  using System.IO;

  using TalreLio.CodeObjectModel.Reflection;

  /// <summary>Contains informations about an <see cref="System.Reflection.ParameterInfo" />.</summary>
  internal sealed class ReflectedParameter : ParameterModelBase
  {
    /// <summary>The parameter name.</summary>
    private string name;

    /// <summary>Initializes a new instance of the <see cref="ReflectedParameter" /> class from a <see cref="System.Reflection.ParameterInfo" /> instance.</summary>
    /// <param name="memberNode">The member node instance that define the member.</param>
    /// <param name="param">The <see cref="System.Reflection.ParameterInfo" /> instance.</param>
    public ReflectedParameter(IMember memberNode, System.Reflection.ParameterInfo param)
    {
      // A null param leaves every field unset.
      if (param != null)
      {
        this.name = param.Name;

        if (this.name == null)
        {
          // Unnamed parameters get an empty string, because BinaryWriter.Write in Serialize throws
          // on a null string.
          this.name = string.Empty;
        }

        this.type = new MemberBody(param.ParameterType);
        this.memberNode = memberNode;

        if (param.IsOut)
        {
          this.parameterModifier |= ParameterModifier.Out;
        }

        if (param.IsRetval)
        {
          this.parameterModifier |= ParameterModifier.RetVal;
        }

        System.Type paramType = param.ParameterType;

        // ParamArray is flagged only on array-typed parameters that carry ParamArrayAttribute.
        if (paramType.IsArray)
        {
          if (paramType != typeof(System.Array))
          {
            if (param.IsDefined(typeof(System.ParamArrayAttribute), true))
            {
              this.parameterModifier |= ParameterModifier.Params;
            }
          }
        }

        // By-reference types have names ending in "&", for example "Int32&". An out parameter
        // therefore carries both Out and ByRef.
        if (paramType.Name.EndsWith("&", System.StringComparison.Ordinal))
        {
          this.parameterModifier |= ParameterModifier.Ref;
        }
      }
    }

    /// <summary>Initializes a new instance of the <see cref="ReflectedParameter" /> class from a <see cref="BinaryReader" /> instance.</summary>
    /// <param name="memberNode">The member node instance that define the member.</param>
    /// <param name="reader">A <see cref="BinaryReader" />serialized data.</param>
    public ReflectedParameter(IMember memberNode, BinaryReader reader)
    {
      if (reader != null)
      {
        this.fullyQualifiedName = this.name = reader.ReadString();
        // The modifier is stored as a single byte, so its flag values must fit within 0 to 255.
        this.parameterModifier = (ParameterModifier)reader.ReadByte();

        this.memberNode = memberNode;

        for (uint i = reader.ReadUInt32(), j = 0; j < i; ++j)
        {
          this.Attributes.Add(new AttributeSectionReader(reader));
        }

        this.type = new MemberBody(reader);
        // A body that reads back with a null name stands for no type.
        if (((IClassContent)this.type).Name == null)
        {
          this.type = null;
        }
      }
    }

    /// <summary>Serializes this instance to the specified writer.</summary>
    /// <param name="writer">A <see cref="BinaryWriter" /> serializato de class data.</param>
    public void Serialize(BinaryWriter writer)
    {
      if (writer != null)
      {
        writer.Write(this.name);
        writer.Write((byte)this.parameterModifier);

        // Attribute sections are not written; a zero count keeps the layout the reader expects.
        writer.Write((uint)0);

        if (this.type != null)
        {
          ((MemberBody)this.type).Serialize(writer);
        }
        else
        {
          // A missing type is written as an empty body, so a reader always finds a body at this
          // position.
          new MemberBody().Serialize(writer);
        }
      }
    }
  }
}
