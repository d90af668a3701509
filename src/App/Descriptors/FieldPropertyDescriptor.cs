using System;
using System.Reflection;

namespace App.Descriptors
{
	/// <summary>
	/// Exposes a public field of the object wrapped by an ArrayHolder as a grid property; the
	/// component passed in must be an ArrayHolder.
	/// </summary>
	internal class FieldPropertyDescriptor : Descriptors.ReflectedPropertyDescriptor
	{
		public FieldPropertyDescriptor(FieldInfo field)
			: base(field.Name)
		{
			this.field = field;
		}

		public override object GetValue(object component)
		{
			// Reads from the wrapped object, then passes the raw value through ToGridValue before display.
			return PropertyDescriptors.ArrayHolder.ToGridValue(this.field.GetValue(((PropertyDescriptors.ArrayHolder)component).GetValue()));
		}

		public override void SetValue(object component, object value)
		{
			// Writes the edited value straight to the field without reversing the ToGridValue step.
			this.field.SetValue(((PropertyDescriptors.ArrayHolder)component).GetValue(), value);
		}

		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return PropertyDescriptors.ArrayHolder.ToGridType(this.field.FieldType);
			}
		}

		private FieldInfo field;
	}
}
