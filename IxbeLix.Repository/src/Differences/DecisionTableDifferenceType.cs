/*
 * Classifies a decision table difference as Condition, Action or Decision.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.DecisionTables;

namespace IxbeLix.Repository.Differences
{
    public enum DecisionTableDifferenceType
    {
        Condition,
        Action,
        Decision
    }
}
