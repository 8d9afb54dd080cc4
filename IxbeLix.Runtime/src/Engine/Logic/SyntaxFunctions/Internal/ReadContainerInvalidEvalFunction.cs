/*
 * Compiles checks of whether the current container is flagged invalid. BuildExpression emits a
 * call to the static Execute, passing the context container, dependency scope, frame id and value
 * stack. The nested Expressions class also builds the field-level variant, which calls
 * ReadFieldInvalidEvalFunction.Execute with the field info registered as a constant. Both method
 * handles are captured once in the static constructor.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class ReadContainerInvalidEvalFunction : Function
{
	public static class Expressions
	{
		private static readonly MethodInfo _executeFieldInvalidMethodInfo;

		private static readonly MethodInfo _executeContainerInvalidMethodInfo;

		static Expressions()
		{
			Func<IxbeLix.Repository.Infos.IFieldInfo,  StateContainer,  Dependencies.DependencyScope,  long,  IValueStack, bool> m0 = ReadFieldInvalidEvalFunction.Execute;
			MethodInfo methodInfo = (_executeFieldInvalidMethodInfo = m0.Method);
			Func<StateContainer,  Dependencies.DependencyScope,  long,  IValueStack, bool> m1 = Execute;
			MethodInfo methodInfo2 = (_executeContainerInvalidMethodInfo = m1.Method);
		}

		public static Expression ReadFieldInvalid(FunctionCompileContext compileContext, IxbeLix.Repository.Infos.IFieldInfo field)
		{
			// The argument order must match ReadFieldInvalidEvalFunction.Execute: field info,
			// container, scope, frame id, then stack.
			return ExpressionFactory.Call(_executeFieldInvalidMethodInfo, compileContext.RegisterConstant(field), compileContext.ContextExpr, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
		}

		public static Expression ReadContainerInvalid(FunctionCompileContext compileContext)
		{
			return ExpressionFactory.Call(_executeContainerInvalidMethodInfo, compileContext.ContextExpr, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
		}
	}

	public static Guid FunctionId = FunctionIds.ReadContainerInvalidEvalFunction;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IxbeLix.Repository.Infos.IInfo targetInfo, FunctionCompileContext compileContext)
	{
		return Expressions.ReadContainerInvalid(compileContext);
	}

	/// <summary>
	/// Returns true only when the container type has an is-invalid field and that boolean element
	/// reads true. A null value, or a container type without such a field, counts as valid.
	/// </summary>
	public static bool Execute(StateContainer currentContextContainer, Dependencies.DependencyScope scope, long frameId, IValueStack stack)
	{
		if (currentContextContainer.ContainerInfo.HasIsInvalidFieldInfo)
		{
			bool? typedValue = ((BooleanElement)currentContextContainer.GetElement(currentContextContainer.ContainerInfo.IsInvalidFieldInfo)).GetTypedValue(scope, frameId, stack);
			if (typedValue.HasValue && typedValue.Value)
			{
				return true;
			}
		}
		return false;
	}
}
