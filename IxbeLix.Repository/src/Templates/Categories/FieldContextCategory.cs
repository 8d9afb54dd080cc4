using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category used to identify a field context and enable the ability to get to a field's members.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class FieldContextCategory : ContextCategory
	{
		#region Properties


		/// <summary>
		/// IxbeLix datatype of the field.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		public readonly DataType DataType;

		/// <summary>
		/// Unlike the other members, this value is not set by any constructor; it is filled only
		/// through the DataTypeEntityName setter or by deserialization.
		/// </summary>
		private string _dataTypeEntityName;

		/// <summary>
		/// This value is written and read through ISerializable so that it survives serialization
		/// along with the data type.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		public readonly bool IsCollection;
		#endregion

		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public FieldContextCategory() : base() { }
		/// <summary>
		/// FieldContextCategory constructor used by FieldDef.  Note this should be used by rule app during the get categories call.
		/// </summary>
		public FieldContextCategory(RuleAppCategory appCategory, FieldDef field) :
			this(appCategory.Name + "." + field.AuthoringElementPath, field.Guid, field.DataType, field.IsCollection)
		{ }

		/// <summary>
		/// FieldContextCategory base constructor
		/// </summary>
		public FieldContextCategory(String name, Guid id, DataType dataType, bool isCollection) : base(name, name)
		{
			// The id parameter is accepted but never stored.
			DataType = dataType;
			IsCollection = isCollection;
		}

		/// <summary>
		/// FieldContextCategory serialization constructor.
		/// </summary>
		public FieldContextCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			DataType = (DataType)info.GetValue("DataType", typeof(DataType));
			// The key must match the one written in GetObjectData exactly, or deserialization
			// fails.
			_dataTypeEntityName = (string)info.GetValue("_dataTypeEntityName", typeof(string));
			IsCollection = (bool)info.GetValue("IsCollection", typeof(bool));
		}

		/// <summary>
		/// Serialization method implemention ISerializable.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("DataType", DataType);
			info.AddValue("_dataTypeEntityName", _dataTypeEntityName);
			info.AddValue("IsCollection", IsCollection);
		}

		/// <summary>
		/// Because this setter is public, the category can be changed after it is created. The
		/// readonly fields cannot be changed.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		public string DataTypeEntityName
		{
			get { return _dataTypeEntityName; }
			set { _dataTypeEntityName = value; }
		}

		/// <summary>
		/// The name comes from the field's authoring element path with the rule application name in
		/// front, so nested fields get distinct names.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.FieldContext; }
		}
	}
}
