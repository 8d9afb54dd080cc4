/*
 * Reads a primitive value from the bound object only once, on first access. It uses the cached
 * getter, stores the result on the element, and later calls return the element's cached value
 * instead of re-reading the object.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers
{
	internal class DefaultBoundStateProvider : DirectToObjectBoundStateProvider
	{
		public DefaultBoundStateProvider(IBoundValue boundValue, Type boundType, BoundStateSettings boundStateSettings, Compiler.DelegateCache delegateCache, bool isPrimitiveCollection) : base(boundValue, boundType, boundStateSettings, delegateCache, isPrimitiveCollection)
		{
		}

		public override object GetPrimitiveValue<T>(IValueInfo info, bool isInitialized, StateElementBase<T> element)
		{
			object result;
			if (!isInitialized)
			{
				result = GetGetter(info).Getter(_boundValue.Value);
				element.SetCachedValue(result);
			}
			else
			{
				result = element.GetCachedValue();
			}

			return result;
		}
	}
}
