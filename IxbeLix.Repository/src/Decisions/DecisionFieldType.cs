/*
 * Flags for a field's role: None 0, Input 1, Output 2, both 3.
 */
using System;

namespace IxbeLix.Repository.Decisions
{
    [Flags]
    public enum DecisionFieldType
    {
        None = 0,
        Input = 1,
        Output = 2
    }
}
