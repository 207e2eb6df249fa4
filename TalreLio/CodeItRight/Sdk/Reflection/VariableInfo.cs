/*
 * Exposes a parse-model variable as IVariableInfo by adding that interface to LocalVariableInfo,
 * passing the variable and any serialization data unchanged to the base constructors.
 */
using System;
using System.Runtime.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Reflection;


namespace TalreLio.CodeItRight.Sdk.Reflection {
  [Serializable()]
  public class VariableInfo: LocalVariableInfo, IVariableInfo {
    #region Ctors

    public VariableInfo(TalreLio.CodeObjectModel.Reflection.IVariable var) : base(var) {
    }

    protected VariableInfo(SerializationInfo info, StreamingContext context) 
      : base(info, context){ }
    #endregion    
  }
}
