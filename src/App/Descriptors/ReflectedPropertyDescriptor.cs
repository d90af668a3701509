using System;
using System.ComponentModel;

namespace App.Descriptors
{
    /// <summary>
    /// Base of the property-grid descriptors that read a member of the object held by an
    /// ArrayHolder. The component they are given is the holder, never the object itself.
    /// </summary>
    internal abstract class ReflectedPropertyDescriptor : PropertyDescriptor
    {
        protected ReflectedPropertyDescriptor(string name)
            : base(name, new Attribute[0])
        {
        }

        public override Type ComponentType
        {
            get { return typeof(PropertyDescriptors.ArrayHolder); }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
