/*
 * Describes an enum member in serializable form. On each read, it resolves the live member through
 * CodeElementFactory and exposes its initializer as expression info.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
   using System;
   using System.Runtime.Serialization;

   using TalreLio.CodeItRight.Sdk.Core.Reflection;
   using TalreLio.CodeObjectModel.Reflection;

   [Serializable()]
   public class EnumMemberInfo : MemberInfo, IEnumMemberInfo
   {
      public EnumMemberInfo(IEnumMember item) : base(item) {}


      protected EnumMemberInfo(SerializationInfo info, StreamingContext context) : base(info, context) {}


      #region IEnumMemberInfo Implementation
      IExpressionInfo IEnumMemberInfo.InitExpression
      {
         get
         {
            // The lookup result is cast with as, so a member that is not an enum member yields
            // null instead of throwing.
            IEnumMember enumMember = CodeElementFactory.GetMember(this) as IEnumMember;

            if ((enumMember != null) && (enumMember.InitExpression != null))
            {
               return (CodeElementInfoFactory.GetExpressionInfo(enumMember.InitExpression));
            }

            return (null);
         }
      }
      #endregion IEnumMemberInfo Implementation
   }
}
