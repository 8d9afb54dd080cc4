/*
 * Holds an ordered, versioned list of metric properties that is compared by value and round-trips
 * through JSON. Properties come from the constructor or from Add, and a cached hash code is kept
 * in step with the list. Equality checks the version, then each property by position. WriteJson
 * and GetJson serialize through the Newtonsoft attributes on the class, while FromJson walks the
 * token stream by hand to build a new schema. The static GetOrderedMetricElements picks the metric
 * value infos out of a container in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using Newtonsoft.Json;

namespace IxbeLix.Runtime.Engine.State
{
	public sealed class MetricSchema : IEquatable<MetricSchema>
	{
		/// <summary>
		/// These names are shared by the JsonProperty attributes and the hand-written reader in
		/// FromJson, so renaming one changes both the written format and the accepted one.
		/// </summary>
		private const string VersionProp = "version";
		private const string PropertiesProp = "properties";
		
		/// <summary>
		/// <list type="number">
		/// <item>Initial schema version</item>
		/// </list>
		/// </summary>
		public const int CurrentVersion = 1;

		/// <summary>
		/// Position matters here: the indexer, enumeration and Equals all depend on the order of
		/// this list.
		/// </summary>
		private readonly List<MetricProperty> _properties;
		/// <summary>
		/// Returned as is by GetHashCode, so any code that changes _properties must recompute it,
		/// as Add does.
		/// </summary>
		private int _hashcode;

		internal MetricSchema(IEnumerable<MetricProperty> properties) : this(properties, CurrentVersion)
		{
		}

		private MetricSchema(IEnumerable<MetricProperty> properties, int version)
		{
			// The input is copied, so later changes to the caller's sequence do not reach the
			// schema.
			_properties = new List<MetricProperty>(properties);
			// The hash is computed at construction and recomputed when Add appends a property.
			_hashcode = HashCodeUtility.GetCompositeHashCode(_properties.ToArray());
			_hashcode = HashCodeUtility.CombinePersistableHashCode(_hashcode, Version);
			Version = version;
		}

		internal void Add(MetricProperty property)
		{
			_properties.Add(property);
			// Combined with the same default version value the constructor uses, so the result
			// matches a schema built with these properties at once.
			_hashcode = HashCodeUtility.CombinePersistableHashCode(
				HashCodeUtility.GetCompositeHashCode(_properties.ToArray()), default(int));
		}

		/// <summary>
		/// Yields lazily in two groups: first the non-system fields that are metrics, then the
		/// values that are both rule elements and metrics. Each group is sorted on its own by
		/// RightHandElementId, so a field with id 5 still comes before a rule value with id 2.
		/// </summary>
		internal static IEnumerable<IValueInfo> GetOrderedMetricElements(IContainerInfo containerInfo)
		{
			foreach (var info in containerInfo.NonSystemFields.OrderBy(info => info.RightHandElementId))
			{
				if (info.IsMetric)
				{
					yield return info;
				}
			}

			foreach (var info in containerInfo.Values.OrderBy(info => info.RightHandElementId))
			{
				if (info.IsRuleElement && info.IsMetric)
				{
					yield return info;
				}
			}
		}

		public MetricProperty this[int index]
		{
			get { return _properties[index]; }
		}

		/// <summary>
		/// Left out of the JSON because it is derived from Properties.
		/// </summary>
		[JsonIgnore]
		public int PropertyCount
		{
			get { return _properties.Count; }
		}

		[JsonProperty(PropertiesProp)]
		public IEnumerable<MetricProperty> Properties
		{
			get { return _properties; }
		}

		[JsonProperty(VersionProp)]
		public int Version { get; private set; }

		public IEnumerator<MetricProperty> GetEnumerator()
		{
			return _properties.GetEnumerator();
		}

		public override int GetHashCode()
		{
			return _hashcode;
		}

		public override bool Equals(object obj)
		{
			var other = obj as MetricSchema;
			return other != null && Equals(other);
		}

		public bool Equals(MetricSchema other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			if (Version != other.Version) return false;
			// Properties are compared pairwise by index, so two schemas holding the same
			// properties in a different order are not equal.
			if (_properties.Count != other._properties.Count) return false;
			for (int i = 0; i < _properties.Count; i++)
			{
				if (!_properties[i].Equals(other._properties[i])) return false;
			}
			return true;
		}

		public void WriteJson(TextWriter writer)
		{
			// A default serializer is used, so the output is shaped only by the JsonProperty and
			// JsonIgnore attributes.
			var serializer = new JsonSerializer();
			serializer.Serialize(writer, this);
		}

		public string GetJson()
		{
			var stringBuilder = new StringBuilder();
			// The writer is disposed before the builder is read, so everything written is in the
			// returned string.
			using (var writer = new StringWriter(stringBuilder))
			{
				WriteJson(writer);
			}
			return stringBuilder.ToString();
		}

		public static MetricSchema FromJson(TextReader reader)
		{
			// Reads tokens as a flat state machine. propName remembers the last property name
			// seen, and each scalar token is interpreted according to it.
			List<MetricProperty> metricProperties = null;
			int version = -1;
			using (var jsonReader = new JsonTextReader(reader))
			{
				var propName = "";
				string name = null;
				DataType type = DataType.None;
				bool isRule = false;
				int propIndex = -1;

				while (jsonReader.Read())
				{
					switch (jsonReader.TokenType)
					{
						case JsonToken.StartArray:
							// Only an array under "properties" creates the list, and other arrays
							// are ignored.
							if (propName.Equals(PropertiesProp))
							{
								metricProperties = new List<MetricProperty>();
							}
							break;
						case JsonToken.PropertyName:
							propName = jsonReader.Value.ToString();
							break;
						case JsonToken.String:
							if (propName.Equals("name")) name = jsonReader.Value.ToString();
							else if (propName.Equals("type") && !Enum.TryParse(jsonReader.Value.ToString(),
								out type))
							{
								throw new JsonSerializationException(
									String.Format("Unexpected data type for '{0}': '{1}'", "type", jsonReader.Value));
							}
							break;
						// The Boolean isRule token closes a property entry: the name, type and id
						// read so far become one MetricProperty, and then the accumulators are
						// reset. So isRule must come after the other fields of its object, e.g.
						// {"name":"a","type":…,"id":3,"isRule":false} yields property "a" with
						// index 3.
						case JsonToken.Boolean:
							if (propName.Equals("isRule") && !Boolean.TryParse(jsonReader.Value.ToString(), out isRule))
							{
								throw new JsonSerializationException(
									String.Format("Unexpected isRule value '{0}'", jsonReader.Value));
							}
							if (metricProperties != null)
							{
								metricProperties.Add(new MetricProperty(name, type, isRule, -1, propIndex));
							}
							name = null;
							type = DataType.None;
							isRule = false;
							propIndex = -1;
							version = 0;
							break;
						case JsonToken.Integer:
							// "id" fills the property index given to MetricProperty, and the
							// top-level "version" sets the schema version.
							if (propName.Equals("id") && !Int32.TryParse(jsonReader.Value.ToString(), out propIndex))
							{
								throw new JsonSerializationException(
									String.Format("Unexpected propertyIndex value '{0}'", jsonReader.Value));
							}
							if (propName.Equals(VersionProp) && !Int32.TryParse(jsonReader.Value.ToString(), out version))
							{
								throw new JsonSerializationException(
									String.Format("Unexpected version value '{0}'", jsonReader.Value));
							}
							break;
						default:
							// Tokens with no value, such as object ends or nulls, clear propName,
							// so a later scalar is not read under a stale name.
							if (jsonReader.Value == null)
							{
								propName = "";
							}
							break;
					}
				}
			}
			return new MetricSchema(metricProperties, version);
		}
	}
}
