namespace IxbeLix.Common.Instrumentation
{
	/// <summary>
	/// Names of the values recorded on instrumentation (trace) frames. The name of a member, as
	/// given by ToString(), is the key the value is written and read under.
	/// </summary>
	public enum InstrumentationPayloadNames
	{
		ExecutableName,
		Result,
		MemberIndex,
		Value,
		SpecificFunctionParameter,
		MemberContainerId,
		Filter,
		SortExpression,
		Comparison,
		CollectionSize,
		CollectionPath,
		Action,
		ValueChanged,
		TimeElapsedMillis,
		StateId,
		SelectWhereExpression,
		RuleApplicationId,
		ReadCollectionMemberFilter,
		MemberValueEx,
		MemberFilterEx,
		ForEachActionSourceCollection,
		Expression,
		ElementId,
		DecisionTableRowNumber,
		DecisionTableProcessRowCurrentRowId,
		CollectionMemberName,
		ArgumentIndex
	}
}
