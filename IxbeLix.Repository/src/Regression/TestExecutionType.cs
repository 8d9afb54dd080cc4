/*
 * How a test executes. XML serialization ignores IndependentRuleSet, and any use of it in code
 * fails to compile.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    public enum TestExecutionType
    {
        ApplyRules,
        EntityRuleSet,

		[XmlIgnore]
		[Obsolete("Independent Rule Sets are no longer supported.", true)]
		IndependentRuleSet
    }
}
