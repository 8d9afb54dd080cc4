/*
 * Reads a primitive collection member and caches it on the element at the first read. The bound
 * value is a tuple of the raw value and a setter. Before caching, an enum value becomes its name
 * and an XElement becomes its text. Later reads return the cached value instead of going back to
 * the tuple.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers.Collections
{
	internal class PrimitiveCollectionMemberDefaultBoundStateProvider : PrimitiveCollectionMemberDirectToObjectBoundStateProvider
	{
		public PrimitiveCollectionMemberDefaultBoundStateProvider(IBoundValue boundValue, Type boundType, 
			IContainerInfo memberInfo, BoundStateSettings boundStateSettings, DelegateCache delegateCache)
			: base(boundValue, boundType, memberInfo, boundStateSettings, delegateCache)
		{}

		public override object GetPrimitiveValue<T>(IValueInfo info, bool isInitialized, StateElementBase<T> element)
		{
			object value;
			// The first read converts and caches; afterwards the element's cache is the source.
			if(isInitialized == false)
			{
				var setter = (Tuple<object, Action<StateContainer, object>>)_boundValue.Value;
				value = setter.Item1;
				if(value != null)
				{
					var isEnum = value.GetType().GetTypeInfo().IsEnum;
					if(isEnum)
					{
						// An enum is stored by name, so a value like Red is cached as the string
						// "Red".
						value = value.ToString();
					}
				}

				var xValue = value as XElement;
				if(xValue != null)
				{
					value = ((XElement)setter.Item1).Value;
				}

				element.SetCachedValue(value);
			}
			else
			{
				value = element.GetCachedValue();
			}

			return value;
		}

		/// <summary>
		/// Reads without caching and without converting enums; only XElement text is unwrapped.
		/// </summary>
		public override object GetUninitializedPrimitiveValueWithoutSetting(IValueInfo info)
		{
			var setter = (Tuple<object, Action<StateContainer, object>>)_boundValue.Value;
			var value = setter.Item1;

			var xValue = value as XElement;
			if(xValue != null)
			{
				value = ((XElement)setter.Item1).Value;
			}

			return value;
		}
	}
}
