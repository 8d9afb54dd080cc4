/*
 * Handles GetMemberValue by delegating the whole build to
 * GetFirstValueFunctionBuilder.BuildEvalToGetFirstValue, so this class only checks for exactly
 * four arguments and reorders them.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Gets the value from a collection where the collection member is *equal* to the value specified.  
	/// </summary>
	internal sealed class GetMemberValueFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("015e5c72-9c17-4fc6-829e-641336c69af8");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}


		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 4, maxArgs: 4);
			var collectionRefNode = functionNode.Arguments[0];
			var collectionMatchRefNode = functionNode.Arguments[1];
			var valueComparisonNode = functionNode.Arguments[2];
			var defaultValueNode = functionNode.Arguments[3];

			// The call order is collection, match, value, default, but the helper takes
			// collection, value and default positionally and the match argument as the named
			// filter.
			return GetFirstValueFunctionBuilder.BuildEvalToGetFirstValue(engine, taskFrame, schemaContext,
				collectionRefNode, valueComparisonNode, defaultValueNode, filter: collectionMatchRefNode);
		}
	}
}
