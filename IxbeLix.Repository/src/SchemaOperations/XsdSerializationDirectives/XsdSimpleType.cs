/*
 * Models an XSD simple type and ties XML Schema built-in types to the repository's DataType
 * values. A static table, filled once, maps each XsdDataType to a DataType. An instance resolves
 * its XsdDataType either from its own name in the XML Schema namespace or through BaseSimpleType,
 * and DataType reads the result through the table. CreateSimpleTypeCaches returns two fresh
 * dictionaries of lazily built built-in types, one keyed by qualified name and one by DataType,
 * and the two share the same Lazy objects. The Facets and GlobalElementNames lists start empty on
 * every new instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using IxbeLix.Common.Xml.Schema;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	[DebuggerDisplay("{DebuggerDisplayText}")]
	internal sealed class XsdSimpleType : XsdType
	{
		public bool IsList;
		public XsdDerivationMethod DerivationMethod;
		public List<XsdFacet> Facets;
		public List<XmlQualifiedName> GlobalElementNames;

		/// <summary>
		/// Lookup table from XsdDataType, cast to int, to the repository DataType, filled by the
		/// static constructor. Every XsdDataType that reaches DataType must have an index below the
		/// array length, or the indexer throws IndexOutOfRangeException; a slot not assigned below
		/// holds default(DataType).
		/// </summary>
		private static readonly DataType[] _ixbeLixDataTypes = new DataType[46];

		/// <summary>
		/// Collapses the schema built-ins into the repository's coarse types. All integer kinds map
		/// to Integer; float, double and decimal map to Number; date, gYear, gYearMonth, gMonth,
		/// gMonthDay and gDay map to Date; dateTime and time map to DateTime; boolean maps to
		/// Boolean. Every other listed type, including duration, the binary types, anyURI and
		/// QName, maps to String.
		/// </summary>
		private static void MapXsdDataTypesToRepositoryDataTypes()
		{
			_ixbeLixDataTypes[(int)XsdDataType.AnySimpleType] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.AnyType] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.Duration] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.QName] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.Notation] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.GMonth] = DataType.Date;
			_ixbeLixDataTypes[(int)XsdDataType.GDay] = DataType.Date;
			_ixbeLixDataTypes[(int)XsdDataType.GMonthDay] = DataType.Date;
			_ixbeLixDataTypes[(int)XsdDataType.DateTime] = DataType.DateTime;
			_ixbeLixDataTypes[(int)XsdDataType.Time] = DataType.DateTime;
			_ixbeLixDataTypes[(int)XsdDataType.Date] = DataType.Date;
			_ixbeLixDataTypes[(int)XsdDataType.GYear] = DataType.Date;
			_ixbeLixDataTypes[(int)XsdDataType.GYearMonth] = DataType.Date;
			_ixbeLixDataTypes[(int)XsdDataType.AnyURI] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.Boolean] = DataType.Boolean;
			_ixbeLixDataTypes[(int)XsdDataType.Base64Binary] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.HexBinary] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.Float] = DataType.Number;
			_ixbeLixDataTypes[(int)XsdDataType.Double] = DataType.Number;
			_ixbeLixDataTypes[(int)XsdDataType.String] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.Name] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.ID] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.NormalizedString] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.Language] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.NMTOKEN] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.NMTOKENS] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.NCName] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.IDREF] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.Token] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.ENTITY] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.ENTITIES] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.IDREFS] = DataType.String;
			_ixbeLixDataTypes[(int)XsdDataType.Decimal] = DataType.Number;
			_ixbeLixDataTypes[(int)XsdDataType.Long] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.Integer] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.UnsignedLong] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.Short] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.Int] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.Byte] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.UnsignedInt] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.PositiveInteger] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.NonPositiveInteger] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.NegativeInteger] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.UnsignedShort] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.UnsignedByte] = DataType.Integer;
			_ixbeLixDataTypes[(int)XsdDataType.NonNegativeInteger] = DataType.Integer;
		}

		/// <summary>
		/// Registers a Lazy under the name in the XML Schema namespace and returns that same Lazy,
		/// so the caller can also file it under a DataType. Nothing is built until Value is first
		/// read; when addFacets is given, it receives the fresh type and its result becomes Value.
		/// The indexer overwrites, so registering a name twice keeps the later Lazy.
		/// </summary>
		private static Lazy<XsdSimpleType> CacheQNameSimpleType(Dictionary<XmlQualifiedName, Lazy<XsdSimpleType>> cache, string name, string infoId, string qNameId, Func<XsdSimpleType, XsdSimpleType> addFacets = null)
		{
			Lazy<XsdSimpleType> value = addFacets == null
				? new Lazy<XsdSimpleType>(() => CreateBuiltInSimpleType(name, infoId, qNameId))
				: new Lazy<XsdSimpleType>(() => addFacets(CreateBuiltInSimpleType(name, infoId, qNameId)));
			cache[new XmlQualifiedName(name, "http://www.w3.org/2001/XMLSchema")] = value;
			return value;
		}

		/// <summary>
		/// The result has the schema-namespace name and Restriction, but no BaseSimpleType and no
		/// facets. IsPopulated is still true because of the namespace, and XsdDataType is resolved
		/// from the name rather than from a base.
		/// </summary>
		private static XsdSimpleType CreateBuiltInSimpleType(string name, string infoId, string qNameId)
		{
			XsdSimpleType type = new XsdSimpleType();
			type.QualifiedName = new XmlQualifiedName(name, "http://www.w3.org/2001/XMLSchema");
			type.DerivationMethod = XsdDerivationMethod.Restriction;
			return type;
		}

		/// <summary>
		/// Builds two new tables on each call, so separate calls never share type objects.
		/// cacheQName holds every built-in name registered below; cacheDT holds one representative
		/// built-in per DataType and shares its Lazy, so both routes give the same object. cacheDT
		/// uses Add, so a second entry for the same DataType would throw ArgumentException.
		/// </summary>
		internal static void CreateSimpleTypeCaches(out Dictionary<XmlQualifiedName, Lazy<XsdSimpleType>> cacheQName, out Dictionary<DataType, Lazy<XsdSimpleType>> cacheDT)
		{
			// These capacities are only starting sizes; the dictionaries grow if more entries are
			// added.
			cacheQName = new Dictionary<XmlQualifiedName, Lazy<XsdSimpleType>>(46);
			cacheDT = new Dictionary<DataType, Lazy<XsdSimpleType>>(6);

			CacheQNameSimpleType(cacheQName, "anySimpleType", "FF1307B0-C236-41AB-B167-6E088D3552EB", "06FEC392-D085-4763-86CA-E062D94FC3F2");
			CacheQNameSimpleType(cacheQName, "duration", "CD9CB6A3-DC62-472A-93FB-2C00451C3093", "E815C084-27B2-41A5-9D4E-4D312F7075C4");

			// Each cacheDT.Add wraps a registration, so the DataType entry and the name entry are
			// one Lazy: DateTime → dateTime, Date → date and, below, Boolean → boolean.
			cacheDT.Add(DataType.DateTime, CacheQNameSimpleType(cacheQName, "dateTime", "86470E2D-5159-4EE7-87BC-1959C1E91BAF", "B668C922-6E1C-4B37-8D41-B6AF2143F1D6"));
			CacheQNameSimpleType(cacheQName, "time", "BCF5D2FF-A2B5-4F16-91A1-206047B001A2", "868B78DB-73B3-4447-BB09-DCF6BC8750E4");
			cacheDT.Add(DataType.Date, CacheQNameSimpleType(cacheQName, "date", "4D33FF86-70CC-40F9-9B94-FEC1D03317CC", "993A77F3-8F92-4DCE-ABF4-C054381A21A5"));
			CacheQNameSimpleType(cacheQName, "gYear", "1527EAD6-354E-4A9D-BAF8-8F781FC72D8C", "6E301696-2317-4964-9D02-B30FA780711F");
			CacheQNameSimpleType(cacheQName, "gYearMonth", "BF71FF21-869B-44A0-AE9C-EB71B0B681F5", "CCDF08D5-491E-42A4-8972-5DEF78EB714F");
			CacheQNameSimpleType(cacheQName, "gMonth", "6A24CDD5-58ED-4672-91D3-9C91880B6E09", "1B6B932C-1FBD-4A11-8459-B1A3AF1091B6");
			CacheQNameSimpleType(cacheQName, "gMonthDay", "272567C7-26A4-4B2C-BDCC-E6788A5C9D1D", "A3B36EEF-CB99-4B39-8497-2B1C2A6CD49A");
			CacheQNameSimpleType(cacheQName, "gDay", "9B7B07FA-FA03-46B9-B6A8-1420EBEE9EC4", "1B97B3EB-E41E-4470-8B36-563AA68129C7");
			cacheDT.Add(DataType.Boolean, CacheQNameSimpleType(cacheQName, "boolean", "5089A90E-7C6A-4DB0-9F45-838D83C282D4", "A8AC8E65-630C-4C27-90F4-B8405A8A6110"));
			CacheQNameSimpleType(cacheQName, "base64Binary", "D2776F8E-0D55-4FF7-BA73-8E31BC1FB596", "A556805B-7AE5-41D9-A428-34A5A78E89D8");
			CacheQNameSimpleType(cacheQName, "hexBinary", "B6046A81-B8E5-4F8A-9BC3-C94B1058608A", "6E301889-D21D-44A3-BA07-BE14E0927532");
			CacheQNameSimpleType(cacheQName, "float", "2F8F710A-6031-4471-93DB-173A3EBAFF75", "7E014B85-0388-4949-972B-08C175961467");
			CacheQNameSimpleType(cacheQName, "double", "E841071C-2344-401F-94A7-9D4908DEE219", "07401FBF-3D7F-4185-8B42-70002E025597");

			CacheQNameSimpleType(cacheQName, "anyURI", "17894539-72DF-40B2-B7BC-21D2625F89BC", "E23C2D07-53C0-4FCB-A07A-F3506DCFDF72");
			CacheQNameSimpleType(cacheQName, "QName", "909316A9-B497-4421-BBBA-4ED31BB89651", "FA0A74AD-FEBF-4719-8554-A62BE8D6E780");
			CacheQNameSimpleType(cacheQName, "NOTATION", "79EF8EB3-ED93-4535-A917-B32076833372", "9E934060-5607-49D8-B020-EFC018F3F733");

			// String → string; other string-like names such as token or ID can be reached only by
			// name.
			cacheDT.Add(DataType.String, CacheQNameSimpleType(cacheQName, "string", "7B421281-DD51-41B5-AC3A-31C1FF79953F", "7D4995A8-B6CB-4C7C-BF7D-ED7BD34FC4D9"));
			CacheQNameSimpleType(cacheQName, "normalizedString", "E0A74F01-DFB7-4450-8EFF-CD5BA117CAD5", "719E8FA4-3FBD-432E-8CE4-AAB80550D37F");
			CacheQNameSimpleType(cacheQName, "token", "03ECE6FE-F7DE-4B90-8763-FD9212575654", "8549DC79-DC99-4B6A-804D-734B2ECB0229");
			CacheQNameSimpleType(cacheQName, "language", "938269B6-043A-4FD3-8D88-5D9A220FD6B7", "3DD2E653-B779-4702-8C0E-060482E4A775");
			CacheQNameSimpleType(cacheQName, "NMTOKEN", "DA233FEA-BB3E-4082-8CE0-3AF53BB80417", "DB801BC5-6AAA-4912-8522-2CC0704BFB98");
			CacheQNameSimpleType(cacheQName, "NMTOKENS", "FCE9BD62-066D-4DB3-8EB5-BAF61E4F6547", "8EAF2607-127B-4552-A9B4-DA32D31E2F0A");
			CacheQNameSimpleType(cacheQName, "Name", "A73385B8-828A-4447-B8C7-F7D67DB5F8A0", "7C0FEF74-FDBD-4E4B-B544-0C4344BFAF29");
			CacheQNameSimpleType(cacheQName, "NCName", "672DEA1F-15EB-471D-8D25-95017E2C9D64", "2E74F9C0-0A09-4A42-97A5-57EB3A851EC9");
			CacheQNameSimpleType(cacheQName, "ID", "47C2DD7D-8136-4224-A5A3-204DAAEE8462", "C04BD40B-5583-4EC0-83E8-019A688175F2");
			CacheQNameSimpleType(cacheQName, "IDREF", "F80C1D23-7D00-499F-AFBB-E490A431BB77", "57781DBC-0CBB-4F42-B7F9-FBB92CA42BFF");
			CacheQNameSimpleType(cacheQName, "IDREFS", "3B81C23D-CBB7-421A-B90B-00AA50B0E81D", "972F8D13-63D5-434E-80FC-0AD652D7DD5D");
			CacheQNameSimpleType(cacheQName, "ENTITY", "DF3CDDB1-2F04-4781-ABC5-D421EBF1F9C4", "DC631A63-A4F0-4F5E-BA2A-49E57EDEA529");
			CacheQNameSimpleType(cacheQName, "ENTITIES", "764AB61D-12CB-4D14-9943-EE2B62967321", "8070A41F-B614-46ED-8694-C632BFDFE8FA");

			// Number → decimal, even though float and double also map to Number in the static
			// table; integer and its signed subtypes here are reachable only by name.
			cacheDT.Add(DataType.Number, CacheQNameSimpleType(cacheQName, "decimal", "A0BFCBF3-D8FE-40E6-866A-45CCCE7D2527", "86B0E22E-DCCD-42DE-9F69-53991A28874B"));
			CacheQNameSimpleType(cacheQName, "integer", "4A091672-A839-4F63-8E8D-8EEE95D2070A", "4367475E-C0D6-436B-87B1-67468ABE1303");
			CacheQNameSimpleType(cacheQName, "nonPositiveInteger", "09408F80-2D65-4333-92BB-742A206CE3FA", "EB0EB892-8C06-457F-80B4-5B00E26BCEDF");
			CacheQNameSimpleType(cacheQName, "negativeInteger", "9E444D5A-BF9B-4D88-AEA8-706B0FA9BF36", "7C3D2F6B-12DF-4B97-B1F4-BA30D73B6F64");

			// Integer → long; the remaining integer kinds, signed and unsigned, are reachable only
			// by name.
			cacheDT.Add(DataType.Integer, CacheQNameSimpleType(cacheQName, "long", "7BEC909E-F4C6-44F6-9F6E-E75B6D5B86A3", "B2D3FD5E-FF49-41F0-B57E-29B474ECC06D"));
			CacheQNameSimpleType(cacheQName, "int", "DF5B0C38-BBB4-4747-8AC4-A979608E7B15", "B5994E61-C1A2-40C0-A769-9A6DD1A31254");
			CacheQNameSimpleType(cacheQName, "short", "561592F3-8567-4AC8-98EB-0B759F718DB0", "B0A0606A-49B3-4257-9D13-B0A76068024C");
			CacheQNameSimpleType(cacheQName, "byte", "2B952DB5-D7D3-45BE-A7CE-3B230C698A81", "ECF14AA5-495D-46B0-B6D9-E95F9AAEB5A1");
			CacheQNameSimpleType(cacheQName, "nonNegativeInteger", "BBBC05FD-DF64-49B8-94C6-586A9F923589", "10D44E0C-B7F2-4C1A-854F-232D570728B8");
			CacheQNameSimpleType(cacheQName, "positiveInteger", "09C77ADB-9638-45AB-BD98-ACF44A560DAA", "AFA934CB-7C1B-438B-9E67-6E7C69026F38");
			CacheQNameSimpleType(cacheQName, "unsignedLong", "1F5A114C-3444-4C26-86B7-EB260EEA0B36", "E0833666-0CC7-4367-A3CD-F41698CA18F1");
			CacheQNameSimpleType(cacheQName, "unsignedInt", "EDDBD732-B764-4796-A3CA-5279C28DD1A8", "2B8644C5-1BB7-4AC0-B272-1E74544DC822");
			CacheQNameSimpleType(cacheQName, "unsignedShort", "3CA0475C-608A-4B5D-9078-499A4A28DF17", "0C89B87D-3621-4F66-98A5-9902DD31319A");
			CacheQNameSimpleType(cacheQName, "unsignedByte", "C8601000-9AC1-4CF0-9032-43FA1FDEEE96", "367C7E10-4410-4946-AD9E-252C5E5224B3");
		}

		/// <summary>
		/// Runs before the class is first used, so an instance's DataType always reads a filled
		/// table.
		/// </summary>
		static XsdSimpleType()
		{
			MapXsdDataTypesToRepositoryDataTypes();
		}

		/// <summary>
		/// A new instance starts with empty, non-null lists, so facets and element names can be
		/// added right away; IsList and DerivationMethod keep their default values.
		/// </summary>
		public XsdSimpleType()
		{
			GlobalElementNames = new List<XmlQualifiedName>();
			Facets = new List<XsdFacet>();
		}

		public bool IsEnumeration
		{
			get
			{
				// Matches on the recorded type-name string, so one facet whose FacetTypeName
				// equals "XmlSchemaEnumerationFacet" is enough; an empty Facets list gives false.
				return Facets.Any(facet => facet.FacetTypeName == typeof(XmlSchemaEnumerationFacet).Name);
			}
		}

		/// <summary>
		/// Derives the coarse type through XsdDataType and the static table. For example, if the
		/// base chain resolves to XsdDataType.Long, the result is DataType.Integer; an unresolved
		/// type gives AnySimpleType and so String.
		/// </summary>
		public DataType DataType => _ixbeLixDataTypes[(int)XsdDataType]; 

		/// <summary>
		/// A null or empty qualified name counts as anonymous.
		/// </summary>
		public bool IsAnonymous => QualifiedName == null || QualifiedName.IsEmpty;

		public override bool HasSimpleContent => true;

		/// <summary>
		/// A type counts as populated once it has a base type or is itself named in the XML Schema
		/// namespace; an anonymous or user-named type with no base is not.
		/// </summary>
		public override bool IsPopulated => BaseSimpleType != null || (QualifiedName != null && XsdDirectiveNames.IsXmlSchemaNamespace(QualifiedName));

		public override XsdDataType XsdDataType
		{
			get
			{
				// TryGetXsdDataType takes this by ref; the value is returned only when that lookup
				// succeeds.
				XsdDataType xsdDataType = default(XsdDataType);
				// A name in the schema namespace is resolved by name alone: if the lookup fails,
				// control skips BaseSimpleType and returns AnySimpleType.
				if (QualifiedName != null && XsdDirectiveNames.IsXmlSchemaNamespace(QualifiedName))
				{
					if (XsdDataTypeSerializer.TryGetXsdDataType(QualifiedName.Name, ref xsdDataType))
					{
						return xsdDataType;
					}
				}
				else if (BaseSimpleType != null)
				{
					// User types take their base's result, walking the base chain until a built-in
					// name is reached.
					return BaseSimpleType.XsdDataType;
				}
				// Reached for an unrecognized built-in name or a type with no base; the static
				// table maps AnySimpleType to String.
				return XsdDataType.AnySimpleType;
			}
		}

		public override XsdDirectiveType Type => XsdDirectiveType.SimpleType;
	}
}
