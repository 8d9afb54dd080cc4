/*
 * Wraps the result of a dynamic template expansion in an eval whose three arguments keep a fixed
 * order: the function name as a string literal, the transformed expression, and the original call
 * text as a string literal. The wrapper copies the transformed expression's result context.
 * CreateEvaluationDetailPairs relies on that order to turn trace frames back into a detail node
 * that shows the call text, with the transformed expression's details beneath it. Build throws, so
 * this builder is used only through its static methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class UserFunctionFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("a9997b23-9ae3-4c8b-8ae9-3975e4a3f6ae"); //UserFunctionFunction

        #region IFunctionBuilder Members

        public TargetPlatform TargetPlatforms
        {
            get { return TargetPlatform.AllPlatforms; }
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // Template-function evals are built only by BuildEvalToTemplateFunction, so building
            // from a parse node always throws.
            throw new NotSupportedException();
        }


        public static EvalInfo BuildEvalToTemplateFunction(BuildEngine engine, ExpressionTemplateInfo templateInfo, EvalSchemaContext schemaContext, EvalInfo transformedExpressionEvalInfo, string functionName, string userFunctionExpression)
        {
            var userFunctionEvalInfo = engine.NewInfo<TemplateFunctionEvalInfo>();
            userFunctionEvalInfo.SourceTemplateInfo = templateInfo;

            // Function Name
            userFunctionEvalInfo.Arguments.Add(LiteralStringFunctionBuilder.BuildEvalToLiteralString(engine, functionName));
            // Transformed Expression
            userFunctionEvalInfo.Arguments.Add(transformedExpressionEvalInfo);
            // User Function Expression
            userFunctionEvalInfo.Arguments.Add(LiteralStringFunctionBuilder.BuildEvalToLiteralString(engine, userFunctionExpression));

            userFunctionEvalInfo.FunctionId = FunctionId;
            userFunctionEvalInfo.FunctionSyntax = "_UserFunction";
            // The wrapper reports the same result context as the expanded expression, so callers
            // see the template call as having the expansion's type.
            userFunctionEvalInfo.ResultContext = transformedExpressionEvalInfo.ResultContext;
            return userFunctionEvalInfo;
        }

        public static TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey, int memberIndex, List<EvalInfo> args)
        {
            // Keeps only child frames that evaluate function arguments and sorts them by argument
            // index, so positions 0, 1 and 2 line up with the three wrapper arguments.
            var argFrames = evalFunctionFrame.GetNonPassthroughChildFrames()
                .Where(frame => frame.ActivityType == TraceActivityType.EvaluateFunctionArgument)
                .OrderBy(frame => frame.ArgumentIndex)
                .ToArray();

            // Any shape other than exactly three arguments and three argument frames yields a
            // placeholder error detail instead of an exception.
            if (args.Count != 3 || argFrames.Length != 3)
            {
                return EvalDetailArg.Create("[Error Evaluating UserFunction]", "[Error Evaluating UserFunction]",
                    evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame, EvaluationDetailNodeType.Literal);
            }

            // args[2] is the call-text literal. Trim('"') removes leading and trailing quote
            // characters from its syntax, so "\"Total(x)\"" is shown as Total(x).
            var evalDetail = EvalDetailArg.Create(args[2].ExpressionSyntax.Trim('"'), null, evalFunctionArgFrame.FrameId,
                sourceKey.ToString(), evalFunctionArgFrame, EvaluationDetailNodeType.UserFunction);
            // Only frame 1, the transformed expression, adds child details. The frames for the
            // name and call-text literals are not expanded.
            evalDetail.Add(EvalInfo.GetEvaluationDetailPairs(infoResolver, argFrames[1], sourceKey));

            return evalDetail;
        }

        #endregion
    }
}
