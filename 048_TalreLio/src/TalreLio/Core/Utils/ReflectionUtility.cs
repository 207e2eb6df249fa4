/*
 * Wraps reflection calls that load assemblies, create types, and read, write or invoke members by
 * name, plus a sanitiser that makes reflection names usable as file names. Member helpers return
 * null without invoking anything when the target instance or type is null. Exceptions from binding
 * or from the invoked member reach the caller, except in GetAssembly, which logs them and returns
 * null. The static constructor fills the character set for GetReflectionFileName before any member
 * of the class runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using TalreLio.Core.ExceptionHandling;

namespace TalreLio.Core.Utils
{
    public static class ReflectionUtility
    {
        #region Constructors

        /// <summary>
        /// Merges nine fixed punctuation characters with Path.GetInvalidFileNameChars into the
        /// split set; duplicates are harmless because Split only tests membership.
        /// </summary>
        static ReflectionUtility()
        {
            List<char> last = new List<char>();
            last.Add('#');
            last.Add('{');
            last.Add('}');
            last.Add('(');
            last.Add(')');
            last.Add('`');
            last.Add('@');
            last.Add('[');
            last.Add(']');

            last.AddRange(Path.GetInvalidFileNameChars());

            invalidReflCharSet = new char[last.Count];
            last.CopyTo(invalidReflCharSet);
        }

        #endregion

        #region Assembly Loading

        /// <summary>
        /// Returns null and logs on any load failure. The combined path is loaded as a file when it
        /// exists; otherwise assemblyName is loaded as an assembly display name.
        /// </summary>
        public static Assembly GetAssembly(string baseDirectory, string assemblyName)
        {
            try
            {
                // Path.Combine returns assemblyName alone when it is rooted, so an absolute path
                // is checked as given.
                string path = Path.Combine(baseDirectory, assemblyName);
                if (File.Exists(path))
                    return Assembly.LoadFrom(path);

                // When no such file exists, assemblyName is parsed as a display name, either a
                // simple name or one with version and culture, and loaded through the default load
                // context.
                AssemblyName name =
                    new AssemblyName(assemblyName);


                return Assembly.Load(name);
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler(e);
            }

            return null;
        }

        #endregion

        #region Classes

        public static Type GetType(Assembly assembly, string typeName)
        {
            // The two false arguments make a missing type return null instead of throwing, and
            // make the name match case-sensitive.
            return assembly.GetType(typeName, false, false);
        }

        public static object GetTypeInstance(Assembly assembly, string typeName)
        {
            // A null argument array makes Activator use the parameterless constructor.
            return GetTypeInstance(assembly, typeName, null);
        }

        public static object GetTypeInstance(Assembly assembly, string typeName, params object[] parameters)
        {
            // If GetType returns null, Activator.CreateInstance throws ArgumentNullException, so
            // an unknown type name surfaces as an exception.
            return Activator.CreateInstance(GetType(assembly, typeName), parameters);
        }

        #endregion

        #region Members

        public static object RunMethod(string memberName, object instance)
        {
            return RunMethod(memberName, instance, null);
        }
        /// <summary>
        /// Binds against the runtime type of instance, so methods declared on derived types are
        /// found; the default binder matches parameters to an overload.
        /// </summary>
        public static object RunMethod(string memberName, object instance, params object[] parameters)
        {
            if (instance != null)
            {
                Type type = instance.GetType();
                if (type != null)
                {
                    return type.InvokeMember(memberName,
                        BindingFlags.InvokeMethod,
                        null, instance, parameters);
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the method definition, closes it with typeParameters and invokes it. A non-null
        /// parameterTypes selects an overload by parameter types. When parameterTypes is null the
        /// lookup is by name only, and GetMethod throws AmbiguousMatchException if several
        /// overloads share that name. Returns null when instance is null or no method matches.
        /// </summary>
        public static object RunGenericMethod(string memberName, object instance,
            Type[] typeParameters, Type[] parameterTypes, params object[] parameters)
        {
            if (instance != null)
            {
                MethodInfo method;
                if (parameterTypes != null)
                    method = instance.GetType().GetMethod(memberName, parameterTypes);
                else
                    method = instance.GetType().GetMethod(memberName);

                if (method != null)
                {
                    // typeParameters needs one Type per generic parameter, each meeting its
                    // constraints, or MakeGenericMethod throws.
                    MethodInfo gMethod = method.MakeGenericMethod(typeParameters);
                    if (gMethod != null)
                    {
                        return gMethod.Invoke(instance,
                            BindingFlags.InvokeMethod | BindingFlags.Instance,
                            null, parameters, null);
                    }
                }
            }
            return null;
        }

        public static object RunStaticMethod(string methodName, Type type)
        {
            return RunStaticMethod(methodName, type, null);
        }
        /// <summary>
        /// Only public static methods are searched; a null type gives null.
        /// </summary>
        public static object RunStaticMethod(string methodName, Type type, params object[] parameters)
        {
            if (type != null)
            {
                return type.InvokeMember(methodName,
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                    null, null, parameters);
            }
            return null;
        }

        /// <summary>
        /// Reads a public static property without index arguments; a null type gives null.
        /// </summary>
        public static object RunStaticProperty(string propertyName, Type type)
        {
            if (type != null)
            {
                return type.InvokeMember(propertyName,
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty,
                    null, null, null);
            }
            return null;
        }

        public static object GetNonPublicProperty(string propertyName, object instance)
        {
            return GetNonPublicProperty(propertyName, instance, null);
        }
        /// <summary>
        /// Instance with NonPublic reaches private, protected and internal instance properties, and
        /// parameters supply index arguments for indexed properties. Private properties declared on
        /// base classes are not found.
        /// </summary>
        public static object GetNonPublicProperty(string propertyName, object instance, params object[] parameters)
        {
            if (instance != null)
            {
                Type type = instance.GetType();
                if (type != null)
                {
                    return type.InvokeMember(propertyName,
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
                        null, instance, parameters);
                }
            }
            return null;
        }
        /// <summary>
        /// Reads a non-public instance field of the runtime type; private fields declared on base
        /// classes are not visible.
        /// </summary>
        public static object GetNonPublicField(string fieldName, object instance)
        {
            if (instance != null)
            {
                Type type = instance.GetType();
                if (type != null)
                {
                    return type.InvokeMember(fieldName,
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
                        null, instance, null);
                }
            }
            return null;
        }

        public static object GetProperty(string propertyName, object instance)
        {
            return GetProperty(propertyName, instance, null);
        }
        public static object GetProperty(string propertyName, object instance, params object[] parameters)
        {
            if (instance != null)
            {
                Type type = instance.GetType();
                if (type != null)
                {
                    return type.InvokeMember(propertyName,
                        BindingFlags.GetProperty,
                        null, instance, parameters);
                }
            }
            return null;
        }
        /// <summary>
        /// For SetProperty, InvokeMember takes the new value as the last element of parameters and
        /// any earlier elements as index arguments, so a plain property needs exactly one value.
        /// The returned object is discarded.
        /// </summary>
        public static void SetProperty(string propertyName, object instance, params object[] parameters)
        {
            if (instance != null)
            {
                Type type = instance.GetType();
                if (type != null)
                {
                    object tmp = type.InvokeMember(propertyName,
                        BindingFlags.SetProperty,
                        null, instance, parameters);
                }
            }
        }
        #endregion

        #region Reflection Name

        // cannot use [char[] 
        // invalidReflCharSet = Path.GetInvalidFileNameChars();] 
        // because it is not sufficient for reflection!
        private static readonly char[] invalidReflCharSet;

        /// <summary>
        /// Replaces each character from the set with a hyphen by splitting on the set and joining
        /// with "-". For "List`1[T]" the parts are "List", "1", "T" and an empty trailing part,
        /// giving "List-1-T-". Adjacent invalid characters give consecutive hyphens, and null or
        /// empty input is returned unchanged.
        /// </summary>
        public static string GetReflectionFileName(string reflectionName)
        {
            if (!String.IsNullOrEmpty(reflectionName))
            {
                // Checking first avoids allocating the split array for names that need no change.
                if (reflectionName.IndexOfAny(invalidReflCharSet) > -1)
                {
                    string str = "-";
                    reflectionName = String.Join(str, reflectionName.Split(invalidReflCharSet));
                }
            }
            return reflectionName;
        }

        #endregion
    }
}
