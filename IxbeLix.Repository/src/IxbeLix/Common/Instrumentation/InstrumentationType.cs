using System;

namespace IxbeLix.Common.Instrumentation
{
	/// <summary>
	/// The kinds of instrumented activity. A session asks for a set of them (the values are
	/// flags); a trace frame records the one kind it stands for. Traces store the names, not the
	/// numbers. The kinds the engine tests for (ExecuteElement, EvaluateFunction, ...) share the
	/// bits of the kinds a session requests for a rule trace.
	/// </summary>
	[Flags]
	public enum InstrumentationType : long
	{
		None = 0,
		Root = 1L << 0,
		CoreEngine = 1L << 1,
		Session = 1L << 2,
		AgendaCycle = 1L << 3,
		ExecutableElement = 1L << 4,
		ExecuteElement = Receive,
		ExclusiveRuleCondition = 1L << 6,
		EvaluateExclusiveRuleCondition = Send,
		FunctionExecution = 1L << 8,
		FunctionArgument = 1L << 9,
		EvaluateFunction = LogicBegin,
		EvaluateFunctionArgument = LogicEnd,
		Expression = 1L << 12,
		ValueRead = 1L << 13,
		ValueWrite = 1L << 14,
		E_WRITE = 1L << 15,
		CollectionMemberAdd = 1L << 16,
		CollectionMemberRemove = 1L << 17,
		CollectionMemberAdded = RecalcCalculatedFields,
		CollectionMemberRemoved = ValidateMandatoryField,
		VertexException = 1L << 20,
		LogicBegin = 1L << 21,
		LogicEnd = 1L << 22,
		Action = 1L << 23,
		Evaluate = 1L << 24,
		Execute = 1L << 25,
		ExternalInvokeMethod = 1L << 26,
		ModifyValue = 1L << 27,
		ApplyValue = 1L << 28,
		TableDrivenOperation = 1L << 29,
		OperationOverride = 1L << 30,
		DependentRuleSets = 1L << 31,
		Send = 1L << 32,
		Receive = 1L << 33,
		WCFRequest = 1L << 34,
		WCFReceive = 1L << 35,
		WCFSend = 1L << 36,
		RecalcCalculatedFields = 1L << 37,
		ValidateMandatoryField = 1L << 38,
		ValidateDataType = 1L << 39,
		ValidateRequired = 1L << 40
	}
}
