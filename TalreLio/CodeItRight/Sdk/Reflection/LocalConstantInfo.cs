/*
 * Represents a local constant as a LocalVariableInfo with no extra state, so construction,
 * comparison and serialization of the statement all go through that base class.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
    using System;

    using CodeObjectModel.Reflection;

    using Core.Reflection;

    [Serializable]
    public class LocalConstantInfo : LocalVariableInfo, ILocalConstantInfo
    {

        public LocalConstantInfo(ILocalConstant constant)
            : base(constant) { }

        #region ISerializable Members

        protected LocalConstantInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// Writes exactly what LocalVariableInfo writes; no constant-specific value is added.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion
    }
}
