/*
 * Builds expression trees that create a state container, optionally seeded with initial state. The
 * container is either a child under a field of the current context container or is created through
 * SessionState for a container info. BuildExpression reads the eval info and picks the path;
 * MakeTreeForField and MakeTree are also callable as public statics. Initial state of type string
 * is read into the container with ReadXml after the container is created without a value. Any
 * other initial state is converted to object and passed as the initial value.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.State
{
	internal class CreateContainerFunction : Function
	{
		private static readonly Guid FunctionId = FunctionIds.CreateContainerEvalFunction;
		public override Guid Id => FunctionId;

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			// If CreateContainer, gather arguments from evalInfo.
			var evalInfo = ((ICreateContainerEvalInfo)targetInfo);

			Expression initialStateExpr = null;
			// Convert to state if not in state already.
			if (evalInfo.ContainerStateEval != null)
			{
				// The state eval is compiled as an ordinary function argument. When it is absent,
				// initialStateExpr stays null and a null object becomes the initial value.
				initialStateExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.ContainerStateEval);
			}

			// A set FieldInfo takes precedence, and ContainerInfo and the dependency-scope flag
			// are then not read.
			if (evalInfo.FieldInfo != null)
				return MakeTreeForField(compileContext, evalInfo.FieldInfo, initialStateExpr);

			return MakeTree(compileContext, evalInfo.ContainerInfo, initialStateExpr, evalInfo.FlagAsNewContainerOnDependencyScope);
		}

		public static Expression MakeTreeForField(FunctionCompileContext compileContext, IFieldInfo fieldInfo, Expression initialStateExpr)
		{
			var defaultGetter = Expression.Default(typeof(object));
			var resultExpr = StateContainer.Expressions.CreateChildContainer(compileContext, compileContext.ContextExpr, fieldInfo, defaultGetter);

			if (initialStateExpr == null)
				return resultExpr;

			// For a string, the child is created with a null initial value and held in a block
			// variable. ReadXml then fills it, and the block's last expression makes the container
			// the result.
			if (initialStateExpr.Type == typeof(string))
			{
				var frameWalkXmlContainer = Expression.Variable(typeof(StateContainer));
				var frameWalkXmlContainerExpr = Expression.Assign(frameWalkXmlContainer, resultExpr);
				var updateExpr = StateContainer.Expressions.ReadXml(compileContext, frameWalkXmlContainer, initialStateExpr, EntityOrigin.Internal);
				return Expression.Block(new[] { frameWalkXmlContainer },
					frameWalkXmlContainerExpr,
					updateExpr,
					frameWalkXmlContainer);
			}

			// Converted result expression receives initial state (i.e. member).
			var convertedResultExpr = BindingUtils.EnsureObjectResult(initialStateExpr);

			var containerStmtExpr = StateContainer.Expressions.CreateChildContainer(compileContext,
				compileContext.ContextExpr, fieldInfo, convertedResultExpr);
			return containerStmtExpr;
		}

		public static Expression MakeTree(FunctionCompileContext compileContext, IContainerInfo targetContainerInfo,
			Expression initialStateExpr, bool flagAsNewContainerOnDependencyScope)
		{
			// A null Func<object> means no post-evaluation callback is attached to the created
			// container.
			var containerPostEvalCallback = Expression.Default(typeof(Func<object>));
			// With the flag set, the creator scope id is taken from the current dependency scope.
			// Otherwise it is copied from the context container's CreatedByScopeId.
			var createdByScopeId = flagAsNewContainerOnDependencyScope
				? IxbeLix.Runtime.Engine.Dependencies.DependencyScope.Expressions.ScopeId(compileContext.ScopeExpr)
				: StateContainer.Expressions.CreatedByScopeId(compileContext.ContextExpr);

			Expression convertedResultExpr;
			if (initialStateExpr == null)
				convertedResultExpr = Expression.Default(typeof(object));
			else
			{
				// This follows the same shape as the field path: create the container with a null
				// initial value, read the XML into it, and yield the container.
				if (initialStateExpr.Type == typeof(string))
				{
					var containerTempVariable = Expression.Variable(typeof(StateContainer));
					var containerTempExpr = Expression.Assign(containerTempVariable,
						SessionState.Expressions.CreateContainer(compileContext, targetContainerInfo,
							EntityOrigin.Internal, Expression.Default(typeof(object)), containerPostEvalCallback,
							FalseExpression, TrueExpression, createdByScopeId));
					var updateExpr = StateContainer.Expressions.ReadXml(compileContext, containerTempVariable, initialStateExpr,
						EntityOrigin.Internal);
					return Expression.Block(
						new[] {containerTempVariable},
						containerTempExpr,
						updateExpr,
						containerTempVariable);
				}

				convertedResultExpr = BindingUtils.EnsureObjectResult(initialStateExpr);
			}

			// Both non-string cases reach this call and differ only in the initial value passed.
			var containerStmtExpr = SessionState.Expressions.CreateContainer(compileContext, targetContainerInfo,
				EntityOrigin.Internal, convertedResultExpr, containerPostEvalCallback,
				FalseExpression, TrueExpression, createdByScopeId);
			return containerStmtExpr;
		}
	}
}
