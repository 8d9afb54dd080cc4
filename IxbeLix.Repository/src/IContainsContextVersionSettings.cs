/*
 * Contract for definitions with context version settings: a flag plus effective-date and
 * created-date field names.
 */
namespace IxbeLix.Repository
{
	using System.ComponentModel;

	public interface IContainsContextVersionSettings
	{
		/// <summary>
		/// Flag indicating the flow has version settings
		/// </summary>
		bool HasContextVersionSettings { get; set; }

		string VersionEffectiveDateFieldName { get; set; }

		/// <summary>
		/// Read-only companion flags, hidden from IntelliSense, sit beside each field-name
		/// property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool VersionEffectiveDateFieldNameSpecified { get; }

		string VersionCreatedDateFieldName { get; set; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool VersionCreatedDateFieldNameSpecified { get; }
	}

}
