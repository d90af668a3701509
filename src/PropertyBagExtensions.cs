using System;

namespace LiveSupport
{
    /// <summary>
    /// Wraps an object for MyApp.ShowPropertyGrid.
    /// </summary>
    public static class PropertyBagExtensions
    {
        /// <summary>
        /// The object in a holder whose type converter lists the object's public properties and
        /// fields (or an array's elements) for a PropertyGrid.
        /// </summary>
        public static object ToPropertyBag(this object obj)
        {
            return new PropertyDescriptors.ArrayHolder(obj);
        }
    }
}
