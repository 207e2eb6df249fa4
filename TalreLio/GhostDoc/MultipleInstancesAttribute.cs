using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc;

using System;

/// <summary>
/// When applied to a custom rule class indicates that instances of the class
/// can be instantiated more than once within the same context.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public sealed class MultipleInstancesAttribute : Attribute
{
}
