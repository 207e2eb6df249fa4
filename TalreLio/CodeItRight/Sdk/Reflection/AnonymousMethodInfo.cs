/*
 * Wraps an anonymous method as a serializable method info that records the member enclosing it and
 * its position among that member's anonymous methods, and names it from both. Parent, index and
 * name are set only when the wrapped method is an IAnonymousMethod with a non-null parent member
 * and a non-null anonymous method collection. Otherwise the values set by the MethodInfo
 * constructor stand and the index stays 0. Serialization carries the index but not the parent, so
 * ParentMember is null on a deserialized instance.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
    using System;
    using System.Security.Permissions;

    using CodeObjectModel.Reflection;

    using Core.Reflection;

    [Serializable]
    public class AnonymousMethodInfo : MethodInfo, IAnonymousMethodInfo
    {
        private IMemberInfo _parentMember;
        private int _anonymousMethodIndex;

        public AnonymousMethodInfo(IMethod method)
            : base(method)
        {
            IAnonymousMethod anonymousMethod = method as IAnonymousMethod;

            if (anonymousMethod != null)
            {
                IMember parentMember = anonymousMethod.ParentMember;

                if (parentMember != null)
                {
                    _parentMember = CodeElementInfoFactory.GetMemberInfo(parentMember);

                    MethodCollection anonymousMethods = parentMember.AnonymousMethods;

                    if (anonymousMethods != null)
                    {
                        // The index is the method's position in its parent's AnonymousMethods
                        // collection, and the name built below depends on it.
                        _anonymousMethodIndex = parentMember.AnonymousMethods.IndexOf(method);
                        // Example: index 2 in a parent whose FullyQualifiedName is "N.C.M" gives
                        // "#AnonymousMethod_2_N.C.M", replacing the name the base constructor set.
                        _name = "#AnonymousMethod_" + _anonymousMethodIndex + "_" + _parentMember.FullyQualifiedName;
                    }
                }
            }
        }

        #region IAnonymousMethodInfo Members

        IMemberInfo IAnonymousMethodInfo.ParentMember
        {
            get { return _parentMember; }
        }

        int IAnonymousMethodInfo.Index
        {
            get { return _anonymousMethodIndex; }
        }

        #endregion

        #region ISerializable Members

        protected AnonymousMethodInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Only the index is restored; _parentMember is not in the stream and stays null.
            _anonymousMethodIndex = (int)info.GetValue("_anonymousMethodIndex", typeof(int));

        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("_anonymousMethodIndex", _anonymousMethodIndex, typeof(int));
        }

        #endregion
    }
}
