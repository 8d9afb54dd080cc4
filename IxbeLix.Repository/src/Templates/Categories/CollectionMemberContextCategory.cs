using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category representing a collection member context.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class CollectionMemberContextCategory : Category
	{
		/// <summary>
		/// Name the category to be used when displaying in the UI
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		public readonly String DisplayText;

		/// <summary>
		/// Name of the context to impersonate.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		public readonly String ImpersonatedContextName;

		/// <summary>
		/// Default Constructor used for CollectionMemberContextCategory.
		/// </summary>
		public CollectionMemberContextCategory() : base() { }

		/// <summary>
		/// Constructor for constructing a collection category that an impersonation context.
		/// </summary>
		public CollectionMemberContextCategory(String memberContextName, String impersonatedContextName) : base(memberContextName)
		{
			// DisplayText is always the member context name itself.
			DisplayText = memberContextName;
			ImpersonatedContextName = impersonatedContextName;
		}
		/// <summary>
		/// CollectionMemberContextCategory serialization constructor.
		/// </summary>
		public CollectionMemberContextCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			DisplayText = (String)info.GetValue("DisplayText", typeof(String));
			ImpersonatedContextName = (String)info.GetValue("ImpersonatedContextName", typeof(String));
		}
		/// <summary>
		/// Serialization method implemention ISerializable.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("DisplayText", DisplayText);
			info.AddValue("ImpersonatedContextName", ImpersonatedContextName);
		}
		/// <summary>
		/// Unlike CollectionContextCategory, this class derives from Category directly and keeps
		/// its own DisplayText, so it is not a ContextCategory.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.CollectionMemberContext; }
		}
	}
}
