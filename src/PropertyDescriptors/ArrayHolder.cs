using System;
using System.ComponentModel;

namespace PropertyDescriptors
{
    /// <summary>
    /// Holds one object (or array) for the property grid. ReflectionTypeConverter lists the held
    /// object's public properties and fields, or an array's elements, as the holder's properties.
    /// </summary>
    [TypeConverter(typeof(ReflectionTypeConverter))]
    public class ArrayHolder
    {
        private readonly object m_value;

        public ArrayHolder(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            m_value = value;
        }

        /// <summary>
        /// The held object.
        /// </summary>
        public object GetValue()
        {
            return m_value;
        }

        public override string ToString()
        {
            Array array = m_value as Array;
            if (array != null)
            {
                return m_value.GetType().GetElementType().Name + "[" + array.Length + "]";
            }
            return m_value.ToString();
        }

        /// <summary>
        /// A member value as the grid shows it: values of simple types as they are, any other
        /// object wrapped in a holder so that the grid can expand it.
        /// </summary>
        public static object ToGridValue(object value)
        {
            if (value == null || IsSimple(value.GetType()))
            {
                return value;
            }
            return new ArrayHolder(value);
        }

        /// <summary>
        /// The type the grid sees for a member of the given type (see ToGridValue).
        /// </summary>
        public static Type ToGridType(Type type)
        {
            return IsSimple(type) ? type : typeof(ArrayHolder);
        }

        private static bool IsSimple(Type type)
        {
            return type.IsValueType || type == typeof(string);
        }
    }
}
