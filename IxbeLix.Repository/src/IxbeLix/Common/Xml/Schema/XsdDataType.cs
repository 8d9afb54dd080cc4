namespace IxbeLix.Common.Xml.Schema
{
	/// <summary>
	/// The 46 built-in data types of XML Schema, numbered 0 to 45 so they can index arrays.
	/// XsdDataTypeSerializer knows the XML Schema name of each.
	/// </summary>
	public enum XsdDataType
	{
		AnyType = 0,
		AnySimpleType = 1,
		String = 2,
		Boolean = 3,
		Decimal = 4,
		Float = 5,
		Double = 6,
		Duration = 7,
		DateTime = 8,
		Time = 9,
		Date = 10,
		GYearMonth = 11,
		GYear = 12,
		GMonthDay = 13,
		GDay = 14,
		GMonth = 15,
		HexBinary = 16,
		Base64Binary = 17,
		AnyURI = 18,
		QName = 19,
		Notation = 20,
		NormalizedString = 21,
		Token = 22,
		Language = 23,
		NMTOKEN = 24,
		NMTOKENS = 25,
		Name = 26,
		NCName = 27,
		ID = 28,
		IDREF = 29,
		IDREFS = 30,
		ENTITY = 31,
		ENTITIES = 32,
		Integer = 33,
		NonPositiveInteger = 34,
		NegativeInteger = 35,
		Long = 36,
		Int = 37,
		Short = 38,
		Byte = 39,
		NonNegativeInteger = 40,
		UnsignedLong = 41,
		UnsignedInt = 42,
		UnsignedShort = 43,
		UnsignedByte = 44,
		PositiveInteger = 45
	}
}
