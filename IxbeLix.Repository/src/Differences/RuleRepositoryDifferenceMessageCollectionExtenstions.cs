/*
 * Extension Add overloads for the difference collection that store DtDifferenceMessage entries.
 * Instance methods win over extensions in C#, so an ordinary call with a single message binds to
 * the list's own Add. The first overload is reached only through an explicit static call.
 */
using System;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Differences
{

	/// <summary>
	/// Having trouble overloading the Add() method. It wants to always
	/// use the base specific Add() method
	/// </summary>
	public static class RuleRepositoryDifferenceMessageCollectionExtenstions
	{

		public static void Add(this RuleRepositoryDifferenceMessageCollection collection, DtDifferenceMessage message)
		{
			// This binds to the instance List.Add, not back to this extension, so the call does
			// not recurse.
			collection.Add(message);
		}

		public static void Add(this RuleRepositoryDifferenceMessageCollection collection,
			RuleRepositoryDifferenceType differenceType,
			RuleElementType ruleType,
			string authoringName,
			string message2,
			Guid defId,
			bool isLanguage,
			Guid groupId,
			DecisionTableDifferenceType dtDifferentType)
		{
			// The nine-argument overload has no instance counterpart, so it is always reached as
			// an extension. It fills both the base message fields and the decision-table fields.
			var message = new DtDifferenceMessage
			              {
				              AuthoringName = authoringName,
				              DifferenceType = differenceType,
				              IsLanguage = isLanguage,
				              RuleElementType = ruleType,
				              Message = message2,
				              Guid = defId,
				              DecisionTableId = groupId,
				              DecisionTableDifferenceType = dtDifferentType
			              };
			collection.Add(message);
		}
	}
}
