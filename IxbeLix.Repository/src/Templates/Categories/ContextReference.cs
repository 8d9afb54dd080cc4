using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category for Context reference
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class ContextReference : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public ContextReference()
			: base()
		{
		}
		/// <summary>
		/// Constructor providing category name.
		/// </summary>
		public ContextReference(String name)
			: base(name)
		{
		}

		/// <summary>
		/// ContextReference serialization constructor.
		/// </summary>
		public ContextReference(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{ }

		/// <summary>
		/// The name is taken exactly as it is given, so it has to match the name of the context
		/// category that it refers to.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.ContextReference; }
		}
	}
}
