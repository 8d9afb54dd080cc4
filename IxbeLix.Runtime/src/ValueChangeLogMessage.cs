/*
 * Records a new value of a state element, rule or calculation. It stores the element identifier,
 * the change kind, a text form of the value and whether the element is a string type. Values are
 * reduced to text at construction: null is replaced by a marker string and long text is truncated,
 * and NewValue turns the marker back into null. The description is formatted lazily from these
 * fields, with string values quoted. XML round-trips the identifiers as attributes and the value
 * and description as child elements.
 */
using System;
using System.Xml;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A log message regarding an element value change.
    /// </summary>
    /// <seealso cref="IRulesLogger"/>
    /// <seealso cref="EngineSession"/>
    public sealed class ValueChangeLogMessage : LogMessage
    {
        /// <summary>
        /// Stored in place of a null value so it can be written as text. NewValue and
        /// BuildDescription treat any stored text equal to it as null.
        /// </summary>
        internal const string NullValue = "<NULL>";
        private string _elementId;
        private string _newValue;
        private ValueChangeType _changeType;
        private DataType _dataType;

        /// <summary>
        /// Keeps values of up to 1000 characters as they are. Longer ones are cut to the first 996
        /// characters plus three dots, so a 1500-character value becomes 999 characters.
        /// </summary>
        private static string TruncateIfNeeded(object value)
        {
            var stringValue = value.ToString();
            if (stringValue.Length > 1000)
            {
                stringValue = stringValue.Substring(0, 996) + "...";
            }
            return stringValue;
        }

        /// <summary>
        /// Used by ReadXml; the identifier is always 0.
        /// </summary>
        private ValueChangeLogMessage() : base(0) { }

        internal ValueChangeLogMessage(long messageId, IStateElement source, ValueChangeType changeType, object value)
            : base(messageId)
        {
            var info = source.ElementInfo;
            ContainerId = source.ContainerId;
            InfoId = info.InfoId;
            _elementId = source.GetElementId();
            _newValue = value == null ? NullValue : TruncateIfNeeded(value);
            _changeType = changeType;
            // Records only string versus not string: every other data type becomes None. This flag
            // controls quoting in the description and whether the dataType attribute is written.
            _dataType = (!info.DataType.IsString) ? DataType.None : DataType.String;
        }

        /// <inheritdoc/>
        public override string Description
        {
            get
            {
                if (base.Description != null)
                {
                    return base.Description;
                }
                EnsureDescription();
                return base.Description;
            }
            internal set { base.Description = value; }
        }

        /// <summary>
        /// Gets the type of value change for the element.
        /// </summary>
        public ValueChangeType ValueType
        {
            get { return _changeType; }
        }

        /// <summary>
        /// Gets the element identifier for the element whose value changed.
        /// </summary>
        /// <seealso cref="ElementIdentifier"/>
        public string ElementId
        {
            get { return _elementId; }
            internal set { _elementId = value; }
        }

        /// <summary>
        /// Gets reference to the new value of the element.
        /// </summary>
        /// <remarks>
        /// This value will be on the order of 1k.  If the value exceeds 1k, it will be truncated.
        /// </remarks>
        public ElementValue NewValue
        {
            // Wraps a delegate that returns the stored text, with the marker mapped back to null.
            get { return ElementValue.ForPrimitiveValue(() => _newValue == NullValue ? null : _newValue); }
        }

        internal Guid ContainerId { get; set; }

        internal int InfoId { get; set; }

        internal override string BuildDescription()
        {
            // String values get double quotes unless null; for example, abc is shown quoted while
            // the null marker stays bare. Other types are never quoted.
            string value = _dataType == DataType.String && _newValue != NullValue ? "\"" + _newValue + "\"" : _newValue;
            // Rule and Calculation have their own formats; any other change kind uses the state
            // change format.
            switch (_changeType)
            {
                case ValueChangeType.Rule: 
                    return string.Format(CommonMessages.SDKLogMessageRuleValueChange, _elementId, value);
                case ValueChangeType.Calculation:
                    return string.Format(CommonMessages.SDKLogMessageCalculationChange, _elementId, value);
                default: 
                    return string.Format(CommonMessages.SDKLogMessageStateChange, _elementId, value);
            }
        }

        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ValueChangeLogMessage", NamespaceUris.Schema);
            writer.WriteAttributeString("elementId", _elementId);
            writer.WriteAttributeString("changeType", _changeType.ToString());
            writer.WriteAttributeString("infoId", XmlConvert.ToString(InfoId));
            writer.WriteAttributeString("containerId", XmlConvert.ToString(ContainerId));
            // dataType is written only for strings; when it is absent, ReadXml falls back to None.
            if (_dataType == DataType.String)
            {
                writer.WriteAttributeString("dataType", _dataType.ToString());
            }
            writer.WriteElementString("NewValue", NamespaceUris.Schema, _newValue);
            // The description is written, but ReadXml skips it, so a message read back formats its
            // text again from the restored fields.
            writer.WriteElementString("Description", NamespaceUris.Schema, Description);
            writer.WriteEndElement();
        }

        internal static LogMessage ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            int startDepth = reader.Depth;

            // Missing or malformed attributes fall back to Field, None, 0 and Guid.Empty.
            // _newValue stays null unless a NewValue child is found.
            var message = new ValueChangeLogMessage
            {
                _elementId = reader.GetAttribute("elementId"),
                _changeType = Enum.TryParse(reader.GetAttribute("changeType"), out ValueChangeType changeType) ? changeType : ValueChangeType.Field,
                _dataType = Enum.TryParse(reader.GetAttribute("dataType"), out DataType dataType) ? dataType : DataType.None,
                InfoId = int.TryParse(reader.GetAttribute("infoId"), out int infoId) ? infoId : 0,
                ContainerId = Guid.TryParse(reader.GetAttribute("containerId"), out Guid containerId) ? containerId : Guid.Empty,
            };

            reader.Read();
            while (reader.Depth > startDepth)
            {
                reader.MoveToContent();
                if (reader.LocalName == "NewValue")
                {
                    message._newValue = reader.ReadElementContentAsString();
                }
                else
                {
                    reader.Skip();
                }
            }

            return message;
        }

        internal override LogMessageType MessageType
        {
            // Only the Rule change kind reports RuleValueChange; every other kind reports
            // StateValueChange.
            get { return ValueType == ValueChangeType.Rule ? LogMessageType.RuleValueChange : LogMessageType.StateValueChange; }
        }
    }
}
