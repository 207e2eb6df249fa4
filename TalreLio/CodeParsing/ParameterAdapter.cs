#region

using System;
using System.IO;
using System.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using ParameterModifier = TalreLio.CodeObjectModel.Reflection.ParameterModifier;

#endregion

namespace CodeParsing
{
    /// <summary>
    /// This represents the information for a parameter
    /// given from reflection.
    /// </summary>
    internal sealed class ParameterAdapter : ParameterBase
    {
        #region Constants and Fields

        /// <summary>
        /// The name of this instance
        /// </summary>
        private string name;
        
        #endregion
        #region Constructors and Destructors
               
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterAdapter"/> class.
        /// </summary>
        /// <param name="declaringMember">
        /// The member that contains this parameter.
        /// </param>
        /// <param name="parameter">
        /// A <see cref="System.Reflection.ParameterInfo"/> object to 
        /// create this entry from.
        /// </param>
        public ParameterAdapter(IMember declaringMember, ParameterInfo parameter)
        {
            if (parameter != null)
            {
                // Reflection can report a null name, for example for a return parameter. An empty
                // string is used instead, because BinaryWriter.Write throws on a null string.
                this.name = parameter.Name;
                if (this.name == null)
                {
                    this.name = string.Empty;
                }
                
                this.ReturnTypeValue = new TypeReference2(parameter.ParameterType);
                this.OwnerMember = declaringMember;
                
                if (parameter.IsOut)
                {
                    this.ModifierValue |= ParameterModifier.Out;
                }

                // An [In] parameter is recorded as Const.
                if (parameter.IsIn)
                {
                    this.ModifierValue |= ParameterModifier.Const;
                }
                
                Type t = parameter.ParameterType;
                
                // if the type is an array and not the Array type itself, check
                // whether the parameter is a params array
                if (t.IsArray)
                {
                    // This check always passes, because typeof(Array) is not itself an array type.
                    if (t != typeof(Array))
                    {
                        if (parameter.IsDefined(typeof(ParamArrayAttribute), true))
                        {
                            this.ModifierValue |= ParameterModifier.Params;
                        }
                    }
                }
                
                // if the name ends with an '&' find out that the parameter is 
                // by ref.
                string name = t.Name;
                
                // Types passed by reference have names ending in "&", for example "Int32&". Out
                // parameters have this too, so they get both Out and Ref.
                if (name.EndsWith("&", StringComparison.Ordinal))
                {
                    this.ModifierValue |= ParameterModifier.Ref;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterAdapter"/> class.
        /// </summary>
        /// <param name="declaringMember">
        /// The member that contains this parameter.
        /// </param>
        public ParameterAdapter(IMember declaringMember, BinaryReader reader)
        {
            if (reader != null)
            {
                // The order must match Serialize8, which writes the name, the modifier byte, the
                // attribute count and then the type.
                this.FullyQualifiedNameValue = this.name = reader.ReadString();
                // The modifiers are stored in a single byte, so every ParameterModifier flag must
                // fit in 8 bits.
                this.ModifierValue = (ParameterModifier) reader.ReadByte();
                this.OwnerMember = declaringMember;
                uint count = reader.ReadUInt32();
                for (uint i = 0; i < count; i++)
                {
                    this.Attributes.Add(new AttributeCollection2(reader));
                }
                
                this.ReturnTypeValue = new TypeReference2(reader);
                // An empty reference, with a null Name, stands for a missing parameter type, so it
                // is turned back into null.
                if (this.ReturnTypeValue.Name == null)
                {
                    this.ReturnTypeValue = null;
                }
            }
        }
        #endregion

        #region  Methods and Properties

        /// <summary>
        /// Writes the parameter into a stream.
        /// </summary>
        /// <param name="writer">
        /// The writer to write this object with
        /// </param>
        public void Serialize8(BinaryWriter writer)
        {
            if (writer != null)
            {
                // The name is never null after either constructor runs.
                writer.Write(this.name);
                writer.Write((byte) this.ModifierValue);
                // Attribute sections are not written; a zero count keeps the layout the reader expects.
                writer.Write((uint)0);
                if (this.ReturnTypeValue != null) 
                {
                    ((TypeReference2) this.ReturnTypeValue).Serialize10(writer);
                } 
                else 
                {
                    new TypeReference2().Serialize10(writer);
                }
            }
        }
        #endregion
    }
}
