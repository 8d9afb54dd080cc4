using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Internal class.
	/// </summary>
	internal class CollectionMemberIdentifierStep : ElementIdentifierStep
	{
		#region Declarations

		private readonly int _memberIndex;

		#endregion Declarations

		#region CTOR

		/// <summary>
		/// The index is 1-based, as parsed from text like "Items[1]".
		/// </summary>
		public static CollectionMemberIdentifierStep ForCollectionMember(int memberIndex)
		{
			return new CollectionMemberIdentifierStep(memberIndex);
		}

		private CollectionMemberIdentifierStep(int memberIndex)
		{
			_memberIndex = memberIndex;
		}

		#endregion CTOR

		#region Methods

		/// <summary>
		/// Internal only. Not for public use.
		/// </summary>
		/// <param name="parent">Internal only. Not for public use. </param>
		/// <param name="context">Internal only. Not for public use. </param>
		/// <returns>Internal only. Not for public use. </returns>
		public override Element ToElement(Element parent, IElementContext context)
		{
			if (parent == null || !(parent is Collection))
			{
				throw IntegrationExceptionFactory.SDKUnableToResolvePath();
			}

			// Converts the 1-based path index to the collection's 0-based indexer.
			var member = ((Collection)parent)[Index - 1];
			if (member == null)
			{
				throw IntegrationExceptionFactory.SDKUnableToResolvePath();
			}

			return member;
		}

		/// <summary>
		/// Internal only. Not for public use.
		/// </summary>
		/// <returns>Internal only. Not for public use. </returns>
		public override string ToString()
		{
			// Renders "[n]" with no leading slash, so it appends directly after the preceding
			// value step.
			return string.Format("[{0}]", _memberIndex);
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// Internal only. Not for public use.
		/// </summary>
		public override string Name
		{
			get
			{
				return _memberIndex.ToString();
			}
		}

		/// <summary>
		/// Internal only. Not for public use.
		/// </summary>
		public override bool IsCollectionMember
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Internal only. Not for public use.
		/// </summary>
		public override int Index
		{
			get
			{
				return _memberIndex;
			}
		}

		#endregion Properties

		#region Parse

		/// <summary>
		/// Splits "Name[n]" into a value step for Name and a member step for n; returns false
		/// without brackets.
		/// </summary>
		public static bool TryParse(string step, out ElementIdentifierStep valueStep, out ElementIdentifierStep memberStep)
		{
			step = step.Trim();
			var openBracketIndex = step.IndexOf('[');
			var closeBracketIndex = step.IndexOf(']');
			// The closing bracket must be the last character; "A[1]x" is not a member step and is
			// parsed as a plain value.
			if (openBracketIndex > -1 && closeBracketIndex == (step.Length - 1))
			{
				int memberIndex;
				if (!int.TryParse(step.Substring(openBracketIndex + 1, closeBracketIndex - openBracketIndex - 1).Trim(), out memberIndex))
				{
					throw IntegrationExceptionFactory.SDKInvalidStepInElementPath(step);
				}
				// Zero and negative indexes are rejected because member indexes are 1-based.
				if (memberIndex < 1)
				{
					throw IntegrationExceptionFactory.InvalidIndexInElementIdentifier();
				}
				valueStep = ValueIdentifierStep.ForValue(step.Substring(0, openBracketIndex).Trim());
				memberStep = CollectionMemberIdentifierStep.ForCollectionMember(memberIndex);
				return true;
			}
			valueStep = memberStep = null;
			return false;
		}

		#endregion
	}
}
