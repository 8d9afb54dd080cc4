using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// ContextCategories represent data contexts, meaning the have members that are either fields or 
	/// objects with fields.  Ixbelix designer, these were considered element containers that had the
	/// check next to it indicating you would a data context. 
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.KnownType(typeof(CollectionContextCategory))]
	[System.Runtime.Serialization.KnownType(typeof(EntityContextCategory))]
	[System.Runtime.Serialization.KnownType(typeof(FieldContextCategory))]
	[System.Runtime.Serialization.DataContract()]
	public abstract class ContextCategory : Category
	{
		/// <summary>
		/// Name of the category to be used when displaying in the UI.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		public readonly String DisplayText;

		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		protected ContextCategory() : base() { }


		/// <summary>
		/// Constructor providing category name and display text.
		/// </summary>
		protected ContextCategory(String name, String displayText)
			: base(name)
		{
			// DisplayText is kept separately from Name and is serialized along with it. Both
			// values are set to the same string by the constructors shown here.
			DisplayText = displayText;
		}

		/// <summary>
		/// ContextCategory serialization constructor.
		/// </summary>
		protected ContextCategory(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context) 
			: base(info, context)
		{
			// The serialization constructor reads DisplayText after base construction, in the same
			// order that GetObjectData writes it.
			DisplayText = (String)info.GetValue("DisplayText", typeof(String));
		}

		/// <summary>
		/// Serialization method implemention ISerializable.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// The base call must come first so that Name is written for the base serialization
			// constructor to read back.
			base.GetObjectData(info, context);
			info.AddValue("DisplayText", DisplayText);
		}
	}
}
