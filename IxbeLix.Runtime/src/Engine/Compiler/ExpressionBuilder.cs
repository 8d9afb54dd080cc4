/*
 * Turns rule-engine infos into LINQ expression trees: it looks up the Function for an info by its
 * FunctionId in a shared static cache and wraps build failures in ExpressionCompilerException,
 * adding the info to that exception's context stack. Argument, condition and rule builders add
 * tracing, detail statistics and execution-log calls around those trees when flags on the
 * FunctionCompileContext ask for them. Each traced piece draws a fresh frame id from the trace
 * consumer and builds its body in an inner context tied to that id, so nested traces name it as
 * their parent. Start and end trace calls are paired through finally blocks.
 * InstrumentFunction<TResult> is the runtime method that traced trees call for a single function
 * evaluation.
 */
namespace IxbeLix.Runtime.Engine.Compiler {
	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using Dependencies;
	using ImplicitCasting;
	using Instrumentation;
	using Logic;
	using Repository.Constraints;
	using Repository.Infos;
	using State;

	internal static class ExpressionBuilder {
		/// <summary>
		/// Shared by every compile through this static class; TryGetFunction reads it by Guid key.
		/// </summary>
		private static readonly FunctionCache FunctionCache;
		/// <summary>
		/// Open generic definition of InstrumentFunction&lt;TResult&gt;;
		/// InstrumentFunction(compileContext, ...) closes it over the real lambda body type when it
		/// emits the call.
		/// </summary>
		private static readonly MethodInfo InstrumentFunctionEvalMethodInfo;

		[DebuggerStepThrough]
		static ExpressionBuilder() {
			// The delegate cast picks the generic method closed over object, and
			// GetGenericMethodDefinition then strips that type argument so MakeGenericMethod can
			// supply another one later.
			InstrumentFunctionEvalMethodInfo = ((Func<StateContainer, DependencyScope, long, string, IEvalInfo, EvalResult<object>, object>)InstrumentFunction<object>).Method.GetGenericMethodDefinition();

			FunctionCache = new FunctionCache();
		}

		/// <summary>
		/// Reads FunctionId from an IEvalInfo first, then from an IExecutableInfo. If the info is
		/// neither, the lookup runs with Guid.Empty as the key, and the result depends only on what
		/// the cache holds for it.
		/// </summary>
		public static bool TryGetFunction(IInfo info, out Function function) {
			Guid functionId = Guid.Empty;

			var evalInfo = info as IEvalInfo;
			if (null != evalInfo) {
				functionId = evalInfo.FunctionId;
			}
			else {
				var executableInfo = info as IExecutableInfo;
				if (null != executableInfo) {
					functionId = executableInfo.FunctionId;
				}
			}

			return FunctionCache.TryGetValue(functionId, out function);
		}

		/// <summary>
		/// Builds the tree for an executable element through the given Function and wraps it in a
		/// block from the compile context. Failures are normalised so that callers mostly see
		/// ExpressionCompilerException, with a few kinds let through unchanged.
		/// </summary>
		public static Expression BuildExecutableElementExpression(IExecutableInfo info, Function function, FunctionCompileContext compileContext) {
			Expression expr;

			try {
				expr = function.BuildExecutableElementExpressionTree(info, compileContext);
			}
			catch (ExpressionCompilerException e) {
				e.AddToContextStack(info);
				throw;
			}
			catch (EngineException e) {
				if (e.RuntimeErrorCode == RuntimeErrorCode.UnableToLoadTargetType) {
					throw; // Cannot be recovered from.
				}
				// Other engine errors become compiler errors tied to this info, which requires the
				// info to be an Info subclass because of the cast.
				throw new ExpressionCompilerException((Info)info, e);
			}
			catch (IntegrationException) {
				// Passthrough our own IntegrationExceptions.
				throw;
			}
			catch (Exception ex) {
				// Anything not handled above is wrapped the same way; unlike the two syntax
				// builders below, this method lets IntegrationException through unwrapped.
				throw new ExpressionCompilerException((Info)info, ex);
			}

			// With math checking enabled, the element's tree is wrapped in the math try/catch
			// built by MathFunctionBase before it goes into the block.
			if (compileContext.State.CheckForMathExceptions) {
				expr = Logic.SyntaxFunctions.Math.MathFunctionBase.MakeMathTryCatchExpression(compileContext, expr);
			}

			return compileContext.MakeBlock(new[] { expr });
		}
		/// <summary>
		/// Compiles an eval info as a syntax function inside a fresh inner context. Its catch chain
		/// matches the executable version except that IntegrationException is wrapped here too.
		/// </summary>
		public static Expression BuildSyntaxFunctionExpression(IEvalInfo evalInfo, FunctionCompileContext compileContext) {
			// The inner context is made before the build so the function's tree and the final
			// block share the same context.
			var functionContext = compileContext.MakeInnerContext();

			Expression expr;

			try {
				Function function;
				if (!TryGetFunction(evalInfo, out function)) {
					// A missing cache entry is reported through the same exception type as build
					// failures, so the first catch below also puts this info on the context stack.
					throw new ExpressionCompilerException((Info)evalInfo, RuntimeErrorMessageFactory.CannotFindExecutableFunctionForInfo(evalInfo.GetType().Name).ErrorMessage);
				}

				expr = function.BuildSyntaxFunctionExpressionTree(evalInfo, functionContext);
			}
			catch (ExpressionCompilerException e) {
				e.AddToContextStack(evalInfo);
				throw;
			}
			catch (EngineException e) {
				if (e.RuntimeErrorCode == RuntimeErrorCode.UnableToLoadTargetType) {
					throw; // Cannot be recovered from.
				}
				throw new ExpressionCompilerException((Info)evalInfo, e);
			}
			catch (Exception ex) {
				throw new ExpressionCompilerException((Info)evalInfo, ex);
			}

			return functionContext.MakeBlock(new[] { expr });
		}

