/*
 * Kinds of rule flow shape, serialized under a fixed XML namespace. Unspecified is 0 and End is 9.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleFlow
{
	[Serializable]
	[XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	public enum RuleFlowShapeType
	{
		Unspecified=0,
		Start,
		Condition,
		RuleSet,
		RuleFlow,
		WorkFlow,
		MemberRuleSet,
		Halt,
		Convergence,
		End
	}
}
