/*
 * Ring numbers with explicit values; 1 is unassigned, so the numbers are not contiguous.
 */
namespace IxbeLix.Repository.Infos
{
    internal enum ExecutionRings
    {
        DefaultsAndCascades = 0,
        AutoRules = 2,
        ExplicitRulesets = 3,
        AutoProceduralRules = 4,
        Calcs = 5,
        Unscheduled = 6
    }
}
