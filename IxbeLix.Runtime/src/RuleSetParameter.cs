/*
 * Base class for ruleset parameters: IsNull reads through Value, so it is subject to the same
 * checks, and subclasses supply DataType.
 */
using System;

using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime
{
	public abstract class RuleSetParameter : RuleElement
	{
		internal RuleSetParameter(Guid containerId, IInfo valueInfo, IElementContext tracker)
			: base(containerId, valueInfo, tracker)
		{
		}

		public Boolean IsNull => Value.IsNull;

		public abstract DataType DataType { get; }
	}
}
