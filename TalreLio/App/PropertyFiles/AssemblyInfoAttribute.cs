/*
 * A custom attribute whose constructor takes one string, discards it and stores nothing.
 */
using System;

namespace App.PropertyFiles
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
