/*
 * Describes one difference found between two repository defs: its kind, the rule element type, the
 * authoring name, a readable message and the GUID of the item.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Differences
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleRepositoryDifferenceMessage
	{
		private string _authoringName;
		private string _message;
		private Guid _guid;
		private RuleRepositoryDifferenceType _differenceType;
		private RuleElementType _ruleElementType;

		/// <summary>
		/// Needed by XmlSerializer, which builds the object through this constructor and then sets
		/// each property.
		/// </summary>
		public RuleRepositoryDifferenceMessage()
		{
		}

		public RuleRepositoryDifferenceMessage(
			RuleRepositoryDifferenceType type,
			RuleElementType ruleType,
			string authoringName,
			string message,
			Guid guid
		)
		{
			_differenceType = type;
			_authoringName = authoringName;
			_message = message;
			_guid = guid;
			_ruleElementType = ruleType;
		}

		public string AuthoringName
		{
			get { return _authoringName; }
			set { _authoringName = value; }
		}

		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}

		public Guid Guid
		{
			get { return _guid; }
			set { _guid = value; }
		}

		public RuleRepositoryDifferenceType DifferenceType
		{
			get { return _differenceType; }
			set { _differenceType = value; }
		}

		public RuleElementType RuleElementType
		{
			get { return _ruleElementType; }
			set { _ruleElementType = value; }
		}

		public override string ToString()
		{
			// Returns the message text alone, which is null when no message was set.
			return _message;
		}
	}
}
