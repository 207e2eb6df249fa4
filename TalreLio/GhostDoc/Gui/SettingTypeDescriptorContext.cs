using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// The context a setting's converter gets when the rule description shows its value: no container, instance or services.
    /// </summary>
    public sealed class SettingTypeDescriptorContext : ITypeDescriptorContext
    {
        public IContainer Container
        {
            get { return null; }
        }

        public object Instance
        {
            get { return null; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return null; }
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public void OnComponentChanged()
        {
        }

        public object GetService(Type serviceType)
        {
            return null;
        }
    }
}
