using System;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal class DateElement : StateElementBase<Date?>
	{
		public DateElement(StateContainer container, IValueInfo info)
			: base(container, info)
		{}

		protected override Date? Convert(object value)
		{
			// Null and Date values are used directly; anything else goes to the base conversion.
			if(value == null || value is Date)
				return (Date?)value;

			return base.Convert(value);
		}

		protected override bool Equals(Date? one, Date? two)
		{
			// When exactly one side is null they are unequal; when both are null they are equal.
			if (one.HasValue != two.HasValue)
				return false;

			return one.HasValue == false || one.Value == two.Value;
		}

		public override bool IsPrimitive
		{
			get { return true; }
		}
	}
}
