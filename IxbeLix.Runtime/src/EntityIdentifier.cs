/*
 * Parses and formats rooted "Name:key" identifiers and resolves them to runtime elements from
 * session state. FormatEntityIdString writes the form that TryParse reads back, and ForRoot builds
 * the instances. ToElement takes no parent, looks up the container by name and key, and then picks
 * the element kind by testing the container info in a fixed order. Context containers and
 * collections are resolved by parsing another element id and resolving that instead.
 */
using System;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// This step is always rooted, so it can only start a path; ParseRelativePath throws when its
	/// first segment parses as one.
	/// </summary>
	internal class EntityIdentifier : ElementIdentifierStep
	{
		#region Declarations

		private readonly string _name;
		private readonly int _entityKey;

		#endregion Declarations

		#region Parse

		/// <summary>
		/// Both the whole string and each part are trimmed, so " Order : 3 " gives name "Order" and
		/// key 3. "Order:x" and "a:b:1" return false. "Order:-2" parses, and ToElement rejects it
		/// later.
		/// </summary>
		public static bool TryParse(string entityIdString, out EntityIdentifier entityIdentifier)
		{
			// Requires exactly one colon with an integer after it, as in "Order:3"; anything else
			// fails.
			var entityParts = entityIdString.Trim().Split(':');
			int entityKey;
			if (entityParts.Length == 2 && int.TryParse(entityParts[1].Trim(), out entityKey))
			{
				entityIdentifier = EntityIdentifier.ForRoot(entityParts[0].Trim(), entityKey);
				return true;
			}
			entityIdentifier = null;
			return false;
		}

		#endregion Parse

		#region CTOR

		public static EntityIdentifier ForRoot(string name, int entityKey)
		{
			return new EntityIdentifier(name, entityKey);
		}

		private EntityIdentifier(string name, int entityKey)
		{
			_name = name;
			_entityKey = entityKey;
		}

		#endregion CTOR

		#region Methods

		public override bool IsRoot
		{
			get
			{
				return true;
			}
		}

		public override Element ToElement(Element parent, IElementContext context)
		{
			// A rooted identifier must begin resolution, so any parent means it sits mid-path.
			if (parent != null)
			{
				throw IntegrationExceptionFactory.ExpectingRelativeElementIdentifierButGotRooted();
			}
			// Entity keys start at 1, so smaller keys cannot resolve.
			if (_entityKey < 1)
			{
				throw IntegrationExceptionFactory.SDKUnableToResolvePath();
			}
			// Null is returned when no container has this name and key.
			var container = context.SessionState.GetContainer(_name, _entityKey);
			if (container == null)
			{
				throw IntegrationExceptionFactory.SDKUnableToResolvePath();
			}
			// A context object is not returned itself; its cached child's id is parsed and
			// resolved instead.
			if (container.ContainerInfo.ValueClass == ValueClass.ContextContainer)
			{
				var contextElement = ((IContextContainerInfo)container.ContainerInfo).ContextChildContainerFieldInfo;
				var element = (ContainerElement)container.GetElement(contextElement);
				var cachedId = element.GetCachedValue().GetElementId();
				var contextIdentifier = ElementIdentifier.Parse(cachedId);
				return contextIdentifier.ToElement(context);
			}
			else if (container.ContainerInfo.IsAuthoredEntity)
			{
				return new Entity(container.ContainerId, container.ContainerInfo, context);
			}
			else if (container.ContainerInfo.IsIndependentRuleSet)
			{
				// Only the container's first rule set is used.
				return new RuleSet(container.ContainerId, container.ContainerInfo.RuleSets.First(), context);
			}
			else if (container.ContainerInfo.IsDecision)
			{
				return new Decision(container.ContainerId, container.ContainerInfo, context);
			}
			else if ((container.ContainerInfo.ValueClass == ValueClass.Collection) ||
				(container.ContainerInfo.ValueClass == ValueClass.ComplexCollectionMemberContainer))
			{
				// Collections and members are resolved again through their own full element id
				// path.
				var identifier = ElementIdentifier.Parse(container.GetElementId());
				return identifier.ToElement(context);
			}
			else
			{
				// Any other container kind has no rooted element form.
				throw IntegrationExceptionFactory.SDKUnableToResolvePath();
			}
		}

		#endregion Methods

		#region Properties

		public override string Name
		{
			get
			{
				return _name;
			}
		}

		public int EntityKey
		{
			get
			{
				return _entityKey;
			}
		}

		#endregion Properties

		#region Formatters

		public override string ToString()
		{
			return FormatEntityIdString(_name, _entityKey);
		}

		public static string FormatEntityIdString(string name, int entityKey)
		{
			// Produces the "Name:key" form that TryParse reads back, e.g. "Order" and 3 give
			// "Order:3".
			return string.Format("{0}:{1}", name, entityKey);
		}

		#endregion
	}
}
