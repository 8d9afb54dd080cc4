/*
 * Compiles a remove-collection-member action into a call to the collection Remove expression,
 * passing the target collection and the evaluated member index, and then yields true.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using static IxbeLix.Runtime.Engine.State.StateCollection.Expressions;
using IxbeLix.Common;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal class RemoveCollectionMemberActionFunction : Function
    {
        public static Guid FunctionId = FunctionIds.RemoveCollectionMemberActionFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var targetInfoAs = (IRemoveCollectionMemberActionInfo)targetInfo;

            // The collection uses the no-dependency-tracking build, while the index below uses the
            // normal build.
            Expression collectionExpr = ExpressionBuilder.BuildFunctionArgumentWithNoDependencyTracking(compileContext, targetInfoAs.TargetCollectionEvalInfo, LogicInfoArgument.TargetCollection);
            Expression memberIndexExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, targetInfoAs.RemoveMemberIndexEvalInfo, LogicInfoArgument.MemberIndex);

            // Remove's result, if any, is not the block's value; TrueExpression is.
            return Expression.Block(Remove(compileContext, collectionExpr, memberIndexExpr), TrueExpression);
        }
    }
}
