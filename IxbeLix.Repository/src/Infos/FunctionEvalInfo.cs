/*
 * Builds and describes eval nodes that call a function on a list of argument nodes.
 * FunctionEvalInfo creates its two collections in Initialize and renders the call as expression
 * text or debug text. It reports its arguments as consumed infos and as the source of values read,
 * and it maps runtime trace frames back to each argument when it builds evaluation detail trees.
 * The static factories build aggregate nodes over collections: the collection argument is built in
 * the outer schema context and checked, sort and filter arguments are built inside the member
 * context, and the collection's result context is copied onto the aggregate.
 * TemplateFunctionEvalInfo also records the template it came from as consumed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System.ComponentModel;
using System.Diagnostics;

namespace IxbeLix.Repository.Infos
{
	[DebuggerDisplay("{ToDebuggerDisplay()}")]
	internal class FunctionEvalInfo : EvalInfo, IFunctionEvalInfo
	{
		/// <summary>
		/// Both collections get this instance as their parent and are assigned only in Initialize,
		/// so they are null until Initialize has run.
		/// </summary>
		private FunctionEvalInfoTraceTokensCollection _traceTokens;
		private FunctionEvalInfoArgumentsCollection _arguments;

		protected override void Initialize()
		{
			// Base initialization runs before the collections are created, so they are made on an
			// already initialized parent.
			base.Initialize();

			_traceTokens = new FunctionEvalInfoTraceTokensCollection(this);
			_arguments = new FunctionEvalInfoArgumentsCollection(this);
		}


		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			// Each argument is recorded as consumed by this node, in addition to whatever usages
			// the base EvalInfo adds.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.Arguments.Cast<IInfo>());
		}

		#region IFunctionEvalInfo Members

		IFunctionEvalInfoTraceTokensCollection IFunctionEvalInfo.TraceTokens
		{
			// Callers that go through IFunctionEvalInfo get only the read-only view, so they
			// cannot change tokens or arguments through the interface.
			get { return this.TraceTokens.ReadOnly; }
		}

		IFunctionEvalInfoArgumentsCollection IFunctionEvalInfo.Arguments
		{
			get { return this.Arguments.ReadOnly; }
		}

		#endregion

		#region FunctionEvalInfo Members

		public FunctionEvalInfoTraceTokensCollection TraceTokens
		{
			get { return _traceTokens; }
		}
		public bool TraceTokens_HasMembers { get; set; }

		public FunctionEvalInfoArgumentsCollection Arguments
		{
			get { return _arguments; }
		}
		public bool Arguments_HasMembers { get; set; }

		#endregion

		public override string ExpressionSyntax
		{
			get
			{	if (this.FunctionId ==  GetMemberByIndexFunctionBuilder.FunctionId)
				{
					return string.Format("{0}({1})", this.Arguments[0], this.Arguments[1]);
				}
				else
				{
					// Other functions render as the name followed by the argument syntaxes
					// separated by commas, e.g. Max with x and 3 gives "Max(x,3)", a null argument
					// shows as #null#, and no arguments give "Max()".
					StringBuilder result = new StringBuilder();

					result.Append(FunctionSyntax);
					result.Append("(");

					int idx = 0;

					foreach (EvalInfo arg in Arguments)
					{
						// idx only decides whether a comma comes before the next argument.
						if (idx > 0)
						{
							result.Append(",");
						}
						result.Append(arg != null ? arg.ExpressionSyntax : "#null#");
						idx++;
					}

					result.Append(")");

					return result.ToString();
				}
			}
		}

		public override string DebugString
		{
			get
			{
				string funcSyntax = this.FunctionSyntax;
				// Debug text keeps the usual call form but names the get-member-by-index function
				// GetMemberByIndex, and it uses each argument's DebugString.
				if (this.FunctionId ==  GetMemberByIndexFunctionBuilder.FunctionId)
				{
					funcSyntax = "GetMemberByIndex";
				}

				StringBuilder result = new StringBuilder();

				result.Append(funcSyntax);
				result.Append("(");

				int idx = 0;

				foreach (EvalInfo arg in Arguments)
				{
					if (idx > 0)
					{
						result.Append(",");
					}
					result.Append(arg != null ? arg.DebugString : "#null#");
					idx++;
				}

				result.Append(")");

				return result.ToString();
			}
		}

		/// <summary>
		/// Renderes the FunctionEvalInfo in a format useful for debugging purposes.
		/// </summary>
		/// <param name="functionName">The name of the function.</param>
		/// <param name="arguments">The arguments to the function.</param>
		/// <returns>A string that represents the FunctionEvalInfo.</returns>
		public static string RenderToFunctionString(string functionName, IEnumerable<object> arguments)
		{
			StringBuilder retval = new StringBuilder();

			retval.Append(functionName);
			retval.Append("(");

			int argCounter = 0;

			// Any sequence of objects is joined by commas through ToString, with null written as
			// #null#, e.g. ("Sum", 1, null) gives "Sum(1,#null#)".
			foreach (object argument in arguments)
			{
				if (argCounter > 0)
				{
					retval.Append(",");
				}
				retval.Append((argument != null ? argument.ToString() : "#null#"));
				argCounter++;
			}

			retval.Append(")");

			return retval.ToString();
		}

		/// <summary>
		/// Renderes the FunctionEvalInfo in a format useful for debugging purposes.
		/// </summary>
		/// <param name="functionName">The name of the function.</param>
		/// <param name="arguments">The arguments to the function.</param>
		/// <returns>A string that represents the FunctionEvalInfo.</returns>
		public static string RenderToFunctionString(string functionName, params object[] arguments)
		{
			// The cast makes the call bind to the IEnumerable overload instead of back to this
			// params overload.
			return RenderToFunctionString(functionName, (IEnumerable<object>)arguments);
		}

		public override IEnumerable<ValueInfo> GetValuesRead()
		{
			// Values read are the union over all arguments, which are passed as an array.
			return EvalInfo.Union_EvalInfo_GetValuesRead(this.Arguments.ToArray());
		}

		public static EvalSchemaContext GetMemberSchemaContext(EvalSchemaContext schemaContext, CheckedEvalToCollection checkedCollectionArgEval)
		{
			// Sort and filter expressions are built inside this inner context, so they resolve
			// names against one collection member and not against the outer context.
			return schemaContext.BeginInnerCollectionMemberContext(checkedCollectionArgEval);
		}
		public static CheckedEvalToCollection MakeGetCollectionEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, IxbeLix.Repository.Expressions.ExpressionNode collectionArg)
		{
			// The collection expression is built in the outer context and checked before it is
			// wrapped in the aggregate.
			EvalInfo collectionEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, collectionArg);
			EnsureTargetCollectionSupportsAggregration(collectionEvalInfo, collectionArg);

			return MakeGetCollectionEvalInfo(engine, schemaContext, new CheckedEvalToCollection(collectionEvalInfo));
		}

		/// <summary>
		/// Throws BuildException unless the result type is a collection whose member type is a
		/// container; non-collections and collections of plain values are rejected.
		/// </summary>
		private static void EnsureTargetCollectionSupportsAggregration(EvalInfo collectionEvalInfo, IxbeLix.Repository.Expressions.ExpressionNode collectionArg)
		{
			// ensure we have a collection where the members are a container
			if (collectionEvalInfo.ResultDataType.IsCollection
				&& collectionEvalInfo.ResultDataType.ToCollectionInfo(null).MemberDataType.IsContainer)
				return;

			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToACollection(collectionArg.ToString()));
		}

		public static CheckedEvalToCollection MakeGetCollectionEvalInfo(BuildEngine engine, EvalSchemaContext schemaContext, CheckedEvalToCollection checkedCollectionEvalInfo)
		{
			// The resulting aggregate has one argument, the collection, and takes the collection's
			// result context as its own.
			AggregateFunctionEvalInfo aggFunc = engine.NewInfo<AggregateFunctionEvalInfo>();
			aggFunc.FunctionId = FunctionIds.GetCollectionMembersFunction;
			aggFunc.FunctionSyntax = "_GetCollectionMembers";

			// Add the first collection argument
			aggFunc.Arguments.Add(checkedCollectionEvalInfo.InnerEvalInfo);


			// Set the result context for the function
			aggFunc.ResultContext = checkedCollectionEvalInfo.InnerEvalInfo.ResultContext;

			return new CheckedEvalToCollection(aggFunc);
		}

		public static CheckedEvalToCollection MakeGetSortedCollectionEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, IxbeLix.Repository.Expressions.ExpressionNode collectionArg, IxbeLix.Repository.Expressions.ExpressionNode sortOrderArg)
		{
			AggregateFunctionEvalInfo aggFunc = engine.NewInfo<AggregateFunctionEvalInfo>();
			aggFunc.FunctionId = FunctionIds.GetSortedCollectionMembersFunction;
			aggFunc.FunctionSyntax = "_GetSortedCollectionMembers";

			// Add the first collection argument
			EvalInfo collArgEval = engine.BuildEvalInfo(taskFrame, schemaContext, collectionArg);
			// The collection is checked before the member context is opened, because that context
			// needs a checked collection.
			EnsureTargetCollectionSupportsAggregration(collArgEval, collectionArg);

			CheckedEvalToCollection checkedCollectionEvalInfo = new CheckedEvalToCollection(collArgEval);

			// The argument order is fixed: the collection comes first, then the sort order.
			aggFunc.Arguments.Add(collArgEval);

			// Go inside the collection and...
			EvalSchemaContext memberCtx = GetMemberSchemaContext(schemaContext, checkedCollectionEvalInfo);
			// ...build the sort order argument
			aggFunc.Arguments.Add(engine.BuildEvalInfo(taskFrame, memberCtx, sortOrderArg));

			// Set the result context for the function
			aggFunc.ResultContext = collArgEval.ResultContext;

			return new CheckedEvalToCollection(aggFunc);
		}

		public static CheckedEvalToCollection MakeGetFilteredCollectionEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, IxbeLix.Repository.Expressions.ExpressionNode collectionArg, IxbeLix.Repository.Expressions.ExpressionNode filterArg)
		{
			AggregateFunctionEvalInfo aggFunc = engine.NewInfo<AggregateFunctionEvalInfo>();
			aggFunc.FunctionId = FunctionIds.GetFilteredCollectionMembersFunction;
			aggFunc.FunctionSyntax = "_GetFilteredCollectionMembers";

			// Add the first collection argument
			EvalInfo collArgEval = engine.BuildEvalInfo(taskFrame, schemaContext, collectionArg);
			EnsureTargetCollectionSupportsAggregration(collArgEval, collectionArg);

			CheckedEvalToCollection checkedCollectionEvalInfo = new CheckedEvalToCollection(collArgEval);

			// The argument order is fixed: the collection comes first, then the filter.
			aggFunc.Arguments.Add(collArgEval);

			// Go inside the collection and...
			EvalSchemaContext memberCtx = GetMemberSchemaContext(schemaContext, checkedCollectionEvalInfo);
			// ...build the filter argument
			aggFunc.Arguments.Add(engine.BuildEvalInfo(taskFrame, memberCtx, filterArg));

			// Set the result context for the function
			aggFunc.ResultContext = collArgEval.ResultContext;

			return new CheckedEvalToCollection(aggFunc);
		}

		public static CheckedEvalToCollection MakeGetSortedFilteredCollectionEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, IxbeLix.Repository.Expressions.ExpressionNode collectionArg, IxbeLix.Repository.Expressions.ExpressionNode sortOrderArg, IxbeLix.Repository.Expressions.ExpressionNode filterArg)
		{
			AggregateFunctionEvalInfo aggFunc = engine.NewInfo<AggregateFunctionEvalInfo>();
			aggFunc.FunctionId = FunctionIds.GetSortedFilteredCollectionMembersFunction;
			aggFunc.FunctionSyntax = "_GetSortedFilteredCollectionMembers";

			// Add the first collection argument
			EvalInfo collArgEval = engine.BuildEvalInfo(taskFrame, schemaContext, collectionArg);
			EnsureTargetCollectionSupportsAggregration(collArgEval, collectionArg);

			CheckedEvalToCollection checkedCollectionEvalInfo = new CheckedEvalToCollection(collArgEval);

			// The arguments end up as collection, sort order, filter, and both inner expressions
			// share the same member context.
			aggFunc.Arguments.Add(collArgEval);

			// Go inside the collection and...
			EvalSchemaContext memberCtx = GetMemberSchemaContext(schemaContext, checkedCollectionEvalInfo);
			// ...build the sort order argument
			aggFunc.Arguments.Add(engine.BuildEvalInfo(taskFrame, memberCtx, sortOrderArg));
			// ...build the filter argument
			aggFunc.Arguments.Add(engine.BuildEvalInfo(taskFrame, memberCtx, filterArg));

			// Set the result context for the function
			aggFunc.ResultContext = collArgEval.ResultContext;

			return new CheckedEvalToCollection(aggFunc);
		}


		/// <summary>
		/// This overload takes eval nodes that are already built, so it neither checks the
		/// collection type nor opens a member context.
		/// </summary>
		public static CheckedEvalToCollection MakeGetFilteredCollectionEvalInfo(BuildEngine engine, EvalInfo collectionEvalInfo, EvalInfo filterEvalInfo)
		{
			AggregateFunctionEvalInfo aggFunc = engine.NewInfo<AggregateFunctionEvalInfo>();
			aggFunc.FunctionId = FunctionIds.GetFilteredCollectionMembersFunction;
			aggFunc.FunctionSyntax = "_GetFilteredCollectionMembers";

			// Add the first collection argument
			aggFunc.Arguments.Add(collectionEvalInfo);
			// ...build the filter argument
			aggFunc.Arguments.Add(filterEvalInfo);

			// Set the result context for the function
			aggFunc.ResultContext = collectionEvalInfo.ResultContext;

			return new CheckedEvalToCollection(aggFunc);
		}

		protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
		{
			// argIndex is used only by the user-function path.
			int argIndex = evalFunctionArgFrame.MemberIndex;
			var nodeType = this.NodeType;
			if (this.FunctionId == ConcatFunctionBuilder.FunctionId)
			{
				// need to check arg string, to determine whether the alt concat syntax has been used
				// if yes, then mark the node type accordingly
				var logicInfo = infoResolver.ResolveInfo(evalFunctionArgFrame.GetParentFrame().StateValueId ) as LogicInfo;
				if (logicInfo != null && logicInfo.UsesAlternativeConcatSyntaxInArgument(this))
				{
					nodeType = EvaluationDetailNodeType.AlternativeConcatFunction;
				}
			}
			else if (this.FunctionId == UserFunctionFunctionBuilder.FunctionId)
				return UserFunctionFunctionBuilder.CreateEvaluationDetailPairs(infoResolver, evalFunctionArgFrame, evalFunctionFrame, sourceKey, argIndex, Arguments.ToList());

			// User functions return above with their own detail tree. Every other function gets a
			// root labelled with FunctionSyntax, keyed by the argument frame's id.
			TraceEventEvaluationDetail result = EvalDetailArg.Create( this.FunctionSyntax, this.FunctionSyntax, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame, nodeType);

			int argCounter = 0;
			// Child frame pairs are matched to arguments by state value id. usedFrames keeps any
			// frame from matching twice, so two arguments that are the same info take distinct
			// frames in order.
			var childArgFrames = evalFunctionFrame.GetEvalFuncChildPairs().ToArray();
			var usedFrames = new bool[childArgFrames.Length];

			foreach (EvalInfo arg in Arguments)
			{
				EvalFunctionEvalFunctionArgPair match = null;
				for (int frameIdx = 0; frameIdx < childArgFrames.Length; frameIdx++)
				{
					if (usedFrames[frameIdx])
						continue;

					if (childArgFrames[frameIdx].EvaluateFunctionFrame.StateValueId == arg.InfoId)
					{
						match = childArgFrames[frameIdx];
						usedFrames[frameIdx] = true;
						break;
					}
				}

				// An argument with no matching frame becomes a literal leaf that shows its
				// expression syntax, with frame id 0 and a source key for its position; a matched
				// argument recurses into its argument frame.
				result.Add(match == null
							? new EvalDetailArg(arg.ExpressionSyntax, arg.ExpressionSyntax, 0, sourceKey.StartArgument(argCounter).ToString(), argCounter, EvaluationDetailNodeType.Literal )
							: EvalInfo.GetEvaluationDetailPairs(infoResolver, match.EvaluateFunctionArgumentFrame, sourceKey));

				// argCounter counts every argument, matched or not, so the literal source keys
				// follow the argument position.
				argCounter++;
			}

			return result;
		}

		/// <summary>
		/// Gets a node type for this function eval info
		/// </summary>
		public virtual EvaluationDetailNodeType NodeType { get { return EvaluationDetailNodeType.Function; } }
	}


	/// <summary>
	/// A concrete <see cref="TemplateFunctionEvalInfo"/> that points to a <see cref="ExpressionTemplateInfo"/> definition as it's source
	/// </summary>
	internal class TemplateFunctionEvalInfo : FunctionEvalInfo, ITemplateFunctionEvalInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			
			// The source template is recorded as consumed, in addition to the arguments added by
			// the base.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.SourceTemplateInfo);
		}

		#region ITemplateFunctionEvalInfo Members

		/// <summary>
		/// Information about the template that was used to generate this function eval
		/// </summary>
		public ExpressionTemplateInfo SourceTemplateInfo { get; set; }
		#endregion
	}
}
