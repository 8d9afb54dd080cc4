/*
 * Turns an Xor call or a binary Xor operator into a Boolean-typed EvalInfo tagged with FunctionId.
 * Every operand is built through the engine and then replaced by what VerifyCanCastToBool returns
 * for it. The call form yields a FunctionEvalInfo, and the operator form is delegated to the
 * engine.
 */
using System;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class XorFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("420cacb1-7094-48fd-a583-021eff62fcb8");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  ExpressionNode sourceNode)
		{
			// Node types other than Function and Operator fall through to the default case and
			// throw.
			switch(sourceNode.NodeType)
			{
				case ExpressionNodeType.Function:
				{
					// The same bound of 1 is passed here as in And and Or.
					var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1);
					var result = engine.NewInfo<FunctionEvalInfo>();
					var argCount = functionNode.Arguments.Count;
					for(int i = 0; i < argCount; i++)
					{
						// Each argument's checked form is appended in source order: Xor(p, q)
						// stores checked p at index 0 and checked q at index 1.
						result.Arguments.Add(FunctionBuilderArgUtility.VerifyCanCastToBool(engine,
							engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i])));
					}
					result.FunctionId = FunctionId;
					result.FunctionSyntax = functionNode.Name;
					result.ResultDataType = engine.DataTypes.Boolean;
					return result;
				}

				case ExpressionNodeType.Operator:
				{
					var operatorNode = sourceNode.Assert_OperatorNode(engine, this);

					var lhsEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode);
					var rhsEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode);
					// Both operands are built before either check runs, and the checked results
					// replace the built ones.
					lhsEvalInfo = FunctionBuilderArgUtility.VerifyCanCastToBool(engine, lhsEvalInfo);
					rhsEvalInfo = FunctionBuilderArgUtility.VerifyCanCastToBool(engine, rhsEvalInfo);
					// The engine is given the operator's own syntax text, with Boolean as the
					// result type.
					return engine.GetOrCreateEvalToOperatorEvalInfo(FunctionId, operatorNode.Syntax, engine.DataTypes.Boolean, lhsEvalInfo, rhsEvalInfo);
				}

			default:
				// The BuildException message names the node type that was not expected.
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage($"Unexpected expression node type: '{sourceNode.NodeType}'."));
		   }
		}
	}
}
