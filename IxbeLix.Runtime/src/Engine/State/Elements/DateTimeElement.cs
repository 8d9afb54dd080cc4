using System;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal class DateTimeElement : StateElementBase<DateTime?>
	{
		public DateTimeElement(StateContainer container, IValueInfo info)
			: base(container, info)
		{}

		protected override DateTime? Convert(object value)
		{
			// Null and DateTime values are used directly; anything else goes to the base conversion.
			if(value == null || value is DateTime)
				return (DateTime?)value;

			return base.Convert(value);
		}

		protected override bool Equals(DateTime? one, DateTime? two)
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
