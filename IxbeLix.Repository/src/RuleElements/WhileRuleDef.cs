/*
 * Rule element that repeats while its condition holds; beyond SimpleRuleDef it supplies only the
 * WhileRule element type, the While-based display and base names, and the comparison of condition
 * expressions when finding differences.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using IxbeLix.Repository.Differences;

using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents a "while" rule.  A "while" rule allows for iteration by creating
	/// a repeating rule loop while the <see cref="SimpleRuleDef.ConditionExpression"/>
	/// expression is evaluated as <b>true</b>.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class WhileRuleDef : SimpleRuleDef
	{
		#region Constructors

		/// <summary>
		///	Constructs a new instance of the <see cref="WhileRuleDef"/> class.
		/// </summary>
		public WhileRuleDef()
		{
		}

        public WhileRuleDef(string conditionExpression) : base( conditionExpression ) {}

        public WhileRuleDef(string name, string conditionExpression) : base( name, conditionExpression ) {}

		#endregion

        #region RuleElementDef Overrides

        /// <summary>
        /// editedDef is cast directly, so an argument that is not a WhileRuleDef throws
        /// InvalidCastException. Only the condition expression is compared, and a change adds one
        /// standard message and returns true.
        /// </summary>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            WhileRuleDef otherDef = ( WhileRuleDef ) editedDef;

            if (ConditionExpression != otherDef.ConditionExpression)
            {
                AddStandardChangeMessage(messages, "rule expression", ConditionExpression, otherDef.ConditionExpression);
                return true;
            }

            return false;
        }

        #endregion

        #region RuleSetElementDef Overrides

        /// <summary>
        /// Allowed only when the containing rule set is not an optimized or equivalence-restricted
        /// one.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [XmlIgnore]
        public override bool IsAllowedInParentContext
        {
            get
            {
				return !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet;
            }
        }

        #endregion

        #region SimpleRuleDef overrides
        [XmlAttribute]
		public override RuleElementType RuleElementType
		{
			get { return RuleElementType.WhileRule; }
		}
        #endregion

		#region AuthoringContext Implementation

        /// <summary>
        /// A condition that is blank after trimming shows the While text in angle brackets;
        /// otherwise it shows the While text, a space and the untrimmed formula.
        /// </summary>
        [XmlIgnore]
		public override string AuthoringContextName
        {
            get
            {
                if (Condition.FormulaText.Trim() == string.Empty)
                    return "<" + Strings.While + ">";
                return Strings.While + " " + Condition.FormulaText;
            }
        }

        [XmlIgnore]
		public override string AuthoringElementTypeName
        {
			get { return Strings.While; }
        }

        #endregion

        /// <summary>
        /// New while rules take the same While text as their base name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string DefaultBaseName
        {
            get { return Strings.While; }
        }
    }
}
