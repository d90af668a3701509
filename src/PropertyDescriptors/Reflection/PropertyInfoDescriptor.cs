/*
 * Grid property for one public property of the object held by an ArrayHolder, read and written by
 * reflection with no index arguments.
 */
using System;
using System.Reflection;

namespace PropertyDescriptors.Reflection
{
    /// <summary>
    /// A public property of the object held by an ArrayHolder, as a grid property.
    /// </summary>
    internal class PropertyInfoDescriptor : App.Descriptors.ReflectedPropertyDescriptor
    {
        private readonly PropertyInfo property;

        public PropertyInfoDescriptor(PropertyInfo property)
            : base(property.Name)
        {
            this.property = property;
        }

        public override object GetValue(object component)
        {
            return ArrayHolder.ToGridValue(property.GetValue(((ArrayHolder)component).GetValue(), null));
        }

        public override void SetValue(object component, object value)
        {
            property.SetValue(((ArrayHolder)component).GetValue(), value, null);
        }

        public override bool IsReadOnly
        {
            // Read-only when there is no setter or the type is shown as ArrayHolder; an int
            // property with a setter is editable, a List<int> property never is.
            get { return !property.CanWrite || !ArrayHolder.ToGridType(property.PropertyType).Equals(property.PropertyType); }
        }

        public override Type PropertyType
        {
            get { return ArrayHolder.ToGridType(property.PropertyType); }
        }
    }
}
