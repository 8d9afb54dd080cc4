/*
 * Two serializable enums: rule write info kinds, with ImportAttribute at 0, and rule write
 * targets, This or Parameter.
 */
using System;

namespace IxbeLix.Repository.EndPoints
{
    [Serializable]
    public enum RuleWriteInfoType
    {
        ImportAttribute,
        WorkflowAttribute,
        Authored
    }

    [Serializable]
    public enum RuleWriteTarget
    {
        This,
        Parameter
    }
}
