using System;
using System.Linq.Expressions;
using System.Reflection;

namespace App.Support {
	/// <summary>
	/// Helper class for creating delegates from <see cref="MethodInfo" />.
	/// </summary>
	internal static class MethodBindingExtensions {
		/// <summary>
		/// Creates a delegate that invokes the given method on the given target.
		/// </summary>
		/// <typeparam name="T">The second argument type.</typeparam>
		/// <typeparam name="T1">The third argument type.</typeparam>
		/// <param name="method">Method to create a delegate for.</param>
		/// <param name="target">The value of 'this' for the invocation of the delegate.</param>
		/// <param name="firstArgumentType">Type the first argument is converted to.</param>
		/// <returns>
		/// Delegate that invokes the provided method. <see langword="null"/>, if provided method doesn't return void.
		/// </returns>
		public static Action<object, T, T1> BindToAction<T, T1>(this MethodInfo method, object target, Type firstArgumentType) {
			// Only methods for which ReturnsVoid holds are bound; any other method yields null, so
			// callers must check the result before invoking it.
			if (!method.ReturnsVoid()) {
				return null;
			}
			// The first parameter is typed as object so one delegate shape serves any first
			// argument type; the real type is applied by the Convert below.
			ParameterExpression object1 = Expression.Parameter(typeof (object), "argument1");
			ParameterExpression argument2 = Expression.Parameter(typeof (T), "argument2");
			ParameterExpression t1 = Expression.Parameter(typeof (T1), "argument3");
			// The target is baked into the expression tree as a constant, so the compiled delegate
			// keeps that instance alive and always calls it, never another.
			ConstantExpression instance = Expression.Constant(target);
			// The first Convert casts object to firstArgumentType and throws InvalidCastException
			// at call time on a mismatch. The other two convert to their own static type and
			// change nothing.
			MethodCallExpression methodCall = Expression.Call(instance, method,
				Expression.Convert(object1, firstArgumentType),
				Expression.Convert(argument2, typeof (T)),
				Expression.Convert(t1, typeof (T1)));
			// Compile emits code each time it is called, so cache the returned delegate rather
			// than binding the same method repeatedly.
			return Expression.Lambda<Action<object, T, T1>>(methodCall, object1, argument2, t1).Compile();
		}

		/// <summary>
		/// Creates a delegate that invokes the given method on the given target.
		/// </summary>
		/// <typeparam name="T">The argument type.</typeparam>
		/// <param name="method">Method to create a delegate for.</param>
		/// <param name="target">The value of 'this' for the invocation of the delegate.</param>
		/// <param name="argumentType">Type the argument is converted to.</param>
		/// <returns>
		/// Delegate that invokes the provided method.
		/// </returns>
		public static Action<T> BindToAction<T>(this MethodInfo method, object target, Type argumentType) {
			// Unlike the other overloads, this one has no void check, so a method with a return
			// value is also accepted and its result is discarded.
			ParameterExpression argument1 = Expression.Parameter(typeof (T), "argument1");
			ConstantExpression instance = Expression.Constant(target);
			// The argument is converted from T to argumentType when the delegate runs, so a failed
			// conversion throws then, not while binding.
			MethodCallExpression methodCall = Expression.Call(instance, method, Expression.Convert(argument1, argumentType));
			return Expression.Lambda<Action<T>>(methodCall, argument1).Compile();
		}

		/// <summary>
		/// Creates a delegate that invokes the given method on the given target.
		/// </summary>
		/// <param name="method">Method to create a delegate for.</param>
		/// <param name="target">The value of 'this' for the invocation of the delegate.</param>
		/// <param name="argumentType">Type the argument is converted to.</param>
		/// <returns>
		/// Delegate that invokes the provided method. <see langword="null"/>, if provided method doesn't return void.
		/// </returns>
		public static Action<object> BindToAction(this MethodInfo method, object target, Type argumentType) {
			// Returns null when ReturnsVoid is false, as the three-argument overload does.
			if (!method.ReturnsVoid()) {
				return null;
			}
			ParameterExpression object1 = Expression.Parameter(typeof (object), "argument1");
			ConstantExpression instance = Expression.Constant(target);
			// Calls on a null target constant fail for instance methods, so target must be
			// non-null unless the method is static.
			MethodCallExpression methodCall = Expression.Call(instance, method, Expression.Convert(object1, argumentType));
			// The argument arrives as object and is cast to argumentType on each call.
			return Expression.Lambda<Action<object>>(methodCall, object1).Compile();
		}

		private static bool ReturnsVoid(this MethodInfo method) {
			return method.ReturnType == typeof(void);
		}
	}
}
