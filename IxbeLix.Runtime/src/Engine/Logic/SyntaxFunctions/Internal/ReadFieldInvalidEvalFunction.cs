/*
 * Decides at run time whether a field is invalid by checking two flags in turn. BuildExpression
 * only forwards to ReadContainerInvalidEvalFunction's expression helper, which calls Execute here.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class ReadFieldInvalidEvalFunction : Function
{
	public static Guid FunctionId = FunctionIds.ReadFieldInvalidEvalFunction;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		IReadFieldInvalidEvalInfo eval = (IReadFieldInvalidEvalInfo)targetInfo;
		return ReadContainerInvalidEvalFunction.Expressions.ReadFieldInvalid(compileContext, eval.SourceFieldInfo);
	}

	public static bool Execute(IFieldInfo sourceFieldInfo, StateContainer currentContextContainer, DependencyScope scope, long frameId, IValueStack stack)
	{
		// The first check reads the field's own is-invalid flag from the current container, and a
		// true value ends the search.
		if (sourceFieldInfo.HasIsInvalidFieldInfo)
		{
			bool? typedValue = ((BooleanElement)currentContextContainer.GetElement(sourceFieldInfo.IsInvalidFieldInfo)).GetTypedValue(scope, frameId, stack);
			if (typedValue.HasValue && typedValue.Value)
			{
				return true;
			}
		}
		// The second check applies only to container-typed fields. The field's value is itself a
		// container, and that container's own is-invalid flag is read. A null child container or a
		// null flag value leaves the field counted as valid.
		if (sourceFieldInfo.DataType.IsContainer)
		{
			IContainerInfo containerInfo = (IContainerInfo)sourceFieldInfo.DataType;
			if (containerInfo.HasIsInvalidFieldInfo)
			{
				StateContainer stateContainer = (StateContainer)currentContextContainer.GetElement(sourceFieldInfo).GetValue(scope, frameId, stack);
				if (stateContainer != null)
				{
					bool? typedValue2 = ((BooleanElement)stateContainer.GetElement(containerInfo.IsInvalidFieldInfo)).GetTypedValue(scope, frameId, stack);
					if (typedValue2.HasValue && typedValue2.Value)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
}