		/// <summary>
		/// Builds the assignment-target form of an eval info, a tree meant to be written to rather
		/// than read, through the same lookup and exception handling as
		/// BuildSyntaxFunctionExpression.
		/// </summary>
		public static Expression BuildSyntaxAssignmentTargetExpression(IEvalInfo evalInfo, FunctionCompileContext compileContext) {
			var functionContext = compileContext.MakeInnerContext();

			Expression expr;

			try {
				Function function;
				if (!TryGetFunction(evalInfo, out function)) {
					throw new ExpressionCompilerException((Info)evalInfo, RuntimeErrorMessageFactory.CannotFindExecutableFunctionForInfo(evalInfo.GetType().Name).ErrorMessage);
				}

				// The target tree is built with the caller's context, while the block below is
				// made from the inner context created above.
				expr = function.BuildAssignmentTargetExpressionTree(evalInfo, compileContext);
			}
			catch (ExpressionCompilerException e) {
				e.AddToContextStack(evalInfo);
				throw;
			}
			catch (EngineException e) {
				if (e.RuntimeErrorCode == RuntimeErrorCode.UnableToLoadTargetType) {
					throw; // Cannot be recovered from.
				}
				throw new ExpressionCompilerException((Info)evalInfo, e);
			}
			catch (Exception ex) {
				throw new ExpressionCompilerException((Info)evalInfo, ex);
			}

			return functionContext.MakeBlock(new[] { expr });
		}

		/// <summary>
		/// Extension entry points used by Function implementations; these two forward straight to
		/// the builders with no tracing.
		/// </summary>
		public static Expression BuildFunctionArgument(this FunctionCompileContext compileContext, IEvalInfo info) {
			return BuildSyntaxFunctionExpression(info, compileContext);
		}

		public static Expression BuildFunctionArgumentAssignmentTarget(this FunctionCompileContext compileContext, IEvalInfo info) {
			return BuildSyntaxAssignmentTargetExpression(info, compileContext);
		}

		/// <summary>
		/// The argument is compiled in a scope built by MakeScopeWithCallingContext, which hands
		/// the builder the context it should use.
		/// </summary>
		public static Expression BuildFunctionArgumentWithCallingContext(this FunctionCompileContext compileContext, IEvalInfo info) {
			return compileContext.MakeScopeWithCallingContext(cc => BuildSyntaxFunctionExpression(info, cc));
		}

		/// <summary>
		/// Evaluates the argument against newContext while keeping the current frame id, so any
		/// trace inside still hangs off the caller's frame.
		/// </summary>
		public static Expression BuildFunctionArgumentWithNewContext(this FunctionCompileContext compileContext, IEvalInfo info, Expression newContext) {
			return compileContext.MakeScopeWithNewContext(newContext, compileContext.FrameIdExpr, cc => BuildSyntaxFunctionExpression(info, cc));
		}

		/// <summary>
		/// Catch handlers shared by traced argument evaluation. Engine errors store their message
		/// in result, gain a reference to container, info and frame, and are rethrown. The three
		/// halt and stop exceptions are rethrown untouched. Any other exception stores its Message
		/// and is replaced by a new EngineException. Rethrow and the throw helper take returnType
		/// so each handler's type matches the try body's type, as a TryCatch node requires.
		/// </summary>
		private static CatchBlock[] CreateCatchBlocks(ParameterExpression result, Type returnType, Expression container, Expression evalInfo, Expression frameId, ParameterExpression engineEx, ParameterExpression ex) {
			return new[]
				   {
					   Expression.Catch(engineEx,
									   Expression.Block(Expression.Assign(result, EngineException.Expressions.GetErrorMessage(engineEx)),
														EngineException.Expressions.AddReference(engineEx, container, evalInfo, frameId),
														Expression.Rethrow(returnType))),
					   Expression.Catch(typeof(HaltRuleSetException),
									   Expression.Rethrow(returnType)),
					   Expression.Catch(typeof(HaltEngineException),
									   Expression.Rethrow(returnType)),
					   Expression.Catch(typeof(StopEngineOnErrorException),
									   Expression.Rethrow(returnType)),
					   Expression.Catch(ex,
									   Expression.Block(Expression.Assign(result, Expression.Property(ex, typeof(Exception).GetProperty("Message"))),
													   EngineException.Expressions.ThrowNewEngineException(container, evalInfo, frameId, ex, returnType)))
				   };
		}

