/*
 * Fluent configuration for one primitive field. Each call rejects null or blank input with
 * ArgumentNullException, stores its binding in the shared BoundStateSettings keyed by the field's
 * value info, and returns the same mapper for chaining.
 */
using System;

using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
    internal class PrimitiveFieldMapper
	{
		private readonly IValueInfo _valueInfo;
		private readonly BoundStateSettings _settings;

		internal PrimitiveFieldMapper(IValueInfo valueInfo, BoundStateSettings settings)
		{
			_valueInfo = valueInfo;
			_settings = settings;
		}

		public PrimitiveFieldMapper BoundMemberName(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentNullException("name");
			}
			_settings.MapBoundMemberNameToValueInfo(_valueInfo, name);
			return this;
		}

		public PrimitiveFieldMapper Getter(BoundGetterInfo getter)
		{
			if (getter == null)
			{
				throw new ArgumentNullException("getter");
			}
			_settings.MapGetterToValueInfo(_valueInfo, getter);
			return this;
		}

		/// <summary>
		/// Wraps the delegate in a BoundGetterInfo with null as its second argument; in this class
		/// only the overload above stores getters.
		/// </summary>
		public PrimitiveFieldMapper Getter(Func<object, object> getter)
		{
			return Getter(new BoundGetterInfo(getter, null));
		}

		public PrimitiveFieldMapper Setter(Action<object, object> setter)
		{
			if (setter == null)
			{
				throw new ArgumentNullException("setter");
			}
			_settings.MapSetterToValueInfo(_valueInfo, setter);
			return this;
		}
	}
}
