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
        /// True only when Serializable is present and NonSerialized is absent; with no Serializable
        /// the second check is not made.
        /// </summary>
        public static bool IsSerializable(ITypeInfo type)
        {
            if (type.HasAttribute(AttributeKinds.Serializable()))
            {
                return !AttributeUtil.HasAttribute(type, AttributeKinds.NonSerialized());
            }
            return false;
        }

        /// <summary>
        /// A null type yields an empty array, never null.
        /// </summary>
        public static ITypeInfo[] GetAllMembers(ITypeInfo type)
        {
            ITypeInfo[] result = new ITypeInfo[0];
            if (type != null)
            {
                ArrayList members = new ArrayList(type.GetAllMembers());
                if (type.Base() != null)
                {
                    foreach (ITypeInfo member in type.Base().GetAllMembers())
                    {
                        if (members.Contains(member))
                        {
                            members.Add(member);
                        }
                    }
                }
                foreach (ITypeInfo member in type.GetAllMembers())
                {
                    foreach (ITypeInfo inner in member.GetAllMembers())
                    {
                        if (members.Contains(inner))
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
        /// The base type, when there is one, is placed first, ahead of the members returned by
        /// GetAllMembers.
        /// </summary>
        public static ITypeInfo[] GetFlattenedMembers(ITypeInfo type)
        {
            ArrayList members = new ArrayList();
            if (type.Base() != null)
            {
                members.Add(type.Base());
            }
            members.AddRange(GetAllMembers(type));
            ITypeInfo[] result = new ITypeInfo[members.Count];
            members.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Nested names are built recursively from the outermost source, joined with Type.Delimiter
        /// ('.'), so source "A.B" plus caption "C" gives "A.B.C". A null type gives an empty
        /// string.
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
            return type.Name();
        }

        /// <summary>
        /// Produces "name,ownerName"; a null type gives an empty string.
        /// </summary>
        public static string FormatParameters(ITypeInfo type)
        {
            if (type != null)
            {
                return string.Concat(type.Name(), ",", type.Owner().Name());
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first method with the same caption and parameter types, searching the base
        /// chain first and then the members of the declaring source; null when none match.
        /// </summary>
        public static IArchiveGroup ResolveOverride(IArchiveGroup member)
        {
            ITypeInfo baseType = member.Source().Base();
            IParameterInfo[] parameters = member.Parameters();
            // Parameter types are kept in declaration order because FindMethod matches by
            // position.
            ITypeInfo[] parameterTypes = new ITypeInfo[parameters.Length];
            int index = 0;
            foreach (IParameterInfo parameter in parameters)
            {
                parameterTypes[index++] = parameter.ParameterType();
            }
            ArrayList baseTypes = new ArrayList();
            while (baseType != null)
            {
                baseTypes.Add(baseType);
                baseType = baseType.Base();
            }
            baseTypes.Sort();
            foreach (ITypeInfo type in baseTypes)
            {
                IArchiveGroup found = type.FindMethod(member.Caption(), parameterTypes, (BitSet[])null);
                if (found != null)
                {
                    return found;
                }
            }
            foreach (ITypeInfo type in member.Source().GetAllMembers())
            {
                IArchiveGroup found = type.FindMethod(member.Caption(), parameterTypes, (BitSet[])null);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
