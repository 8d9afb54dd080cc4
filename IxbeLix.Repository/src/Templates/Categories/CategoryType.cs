/*
 * Kinds of category, serializable and numbered 0 to 28 in declaration order from RuleAppContext.
 * Appending a member keeps the existing numbers, while inserting one shifts every later member.
 */
using System;

namespace IxbeLix.Repository.Templates.Categories
{
	[Serializable]
	public enum CategoryType
	{
		RuleAppContext,
		EntityContext,
		FieldContext,
		CollectionContext,
		CollectionMemberContext,
		TemplateCategory,
		ValueListCategory,
		EndPointCategory,
		RuleSetCategory,
		EntityReferenceCategory,
		UIElementCategory,
		SqlQueryCategory,
		DeclareVariableCategory,
		ContextReference,
		ClassificationCategory,
		DataFolderCategory,
		ValueListItemCategory,
		FieldCategory,
		VocabularyCategory,
		PlaceholderCategory,
		RootCategory,
		AssignableFieldCategory,
		ValueListQueryCategory,
		UdfLibraryCategory,
		UdfDefCategory,
		RuleSetParameterCategory,
		DecisionCategory,
		DecisionInputCategory,
		DecisionOutputCategory,
	}
}
