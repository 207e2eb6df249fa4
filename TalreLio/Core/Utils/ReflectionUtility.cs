namespace TalreLio.Core.Utils
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using TalreLio.Core.ExceptionHandling;

    /// <summary>
    /// Utility class for dealing using reflection to create and run
    /// strongly-named types, members, etc. in a non-compile-time context.
    /// </summary>
    public static class ReflectionUtility
    {
        /// <summary>
        /// Characters that GetReflectionFileName turns into hyphens. This is filled once by the
        /// static constructor and read-only afterwards.
        /// </summary>
        private static readonly char[] IllegalCharacters;

        /// <summary>
        /// Static constructor to create a list of illegal characters that could
        /// break individual reflection-based operations for special situations.
        /// </summary>
        static ReflectionUtility()
        {
            // These are the punctuation marks that occur in reflection and documentation names,
            // such as generic arity, arrays and pointers. They are added to the characters the
            // platform forbids in file names.
            var chars = new List<char>();
            chars.Add('#');
            chars.Add('{');
            chars.Add('}');
            chars.Add('(');
            chars.Add(')');
            chars.Add('`');
            chars.Add('@');
            chars.Add('[');
            chars.Add(']');
            chars.AddRange(Path.GetInvalidFileNameChars());

            // The list holds duplicates if a platform-invalid character is already in the set
            // above. Split and IndexOfAny work the same either way.
            IllegalCharacters = new char[chars.Count];
            chars.CopyTo(IllegalCharacters);
        }

        /// <summary>
        /// Creates a delegator to handle a change event of a type using
        /// reflection, e.g. an extended event handler during runtime.
        /// </summary>
        /// <typeparam name="T">The event data parameter.</typeparam>
        /// <param name="evt">The event info object to dynamically handle.</param>
        /// <param name="d">A anonymous method callback.</param>
        /// <param name="paramName">The event data callback parameter name used to
        /// build the expression tree.</param>
        /// <returns>A delegate that represents the typed event.</returns>
        public static Delegate Create<T>(EventInfo evt, Action<T> d, string paramName)
        {
            var tDelegate = evt.EventHandlerType;
            // Every handler parameter gets the same name, paramName. Expression trees allow this
            // because parameters are matched by reference, not by name.
            var parameters = tDelegate.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, paramName))
                .ToArray();
            // The callback is captured as a constant, so the compiled lambda keeps d alive for as
            // long as the returned delegate lives.
            var c = Expression.Constant(d);
            var mi = d.GetType().GetMethod("Invoke");
            // The lambda forwards the event's last parameter, the event data, to Action<T>.Invoke.
            // It only compiles if that parameter can be assigned to T, for example
            // Action<EventArgs> for an EventHandler<TEventArgs> handler.
            var le = Expression.Lambda(Expression.Call(c, mi, parameters[parameters.Length - 1]), parameters);

            // Binds to the compiled delegate's own Invoke method so the result has the event's
            // exact handler type. Passing false as the last argument makes a binding failure throw
            // instead of returning null.
            return Delegate.CreateDelegate(
                tDelegate, le.Compile(), "Invoke", false
            );
        }

        /// <summary>
        /// Gets an assembly, given a directory and a filename.
        /// </summary>
        /// <param name="baseDirectory">
        /// The directory containing the assembly.
        /// </param>
        /// <param name="assemblyName">
        /// The filename of the assembly.
        /// </param>
        /// <returns>The assembly, if found; otherwise, null.</returns>
        public static Assembly GetAssembly(string baseDirectory, string assemblyName)
        {
            try
            {
                // LoadFrom uses the load-from context, so dependencies are probed next to this
                // file. Any failure, such as a missing file or a bad image, is logged and turned
                // into a null result.
                return Assembly.LoadFrom(Path.GetFullPath(Path.Combine(baseDirectory, assemblyName)));
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }

            return null;
        }

        /// <summary>
        /// Gets a type in a given assembly.
        /// </summary>
        /// <param name="assembly">
        /// The assembly reference object.
        /// </param>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>The type, if found; otherwise, null.</returns>
        public static Type GetType(Assembly assembly, string typeName)
        {
            // Lookup is case-sensitive and returns null instead of throwing when the type is
            // missing.
            return assembly.GetType(typeName, false, false);
        }

        /// <summary>
        /// Gets an instance of an object of a given type in an assembly.
        /// </summary>
        /// <param name="assembly">
        /// The assembly reference object.
        /// </param>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>An instance of the type, if found; otherwise, null.</returns>
        public static object GetTypeInstance(Assembly assembly, string typeName)
        {
            return GetTypeInstance(assembly, typeName, null);
        }

        /// <summary>
        /// Gets an instance of an object of a given type in an assembly.
        /// </summary>
        /// <param name="assembly">
        /// The assembly reference object.
        /// </param>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="parameters">Arguments to a constructor.</param>
        /// <returns>An instance of the type, if found; otherwise, null.</returns>
        public static object GetTypeInstance(
            Assembly assembly, string typeName, params object[] parameters)
        {
            // A missing type reaches CreateInstance as null, which throws, so this never returns
            // null as the summary claims. The arguments pick the constructor overload.
            return Activator.CreateInstance(GetType(assembly, typeName), parameters);
        }

        /// <summary>
        /// Runs a method on a given instance of an object.
        /// </summary>
        /// <param name="memberName">Name of the method.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <returns>The return value of the method.</returns>
        public static object RunMethod(string memberName, object instance)
        {
            // Passing null means no arguments, so only a parameterless method binds.
            return RunMethod(memberName, instance, null);
        }

        /// <summary>
        /// Runs a method on a given instance of an object.
        /// </summary>
        /// <param name="memberName">Name of the method.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <param name="parameters">Arguments to pass to the method.</param>
        /// <returns>The return value of the method.</returns>
        public static object RunMethod(string memberName, object instance, params object[] parameters)
        {
            if (instance != null)
            {
                var type = instance.GetType();
                if (type != null)
                {
                    // Only InvokeMethod is given, so the default public, instance and static
                    // lookup applies. A missing or ambiguous method throws instead of returning
                    // null.
                    return type.InvokeMember(
                        memberName,
                        BindingFlags.InvokeMethod,
                        null,
                        instance,
                        parameters);
                }
            }

            return null;
        }

        /// <summary>
        /// Runs a method on a given instance of an object.
        /// </summary>
        /// <param name="memberName">Name of the method.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <param name="typeParameters">Type arguments to a generic method.
        /// Used to constrain the method to a unambiguous typed method in the
        /// case of overloading.</param>
        /// <param name="parameterTypes">Parameter types to a constructor/method.
        /// Used to constrain the method to a unambiguous typed constructor in
        /// the case of overloading.</param>
        /// <param name="parameters">Arguments to a constructor/method.</param>
        /// <returns>The return value of the method.</returns>
        public static object RunGenericMethod(
            string memberName,
            object instance,
            Type[] typeParameters,
            Type[] parameterTypes,
            params object[] parameters)
        {
            if (instance != null)
            {
                MethodInfo info = null;

                // Without parameterTypes, GetMethod(name) throws AmbiguousMatchException when more
                // than one overload exists, which is why the types can be supplied.
                if (parameterTypes != null)
                {
                    info = instance.GetType().GetMethod(memberName, parameterTypes);
                }
                else
                {
                    info = instance.GetType().GetMethod(memberName);
                }

                if (info != null)
                {
                    // MakeGenericMethod throws if info is not a generic method definition or if
                    // the count of typeParameters is wrong, so the null check below never
                    // triggers.
                    var generic = info.MakeGenericMethod(typeParameters);
                    if (generic != null)
                    {
                        return generic.Invoke(
                            instance,
                            BindingFlags.Instance | BindingFlags.InvokeMethod,
                            null,
                            parameters,
                            null);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Runs a static method on a given type.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="type">
        /// A type representing the static object containing the method
        /// </param>
        /// <returns>The return value of the method.</returns>
        public static object RunStaticMethod(string methodName, Type type)
        {
            return RunStaticMethod(methodName, type, null);
        }

        /// <summary>
        /// Runs a static method on a given type.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="type">
        /// A type representing the static object containing the method
        /// </param>
        /// <param name="parameters">Arguments to pass to the method.</param>
        /// <returns>The return value of the method.</returns>
        public static object RunStaticMethod(string methodName, Type type, params object[] parameters)
        {
            if (type != null)
            {
                // Only public static methods bind, and a null parameters array means no arguments.
                return type.InvokeMember(
                    methodName,
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                    null,
                    null,
                    parameters);
            }

            return null;
        }

        /// <summary>
        /// Runs a static property on a given type.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="type">
        /// A type representing the static object containing the property
        /// </param>
        /// <returns>The return value of the method.</returns>
        public static object RunStaticProperty(string propertyName, Type type)
        {
            if (type != null)
            {
                // Only a public static property is read, with no index arguments.
                return type.InvokeMember(
                    propertyName,
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty,
                    null,
                    null,
                    null);
            }

            return null;
        }

        /// <summary>
        /// Gets a non-public property of a given instance of an object.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <returns>The property value.</returns>
        public static object GetNonPublicProperty(string propertyName, object instance)
        {
            return GetNonPublicProperty(propertyName, instance, null);
        }

        /// <summary>
        /// Gets a non-public property of a given instance of an object.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <param name="parameters">Arguments to pass to the property.</param>
        /// <returns>The property value.</returns>
        public static object GetNonPublicProperty(
            string propertyName, object instance, params object[] parameters)
        {
            if (instance != null)
            {
                var type = instance.GetType();
                if (type != null)
                {
                    // Only non-public instance properties declared or inherited as visible on the
                    // runtime type are found. Private members of base classes are not found.
                    return type.InvokeMember(
                        propertyName,
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
                        null,
                        instance,
                        parameters);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a non-public field of a given instance of an object.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <returns>The property value.</returns>
        public static object GetNonPublicField(string fieldName, object instance)
        {
            if (instance != null)
            {
                var type = instance.GetType();
                if (type != null)
                {
                    // Non-public instance field read. The result is the field's value, boxed if it
                    // is a value type.
                    return type.InvokeMember(
                        fieldName,
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
                        null,
                        instance,
                        null);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a property of a given instance of an object.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <returns>The property value.</returns>
        public static object GetProperty(string propertyName, object instance)
        {
            return GetProperty(propertyName, instance, null);
        }

        /// <summary>
        /// Gets a property of a given instance of an object.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <param name="parameters">Arguments to pass to the property.</param>
        /// <returns>The property value.</returns>
        public static object GetProperty(string propertyName, object instance, params object[] parameters)
        {
            if (instance != null)
            {
                var type = instance.GetType();
                if (type != null)
                {
                    // No Public or Instance flag is given, so the binder's default lookup is used.
                    // Parameters index an indexer when one is given.
                    return type.InvokeMember(
                        propertyName,
                        BindingFlags.GetProperty,
                        null,
                        instance,
                        parameters);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a public instance property of a given instance of an object.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <returns>The property value.</returns>
        public static object GetPublicInstanceProperty(string propertyName, object instance)
        {
            return GetPublicInstanceProperty(propertyName, instance, null);
        }

        /// <summary>
        /// Gets a public instance property of a given instance of an object.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <param name="parameters">Arguments to pass to the property.</param>
        /// <returns>The property value.</returns>
        public static object GetPublicInstanceProperty(string propertyName, object instance, params object[] parameters)
        {
            if (instance != null)
            {
                var type = instance.GetType();
                if (type != null)
                {
                    return type.InvokeMember(
                        propertyName,
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                        null,
                        instance,
                        parameters);
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the property for the given instance of an object.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="instance">An instance of an object.</param>
        /// <param name="parameters">Arguments to pass to the property.</param>
        public static void SetProperty(string propertyName, object instance, params object[] parameters)
        {
            if (instance != null)
            {
                var type = instance.GetType();
                if (type != null)
                {
                    // The last element of parameters is the value to set, and any earlier elements
                    // are index arguments. The returned value is not used.
                    var result = type.InvokeMember(
                        propertyName,
                        BindingFlags.SetProperty,
                        null,
                        instance,
                        parameters);
                }
            }
        }

        /// <summary>
        /// Makes the reflection name suitable for use as a file name.
        /// </summary>
        /// <param name="reflectionName">Name of the reflection.</param>
        /// <returns>A string that could be used as a file name.</returns>
        public static string GetReflectionFileName(string reflectionName)
        {
            // Null or empty input is returned unchanged.
            if (!string.IsNullOrEmpty(reflectionName))
            {
                if (reflectionName.IndexOfAny(IllegalCharacters) > -1)
                {
                    // Each illegal character becomes a hyphen, so "List`1[T]" becomes "List-1-T-".
                    // Adjacent illegal characters give repeated hyphens.
                    reflectionName = string.Join("-", reflectionName.Split(IllegalCharacters));
                }
            }

            return reflectionName;
        }

        /// <summary>
        /// Gets a list of parameters for a delegate type.
        /// </summary>
        /// <param name="d">A delegate.</param>
        /// <returns>An array of types.</returns>
        public static Type[] GetDelegateParameterTypes(Type d)
        {
            // Only a type whose direct base is MulticastDelegate passes. That is true of all
            // delegate types declared in C#, but not of Delegate or MulticastDelegate themselves.
            if (d.BaseType != typeof(MulticastDelegate))
            {
                throw new ArgumentException("Not a delegate.", "d");
            }

            // Invoke carries the delegate's signature, so its parameters are the delegate's
            // parameters.
            MethodInfo invokeMethod = d.GetMethod("Invoke");
            if (invokeMethod == null)
            {
                throw new ArgumentException("Not a delegate.", "d");
            }

            ParameterInfo[] parameters = invokeMethod.GetParameters();
            Type[] typeParameters = new Type[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                typeParameters[i] = parameters[i].ParameterType;
            }

            return typeParameters;
        }

        /// <summary>
        /// Gets the return type for a delegate type.
        /// </summary>
        /// <param name="d">A delegate.</param>
        /// <returns>A type.</returns>
        public static Type GetDelegateReturnType(Type d)
        {
            if (d.BaseType != typeof(MulticastDelegate))
            {
                throw new ArgumentException("Not a delegate.", "d");
            }

            // Same checks as GetDelegateParameterTypes. For a void delegate the result is
            // typeof(void), not null.
            MethodInfo invokeMethod = d.GetMethod("Invoke");
            if (invokeMethod == null)
            {
                throw new ArgumentException("Not a delegate.", "d");
            }

            return invokeMethod.ReturnType;
        }
    }
}
