namespace IxbeLix.Repository
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;
	using IxbeLix.Repository.Attributes;
	using IxbeLix.Repository.ValueLists;

	/// <summary>
	/// Implicit values run String = 0 through None = 9, and table = 10 simply continues that count.
	/// Values after table run on from 10, so valueList is 21. Inserting a member anywhere shifts
	/// every later value.
	/// </summary>
	[DataContract]
	public enum DataType
	{
		/// <summary>
		/// The data type is Text
		/// </summary>
		[EnumListDisplayItem("Text")]
		[EnumTypeEquivalent(typeof(String))]
		[EnumMember]
		String,

		/// <summary>
		/// The data type is Integer
		/// </summary>
		[EnumListDisplayItem()]
		[EnumTypeEquivalent(typeof(Int32))]
		[EnumMember]
		Integer,

		/// <summary>
		/// The data type is Date
		/// </summary>
		[EnumListDisplayItem()]
		[EnumTypeEquivalent(typeof(DateTime))]
		[EnumMember]
		Date,

		/// <summary>
		/// The data type is Date/Time
		/// </summary>
		[EnumListDisplayItem()]
		[EnumTypeEquivalent(typeof(DateTime))]
		[EnumMember]
		DateTime,

		/// <summary>
		/// The data type is Decimal
		/// </summary>
		[EnumListDisplayItem("Decimal")]
		[EnumTypeEquivalent(typeof(Decimal))]
		[EnumMember]
		Number,

		/// <summary>
		/// The data type is True/False
		/// </summary>
		[EnumListDisplayItem()]
		[EnumTypeEquivalent(typeof(Boolean))]
		[EnumMember]
		Boolean,

		/// <summary>
		/// The data type is Entity.
		/// </summary>
		[EnumListDisplayItem("Entity")]
		[EnumMember]
		Entity,

		/// <summary>
		/// The data type is Entity Reference
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		EntityReference,

		/// <summary>
		/// The data type is Complex
		/// </summary>
		[EnumMember]
		Complex,

		/// <summary>
		/// The data type is None
		/// </summary>
		[EnumMember]
		None,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use this only in v1.x to identify database connections ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		table = 10,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use DataType.Complex instead.  Use this only in v1.x to identify database connections ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		List,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use DataType.Complex instead.  Use this only in v1.x to identify database connections for 'List' source types ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		unknown,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use DataType.Complex instead.  Use this only in v1.x to identify database connections for 'List' source types ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		collection,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use DataType.Complex instead.  Use this only in v1.x to identify database connections for 'List' source types ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		ruleValueError,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use DataType.Complex instead.  Use this only in v1.x to identify database connections for 'List' source types ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		ruleValueVersion,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use DataType.Complex instead.  Use this only in v1.x to identify database connections for 'List' source types ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		ruleValueLiteral,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use DataType.Complex instead.  Use this only in v1.x to identify database connections for 'List' source types ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		sqlQuery,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use DataType.Entity instead.  Use this only in v1.x to identify database connections for 'List' source types ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		xmlDocument,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use this only in v1.x to identify database connections for 'List' source types ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		functionLibrary,

		/// <summary>
		/// Deprecated in v2.0.x.  Don't use this. Use DataType.Complex instead.  Use this only in v1.x to identify database connections for 'List' source types ixbelix application folders.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		udfLibrary,

		/// <summary>
		/// The data type is valueList.
		/// </summary>
		[EnumListDisplayItem("Option list")]
		[EnumTypeEquivalent(typeof(InlineValueListDef))]
		[EditorBrowsable(EditorBrowsableState.Never)]
		valueList,
	}
}
