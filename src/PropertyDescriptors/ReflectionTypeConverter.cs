/*
 * A TypeConverter that gives a property view of the object inside an ArrayHolder. For a non-array
 * object it lists the public non-indexed instance properties and public instance fields, building
 * the list once per type in a static cache. For an array it returns one ArrayElementDescriptor per
 * element index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace PropertyDescriptors
{
    class ReflectionTypeConverter : TypeConverter
    {
        static Dictionary<Type, PropertyDescriptor[]> descriptorCache;
         static PropertyDescriptor[] GetDescriptors(Type type)
        {
            List<PropertyDescriptor> list;
            PropertyDescriptor[] descriptors;
            // Cached arrays are returned as is, so every caller for a type shares one descriptor
            // array.
            if (descriptorCache.TryGetValue(type, out descriptors))
            {
                return descriptors;
            }
            list = new List<PropertyDescriptor>();
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo property = properties[i];
                // Indexers need arguments and can't be shown as plain properties, so they are
                // skipped.
                if (property.GetIndexParameters().Length == 0)
                {
                    list.Add(new Reflection.PropertyInfoDescriptor(property));
                }
            }
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo field = fields[i];
                list.Add(new App.Descriptors.FieldPropertyDescriptor(field));
            }
            descriptors = list.ToArray();
            descriptorCache.Add(type, descriptors);
            return descriptors;
        }
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            ArrayHolder holder = (ArrayHolder)value;
            object content = holder.GetValue();
            Type contentType = content.GetType();
            // The cache is used only for non-array content; array descriptors depend on the
            // length, so they are built on every call.
            if (!(content is Array))
            {
                return new PropertyDescriptorCollection(GetDescriptors(contentType));
            }
            Array array = (Array)content;
            PropertyDescriptor[] descriptors;
            descriptors = new PropertyDescriptor[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // Each element descriptor gets the array's own type and its index, e.g. a
                // three-element array yields descriptors for indexes 0, 1 and 2.
                descriptors[i] = new DataBinding.ArrayElementDescriptor(contentType, i);
            }
            return new PropertyDescriptorCollection(descriptors);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Returning true tells callers such as a property grid that GetProperties can be used
            // to expand the value.
            return true;
        }
        static ReflectionTypeConverter()
        {
            descriptorCache = new Dictionary<Type, PropertyDescriptor[]>();
        }
    }
}
