/*
 * Attribute that attaches an image file name, such as "Class.gif", to a rule class. Only one is
 * allowed per class, and subclasses inherit it.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class IconAttribute : Attribute
    {
        string m_strName;

        public string Name
        {
            get { return m_strName; }
        }

        public IconAttribute(string name)
        {
            m_strName = name;
        }
    }
}
