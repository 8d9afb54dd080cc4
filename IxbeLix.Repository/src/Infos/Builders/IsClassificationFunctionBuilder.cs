/*
 * Builds an IsClassification check by building the entity argument and asking the engine for a
 * classification eval info keyed by the bare name given as the second argument.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Compares a string argument with the type name of an Entity parameter.
	/// </summary>
	internal sealed class IsClassificationFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("9bcd436e-cc4f-4f0e-8d8b-3aab4b14e502");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs: 2);
			var entityRef = functionNode.Arguments[0];
			var target = functionNode.Arguments[1];

			// The second argument must be a FieldNode, that is an unquoted name, and is rejected
			// before the entity is built; its text is read from FieldNode.Name, not evaluated.
			if (!(target is FieldNode))
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Invalid classification expression '" + target + "'  Classification expressions must be the unquoted name of the classification"));
			
			var entityEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, entityRef);

			var fieldNode = (FieldNode)target;
			return engine.BuildEvalToClassification(schemaContext, entityEvalInfo, fieldNode.Name);
		}
	}
}
