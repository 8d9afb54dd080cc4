#region Using Directives

using System.Collections.Generic;
using IxbeLix.Repository;

#endregion

namespace IxbeLix.Runtime
{
	/// <summary>
	/// A parameter available to a function, rule, or action.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Use this interface to interact with the IxbeLix data model
	/// from withing .NET code.  An instance of this interface is passed
	/// to your methods that are attached to
	/// rules, actions, available functions, etc. Through this
	/// interface you can get references to
	/// Field 's, Collection 's, or Entity instances and manipulate them.
	/// </para>
	/// <para>
	/// This object provides access both to the rule application
	/// owning the current execution context.
	/// </para>
	/// </remarks>
	public interface IRuleExecutionContext
	{
		/// <summary>
		/// Reference to the running rule application.
		/// </summary>
		RuleApplicationDef RuleApplication { get; }

		/// <summary>
		/// Reference to the affected <see cref="Field" />, if any.
		/// </summary>
		Field Calc { get; }

		/// <summary>
		/// Reference that the executing rule definition.
		/// </summary>
		RuleElement RuleElement { get; }

		/// <summary>
		/// Reference to the most recently accessed schema element.
		/// </summary>
		Element SchemaElement { get; }

		/// <summary>
		/// Reference to the most entity nearest schema element.
		/// </summary>
		Entity Entity { get; }

		/// <summary>
		/// Reference to the executing rule set.
		/// </summary>
		RuleSet RuleSet { get; }

		/// <summary>
		/// Allows for dynamic and arbitrary key-value pairs to be set or read during processing.
		/// </summary>
		Dictionary<string, object> ContextProperties { get; }

		/// <summary>
		/// Return either a <see cref="Entity" /> by either an elemenId or instanceId.
		/// </summary>
		/// <param name="elementIdentifierOrInstanceId">
		/// The elementId or InstanceId property of an
		/// <see cref="Entity" /> instance.
		/// </param>
		/// <returns><see cref="Entity" /> instance associated with the specified elementId or instanceId</returns>
		Entity GetEntity(string elementIdentifierOrInstanceId);

		/// <summary>
		/// Return a <see cref="Element" /> by elementId.
		/// </summary>
		/// <param name="elementId"><see cref="SchemaElementDef.Id" /> property</param>
		/// <returns><see cref="Element" /> instance associated with the specified elementId</returns>
		Element GetElement(string elementId);

		/// <summary>
		/// Available function libraries.
		/// </summary>
		/// <remarks>
		/// No methods defined here, it's a place holder reference to an arbitrary library of functions.
		/// </remarks>
		object FunctionLibraries { get; }

		/// <summary>
		/// Inserts an <see cref="Entity" /> into the running rule application of a specified type.
		/// </summary>
		/// <param name="entityName">The name of the entity.</param>
		/// <returns>Instanced entity.</returns>
		Entity CreateEntity(string entityName);

		/// <summary>
		/// Create an <see cref="Entity" /> based on a schema type name.
		/// </summary>
		/// <remarks>
		/// Binds the <see cref="Entity" /> to an existing .NET type already loaded into the domain model assemblies.
		/// </remarks>
		Entity CreateEntity(string entityName, string assemblyQualifiedBoundTypeName);

		/// <summary>
		/// Destroys an existing entity instance.
		/// </summary>
		/// <remarks>
		/// Neither gracefully nor politely!
		/// </remarks>
		/// <param name="elementId">The elementId to kill.</param>
		void RemoveEntity(string elementId);

		/// <summary>
		/// Instantiates a <see cref="RuleSet" />  in template form, bound to the current
		/// entity context, that can be executed independently.
		/// </summary>
		/// <param name="ruleSetName">Name of the new rule set.</param>
		/// <returns>A new rule set instance.</returns>
		RuleSet CreateIndependentRuleSet(string ruleSetName);

		/// <summary>
		/// Return an overview of all Notifications in the rule application.
		/// </summary>
		/// <param name="activeOnly">Return only active notifications</param>
		/// <returns>A collection of all the notifications in the rule application, including inactive notifications if specified.</returns>
		Collection<Notification> GetNotifications(bool activeOnly);

		/// <summary>
		/// Return an overview of all Validations in the rule application.
		/// </summary>
		/// <param name="activeOnly">Return only active validations</param>
		/// <returns>A collection of all the validations in the rule application, including inactive validations if specified.</returns>
		Collection<Validation> GetValidations(bool activeOnly);

		/// <summary>
		/// Activates all rule sets assigned to a category.
		/// </summary>
		/// <param name="category">The category name.</param>
		void ActivateRuleSetsByCategory(string category);

		/// <summary>
		/// Deactivates all rule sets assigned to a category.
		/// </summary>
		/// <param name="category">The category name.</param>
		void DeactivateRuleSetsByCategory(string category);

		/// <summary>
		/// Activate a ruleset by its name.
		/// </summary>
		/// <param name="ruleSetPath">The custom path and name of the rule set for rule set identifier.</param>
		void ActivateRuleSets(string ruleSetPath);

		/// <summary>
		/// Deactivate a ruleset by its name.
		/// </summary>
		/// <param name="ruleSetPath">The custom path and name of the rule set for rule set identifier.</param>
		void DeactivateRuleSets(string ruleSetPath);

		/// <summary>
		/// Returns a collection of all entities used in the rule session.
		/// </summary>
		/// <returns>A collection of all entities used in the rule session.</returns>
		Collection<Entity> GetEntities();
	}
}
