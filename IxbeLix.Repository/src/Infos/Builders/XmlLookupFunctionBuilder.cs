/*
 * Builds the lookup as a FunctionEvalInfo typed String. The first argument is built before
 * anything else so its result type can be checked, and the node is created only after that check
 * passes. The second argument and an optional third then follow in order.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Builds the XmlLookup step from two or three arguments. It is limited to the IxbeLix platform,
	/// unlike the builders here that target all platforms.
	/// </summary>
	internal sealed class XmlLookupFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("ce3d2aca-977b-4158-9d37-820b0d225332");

		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);

			var firstParamEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]);

			var dataTypeInfo = firstParamEvalInfo.ResultDataType;

			// An unknown type is accepted alongside XmlDocument and String, so a first argument
			// whose type can't be resolved at build time is not rejected here.
			if (!dataTypeInfo.IsXmlDocument && !dataTypeInfo.IsString && !dataTypeInfo.IsUnknownDataType)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToXmlDocumentOrXmlString(functionNode.Arguments[0].ToString()), sourceNode);
			}

			var evalInfo = engine.NewInfo<FunctionEvalInfo>();

			// This is fixed text rather than functionNode.Name, which most builders here use.
			evalInfo.FunctionSyntax = "XmlLookup";
			evalInfo.FunctionId = FunctionId;
			evalInfo.Arguments.Add(firstParamEvalInfo);
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));

			if (functionNode.Arguments.Count == 3)
			{
				evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[2]));
			}

			evalInfo.ResultDataType = engine.DataTypes.String;

			return evalInfo;
		}
	}
}
