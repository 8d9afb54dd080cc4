using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Common.DataStructures.Dictionary;
using IxbeLix.Common.Utilities;


namespace IxbeLix.Repository.Utilities
{
	/// <summary>
	/// Dictionary of expressions.  All string expressions added to this collection are assumed to be in
	/// un-localized formula format are consequently translated to the invariant representation.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[Serializable]
	[XmlSchemaProvider("GetXmlSchema")]
	public class ExpressionDictionary : IDictionary<string, string>, IXmlSerializable
	{
		/// <summary>
		/// The wrapped dictionary holds every value in invariant form; only the typed Add, the
		/// indexer and TryGetValue convert, so Keys, Values, CopyTo and enumeration return
		/// invariant text.
		/// </summary>
		readonly IDictionary<string, string> InnerDictionary;
		/// <summary>
		/// The same object as InnerDictionary, cast once so XML reading and writing go straight to
		/// it without conversion.
		/// </summary>
		readonly IXmlSerializable serializable;

		/// <summary>
		/// Return the XSD schema representation of the serializable dictionary.
		/// </summary>
		/// <param name="set"></param>
		/// <returns></returns>
		public static XmlQualifiedName GetXmlSchema(XmlSchemaSet set)
		{
			// The schema comes from an embedded resource; its target namespace becomes the
			// namespace of the qualified type name returned below.
			var reader = Utility.GetResourceStreamByName("Resources.ExpressionDictionary.xsd");
			var schema = XmlSchema.Read(reader, null);
			set.XmlResolver = new XmlUrlResolver();
			set.Add(schema);
			return new XmlQualifiedName(typeof(ExpressionDictionary).Name, schema.TargetNamespace);
		}

		/// <summary>
		/// Returns null because the schema is supplied through the XmlSchemaProvider method
		/// instead.
		/// </summary>
		XmlSchema IXmlSerializable.GetSchema() => null;

		void IXmlSerializable.ReadXml(XmlReader reader) {
			serializable.ReadXml(reader);
		}

		void IXmlSerializable.WriteXml(XmlWriter writer) {
			serializable.WriteXml(writer);
		}

		/// <summary>
		/// Instantiate a new instance.
		/// </summary>
		public ExpressionDictionary()
		{
			// The serializer is cast from this instance, so the inner dictionary must implement
			// IXmlSerializable.
			InnerDictionary = new SerializableDictionary<string, string>();
			serializable = (IXmlSerializable)InnerDictionary;
		}

		private static KeyValuePair<string,string> ToInvariant(KeyValuePair<string,string> item) {
			var value = item.Value;
			var state = false;
			// The original text is passed as the source expression and the converted text comes
			// back through value; the state flag is not read afterwards.
			RuleRepositoryDefBase.SetSyntaxInvariant(ref value, ref state, FormulaParseFormat.Formula, item.Value);
			return new KeyValuePair<string,string>(item.Key, value);
		}
		private static string ToInvariant(string expression)
		{
			var value = expression;
			var state = false;
			RuleRepositoryDefBase.SetSyntaxInvariant(ref value, ref state, FormulaParseFormat.Formula, expression);
			return value;
		}

		private static string FromInvariant(string expression) {
			var value = expression;
			var state = false;
			// Unlike ToInvariant, this uses the return value of the call as the result.
			value = RuleRepositoryDefBase.GetSyntaxInvariant(ref value, ref state, FormulaParseFormat.Formula);
			return value;
		}

		#region Implementation of IEnumerable

		void ICollection<KeyValuePair<string, string>>.Add(KeyValuePair<string, string> item) {
			InnerDictionary.Add(ToInvariant(item));
		}

		/// <summary>
		/// Clear the dictionary.
		/// </summary>
		public void Clear() {
			InnerDictionary.Clear();
		}

		bool ICollection<KeyValuePair<string, string>>.Contains(KeyValuePair<string, string> item) {
			// Compares against the invariant form, so a pair matches only if its value converts to
			// the same stored text.
			return InnerDictionary.Contains(ToInvariant(item));
		}

		void ICollection<KeyValuePair<string, string>>.CopyTo(KeyValuePair<string, string>[] array, int arrayIndex) {
			InnerDictionary.CopyTo(array, arrayIndex);
		}

		bool ICollection<KeyValuePair<string, string>>.Remove(KeyValuePair<string, string> item) {
			// Removal of a pair likewise needs the value to match after conversion to invariant
			// form.
			return InnerDictionary.Remove(ToInvariant(item));
		}

		/// <summary>
		/// The number of keys/value pairs in the dictionary.
		/// </summary>
		public int Count => InnerDictionary.Count;

		bool ICollection<KeyValuePair<string, string>>.IsReadOnly => InnerDictionary.IsReadOnly;

		/// <summary>
		/// Return an enumerator for the collection.
		/// </summary>
		/// <returns></returns>
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
			return InnerDictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			// Delegates to the generic enumerator, so the pairs come back with invariant values,
			// not localized ones.
			return GetEnumerator();
		}
		#endregion

		#region Implementation of IDictionary
		/// <summary>
		/// Whether the key is contained in the dictionary.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool ContainsKey(string key) {
			return InnerDictionary.ContainsKey(key);
		}

		/// <summary>
		/// Add a key/value pair to the dictionary.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void Add(string key, string value) {
			InnerDictionary.Add(key, ToInvariant(value));
		}

		/// <summary>
		/// Attempt to remove value by key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool Remove(string key) {
			return InnerDictionary.Remove(key);
		}

		/// <summary>
		/// Attempt to get a value by key.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool TryGetValue(string key, out string value) {
			// On a miss value stays as TryGetValue set it and no conversion is done.
			if (InnerDictionary.TryGetValue(key, out value)) {
				value = FromInvariant(value);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Get/set a value by key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public string this[string key]
		{
			get { return FromInvariant(InnerDictionary[key]); }
			set { InnerDictionary[key] = ToInvariant(value); }
		}

		/// <summary>
		/// Collection of all the keys in the dictionary.
		/// </summary>
		public ICollection<string> Keys => InnerDictionary.Keys;

		/// <summary>
		/// Collection of all the values in the dictionary.
		/// </summary>
		public ICollection<string> Values => InnerDictionary.Values;

		#endregion
	}
}
