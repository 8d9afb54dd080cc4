/*
 * Serves as the abstract base for expression nodes in the rule repository. Each node renders its
 * own syntax, reports the values it reads and its result data type, and helps turn runtime trace
 * frames into trace events. SetInfoProvider stores the provider and only then calls Initialize, so
 * subclass state that needs the provider must be built in Initialize. The result type is held in
 * ResultContext, and reading it before that context is set throws a BuildException. Static helpers
 * lay out expressions for debugging, quote literals, pick one of two candidate result types, and
 * walk trace frame trees recursively, yielding TraceEventFrameSet items lazily as the caller
 * enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Linq;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	internal abstract class EvalInfo : Info, IRequiresInfoProvider, IEvalInfo, ILogicDebugString
	{
		#region IRequiresInfoProvider Members
		/// <summary>
		/// Stays null until SetInfoProvider runs; Provider returns this field unchanged.
		/// </summary>
		protected IRuleAppInfoProvider _provider;
        public abstract string ExpressionSyntax { get; }

        /// <summary>
        /// Runs from SetInfoProvider after _provider is assigned. The base does nothing, so an
        /// override may rely on Provider already being set.
        /// </summary>
        protected virtual void Initialize()
		{
		}
		/// <summary>
		/// The base records no usages; overrides add the infos they consume.
		/// </summary>
		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			// The order matters: Initialize runs after the assignment, so an override that reads
			// Provider, for example to build collections, sees the new provider.
			Initialize();
		}
		public IRuleAppInfoProvider Provider
		{
			get
			{
				return _provider;
			}
		}
		#endregion

		#region IEvalInfo Members
        public int InfoId
        {
            get; 
            set; 
        }
		public Guid FunctionId
		{
			get;set;
		}
		public string FunctionSyntax
		{
			get;
			set;
		}
		public ResultContext ResultContext
		{
			get;
			set;
		}

		/// <summary>
		/// The same static list instance is returned by the default GetValuesRead for every node,
		/// so it is only meant to be read.
		/// </summary>
		static List<ValueInfo> _EmptyValuesReadList = new List<ValueInfo>();

		/// <summary>
		/// By default a node reads no values; subclasses that read values override this.
		/// </summary>
		public virtual IEnumerable<ValueInfo> GetValuesRead()
		{
			return _EmptyValuesReadList;
		}
		#endregion

		string ILogicDebugString.LogicDebugString
		{
			get
			{
				return this.DebugString;
			}
		}
		/// <summary>
		/// LogicDebugString, TreeFormattedDebugString and ToDebuggerDisplay all go through this
		/// property, so one override changes all three.
		/// </summary>
		public virtual string DebugString
		{
			get
			{
				return ExpressionSyntax;
			}
		}

		public string TreeFormattedDebugString
		{
			get
			{
				return FormatExpressionForDebug(this.DebugString);
			}
		}

		public override string ToString()
		{
			return ExpressionSyntax;
		}
		/// <summary>
		/// A single-line value becomes "name:value\r\n"; for example, name "A" and value 5 give
		/// "A:5\r\n", and a null value prints as "null". A value containing "\r\n" is placed on the
		/// lines after "name:", with each line indented by Debug_GetIndented.
		/// </summary>
		public static string Debug_GetFormatedAspect(string name, object value)
		{
			var valueText = "null";
			if (value != null)
			{
				valueText = value.ToString();
			}

			if (valueText.Contains("\r\n"))
			{
				var indentedParsed = Debug_GetIndented(valueText);
				return name + ":\r\n" + indentedParsed;
			}
			return name + ":" + valueText + "\r\n";

		}

		/// <summary>
		/// Reading line by line splits on both "\r\n" and "\n". Each line gets a three-space prefix
		/// and an Environment.NewLine ending, and an empty source returns an empty string.
		/// </summary>
		public static string Debug_GetIndented(string source)
		{
			var reader = new System.IO.StringReader(source);
			var sb = new StringBuilder();
			var line = reader.ReadLine();
			while (line != null)
			{
                sb.AppendLine("   " + line);
				line = reader.ReadLine();
			}
			return sb.ToString();
		}

		/// <summary>
		/// The base never reports an authoring error.
		/// </summary>
		public virtual bool HasAuthoringError
		{
			get { return false; }
		}

		IDataTypeInfo IEvalInfo.ResultDataType
		{
			get
			{
				return ResultDataType;
			}
		}

		/// <summary>
		/// The getter throws a BuildException while ResultContext is unset, and the setter rejects
		/// null. Setting a type stores the context built by GetDataTypeResultContext, and the
		/// getter then reads the type back out of that context.
		/// </summary>
		public virtual DataTypeInfo ResultDataType
		{
			get
			{
				if (this.ResultContext == null)
				{
                    throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage(string.Format("Internal Error - Result Context Not Set - {0}:{1}", FunctionSyntax, FunctionId)));
				}
				return this.ResultContext.DataTypeInfo;
			}
			set
			{
				if (value == null)
				{
                    throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage(string.Format("Internal Error - Result Data Set To Null - {0}:{1}", FunctionSyntax, FunctionId)));
				}
				this.ResultContext = value.GetDataTypeResultContext();
			}
		}

        /// <summary>
        /// Wraps the text in double quotes and doubles any inner quote, so a"b becomes "a""b".
        /// </summary>
        public static string QuoteLiteral(string literal)
        {
            return "\"" + literal.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Trims the text first. It returns true when the first and last characters are both double
        /// quotes or both single quotes. Empty or whitespace-only input returns false, and a lone
        /// quote character counts as quoted because it is both the first and the last character.
        /// </summary>
        public static bool IsQuotedString(string expression)
        {
            var trimmedExpression = expression.Trim();
            if (trimmedExpression.Length == 0)
                return false;

            if (trimmedExpression[0] == '"' && trimmedExpression[trimmedExpression.Length - 1] == '"')
                return true;
            if (trimmedExpression[0] == '\'' && trimmedExpression[trimmedExpression.Length - 1] == '\'')
                return true;

            return false;
        }

        private enum FormatExpressionParseMode
        {
            Reading,
            InLiteralString
        }

        /// <summary>
        /// Removes line breaks and triple spaces, such as the indentation added by
        /// Debug_GetIndented, then scans one character at a time. '(' goes on its own line and
        /// deepens the indent, ')' goes on its own line one level shallower, and ',' starts a new
        /// line at the current level. For example, "f(a,b)" becomes the lines f, (, "   a", "
        /// ,b", ). Characters inside double-quoted literals are copied without this layout.
        /// </summary>
        public static string FormatExpressionForDebug(string expression)
        {
            expression = expression.Replace("\r\n", "");
            expression = expression.Replace("   ", "");
            var formattedExpression = "";
            var indentLevel = 0;
            Func<int, string> genIndentString = (indentLevel2) =>
            {
                var res2 = "";
                for (int j = 0; j < indentLevel2; j++)
                {
                    res2 += "   ";
                }
                return res2;
            };

            // temp-replace () with temp guid
            var tempContinuationGuid = Guid.NewGuid().ToString();
            // Each empty "()" is swapped for a GUID string made only of hex digits and hyphens.
            // The scanner passes that token through untouched, so calls with no arguments stay on
            // one line, and the last line swaps "()" back in.
            expression = expression.Replace("()", tempContinuationGuid);

            var parseMode = FormatExpressionParseMode.Reading;
            foreach (char currentChar in expression)
            {
                switch (parseMode)
                {
                    case FormatExpressionParseMode.Reading:
                        if (currentChar == '(')
                        {
                            formattedExpression += "\r\n";
                            formattedExpression += genIndentString(indentLevel);
                            formattedExpression += currentChar.ToString();
                            formattedExpression += "\r\n";
                            indentLevel++;
                            formattedExpression += genIndentString(indentLevel);
                        }
                        else if (currentChar == ')')
                        {
                            // An unmatched ')' pushes indentLevel below zero; genIndentString then
                            // adds no indent, because its loop does not run.
                            indentLevel--;
                            formattedExpression += "\r\n";
                            formattedExpression += genIndentString(indentLevel);
                            formattedExpression += currentChar.ToString();
                        }
                        else if (currentChar == ',')
                        {
                            formattedExpression += "\r\n";
                            formattedExpression += genIndentString(indentLevel);
                            formattedExpression += currentChar.ToString();
                        }
                        else if (currentChar == '"')
                        {
                            formattedExpression += currentChar.ToString();
                            // Literal mode ends at the next '"'. A doubled quote produced by
                            // QuoteLiteral leaves literal mode and enters it again at once, so the
                            // literal's text is still copied unchanged.
                            parseMode = FormatExpressionParseMode.InLiteralString;
                        }
                        else
                        {
                            formattedExpression += currentChar.ToString();
                        }
                        break;
                    case FormatExpressionParseMode.InLiteralString:
                        formattedExpression += currentChar.ToString();
                        if (currentChar == '"')
                        {
                            parseMode = FormatExpressionParseMode.Reading;
                        }
                        break;
                }
            }

            var sb = new StringBuilder();

            // Drops the whitespace-only lines left by nested brackets. For example, in "f((x))"
            // the indent written after the first '(' is followed straight away by a line break for
            // the second '(', which leaves a line of spaces only.
            foreach (string line in formattedExpression.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    sb.AppendLine(line);
                }
            }

            return sb.ToString().Replace(tempContinuationGuid, "()");
        }

        /// <summary>
        /// The base always throws; only subclasses that can resolve to an element reference
        /// override this.
        /// </summary>
        public virtual EvalInfo GetEvalToTailContainerContext(IxbeLix.Repository.Infos.Builders.BuildEngine engine)
        {
            throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unable to resolve expression to an element reference"));
        }

        /// <summary>
        /// Lazily concatenates the values read by each non-null argument in argument order, and
        /// keeps duplicates.
        /// </summary>
        public static IEnumerable<ValueInfo> Union_EvalInfo_GetValuesRead(params EvalInfo[] evalInfos)
        {
            foreach (EvalInfo evalInfo in evalInfos)
            {
                if (evalInfo != null)
                {
                    foreach (ValueInfo valueInfo in evalInfo.GetValuesRead())
                    {
                        yield return valueInfo;
                    }
                }
            }
        }
        /// <summary>
        /// An identical reference is checked first. Next the primary type wins if it accepts
        /// assignment from the secondary, and then the secondary wins if it accepts the primary. So
        /// when each type accepts the other, the primary is used, and when neither does, the method
        /// returns false with a null result.
        /// </summary>
        public static bool TryReconcileMultiplePotentialResultDataTypes(IxbeLix.Repository.Infos.Builders.BuildEngine engine, DataTypeInfo primaryTypeInfo, DataTypeInfo secondardTypeInfo, out DataTypeInfo resultTypeToUse)
        {
            if (primaryTypeInfo == secondardTypeInfo)
            {
                resultTypeToUse = primaryTypeInfo;
                return true;
            }
            else if (primaryTypeInfo.SupportsAssignmentFrom(secondardTypeInfo))
            {
                resultTypeToUse = primaryTypeInfo;
                return true;
            }
            else if (secondardTypeInfo.SupportsAssignmentFrom(primaryTypeInfo))
            {
                resultTypeToUse = secondardTypeInfo;
                return true;
            }
            else
            {
                resultTypeToUse = null;
                return false;
            }
        }

        #region Trace Event Generation
        /// <summary>
        /// These trace flags are false in the base; subclasses override the ones that apply to
        /// them.
        /// </summary>
        public virtual bool IsOperator
        {
            get { return false; }
        }

        public virtual bool IsElementEvaluation
        {
            get { return false;  }
        }

        public virtual bool IsLiteral
        {
            get { return false;  }
        }

        public string ToDebuggerDisplay()
        {
            return this.DebugString;
        }

        /// <summary>
        /// Walks the frame's non-passthrough children once, filling childFrames for a later event.
        /// ProcessElement and ProcessAgenda children are always kept, ValueSet, MemberAdded and
        /// MemberRemoved are kept only when trackStateChanges is set, and Error only when
        /// trackErrors is set. Each EvaluateFunctionArgument child is matched by name to a config
        /// and becomes an attribute, a composed action or an evaluation on traceEvent. Other
        /// activity types are ignored. Nested events are yielded as they are found, and traceEvent
        /// is always yielded last.
        /// </summary>
        public static IEnumerable<Runtime.Tracing.Events.TraceEventFrameSet> GenerateTraceEventAndEvaluationDetails(Runtime.Tracing.Events.TraceEvent traceEvent, Runtime.Tracing.Frames.ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, bool trackStateChanges, bool trackErrors, params EvaluationDetailConfig[] evalDetailConfig)
        {
            List<Runtime.Tracing.Frames.ITraceFrame> childFrames = new List<Runtime.Tracing.Frames.ITraceFrame>();

            foreach (var childFrame in frame.GetNonPassthroughChildFrames())
            {
                switch (childFrame.ActivityType)
                {
                    // Child frames to be parsed in a trace event that follows this event
                    case Runtime.Tracing.Frames.TraceActivityType.ProcessElement:
                    case Runtime.Tracing.Frames.TraceActivityType.ProcessAgenda:
                        childFrames.Add(childFrame);
                        break;
                    // Value set events
                    case Runtime.Tracing.Frames.TraceActivityType.ValueSet:
                        // Handle evaluation of rule as a value set event
                        if (frame.ActivityType == Runtime.Tracing.Frames.TraceActivityType.EvaluateRule)
                        {
                            // While a rule is evaluated, a ValueSet on the rule's own state value
                            // that has a value-changed aspect marks the event as changed. This
                            // happens whether or not the frame is kept.
                            if (childFrame.StateValueId == frame.StateValueId && childFrame.HasValueChangedAspect())
                            {
                                traceEvent.ValueChanged = true;
                            }
                        }
                        if (trackStateChanges)
                        {
                            childFrames.Add(childFrame);
                        }
                        break;
                    // Child object events - add or remove child object
                    case Runtime.Tracing.Frames.TraceActivityType.MemberAdded:
                    case Runtime.Tracing.Frames.TraceActivityType.MemberRemoved:
                        if (trackStateChanges)
                        {
                            childFrames.Add(childFrame);
                        }
                        break;
                    // Error event
                    case Runtime.Tracing.Frames.TraceActivityType.Error:
                        if (trackErrors)
                        {
                            childFrames.Add(childFrame);
                        }
                        break;
                    // Evaluate argument - see if arg with the specified name exists
                    case Runtime.Tracing.Frames.TraceActivityType.EvaluateFunctionArgument:
                        // The first config whose ArgumentName matches by EqualsName is used.
                        // Arguments with no config contribute nothing.
                        EvaluationDetailConfig config = evalDetailConfig.FirstOrDefault(c => c.ArgumentName.EqualsName(childFrame.Name));
                        if (config != null)
                        {
                            switch (config.Type)
                            {
                                // Simple attribute
                                case EvaluationDetailType.Attribute:
                                    traceEvent.AddAttribute(config.DisplayName, childFrame.Result);
                                    break;
                                // Composed action
                                case EvaluationDetailType.ComposedAction:
                                    Runtime.Tracing.Frames.ITraceFrame functionFrame;
                                    if (childFrame.TryFindEvaluateFunctionFrame(out functionFrame))
                                    {
                                        ITraceEvaluationInfo evalInfo = infoResolver.ResolveInfo(functionFrame.StateValueId) as ITraceEvaluationInfo;
                                        if (evalInfo != null)
                                        {
                                            // Evaluation event
                                            foreach (var tef in evalInfo.GenerateTraceEvaluation(traceEvent.ParentEventId, functionFrame, infoResolver, traceEvent, languageRuleDefId))
                                            {
                                                // A set that belongs to this same traceEvent has its
                                                // child frames merged into this event's frames
                                                // instead of being yielded. That way the event is
                                                // yielded only once, at the end.
                                                if (tef.TraceEvent == traceEvent)
                                                {
                                                    childFrames.AddRange(tef.ChildFrames);
                                                }
                                                else
                                                {
                                                    yield return tef;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Default, calc nested calculations and visible evaluation
                                default:
                                    // Generate user created trace events in calc
                                    foreach (var event2 in GenerateNestedCalculationTraceEvents(traceEvent.ParentEventId, childFrame, infoResolver, languageRuleDefId))
                                    {
                                        yield return event2;
                                    }
                                    // Get display name
                                    traceEvent.AddEvaluation(config.GetDisplayName == null ? config.DisplayName : config.GetDisplayName(childFrame), childFrame, infoResolver);
                                    break;
                            }
                            // Invoke and child frame action callback if it's present in the config
                            if (config.ChildFrameAction != null)
                            {
                                // The callback runs for every matched config type, including a
                                // ComposedAction whose function frame was not found.
                                config.ChildFrameAction(traceEvent, childFrame);
                            }
                        }
                        break;
                }
            }

            // Yield trace event and child frame set
            yield return new Runtime.Tracing.Events.TraceEventFrameSet(traceEvent, childFrames);
        }

        /// <summary>
        /// Walks the tree depth-first. A ProcessElement child that resolves to a FieldInfo yields
        /// that field's trace events and is not descended into. An Error child yields an error
        /// event and is still descended into. Every other child is just descended into. Every event
        /// receives the same parentEventId.
        /// </summary>
        public static IEnumerable<Runtime.Tracing.Events.TraceEventFrameSet> GenerateNestedCalculationTraceEvents(int parentEventId, Runtime.Tracing.Frames.ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId)
        {
            foreach (var child in frame.GetNonPassthroughChildFrames())
            {
                // Process element eval - might be a user trace event
                if (child.ActivityType == Runtime.Tracing.Frames.TraceActivityType.ProcessElement)
                {
                    // User created trace events in calcs
                    FieldInfo fieldInfo = infoResolver.ResolveInfo(child.StateValueId) as FieldInfo;
                    if (fieldInfo != null)
                    {

                        foreach (var i in ((ITraceEventInfo)fieldInfo).GenerateTraceEvent(parentEventId, child, infoResolver, languageRuleDefId, Guid.Empty))
                        {
                            yield return i;
                        }
                        // Skips the recursive walk below for this child, so events under a field
                        // come only from that field's GenerateTraceEvent.
                        continue;
                    }
                }
                // Error
                else if (child.ActivityType == Runtime.Tracing.Frames.TraceActivityType.Error)
                {
                    yield return new Runtime.Tracing.Events.TraceEventFrameSet(Runtime.Tracing.TraceEventFactory.CreateErrorTraceEvent(parentEventId, child, infoResolver));
                }
                foreach (var i in GenerateNestedCalculationTraceEvents(parentEventId, child, infoResolver, languageRuleDefId))
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Called from within Info.GenerateTraceEvaluation. Could return a complex representation of the nested calculations to be transformed into the variable names.
        /// </summary>
        /// <example>ToNumber(Calc2(1)) + 1, returns Dictionary{"Calc2(1)", "Computed"}. Output is "Variable1 is 2 and Computed is 1."</example>
        /// <example>RefValue:Concat(RefValue2) + RefValue3, returns Dictionary{"RefValue:Concat(RefValue2)", "Ralph"}. Output is "Variable1 is Ralph and RefValue3 is Smith."</example>
        /// <returns></returns>
        protected virtual Runtime.Tracing.Events.TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, Runtime.Tracing.Frames.ITraceFrame evalFunctionArgFrame, Runtime.Tracing.Frames.ITraceFrame evalFunctionFrame, Runtime.Tracing.Events.TraceEventEvaluationDetailSourceKey sourceKey)
        {
            return Runtime.Tracing.Events.TraceEventEvaluationDetail.Empty;
        }

        /// <summary>
        /// Called from Info.GenerateTraceEvaluations to build a TraceEventEvaluationDetail. Calls CreateEvaluationDetailPairs to walk the Eval tree looking for complex expressions.
        /// </summary>
        public static Runtime.Tracing.Events.TraceEventEvaluationDetail GetEvaluationDetailPairs(IInfoResolver infoResolver, Runtime.Tracing.Frames.ITraceFrame evalFunctionArgFrame, Runtime.Tracing.Events.TraceEventEvaluationDetailSourceKey sourceKey)
        {
            Runtime.Tracing.Frames.ITraceFrame functionFrame;
            // Returns Empty when no evaluate-function frame is found under the argument frame, and
            // also when the resolved info is not an EvalInfo. Otherwise the work is handed to that
            // node's virtual CreateEvaluationDetailPairs, with a source key started for this
            // argument.
            if (!evalFunctionArgFrame.TryFindEvaluateFunctionFrame(out functionFrame))
            {
                return Runtime.Tracing.Events.TraceEventEvaluationDetail.Empty;
            }
            EvalInfo evalInfo = infoResolver.ResolveInfo(functionFrame.StateValueId) as EvalInfo;
            if (evalInfo != null)
            {
                return evalInfo.CreateEvaluationDetailPairs(infoResolver, evalFunctionArgFrame, functionFrame, sourceKey.StartArgument(evalFunctionArgFrame));
            }
            return Runtime.Tracing.Events.TraceEventEvaluationDetail.Empty;
        }
        #endregion
    }
}
