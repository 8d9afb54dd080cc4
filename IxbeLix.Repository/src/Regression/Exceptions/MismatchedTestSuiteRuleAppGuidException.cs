/*
 * Rule exception that carries two rule application Guids that do not match: the rule application's
 * own Guid and the one recorded for the test suite. Both Guids are written into the string state
 * and read back from it as XmlConvert text.
 */
using System;
using System.Xml;
using IxbeLix.Common.DataStructures.Dictionary;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Regression.Exceptions
{
	public class MismatchedTestSuiteRuleAppGuidException : RuleException
	{
		#region Private state variables

		private Guid _ruleAppGuid;
		private Guid _testSuiteRuleAppGuid;

		#endregion

		protected MismatchedTestSuiteRuleAppGuidException(string message, Exception innerException) :
			base(message,innerException) { }

		#region Get/Load State methods

		protected override void LoadState(SerializableDictionary<string, string> state)
		{
			base.LoadState(state);

			string value;
			// A missing key leaves that Guid unchanged, which is Guid.Empty for an instance built
			// by the protected constructor.
			if (state.TryGetValue("MismatchedRuleAppGuid", out value))
			{
				_ruleAppGuid = XmlConvert.ToGuid(value);
			}
            if (state.TryGetValue("MismatchedTestSuiteRuleAppGuid", out value))
            {
                _testSuiteRuleAppGuid = XmlConvert.ToGuid(value);
            }
		}

		protected override IxbeLix.Common.DataStructures.Dictionary.SerializableDictionary<string, string> GetState()
		{
			IxbeLix.Common.DataStructures.Dictionary.SerializableDictionary<string, string> state = base.GetState();
			// XmlConvert is used in both directions, so the text written here parses back with
			// XmlConvert.ToGuid in LoadState.
			state["MismatchedRuleAppGuid"] = XmlConvert.ToString(_ruleAppGuid);
            state["MismatchedTestSuiteRuleAppGuid"] = XmlConvert.ToString(_testSuiteRuleAppGuid);
			return state;
		}
		#endregion

		public MismatchedTestSuiteRuleAppGuidException(string message, Guid ruleAppGuid, Guid testSuiteRuleAppGuid) :
			base(message) 
		{
			_ruleAppGuid = ruleAppGuid;
			_testSuiteRuleAppGuid = testSuiteRuleAppGuid;
		}

        public Guid RuleAppGuid { get { return _ruleAppGuid; } }
        public Guid TestSuiteRuleAppGuid { get { return _testSuiteRuleAppGuid; } }
	}
}
