/*
 * Builds Concat from either a call with any number of arguments or a binary operator, giving a
 * String-typed EvalInfo tagged with FunctionId. Operands are built through the engine as they are,
 * with no type check in this builder. The call form yields a FunctionEvalInfo, and the operator
 * form is handed to the engine.
 */
using System;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class ConcatFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("c73edb69-92f6-4d90-a6e0-cb230de73d28");


		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  ExpressionNode sourceNode)
		{
			switch(sourceNode.NodeType)
			{
				case ExpressionNodeType.Function:
				{
					// The bound here is 0, where And passes 1. If the check admits an empty call,
					// the loop adds nothing and the result has no arguments.
					var functionNode = sourceNode.Assert_FunctionNode(engine, this, 0);

					var result = engine.NewInfo<FunctionEvalInfo>();
					var numArguments = functionNode.Arguments.Count;
					for(var i = 0; i < numArguments; i++)
						result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i]));
					result.FunctionId = FunctionId;
					result.FunctionSyntax = functionNode.Name;
					result.ResultDataType = engine.DataTypes.String;

					return result;
				}

				case ExpressionNodeType.Operator:
				{
					var operatorNode = sourceNode.Assert_OperatorNode(engine, this);

					var lhsEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode);
					var rhsEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode);
					// The operator form is delegated to the engine's
					// GetOrCreateEvalToOperatorEvalInfo, with the operator's syntax text and a
					// String result type.
					return engine.GetOrCreateEvalToOperatorEvalInfo(FunctionId, operatorNode.Syntax, engine.DataTypes.String, lhsEvalInfo, rhsEvalInfo);
				}

				// Any node type other than Function or Operator throws a BuildException naming
				// that type.
				default:
					throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage($"Unexpected expression node type: '{sourceNode.NodeType}'."));
			}
		}
	}
}
