using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category to tag and organize templates to easily find templates in response to a GetCategories call. 
	/// Templates can be tagged arbitrarily.
	/// </summary>
	[System.Runtime.Serialization.DataContract()]
	[System.Serializable()]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class TemplateCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public TemplateCategory() : base() { }
		/// <summary>
		/// TemplateCategory constructor
		/// </summary>
		public TemplateCategory(string name): base(name) { }

		/// <summary>
		/// TemplateCategory serialization constructor.
		/// </summary>
		public TemplateCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }

		/// <summary>
		/// Creates a category named after the full name of the type.
		/// </summary>
		public static TemplateCategory FromType(Type type)
		{
			// A null type throws here. Generic types produce their full assembly-qualified
			// argument names.
			return new TemplateCategory(type.FullName);
		}

		/// <summary>
		/// Creates a category for each of the strings.
		/// </summary>
		public static TemplateCategory[] FromStrings(string[] criteria)
		{
			// The output array has the same length as the input, so an empty input returns an
			// empty array and a null input throws. Null entries become categories that throw when
			// their hash is computed.
			TemplateCategory[] templateCriteria = new TemplateCategory[criteria.Length];
			for (int i = 0; i < templateCriteria.Length; i++)
				templateCriteria[i] = new TemplateCategory(criteria[i]);

			return templateCriteria;
		}

		/// <summary>
		/// Template categories use any name that is given to them, with no fixed structure.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.TemplateCategory; }
		}
	}
}
