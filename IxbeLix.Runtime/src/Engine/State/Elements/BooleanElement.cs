/*
 * Holds a nullable Boolean state value. Null and bool inputs pass straight through conversion, and
 * comparison treats null as different from false.
 */
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal class BooleanElement : StateElementBase<bool?>
	{
		public BooleanElement(StateContainer container, IValueInfo info)
			: base(container, info)
		{}

		protected override bool? Convert(object value)
		{
			if(value == null || value is bool)
				return (bool?)value;

			return base.Convert(value);
		}

		protected override bool Equals(bool? one, bool? two)
		{
			// Checking HasValue keeps null unequal to false, even though both default to false.
			return one.GetValueOrDefault() == two.GetValueOrDefault() && one.HasValue == two.HasValue;
		}

		public override bool IsPrimitive
		{
			get { return true; }
		}
	}
}
