/*
 * Reduces a property's accessors (get, set, both or none) to those that stay as visible as the
 * property itself. FilterAccessors first derives a baseline from CanGet and CanSet. When the
 * property has a parent, it computes the property's effective accessibility by combining its own
 * modifiers with those of its containing types. GetTypeModifiers walks outward through nested
 * types recursively, and CombineModifiers narrows a member's accessibility by its container's. An
 * accessor that is private, or less visible than the property, is then dropped from the result.
 * Any exception while doing so is logged, and the baseline is returned.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    static class PropertyAccessorsHelper
    {
        public static global::TalreLio.GhostDoc.Accessors FilterAccessors(global::TalreLio.CodeObjectModel.Reflection.IPropertyBase property)
        {
            // Baseline: GetAndSet, Get or Set by which accessors exist, and None when neither
            // exists.
            Accessors result = Accessors.None;
            if (property.CanGet && property.CanSet)
            {
                result = Accessors.GetAndSet;
            }
            else if (property.CanGet)
            {
                result = Accessors.Get;
            }
            else if (property.CanSet)
            {
                result = Accessors.Set;
            }
            // The checks below can only replace the baseline with an early return; if none matches
            // or one throws, the baseline is returned.
            try
            {
                // Without a parent there is no containing type to combine with, so the baseline
                // stands.
                if (property != null && property.Parent != null)
                {
                    // When neither accessor exists and both accessor modifier values are equal,
                    // the result is GetAndSet rather than the baseline None.
                    if (property.GetModifiers == property.SetModifiers && !property.CanGet && !property.CanSet)
                    {
                        return Accessors.GetAndSet;
                    }
                    global::TalreLio.CodeObjectModel.Reflection.MemberModifiers memberModifiers
                         = property.Modifiers;
                    // The parent is cast to IClassBase; when the cast fails, GetTypeModifiers
                    // receives null and returns None.
                    global::TalreLio.CodeObjectModel.Reflection.MemberModifiers typeModifiers
                         = GetTypeModifiers(property.Parent as IClassBase);
                    global::TalreLio.CodeObjectModel.Reflection.MemberModifiers effectiveModifiers
                         = CombineModifiers(memberModifiers, typeModifiers);
                    // A private setter on a property that is not effectively private leaves only
                    // the getter; public string Name { get; private set; } gives Get.
                    if (property.CanSet && (property.SetModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private && (effectiveModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) != global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private)
                    {
                        return Accessors.Get;
                    }
                    // The same rule in the other direction: a private getter on a non-private
                    // property leaves only the setter.
                    if (property.CanGet && (property.GetModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private && (effectiveModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) != global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private)
                    {
                        return Accessors.Set;
                    }
                    // Effective accessibility is public, protected internal or internal; the
                    // protected internal test comes before the plain Internal test, which it would
                    // also pass.
                    if ((effectiveModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public || (effectiveModifiers & (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)) == (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) || (effectiveModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal)
                    {
                        // A setter whose modifier is set but carries none of Public, protected
                        // internal or Internal is less visible than the property, so only the
                        // getter counts; public int X { get; protected set; } gives Get.
                        if (property.CanSet && (property.SetModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public) != global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public && (property.SetModifiers & (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)) != (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) && (property.SetModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal) != global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal && property.SetModifiers != global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.None)
                        {
                            return Accessors.Get;
                        }
                        // The same test applied to the getter, leaving only the setter.
                        if (property.CanGet && (property.GetModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public) != global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public && (property.GetModifiers & (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)) != (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) && (property.GetModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal) != global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal && property.GetModifiers != global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.None)
                        {
                            return Accessors.Set;
                        }
                    }
                    else
                    {
                        // For the remaining effective modifiers that pass any of these three
                        // tests, a private setter leaves only the getter.
                        if ((effectiveModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected || (effectiveModifiers & (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)) == (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) || (effectiveModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal)
                        {
                            if (property.CanSet && (property.SetModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private)
                            {
                                return Accessors.Get;
                            }
                        }
                        // The same three tests, this time with a private getter leaving only the
                        // setter.
                        if ((effectiveModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected || (effectiveModifiers & (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)) == (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) || (effectiveModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal)
                        {
                            if (property.CanGet && (property.GetModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private)
                            {
                                return Accessors.Set;
                            }
                        }
                    }
                }
            }
            catch (global::System.Exception exceptionX)
            {
                // Logged under a fixed tag; the method then returns the baseline instead of
                // rethrowing.
                UnhandledExceptionManager.LogExceptionHandler("PropertyAccessorsHelper->Filter exception", exceptionX);
            }
            return result;
        }

        /// <summary>
        /// Narrows a member's modifiers by its container's and returns the result, or returns
        /// memberModifiers unchanged when no branch matches. A public member in an internal class
        /// gives Internal, and a protected member in a private class gives Private.
        /// </summary>
        private static global::TalreLio.CodeObjectModel.Reflection.MemberModifiers CombineModifiers(global::TalreLio.CodeObjectModel.Reflection.MemberModifiers memberModifiers, global::TalreLio.CodeObjectModel.Reflection.MemberModifiers typeModifiers)
        {
            // Identical modifiers need no narrowing and fall through to return the member's own
            // value.
            if (typeModifiers != memberModifiers)
            {
                // A public member takes on the container's accessibility, tested from most to
                // least restrictive: Private, then protected internal, then Internal, then
                // Protected.
                if ((memberModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public)
                {
                    if ((typeModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private)
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
                    }
                    // This check must come before the Internal-only test below, because a
                    // protected internal container also has the Internal bit and would otherwise
                    // return Internal.
                    if ((typeModifiers & (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)) == (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected))
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
                    }
                    if ((typeModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal)
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
                    }
                    if ((typeModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
                    }
                }
                else if ((memberModifiers & (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)) == (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected))
                {
                    // A protected internal member is narrowed only by a private or protected
                    // container; an internal container leaves it unchanged.
                    if ((typeModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private)
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
                    }
                    if ((typeModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
                    }
                }
                else if ((memberModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)
                {
                    // A protected member changes only inside a private container.
                    if ((typeModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private)
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
                    }
                }
                else if ((memberModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal)
                {
                    // An internal member becomes Private, protected internal or Protected by its
                    // container, tested in that order.
                    if ((typeModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private)
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
                    }
                    if ((typeModifiers & (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)) == (global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected))
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal | global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
                    }
                    if ((typeModifiers & global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) == global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected)
                    {
                        return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
                    }
                }
            }
            // Reached when nothing narrows the member, e.g. a private member anywhere or a public
            // member in a public type.
            return memberModifiers;
        }

        /// <summary>
        /// Returns None for null. Otherwise it combines the type's own modifiers with the combined
        /// modifiers of its enclosing types, recursing once per nesting level. A public class
        /// nested in an internal class gives Internal.
        /// </summary>
        private static global::TalreLio.CodeObjectModel.Reflection.MemberModifiers GetTypeModifiers(
                             global::TalreLio.CodeObjectModel.Reflection.IClassBase type)
        {
            if (type != null)
            {
                global::TalreLio.CodeObjectModel.Reflection.MemberModifiers modifiers
                     = type.Modifiers;
                // A parent that is not an IClassBase ends the walk, and the type's own modifiers
                // are returned.
                if (type.Parent != null)
                {
                    global::TalreLio.CodeObjectModel.Reflection.IClassBase parentType = type.Parent as global::TalreLio.CodeObjectModel.Reflection.IClassBase;
                    if (parentType != null)
                    {
                        global::TalreLio.CodeObjectModel.Reflection.MemberModifiers parentModifiers
                             = GetTypeModifiers(parentType);
                        return CombineModifiers(modifiers, parentModifiers);
                    }
                }
                return modifiers;
            }
            return global::TalreLio.CodeObjectModel.Reflection.MemberModifiers.None;
        }
    }
}
