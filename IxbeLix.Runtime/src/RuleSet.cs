/*
 * Wraps a ruleset, which is either attached to an entity or independent. Execution from the SDK
 * goes through the RuleSession; otherwise it goes through the context's ExecuteRuleSet, which
 * calls InitializeRuleSetParameters to turn each argument into engine form before assigning it.
 * Independent rulesets report no parent and take their name and element id from their own
 * container.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using IxbeLix.Repository;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.Logic.Actions;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	public class RuleSet : RuleElement
	{
		internal RuleSet(Guid containerId, IInfo valueInfo, IElementContext tracker)
			: base( containerId, valueInfo, tracker )
		{
		}

		/// <summary>
		/// Lookup order is parameters, then rule elements, then the ruleset itself, all compared
		/// case-insensitively.
		/// </summary>
		internal override Element GetChildElement(String name)
		{
			String lowercaseName = name.ToLowerInvariant(); // handle by-name scenario
			Element found = Parameters
				.FirstOrDefault( p => p.Name.ToLowerInvariant() == lowercaseName );
			if( found == null )
			{
				found = found ?? RuleElements.FirstOrDefault( r => r.Name.ToLowerInvariant() == lowercaseName );
			}
			if( found == null && Name.ToLowerInvariant() == lowercaseName )
			{
				found = this;
			}
					
			return found;
		}

		internal void InitializeRuleSetParameters(Object[] arguments,
			Func<String, Entity> getEntityByElementId, DependencyScope scope, Int64 frameId,
			IValueStack stack)
		{
			var rsInfo = ( IRuleSetInfo )StateElement.ElementInfo;

			var args = new System.Collections.Generic.List<Object>();
			// With null arguments, the parameters' current values are used, so executing again
			// without arguments reuses them.
			if( arguments == null )
			{
				var array = rsInfo.Parameters
					.Select( parameter => Parameters[parameter.Name].Value ).ToArray();
				arguments = array;
			}
			var index = 0;
			foreach (var parameter in rsInfo.Parameters)
			{
				// Arguments are matched to parameters by position: too few arguments throws on the
				// array index, and extra arguments are ignored.
				var argument = arguments[index];
				++index;

				// An ElementValue is unwrapped first, so the value it holds still passes through
				// the type checks below.
				if (argument is ElementValue)
				{
					argument = ((ElementValue)argument).GetValue(false);
				}
				if (argument is PrimitiveField)
				{
					argument = ((PrimitiveField)argument).Value.GetValue(false);
				}
				else if (argument is EntityField)
				{
					argument = ((EntityField)argument).ValueContainer;
				}
				else if (argument is EntityCollectionMember)
				{
					argument = ((EntityCollectionMember)argument).MemberContainer;
				}
				else if (argument is Entity)
				{
					argument = ((Entity)argument).Container;
				}
				else if (argument != null && !argument.GetType().IsIConvertible() && !argument.GetType().IsNullableIConvertible())
				{
					throw IntegrationExceptionFactory.SDKRuleSessionRuleSetXArgumentsNotSupported(argument.GetType().Name);
				}
				else if( parameter.DataType is IContainerInfo && ((IContainerInfo)parameter.DataType).IsAuthoredEntity )
				{
					// Validate entity parameters strongly. If we allow garbage to be set, we're in for a load of trouble.
					if( argument is String )
					{
						// Nice feature - instead of passing in entity, you can pass in element name and we wil find the entity
						// for you
						var entity = getEntityByElementId( (String)argument );
						if( entity == null )
							throw new InvalidOperationException( $"Parameter '{argument}' does not correspond to an Entity." );
						argument = entity.Container;
					}
					else if( IsFromSDK && parameter.AutoCreate && argument == null )
					{
						// also support auto-create case
						RuleSession.AssertSessionNotDisposedAndIdle( true );
						Func<Entity> createEntity = () => Context.CreateEntity( parameter.DataType.Name, null, EntityOrigin.RootSDK );
						argument = IncludeSummaryStats
							? RuleSession.Statistics.CreateEntityTime.RecordDuration( createEntity, RuleSession.SessionState.InfoLogStatistics.CreateEntityTime, false ).Container
							: createEntity().Container;
					}
				}
				args.Add(argument);
			}

			// Zip pairs each parameter with its converted argument in order; one argument was
			// added per parameter, so the counts match.
			var ruleSetParameterValues = rsInfo.Parameters
				.Zip(args, (parameter, value) => new ExecuteRuleSetEvalFunction.RuleSetParameterValue(parameter.Name, value));

			ExecuteRuleSetEvalFunction.AssignParameterValues(StateElement.Container, rsInfo, ruleSetParameterValues, scope, frameId, stack);
		}

		public override String ElementId => IsIndependent ? StateElement.Container.GetElementId() : base.ElementId;

		public override Element Parent => IsIndependent ? null : base.Parent;

		public Boolean IsIndependent => ((IRuleSetInfo)(IValueInfo)this.Info).IsIndependent;

		public Boolean IsExplicit => ((IRuleSetInfo)(IValueInfo)this.Info).IsExplicit;

		public virtual Boolean IsContext => false;

		public Boolean IsActivated
		{
			get
			{
				if (!this.IsConnectedToSession)
					throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "ruleset");
				return this.Context.SessionState.IsRuleSetActive(this.StateElement.Container, (IRuleSetInfo)(IValueInfo)this.Info);
			}
			set
			{
				if (!this.IsConnectedToSession)
					throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "ruleset");
				// Activation changes go through the session state and need the context's scope and
				// frame id.
				this.Context.SessionState.ActivateRuleSetInstance(this.StateElement, value, this.Context.Scope, this.Context.FrameId);
			}
		}

		public Collection<String> Categories => new Collection<String>(
			((IRuleSetInfo)(IValueInfo)this.Info).Categories.Select(cat => cat.CategoryName));

		public Collection<RuleSetParameter> Parameters => this.GetElements<RuleSetParameter>( ((IRuleSetInfo)(IValueInfo)this.Info).Parameters, this.StateElement.Container.GetElement );

		/// <summary>
		/// The synchronous and asynchronous forms both execute synchronously; they differ only in
		/// how metrics and the execution log are emitted for SDK elements.
		/// </summary>
		public RuleExecutionLog Execute( params Object[] arguments )
		{
			var log = Execute( CancellationToken.None, arguments );
			if (IsFromSDK)
			{
				RuleSession.LogMetrics();
				RuleSession.EmitRuleExecutionLog();
			}
			return log;
		}

		[TypeMemberDiscriminator(MemberDiscriminator.Async)]
		public async Task<RuleExecutionLog> ExecuteAsync( params Object[] arguments )
		{
			var log = Execute( CancellationToken.None, arguments );
			if( IsFromSDK )
			{
				await RuleSession.LogMetricsAsync().ConfigureAwait( continueOnCapturedContext: false );
				await RuleSession.EmitRuleExecutionLogAsync().ConfigureAwait( continueOnCapturedContext: false );
			}
			return log;
		}

		internal RuleExecutionLog Execute(CancellationToken cancelToken, params Object[] arguments)
		{
			// The run time is captured before dispatch, and only the RuleSession path uses it.
			var runTime = Context.Timer.UtcNow;
			if (IsFromSDK)
			{
				return RuleSession.ExecuteRuleSet( this, runTime, cancelToken, arguments );
			}
			return Context.ExecuteRuleSet(this, arguments);
		}

		public String GetTempXml() => Context.SessionState.GetContainer(_containerId).GetTempXml(false, Context.Scope, Context.FrameId, Context.ValueStack);

		public String GetTempXml(Boolean formatted) => Context.SessionState.GetContainer(_containerId).GetTempXml(formatted, Context.Scope, Context.FrameId, Context.ValueStack);

		public override String Name => this.IsIndependent ? ((IValueInfo)this.Info).LogicalParentContainer.Name : base.Name;
	}
}
