using System;
using System.Collections.Generic;
using System.Xml;
using IxbeLix.Repository;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents a single notification.
	/// </summary>
	public class Notification
	{
		/// <summary>
		/// The name of the notification.
		/// </summary>
		public string Name
		{
			get { return _name; }
			internal set { _name = value; }
		}

		/// <summary>
		/// The message associated with the notification.
		/// </summary>
		public string Message
		{
			get { return _message; }
			internal set { _message = value; }
		}

		/// <summary>
		/// Whether the notification is active.
		/// </summary>
		public bool IsActive
		{
			get { return _isActive; }
			internal set { _isActive = value; }
		}

		/// <summary>
		/// The type of notification.
		/// </summary>
		public NotificationType Type
		{
			get { return _type; }
			internal set { _type = value; }
		}

		/// <summary>
		/// The name of the upstream entity field associated with this notification. Returns null if no associated field exists.
		/// </summary>
		public string AssociatedField
		{
			get { return _associatedField; }
			internal set { _associatedField = value; }
		}

		/// <summary>
		/// Retrieves the string representation of a data element associated with this notification.
		/// </summary>
		/// <param name="key">The name of the data element to retrieve. Data elements are added to notifications in two scenarios: (1) while evaluating the  
		/// notification's execution property, and (2) while evaluating template fields inside the notification's message.</param>
		/// <returns>The string representation of the data element that has a specific key. Returns null if the key doesn't exist.</returns>
		public object this[string key]
		{
			get
			{
				object result = null;

				// Notifications created with the parameterless constructor or read from XML carry
				// no value pairs, so every key returns null.
				if (_valuePairs != null)
					_valuePairs.TryGetValue(key, out result);

				return result;
			}
		}

		/// <summary>
		/// Returns the Message.
		/// </summary>
		public override string ToString()
		{
			return Message;
		}

		internal void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("Notification", XmlSchemaNamespace);
			// Attributes carry no namespace while child elements do; ReadXml reads the attributes
			// by bare name to match.
			writer.WriteAttributeString("name", this.Name);
			writer.WriteAttributeString("type", this.Type.ToString());
			writer.WriteAttributeString("isActive", XmlConvert.ToString(this.IsActive));
			writer.WriteAttributeString("timestamp", XmlConvert.ToString(this.Timestamp));
			if (this.Ordinal.HasValue)
				writer.WriteElementString("Ordinal", XmlSchemaNamespace, XmlConvert.ToString(this.Ordinal.Value));
			writer.WriteElementString("ElementId", XmlSchemaNamespace, this.ElementId);
			// A null field is written as an empty element, which ReadXml turns back into null.
			writer.WriteElementString("AssociatedField", XmlSchemaNamespace, this.AssociatedField);
			writer.WriteElementString("IsAutoRetractable", XmlSchemaNamespace, XmlConvert.ToString(this.IsAutoRetractable));
			writer.WriteElementString("IsMarkedForRemoval", XmlSchemaNamespace, XmlConvert.ToString(this.IsMarkedForRemoval));
			writer.WriteElementString("Message", XmlSchemaNamespace, this.Message);
			writer.WriteEndElement();
		}

		internal static Notification ReadXml(System.Xml.XmlReader reader)
		{
			reader.MoveToContent();

			int depth = reader.Depth;
			NotificationType parsedType;

			Notification n = new Notification()
			{
				_name = reader.GetAttribute("name"),
				_type = Enum.TryParse(reader.GetAttribute("type"), out parsedType) ? parsedType : default(NotificationType),
				_isActive = XmlConvert.ToBoolean(reader.GetAttribute("isActive")),
				_timestamp = XmlConvert.ToDateTimeOffset(reader.GetAttribute("timestamp")),
			};

			reader.Read();

			while (reader.Depth > depth)
			{
				reader.MoveToContent();

				switch (reader.LocalName)
				{
					case "Ordinal":
						// int.Parse follows the current culture, unlike XmlConvert which wrote the
						// value.
						n._ordinal = int.Parse(reader.ReadElementContentAsString());
						break;

					case "ElementId":
						n._elementId = reader.ReadElementContentAsString();
						break;

					case "AssociatedField":
						n._associatedField = reader.ReadElementContentAsString();
						break;

					case "IsAutoRetractable":
						n._isAutoRetractable = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
						break;

					case "IsMarkedForRemoval":
						n._isMarkedForRemoval = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
						break;

					case "Message":
						n._message = reader.ReadElementContentAsString();
						break;

					// Unknown elements are skipped; skipping also moves the reader past end tags
					// so the depth check can end the loop.
					default:
						reader.Skip();
						continue;
				}
			}

			// Restores null for the empty string written in place of a null field.
			if (n._associatedField == String.Empty)
				n._associatedField = null;

			return n;
		}

		internal Notification()
		{
		}

		internal Notification(DateTimeOffset startTime)
		{
			_timestamp = startTime;
			_valuePairs = new Dictionary<string, object>();
		}

		/// <summary>
		/// The identifier of the element associated with this notification.
		/// </summary>
		public string ElementId
		{
			get { return _elementId; }
			set { _elementId = value; }
		}

		internal int? Ordinal
		{
			get { return _ordinal; }
			set { _ordinal = value; }
		}

		internal DateTimeOffset Timestamp
		{
			get { return _timestamp; }
		}

		internal bool IsMarkedForRemoval
		{
			get { return _isMarkedForRemoval; }
			set { _isMarkedForRemoval = value; }
		}

		internal bool IsAutoRetractable
		{
			get { return _isAutoRetractable; }
			set { _isAutoRetractable = value; }
		}

		internal void SetValuePairs(IDictionary<string, object> valuePairs)
		{
			_valuePairs = new Dictionary<string, object>(valuePairs);
		}

		internal Notification Copy()
		{
			return new Notification()
			{
				_timestamp = _timestamp,
				_valuePairs = _valuePairs != null ? new Dictionary<string, object>(_valuePairs) : null,
				_ordinal = _ordinal,
				_elementId = _elementId,
				_name = _name,
				_message = _message,
				_isActive = _isActive,
				_type = _type,
				_associatedField = _associatedField,
				_isAutoRetractable = _isAutoRetractable,
				_isMarkedForRemoval = _isMarkedForRemoval,
			};
		}

		#region Private/Internal Vars
		private const string XmlSchemaNamespace = "http://www.schemas.example/XmlSchema/Schema";

		private DateTimeOffset _timestamp;
		private Dictionary<string, object> _valuePairs;
		private int? _ordinal;
		private string _elementId;
		private string _name;
		private string _message;
		private bool _isActive;
		private bool _isAutoRetractable;
		private bool _isMarkedForRemoval;
		private NotificationType _type;
		private string _associatedField;
		#endregion Private/Internal Vars

	}
}
