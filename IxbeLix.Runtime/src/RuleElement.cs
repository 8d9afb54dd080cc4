/*
 * Base class for SDK views of rule logic. Reading rule values or execution counts requires the
 * engine to instrument rule values, except for ruleset parameters, which are always readable.
 * Parent resolution, child rule listing and version selection all go through the owning state
 * container, looking elements up by their info.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	public abstract class RuleElement : Element
	{
		/// <summary>
		/// Ruleset parameters stay readable even when the engine does not store rule values.
		/// </summary>
		private Boolean CanReadRuleValues => Context.CanReadRuleValues || Info is IRuleSetParameterInfo;

		internal RuleElement(Guid containerId, IInfo valueInfo, IElementContext context)
			: base(containerId, valueInfo, context)
		{
		}

		internal override Element GetChildElement(String name)
		{
			return RuleElements.FirstOrDefault(r => r.Name.ToLowerInvariant() == name.ToLowerInvariant());
		}

		internal Int32 ExecutionCount
		{
			get
			{
				if( !CanReadRuleValues )
					throw IntegrationExceptionFactory.SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues();
				return ((IExecutableElement)StateElement).GetExecutionCount();
			}
		}

		public override String Name => ((IValueInfo)this.Info).Name;

		internal override Guid DefGuid => ((IValueInfo)this.Info).SourceDefGuid;

		public virtual ElementValue Value
		{
			get
			{
					// The read checks session membership, idleness and value readability in that
					// order, and converts a Date to a DateTime before returning it.
					return ElementValue.ForPrimitiveValue(() =>
					{
						if (!IsConnectedToSession)
							throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "rule");
						if (IsFromSDK && !IsIdle)
							throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
						if( !CanReadRuleValues )
							throw IntegrationExceptionFactory.SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues();

						var value = StateElement.Container.GetElement( (IValueInfo)this.Info ).GetValue(
							Context.Scope, Context.FrameId, Context.ValueStack);
						if (value is Date)
							value = ((Date)value).ToDateTime(provider: null);
						return value;
					});
			}
			set
			{
				throw IntegrationExceptionFactory.SDKCannotSetTheValueOfARuleElement();
			}
		}

		public override Element Parent
		{
			get
			{
				// When the logical parent is a container, Element's own parent is used; otherwise
				// the parent is another logic element in the same container, looked up there and
				// wrapped for the SDK.
				ILogicalContainerInfo logicalParentInfo = ((IValueInfo)this.Info).LogicalParentContainer;

				if (logicalParentInfo is IContainerInfo)
					return base.Parent;

				IStateElement parentStateElem = this.StateElement.Container
					.GetElement((IValueInfo)logicalParentInfo);

				return parentStateElem.ToSdkElement( Context );
			}
		}

		public RuleElementDef GetDef()
		{
			return (RuleElementDef)Context.RuleAppInfo.GetRuleApplicationDef().LookupItemReturnNull(this.DefGuid);
		}

		public virtual Boolean HasVersions => this.Info is ILogicVersionSetInfo && ((ILogicVersionSetInfo)this.Info).HasVersions;

		public RuleElement ActiveVersion
		{
			get
			{
				if (!this.HasVersions)
					return null;

				var activeVersionName = this.ActiveVersionName;
				// A null or empty active version name gives null; otherwise the version is found
				// by name among RuleElements.
				return String.IsNullOrEmpty(activeVersionName) ? null : RuleElements[activeVersionName];
			}
		}

		public String ActiveVersionName
		{
			get
			{
				if (this.Info is ILogicVersionSetInfo)
				{
					var info = (ILogicVersionSetInfo)this.Info;
					// The active version name is stored in a field of the same container, and its
					// value is converted to a string.
					return ((Field)StateElement.Container.GetElement(info.ActiveVersionNameFieldInfo)
							.ToSdkElement(Context))
						.Value.ToString();
				}
				return null;
			}
		}

		public virtual Collection<Rule> RuleElements
		{
			get
			{
				IEnumerable<IValueInfo> infos = Enumerable.Empty<IValueInfo>();

				if (this.Info is ILogicElementsContainerInfo)
				{
					// Parameters and children whose names are null, empty or whitespace are left
					// out.
					infos = ((ILogicElementsContainerInfo) this.Info).ChildLogicElements_ExcludingParameters
						.Where( info => !String.IsNullOrWhiteSpace(info.Name) );
				}

				return this.GetElements<Rule>( infos, info => this.StateElement.Container.GetElement( info ) );
			}
		}

		public RuleElement GetRuleElement( String name )
		{
			return RuleElements[ name ];
		}

		/// <summary>
		/// Keys on the info id rather than on the name, unlike PrimitiveField.
		/// </summary>
		internal override String ContextPropertiesKey => String.Format("{0}+{1}", this.StateElement.Container.ContainerId, Info.InfoId);
	}
}
