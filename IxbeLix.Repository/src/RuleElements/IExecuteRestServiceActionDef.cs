/*
 * Settings for a REST service action: the operation, its input values and the field that receives
 * the return value.
 */
namespace IxbeLix.Repository.RuleElements
{
    public interface IExecuteRestServiceActionDef
    {
        string Operation { get; set; }
        CalcDef AssignReturnValueToField { get; set; }
        ExecuteRestServiceActionParameterValueDefCollection InputValues { get; set; }
    }
}
