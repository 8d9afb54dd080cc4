/*
 * Describes where a test starts: the root entity or rule set name, the schema type of its data
 * state, how it runs, and which rule set it runs. The two Create overloads build a context from an
 * entity or from a rule set and also fill AvailableExecutionTypes. That array is kept in a plain
 * field and is not carried by Clone or checked by IsEquivalentTo. The schema type is Heterogeneous
 * when a temporary-state entity field draws on a different schema endpoint than the root entity,
 * and Single otherwise.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Regression;
using System.Xml.Serialization;
using System.Collections.Generic;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Regression.Utility;

namespace IxbeLix.Repository.Regression
{
	[XmlTypeAttribute(Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public sealed class TestContextDef
	: IdentifiedDefBase
	{
		/// <summary>
		/// Set only by the Create overloads; contexts made with the parameterless constructor or
		/// Clone leave it null.
		/// </summary>
		private TestExecutionType[] _availableExecutionTypes;

		private static ISchemaEndPoint GetSchemaEndPoint(EntityDef entity)
		{
			// The endpoint is the parent of the entity's external schema definition. It is null
			// when the entity has no external schema.
			return entity.ExternalSchemaEntityDef == null ? null : (ISchemaEndPoint)entity.ExternalSchemaEntityDef.Parent;
		}

		private static DataStateSchemaType GetSchemaType(RuleRepositoryDefBase def)
		{
			// A rule set is measured by its ancestor entity. A rule set with no entity ancestor
			// gives Single.
			EntityDef rootEntity;
			if (def is RuleSetDef)
				rootEntity = ((RuleSetDef)def).GetAncestor<EntityDef>();
			else
				rootEntity = (EntityDef)def;

			if (rootEntity == null)
				return DataStateSchemaType.Single;

			var rootEntitySchema = GetSchemaEndPoint(rootEntity);

			// check for temporary entities
			// if any are from different schemas, schema type is Heterogenous
			foreach (FieldDef field in rootEntity.Fields)
			{
				// Only entity-typed fields held in temporary state are checked. Endpoints are
				// compared by reference, so a root with no schema and a temporary entity with one
				// counts as Heterogeneous.
				if (field.IsAnEntityDataType && field.StateLocation == StateLocation.TemporaryState)
				{
					// Looks up the field's entity type by name in the owning rule application.
					var tempEntitySchema = GetSchemaEndPoint(def.GetRuleApp().Entities[field.DataTypeEntityName]);
					if (tempEntitySchema != rootEntitySchema)
						return DataStateSchemaType.Heterogeneous;
				}
			}
			return DataStateSchemaType.Single;
		}

		internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
		{
		}


		public TestContextDef()
		{
		}

		public static TestContextDef Create(EntityDef entityDef)
		{
			// ApplyRules is always offered, and EntityRuleSet is added when the entity has at
			// least one rule set. ExecuteRuleSetName is left unset, and the context starts in
			// ApplyRules mode.
			var result = new TestContextDef();
			var availableExecutionTypes = new List<TestExecutionType>();
			var ruleSets = entityDef.GetRuleSets();
			// if there are rule sets, add the Execute Rule Set type
			if (ruleSets.Length > 0)
			{
				availableExecutionTypes.Add(TestExecutionType.ApplyRules);
				availableExecutionTypes.Add(TestExecutionType.EntityRuleSet);
			}
			else
			{
				availableExecutionTypes.Add(TestExecutionType.ApplyRules);
			}
			result._availableExecutionTypes = availableExecutionTypes.ToArray();

			result.RootContextName = entityDef.Name;

			result.RootContextSchemaType = GetSchemaType(entityDef);

			// Default to ApplyRules
			result.ExecutionType = TestExecutionType.ApplyRules;

			return result;
		}

		/// <remarks>
		/// Possible name conflicts exist between entity rule set names and independent rule set names. 
		/// We can't match by name only because an entity rule set and an independent rule set could have the same name.
		/// This special method is provided as a shortcut so that context creation will work as expected.
		/// </remarks>
		public static TestContextDef Create(RuleSetDef ruleSetDef)
		{
			// Only EntityRuleSet is offered. An independent rule set is its own root, and any
			// other rule set is rooted at its owning entity. Explicit rule sets run directly as
			// EntityRuleSet, while other fire modes run through ApplyRules.
			var result = new TestContextDef();

			result._availableExecutionTypes = new[] { TestExecutionType.EntityRuleSet };

			result.RootContextName = ruleSetDef.IsIndependent ? ruleSetDef.Name : ruleSetDef.GetAncestor<EntityDef>().Name;

			result.RootContextSchemaType = GetSchemaType(ruleSetDef);

			result.ExecuteRuleSetName = ruleSetDef.Name;
			
			if (ruleSetDef.FireMode == RuleSetFireMode.Explicit)
				result.ExecutionType = TestExecutionType.EntityRuleSet;
			else
				result.ExecutionType = TestExecutionType.ApplyRules;

			return result;
		}

		internal TestContextDef Clone()
		{
			// AvailableExecutionTypes is not copied, so the clone's array is null.
			return new TestContextDef
			{
				RootContextName = this.RootContextName,
				RootContextSchemaType = this.RootContextSchemaType,
				ExecutionType = this.ExecutionType,
				ExecuteRuleSetName = this.ExecuteRuleSetName
			};
		}

		internal bool IsEquivalentTo(TestContextDef def)
		{
			return this.RootContextName == def.RootContextName
				&& this.RootContextSchemaType == def.RootContextSchemaType
				&& this.ExecutionType == def.ExecutionType
				&& this.ExecuteRuleSetName == def.ExecuteRuleSetName;
		}

		public string RootContextName
		{
			get { return this.GetValue<string>("RootContextName"); }
			set { this.SetValue<string>("RootContextName", value); }
		}

		public DataStateSchemaType RootContextSchemaType
		{
			get { return this.GetValue<DataStateSchemaType>("RootContextSchemaType"); }
			set { this.SetValue<DataStateSchemaType>("RootContextSchemaType", value); }
		}

		public TestExecutionType ExecutionType
		{
			get { return this.GetValue<TestExecutionType>("ExecutionType"); }
			set { this.SetValue<TestExecutionType>("ExecutionType", value); }
		}

		public string ExecuteRuleSetName
		{
			get { return this.GetValue<string>("ExecuteRuleSetName"); }
			set { this.SetValue<string>("ExecuteRuleSetName", value); }
		}

		/// <summary>
		/// Null for contexts not produced by Create.
		/// </summary>
		public TestExecutionType[] AvailableExecutionTypes
		{
			get { return _availableExecutionTypes; }
		}
	}
}
