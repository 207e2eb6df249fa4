// Stand-in for NAnt's task-attribute marker (NAnt.Core.Attributes.TaskAttributeAttribute; NAnt is not served by any registry).
using System;

namespace NAnt.Core.Attributes
{
    /// <summary>
    /// Binds a property to the build-file attribute of the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class TaskAttributeAttribute : Attribute
    {
        public TaskAttributeAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool Required { get; set; }
    }
}
