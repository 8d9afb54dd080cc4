/*
 * Compiles a read-collection evaluation into a single call to Iterate. The source collection is
 * compiled as an argument. An optional member filter and the per-member actions are each compiled
 * into their own named delegate. A dictionary of existing containers is shared through the compile
 * context under a lookup key. At run time Iterate walks the members, runs the actions only for
 * members that pass the filter, and before each action stores the collection, the member, and a
 * copy flag on the action's value stack. It fails if the collection changes during the walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using Expr = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions
{
	internal class ReadCollectionEvalFunction : Function
	{
		/// <summary>
		/// Value-stack key under which Iterate records whether the current member already has an
		/// entry in the existing-containers dictionary.
		/// </summary>
		public const string UseCopyOfMemberValue = "UseCopyOfMemberValue";

		public ReadCollectionEvalFunction() {}

		public static Guid FunctionId = FunctionIds.ReadCollectionEvalFunction;

		public override Guid Id { get { return FunctionId; } }

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var evalInfo = (IReadCollectionEvalInfo)targetInfo;
            Expr sourceCollectionExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.SourceCollectionEval, LogicInfoArgument.ReadCollectionEval_SourceCollectionEval);

			// Accept-all filter used when no MemberFilter is given, so every member is visited.
			Expr defaultFilter = compileContext.RegisterConstant(
				 new EvaluateCollectionMemberDelegate<bool>((member, collection, scope, frameId, stack) => true));

			Expr memberFilterExpr;
			if (evalInfo.MemberFilter != null)
			{
				// The filter gets its own delegate. The ordinal keeps each generated name unique,
				// and the result is cast to bool.
				memberFilterExpr = compileContext.BuildAggregateFunctionDelegate(
					string.Format("ReadCollectionFilterFunctionLambda_{0}", compileContext.DelegateCache.GetNextDynamicMethodOrdinal())
					, compileContext.ShouldInstrument_TraceEvaluateFunctionArgument, InstrumentationPayloadNames.ReadCollectionMemberFilter
					, cc => ExpressionBuilder.BuildFunctionArgument(cc, evalInfo.MemberFilter, LogicInfoArgument.ReadCollectionEval_MemberFilter).EnsureCastToBool()
				);
			}
			else
			{
				// Wraps the accept-all delegate with the current value stack so it has the same
				// type as a compiled filter.
				memberFilterExpr = Expr.New(typeof(EvalCollectionMemberResult<bool>).GetConstructor(new[] { typeof(IValueStack), typeof(EvaluateCollectionMemberDelegate<bool>) })
					, compileContext.ValueStackExpr, defaultFilter);
			}

			StackValueExpression useCopyOfMemberValue;
			// Declared only if no outer evaluation in this compile context has declared it
			// already, so nested reads share one slot.
			if (!compileContext.TryLookup(UseCopyOfMemberValue, out useCopyOfMemberValue))
				compileContext.DeclareLocal(UseCopyOfMemberValue, typeof(bool));

			// Each action first copies the collection and the member from the value stack into
			// locals under the same keys, so expressions inside the action can resolve them by
			// key.
			var compileMemberAction = new Func<IEvalInfo, FunctionCompileContext, Expr>((info, cc) =>
			{
				var sourceCollectionValueAssignment = cc.DeclareAndAssignLocal(evalInfo.SourceCollectionStackKey, ValueStack.Expressions.GetValue(cc.ValueStackExpr, evalInfo.SourceCollectionStackKey));
				var sourceMemberValueAssignment = cc.DeclareAndAssignLocal(evalInfo.SourceMemberStackKey, ValueStack.Expressions.GetValue(cc.ValueStackExpr, evalInfo.SourceMemberStackKey));
				var resultExpr = ExpressionBuilder.BuildFunctionArgument(cc, info, LogicInfoArgument.ReadCollection_Member);
				return Expr.Block(sourceCollectionValueAssignment, sourceMemberValueAssignment, resultExpr);
			});
			// All per-member actions run in order inside one block compiled as a single delegate.
			// The block's last value is boxed to object.
			Expr memberActionExpr = EvalResult.Expressions.NewEvalResult(compileContext, string.Format("ReadCollectionMemberActionFunctionLambda_MemberAction_{0}", compileContext.DelegateCache.GetNextDynamicMethodOrdinal()), true, cc =>
					BindingUtils.EnsureObjectResult(
						Expr.Block(evalInfo.PerMemberActions.Select(info => compileMemberAction(info, cc)))));

			StackValueExpression existingContainerExpr;
			// The dictionary is created only the first time this key is seen in the context. Later
			// reads with the same key reuse it.
			if (!compileContext.TryLookup(evalInfo.ExistingContainerLookupKey, out existingContainerExpr))
			{
				existingContainerExpr = compileContext.DeclareLocal(evalInfo.ExistingContainerLookupKey, typeof(Dictionary<StateContainer, StateContainer>));
				compileContext.Assign(evalInfo.ExistingContainerLookupKey, Expr.New(typeof(Dictionary<StateContainer, StateContainer>)), ExpressionType.Assign);
			}

			return Expressions.IterateMatchingMembers(compileContext, compileContext.ContextExpr, sourceCollectionExpr, evalInfo.SourceCollectionStackKey, evalInfo.SourceMemberStackKey, memberFilterExpr, memberActionExpr, existingContainerExpr);
		}

		/// <summary>
		/// The filter is evaluated with its own outer stack, and the action with the action's
		/// stack. The three SetValue calls must happen before the action runs, because its compiled
		/// locals read those keys.
		/// </summary>
		public static void Iterate(StateContainer container, DependencyScope scope, long frameId, IValueStack stack, IEngineCollection<StateContainer> sourceCollection, string sourceCollectionKey,
			string memberKey,
			EvalCollectionMemberResult<bool> memberFilter, EvalResult<object> memberAction, Dictionary<StateContainer, StateContainer> existingContainers)
		{
			// The snapshot is compared after each action, so an action that adds or removes
			// members fails with a collection-modified error instead of continuing the walk.
			int startingModificationId = sourceCollection.ModificationId;
			foreach (CollectionMemberContainer<StateContainer> member in sourceCollection.GetMembers())
			{
				if (memberFilter.GetResult(member, sourceCollection, scope, frameId, memberFilter.OuterValueStack))
				{
					// The flag is written only when a dictionary is passed. It is true when the
					// current member value is already a key in that dictionary.
					if (existingContainers != null)
						memberAction.OuterValueStack.SetValue(UseCopyOfMemberValue, existingContainers.ContainsKey(member.MemberValue));
					memberAction.OuterValueStack.SetValue(sourceCollectionKey, sourceCollection);
					memberAction.OuterValueStack.SetValue(memberKey, member.MemberValue);
					memberAction.GetResult(container, scope, frameId, memberAction.OuterValueStack);
					if (startingModificationId != sourceCollection.ModificationId)
						throw EngineExceptionFactory.CollectionModifiedWhileIterating("Execute Member");

				}
			}
		}

		private static class Expressions
		{
			private static readonly System.Reflection.MethodInfo _getIterateMethodInfo;

			static Expressions()
			{
				// Bound via a typed delegate, so the MethodInfo always matches Iterate's
				// ten-parameter signature.
				_getIterateMethodInfo = ((Action<StateContainer, DependencyScope, long, IValueStack, IEngineCollection<StateContainer>, string, string, EvalCollectionMemberResult<bool>, EvalResult<object>, Dictionary<StateContainer, StateContainer>>) Iterate).Method;
			}

			public static Expression IterateMatchingMembers(FunctionCompileContext compileContext, Expression container, Expression collection, string collectionKey, string memberKey, Expression memberFilter,
				Expression memberAction, Expression existingContainers)
			{
				return ExpressionFactory.Call(_getIterateMethodInfo, container, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr, collection, Expr.Constant(collectionKey),
					Expr.Constant(memberKey), memberFilter, memberAction, existingContainers);
			}
		}
	}
}
