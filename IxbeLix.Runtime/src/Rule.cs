/*
 * Wraps a single rule. IsActivated walks up the parent chain to the nearest RuleSet and reports
 * that ruleset's activation state. For entity-typed variables, Value returns an Entity built from
 * the container the variable references; every other case uses RuleElement's read and its refusal
 * of writes.
 */
using System;

using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	public class Rule : RuleElement
	{
		internal Rule(Guid containerId, IInfo valueInfo, IElementContext tracker)
			: base( containerId, valueInfo, tracker )
		{
		}

		public Boolean IsActivated
		{
			get
			{
				Element el = Parent;
				// Assumes that every rule has a RuleSet somewhere above it.
				while (!(el is RuleSet))
					el = el.Parent;
				return ((RuleSet)el).IsActivated;
			}
		}

		public override ElementValue Value
		{
			get
			{
				var valInfo = Info as IVariableInfo;
				if (valInfo != null && valInfo.DataType.IsContainer)
				{
					return ElementValue.ForEntityValue( () =>
					{
						if (!IsConnectedToSession)
							throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "entity ruleset parameter");

						if (IsFromSDK && !IsIdle)
						{
							throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
						}

						var se = StateElement;
						// A null referenced container yields a null entity.
						var ee = (StateContainer)se.Container.GetElement( valInfo ).GetValue( Context.Scope, Context.FrameId, Context.ValueStack );
						return (ee != null) ? new Entity( ee.ContainerId, ee.ContainerInfo, Context ) : null;
					} );
				}
				return base.Value;
			}
			set { base.Value = value; }
		}
	}
}
