using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    /// <summary>
    /// Placeholder builder that is registered so the id exists; building it from an expression
    /// always throws.
    /// </summary>
    internal sealed class CollectionMemberFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("82b07f61-6a23-49a9-8b80-dc6e0f4d9ff1");

        /// <remarks>
        /// This function does not support expression syntax. It is only fully implemented in its own builder.
        /// </remarks>
        public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode as FunctionNode;
            // Dereferences the cast result without a null check. Any argument count other than one
            // raises a critical build error.
            if (functionNode.Arguments == null || functionNode.Arguments.Count != 1)
                throw new CriticalBuildException(taskFrame, AuthoringErrorMessages.Factory.AdhocErrorMessage("Internal Error.  CollectionMember function is not supported in expressions"));
            // With exactly one argument, this throws NotImplementedException instead.
            throw new NotImplementedException(); // This should not normally be reachable
        }
    }
}
