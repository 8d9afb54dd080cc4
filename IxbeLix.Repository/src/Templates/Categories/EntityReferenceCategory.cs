/*
 * Names a reference to an entity as the rule app's name, a dot, and an entity name taken from
 * whichever source is passed: an entity or decision by its own name, or a field, decision field or
 * variable by the entity type name it carries. An EntityDef named "Loan" and a field whose
 * DataTypeEntityName is "Loan" therefore both produce "App.Loan" and the same HashCode.
 */
using System;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category representing a reference to an entity
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class EntityReferenceCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public EntityReferenceCategory() : base() { }
		/// <summary>
		/// EntityReferenceCategory constructor
		/// </summary>
		public EntityReferenceCategory(RuleAppCategory appCategory, EntityDef referencedEntity) : base(appCategory.Name + "." + referencedEntity.Name) { }
		/// <summary>
		/// EntityReferenceCategory constructor
		/// </summary>
		public EntityReferenceCategory(RuleAppCategory appCategory, FieldDef referenceField)
			: base(appCategory.Name + "." + referenceField.DataTypeEntityName) { }

		/// <summary>
		/// Uses the decision field's entity type name, not the field's own name.
		/// </summary>
		public EntityReferenceCategory(RuleAppCategory appCategory, DecisionFieldDef referenceField) : base(appCategory.Name + "." + referenceField.DataTypeEntityName) { }
		/// <summary>
		/// A decision is referenced by its own name, which gives the same string that
		/// EntityContextCategory builds for that decision.
		/// </summary>
		public EntityReferenceCategory(RuleAppCategory appCategory, DecisionDef referenceDecision) : base(appCategory.Name + "." + referenceDecision.Name) { }
		/// <summary>
		/// EntityReferenceCategory constructor
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public EntityReferenceCategory(RuleAppCategory appCategory, IVariableDef referenceVariable)
			: base(appCategory.Name + "." + referenceVariable.DataTypeEntityName) { }
		/// <summary>
		/// Uses the same naming as the IVariableDef overload, taking the entity type name of the
		/// declare-variable action.
		/// </summary>
		public EntityReferenceCategory(RuleAppCategory appCategory, DeclareVariableActionDef referenceVariable)
			: base(appCategory.Name + "." + referenceVariable.DataTypeEntityName) { }

		/// <summary>
		/// EntityReferenceCategory serialization constructor.
		/// </summary>
		public EntityReferenceCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }

		public override CategoryType CategoryType
		{
			get { return CategoryType.EntityReferenceCategory; }
		}
	}
}
