using System;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Lexicon
{
	public static partial class MasterFunctionList
	{
		#region Built-in Functions

		/// <summary>
		/// Registers one undocumented function per name the info builders compile (functions,
		/// operators and unary operators, in the builders' own order), with the builder's id and
		/// target platforms. Names that share a builder, such as "Avg" and "Average", share its
		/// id, and the first of them is the name reported for that id.
		/// </summary>
		private static void AddFunctionDescriptors()
		{
			// "Average" and its alias "Avg" both register AverageFunctionBuilder.FunctionId, and
			// the first name registered for an id is the one reported for it. Swapping these two
			// lines changes the reported name to "Avg". The same ordering rule applies to
			// CurrentContext/Current, OuterContext/Outer, "<>"/"!=", Concat/"&" and Length/Len. On
			// every line FunctionId is read from the builder type, while TargetPlatforms is read
			// from a new builder instance that is dropped right after.
			AddBuiltIn("Average", AverageFunctionBuilder.FunctionId, new AverageFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("Avg", AverageFunctionBuilder.FunctionId, new AverageFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("ChildEntityExists", ChildEntityExistsFunctionBuilder.FunctionId, new ChildEntityExistsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("CollectionLookup", CollectionLookupFunctionBuilder.FunctionId, new CollectionLookupFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("Count", CountFunctionBuilder.FunctionId, new CountFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("GetFirst", GetFirstFunctionBuilder.FunctionId, new GetFirstFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("GetFirstValue", GetFirstValueFunctionBuilder.FunctionId, new GetFirstValueFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("GetLast", GetLastFunctionBuilder.FunctionId, new GetLastFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("GetLastValue", GetLastValueFunctionBuilder.FunctionId, new GetLastValueFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("GetMember", GetMemberFunctionBuilder.FunctionId, new GetMemberFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("GetMemberByIndex", GetMemberByIndexFunctionBuilder.FunctionId, new GetMemberByIndexFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("GetMemberValue", GetMemberValueFunctionBuilder.FunctionId, new GetMemberValueFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("GetMemberValueByIndex", GetMemberValueByIndexFunctionBuilder.FunctionId, new GetMemberValueByIndexFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("Max", MaxFunctionBuilder.FunctionId, new MaxFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("Min", MinFunctionBuilder.FunctionId, new MinFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("Sum", SumFunctionBuilder.FunctionId, new SumFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			AddBuiltIn("ToList", ToListFunctionBuilder.FunctionId, new ToListFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Aggregate);
			// The comparison block starts here, and function entries and operator entries are
			// interleaved in the builders' order. Do not regroup them by keyword category, since
			// order decides which name is reported for a shared id.
			AddBuiltIn("AllAreFalse", AllAreFalseFunctionBuilder.FunctionId, new AllAreFalseFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("AllAreTrue", AllAreTrueFunctionBuilder.FunctionId, new AllAreTrueFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("AnyAreFalse", AnyAreFalseFunctionBuilder.FunctionId, new AnyAreFalseFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("AnyAreTrue", AnyAreTrueFunctionBuilder.FunctionId, new AnyAreTrueFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			// Every operator keyword here takes its subject category first (Comparison for this
			// one) and RuleFunctionCategory.Operator last. KeywordCategory.Operator is never
			// passed without that second category, so a new operator added to the list should
			// follow the same pairing.
			AddBuiltIn("=", EqualToFunctionBuilder.FunctionId, new EqualToFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Comparison, RuleFunctionCategory.Operator);
			AddBuiltIn(">", GreaterThanFunctionBuilder.FunctionId, new GreaterThanFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Comparison, RuleFunctionCategory.Operator);
			AddBuiltIn(">=", GreaterThanOrEqualFunctionBuilder.FunctionId, new GreaterThanOrEqualFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Comparison, RuleFunctionCategory.Operator);
			AddBuiltIn("If", IfFunctionBuilder.FunctionId, new IfFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("IfCase", IfCaseFunctionBuilder.FunctionId, new IfCaseFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("IfChain", IfChainFunctionBuilder.FunctionId, new IfChainFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("Instr", InstrFunctionBuilder.FunctionId, new InstrFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("IsBetween", IsBetweenFunctionBuilder.FunctionId, new IsBetweenFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("IsClassification", IsClassificationFunctionBuilder.FunctionId, new IsClassificationFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("IsMatch", IsMatchFunctionBuilder.FunctionId, new IsMatchFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("IsNotNullOrEmpty", IsNotNullOrEmptyFunctionBuilder.FunctionId, new IsNotNullOrEmptyFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("IsNull", IsNullFunctionBuilder.FunctionId, new IsNullFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("IsNullOrEmpty", IsNullOrEmptyFunctionBuilder.FunctionId, new IsNullOrEmptyFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("IsNumeric", IsNumericFunctionBuilder.FunctionId, new IsNumericFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("Largest", LargestFunctionBuilder.FunctionId, new LargestFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("<", LessThanFunctionBuilder.FunctionId, new LessThanFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Comparison, RuleFunctionCategory.Operator);
			AddBuiltIn("<=", LessThanOrEqualFunctionBuilder.FunctionId, new LessThanOrEqualFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Comparison, RuleFunctionCategory.Operator);
			AddBuiltIn("NoneAreFalse", NoneAreFalseFunctionBuilder.FunctionId, new NoneAreFalseFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("NoneAreTrue", NoneAreTrueFunctionBuilder.FunctionId, new NoneAreTrueFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			// "<>" comes before "!=" and both use NotEqualToFunctionBuilder's id, so "<>" is the
			// name reported for not-equal. Putting "!=" first would change that.
			AddBuiltIn("<>", NotEqualToFunctionBuilder.FunctionId, new NotEqualToFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Comparison, RuleFunctionCategory.Operator);
			AddBuiltIn("!=", NotEqualToFunctionBuilder.FunctionId, new NotEqualToFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Comparison, RuleFunctionCategory.Operator);
			AddBuiltIn("NumberOfFalse", NumberOfFalseFunctionBuilder.FunctionId, new NumberOfFalseFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("NumberOfTrue", NumberOfTrueFunctionBuilder.FunctionId, new NumberOfTrueFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("NumDigits", NumDigitsFunctionBuilder.FunctionId, new NumDigitsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("NumFracDigits", NumFracDigitsFunctionBuilder.FunctionId, new NumFracDigitsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("NumIntDigits", NumIntDigitsFunctionBuilder.FunctionId, new NumIntDigitsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			AddBuiltIn("Smallest", SmallestFunctionBuilder.FunctionId, new SmallestFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Comparison);
			// "CurrentContext" and "Current" share one id. The longer name is first, so it is the
			// reported one.
			AddBuiltIn("CurrentContext", CurrentContextFunctionBuilder.FunctionId, new CurrentContextFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Collection);
			AddBuiltIn("Current", CurrentContextFunctionBuilder.FunctionId, new CurrentContextFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Collection);
			// "OuterContext" and "Outer" share one id, with the longer name first and so reported.
			AddBuiltIn("OuterContext", OuterContextFunctionBuilder.FunctionId, new OuterContextFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Collection);
			AddBuiltIn("Outer", OuterContextFunctionBuilder.FunctionId, new OuterContextFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Collection);
			// Hidden because of the underscore, although its category is Collection rather than
			// Internal.
			AddBuiltIn("_inward", _inwardFunctionBuilder.FunctionId, new _inwardFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Collection);
			AddBuiltIn("_outward", _outwardFunctionBuilder.FunctionId, new _outwardFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Collection);
			AddBuiltIn("ToBool", ToBoolFunctionBuilder.FunctionId, new ToBoolFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("ToDate", ToDateFunctionBuilder.FunctionId, new ToDateFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("ToDateTime", ToDateTimeFunctionBuilder.FunctionId, new ToDateTimeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("ToInnerXml", ToInnerXmlFunctionBuilder.FunctionId, new ToInnerXmlFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("ToInt", ToIntFunctionBuilder.FunctionId, new ToIntFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("ToJson", ToJsonFunctionBuilder.FunctionId, new ToJsonFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("ToNumber", ToNumberFunctionBuilder.FunctionId, new ToNumberFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("ToString", ToStringFunctionBuilder.FunctionId, new ToStringFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("ToTime", ToTimeFunctionBuilder.FunctionId, new ToTimeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("ToXml", ToXmlFunctionBuilder.FunctionId, new ToXmlFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Conversion);
			AddBuiltIn("AddDays", AddDaysFunctionBuilder.FunctionId, new AddDaysFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("AddHours", AddHoursFunctionBuilder.FunctionId, new AddHoursFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("AddMilliseconds", AddMillisecondsFunctionBuilder.FunctionId, new AddMillisecondsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("AddMinutes", AddMinutesFunctionBuilder.FunctionId, new AddMinutesFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("AddMonths", AddMonthsFunctionBuilder.FunctionId, new AddMonthsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("AddSeconds", AddSecondsFunctionBuilder.FunctionId, new AddSecondsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("AddWeekdays", AddWeekdaysFunctionBuilder.FunctionId, new AddWeekdaysFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("AddYears", AddYearsFunctionBuilder.FunctionId, new AddYearsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("BuildDate", BuildDateFunctionBuilder.FunctionId, new BuildDateFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Day", DayFunctionBuilder.FunctionId, new DayFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("DayDiff", DayDiffFunctionBuilder.FunctionId, new DayDiffFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("DayOfWeek", DayOfWeekFunctionBuilder.FunctionId, new DayOfWeekFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("DayOfYear", DayOfYearFunctionBuilder.FunctionId, new DayOfYearFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("DaysInMonth", DaysInMonthFunctionBuilder.FunctionId, new DaysInMonthFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("DaysInYear", DaysInYearFunctionBuilder.FunctionId, new DaysInYearFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("GetLocalDateTime", GetLocalDateTimeFunctionBuilder.FunctionId, new GetLocalDateTimeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("GetUnspecifiedDateTime", GetUnspecifiedDateTimeFunctionBuilder.FunctionId, new GetUnspecifiedDateTimeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("GetUtcDateTime", GetUtcDateTimeFunctionBuilder.FunctionId, new GetUtcDateTimeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Hour", HourFunctionBuilder.FunctionId, new HourFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("HourDiff", HourDiffFunctionBuilder.FunctionId, new HourDiffFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("IsDate", IsDateFunctionBuilder.FunctionId, new IsDateFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("IsDateTime", IsDateTimeFunctionBuilder.FunctionId, new IsDateTimeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("IsLeapYear", IsLeapYearFunctionBuilder.FunctionId, new IsLeapYearFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("IsLocalDateTime", IsLocalDateTimeFunctionBuilder.FunctionId, new IsLocalDateTimeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("IsUnspecifiedDateTime", IsUnspecifiedDateTimeFunctionBuilder.FunctionId, new IsUnspecifiedDateTimeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("IsUtcDateTime", IsUtcDateTimeFunctionBuilder.FunctionId, new IsUtcDateTimeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("IsWeekday", IsWeekdayFunctionBuilder.FunctionId, new IsWeekdayFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("IsWeekend", IsWeekendFunctionBuilder.FunctionId, new IsWeekendFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Millisecond", MillisecondFunctionBuilder.FunctionId, new MillisecondFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("MillisecondDiff", MillisecondDiffFunctionBuilder.FunctionId, new MillisecondDiffFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Minute", MinuteFunctionBuilder.FunctionId, new MinuteFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("MinuteDiff", MinuteDiffFunctionBuilder.FunctionId, new MinuteDiffFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Month", MonthFunctionBuilder.FunctionId, new MonthFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("MonthDiff", MonthDiffFunctionBuilder.FunctionId, new MonthDiffFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Now", NowFunctionBuilder.FunctionId, new NowFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Second", SecondFunctionBuilder.FunctionId, new SecondFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("SecondDiff", SecondDiffFunctionBuilder.FunctionId, new SecondDiffFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Today", TodayFunctionBuilder.FunctionId, new TodayFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("WeekdayDiff", WeekdayDiffFunctionBuilder.FunctionId, new WeekdayDiffFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Year", YearFunctionBuilder.FunctionId, new YearFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("YearDiff", YearDiffFunctionBuilder.FunctionId, new YearDiffFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Date);
			AddBuiltIn("Eval", EvalFunctionBuilder.FunctionId, new EvalFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("GetAttribute", GetAttributeFunctionBuilder.FunctionId, new GetAttributeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("GetDefault", GetDefaultFunctionBuilder.FunctionId, new GetDefaultFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("GetElementId", GetElementIdFunctionBuilder.FunctionId, new GetElementIdFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("GetEntityId", GetEntityIdFunctionBuilder.FunctionId, new GetEntityIdFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("GetEntityName", GetEntityNameFunctionBuilder.FunctionId, new GetEntityNameFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("GetIndex", GetIndexFunctionBuilder.FunctionId, new GetIndexFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("GetName", GetNameFunctionBuilder.FunctionId, new GetNameFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("GetXPath", GetXPathFunctionBuilder.FunctionId, new GetXPathFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("InvokeEntityMethod", InvokeEntityMethodFunctionBuilder.FunctionId, new InvokeEntityMethodFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("IsInvalid", IsInvalidFunctionBuilder.FunctionId, new IsInvalidFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("IsValid", IsValidFunctionBuilder.FunctionId, new IsValidFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			AddBuiltIn("Safe", SafeFunctionBuilder.FunctionId, new SafeFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			// Hidden because of the underscore; its category stays EngineValues.
			AddBuiltIn("_fx", _fxFunctionBuilder.FunctionId, new _fxFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.EngineValues);
			// "Not" is listed between the EngineValues and Lookup blocks but is categorized as
			// Logical. Position follows the builders' order, and the category comes only from the
			// arguments. Unlike And, Or and Xor, it is registered only as a function, never as an
			// operator.
			AddBuiltIn("Not", NotFunctionBuilder.FunctionId, new NotFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Logical);
			AddBuiltIn("GetFieldValueList", GetFieldValueListFunctionBuilder.FunctionId, new GetFieldValueListFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("GetValueList", GetValueListFunctionBuilder.FunctionId, new GetValueListFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("IsInValueList", IsInValueListFunctionBuilder.FunctionId, new IsInValueListFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("JsonLookup", JsonLookupFunctionBuilder.FunctionId, new JsonLookupFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("Lookup", LookupFunctionBuilder.FunctionId, new LookupFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("QueryToList", QueryToListFunctionBuilder.FunctionId, new QueryToListFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("TableLookup", TableLookupFunctionBuilder.FunctionId, new TableLookupFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("ToValueList", ToValueListFunctionBuilder.FunctionId, new ToValueListFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("ValueListLookup", ValueListLookupFunctionBuilder.FunctionId, new ValueListLookupFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("XmlLookup", XmlLookupFunctionBuilder.FunctionId, new XmlLookupFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			// Hidden by its underscore, unlike the visible "IsInValueList" registered above with
			// its own builder id.
			AddBuiltIn("_IsInFieldValueList", _IsInFieldValueListFunctionBuilder.FunctionId, new _IsInFieldValueListFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Lookup);
			AddBuiltIn("Abs", AbsFunctionBuilder.FunctionId, new AbsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("BankRound", BankRoundFunctionBuilder.FunctionId, new BankRoundFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			// Division is an Operator keyword in Math and Operator, like "-", "*", "+" and "^"
			// below. Each takes the id of its own builder.
			AddBuiltIn("/", DivideFunctionBuilder.FunctionId, new DivideFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Math, RuleFunctionCategory.Operator);
			AddBuiltIn("Exp", ExpFunctionBuilder.FunctionId, new ExpFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("FV", FVFunctionBuilder.FunctionId, new FVFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("IPMT", IPMTFunctionBuilder.FunctionId, new IPMTFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("Log", LogFunctionBuilder.FunctionId, new LogFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			// This line and the next are identical: same name, id, platforms and categories. The
			// summary counts unary operators among the names the builders compile, so "-" appears
			// once for each listing. Removing one changes how many entries Add receives, not the
			// id they share.
			AddBuiltIn("-", MinusFunctionBuilder.FunctionId, new MinusFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Math, RuleFunctionCategory.Operator);
			AddBuiltIn("-", MinusFunctionBuilder.FunctionId, new MinusFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Math, RuleFunctionCategory.Operator);
			AddBuiltIn("Mod", ModFunctionBuilder.FunctionId, new ModFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("*", MultiplyFunctionBuilder.FunctionId, new MultiplyFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Math, RuleFunctionCategory.Operator);
			AddBuiltIn("Percent", PercentFunctionBuilder.FunctionId, new PercentFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			// As with "-", "+" is registered on two identical lines with PlusFunctionBuilder's id.
			// The summary's operator and unary-operator listings each contribute one.
			AddBuiltIn("+", PlusFunctionBuilder.FunctionId, new PlusFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Math, RuleFunctionCategory.Operator);
			AddBuiltIn("+", PlusFunctionBuilder.FunctionId, new PlusFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Math, RuleFunctionCategory.Operator);
			AddBuiltIn("PMT", PMTFunctionBuilder.FunctionId, new PMTFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			// "^" is registered once, unlike "-" and "+", which each appear twice.
			AddBuiltIn("^", PowerFunctionBuilder.FunctionId, new PowerFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Math, RuleFunctionCategory.Operator);
			AddBuiltIn("PPMT", PPMTFunctionBuilder.FunctionId, new PPMTFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("PV", PVFunctionBuilder.FunctionId, new PVFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("Random", RandomFunctionBuilder.FunctionId, new RandomFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("Rate", RateFunctionBuilder.FunctionId, new RateFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("Round", RoundFunctionBuilder.FunctionId, new RoundFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("RoundDown", RoundDownFunctionBuilder.FunctionId, new RoundDownFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("RoundUp", RoundUpFunctionBuilder.FunctionId, new RoundUpFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			AddBuiltIn("Sqrt", SqrtFunctionBuilder.FunctionId, new SqrtFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Math);
			// "And" is registered twice under one name and one id: first as a Function in Logical,
			// then as an Operator that also carries the Operator category. The same keyword text
			// therefore exists with both keyword categories. The function entry comes first, and
			// Or and Xor below follow the same pattern.
			AddBuiltIn("And", AndFunctionBuilder.FunctionId, new AndFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Logical);
			AddBuiltIn("And", AndFunctionBuilder.FunctionId, new AndFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Logical, RuleFunctionCategory.Operator);
			AddBuiltIn("Or", OrFunctionBuilder.FunctionId, new OrFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Logical);
			AddBuiltIn("Or", OrFunctionBuilder.FunctionId, new OrFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Logical, RuleFunctionCategory.Operator);
			AddBuiltIn("Xor", XorFunctionBuilder.FunctionId, new XorFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Logical);
			AddBuiltIn("Xor", XorFunctionBuilder.FunctionId, new XorFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.Logical, RuleFunctionCategory.Operator);
			AddBuiltIn("Chr", ChrFunctionBuilder.FunctionId, new ChrFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("Concat", ConcatFunctionBuilder.FunctionId, new ConcatFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			// "&" shares ConcatFunctionBuilder's id with "Concat" but is registered as an Operator
			// with String and Operator categories. "Concat" is registered first, so it is the name
			// reported for the id.
			AddBuiltIn("&", ConcatFunctionBuilder.FunctionId, new ConcatFunctionBuilder().TargetPlatforms, KeywordCategory.Operator, RuleFunctionCategory.String, RuleFunctionCategory.Operator);
			AddBuiltIn("Contains", ContainsFunctionBuilder.FunctionId, new ContainsFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("EndsWith", EndsWithFunctionBuilder.FunctionId, new EndsWithFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("EscapeJson", EscapeJsonFunctionBuilder.FunctionId, new EscapeJsonFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("EscapeXml", EscapeXmlFunctionBuilder.FunctionId, new EscapeXmlFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("Format", FormatFunctionBuilder.FunctionId, new FormatFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("HasWhitespace", HasWhitespaceFunctionBuilder.FunctionId, new HasWhitespaceFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("IsRegexMatch", IsRegexMatchFunctionBuilder.FunctionId, new IsRegexMatchFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("IsWildcardMatch", IsWildcardMatchFunctionBuilder.FunctionId, new IsWildcardMatchFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("Left", LeftFunctionBuilder.FunctionId, new LeftFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("Length", LengthFunctionBuilder.FunctionId, new LengthFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			// "Len" reuses LengthFunctionBuilder's id. It must stay after "Length" for "Length" to
			// remain the reported name.
			AddBuiltIn("Len", LengthFunctionBuilder.FunctionId, new LengthFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("Mid", MidFunctionBuilder.FunctionId, new MidFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("ProperCase", ProperCaseFunctionBuilder.FunctionId, new ProperCaseFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("RegexReplace", RegexReplaceFunctionBuilder.FunctionId, new RegexReplaceFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("RegexSelect", RegexSelectFunctionBuilder.FunctionId, new RegexSelectFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("Replace", ReplaceFunctionBuilder.FunctionId, new ReplaceFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("Right", RightFunctionBuilder.FunctionId, new RightFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("StartsWith", StartsWithFunctionBuilder.FunctionId, new StartsWithFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("ToLower", ToLowerFunctionBuilder.FunctionId, new ToLowerFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("ToUpper", ToUpperFunctionBuilder.FunctionId, new ToUpperFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("Trim", TrimFunctionBuilder.FunctionId, new TrimFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			AddBuiltIn("TrimWhitespace", TrimWhitespaceFunctionBuilder.FunctionId, new TrimWhitespaceFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.String);
			// "Parent" and "Context" follow the String block although their category is
			// Collection. Grouping by category is not what sets the order here, and moving these
			// lines changes only registration order, not their category.
			AddBuiltIn("Parent", ParentFunctionBuilder.FunctionId, new ParentFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Collection);
			AddBuiltIn("Context", ContextFunctionBuilder.FunctionId, new ContextFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Collection);
			// The builder type has no underscore but the registered name does, and the name alone
			// hides the keyword. These three are the only entries with
			// RuleFunctionCategory.Internal, and they share hidden status with the other
			// underscore names regardless of category.
			AddBuiltIn("_getEffectiveVersionIndex", GetEffectiveVersionIndexFunctionBuilder.FunctionId, new GetEffectiveVersionIndexFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Internal);
			AddBuiltIn("_getEffectiveCreatedVersionIndex", GetEffectiveCreatedVersionIndexFunctionBuilder.FunctionId, new GetEffectiveCreatedVersionIndexFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Internal);
			AddBuiltIn("_getVersionedValue", GetVersionedValueFunctionBuilder.FunctionId, new GetVersionedValueFunctionBuilder().TargetPlatforms, KeywordCategory.Function, RuleFunctionCategory.Internal);
		}

		/// <summary>
		/// Names starting with an underscore are internal to the builders and hidden from authors.
		/// </summary>
		private static void AddBuiltIn(String name, Guid guid, TargetPlatform platforms, KeywordCategory keywordCategory, params RuleFunctionCategory[] categories)
		{
			// The hidden flag depends only on a leading underscore in the name, never on the
			// category passed in. "_inward" and "_outward" (Collection), "_fx" (EngineValues) and
			// "_IsInFieldValueList" (Lookup) are therefore hidden just like the three Internal
			// entries, and renaming a built-in to add or drop the underscore flips its visibility.
			// Ordinal comparison makes the test a plain character match that does not depend on
			// the current culture. The name must not be null, because StartsWith is called on it;
			// every caller here passes a literal.
			RuleKeyword keyword = new RuleKeyword(name, keywordCategory, name.StartsWith("_", StringComparison.Ordinal));
			// Every built-in gets return type Any and exactly one parameter list, whatever its
			// builder accepts, so no real signature is recorded here. Each call builds a new
			// one-element array, but every entry holds the same _undocumentedParameterList object,
			// so a change to that object shows up in all built-ins at once. The categories array
			// from params is passed on as received; a call with no categories would pass an empty
			// array.
			Add(new RuleFunction(guid, keyword, RuleFunctionDataType.Any, new RuleFunctionParameterList[] { _undocumentedParameterList }, _undocumented, null, platforms, categories));
		}

		#endregion
	}
}
