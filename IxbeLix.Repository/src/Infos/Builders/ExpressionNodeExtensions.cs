/*
 * Checks an expression node before a function builder uses it, throwing a BuildException with an
 * authoring message when the check fails. Each Assert_ method first casts the node to the kind it
 * expects, then tests the engine's platform against the platforms the builder supports, and only
 * then checks the argument count or the operands. Because of that order, an unsupported platform
 * is reported even when the arguments are also wrong. Platform errors name the node's own Name,
 * while count and operand errors name the builder's class name.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;


namespace IxbeLix.Repository.Infos.Builders
{
	internal static class ExpressionNodeExtensions
	{
		/// <summary>
		/// Derives a display name from the builder's class name by removing every "FunctionBuilder"
		/// in it, so LiteralStringFunctionBuilder gives "LiteralString".
		/// </summary>
		private static string GetFunctionName(IFunctionBuilder builder)
		{
			string functionName = builder.GetType().Name;
			return functionName.Replace("FunctionBuilder", "");
		}

		/// <summary>
		/// HasFlag passes only when all bits of its argument are set in TargetPlatforms. The switch
		/// has no default, so any other Platform value skips the check.
		/// </summary>
		private static void Assert_PlatformSupported(BuildEngine engine, IFunctionBuilder builder, string functionName)
		{
			switch (engine.Platform)
			{
				case PlatformValidation.IxbeLix:
					if (!builder.TargetPlatforms.HasFlag(TargetPlatform.IxbeLix))
					{
						throw new BuildException(AuthoringErrorMessages.Factory.PlatformNotSupportedSyntaxFunction(functionName, TargetPlatform.IxbeLix.ToString()));
					}

					break;
				case PlatformValidation.JavaScript:
					if (!builder.TargetPlatforms.HasFlag(TargetPlatform.JavaScript))
					{
						throw new BuildException(AuthoringErrorMessages.Factory.PlatformNotSupportedSyntaxFunction(functionName, TargetPlatform.JavaScript.ToString()));
					}

					break;
				case PlatformValidation.Universal:
					// Universal needs every flag in AllPlatforms; the XOR lists the platforms the
					// builder lacks, e.g. a JavaScript-only builder reports IxbeLix.
					if (!builder.TargetPlatforms.HasFlag(TargetPlatform.AllPlatforms))
					{
						throw new BuildException(AuthoringErrorMessages.Factory.PlatformNotSupportedSyntaxFunction(functionName, (TargetPlatform.AllPlatforms ^ builder.TargetPlatforms).ToString()));
					}

					break;
			}
		}

		/// <summary>
		/// Reads the node as the given node kind; a node of another kind throws InvalidCastException.
		/// </summary>
		public static T As<T>(this ExpressionNode node) where T : ExpressionNode
		{
			return (T)node;
		}

		/// <summary>
		/// The cast throws InvalidCastException for a node that is not a FunctionNode, before any
		/// BuildException. Only a lower bound is checked, so any number of arguments at or above
		/// minArgs passes.
		/// </summary>
		public static FunctionNode Assert_FunctionNode(this ExpressionNode node, BuildEngine engine, IFunctionBuilder builder, int minArgs)
		{
			var funcNode = (FunctionNode)node;
			Assert_PlatformSupported(engine, builder, funcNode.Name);

			if (funcNode.Arguments.Count < minArgs)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.FunctionNameExpectsMinimumNumberOfArgs(GetFunctionName(builder), minArgs.ToString()));
			}

			return funcNode;
		}

		public static FunctionNode Assert_FunctionNode(this ExpressionNode node, BuildEngine engine, IFunctionBuilder builder, int minArgs, int maxArgs)
		{
			var funcNode = (FunctionNode)node;
			Assert_PlatformSupported(engine, builder, funcNode.Name);

			// When the bounds are equal, the message gives the exact count: with minArgs = maxArgs
			// = 2, three arguments report "expects 2" rather than a maximum.
			if (minArgs == maxArgs && funcNode.Arguments.Count != minArgs)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.FunctionNameExpectsNumberOfArgs(GetFunctionName(builder), minArgs.ToString()));
			}

			// With bounds 1 and 3, zero arguments fail here and four fail at the next check.
			if (funcNode.Arguments.Count < minArgs)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.FunctionNameExpectsMinimumNumberOfArgs(GetFunctionName(builder), minArgs.ToString()));
			}

			if (funcNode.Arguments.Count > maxArgs)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.FunctionNameExpectsMaximumNumberOfArgs(GetFunctionName(builder), maxArgs.ToString()));
			}

			return funcNode;
		}

		public static OperatorNode Assert_OperatorNode(this ExpressionNode node, BuildEngine engine, IFunctionBuilder builder)
		{
			var operatorNode = (OperatorNode)node;
			Assert_PlatformSupported(engine, builder, operatorNode.Name);

			// The left operand is checked before the right, so an operator missing both reports
			// only the missing left operand.
			if (operatorNode.LeftNode == null)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.OperatorNameExpectsLhsOperand(GetFunctionName(builder)));
			}

			if (operatorNode.RightNode == null)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.OperatorNameExpectsRhsOperand(GetFunctionName(builder)));
			}

			return operatorNode;
		}

		public static UnaryOperatorNode Assert_UnaryOperatorNode(this ExpressionNode node, BuildEngine engine, IFunctionBuilder builder)
		{
			var operatorNode = (UnaryOperatorNode)node;
			Assert_PlatformSupported(engine, builder, operatorNode.Name);

			if (operatorNode.Node == null)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnaryOperatorNameExpectsOperand(GetFunctionName(builder)));
			}

			return operatorNode;
		}
	}
}
