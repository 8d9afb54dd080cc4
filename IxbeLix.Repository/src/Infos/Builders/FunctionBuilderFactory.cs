/*
 * Maps parsed expression nodes to new function builder objects. The builder is chosen first by the
 * node's type and then, for operator, unary operator and function nodes, by the node's syntax text
 * or name. The static constructor fills four lookup tables once. Three node types get dispatch
 * lambdas that read the name tables, the generated registrations fill those tables by plain
 * assignment, and the hand-written registrations add literal, field and internal entries through
 * guarded Add methods. After that, CreateBuilder only reads the tables, and every call creates a
 * new builder, so no builder object is shared between nodes.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos.Builders
{
	internal static class FunctionBuilderFactory
	{
		/// <summary>
		/// Keyed by node type. Each value receives the node itself, so the dispatch lambdas can
		/// cast it and read Syntax or Name, while the literal and field entries ignore it.
		/// </summary>
		private static readonly Dictionary<ExpressionNodeType, Func<ExpressionNode, IFunctionBuilder>> _builders = new Dictionary<ExpressionNodeType, Func<ExpressionNode, IFunctionBuilder>>();
		/// <summary>
		/// Maps binary operator syntax to builder types. The ordinal ignore-case comparer lets word
		/// operators match in any casing, so "and", "AND" and "And" all find AndFunctionBuilder;
		/// symbol keys such as "&lt;&gt;" are unaffected.
		/// </summary>
		private static readonly Dictionary<string, Type> _operators = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Kept apart from _operators because the same text can map to a builder per arity: "-" and
		/// "+" appear in both tables, and the node's type alone decides which table is consulted.
		/// </summary>
		private static readonly Dictionary<string, Type> _unaryOperators = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Maps function names to builder types, also case-insensitively, so "avg" and "AVG" both
		/// resolve to AverageFunctionBuilder. Types are stored rather than objects, and
		/// Activator.CreateInstance makes a new one on each lookup, which requires a public
		/// parameterless constructor on the registered type.
		/// </summary>
		private static readonly Dictionary<string, Type> _functions = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Registers a node-type factory but throws on a second registration for the same type,
		/// unlike the direct indexer writes in the static constructor. UnaryOperator, Operator and
		/// Function are set before RegisterCustomFunctionBuilders runs, so calling this for any of
		/// those three would throw inside the static constructor, and the runtime would then report
		/// a TypeInitializationException on every later use of the class.
		/// </summary>
		private static void AddExpressionNodeType(ExpressionNodeType type, Func<ExpressionNode, IFunctionBuilder> createBuilder)
		{
			if (_builders.ContainsKey(type))
			{
				throw new Exception(string.Format("BuilderMap already has an entry for ExpressionNodeType: {0}", type));
			}
			_builders[type] = createBuilder;
		}

		/// <summary>
		/// Same duplicate guard for binary operator text. The check uses the table's
		/// case-insensitive comparer, so "AND" counts as a duplicate of "And".
		/// </summary>
		private static void AddOperatorNodeBuilder(string syntax, Type builderType)
		{
			if (_operators.ContainsKey(syntax))
			{
				throw new Exception(string.Format("BuilderMap already has an entry for Operator: {0}", syntax));
			}
			_operators[syntax] = builderType;
		}

		private static void AddUnaryOperatorNodeBuilder(string syntax, Type builderType)
		{
			if (_unaryOperators.ContainsKey(syntax))
			{
				throw new Exception(string.Format("BuilderMap already has an entry for UnaryOperator: {0}", syntax));
			}
			_unaryOperators[syntax] = builderType;
		}

		/// <summary>
		/// Guarded registration used by the hand-written entries. Because it runs after
		/// RegisterAutoGenFunctionBuilders, a name here that the generated list already holds, in
		/// any casing, throws instead of replacing the generated builder.
		/// </summary>
		private static void AddFunctionNodeBuilder(string functionName, Type builderType)
		{
			if (_functions.ContainsKey(functionName))
			{
				throw new Exception(string.Format("BuilderMap already has an entry for Function: {0}", functionName));
			}
			_functions[functionName] = builderType;
		}

		/// <summary>
		/// The order of these steps matters. The dispatch lambdas come first, then the generated
		/// tables by plain assignment, where a later duplicate would overwrite the earlier one
		/// silently. The guarded custom entries come last, so they detect clashes with anything
		/// generated.
		/// </summary>
		static FunctionBuilderFactory()
		{
			// Unknown unary syntax throws a plain Exception here, not a BuildException. The cast
			// expects every node of this type to be a UnaryOperatorNode, and `as IFunctionBuilder`
			// yields null if a registered type does not implement the interface.
			_builders[ExpressionNodeType.UnaryOperator] = (node => _unaryOperators.TryGetValue(((UnaryOperatorNode)node).Syntax, out Type builderType) ? Activator.CreateInstance(builderType) as IFunctionBuilder : throw new Exception($"Function builder for UnaryOperator '{node}' was not found."));
			// For example, an OperatorNode whose Syntax is "<>" and one whose Syntax is "!=" both
			// resolve to a new NotEqualToFunctionBuilder, and "&" resolves to
			// ConcatFunctionBuilder.
			_builders[ExpressionNodeType.Operator] = (node => _operators.TryGetValue(((OperatorNode)node).Syntax, out Type builderType) ? Activator.CreateInstance(builderType) as IFunctionBuilder : throw new Exception($"Function builder for Operator '{node}' was not found."));
			_builders[ExpressionNodeType.Function] = (sourceNode =>
			{
				FunctionNode functionNode = (FunctionNode)sourceNode;
				// Unlike operators, a function node never fails at this point: a node with a
				// non-null Context, or with a name absent from _functions, gets a
				// DeferredResolutionFunctionBuilder instead. For example, "avg" with a null
				// Context yields AverageFunctionBuilder, but the same name with a Context set
				// yields the deferred builder even though "avg" is registered.
				return (functionNode.Context == null && _functions.TryGetValue(functionNode.Name, out Type value)) ? (Activator.CreateInstance(value) as IFunctionBuilder) : new DeferredResolutionFunctionBuilder();
			});
			RegisterAutoGenFunctionBuilders();
			RegisterCustomFunctionBuilders();
		}

		/// <summary>
		/// Selects the factory by NodeType and passes the whole node on. Only a node type with no
		/// registered factory raises BuildException carrying the node; failures inside the operator
		/// lambdas surface as their own exceptions.
		/// </summary>
		public static IFunctionBuilder CreateBuilder(ExpressionNode node)
		{
			if (_builders.TryGetValue(node.NodeType, out Func<ExpressionNode, IFunctionBuilder> value))
			{
				return value(node);
			}
			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpression(node.ToString()), node);
		}

		private static void RegisterCustomFunctionBuilders()
		{
			// Literal and field builders need nothing from the node when they are created, so each
			// lambda ignores its argument.
			AddExpressionNodeType(ExpressionNodeType.LiteralInteger, (ExpressionNode arg) => new LiteralIntegerFunctionBuilder());
			AddExpressionNodeType(ExpressionNodeType.LiteralDecimal, (ExpressionNode arg) => new LiteralDecimalFunctionBuilder());
			AddExpressionNodeType(ExpressionNodeType.LiteralBoolean, (ExpressionNode arg) => new LiteralBooleanFunctionBuilder());
			AddExpressionNodeType(ExpressionNodeType.LiteralDate, (ExpressionNode arg) => new LiteralDateFunctionBuilder());
			AddExpressionNodeType(ExpressionNodeType.LiteralDateTime, (ExpressionNode arg) => new LiteralDateTimeFunctionBuilder());
			AddExpressionNodeType(ExpressionNodeType.LiteralString, (ExpressionNode arg) => new LiteralStringFunctionBuilder());
			AddExpressionNodeType(ExpressionNodeType.Field, (ExpressionNode arg) => new _fieldNodeFunctionBuilder());
			AddExpressionNodeType(ExpressionNodeType.LiteralNull, (ExpressionNode arg) => new LiteralNullFunctionBuilder());
			// These names go through the guarded method, so adding one that also appears in the
			// generated list stops the static constructor.
			AddFunctionNodeBuilder("Parent", typeof(ParentFunctionBuilder));
			AddFunctionNodeBuilder("Context", typeof(ContextFunctionBuilder));
			AddFunctionNodeBuilder("_getEffectiveVersionIndex", typeof(GetEffectiveVersionIndexFunctionBuilder));
			AddFunctionNodeBuilder("_getEffectiveCreatedVersionIndex", typeof(GetEffectiveCreatedVersionIndexFunctionBuilder));
			AddFunctionNodeBuilder("_getVersionedValue", typeof(GetVersionedValueFunctionBuilder));
		}

		private static void RegisterAutoGenFunctionBuilders()
		{
			// Plain indexer writes with no duplicate check, so a key repeated in this list keeps
			// its last assignment. Aliases share one builder type, as "Average" and "Avg" do here.
			_functions["Average"] = typeof(AverageFunctionBuilder);
			_functions["Avg"] = typeof(AverageFunctionBuilder);
			_functions["ChildEntityExists"] = typeof(ChildEntityExistsFunctionBuilder);
			_functions["CollectionLookup"] = typeof(CollectionLookupFunctionBuilder);
			_functions["Count"] = typeof(CountFunctionBuilder);
			_functions["GetFirst"] = typeof(GetFirstFunctionBuilder);
			_functions["GetFirstValue"] = typeof(GetFirstValueFunctionBuilder);
			_functions["GetLast"] = typeof(GetLastFunctionBuilder);
			_functions["GetLastValue"] = typeof(GetLastValueFunctionBuilder);
			_functions["GetMember"] = typeof(GetMemberFunctionBuilder);
			_functions["GetMemberByIndex"] = typeof(GetMemberByIndexFunctionBuilder);
			_functions["GetMemberValue"] = typeof(GetMemberValueFunctionBuilder);
			_functions["GetMemberValueByIndex"] = typeof(GetMemberValueByIndexFunctionBuilder);
			_functions["Max"] = typeof(MaxFunctionBuilder);
			_functions["Min"] = typeof(MinFunctionBuilder);
			_functions["Sum"] = typeof(SumFunctionBuilder);
			_functions["ToList"] = typeof(ToListFunctionBuilder);
			_functions["AllAreFalse"] = typeof(AllAreFalseFunctionBuilder);
			_functions["AllAreTrue"] = typeof(AllAreTrueFunctionBuilder);
			_functions["AnyAreFalse"] = typeof(AnyAreFalseFunctionBuilder);
			_functions["AnyAreTrue"] = typeof(AnyAreTrueFunctionBuilder);
			// Binary operators are interleaved with functions in this list. They land in
			// _operators and are reached only through Operator nodes, never through a function
			// node of the same text.
			_operators["="] = typeof(EqualToFunctionBuilder);
			_operators[">"] = typeof(GreaterThanFunctionBuilder);
			_operators[">="] = typeof(GreaterThanOrEqualFunctionBuilder);
			_functions["If"] = typeof(IfFunctionBuilder);
			_functions["IfCase"] = typeof(IfCaseFunctionBuilder);
			_functions["IfChain"] = typeof(IfChainFunctionBuilder);
			_functions["Instr"] = typeof(InstrFunctionBuilder);
			_functions["IsBetween"] = typeof(IsBetweenFunctionBuilder);
			_functions["IsClassification"] = typeof(IsClassificationFunctionBuilder);
			_functions["IsMatch"] = typeof(IsMatchFunctionBuilder);
			_functions["IsNotNullOrEmpty"] = typeof(IsNotNullOrEmptyFunctionBuilder);
			_functions["IsNull"] = typeof(IsNullFunctionBuilder);
			_functions["IsNullOrEmpty"] = typeof(IsNullOrEmptyFunctionBuilder);
			_functions["IsNumeric"] = typeof(IsNumericFunctionBuilder);
			_functions["Largest"] = typeof(LargestFunctionBuilder);
			_operators["<"] = typeof(LessThanFunctionBuilder);
			_operators["<="] = typeof(LessThanOrEqualFunctionBuilder);
			_functions["NoneAreFalse"] = typeof(NoneAreFalseFunctionBuilder);
			_functions["NoneAreTrue"] = typeof(NoneAreTrueFunctionBuilder);
			// Both spellings of inequality map to the same builder type.
			_operators["<>"] = typeof(NotEqualToFunctionBuilder);
			_operators["!="] = typeof(NotEqualToFunctionBuilder);
			_functions["NumberOfFalse"] = typeof(NumberOfFalseFunctionBuilder);
			_functions["NumberOfTrue"] = typeof(NumberOfTrueFunctionBuilder);
			_functions["NumDigits"] = typeof(NumDigitsFunctionBuilder);
			_functions["NumFracDigits"] = typeof(NumFracDigitsFunctionBuilder);
			_functions["NumIntDigits"] = typeof(NumIntDigitsFunctionBuilder);
			_functions["Smallest"] = typeof(SmallestFunctionBuilder);
			// "Current"/"CurrentContext" and "Outer"/"OuterContext" are aliases, and a function
			// node reaches them only when its Context is null.
			_functions["CurrentContext"] = typeof(CurrentContextFunctionBuilder);
			_functions["Current"] = typeof(CurrentContextFunctionBuilder);
			_functions["OuterContext"] = typeof(OuterContextFunctionBuilder);
			_functions["Outer"] = typeof(OuterContextFunctionBuilder);
			_functions["_inward"] = typeof(_inwardFunctionBuilder);
			_functions["_outward"] = typeof(_outwardFunctionBuilder);
			_functions["ToBool"] = typeof(ToBoolFunctionBuilder);
			_functions["ToDate"] = typeof(ToDateFunctionBuilder);
			_functions["ToDateTime"] = typeof(ToDateTimeFunctionBuilder);
			_functions["ToInnerXml"] = typeof(ToInnerXmlFunctionBuilder);
			_functions["ToInt"] = typeof(ToIntFunctionBuilder);
			_functions["ToJson"] = typeof(ToJsonFunctionBuilder);
			_functions["ToNumber"] = typeof(ToNumberFunctionBuilder);
			_functions["ToString"] = typeof(ToStringFunctionBuilder);
			_functions["ToTime"] = typeof(ToTimeFunctionBuilder);
			_functions["ToXml"] = typeof(ToXmlFunctionBuilder);
			_functions["AddDays"] = typeof(AddDaysFunctionBuilder);
			_functions["AddHours"] = typeof(AddHoursFunctionBuilder);
			_functions["AddMilliseconds"] = typeof(AddMillisecondsFunctionBuilder);
			_functions["AddMinutes"] = typeof(AddMinutesFunctionBuilder);
			_functions["AddMonths"] = typeof(AddMonthsFunctionBuilder);
			_functions["AddSeconds"] = typeof(AddSecondsFunctionBuilder);
			_functions["AddWeekdays"] = typeof(AddWeekdaysFunctionBuilder);
			_functions["AddYears"] = typeof(AddYearsFunctionBuilder);
			_functions["BuildDate"] = typeof(BuildDateFunctionBuilder);
			_functions["Day"] = typeof(DayFunctionBuilder);
			_functions["DayDiff"] = typeof(DayDiffFunctionBuilder);
			_functions["DayOfWeek"] = typeof(DayOfWeekFunctionBuilder);
			_functions["DayOfYear"] = typeof(DayOfYearFunctionBuilder);
			_functions["DaysInMonth"] = typeof(DaysInMonthFunctionBuilder);
			_functions["DaysInYear"] = typeof(DaysInYearFunctionBuilder);
			_functions["GetLocalDateTime"] = typeof(GetLocalDateTimeFunctionBuilder);
			_functions["GetUnspecifiedDateTime"] = typeof(GetUnspecifiedDateTimeFunctionBuilder);
			_functions["GetUtcDateTime"] = typeof(GetUtcDateTimeFunctionBuilder);
			_functions["Hour"] = typeof(HourFunctionBuilder);
			_functions["HourDiff"] = typeof(HourDiffFunctionBuilder);
			_functions["IsDate"] = typeof(IsDateFunctionBuilder);
			_functions["IsDateTime"] = typeof(IsDateTimeFunctionBuilder);
			_functions["IsLeapYear"] = typeof(IsLeapYearFunctionBuilder);
			_functions["IsLocalDateTime"] = typeof(IsLocalDateTimeFunctionBuilder);
			_functions["IsUnspecifiedDateTime"] = typeof(IsUnspecifiedDateTimeFunctionBuilder);
			_functions["IsUtcDateTime"] = typeof(IsUtcDateTimeFunctionBuilder);
			_functions["IsWeekday"] = typeof(IsWeekdayFunctionBuilder);
			_functions["IsWeekend"] = typeof(IsWeekendFunctionBuilder);
			_functions["Millisecond"] = typeof(MillisecondFunctionBuilder);
			_functions["MillisecondDiff"] = typeof(MillisecondDiffFunctionBuilder);
			_functions["Minute"] = typeof(MinuteFunctionBuilder);
			_functions["MinuteDiff"] = typeof(MinuteDiffFunctionBuilder);
			_functions["Month"] = typeof(MonthFunctionBuilder);
			_functions["MonthDiff"] = typeof(MonthDiffFunctionBuilder);
			_functions["Now"] = typeof(NowFunctionBuilder);
			_functions["Second"] = typeof(SecondFunctionBuilder);
			_functions["SecondDiff"] = typeof(SecondDiffFunctionBuilder);
			_functions["Today"] = typeof(TodayFunctionBuilder);
			_functions["WeekdayDiff"] = typeof(WeekdayDiffFunctionBuilder);
			_functions["Year"] = typeof(YearFunctionBuilder);
			_functions["YearDiff"] = typeof(YearDiffFunctionBuilder);
			_functions["Eval"] = typeof(EvalFunctionBuilder);
			_functions["GetAttribute"] = typeof(GetAttributeFunctionBuilder);
			_functions["GetDefault"] = typeof(GetDefaultFunctionBuilder);
			_functions["GetElementId"] = typeof(GetElementIdFunctionBuilder);
			_functions["GetEntityId"] = typeof(GetEntityIdFunctionBuilder);
			_functions["GetEntityName"] = typeof(GetEntityNameFunctionBuilder);
			_functions["GetIndex"] = typeof(GetIndexFunctionBuilder);
			_functions["GetName"] = typeof(GetNameFunctionBuilder);
			_functions["GetXPath"] = typeof(GetXPathFunctionBuilder);
			_functions["InvokeEntityMethod"] = typeof(InvokeEntityMethodFunctionBuilder);
			_functions["IsInvalid"] = typeof(IsInvalidFunctionBuilder);
			_functions["IsValid"] = typeof(IsValidFunctionBuilder);
			_functions["Safe"] = typeof(SafeFunctionBuilder);
			_functions["_fx"] = typeof(_fxFunctionBuilder);
			_functions["Not"] = typeof(NotFunctionBuilder);
			_functions["GetFieldValueList"] = typeof(GetFieldValueListFunctionBuilder);
			_functions["GetValueList"] = typeof(GetValueListFunctionBuilder);
			_functions["IsInValueList"] = typeof(IsInValueListFunctionBuilder);
			_functions["JsonLookup"] = typeof(JsonLookupFunctionBuilder);
			_functions["Lookup"] = typeof(LookupFunctionBuilder);
			_functions["QueryToList"] = typeof(QueryToListFunctionBuilder);
			_functions["TableLookup"] = typeof(TableLookupFunctionBuilder);
			_functions["ToValueList"] = typeof(ToValueListFunctionBuilder);
			_functions["ValueListLookup"] = typeof(ValueListLookupFunctionBuilder);
			_functions["XmlLookup"] = typeof(XmlLookupFunctionBuilder);
			_functions["_IsInFieldValueList"] = typeof(_IsInFieldValueListFunctionBuilder);
			_functions["Abs"] = typeof(AbsFunctionBuilder);
			_functions["BankRound"] = typeof(BankRoundFunctionBuilder);
			_operators["/"] = typeof(DivideFunctionBuilder);
			_functions["Exp"] = typeof(ExpFunctionBuilder);
			_functions["FV"] = typeof(FVFunctionBuilder);
			_functions["IPMT"] = typeof(IPMTFunctionBuilder);
			_functions["Log"] = typeof(LogFunctionBuilder);
			_operators["-"] = typeof(MinusFunctionBuilder);
			// Unary minus reuses the binary minus builder type. Which table supplies it depends
			// only on whether the node's type is UnaryOperator or Operator.
			_unaryOperators["-"] = typeof(MinusFunctionBuilder);
			_functions["Mod"] = typeof(ModFunctionBuilder);
			_operators["*"] = typeof(MultiplyFunctionBuilder);
			_functions["Percent"] = typeof(PercentFunctionBuilder);
			_operators["+"] = typeof(PlusFunctionBuilder);
			_unaryOperators["+"] = typeof(PlusFunctionBuilder);
			_functions["PMT"] = typeof(PMTFunctionBuilder);
			_operators["^"] = typeof(PowerFunctionBuilder);
			_functions["PPMT"] = typeof(PPMTFunctionBuilder);
			_functions["PV"] = typeof(PVFunctionBuilder);
			_functions["Random"] = typeof(RandomFunctionBuilder);
			_functions["Rate"] = typeof(RateFunctionBuilder);
			_functions["Round"] = typeof(RoundFunctionBuilder);
			_functions["RoundDown"] = typeof(RoundDownFunctionBuilder);
			_functions["RoundUp"] = typeof(RoundUpFunctionBuilder);
			_functions["Sqrt"] = typeof(SqrtFunctionBuilder);
			// And, Or and Xor are each registered twice, as a function name and as operator
			// syntax. A function node named And and an operator node with Syntax "And" therefore
			// both produce an AndFunctionBuilder.
			_functions["And"] = typeof(AndFunctionBuilder);
			_operators["And"] = typeof(AndFunctionBuilder);
			_functions["Or"] = typeof(OrFunctionBuilder);
			_operators["Or"] = typeof(OrFunctionBuilder);
			_functions["Xor"] = typeof(XorFunctionBuilder);
			_operators["Xor"] = typeof(XorFunctionBuilder);
			_functions["Chr"] = typeof(ChrFunctionBuilder);
			_functions["Concat"] = typeof(ConcatFunctionBuilder);
			// "&" is the operator form of Concat and builds the same type.
			_operators["&"] = typeof(ConcatFunctionBuilder);
			_functions["Contains"] = typeof(ContainsFunctionBuilder);
			_functions["EndsWith"] = typeof(EndsWithFunctionBuilder);
			_functions["EscapeJson"] = typeof(EscapeJsonFunctionBuilder);
			_functions["EscapeXml"] = typeof(EscapeXmlFunctionBuilder);
			_functions["Format"] = typeof(FormatFunctionBuilder);
			_functions["HasWhitespace"] = typeof(HasWhitespaceFunctionBuilder);
			_functions["IsRegexMatch"] = typeof(IsRegexMatchFunctionBuilder);
			_functions["IsWildcardMatch"] = typeof(IsWildcardMatchFunctionBuilder);
			_functions["Left"] = typeof(LeftFunctionBuilder);
			_functions["Length"] = typeof(LengthFunctionBuilder);
			// "Len" is an alias of "Length".
			_functions["Len"] = typeof(LengthFunctionBuilder);
			_functions["Mid"] = typeof(MidFunctionBuilder);
			_functions["ProperCase"] = typeof(ProperCaseFunctionBuilder);
			_functions["RegexReplace"] = typeof(RegexReplaceFunctionBuilder);
			_functions["RegexSelect"] = typeof(RegexSelectFunctionBuilder);
			_functions["Replace"] = typeof(ReplaceFunctionBuilder);
			_functions["Right"] = typeof(RightFunctionBuilder);
			_functions["StartsWith"] = typeof(StartsWithFunctionBuilder);
			_functions["ToLower"] = typeof(ToLowerFunctionBuilder);
			_functions["ToUpper"] = typeof(ToUpperFunctionBuilder);
			_functions["Trim"] = typeof(TrimFunctionBuilder);
			_functions["TrimWhitespace"] = typeof(TrimWhitespaceFunctionBuilder);
		}
	}
}
