#region Using Directives

using IxbeLix.Repository;

#endregion

namespace IxbeLix.Runtime
{
	/// <summary>
	/// This provides a common interface for testable collection-like objects.
	/// </summary>
	internal interface ITestableCollection
	{
		/// <summary>
		/// Adds a new collection member and returns it.
		/// </summary>
		ITestableCollectionMember Add();

		/// <summary>
		/// Adds an existing entity collection member and returns it.
		/// </summary>
		ITestableCollectionMember Add(Entity existingEntity);

		/// <summary>
		/// Removes the specified collection member.
		/// </summary>
		void Remove(int index);

		/// <summary>
		/// Removes all collection members.
		/// </summary>
		void Clear();

		/// <summary>
		/// The number of items in the collection.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// The name of the collection.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Indicates whether or not this field should be displayed
		/// when testing in a UI or other manner.
		/// </summary>
		bool DisplayDuringTesting { get; }

		/// <summary>
		/// Returns a string indicating the collection's member type.
		/// </summary>
		string MemberDataTypeName { get; }

		/// <summary>
		/// Returns a string indicating the collection's data type.
		/// </summary>
		DataType CollectionDataType { get; }

		/// <summary>
		/// The RuleSession that this collection is connected to.
		/// The RuleSession can only be null if this is an independent
		/// Entity collection.
		/// </summary>
		RuleSession RuleSession { get; }

		/// <summary>
		/// Returns true if this collection is connected to a RuleSession.
		/// Unconnected testable collection-like objects exist when you create a new
		/// entity and then interact with its collections before firing up a RuleSession.
		/// </summary>
		bool IsConnectedToSession { get; }

		/// <summary>
		/// Gets the underlying schema element associated with the object.
		/// </summary>
		RuleRepositoryDefBase GetDef();
	}
}
