/*
 * Builds an ExternalMethodInfo from a method definition and adds it to a class's methods. It
 * copies the name, alias and static flag, resolves the return and parameter types through the
 * engine's data types, loads the rule-write settings, and adds one parameter info for each
 * parameter definition, in order.
 */
using IxbeLix.Repository.Infos.Builders;
using System.Data;

namespace IxbeLix.Repository.Infos
{
	internal partial class ExternalMethodInfo
	{
		internal class MethodDefLoader
		{
			#region Methods

			internal static ExternalMethodInfo Load_Method(InfoLoadEngine engine, ExternalClassInfo externalClassInfo, EndPoints.AssemblyDef.ClassMethodInfo methodDef)
			{
				ExternalMethodInfo methodInfo = externalClassInfo.Methods.AddNew();
				methodInfo.Name = methodDef.Name;
				methodInfo.MethodAlias = methodDef.Alias;
				methodInfo.ExternalClassInfo = externalClassInfo;

				// A null or empty alias falls back to the method name, so lookups by MethodAlias,
				// such as GetMethods, still find the method.
				if (string.IsNullOrEmpty(methodInfo.MethodAlias))
				{
					methodInfo.MethodAlias = methodDef.Name;
				}

				methodInfo.IsStatic = methodDef.IsStatic;
				methodInfo.ReturnType = engine.DataTypes.ResolveCLRTypeToInfoDataType(engine, methodDef);

				bool shouldClearExisting = false;
				FunctionInfo.LoadRuleWriteInfos(methodInfo, methodDef.RuleWriteAll, shouldClearExisting, methodDef.RuleWriteInfos);

				// A resolved return type that is missing or marked IsNull makes the method count
				// as returning nothing.
				if (methodInfo.ReturnType == null || methodInfo.ReturnType.IsNull)
				{
					methodInfo.HasReturnValue = false;
				}
				else
				{
					methodInfo.HasReturnValue = true;
				}


				foreach (EndPoints.AssemblyDef.ClassParameterInfo paramDef in methodDef.Parameters)
				{
					FunctionParameterInfo paramInfo = methodInfo.Parameters.AddNew();
					paramInfo.ParameterName = paramDef.Name;
					// The index is taken from the count just after AddNew, giving 0 for the first
					// parameter, 1 for the second, and so on.
					paramInfo.ParameterIndex = methodInfo.Parameters.Count - 1;
					if (!string.IsNullOrEmpty(paramDef.Alias))
					{
						paramInfo.ParameterAlias = paramDef.Alias;
					}
					else
					{
						paramInfo.ParameterAlias = paramDef.Name;
					}
					paramInfo.ParameterType = engine.DataTypes.ResolveCLRTypeToInfoDataType(engine, paramDef);
					paramInfo.ParameterCLRType = engine.DataTypes.GetOrCreateCLRTypeInfo(paramDef.AssemblyName, paramDef.FullTypeName);
					// Out and ref parameters both map to InputOutput, and every other parameter is
					// Input.
					if (paramDef.IsOutOrRef)
					{
						paramInfo.ParameterDirection = ParameterDirection.InputOutput;
					}
					else
					{
						paramInfo.ParameterDirection = ParameterDirection.Input;
					}


				}

				return methodInfo;
			}

			#endregion
		}
	}
}
