// Stand-in for NAnt's task-name attribute (NAnt.Core.Attributes.TaskNameAttribute; NAnt is not served by any registry).
using System;

namespace NAnt.Core.Attributes
{
    /// <summary>
    /// The element name by which a build file uses the task.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class TaskNameAttribute : Attribute
    {
        public TaskNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
