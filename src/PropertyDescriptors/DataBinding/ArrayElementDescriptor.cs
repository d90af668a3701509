/*
 * Grid property for one slot of the array held by an ArrayHolder: reads wrap non-simple elements
 * in a new holder, and writes go straight into the array at the stored index.
 */
using System;

namespace PropertyDescriptors.DataBinding
{
    /// <summary>
    /// One element of the array held by an ArrayHolder, as a grid property named "[index]".
    /// </summary>
    internal class ArrayElementDescriptor : App.Descriptors.ReflectedPropertyDescriptor
    {
        private readonly Type arrayType;
        private readonly int index;

        public ArrayElementDescriptor(Type arrayType, int index)
            : base("[" + index + "]")
        {
            this.arrayType = arrayType;
            this.index = index;
        }

        public override object GetValue(object component)
        {
            return ArrayHolder.ToGridValue(((Array)((ArrayHolder)component).GetValue()).GetValue(index));
        }

        public override void SetValue(object component, object value)
        {
            ((Array)((ArrayHolder)component).GetValue()).SetValue(value, index);
        }

        public override bool IsReadOnly
        {
            // Elements that are neither value types nor strings appear as ArrayHolder and are
            // read-only; a string[] slot is editable, an object[] slot is not.
            get { return !ArrayHolder.ToGridType(arrayType.GetElementType()).Equals(arrayType.GetElementType()); }
        }

        public override Type PropertyType
        {
            get { return ArrayHolder.ToGridType(arrayType.GetElementType()); }
        }
    }
}
