/*
 * Keeps per-loader lookup tables of built-in XSD types and shared empty placeholder values. The
 * constructor asks XsdSimpleType and XsdComplexType to build dictionaries whose values are Lazy
 * wrappers, so a built-in type is only constructed on its first lookup and is then reused by this
 * state object. Lookups go by DataType, by an IDataTypeInfo mapped onto a DataType, or by
 * qualified name; a key missing from the table yields null rather than an exception.
 */
using System;
using IxbeLix.Repository.Infos;
using System.Collections.Generic;
using System.Xml;
using IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives;

namespace IxbeLix.Repository.SchemaOperations
{
	internal sealed class XsdLoaderState
	{
		private readonly XmlQualifiedName _emptyQName;
		private readonly XsdModelGroup _emptyModelGroup;
		private readonly Dictionary<DataType, Lazy<XsdSimpleType>> _simpleTypeDataTypeCache;
		private readonly Dictionary<XmlQualifiedName, Lazy<XsdSimpleType>> _simpleTypeQNameCache;
		private readonly Dictionary<XmlQualifiedName, Lazy<XsdComplexType>> _complexTypeQNameCache;

		public XsdLoaderState()
		{
			XsdSimpleType.CreateSimpleTypeCaches(out _simpleTypeQNameCache, out _simpleTypeDataTypeCache);
			XsdComplexType.CreateComplexTypeCaches(out _complexTypeQNameCache);
			// A single empty name and a single empty model group are created here and returned by
			// every call to the two properties below, so callers share these instances.
			_emptyQName = new XmlQualifiedName(string.Empty, string.Empty);
			_emptyModelGroup = new XsdModelGroup();
		}

		public XmlQualifiedName EmptyXsdQualifiedName { get { return _emptyQName; } }
		public XsdModelGroup EmptyXsdModelGroup { get { return _emptyModelGroup; } }

		public XsdSimpleType GetCachedXsdSimpleType(DataType dataType)
		{
			Lazy<XsdSimpleType> simpleType;
			return _simpleTypeDataTypeCache.TryGetValue(dataType, out simpleType) ? simpleType.Value : null;
		}
		/// <summary>
		/// Flags are tested in a fixed order and the first true one decides, so an info reporting
		/// both IsDecimal and IsInteger maps to DataType.Number; if no flag is set the result is
		/// null.
		/// </summary>
		public XsdSimpleType GetCachedXsdSimpleType(IDataTypeInfo dataTypeInfo)
		{
			Lazy<XsdSimpleType> simpleType;
			if (dataTypeInfo.IsBoolean)
				return _simpleTypeDataTypeCache.TryGetValue(DataType.Boolean, out simpleType) ? simpleType.Value : null;
			if (dataTypeInfo.IsDate)
				return _simpleTypeDataTypeCache.TryGetValue(DataType.Date, out simpleType) ? simpleType.Value : null;
			if (dataTypeInfo.IsDateTime)
				return _simpleTypeDataTypeCache.TryGetValue(DataType.DateTime, out simpleType) ? simpleType.Value : null;
			if (dataTypeInfo.IsDecimal)
				return _simpleTypeDataTypeCache.TryGetValue(DataType.Number, out simpleType) ? simpleType.Value : null;
			if (dataTypeInfo.IsInteger)
				return _simpleTypeDataTypeCache.TryGetValue(DataType.Integer, out simpleType) ? simpleType.Value : null;
			if (dataTypeInfo.IsString)
				return _simpleTypeDataTypeCache.TryGetValue(DataType.String, out simpleType) ? simpleType.Value : null;
			return null;
		}

		public XsdSimpleType GetCachedXsdSimpleType(XmlQualifiedName qname)
		{
			Lazy<XsdSimpleType> simpleType;
			return _simpleTypeQNameCache.TryGetValue(qname, out simpleType) ? simpleType.Value : null;
		}

		/// <summary>
		/// CreateComplexTypeCaches adds only anyType to this table, so any other name returns null.
		/// </summary>
		public XsdComplexType GetCachedXsdComplexType(XmlQualifiedName qname)
		{
			Lazy<XsdComplexType> complexType;
			return _complexTypeQNameCache.TryGetValue(qname, out complexType) ? complexType.Value : null;
		}
	}
}
