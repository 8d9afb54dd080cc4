/*
 * Kinds of test: assertion, compare or performance.
 */
namespace IxbeLix.Repository.Regression
{
    public enum TestType
    {
        Assertion,
        Compare,
        Performance
    }
}
