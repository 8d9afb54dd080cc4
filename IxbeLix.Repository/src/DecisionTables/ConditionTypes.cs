/*
 * Names the comparison kinds for a condition with implicit numbering, from EqualTo at 0 to None at
 * 9. Inserting a member renumbers every member after it.
 */
using IxbeLix.Repository;
using System.Reflection.Emit;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.Serialization;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
          using IxbeLix.Runtime;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.DecisionTables
{
    public enum ConditionTypes
    {
        EqualTo,
        Among,
        NotEqualTo,
        GreaterThan,
        EqualToOrGreaterThan,
        LessThan,
        EqualToOrLessThan,
        Between,
        Expression,
        /// <summary>
        /// None comes last, so the default value of this type is EqualTo, not None.
        /// </summary>
        None
    }
}
