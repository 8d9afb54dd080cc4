using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// The <see cref="IRuleExecutionContext"/> handed to .NET code that runs for a rule, an action
	/// or a calculation. It works on the session through the element context it was made with.
	/// </summary>
	internal sealed class IntegrationContext : IRuleExecutionContext
	{
		private readonly IElementContext _context;
		private readonly Field _calc;
		private readonly RuleElement _ruleElement;
		private readonly Element _schemaElement;

		private IntegrationContext(IElementContext context, Field calc, RuleElement ruleElement, Element schemaElement)
		{
			_context = context;
			_calc = calc;
			_ruleElement = ruleElement;
			_schemaElement = schemaElement;
		}

		/// <summary>
		/// For a rule or action: the schema element is the one that owns the rule's container.
		/// </summary>
		public static IntegrationContext ForRule(IStateElement ruleReference, IElementContext context)
		{
			var schemaElement = ruleReference.Container.GetRootElement().ToSdkElement(context);
			return new IntegrationContext(context, null, ruleReference.ToSdkElement(context) as RuleElement, schemaElement);
		}

		/// <summary>
		/// For a calculation: the calculated field is also the schema element.
		/// </summary>
		public static IntegrationContext ForCalc(IStateElement calcReference, IElementContext context)
		{
			var calc = calcReference.ToSdkElement(context) as Field;
			return new IntegrationContext(context, calc, null, calc);
		}

		public RuleApplicationDef RuleApplication => _context.RuleAppInfo.GetRuleApplicationDef();

		public Field Calc => _calc;

		public RuleElement RuleElement => _ruleElement;

		public Element SchemaElement => _schemaElement;

		/// <summary>
		/// The schema element itself when it is an entity, else its nearest entity parent.
		/// </summary>
		public Entity Entity
		{
			get
			{
				var element = _schemaElement;
				while (element != null && !(element is Entity))
					element = element.Parent;
				return (Entity)element;
			}
		}

		/// <summary>
		/// The rule set the rule belongs to; null for a calculation.
		/// </summary>
		public RuleSet RuleSet
		{
			get
			{
				Element element = _ruleElement;
				while (element != null && !(element is RuleSet))
					element = element.Parent;
				return (RuleSet)element;
			}
		}

		/// <summary>
		/// The properties kept for the schema element, for as long as the session keeps them.
		/// </summary>
		public Dictionary<string, object> ContextProperties => _context.ContextProps[_schemaElement.ContextPropertiesKey];

		/// <summary>
		/// A live container id or instance id is tried first, then the value as an element path.
		/// </summary>
		public Entity GetEntity(string elementIdentifierOrInstanceId)
		{
			var container = _context.SessionState.GetContainer(elementIdentifierOrInstanceId);
			if (container == null)
				return (Entity)_context.GetElement(elementIdentifierOrInstanceId);

			return new Entity(container.ContainerId, container.ContainerInfo, _context);
		}

		public Element GetElement(string elementId)
		{
			return _context.GetElement(elementId);
		}

		/// <summary>
		/// The user-defined function libraries of the running rule application.
		/// </summary>
		public object FunctionLibraries => RuleApplication.UdfLibraries;

		public Entity CreateEntity(string entityName)
		{
			return _context.CreateEntity(entityName, null, EntityOrigin.RootSDK);
		}

		/// <summary>
		/// Creates an instance of the named .NET type and binds the new entity to it.
		/// </summary>
		public Entity CreateEntity(string entityName, string assemblyQualifiedBoundTypeName)
		{
			var boundValue = TypeUtils.CreateInstance(assemblyQualifiedBoundTypeName);
			return _context.CreateEntity(entityName, boundValue, EntityOrigin.RootSDK);
		}

		public void RemoveEntity(string elementId)
		{
			var entity = GetEntity(elementId);
			if (entity != null)
				entity.RemoveFromSession();
		}

		public RuleSet CreateIndependentRuleSet(string ruleSetName)
		{
			return _context.CreateIndependentRuleSet(ruleSetName);
		}

		public Collection<Notification> GetNotifications(bool activeOnly)
		{
			return new Collection<Notification>(_context.SessionState.GetNotifications(activeOnly));
		}

		public Collection<Validation> GetValidations(bool activeOnly)
		{
			return new Collection<Validation>(_context.SessionState.GetValidations(activeOnly));
		}

		public void ActivateRuleSetsByCategory(string category)
		{
			_context.SessionState.ActivateCategory(category, true, _context.Scope, _context.FrameId);
		}

		public void DeactivateRuleSetsByCategory(string category)
		{
			_context.SessionState.ActivateCategory(category, false, _context.Scope, _context.FrameId);
		}

		public void ActivateRuleSets(string ruleSetPath)
		{
			ActivateRuleSets(ruleSetPath, true);
		}

		public void DeactivateRuleSets(string ruleSetPath)
		{
			ActivateRuleSets(ruleSetPath, false);
		}

		/// <summary>
		/// The path names the rule set of a type, so the change applies to every instance of it.
		/// </summary>
		private void ActivateRuleSets(string ruleSetPath, bool activate)
		{
			var element = new AuthoredPath(ruleSetPath).Resolve(_context.RuleAppInfo);

			if (!element.IsRuleSet)
				throw new InvalidOperationException("Specified path does not identify a RuleSet.");

			_context.SessionState.ActivateRuleSet((IRuleSetInfo)element, activate, _context.Scope, _context.FrameId);
		}

		public Collection<Entity> GetEntities()
		{
			return new Collection<Entity>(_context.SessionState.GetContainers()
				.Where(container => container.ContainerInfo.ValueClass == ValueClass.EntityContainer)
				.Select(container => new Entity(container.ContainerId, container.ContainerInfo, _context))
				.ToArray());
		}
	}
}
