/*
 * Gives SDK elements access to a rule engine's session state, rule application metadata and
 * dependency scope, along with the frame id and value stack that every state read and write uses.
 * The scope is held lazily, so engine and session lookups run only when a member is first used,
 * and UpdateScope can swap the scope later. CreateEntity, CreateDecision and
 * CreateIndependentRuleSet each look up metadata by name, throw when it is missing, create a state
 * container in the session state and wrap its id in an SDK object bound back to this context.
 * ExecuteRuleSet binds the arguments into the ruleset's parameters and then has the engine run the
 * ruleset's state element.
 */
using System;
using System.Linq;

using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	internal class InternalElementContext : IElementContext
	{
		/// <summary>
		/// Not readonly so that UpdateScope can replace it; every scope-dependent property reads
		/// through Value, so each one follows the replacement.
		/// </summary>
		private Lazy<DependencyScope> _scope;
		private readonly long _frameId;
		private readonly IValueStack _stack;

		/// <summary>
		/// Derived contexts can pass a deferred scope here; the public constructor wraps an already
		/// known scope in a Lazy that just returns it.
		/// </summary>
		protected InternalElementContext(Lazy<DependencyScope> scope, long frameId, IValueStack stack)
		{
			_scope = scope;
			_frameId = frameId;
			_stack = stack;
		}

		public InternalElementContext(DependencyScope scope, long frameId, IValueStack stack)
			: this(new Lazy<DependencyScope>(() => scope), frameId, stack)
		{
		}

		/// <summary>
		/// Virtual and false in this base context; CreateEntity checks it to decide whether load
		/// timings are recorded.
		/// </summary>
		public virtual Boolean FromSDK => false;

		public SessionState SessionState => _scope.Value.Engine.SessionState;

		public IRuleApplicationInfo RuleAppInfo => _scope.Value.Engine.RuleApplicationInfo;

		public ContextPropertyManager ContextProps => _scope.Value.Engine.SessionState.ContextProperties;

		public virtual DependencyScope Scope => _scope.Value;

		public Int64 FrameId => _frameId;

		public IValueStack ValueStack => _stack;

		/// <summary>
		/// This path always returns null, so callers get no execution log from it. The local
		/// function turns an element id string into an Entity, or into null when the session state
		/// has no container for that id.
		/// </summary>
		public virtual RuleExecutionLog ExecuteRuleSet(RuleSet ruleSet, Object[] arguments)
		{
			Entity GetEntityByElementId( String id )
			{
				var stateContainer = SessionState.GetContainer( id );
				return stateContainer != null ? new Entity( stateContainer.ContainerId, stateContainer.ContainerInfo, this ) : null;
			}
			
			// Parameters must be assigned before ExecuteElement so that the ruleset runs with the
			// supplied arguments.
			ruleSet.InitializeRuleSetParameters( arguments, GetEntityByElementId, _scope.Value, _frameId, _stack );
			Scope.Engine.ExecuteElement( (IExecutableElement)ruleSet.StateElement, _scope.Value, _stack, _frameId );
			return null;
		}

		public Element GetElement(String elementIdentifier)
		{
			return ElementIdentifier.Parse( elementIdentifier ).ToElement( this );
		}

		public Entity CreateEntity( string entityName, object boundValue, EntityOrigin origin )
		{
			return CreateEntity( entityName, boundValue, origin, EntityStateType.Xml );
		}

		/// <summary>
		/// The three-argument overload defaults stateType to XML; stateType is only consulted on
		/// the string path below.
		/// </summary>
		public Entity CreateEntity( string entityName, object boundValue, EntityOrigin origin, EntityStateType stateType )
		{
			var entityInfo = RuleAppInfo.GetEntity(entityName);
			if (entityInfo == null)
				throw IntegrationExceptionFactory.EntityNameNotFound(entityName);

			StateContainer container;
			// When this flag is set for the entity, boundValue goes to the container as is, even
			// if it is a string.
			bool useBoundInstance = _scope.Value.Engine.BoundStateSettings.GetUseOnlyCustomDelegatesFlag(entityInfo);
			// A non-null bound value means state came from outside, so defaults are filled in
			// afterwards instead of at creation.
			bool applyDefaults = boundValue != null;
			// For example, with the flag set and a non-null bound value, the container is created
			// with applyDefaults false and defaults are applied at the end instead.
			if( useBoundInstance )
			{
				container = SessionState.CreateContainer( entityInfo, _scope.Value, _frameId, origin, boundValue, 
					null, false, 
					applyDefaults: !applyDefaults, _scope.Value.ScopeId );
			}
			else if (boundValue is String)
			{
				// For a string, the container is created empty with defaults off, and its state is
				// then parsed from the string as XML or JSON.
				container = SessionState.CreateContainer(entityInfo, _scope.Value, _frameId, origin, 
					null, null, false, false, _scope.Value.ScopeId);
				void LoadEntity()
				{
					if( stateType == EntityStateType.Xml )
						container.ReadXml( (String)boundValue, origin, _scope.Value, _frameId, _stack );
					else
						container.ReadJson( (String)boundValue, origin, _scope.Value, _frameId, _stack );
				}

				// Load time is recorded only for SDK contexts with summary statistics enabled;
				// otherwise the load runs directly.
				if( FromSDK && _scope.Value.Engine.LogOptions.IncludeSummaryStats() )
				{
					if( stateType == EntityStateType.Xml )
						SessionState.Statistics.LoadEntityXmlTime.RecordDuration( LoadEntity, SessionState.InfoLogStatistics.LoadEntityXmlTime, false );
					else
						SessionState.Statistics.LoadEntityJsonTime.RecordDuration( LoadEntity, SessionState.InfoLogStatistics.LoadEntityJsonTime, false );
				}
				else
					LoadEntity();
			}
			else
			{
				container = SessionState.CreateContainer(entityInfo, _scope.Value, _frameId, origin, boundValue, null, false, 
					applyDefaults: !applyDefaults, _scope.Value.ScopeId);
			}
			// Runs for every non-null bound value, including strings, after state has been loaded
			// into the container.
			if (applyDefaults)
			{
				container.ApplyDefaultValuesAfterStateLoad(_scope.Value, _frameId, _stack);
			}
			return new Entity(container.ContainerId, container.ContainerInfo, this);
		}

		
		public Decision CreateDecision(string decisionName)
		{
			var decisionInfo = RuleAppInfo.GetDecision(decisionName);
			if (decisionInfo == null)
				throw IntegrationExceptionFactory.DecisionNameNotFound(decisionName);
			// Decisions are always created as SDK root containers with defaults applied at creation.
			var container = SessionState.CreateContainer(decisionInfo, _scope.Value, _frameId, EntityOrigin.RootSDK, 
				null, null, false, applyDefaults: true, _scope.Value.ScopeId );
			return new Decision(container.ContainerId, decisionInfo, this);
		}

		/// <summary>
		/// An independent ruleset lives in its own container. The ruleset element is the single
		/// value named "Rules", and Single throws if there is none or more than one.
		/// </summary>
		public RuleSet CreateIndependentRuleSet( String ruleSetName )
		{
			var rsContainerInfo = RuleAppInfo.GetIndependentRuleset( ruleSetName );
			if( rsContainerInfo == null )
				throw IntegrationExceptionFactory.IndependentRuleSetNameNotFound();

			var container = SessionState.CreateContainer(rsContainerInfo, _scope.Value, _frameId, EntityOrigin.RootSDK, null,
				null, false, true, _scope.Value.ScopeId );
			var rulesetInfo = (IRuleSetInfo)container.ContainerInfo.Values.Single( vi => vi.Name == "Rules" );

			return (RuleSet)container.GetElement( rulesetInfo ).ToSdkElement( this );
		}

		/// <summary>
		/// Empty hooks in this base context; derived contexts may override them.
		/// </summary>
		public virtual void StartBulkLoadState() {}

		public virtual void StopBulkLoadState( IStateElement rootElement ) {}

		public void UpdateScope(Lazy<DependencyScope> scope)
			=> _scope = scope;

		public bool CanReadRuleValues => _scope.Value.Engine.ShouldInstrument_RuleValues;

		public Common.Instrumentation.IHighResolutionTimer Timer => _scope.Value.Engine.Timer;
	}
}
