/*
 * Marks a data state as either a test scenario or an entity state.
 */
namespace IxbeLix.Repository.Regression
{
    public enum DataStateType
    {
        TestScenario,
        EntityState
    }
}
