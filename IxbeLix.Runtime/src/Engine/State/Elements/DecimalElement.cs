using System;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal class DecimalElement : StateElementBase<decimal?>
	{
		public DecimalElement(StateContainer container, IValueInfo info)
			: base(container, info)
		{}

		protected override decimal? Convert(object value)
		{
			// Null and decimal values are used directly; anything else goes to the base conversion.
			if(value == null || value is decimal)
				return (decimal?)value;

			return base.Convert(value);
		}

		protected override bool Equals(decimal? one, decimal? two)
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
