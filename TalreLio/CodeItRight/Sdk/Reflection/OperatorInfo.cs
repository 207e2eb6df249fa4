/*
 * Wraps an operator as a MethodInfo and adds its conversion kind, which is read from the live
 * operator on each call. It adds no fields, so serialization goes entirely through MethodInfo.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
    using System;
    using System.Security.Permissions;

    using CodeObjectModel.Reflection;

    using Core.Reflection;

    [Serializable]
    public class OperatorInfo : MethodInfo, IOperatorInfo
    {
        public OperatorInfo(IOperator op)
            : base(op) { }

        #region IOperatorInfo Members

        OperatorConversion IOperatorInfo.Cast
        {
            get
            {
                IOperator op = CodeElementFactory.GetOperator(this);

                if (op != null)
                {
                    return op.Cast;
                }
                else
                {
                    // When the live operator can't be found, the result is Explicit, so a missing
                    // operator looks the same as an explicit one.
                    return OperatorConversion.Explicit;
                }
            }
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// No GetObjectData override is needed because no state is added.
        /// </summary>
        protected OperatorInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        #endregion
    }
}
