/*
 * Base for descriptions of elements owned by a member. It captures the element's name, an info for
 * the owning member and an info for its return type, and serializes those three under fixed keys.
 * It builds a dotted name from the parent's full name. Every read of Parent replaces the stored
 * parent with the result of ChangedCodeElementInfoFactory, so later reads, serialization and
 * naming use that replacement.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
   using System;
   using System.Runtime.Serialization;

   using TalreLio.CodeItRight.Sdk.Core.Reflection;
   using TalreLio.CodeObjectModel.Reflection;

   [Serializable()]
   public abstract class MemberChildCodeElementInfo : CodeElementInfo, ISerializable
   {
      #region Protected Instance Members
      protected internal string                 _name;
      protected internal IMemberInfo            _parent;
      protected internal IReturnTypeInfo _returnTypeInfo;
      #endregion    // Protected Instance Members


      /// <summary>
      /// Leaves all three fields null.
      /// </summary>
      public MemberChildCodeElementInfo() {}


      public MemberChildCodeElementInfo(IMemberChild memberChild)
      {
         _name = memberChild.Name;
         _parent = CodeElementInfoFactory.GetMemberInfo(memberChild.Parent);
         IProjectFileInfo projectFileInfo = CodeElementInfoFactory.GetProjectFileInfo(memberChild.Parent.ProjectFile);
         // The return type is resolved against the parent's project file, the owning member's own
         // Parent and the owning member, in that order.
         _returnTypeInfo = CodeElementInfoFactory.GetReturnTypeInfo(memberChild.ReturnType, projectFileInfo, _parent.Parent, _parent);
      }


      protected MemberChildCodeElementInfo(SerializationInfo info, StreamingContext context)
      {
         _name = (string)info.GetValue("_name", typeof(string));
         _returnTypeInfo = (IReturnTypeInfo)info.GetValue("_returnTypeInfo", typeof(IReturnTypeInfo));
         _parent = (IMemberInfo)info.GetValue("_parent", typeof(IMemberInfo));
      }


      #region ICodeElementInfo Implementation
      public override string Name
      {
         get { return (_name); }
         set { _name = value; }
      }


      public override string FullyQualifiedName
      {
         get
         {
            // Goes through Parent, which may replace _parent before the name is built. For
            // example, parent N.C.M and name x give N.C.M.x. With no parent the bare name is
            // returned, and a null name under a parent gives null.
            if (Parent == null)
            {
               return (_name);
            }
            else if (_name == null)
            {
               return (null);
            }

            return (_parent.FullyQualifiedName + "." + _name);
         }
      }
      #endregion


      #region IMemberChildInfo Implementation
      public IMemberInfo Parent
      {
         get
         {
            // Overwrites the field on each read. If the factory returns something that is not an
            // IMemberInfo, as turns it into null and the parent is lost.
            _parent = ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(_parent) as IMemberInfo;

            return (_parent);
         }
      }
      #endregion


      #region ISerializable Implementation
      public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         info.AddValue("_name", _name, typeof(string));
         info.AddValue("_returnTypeInfo", _returnTypeInfo, typeof(IReturnTypeInfo));
         // Writes Parent rather than the field, so the stored parent is refreshed before it is
         // saved.
         info.AddValue("_parent", Parent, typeof(IMemberInfo));
      }
      #endregion ISerializable Implementation


      #region Protected Members
      protected override int CompareTo(IElementInfo elementInfo)
      {
         MemberChildCodeElementInfo ce = elementInfo as MemberChildCodeElementInfo;

         if (ce != null)
         {
            // Names are compared with ==, which is an ordinal, case-sensitive test.
            if (_name != ce.Name)
            {
               return (-1);
            }

            // The field is used on this side and the refreshed Parent on the other. When this side
            // has no parent, matching names alone give 0.
            if (_parent != null)
            {
               int compareValue = _parent.CompareTo(ce.Parent);

               if (compareValue != 0)
               {
                  return (compareValue);
               }
            }

            return (0);
         }

         return (-1);
      }
      #endregion Protected Members
   }
}
