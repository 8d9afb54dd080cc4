using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	/// <summary>
	/// Returns an ad hoc value list holding the text of a member value for each member of the
	/// collection, in member order, optionally limited to a maximum count of members.
	/// </summary>
	internal class ToListFunction : AggregateFunctionBase
	{
		#region Fields

		// The two-lambda delegate only fixes the shape of ExecuteWithMaxCount (member value, then
		// maximum count); nothing is sorted or filtered.
		private static readonly MethodInfo[] _candidateMethodInfos = new[]
		{
			new EvaluateAggregateFunctionFilteredResultDelegate<string, string[]>(Execute).Method,
			new EvaluateAggregateFunctionFilteredSortedResultDelegate<string, int, string[]>(ExecuteWithMaxCount).Method
		};

		public static System.Guid FunctionId = ToListFunctionBuilder.FunctionId;

		#endregion
		#region Properties

		protected override MethodInfo[] CandidateMethods
		{
			get { return _candidateMethodInfos; }
		}

		public override System.Guid Id
		{
			get { return FunctionId; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// The member values come out of the aggregate call as a string array, which is turned
		/// into an ad hoc value list by the session's data provider, like ToValueList does.
		/// </summary>
		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			return RuleSessionDataProvider.Expressions.GetAdHocValueList(compileContext, targetInfo, base.BuildExpression(targetInfo, compileContext));
		}

		/// <summary>
		/// Argument index 1 is the member value, compiled to text. The optional argument index 2 is
		/// the maximum count; it was built in the member context, so it is compiled as a member
		/// expression too.
		/// </summary>
		protected override IEnumerable<Expression> BuildArgumentList(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var standardAggregateFunctionArguments = base.BuildArgumentList(targetInfo, compileContext).ToArray();
			var specificAggregateFunctionArguments = ((IFunctionEvalInfo)targetInfo).Arguments;
			var memberExpressions = new List<Expression>
			{
				CompileMemberExpression(specificAggregateFunctionArguments[1], compileContext, InstrumentationPayloadNames.SpecificFunctionParameter, typeof(string))
			};
			if (specificAggregateFunctionArguments.Count > 2)
			{
				memberExpressions.Add(CompileMemberExpression(specificAggregateFunctionArguments[2], compileContext, InstrumentationPayloadNames.SpecificFunctionParameter, typeof(int)));
			}
			return standardAggregateFunctionArguments.Concat(memberExpressions);
		}

		public static string[] Execute(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<string> memberValueFunc)
		{
			return collection.GetMembers().Select(memberContainer => memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack)).ToArray();
		}

		/// <summary>
		/// The maximum count is evaluated once, against the first member; an empty collection gives
		/// an empty list without evaluating it. Only the first maxCount members are evaluated.
		/// </summary>
		public static string[] ExecuteWithMaxCount(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<string> memberValueFunc, EvalCollectionMemberResult<int> maxCountFunc)
		{
			CollectionMemberContainer<StateContainer> firstMember = collection.GetFirstMemberOrDefault();
			if (firstMember == null)
			{
				return new string[0];
			}
			int maxCount = maxCountFunc.GetResult(firstMember, collection, scope, frameId, maxCountFunc.OuterValueStack);
			return collection.GetMembers().Take(maxCount).Select(memberContainer => memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack)).ToArray();
		}

		#endregion
	}
}
