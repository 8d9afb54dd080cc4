/*
 * Holds a getter delegate that reads a value from an object, paired with a Type; both are fixed at
 * construction and read-only.
 */
using System;

namespace IxbeLix.Runtime.Engine.State.Providers
{
	internal sealed class BoundGetterInfo
	{
		public BoundGetterInfo(Func<object, object> getter, Type contractedType)
		{
			Getter = getter;
			ContractedType = contractedType;
		}

		public Func<object, object> Getter { get; }

		public Type ContractedType { get; }
	}
}
