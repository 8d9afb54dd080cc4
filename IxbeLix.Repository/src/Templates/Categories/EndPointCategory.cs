using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category representing an end point
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class EndPointCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public EndPointCategory() : base() { }
		/// <summary>
		/// EndPointCategory serialization constructor.
		/// </summary>
		public EndPointCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// Only the default and serialization constructors exist, so an end point category always
		/// starts with an empty name unless it is deserialized.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.EndPointCategory; }
		}
	}
}
