/*
 * Implemented by elements that carry a settable collection of rule set parameters.
 */
namespace IxbeLix.Repository.RuleElements
{
    public interface IContainsRuleSetParameters
    {
        RuleSetParameterDefCollection Parameters { get; set; }
    }
}
