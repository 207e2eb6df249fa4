/*
 * Wraps a local variable, caching info for its declaring statement at construction and looking up
 * the live variable through CodeElementFactory whenever its return type or project file is asked
 * for. Both lookups give null when the live variable can't be found. Ordering compares return
 * type, then statement, then the base ordering, and serialization adds only the statement to the
 * base data.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
    using System;
    using System.Security.Permissions;
    
    using CodeObjectModel.Reflection;

    using Core.Reflection;

    [Serializable]
    public class LocalVariableInfo : MemberChildCodeElementInfo, ILocalVariableInfo
    {

        private IStatementInfo _statement;

        public LocalVariableInfo(ILocalVariable var)
            : base(var)
        {
            // The statement info is fixed here, so later edits to the source don't change it.
            _statement = CodeElementInfoFactory.GetStatementInfo(var.Statement);
        }

        #region ILocalVariableInfo Members

        IStatementInfo ILocalVariableInfo.Statement
        {
            get { return _statement; }
        }

        IReturnTypeInfo ILocalVariableInfo.ReturnType
        {
            get
            {
                // The live variable is found again on every read, so the result follows the
                // current source, not the state at construction.
                ILocalVariable var = CodeElementFactory.GetLocalVariable(this);

                if (var != null)
                {
                    // The return type is resolved in the context of the inherited _parent's
                    // project file and parent.
                    return CodeElementInfoFactory.GetReturnTypeInfo(var.ReturnType, _parent.ProjectFile, _parent.Parent, _parent);
                }

                return null;

            }
        }

        IProjectFileInfo ILocalVariableInfo.ProjectFile
        {
            get
            {
                ILocalVariable var = CodeElementFactory.GetLocalVariable(this);

                // A variable without a parent gives null rather than a project file.
                if (var != null && var.Parent != null)
                {
                    return CodeElementInfoFactory.GetProjectFileInfo(var.Parent.ProjectFile);
                }

                return null;
            }
        }

        #endregion

        /// <summary>
        /// Orders local variables by return type, then by statement, then by the base ordering;
        /// each of the first two steps is skipped when this instance's field is null.
        /// </summary>
        protected override int CompareTo(IElementInfo elementInfo)
        {
            ILocalVariableInfo localVar = elementInfo as ILocalVariableInfo;

            if (localVar != null)
            {
                int result = 0;

                if (_returnTypeInfo != null)
                {
                    // The other side's ReturnType comes from its interface property, which for a
                    // LocalVariableInfo is looked up live, while this side uses the inherited
                    // cached field.
                    result = _returnTypeInfo.CompareTo(localVar.ReturnType);

                    if (result != 0)
                    {
                        return result;
                    }
                }

                if (_statement != null)
                {
                    result = _statement.CompareTo(localVar.Statement);

                    if (result != 0)
                    {
                        return result;
                    }
                }


                return base.CompareTo(localVar);
            }

            // Any element that is not an ILocalVariableInfo, including null, sorts after this one.
            return -1;
        }

        #region ISerializable Members

        protected LocalVariableInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // The statement is restored from the stream, not looked up again.
            _statement = (IStatementInfo)info.GetValue("_statement", typeof(IStatementInfo));
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("_statement", _statement, typeof(IStatementInfo));
        }

        #endregion
    }
}
