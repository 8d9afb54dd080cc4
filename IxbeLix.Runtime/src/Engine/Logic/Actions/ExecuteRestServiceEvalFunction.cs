/*
 * Compiles a REST call into an expression block that builds a token list, adds one token per
 * argument, and then invokes the service through the helpers of ExecuteRestServiceActionFunction.
 * Each argument is evaluated, cast to string, and named after the operation input at the same
 * index. The block's value is the result of InvokeRestService, which reads or fills the data query
 * cache when the operation has a nonzero cache duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Data.Rest;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    /// <summary>
    /// Compiles a REST call used as an expression. Arguments pair up with the operation's inputs by
    /// position, and the value of the block is the raw HttpServiceResponse. There is no exception
    /// check and no assignment here.
    /// </summary>
    internal sealed class ExecuteRestServiceEvalFunction : Function
    {
        public override Guid Id => FunctionIds.ExecuteRestServiceEvalFunction;

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var callInfo = (IExecuteRestServiceEvalInfo) targetInfo;

            var blockExprs = new List<Expression>();
            var vars = new List<ParameterExpression>();

            var varExpr_tokenValues = Expression.Variable(typeof(List<ExecuteRestServiceActionFunction.RestServiceToken>));

            vars.Add(varExpr_tokenValues);

            // A new list is built on each evaluation, so tokens from one call never reach the
            // next.
            blockExprs.Add(Expression.Assign(varExpr_tokenValues, ExecuteRestServiceActionFunction.Expressions.CallCreateTokenList()));
            
             var inputs = callInfo.RestOperation.Inputs.ToArray();
            
             // Argument count must equal input count, since names are taken by index from the
             // inputs.
             if (inputs.Length != callInfo.Arguments.Count)
             {
                 throw new Exception("Ensure there is a unit test for catching this in the loader");
             }
            
             for (int i = 0; i < callInfo.Arguments.Count; i++)
             {
                 // The name is a plain constant, not passed through InstrumentFunctionArgument as
                 // in the action form.
                 var tokenNameExpr = Expression.Constant(inputs[i].Name);

                 var tokenValueExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, callInfo.Arguments[i], LogicInfoArgument.RestOperationInput_InputValue)
                     .EnsureCastToString();

                 // Tokens are added in argument order, and that order sets both the replacement
                 // sequence and the cache key.
                 blockExprs.Add(ExecuteRestServiceActionFunction.Expressions.CallAddRestServiceToken(varExpr_tokenValues, tokenNameExpr, tokenValueExpr));
             }

            



            var restOperationInfo = callInfo.RestOperation;
            IRestServiceInfo restServiceInfo = null;
            if (restOperationInfo != null)
            {
                restServiceInfo = restOperationInfo.RestService;
            }

            var restServiceSettingsExpr = RuleSessionDataProvider.Expressions.GetRestServiceSettings(compileContext, restServiceInfo);
            var restOperationSettingsExpr = RuleSessionDataProvider.Expressions.GetRestOperationSettings(compileContext, restOperationInfo);
            // The wait flag is fixed at compile time from the operation info.
            var waitForResponseExpression = compileContext.RegisterConstant(restOperationInfo.WaitForResponse, typeof(bool));

            var callExpr = ExecuteRestServiceActionFunction.Expressions.CallInvokeRestService(restServiceSettingsExpr, restOperationSettingsExpr, varExpr_tokenValues, waitForResponseExpression, compileContext.DataProviderExpr);

            // As the last expression, the call sets the block's type and value to
            // HttpServiceResponse. A response that carries an exception is returned as it is
            // rather than thrown.
            blockExprs.Add(callExpr);

            return Expression.Block(vars, blockExprs);
        }
    }
}
