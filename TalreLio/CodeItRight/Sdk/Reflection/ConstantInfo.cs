/*
 * Describes a constant member in serializable form. On each read of the initializer, it looks the
 * live constant up again through CodeElementFactory and wraps its initializer as expression info.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
   using System;
   using System.Runtime.Serialization;

   using TalreLio.CodeItRight.Sdk.Core.Reflection;
   using TalreLio.CodeObjectModel.Reflection;

   [Serializable()]
   public class ConstantInfo : MemberInfo, IConstantInfo
   {
      public ConstantInfo(IConstant constant) : base(constant) {}


      protected ConstantInfo(SerializationInfo info, StreamingContext context) : base(info, context) {}


      #region IConstantInfo Implementation

      IExpressionInfo IConstantInfo.InitExpression
      {
         get
         {
            IConstant constant = CodeElementFactory.GetConstant(this);

            // Null when the constant can't be resolved or has no initializer.
            if ((constant != null) && (constant.InitExpression != null))
            {
               return (CodeElementInfoFactory.GetExpressionInfo(constant.InitExpression));
            }

            return (null);
         }
      }

      #endregion IConstantInfo Implementation
   }
}
