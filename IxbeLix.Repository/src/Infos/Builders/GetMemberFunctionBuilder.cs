/*
 * Builds GetMember(collection, filter) as a GetFirst with only a filter. The resulting node
 * carries GetFirst's function id and syntax rather than this builder's, and is otherwise the same
 * as a filtered GetFirst.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class GetMemberFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("ef420e01-6a02-458f-9f89-7f5f5b72d98f");

        public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
            return GetFirstFunctionBuilder.Make(engine, taskFrame, schemaContext, functionNode.Arguments[0], filter: functionNode.Arguments[1]);
        }
    }
}
