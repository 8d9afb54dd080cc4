/*
 * Builds the evaluation info for functions whose result type is fixed by the builder rather than
 * taken from the argument: ToBool, ToDate, ToDateTime, ToInt, ToNumber, ToString and ToTime, plus
 * ToXml, ToInnerXml and ToJson. Each builder first passes argument-count bounds to
 * Assert_FunctionNode. It then builds each argument through the engine in source order and returns
 * a FunctionEvalInfo stamped with its own FunctionId. The last three are limited to the IxbeLix
 * platform and validate their target before recording it. ToInnerXml reuses ToXml's static
 * validators, while ToJson keeps its own copy that raises JSON-specific errors.
 */
using System;
using ExpressionNode =
	IxbeLix.Repository.Expressions.ExpressionNode;
using FunctionNode =
	IxbeLix.Repository.Expressions.FunctionNode;
using FieldNode =
	IxbeLix.Repository.Expressions.FieldNode;

namespace IxbeLix.Repository.Infos.Builders
{
	#region ToBool
	/// <summary>
	/// Takes exactly one argument and types the call as Boolean whatever that argument's type is;
	/// no check of the argument's type is made here.
	/// </summary>
	internal sealed class ToBoolFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// Public and stamped into every info this builder returns, so it is the value that tells
		/// built ToBool calls apart from calls built by the other builders.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("1b3b8136-41ec-4c8e-8f47-2623d9e89756");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// The bounds passed are one minimum and one maximum; the next lines index Arguments[0]
			// directly and rely on this call having rejected an empty argument list.
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.FunctionId = FunctionId;
			// FunctionSyntax echoes the name as written in the source node, unlike ToXml,
			// ToInnerXml and ToJson, which store a fixed spelling.
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.Boolean;
			return info;
		}
	}
	#endregion

	#region ToDate
	internal sealed class ToDateFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("af8d0523-862c-4189-a209-bfe12d2d6638");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Allows one to three arguments. The first is always built, then the loop appends the
			// rest in order, so ToDate(a, b) yields Arguments [a, b] and ToDate(a) yields just
			// [a].
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 1, 3);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			for (int x = 1; x < node.Arguments.Count; x++)
				info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[x]));

			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			// The result is typed Date however many optional arguments were given.
			info.ResultDataType = engine.DataTypes.Date;
			return info;
		}
	}
	#endregion

    #region ToDateTime
    internal sealed class ToDateTimeFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("a1517835-ed34-4a89-bc53-2c7d6ee3f08c");

        public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
        {
            get { return Platforms.TargetPlatform.AllPlatforms; }
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // Same pattern as ToDate with an upper bound of seven; with seven arguments the loop
            // runs for x = 1 through 6, leaving seven built arguments in source order.
            FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 1, 7);
            FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
            info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
            for (int x = 1; x < node.Arguments.Count; x++)
                info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[x]));

            info.FunctionId = FunctionId;
            info.FunctionSyntax = node.Name;
            info.ResultDataType = engine.DataTypes.DateTime;
            return info;
        }
    }
    #endregion

	#region ToInnerXml
	/// <summary>
	/// ToInnerXml is limited to the IxbeLix platform and takes zero or one argument. It reuses the
	/// ToXml target rules, so both functions reject the same targets.
	/// </summary>
	internal sealed class ToInnerXmlFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("52786a78-e065-48d9-a3ad-6d6113f7b38d");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// With zero arguments only the ToXml implicit-context check runs and nothing is added
			// to Arguments, so the info ends up with an empty argument list.
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 0, 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			if (node.Arguments.Count == 0)
				ToXmlFunctionBuilder.ValidateImplicitTarget(engine, taskFrame, schemaContext);
			else
			{
				EvalInfo target = engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]);
				// The target is built before validation because the ToXml checks inspect its built
				// type and shape; it is added to Arguments only after validation returns, so a
				// rejected target throws BuildException before the info is filled in.
				ToXmlFunctionBuilder.ValidateExplicitTarget(engine, taskFrame, schemaContext, target, node);
				info.Arguments.Add(target);
			}

			info.FunctionId = FunctionId;
			// A fixed spelling rather than node.Name, so the stored syntax does not depend on how
			// the source spelled the call.
			info.FunctionSyntax = "ToInnerXml";
			info.ResultDataType = engine.DataTypes.String;
			return info;
		}
	}
	#endregion

	#region ToInt
	internal sealed class ToIntFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("464a605d-1884-4763-88a4-9052f6a8ea34");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Exactly one argument; the result below is typed Integer regardless of the argument's
			// own type.
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.Integer;
			return info;
		}

	}
	#endregion

	#region ToJson
	/// <summary>
	/// ToJson is limited to the IxbeLix platform and renders an authored entity as text. Calls with
	/// zero or one argument are both checked against the same non-temp calculation rule.
	/// </summary>
	internal sealed class ToJsonFunctionBuilder : IFunctionBuilder
	{
		#region IFunctionBuilder Members

		public static readonly Guid FunctionId = new Guid("b91f4505-1390-4200-bec1-71b2e752a64f");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.IxbeLix; }
		}

		// Helper for ValidateExplicitTarget.
		private static bool IsParentEntityReference(EvalInfo target)
		{
			// Recursive walk: a ContainerEvalInfo returns true at once, a ContextValueEvalInfo is
			// unwrapped through ValueArg and tested again, and anything else gives false. For
			// example, a ContextValueEvalInfo wrapping another ContextValueEvalInfo that wraps a
			// ContainerEvalInfo returns true after two unwraps.
			if (target is ContainerEvalInfo)
				return true;

			return target is ContextValueEvalInfo
				&& IsParentEntityReference(((ContextValueEvalInfo)target).ValueArg);
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 0, 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			if (node.Arguments.Count == 0)
				ValidateImplicitTarget(engine, taskFrame, schemaContext);
			else
			{
				EvalInfo target = engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]);
				// Validation runs against the built target, and the target joins Arguments only if
				// no BuildException was thrown.
				ValidateExplicitTarget(engine, taskFrame, schemaContext, target, node);
				info.Arguments.Add(target);
			}
                
            info.FunctionId = FunctionId;
			// Fixed spelling, as in ToXml, rather than the node's name.
			info.FunctionSyntax = "ToJson";
			info.ResultDataType = engine.DataTypes.String;
			return info;
		}

		/// <summary>
		/// Two checks in order. The non-temp calculation check runs first, so a non-temp calculated
		/// field that is also outside an entity context reports the calculation error, not the
		/// non-entity one. The entity built by TryBuildEvalToAuthoredEntity is discarded; only
		/// whether it succeeds matters.
		/// </summary>
		public static void ValidateImplicitTarget(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext)
		{
			// Reject a direct, non-temp field implicit in the call to ToJSON.
			SchemaContext activeContext = schemaContext.ActiveContext;
			if (activeContext is SourceCallingContext)
			{
				SourceCallingContext callingContext = (SourceCallingContext)activeContext;
				if (callingContext.ValueInfo.IsCalculatedField && !callingContext.ValueInfo.IsMarkedAsTempField)
				{
					throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderJsonFromNonTempCalculation());
				}
			}

			EvalInfo target;
            if (!schemaContext.ActiveContext.TryBuildEvalToAuthoredEntity(engine, taskFrame, out target))
            {
                throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderJsonFromNonEntityContext());
            }
        }

		/// <summary>
		/// Three stages. First, the target's type must be an authored-entity container. Second, a
		/// direct ContainerEvalInfo gets the calculation check and returns. Third, a wrapped parent
		/// reference that resolves to the same schema endpoint as the active context's entity gets
		/// the same check. A target that passes the first stage but fits neither later case is
		/// accepted without any calculation check.
		/// </summary>
		public static void ValidateExplicitTarget(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, EvalInfo target, FunctionNode node)
		{
			// Reject a non-entity reference.
			if (!(target.ResultContext.DataTypeInfo.IsContainer
				&& target.ResultContext.DataTypeInfo.ToContainerInfo().IsAuthoredEntity))
			{
                // The message quotes the text of the source argument, taken from the node rather
                // than from the built info.
                throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderJsonOfNonEntity(node.Arguments[0].ToString()));
			}

			// At this point, by definition, a direct entity reference is passed as the target.
			// Disallow something like ToJson(EntityField) from within a non-temp calculation.
			if (target is ContainerEvalInfo)
			{
				SchemaContext activeContext = schemaContext.ActiveContext;
				if (activeContext is SourceCallingContext)
				{
					SourceCallingContext callingContext = (SourceCallingContext)activeContext;
					if (callingContext.ValueInfo.IsCalculatedField && !callingContext.ValueInfo.IsMarkedAsTempField)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderJsonFromNonTempCalculation());
					}
				}

				return;
			}

			// Disallow a scenario where an ALIAS entity parent reference is passed as the target.
			EvalInfo sourceTarget;
			// Short-circuit order matters: TryBuildEvalToAuthoredEntity runs only after the chain
			// test passes. Because direct ContainerEvalInfo targets have already returned, the
			// chain test is true here only for ContextValueEvalInfo wrappers ending in a
			// container. The endpoint infos are compared with ==, so the check fires when the
			// wrapper leads back to the entity the current context resolves to.
			if (IsParentEntityReference(target)
				&& schemaContext.ActiveContext.TryBuildEvalToAuthoredEntity(engine, taskFrame, out sourceTarget)
				&& sourceTarget is ContainerEvalInfo
				&& ((ContainerEvalInfo)sourceTarget).ContainerInfo.SchemaEndPointXmlInfo
				== target.ResultContext.DataTypeInfo.ToContainerInfo().SchemaEndPointXmlInfo)
			{
				SchemaContext activeContext = schemaContext.ActiveContext;
				if (activeContext is SourceCallingContext)
				{
					SourceCallingContext callingContext = (SourceCallingContext)activeContext;
					if (callingContext.ValueInfo.IsCalculatedField && !callingContext.ValueInfo.IsMarkedAsTempField)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderJsonFromNonTempCalculation());
					}
				}
			}
		}
		#endregion
	}
	#endregion

	#region ToNumber
	internal sealed class ToNumberFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("ce6e3d62-ef1d-46df-8d19-f325015b2973");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Exactly one argument; the call is typed Decimal below whatever the argument's type.
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.Decimal;
			return info;
		}

	}
	#endregion

	#region ToString
	internal sealed class ToStringFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("6b9748f2-9e6d-47a8-8c19-e74dbdddcc8d");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Exactly one argument; the call is typed String below however the argument is typed.
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.String;
			return info;
		}

	}
	#endregion

	#region ToTime
	internal sealed class ToTimeFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("10a60631-6b68-4e1f-8987-52b8299629fc");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// One to four arguments, built in source order by the same first-then-loop pattern as
			// ToDate; the result below is typed DateTime.
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 1, 4);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			for (int x = 1; x < node.Arguments.Count; x++)
				info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[x]));

			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
	#endregion

	#region ToXml
	/// <summary>
	/// ToXml is limited to the IxbeLix platform. ToInnerXml calls its static validators, so any
	/// change to these rules also changes ToInnerXml.
	/// </summary>
	internal sealed class ToXmlFunctionBuilder : IFunctionBuilder
	{
		#region IFunctionBuilder Members

		public static readonly Guid FunctionId = new Guid("e84bd3ce-51f9-410a-826a-f14cf1ad4dcd");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.IxbeLix; }
		}

		// Helper for ValidateExplicitTarget.
		private static bool IsParentEntityReference(EvalInfo target)
		{
			// Same recursion as the ToJson helper: true for a ContainerEvalInfo, reached through
			// any number of ContextValueEvalInfo.ValueArg unwraps, false otherwise.
			if (target is ContainerEvalInfo)
				return true;

			return target is ContextValueEvalInfo
				&& IsParentEntityReference(((ContextValueEvalInfo)target).ValueArg);
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Zero or one argument; zero arguments leave Arguments empty after the implicit check,
			// one argument is built, validated, then added.
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 0, 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			if (node.Arguments.Count == 0)
				ValidateImplicitTarget(engine, taskFrame, schemaContext);
			else
			{
				EvalInfo target = engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]);
				ValidateExplicitTarget(engine, taskFrame, schemaContext, target, node);
				info.Arguments.Add(target);
			}

			info.FunctionId = FunctionId;
			info.FunctionSyntax = "ToXml";
			info.ResultDataType = engine.DataTypes.String;
			return info;
		}

		/// <summary>
		/// Also serves as ToInnerXml's zero-argument check, so both functions report XML errors
		/// from here; the calculation check comes before the entity-context check.
		/// </summary>
		public static void ValidateImplicitTarget(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext)
		{
			// Reject a direct, non-temp field implicit in the call to ToXml.
			SchemaContext activeContext = schemaContext.ActiveContext;
			if (activeContext is SourceCallingContext)
			{
				SourceCallingContext callingContext = (SourceCallingContext)activeContext;
				if (callingContext.ValueInfo.IsCalculatedField && !callingContext.ValueInfo.IsMarkedAsTempField)
				{
					throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderXmlFromNonTempCalculation());
				}
			}

			EvalInfo target;
            if (!schemaContext.ActiveContext.TryBuildEvalToAuthoredEntity(engine, taskFrame, out target))
            {
                throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderXmlFromNonEntityContext());
            }
        }

		/// <summary>
		/// Same three stages as ToJson.ValidateExplicitTarget but with XML error messages;
		/// ToInnerXml's one-argument calls pass through here too.
		/// </summary>
		public static void ValidateExplicitTarget(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, EvalInfo target, FunctionNode node)
		{
			// Reject a non-entity reference.
			if (!(target.ResultContext.DataTypeInfo.IsContainer
				&& target.ResultContext.DataTypeInfo.ToContainerInfo().IsAuthoredEntity))
			{
                throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderXmlOfNonEntity(node.Arguments[0].ToString()));
			}

			// At this point, by definition, a direct entity reference is passed as the target.
			// Disallow something like ToXml(EntityField) from within a non-temp calculation.
			if (target is ContainerEvalInfo)
			{
				SchemaContext activeContext = schemaContext.ActiveContext;
				if (activeContext is SourceCallingContext)
				{
					SourceCallingContext callingContext = (SourceCallingContext)activeContext;
					if (callingContext.ValueInfo.IsCalculatedField && !callingContext.ValueInfo.IsMarkedAsTempField)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderXmlFromNonTempCalculation());
					}
				}

				return;
			}

			// Disallow a scenario where an ALIAS entity parent reference is passed as the target.
			EvalInfo sourceTarget;
			// TryBuildEvalToAuthoredEntity is reached only for a wrapped parent reference, and the
			// check applies only when its result is a ContainerEvalInfo whose endpoint info equals
			// the target's.
			if (IsParentEntityReference(target)
				&& schemaContext.ActiveContext.TryBuildEvalToAuthoredEntity(engine, taskFrame, out sourceTarget)
				&& sourceTarget is ContainerEvalInfo
				&& ((ContainerEvalInfo)sourceTarget).ContainerInfo.SchemaEndPointXmlInfo
				== target.ResultContext.DataTypeInfo.ToContainerInfo().SchemaEndPointXmlInfo)
			{
				SchemaContext activeContext = schemaContext.ActiveContext;
				if (activeContext is SourceCallingContext)
				{
					SourceCallingContext callingContext = (SourceCallingContext)activeContext;
					if (callingContext.ValueInfo.IsCalculatedField && !callingContext.ValueInfo.IsMarkedAsTempField)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.CannotRenderXmlFromNonTempCalculation());
					}
				}
			}
		}
		#endregion
	}
	#endregion

}
