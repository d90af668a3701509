using System;
using System.Reflection;

namespace App.Descriptors
{
	/// <summary>
	/// Exposes a private field of the object wrapped by an ArrayHolder as a grid property; the
	/// component passed in must be an ArrayHolder.
	/// </summary>
	internal class FieldPropertyDescriptor : Descriptors.ReflectedPropertyDescriptor
	{
		public FieldPropertyDescriptor(FieldInfo field)
			: base(field.Name)
		{
			this.field = field;
		}

		public override object GetValue(object e)
		{
			// Reads from the wrapped object, then passes the raw value through ev before display.
			return IKORxn3t5R994jwLNR.ArrayHolder.ev(this.field.GetValue(((IKORxn3t5R994jwLNR.ArrayHolder)e).wQAOxlsf7()));
		}

		public override void SetValue(object e, object m)
		{
			// Writes the edited value straight to the field without reversing the ev step.
			this.field.SetValue(((IKORxn3t5R994jwLNR.ArrayHolder)e).wQAOxlsf7(), m);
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
				return IKORxn3t5R994jwLNR.ArrayHolder.ew(this.field.FieldType);
			}
		}

		private FieldInfo field;
	}
}
