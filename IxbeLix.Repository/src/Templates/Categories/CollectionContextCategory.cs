using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// A collection context with an optional member context name. Name and DisplayText are always
	/// equal.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class CollectionContextCategory : ContextCategory
	{
		/// <summary>
		/// This value is null when the single-name constructor is used.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		public readonly String MemberContextName;

		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public CollectionContextCategory() : base() { }
		/// <summary>
		/// Creates a context using the same name for the collection and the member context, use when you do not have impersonation support.
		/// </summary>
		public CollectionContextCategory(String name) : base(name, name) { }
		/// <summary>
		/// Creates a context with an impersonated member context name, use this when you have support for impersonation.
		/// </summary>
		public CollectionContextCategory(String name, String memberContextName) : this(name) { MemberContextName = memberContextName; }


		/// <summary>
		/// CollectionContextCategory serialization constructor.
		/// </summary>
		public CollectionContextCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			// A null value that was serialized is read back as null.
			MemberContextName = (String)info.GetValue("MemberContextName", typeof(String));
		}

		/// <summary>
		/// Serialization method implemention ISerializable.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("MemberContextName", MemberContextName);
		}
		/// <summary>
		/// The member context name is written after the base values and must be read in the same
		/// way.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.CollectionContext; }
		}
	}
}
