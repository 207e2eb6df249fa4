/*
 * Static helpers that walk ITypeInfo objects: they test serialization attributes, collect
 * interfaces from a type, its direct base and its direct interfaces, build dotted names for nested
 * types, and find the base-class or interface method a member matches. GetFlattenedMembers builds
 * on GetAllMembers, and ResolveOverride searches the base chain before the declaring type's
 * interfaces. The private constructor keeps the class from being instantiated.
 */
using System;
using System.Collections;

namespace Metadata
{
    internal sealed class ReflectionHelper
    {
        private ReflectionHelper()
        {
        }

        /// <summary>
        /// True only when the type carries Serializable and lacks NonSerialized; a type marked with
        /// both returns false.
        /// </summary>
        public static bool IsSerializable(ITypeInfo type)
        {
            if (AttributeUtil.HasAttribute(type, AttributeKinds.Serializable()))
            {
                return !AttributeUtil.HasAttribute(type, AttributeKinds.NonSerialized());
            }
            return false;
        }

        /// <summary>
        /// Gathers the type's own interfaces, then those of its direct base, then those each own
        /// interface extends, skipping duplicates so first-seen order is kept. Only one level of
        /// base and one level of interface inheritance are read. A null type yields an empty array.
        /// </summary>
        public static ITypeInfo[] GetAllMembers(ITypeInfo type)
        {
            ITypeInfo[] result = new ITypeInfo[0];
            if (type != null)
            {
                ArrayList members = new ArrayList(type.GetInterfaces());
                if (type.BaseType() != null)
                {
                    foreach (ITypeInfo member in type.BaseType().GetInterfaces())
                    {
                        if (!members.Contains(member))
                        {
                            members.Add(member);
                        }
                    }
                }
                foreach (ITypeInfo member in type.GetInterfaces())
                {
                    foreach (ITypeInfo inner in member.GetInterfaces())
                    {
                        if (!members.Contains(inner))
                        {
                            members.Add(inner);
                        }
                    }
                }
                result = new ITypeInfo[members.Count];
                members.CopyTo(result, 0);
            }
            return result;
        }

        /// <summary>
        /// Puts the direct base type first, followed by everything GetAllMembers returns.
        /// </summary>
        public static ITypeInfo[] GetFlattenedMembers(ITypeInfo type)
        {
            ArrayList members = new ArrayList();
            if (type.BaseType() != null)
            {
                members.Add(type.BaseType());
            }
            members.AddRange(GetAllMembers(type));
            ITypeInfo[] result = new ITypeInfo[members.Count];
            members.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Recurses through Source and joins each level with Type.Delimiter ('.'). For example, a
        /// type captioned Inner whose source has full name N.Outer gives N.Outer.Inner. Only the
        /// outermost type contributes its FullName.
        /// </summary>
        public static string GetFullName(ITypeInfo type)
        {
            if (type == null)
            {
                return string.Empty;
            }
            if (type.Source() != null)
            {
                return string.Concat(GetFullName(type.Source()), Type.Delimiter, type.Caption());
            }
            return type.FullName();
        }

        /// <summary>
        /// Joins the full name, a comma with no space, and the assembly identifier, for example
        /// N.Outer,Lib; null gives an empty string.
        /// </summary>
        public static string FormatParameters(ITypeInfo type)
        {
            if (type != null)
            {
                return string.Concat(type.FullName(), ",", type.Assembly().Identifier());
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks up a method with the member's caption and parameter types, first in each type of
        /// the declaring type's base chain, then in that declaring type's interfaces. It returns
        /// the first match, or null if nothing matches.
        /// </summary>
        public static IArchiveGroup ResolveOverride(IArchiveGroup member)
        {
            ITypeInfo baseType = member.Source().BaseType();
            IParameterInfo[] parameters = member.GetChildren();
            // Parameter types are kept in declaration order because GetMethod matches by
            // position.
            ITypeInfo[] parameterTypes = new ITypeInfo[parameters.Length];
            int index = 0;
            foreach (IParameterInfo parameter in parameters)
            {
                parameterTypes[index++] = parameter.DeclaringType();
            }
            // The whole base chain up to the root is gathered and sorted before any lookup runs.
            ArrayList baseTypes = new ArrayList();
            while (baseType != null)
            {
                baseTypes.Add(baseType);
                baseType = baseType.BaseType();
            }
            baseTypes.Sort();
            foreach (ITypeInfo type in baseTypes)
            {
                IArchiveGroup found = type.GetMethod(member.Caption(), parameterTypes, null);
                if (found != null)
                {
                    return found;
                }
            }
            foreach (ITypeInfo type in member.Source().GetInterfaces())
            {
                IArchiveGroup found = type.GetMethod(member.Caption(), parameterTypes, null);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
