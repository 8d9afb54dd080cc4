/*
 * Core contract for repository definitions: named, Guid-identified, a child with a parent,
 * disposable and change-notifying, with copying, rule-application lookup, an activity flag,
 * categories, attributes, comments and lookup by name.
 */
namespace IxbeLix.Repository
{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;

	public interface IRuleRepositoryDefBase : INamedGuid, IChild, IDisposable, INotifyPropertyChanged
	{
		IRuleRepositoryDefBase Copy();
		IRuleRepositoryDefBase CopyWithSameGuids();


		RuleApplicationDef GetRuleApp();
		RuleApplicationDef ThisRuleApp { get; }

		bool IsActive { get; set; }
		StringCollection AssignedCategories { get; set; }
		RuleRepositoryDefBase.DefMetadataCollectionCollection Attributes { get; set; }
		String Comments { get; set; }
		RuleRepositoryDefBase FindDef(String name);
	}
}
