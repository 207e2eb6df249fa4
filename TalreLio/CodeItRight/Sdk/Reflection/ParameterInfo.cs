/*
 * Wraps a parameter with its return type info. One constructor defers entirely to the base, and
 * the other sets name, parent and return type itself against a given parent member. Modifier is
 * looked up from the live parameter on each read, and the four flag properties test bits of that
 * one value. Ordering compares return types before the base ordering.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
    using System;
    using System.Security.Permissions;

    using CodeObjectModel.Reflection;

    using Core.Reflection;

    [Serializable]
    public class ParameterInfo : MemberChildCodeElementInfo, IParameterInfo
    {

        public ParameterInfo(IParameter parameter)
            : base(parameter) { }

        /// <summary>
        /// Does not pass the parameter to the base, so the base's parameterless constructor runs
        /// and these three fields are set here instead; parentMember must not be null.
        /// </summary>
        public ParameterInfo(IParameter parameter, IMemberInfo parentMember)
        {
            _name = parameter.Name;
            _parent = parentMember;

            // The return type is resolved in the parent member's project file and parent.
            _returnTypeInfo = CodeElementInfoFactory.GetReturnTypeInfo(parameter.ReturnType, parentMember.ProjectFile, parentMember.Parent, parentMember);
        }

        IReturnTypeInfo IParameterInfo.ReturnType
        {
            get
            {
                return _returnTypeInfo;
            }
        }

        /// <summary>
        /// The modifier is found from the live parameter; when the lookup fails it is None, so all
        /// four flags below read false.
        /// </summary>
        public ParameterModifier Modifier
        {
            get
            {
                IParameter parameter = CodeElementFactory.GetParameter(this);

                if (parameter != null)
                {
                    return parameter.Modifier;
                }

                return ParameterModifier.None;
            }
        }

        bool IParameterInfo.IsOut
        {
            get
            {
                // Each flag tests its own bit, so several can be true together; for example Out
                // combined with Params gives true for both IsOut and IsParams.
                return ((Modifier & ParameterModifier.Out) == ParameterModifier.Out);
            }
        }

        bool IParameterInfo.IsRef
        {
            get
            {
                return ((Modifier & ParameterModifier.Ref) == ParameterModifier.Ref);
            }
        }

        bool IParameterInfo.IsParams
        {
            get
            {
                return ((Modifier & ParameterModifier.Params) == ParameterModifier.Params);
            }
        }

        bool IParameterInfo.IsOptional
        {
            get
            {
                return ((Modifier & ParameterModifier.Optional) == ParameterModifier.Optional);
            }
        }

        IProjectFileInfo IParameterInfo.ProjectFile
        {
            get
            {
                IParameter parameter = CodeElementFactory.GetParameter(this);

                // A parameter without a parent gives null rather than a project file.
                if (parameter != null && parameter.Parent != null)
                {
                    return CodeElementInfoFactory.GetProjectFileInfo(parameter.Parent.ProjectFile);
                }

                return null;
            }
        }

        IAttributeSectionInfo[] IParameterInfo.GetAttributes()
        {
            return GetAttributes(this);
        }

        /// <summary>
        /// Orders parameters by return type before the base ordering.
        /// </summary>
        protected override int CompareTo(IElementInfo elementInfo)
        {
            IParameterInfo param = elementInfo as IParameterInfo;

            if (param != null && _returnTypeInfo != null)
            {
                int result = _returnTypeInfo.CompareTo(param.ReturnType);

                if (result != 0)
                {
                    return result;
                }
            }

            // An element that is not a parameter, or an instance without a return type, goes
            // straight to the base comparison; in the first case that comparison receives null.
            return base.CompareTo(param);
        }

        #region ISerializable Members

        /// <summary>
        /// Restores only what the base serialized; this class adds no fields of its own to the
        /// stream.
        /// </summary>
        protected ParameterInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
