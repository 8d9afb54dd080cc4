/*
 * Turns an And call or a binary And operator in a parsed expression into a Boolean-typed EvalInfo
 * tagged with FunctionId. It also offers static Build overloads for code that already holds built
 * operands. The instance Build first builds each argument through the engine and then passes it
 * through VerifyCanCastToBool. The static overloads add their operands exactly as given, with no
 * such check.
 */
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class AndFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly System.Guid FunctionId = System.Guid.Parse("bff512c8-c846-48ba-ad00-2de7a0d4c478");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  ExpressionNode sourceNode)
		{
			// Only Function and Operator nodes are handled here; any other node type reaches the
			// default case.
			switch(sourceNode.NodeType)
			{
				case ExpressionNodeType.Function:
				{
					var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1);
					var result = engine.NewInfo<FunctionEvalInfo>();
					var argCount = functionNode.Arguments.Count;
					for(int i = 0; i < argCount; i++)
					{
						// The value returned by VerifyCanCastToBool is stored, not the raw built
						// argument, so whatever it hands back is what the function evaluates.
						// Arguments keep their source order.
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
					lhsEvalInfo = FunctionBuilderArgUtility.VerifyCanCastToBool(engine, lhsEvalInfo);
					rhsEvalInfo = FunctionBuilderArgUtility.VerifyCanCastToBool(engine, rhsEvalInfo);
					// The operator form goes through the engine's
					// GetOrCreateEvalToOperatorEvalInfo with the operator's own syntax text. The
					// static two-operand Build below does not; it always makes a new
					// OperatorEvalInfo.
					return engine.GetOrCreateEvalToOperatorEvalInfo(FunctionId, operatorNode.Syntax, engine.DataTypes.Boolean, lhsEvalInfo, rhsEvalInfo);
				}

			default:
				// The BuildException message names the unexpected node type.
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage($"Unexpected expression node type: '{sourceNode.NodeType}'."));
		   }
		}

		/// <summary>
		/// Builds an <see cref="EvalInfo"/> instance for the given number of arguments.
		/// </summary>
		public static EvalInfo Build(BuildEngine engine, params EvalInfo[] arguments)
		{
			// A call with exactly two operands binds to the non-params overload and yields an
			// OperatorEvalInfo, so only other counts reach this one. For example, Build(engine, a)
			// or Build(engine, a, b, c) gives a FunctionEvalInfo whose syntax is "And".
			return Build(engine, "And", arguments);
		}

		private static EvalInfo Build(BuildEngine engine, string syntax, params EvalInfo[] arguments)
		{
			var result = engine.NewInfo<FunctionEvalInfo>();

			foreach(var info in arguments)
				result.Arguments.Add(info);

			result.FunctionId = FunctionId;
			result.FunctionSyntax = syntax;
			result.ResultDataType = engine.DataTypes.Boolean;

			return result;
		}

		public static EvalInfo Build(BuildEngine engine,
									 EvalInfo lhsOperand,
									 EvalInfo rhsOperand)
		{
			return Build(engine, "And", lhsOperand, rhsOperand);
		}

		private static EvalInfo Build(BuildEngine engine,
									  string syntax,
									  EvalInfo lhsOperand,
									  EvalInfo rhsOperand)
		{
			// Holds exactly two arguments, left at index 0 and right at index 1. It is tagged with
			// the same FunctionId as the call form.
			var result = engine.NewInfo<OperatorEvalInfo>();
			result.Arguments.Add(lhsOperand);
			result.Arguments.Add(rhsOperand);
			result.FunctionId = FunctionId;
			result.FunctionSyntax = syntax;
			result.ResultDataType = engine.DataTypes.Boolean;

			return result;
		}
	}
}
