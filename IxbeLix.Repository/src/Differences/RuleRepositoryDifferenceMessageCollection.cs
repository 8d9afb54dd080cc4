/*
 * A list of difference messages that can be serialized, with a shorthand Add that builds each
 * message from its parts and a query for modified language rules.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Repository.RuleElements;

#pragma warning disable 660, 661
namespace IxbeLix.Repository.Differences
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleRepositoryDifferenceMessageCollection : List<RuleRepositoryDifferenceMessage>
	{
		public void Add(
			RuleRepositoryDifferenceType type,
			RuleElementType ruleType,
			string authoringName,
			string errorMessage,
			Guid guid
		)
		{
			// The message is built and appended in one step, so callers never construct
			// RuleRepositoryDifferenceMessage themselves.
			RuleRepositoryDifferenceMessage message = new RuleRepositoryDifferenceMessage(
				type, ruleType,
				authoringName,
				errorMessage, guid);
			Add(message);
		}

		/// <summary>
		/// Matches only Modified messages for language rules; inserted or deleted entries with that
		/// GUID return false.
		/// </summary>
		public bool HasLanguageRuleMessage(Guid languageRuleGuid)
		{
			// A linear scan that stops at the first match, so the cost grows with the number of
			// messages.
			for (int i = 0; i < this.Count; i++)
			{
				var message = this[i];

				if (message.DifferenceType == RuleRepositoryDifferenceType.Modified &&
					message.RuleElementType == RuleElementType.LanguageRule && (message.Guid == languageRuleGuid))
				{
					return true;
				}
			}

			return false;
		}
	}
}
