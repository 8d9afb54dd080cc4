using System;
using System.Xml;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents one reason that a <see cref="Validation"/> was thrown. There may be multiple reasons that cause a single <see cref="Validation"/> to
	/// win, which is why the <see cref="Validation"/> object has a collection of <see cref="ValidationReason"/>s.
	/// </summary>
	public class ValidationReason
	{
		/// <summary>
		/// All elements are written and matched in this namespace; ReadXml matches on local name
		/// only.
		/// </summary>
		private const string XmlNamespace = "http://www.vendor.example/XmlSchema/Schema";

		private readonly IStateElement _firedBy;
		private readonly IStateElement _targetField;

		private DateTimeOffset _timestamp;
		private string _message;
		private bool _isActive;
		private bool _isAutoRetractable;
		private bool _isMarkedForRemoval;
		private string _firedByElementId;
		private string _targetFieldElementId;

		/// <summary>
		/// Used by ReadXml, which fills element ids from strings instead of live state elements.
		/// </summary>
		private ValidationReason()
		{ }

		internal ValidationReason(IStateElement firedBy, IStateElement targetField, DateTimeOffset timestamp)
			: this()
		{
			_timestamp = timestamp;
			_firedBy = firedBy;
			_targetField = targetField;
		}

		/// <summary>
		/// Only firedBy, target, timestamp, message and active flag are copied; auto-retract and
		/// removal flags start false.
		/// </summary>
		internal ValidationReason Copy()
		{
			return new ValidationReason(_firedBy, _targetField, Timestamp)
			{
				_message = Message,
				_isActive = IsActive
			};
		}

		internal void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("ValidationReason", XmlNamespace);
			// Target and FiredBy are written as element-id strings, so a read-back reason holds
			// ids but no live elements.
			writer.WriteAttributeString("target", Target);
			writer.WriteAttributeString("isActive", XmlConvert.ToString(_isActive));
			writer.WriteAttributeString("timestamp", XmlConvert.ToString(_timestamp));
			writer.WriteElementString("FiredBy", XmlNamespace, FiredBy);
			writer.WriteElementString("IsAutoRetractable", XmlNamespace, XmlConvert.ToString(_isAutoRetractable));
			writer.WriteElementString("IsMarkedForRemoval", XmlNamespace, XmlConvert.ToString(_isMarkedForRemoval));
			writer.WriteElementString("Message", XmlNamespace, _message);
			writer.WriteEndElement();
		}

		internal static ValidationReason ReadXml(XmlReader reader)
		{
			reader.MoveToContent();
			// Remembers the start element depth; every node deeper than it belongs to this reason.
			var depth = reader.Depth;
			var reason = new ValidationReason();

			reason._targetFieldElementId = reader.GetAttribute("target");
			reason._isActive = XmlConvert.ToBoolean(reader.GetAttribute("isActive"));
			reason._timestamp = XmlConvert.ToDateTimeOffset(reader.GetAttribute("timestamp"));

			// Moves past the start element into the children; the attributes were already read.
			reader.Read();

			while (reader.Depth > depth)
			{
				reader.MoveToContent();
				switch (reader.LocalName)
				{
					case "FiredBy":
						reason._firedByElementId = reader.ReadElementContentAsString();
						break;
					case "IsAutoRetractable":
						reason._isAutoRetractable = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
						break;
					case "IsMarkedForRemoval":
						reason._isMarkedForRemoval = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
						break;
					case "Message":
						reason._message = reader.ReadElementContentAsString();
						break;
					default:
						// Unknown child elements are skipped whole so the loop stays at this
						// reason's depth.
						reader.Skip();
						break;
				}
			}
			reader.MoveToContent();
			// Consumes the closing tag if present so the reader is left on the next sibling
			// reason.
			if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "ValidationReason")
			{
				reader.Read();
			}
			
			return reason;
		}

		/// <summary>
		/// The formatted message reported when this reason wins. Note that if the message contains tokens, the reason will not have a formatted message until after it fires.
		/// </summary>
		public string Message
		{
			get { return _message; }
			internal set { _message = value; }
		}

		/// <summary>
		/// The full id of the element that originated this validation.
		/// </summary>
		public string FiredBy
		{
			get
			{
				// Live element wins; the stored id is used only for reasons loaded from XML.
				return _firedBy != null
						? _firedBy.GetElementId()
						: _firedByElementId;
			}
		}

		/// <summary>
		/// The full id of the element that this validation targets. Its value is the same as the parent Validation's Target value.
		/// </summary>
		public string Target
		{
			get
			{
				return _targetField != null
						? _targetField.GetElementId()
						: _targetFieldElementId;
			}
		}

		internal DateTimeOffset Timestamp
		{
			get { return _timestamp; }
		}

		internal IStateElement TargetField
		{
			get { return _targetField; }
		}

		internal bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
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
	}
}