		/// <summary>
		/// Named-argument form. Without tracing this is plain BuildSyntaxFunctionExpression. With
		/// tracing, the argument is compiled in a context bound to a new frame-id variable, and
		/// InstrumentFunctionArgument assigns that id, emits the start trace, evaluates the
		/// argument and emits the end trace in a finally.
		/// </summary>
		public static Expression BuildFunctionArgument(this FunctionCompileContext compileContext, IEvalInfo evalInfo, LogicInfoArgument argumentName) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				// The context must exist before the argument is compiled, because any tracing
				// inside the argument reads its parent frame from this context.
				var cc = compileContext.MakeContextForTracedFunctionArgument(newFrameId);
				var argumentExpression = BuildSyntaxFunctionExpression(evalInfo, cc);
				var result = Expression.Variable(argumentExpression.Type);
				var argResult = Expression.Variable(typeof(object));

				// Start trace links the caller's frame, from FrameIdExpr, to the new frame; the
				// end trace reads the object-typed argResult, which holds the boxed value or an
				// error message.
				var instrumentStart = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, evalInfo, argumentName, compileContext.FrameIdExpr, newFrameId);
				var instrumentEnd = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, argResult, newFrameId);

				return InstrumentFunctionArgument(compileContext, evalInfo, newFrameId, result, argResult, argumentExpression, instrumentStart, instrumentEnd);
			}

			return BuildSyntaxFunctionExpression(evalInfo, compileContext);
		}

		/// <summary>
		/// Same as the named overload, but the trace records the argument by its position
		/// (argumentIndex) instead of a LogicInfoArgument name.
		/// </summary>
		public static Expression BuildFunctionArgument(this FunctionCompileContext compileContext, IEvalInfo evalInfo, int argumentIndex) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				var cc = compileContext.MakeContextForTracedFunctionArgument(newFrameId);
				var argumentExpression = BuildSyntaxFunctionExpression(evalInfo, cc);
				var result = Expression.Variable(argumentExpression.Type);
				var argResult = Expression.Variable(typeof(object));

				var instrumentStart = ExecutionTraceConsumer.Expressions.TraceOrdinalFunctionArgumentStart(compileContext, compileContext.ContextExpr, evalInfo, argumentIndex, compileContext.FrameIdExpr, newFrameId);
				var instrumentEnd = ExecutionTraceConsumer.Expressions.TraceOrdinalFunctionArgumentEnd(compileContext, argResult, newFrameId);

				return InstrumentFunctionArgument(compileContext, evalInfo, newFrameId, result, argResult, argumentExpression, instrumentStart, instrumentEnd);
			}

			return BuildSyntaxFunctionExpression(evalInfo, compileContext);
		}

		/// <summary>
		/// Like the named BuildFunctionArgument, but the argument is compiled inside
		/// MakeScopeWithNoDependencyTracking. In the traced path that scope sits inside the traced
		/// context, so nested traces still parent to the new frame.
		/// </summary>
		public static Expression BuildFunctionArgumentWithNoDependencyTracking(this FunctionCompileContext compileContext, IEvalInfo evalInfo, LogicInfoArgument argumentName) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				var cc = compileContext.MakeContextForTracedFunctionArgument(newFrameId);

				var argumentExpression = cc.MakeScopeWithNoDependencyTracking(ccx => BuildSyntaxFunctionExpression(evalInfo, ccx));
				var result = Expression.Variable(argumentExpression.Type);
				var argResult = Expression.Variable(typeof(object));

				var instrumentStart = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, evalInfo, argumentName, compileContext.FrameIdExpr, newFrameId);
				var instrumentEnd = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, argResult, newFrameId);

				return InstrumentFunctionArgument(compileContext, evalInfo, newFrameId, result, argResult, argumentExpression, instrumentStart, instrumentEnd);
			}

			return compileContext.MakeScopeWithNoDependencyTracking(ccx => BuildSyntaxFunctionExpression(evalInfo, ccx));
		}

		/// <summary>
		/// Evaluates the argument against newContext. When tracing, the new frame id is passed to
		/// MakeScopeWithNewContext in place of the caller's FrameIdExpr, while the start trace
		/// still records the caller's frame as parent.
		/// </summary>
		public static Expression BuildFunctionArgumentWithNewContext(this FunctionCompileContext compileContext, IEvalInfo evalInfo, LogicInfoArgument argumentName, Expression newContext) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Parameter(typeof(long));
				var argumentExpression = compileContext.MakeScopeWithNewContext(newContext, newFrameId, cc => BuildSyntaxFunctionExpression(evalInfo, cc));
				var result = Expression.Variable(argumentExpression.Type);
				var argResult = Expression.Variable(typeof(object));

				var instrumentStart = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, evalInfo, argumentName, compileContext.FrameIdExpr, newFrameId);
				var instrumentEnd = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, argResult, newFrameId);

				return InstrumentFunctionArgument(compileContext, evalInfo, newFrameId, result, argResult, argumentExpression, instrumentStart, instrumentEnd);
			}

			return compileContext.MakeScopeWithNewContext(newContext, compileContext.FrameIdExpr, cc => BuildSyntaxFunctionExpression(evalInfo, cc));
		}

		/// <summary>
		/// Evaluates the argument in the scope from MakeScopeWithOuterContext; as with the
		/// new-context version, the frame id passed to the scope is the new one when tracing and
		/// the caller's one otherwise.
		/// </summary>
		public static Expression BuildFunctionArgumentWithOuterContext(this FunctionCompileContext compileContext, IEvalInfo evalInfo, LogicInfoArgument argumentName) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				var argumentExpression = compileContext.MakeScopeWithOuterContext(newFrameId, cc => BuildSyntaxFunctionExpression(evalInfo, cc));
				var result = Expression.Variable(argumentExpression.Type);
				var argResult = Expression.Variable(typeof(object));

				var instrumentStart = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, evalInfo, argumentName, compileContext.FrameIdExpr, newFrameId);
				var instrumentEnd = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, argResult, newFrameId);

				return InstrumentFunctionArgument(compileContext, evalInfo, newFrameId, result, argResult, argumentExpression, instrumentStart, instrumentEnd);
			}

			return compileContext.MakeScopeWithOuterContext(compileContext.FrameIdExpr, cc => BuildSyntaxFunctionExpression(evalInfo, cc));
		}

		/// <summary>
		/// Traced wrapper for an assignment target: the same frame-id handling as
		/// BuildFunctionArgument, but the body comes from BuildSyntaxAssignmentTargetExpression.
		/// </summary>
		public static Expression BuildFunctionArgumentAssignmentTarget(this FunctionCompileContext compileContext, IEvalInfo evalInfo, LogicInfoArgument argumentName) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				var cc = compileContext.MakeContextForTracedFunctionArgument(newFrameId);
				var argumentExpression = BuildSyntaxAssignmentTargetExpression(evalInfo, cc);
				var result = Expression.Variable(argumentExpression.Type);
				var argResult = Expression.Variable(typeof(object));

				var instrumentStart = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, evalInfo, argumentName, compileContext.FrameIdExpr, newFrameId);
				var instrumentEnd = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, argResult, newFrameId);

				return InstrumentFunctionArgument(compileContext, evalInfo, newFrameId, result, argResult, argumentExpression, instrumentStart, instrumentEnd);
			}

			return BuildSyntaxAssignmentTargetExpression(evalInfo, compileContext);
		}

		/// <summary>
		/// Assignment-target counterpart of BuildFunctionArgumentWithNewContext, scoping the target
		/// to newContext with the frame id chosen the same way.
		/// </summary>
		public static Expression BuildFunctionArgumentAssignmentTargetWithNewContext(this FunctionCompileContext compileContext, IEvalInfo evalInfo, LogicInfoArgument argumentName, Expression newContext) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				var argumentExpression = compileContext.MakeScopeWithNewContext(newContext, newFrameId, cc => BuildSyntaxAssignmentTargetExpression(evalInfo, cc));
				var result = Expression.Variable(argumentExpression.Type);
				var argResult = Expression.Variable(typeof(object));

				var instrumentStart = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, evalInfo, argumentName, compileContext.FrameIdExpr, newFrameId);
				var instrumentEnd = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, argResult, newFrameId);

				return InstrumentFunctionArgument(compileContext, evalInfo, newFrameId, result, argResult, argumentExpression, instrumentStart, instrumentEnd);
			}

			return compileContext.MakeScopeWithNewContext(newContext, compileContext.FrameIdExpr, cc => BuildSyntaxAssignmentTargetExpression(evalInfo, cc));
		}

		/// <summary>
		/// Compiles an exclusive rule's condition to a bool tree. In the traced branch and the
		/// plain branch, any exception from the condition goes to HandleRuntimeException and the
		/// condition then counts as false. The detail-statistics-only branch has no catch of its
		/// own.
		/// </summary>
		public static Expression BuildExclusiveRuleCondition(this FunctionCompileContext compileContext, IExclusiveRuleConditionInfo conditionInfo) {
			Expression expr;

			// One catch variable is shared by whichever branch below builds a catch block.
			var ex = Expression.Parameter(typeof(Exception));

			if (compileContext.ShouldInstrument_TraceEvaluateExclusiveRuleCondition) {
				// Two frames are needed: newFrameId1 for the condition evaluation as a whole and
				// newFrameId2 for the condition argument nested inside it.
				var newFrameId1 = Expression.Variable(typeof(long));
				var newFrameId2 = Expression.Variable(typeof(long));

				var cc1 = compileContext.MakeContextForTracedFunctionArgument(newFrameId1);
				// cc2 derives from cc1 so that traces raised while evaluating the condition take
				// newFrameId2 as their parent.
				var cc2 = cc1.MakeContextForTracedFunctionArgument(newFrameId2);

				// NOTE: Evaluation of the CONDITION
				var condition = BuildSyntaxFunctionExpression(conditionInfo.ConditionEval, cc2).EnsureCastToBool();

				// Timing wraps only the condition evaluation: the start time is read before it,
				// and the statistics call receives both the start time and the bool result.
				if (compileContext.ShouldInstrument_DetailStats(conditionInfo)) {
					var beginTime = Expression.Variable(typeof(DateTime));
					var conditionResult = Expression.Variable(typeof(bool));
					condition = Expression.Block(
						new[] { beginTime, conditionResult },
						Expression.Assign(beginTime, RuleEngine.Expressions.UtcNow(compileContext.EngineExpr)),
						Expression.Assign(conditionResult, condition),
						RuleEngine.Expressions.Instrument_DetailStats_EvaluateRuleCondition(cc1, compileContext.RegisterConstant(conditionInfo), beginTime, conditionResult),
						conditionResult
						);
				}

				var instrumentResult = Expression.Variable(condition.Type);

				// The frame ids are assigned before either start trace runs. The finally emits the
				// argument end before the condition end, the reverse of the start order, so the
				// frames close innermost first.
				expr = Expression.Block(
					new[] { newFrameId1, newFrameId2, instrumentResult },
					Expression.Assign(newFrameId1, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
					Expression.Assign(newFrameId2, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
					ExecutionTraceConsumer.Expressions.TraceExclusiveRuleConditionEvalStart(compileContext, compileContext.ContextExpr, conditionInfo, compileContext.FrameIdExpr, newFrameId1),
					ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, conditionInfo.ConditionEval, LogicInfoArgument.Condition, newFrameId1, newFrameId2),
					Expression.TryCatchFinally(
						Expression.Assign(instrumentResult, condition),
						Expression.Block(
							ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, instrumentResult, newFrameId2),
							ExecutionTraceConsumer.Expressions.TraceExclusiveRuleConditionEvalEnd(compileContext, compileContext.ContextExpr, conditionInfo, instrumentResult, compileContext.FrameIdExpr, newFrameId1)),
						Expression.Catch(ex,
										Expression.Block(
											RuleEngine.Expressions.HandleRuntimeException(compileContext, ex, compileContext.ContextExpr, conditionInfo),
											Function.FalseExpression))),
					instrumentResult);
			}
			else if (compileContext.ShouldInstrument_DetailStats(conditionInfo)) {
				var beginTime = Expression.Variable(typeof(DateTime));
				var conditionResult = Expression.Variable(typeof(bool));
				var condition = BuildSyntaxFunctionExpression(conditionInfo.ConditionEval, compileContext).EnsureCastToBool();

				expr = Expression.Block(
					new[] { beginTime, conditionResult },
					Expression.Assign(beginTime, RuleEngine.Expressions.UtcNow(compileContext.EngineExpr)),
					Expression.Assign(conditionResult, condition),
					RuleEngine.Expressions.Instrument_DetailStats_EvaluateRuleCondition(compileContext, compileContext.RegisterConstant(conditionInfo), beginTime, conditionResult),
					conditionResult
					);
			}
			else {
				// NOTE: Evaluation of the CONDITION
				expr = Expression.TryCatch(
							BuildFunctionArgument(compileContext, conditionInfo.ConditionEval).EnsureCastToBool(),
							Expression.Catch(ex,
											Expression.Block(
												RuleEngine.Expressions.HandleRuntimeException(compileContext, ex, compileContext.ContextExpr, conditionInfo),
												Function.FalseExpression)));
			}

			return expr;
		}

		/// <summary>
		/// Compiles a rule's condition to a bool tree, adding tracing (under the Condition argument
		/// name), detail statistics and an execution-log entry as the context flags ask.
		/// </summary>
		public static Expression BuildConditionalRule(this FunctionCompileContext compileContext, ILogicInfo ruleInfo, IEvalInfo evalInfo) {
			Expression condition;

			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				var cc = compileContext.MakeContextForTracedFunctionArgument(newFrameId);

				// NOTE: Evaluation of the CONDITIONAL RULE
				var result = BuildSyntaxFunctionExpression(evalInfo, cc).EnsureCastToBool();

				// Statistics are taken inside the traced argument, so the measured time excludes
				// the trace start and end calls.
				if (compileContext.ShouldInstrument_DetailStats(ruleInfo)) {
					var beginTime = Expression.Variable(typeof(DateTime));
					var conditionResult = Expression.Variable(typeof(bool));
					result = Expression.Block(
						new[] { beginTime, conditionResult },
						Expression.Assign(beginTime, RuleEngine.Expressions.UtcNow(compileContext.EngineExpr)),
						Expression.Assign(conditionResult, result),
						RuleEngine.Expressions.Instrument_DetailStats_EvaluateRuleCondition(cc, compileContext.RegisterConstant(ruleInfo), beginTime, conditionResult),
						conditionResult
						);
				}

				var instrumentResult = Expression.Variable(result.Type);
				var argResult = Expression.Variable(typeof(object));

				var instrumentStart = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, evalInfo, LogicInfoArgument.Condition, compileContext.FrameIdExpr, newFrameId);
				var instrumentEnd = ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, argResult, newFrameId);

				// instrumentResult, the bool-typed variable, receives the condition value;
				// argResult carries its boxed copy to the end trace.
				condition = InstrumentFunctionArgument(compileContext, evalInfo, newFrameId, instrumentResult, argResult, result, instrumentStart, instrumentEnd);
			}
			else if (compileContext.ShouldInstrument_DetailStats(ruleInfo)) {
				var beginTime = Expression.Variable(typeof(DateTime));
				var conditionResult = Expression.Variable(typeof(bool));

				// NOTE: Evaluation of the CONDITIONAL RULE
				var result = BuildSyntaxFunctionExpression(evalInfo, compileContext).EnsureCastToBool();

				condition = Expression.Block(
					new[] { beginTime, conditionResult },
					Expression.Assign(beginTime, RuleEngine.Expressions.UtcNow(compileContext.EngineExpr)),
					Expression.Assign(conditionResult, result),
					RuleEngine.Expressions.Instrument_DetailStats_EvaluateRuleCondition(compileContext, compileContext.RegisterConstant(ruleInfo), beginTime, conditionResult),
					conditionResult
					);
			}
			else {
				// NOTE: Evaluation of the CONDITIONAL RULE
				condition = BuildSyntaxFunctionExpression(evalInfo, compileContext).EnsureCastToBool();
			}

			// The cast requires ruleInfo to also be an IExecutableInfo whenever execution messages
			// are on; otherwise it fails with InvalidCastException while compiling.
			if (compileContext.ShouldInstrument_ExecutionMessages && ((IExecutableInfo)ruleInfo).ShowInExecutionLog) {
				var result = Expression.Variable(typeof(bool));
				// The condition value is held in a variable so it can be logged and still be
				// returned as the block's value.
				condition = Expression.Block(
								new[] { result },
								Expression.Assign(result, condition),
								RuleEngine.Expressions.Instrument_LogExecuteRuleElementWithValue(compileContext, compileContext.ContextExpr, ruleInfo, result),
								result
							   );
			}

			return condition;
		}

		/// <summary>
		/// Shared body of the traced argument builders. Order of steps: assign the new frame id,
		/// reset the object-typed variable to its default, emit the start trace, then evaluate in a
		/// try whose finally emits the end trace. Callers pass their typed variable as argResult
		/// and their object variable as result. Inside, argResult takes the argument value and
		/// result its boxed copy; on failure the catch blocks put the error message in result
		/// before the finally reads it.
		/// </summary>
		private static Expression InstrumentFunctionArgument(FunctionCompileContext compileContext, IEvalInfo evalInfo, ParameterExpression newFrameId, ParameterExpression argResult, ParameterExpression result, Expression argumentExpression, Expression instrumentStart, Expression instrumentEnd) {
			var engineEx = Expression.Parameter(typeof(EngineException));
			var ex = Expression.Parameter(typeof(Exception));

			return Expression.Block(new[] { newFrameId, argResult, result, engineEx, ex },
									Expression.Assign(newFrameId, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
									Expression.Assign(result, Expression.Default(result.Type)),
									instrumentStart,
									Expression.TryCatchFinally(
											Expression.Block(
												Expression.Assign(argResult, argumentExpression),
												Expression.Assign(result, argResult.EnsureObjectResult()),
												argResult),
											instrumentEnd,
											CreateCatchBlocks(result, argResult.Type, compileContext.ContextExpr, compileContext.RegisterConstant(evalInfo), newFrameId, engineEx, ex)));
		}

		/// <summary>
		/// A constant cannot fail to evaluate, so with tracing on the start and end traces are
		/// emitted back to back with no try block, and the constant is the block's value.
		/// </summary>
		public static Expression InstrumentFunctionArgument(this FunctionCompileContext compileContext, IInfo info, LogicInfoArgument argumentName, ConstantExpression constant) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				return Expression.Block(new[] { newFrameId },
										Expression.Assign(newFrameId, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
										ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, info, argumentName, compileContext.FrameIdExpr, newFrameId),
										ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, constant.EnsureObjectResult(), newFrameId),
										constant);
			}

			return constant;
		}

		/// <summary>
		/// Same as the constant overload, for a parameter read: no try block, and the parameter is
		/// the block's value.
		/// </summary>
		public static Expression InstrumentFunctionArgument(this FunctionCompileContext compileContext, IInfo info, LogicInfoArgument argumentName, ParameterExpression parameter) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				return Expression.Block(new[] { newFrameId },
										Expression.Assign(newFrameId, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
										ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, info, argumentName, compileContext.FrameIdExpr, newFrameId),
										ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, parameter.EnsureObjectResult(), newFrameId),
										parameter);
			}

			return parameter;
		}

		/// <summary>
		/// For an arbitrary expression, the end trace sits in a finally so it is emitted even when
		/// the expression throws. Unlike the delegate overload, the expression was already built by
		/// the caller, so traces nested inside it are not tied to the new frame.
		/// </summary>
		public static Expression InstrumentFunctionArgument(this FunctionCompileContext compileContext, IInfo info, LogicInfoArgument argumentName, Expression expression) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var result = Expression.Variable(expression.Type);
				var newFrameId = Expression.Variable(typeof(long));
				return Expression.Block(new[] { newFrameId, result },
										Expression.Assign(newFrameId, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
										ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, info, argumentName, compileContext.FrameIdExpr, newFrameId),
										Expression.TryFinally(
											Expression.Assign(result, expression),
											ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, result, newFrameId)),
										result);
			}

			return expression;
		}

		/// <summary>
		/// The delegate is called exactly once on either path. When tracing, it receives a context
		/// bound to the new frame id so nested traces parent to this argument; otherwise it
		/// receives the original context.
		/// </summary>
		public static Expression InstrumentFunctionArgument(this FunctionCompileContext compileContext, IInfo info, LogicInfoArgument argumentName, Func<FunctionCompileContext, Expression> expressionDelegate) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				var cc = compileContext.MakeContextForTracedFunctionArgument(newFrameId);
				var expression = expressionDelegate(cc);
				var result = Expression.Variable(expression.Type);

				return Expression.Block(new[] { newFrameId, result },
										Expression.Assign(newFrameId, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
										ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentStart(compileContext, compileContext.ContextExpr, info, argumentName, compileContext.FrameIdExpr, newFrameId),
										Expression.TryFinally(
											Expression.Assign(result, expression),
											ExecutionTraceConsumer.Expressions.TraceNamedFunctionArgumentEnd(compileContext, result, newFrameId)),
										result);
			}

			return expressionDelegate(compileContext);
		}

		/// <summary>
		/// Ordinal counterparts of the named constant and expression overloads above, with the same
		/// try and finally layout.
		/// </summary>
		public static Expression InstrumentFunctionArgument(this FunctionCompileContext compileContext, IInfo info, int argumentIndex, ConstantExpression expression) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var newFrameId = Expression.Variable(typeof(long));
				return Expression.Block(new[] { newFrameId },
										Expression.Assign(newFrameId, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
										ExecutionTraceConsumer.Expressions.TraceOrdinalFunctionArgumentStart(compileContext, compileContext.ContextExpr, info, argumentIndex, compileContext.FrameIdExpr, newFrameId),
										ExecutionTraceConsumer.Expressions.TraceOrdinalFunctionArgumentEnd(compileContext, expression.EnsureObjectResult(), newFrameId),
										expression);
			}

			return expression;
		}

		public static Expression InstrumentFunctionArgument(this FunctionCompileContext compileContext, IInfo info, int argumentIndex, Expression expression) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument) {
				var result = Expression.Variable(expression.Type);
				var newFrameId = Expression.Variable(typeof(long));
				return Expression.Block(new[] { newFrameId, result },
										Expression.Assign(newFrameId, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
										ExecutionTraceConsumer.Expressions.TraceOrdinalFunctionArgumentStart(compileContext, compileContext.ContextExpr, info, argumentIndex, compileContext.FrameIdExpr, newFrameId),
										Expression.TryFinally(
											Expression.Assign(result, expression),
											ExecutionTraceConsumer.Expressions.TraceOrdinalFunctionArgumentEnd(compileContext, result, newFrameId)),
										result);
			}

			return expression;
		}

		/// <summary>
		/// With function tracing on, the function body is compiled into its own lambda through
		/// NewEvalResult. A call to InstrumentFunction&lt;T&gt; is then emitted, closed over that
		/// body's type. For eval info type Foo and ordinal 7, the lambda is named
		/// InstrumentEvaluateFunctionLambda_Foo_7.
		/// </summary>
		public static Expression InstrumentFunction(this FunctionCompileContext compileContext, IEvalInfo evalInfo, Type functionType, Func<IInfo, FunctionCompileContext, Expression> getFunction) {
			if (compileContext.ShouldInstrument_TraceEvaluateFunction) {
				Type lambdaBodyType = null;
				// lambdaBodyType is set inside the callback, so NewEvalResult must have run the
				// callback before it returns; otherwise MakeGenericMethod below receives null.
				var evalResult = EvalResult.Expressions.NewEvalResult(compileContext, string.Format("InstrumentEvaluateFunctionLambda_{0}_{1}", evalInfo.GetType().Name, compileContext.DelegateCache.GetNextDynamicMethodOrdinal()), false, cc => {
					var expression = getFunction(evalInfo, cc);
					lambdaBodyType = expression.Type;
					return expression;
				});

				return ExpressionFactory.Call(
							InstrumentFunctionEvalMethodInfo.MakeGenericMethod(lambdaBodyType),
							compileContext.ContextExpr,
							compileContext.ScopeExpr,
							compileContext.FrameIdExpr,
							Expression.Constant(functionType.Name),
							compileContext.RegisterConstant(evalInfo, typeof(IEvalInfo)),
							evalResult);
			}

			// Without tracing, the function is built directly in the current context, and no
			// separate lambda or runtime call is added.
			return getFunction(evalInfo, compileContext);
		}

		/// <summary>
		/// Only rule sets and actions that are marked for the execution log get a log call, and it
		/// runs before the element itself.
		/// </summary>
		public static Expression InstrumentExecutableElement(this FunctionCompileContext compileContext, IExecutableInfo executableInfo, Expression elementExpression) {
			if (executableInfo.IsRuleSet || executableInfo.IsAction) {
				if (compileContext.ShouldInstrument_ExecutionMessages && executableInfo.ShowInExecutionLog) {
					return Expression.Block(
							RuleEngine.Expressions.Instrument_LogExecuteRuleElement(compileContext, compileContext.ContextExpr, executableInfo),
							elementExpression
							);
				}
			}

			return elementExpression;
		}

		/// <summary>
		/// Delegate form of the method above: the matching elements are wrapped in a pipeline
		/// handler, and all others keep their original delegate.
		/// </summary>
		public static ExecutionDelegate InstrumentExecutableElement(this FunctionCompileContext compileContext, IExecutableInfo executableInfo, ExecutionDelegate elementExecute) {
			if (executableInfo.IsRuleSet || executableInfo.IsAction) {
				if (compileContext.ShouldInstrument_ExecutionMessages && executableInfo.ShowInExecutionLog) {
					var instrumentationHandler = new Instrument_LogExecuteRuleElement_PipelineExecutionHandler(elementExecute, executableInfo);
					return instrumentationHandler.Execute;
				}
			}

			return elementExecute;
		}

		/// <summary>
		/// Reads the start time before the call, and the finally passes it to
		/// Instrument_ExternalExecute so the call is recorded even when it throws.
		/// </summary>
		public static Expression InstrumentExternalCall(this FunctionCompileContext compileContext, IInfo info, Expression externalCall) {
			if (compileContext.ShouldInstrument_ExternalCall) {
				var beginTime = Expression.Variable(typeof(DateTime));
				return Expression.Block(new[] { beginTime },
										Expression.Assign(beginTime, RuleEngine.Expressions.UtcNow(compileContext.EngineExpr)),
										Expression.TryFinally(
											externalCall,
											RuleEngine.Expressions.Instrument_ExternalExecute(compileContext, info, beginTime)));
			}

			return externalCall;
		}

		/// <summary>
		/// Called at run time by trees that InstrumentFunction(compileContext, ...) emits. It takes
		/// a new frame id, traces the start, runs the compiled body with that id as the parent
		/// frame, and always traces the end. The end trace receives either the result or an
		/// error-tagged message. Every catch path rethrows, so result is assigned whenever the
		/// method returns normally.
		/// </summary>
		public static TResult InstrumentFunction<TResult>(StateContainer container, DependencyScope scope, long parentFrameId, string functionName, IEvalInfo evalInfo, EvalResult<TResult> getResult) {
			long frameId = scope.Engine.TraceConsumer.GetNextFrameId();

			scope.Engine.TraceConsumer.TraceFunctionEvalStart(container, evalInfo, functionName, parentFrameId, frameId);

			TResult result;
			// Stays null for the halt and stop exceptions, so the end trace gets null for those.
			object returnToConsumer = null;

			try {
				result = getResult.GetResult(container, scope, frameId, getResult.OuterValueStack);
				returnToConsumer = result;
			}
			catch (EngineException ex) {
				returnToConsumer = RuntimeErrorMessageFactory.ErrorTagWithErrorMessage(ex.Message).ErrorMessage;
				// The engine error gains a reference to this info and frame, then is rethrown as
				// the same exception.
				ex.AddReference(container, ((Info)evalInfo).InfoId, frameId);
				throw;
			}
			catch (HaltRuleSetException) {
				throw;
			}
			catch (HaltEngineException) {
				throw;
			}
			catch (StopEngineOnErrorException) {
				throw;
			}
			catch (OverflowException) {
				var err = RuntimeErrorMessageFactory.MathFunctionBaseNumericOverflow();
				returnToConsumer = RuntimeErrorMessageFactory.ErrorTagWithErrorMessage(err.ErrorMessage).ErrorMessage;
				throw new EngineException(err);
			}
			catch (DivideByZeroException) {
				var err = RuntimeErrorMessageFactory.MathFunctionBaseDivideByZero();
				returnToConsumer = RuntimeErrorMessageFactory.ErrorTagWithErrorMessage(err.ErrorMessage).ErrorMessage;
				throw new EngineException(err);
			}
			catch (Exception ex) {
				returnToConsumer = RuntimeErrorMessageFactory.ErrorTagWithErrorMessage(ex.Message).ErrorMessage;

				// Any other exception is wrapped together with container, info id and frame id.
				throw new EngineException(container, ((Info)evalInfo).InfoId, frameId, ex);
			}
			finally {
				// Runs on success and on every exception path, so each start trace above is
				// matched by exactly one end trace.
				scope.Engine.TraceConsumer.TraceFunctionEvalEnd(returnToConsumer, frameId);
			}

			return result;
		}
	}
}
