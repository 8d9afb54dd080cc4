#region Using Directives

using IxbeLix.Repository;

#endregion

namespace IxbeLix.Runtime
{
	/// <summary>
	/// This provides a common interface for "field" objects that
	/// can be used during testing.  We can't directly reference
	/// the Field class in the Runtime assembly, since the testing
	/// code will need to work via the Remote wrapper classes.
	/// </summary>
	internal interface ITestableField
	{
		/// <summary>
		/// The id of the schema element.
		/// </summary>
		string ElementId { get; }

		/// <summary>
		/// Returns whether or not the field has been registered with a RuleSession.
		/// A field that has not been bound to a RuleSession will be unable to access
		/// its value.
		/// </summary>
		bool IsConnectedToSession { get; }

		/// <summary>
		/// Accesses the field's value.
		/// </summary>
		ElementValue Value { get; set; }

		/// <summary>
		/// Indicates whether or not the field has a null value.
		/// </summary>
		bool IsNull { get; }

		/// <summary>
		/// The data type for the field.
		/// </summary>
		DataType DataType { get; }

		/// <summary>
		/// The type name for an entity.
		/// </summary>
		string DataTypeEntityName { get; }

		/// <summary>
		/// The RuleSession that this field is currently bound to.
		/// </summary>
		RuleSession RuleSession { get; }

		/// <summary>
		/// Returns true if the field can have its value edited in the UI during testing.
		/// </summary>
		bool DisplayDuringTesting { get; }

		/// <summary>
		/// Indicates whether or not the field is considered valid.
		/// </summary>
		bool IsValid { get; }

		/// <summary>
		/// Indicates whether or not this field is calculated.
		/// </summary>
		bool IsCalculated { get; }

		/// <summary>
		/// Returns a collection of validations that affect this field.
		/// </summary>
		Collection<Validation> GetValidations();

		/// <summary>
		/// Returns true if fields of this type can be used in
		/// the regression tester.
		/// </summary>
		bool SupportsRegressionTester { get; }

		/// <summary>
		/// Returns true if this field is read-only; i.e. this field is calculated,
		/// or has its value restored using MapSessionToDomain().
		/// </summary>
		bool IsReadOnly { get; }
	}
}
