/*
 * Reads and writes CRM source metadata kept on rule application, entity and field definitions.
 * This covers whether a definition came from a CRM schema, its source names and data type, and
 * relationship settings such as auto load, auto save, lookup field and join table names. Most
 * settings come as a getter and setter pair.
 */
using IxbeLix.Annotations;
using IxbeLix.Repository;

namespace IxbeLix.Runtime.SDK.Mapping
{
	/// <summary>
	/// Defines access to CRM schema metadata settings on rule application definitions.
	/// </summary>
	public interface ICrmSchemaMetadataProvider
	{
		void UpdateLastUpdatedDateTime(RuleApplicationDef ruleAppDef);

		bool GetIsRuleAppAssociatedWithCrmSchema(RuleApplicationDef ruleAppDef);
		void SetIsRuleAppAssociatedWithRuleAppSchema(RuleApplicationDef ruleAppDef, bool value);

		bool IsCrmSourcedDef(RuleRepositoryDefBase def);

		/// <summary>
		/// May return null, as the CanBeNull annotation marks.
		/// </summary>
		[CanBeNull]
		string GetCrmSourceName(RuleRepositoryDefBase def);

		bool IsCrmSourcedEntity(EntityDef entityDef);

		/// <summary>
		/// May return null, as the CanBeNull annotation marks.
		/// </summary>
		[CanBeNull]
		string GetCrmSourceEntityName(EntityDef entityDef);
		void SetCrmSourceEntityName(EntityDef entityDef, string value);
		void DisassociateFromCrm(EntityDef entityDef);

		bool IsCrmSourcedField(FieldDef fieldDef);
		void DisassociateFromCrm(FieldDef fieldDef);

		string GetCrmSourceFieldName(FieldDef fieldDef);
		void SetCrmSourceFieldName(FieldDef fieldDef, string value);

		string GetCrmFieldDataType(FieldDef fieldDef);
		void SetCrmFieldDataType(FieldDef fieldDef, string value);

		/// <summary>
		/// Auto load and auto save are separate flags, each with its own getter and setter.
		/// </summary>
		bool IsCrmSourcedRelationship(FieldDef fieldDef);
		void SetCrmRelationshipAutoLoad(FieldDef fieldDef, bool value);
		bool GetCrmRelationshipAutoLoad(FieldDef fieldDef);

		void SetCrmRelationshipAutoSave(FieldDef fieldDef, bool value);
		bool GetCrmRelationshipAutoSave(FieldDef fieldDef);

		string GetCrmRelationshipName(FieldDef fieldDef);
		void SetCrmRelationshipName(FieldDef fieldDef, string value);

		bool IsCrmSourcedLookupField(FieldDef fieldDef);

		string GetCrmSourcedLookupFieldRelatedEntityType(FieldDef fieldDef);
		void SetCrmSourcedLookupFieldRelatedEntityType(FieldDef fieldDef, string value);


		/// <summary>
		/// These relationship settings take the base definition type rather than EntityDef or
		/// FieldDef.
		/// </summary>
		void SetCrmSourcedRelationshipLookupFieldName(RuleRepositoryDefBase entity, string value);
		void SetCrmSourcedManyToManyRelationshipJoinTableName(RuleRepositoryDefBase entity, string value);
		void SetCrmSourcedManyToManyRelationshipParentFieldName(RuleRepositoryDefBase entity, string value);
		void SetCrmSourcedManyToManyRelationshipChildFieldName(RuleRepositoryDefBase entity, string value);

		string GetCrmSourcedRelationshipLookupFieldName(RuleRepositoryDefBase entity);
		string GetCrmSourcedManyToManyRelationshipJoinTableName(RuleRepositoryDefBase entity);
		string GetCrmSourcedManyToManyRelationshipParentFieldName(RuleRepositoryDefBase entity);
		string GetCrmSourcedManyToManyRelationshipChildFieldName(RuleRepositoryDefBase entity);
	}
}
