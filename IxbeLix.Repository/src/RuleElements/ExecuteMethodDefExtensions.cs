using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.UDFs;

using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;

namespace IxbeLix.Repository.RuleElements
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ExecuteMethodDefExtensions
	{
		/// <summary>
		/// Resolves the action's alias to a UDF library and its method name to a function there;
		/// null when the alias is empty, no library has that alias, or the library has no function
		/// with that name.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static UdfDef ExecutingUDF(this IExecuteMethodDef def)
		{
			UdfDef resultUDF = null;
			if (def.AliasName != String.Empty)
			{
				UdfLibraryDef udfLibrary = def.ThisRuleApp.UdfLibraries.GetElement(def.AliasName);

				if (udfLibrary != null)
				{
					resultUDF = udfLibrary.UserDefinedFunctions.GetElement(def.MethodName);
				}
			}

			return resultUDF;
		}

		/// <summary>
		/// Return UdfArgumentDef information as ExecuteMethodActionParamDef values suitable for use as IExecuteMethodDef.ParameterValues
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ExecuteMethodActionParamDefCollection ExecutingUDF_ParameterValues(this IExecuteMethodDef def)
		{
			// Built in the function's argument order, not the order of the stored values, so
			// positions line up with the UDF signature.
			var paramValueDefs = new ExecuteMethodActionParamDefCollection();
			UdfDef eMethodDef = ExecutingUDF(def);

			if (eMethodDef != null)
			{
				foreach (UdfArgumentDef arg in eMethodDef.FunctionArguments)
				{
					// An argument with no stored value of the same name gets an empty expression
					// rather than being dropped.
					string exprValue = "";
					ExecuteMethodActionParamDef paramValue = def.ParameterValues.FirstOrDefault(x => x.Name == arg.Name);
					if (paramValue != null)
					{
						exprValue = paramValue.ArgValue.FormulaText;
					}

					paramValueDefs.Add(new ExecuteMethodActionParamDef(exprValue, arg.Name, arg.ArgumentTypeInfo.FullTypeName, null, arg.ArgumentTypeInfo.AssemblyName, arg.IsOutOrRef));
				}
			}

			return paramValueDefs;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ExecuteMethodActionParamDefCollection GetSyncedParameterValuesList(this IExecuteMethodDef def, int selectedMethodIndex)
		{
			// A UDF match takes precedence over the passed index; without one the index goes
			// through assembly-method resolution first.
			return GetSyncedParameterValuesList(def, def.GetSelectedMethodIndex(selectedMethodIndex), null);
		}

		/// <summary>
		/// Returns -1 when nothing resolves, which makes the three-argument overload fall back to
		/// inferring the method by name and parameter types.
		/// </summary>
		internal static int GetSelectedMethodIndex(this IExecuteMethodDef def, int selectedMethodIndex)
		{
			var udf = def.ExecutingUDF();
			if (udf != null)
			{
				return def.GetUDFSelectedMethodIndex(udf);
			}

			int resultingSelectedMethodIndex;
			def.GetMethodInfo(selectedMethodIndex, null, out resultingSelectedMethodIndex);
			return resultingSelectedMethodIndex;
		}

		private static int GetUDFSelectedMethodIndex(this IExecuteMethodDef def, UdfDef udf)
		{
			// The last match wins when names repeat, and -1 stays when the UDF name is not in the
			// list.
			int selectIndex = -1;
			var methodNames = def.GetMethodNames();

			// Indexes here count UDF names first, then assembly methods, matching the order
			// GetMethodNames builds.
			for (int i = 0; i < methodNames.Length; i++)
			{
				if (methodNames[i] == udf.Name)
				{
					selectIndex = i;
				}
			}

			return selectIndex;
		}

		internal static string[] GetMethodNames(this IExecuteMethodDef def)
		{
			var result = new List<string>();
			// Libraries don't include parameter info so just use their name (if any)
			UdfLibraryDef udfLibrary = def.ThisRuleApp.UdfLibraries.GetElement(def.AliasName);
			if (udfLibrary != null)
			{
				foreach (UdfDef udfLibraryFunc in udfLibrary.UserDefinedFunctions)
				{
					result.Add(udfLibraryFunc.Name);
				}
			}

			AssemblyDef.ClassInfo supportedState = def.GetClassInfo();

			if (supportedState != null)
			{
				// Only methods that pass GetClassMethodInfoList are listed, so an index into this
				// array lines up with GetMethodInfo.
				result.AddRange(GetClassMethodInfoList(supportedState).Select(info => info.Alias));
			}

			return result.ToArray();
		}

		/// <summary>
		/// Get list of parameters for currently selected method.
		/// In addition, this tries to 'sync' the returned list with the existing values, copying expression
		/// for each parameter with the same name as one call from the set of existing values.
		/// </summary>
		/// <param name="def">The ExecuteMethodDef to interpret.</param>
		/// <param name="selectedMethodIndex">Index of selected method.  If negative, tries to infer the method based on all other available info.</param>
		/// <param name="errors">If not null, may be populated by inferencing overloads if available.</param>
		/// <returns>List of values</returns>
		internal static ExecuteMethodActionParamDefCollection GetSyncedParameterValuesList(IExecuteMethodDef def, int selectedMethodIndex, List<CompileError> errors)
		{
			var syncedParams = new ExecuteMethodActionParamDefCollection();
			int resultingSelectedMethodIndex;
			var methodInfo = def.GetMethodInfo(selectedMethodIndex, errors, out resultingSelectedMethodIndex);

			if (methodInfo != null)
			{
				// In the event that the information in the assemblyDef is mismatched with the ExecuteMethodActionParamDefCollection
				// We need to trust the assemblyDef to produce the correct assembly invocation, so we rebuild the persisted values based
				// on the information in the assemblyDef.
				foreach (AssemblyDef.ClassParameterInfo param in methodInfo.Parameters)
				{
					string exprValue = "";
					ExecuteMethodActionParamDef paramValue = def.ParameterValues.FirstOrDefault(x => x.Name == param.Name);
					if (paramValue != null)
					{
						exprValue = paramValue.ArgValue.FormulaText;
					}

					syncedParams.Add(new ExecuteMethodActionParamDef(exprValue, param.Name, param.FullTypeName, param.FullDisplayTypeName, param.AssemblyName, param.IsOutOrRef));
				}

				// NOTE: If ParameterNames are not used, then the wrong items may be copied
				// Names become the keys for the collection, so it may not be possible to order
				// them consistently.
				if (!def.ParameterValues.HaveAtLeastOneNamedArg)
				{
					// Positional copy: values are taken by index and only up to the shorter of the
					// two lists, so extra stored values or extra parameters are left as they are.
					for (int i = 0; ((i < def.ParameterValues.Count) && (i < syncedParams.Count)); i++)
					{
						// Copies keep the original GUIDs, so the copied expressions keep the same
						// identity as the stored ones.
						syncedParams[i].ArgValue = (CalcDef)def.ParameterValues[i].ArgValue.CopyWithSameGuids();
					}
				}
			}

			return syncedParams;
		}

		/// <summary>
		/// Get class and method data from an AssemblyDef associated with the EMD.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static AssemblyDef.ClassMethodInfo GetMethodInfo(this IExecuteMethodDef def, int selectedMethodIndex)
		{
			int ignored;
			return GetMethodInfo(def, selectedMethodIndex, null, out ignored);
		}

		/// <summary>
		/// A non-negative index is taken as given; a negative one means infer the method from the
		/// action's method name and, for overloads, its parameter type names.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static AssemblyDef.ClassMethodInfo GetMethodInfo(this IExecuteMethodDef def, int selectedMethodIndex, List<CompileError> errors, out int resultingSelectedMethodIndex)
		{
			resultingSelectedMethodIndex = -1;

			var classInfo = def.GetClassInfo();

			if (classInfo == null) return null;
			var methods = GetClassMethodInfoList(classInfo);

			if (selectedMethodIndex >= 0) // may be '0'
			{
				if (selectedMethodIndex >= methods.Length)
				{
					// An index past the filtered method list is a caller error and throws rather
					// than returning null.
					throw new RuleException("Invalid selectedMethodIndex '" + selectedMethodIndex + "': Length: " + methods.Length);
				}

				resultingSelectedMethodIndex = selectedMethodIndex;
				return methods[selectedMethodIndex];
			}

			var candidates = methods.Select((info, index) => new { MethodInfo = info, MethodIndex = index }).Where(candidate => candidate.MethodInfo.Alias == def.MethodName).ToArray();
			// With overloads every stored parameter needs a full type name; one blank name stops
			// inference and returns null.
			if (candidates.Length > 1)
			{
				var actionParameterTypeNames = new List<string>();
				foreach (ExecuteMethodActionParamDef actionParam in def.ParameterValues)
				{
					if (string.IsNullOrWhiteSpace(actionParam.FullTypeName))
					{
						if (errors != null)
						{
							// The check keeps the overload error from being added more than once
							// when several parameters lack type names.
							if (!errors.Any(item => item.Message == RepositoryValidationErrors.MethodOverloadedDatatypesRequired(def.ThisDefBase, def.MethodName, candidates.Length.ToString(), def.ParameterValues.ToString()).Message))
							{
								errors.Add(RepositoryValidationErrors.MethodOverloadedDatatypesRequired(def.ThisDefBase, def.MethodName, candidates.Length.ToString(), def.ParameterValues.ToString()));
							}
						}
						return null;
					}
					actionParameterTypeNames.Add(actionParam.FullTypeName);
				}

				// An overload matches only on the same parameter count and the same full type
				// names in the same order.
				candidates = candidates.Where(candidate => candidate.MethodInfo.Parameters.Length == def.ParameterValues.Count && candidate.MethodInfo.Parameters.Select(p => p.FullTypeName).SequenceEqual(actionParameterTypeNames)).ToArray();
			}

			// Zero matches or several matches both give null and leave the resulting index at -1.
			if (candidates.Length == 1)
			{
				resultingSelectedMethodIndex = candidates[0].MethodIndex;
				return candidates[0].MethodInfo;
			}

			return null;
		}

		internal static AssemblyDef.ClassMethodInfo[] GetClassMethodInfoList(AssemblyDef.ClassInfo classInfo)
		{
			// Function libraries expose only static methods and entities only instance methods;
			// methods not marked Include are always left out.
			return classInfo.Methods.Where(info => ((classInfo.IsFunctionLibrary && info.IsStatic) || (classInfo.IsEntity && !info.IsStatic)) && info.Include).ToArray();
		}

		/// <summary>
		/// Changes the passed ClassInfo in place; the return value is the same object.
		/// </summary>
		internal static AssemblyDef.ClassInfo PreProcessIsEntitySetting(AssemblyDef assyDef, AssemblyDef.ClassInfo info)
		{
			if (info.IsEntity && !assyDef.SchemaIsActivated)
			{
				// this is a standard assembly that is not signed and does not implement IIxbeLixEntity, do not treat it like an Entity!
				info.IsEntity = false;
			}

			return info;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static AssemblyDef.ClassInfo GetClassInfo(this IExecuteMethodDef def)
		{
			AssemblyDef assemblyDef = def.GetAssemblyDef();
			if (assemblyDef == null) return null;

			bool isFunctionLibrary;
			string selectedClassAlias = def.GetAliasDataTypeEntityNameOrFunctLibName(out isFunctionLibrary);

			// Otherwise try to use assemblyDef.  This allows use of functions in libraries from executed functions
			AssemblyDef.ClassInfo info = assemblyDef.ClassInfos.GetByAliasName(selectedClassAlias);

			// GetByAliasName is used without a null check, so PreProcessIsEntitySetting is handed
			// whatever it returns.
			PreProcessIsEntitySetting(assemblyDef, info);

			return info;
		}

		internal static AssemblyDef GetAssemblyDef(this IExecuteMethodDef def)
		{
			bool isFunctionLibrary;
			string selectedClassAlias = def.GetAliasDataTypeEntityNameOrFunctLibName(out isFunctionLibrary);

			if (selectedClassAlias == null) return null;

			if (def.ThisRuleApp != null)
			{
				foreach (EndPointDef endPoint in def.ThisRuleApp.EndPoints)
				{
					if (endPoint is AssemblyDef assemblyEndPoint)
					{
						// A class alias only matches an assembly when its kind also matches:
						// entity for a field or variable, function library otherwise.
						if (assemblyEndPoint.ClassInfos.Cast<AssemblyDef.ClassInfo>().Any(info => (info.Alias == selectedClassAlias) && ((!isFunctionLibrary && info.IsEntity) || (isFunctionLibrary && info.IsFunctionLibrary))))
						{
							return assemblyEndPoint;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Resolution order: the current entity itself, then a field or entity by alias, then a
		/// cascaded parent entity, then a declared variable in the rule set, and last a function
		/// library by that alias.
		/// </summary>
		private static string GetAliasDataTypeEntityNameOrFunctLibName(this IExecuteMethodDef def, out bool isFunctionLib)
		{
  			isFunctionLib = false;

			IContainsFields variableInfo = null;

			if (def.ThisEntity != null)
			{
				if (def.ThisEntity.Name == def.AliasName)
				{
					return def.AliasName;
				}

				variableInfo = def.ThisEntity.GetFieldOrEntity(def.AliasName);	
			}
			else if (def.ThisRuleSet != null && def.ThisRuleSet.IsIndependent)
			{
				//some ruleset types do not support entities/fields at level of definition (independent)
				variableInfo = def.ThisRuleSet.GetFieldOrEntity(def.AliasName);			
			}

			if (variableInfo == null)
			{
				// The alias names a parent entity that cascades into this entity, so it is used as
				// the entity name.
				if(def.ThisEntity != null && def.ThisEntity.CascadedReferences != null && def.ThisRuleApp.Entities[def.AliasName] != null)
				{
					foreach(CascadedReferenceDef cascadedRef in def.ThisEntity.CascadedReferences)
					{
						if(cascadedRef.ParentId == def.ThisRuleApp.Entities[def.AliasName].Guid && cascadedRef.ChildId == def.ThisEntity.Guid)
						{
							return def.AliasName;
						}
					}
				}
				if (def.ThisRuleSet != null)
				{
					foreach (RuleElementDef ruleElement in def.ThisRuleSet.GetAllRuleElements())
					{
						if (ruleElement is DeclareVariableActionDef && ruleElement.Name == def.AliasName)
						{
							return ((DeclareVariableActionDef)ruleElement).DataTypeEntityName;
						}
					}
				}

				// Whatever alias is left unresolved is treated as a function library name.
				isFunctionLib = true;
				return def.AliasName;
			}

			return variableInfo.DataTypeEntityName;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static List<string> GetMethodNamesWithSig(this IExecuteMethodDef def)
		{
			var result = new List<string>();

			// Libraries don't include parameter info so just use their name (if any)
			UdfLibraryDef udfLibrary = def.ThisRuleApp.UdfLibraries.GetElement(def.AliasName);
			if (udfLibrary != null)
			{
				foreach (UdfDef udfLibraryFunc in udfLibrary.UserDefinedFunctions)
				{
					result.Add(udfLibraryFunc.Name);
				}
			}

			AssemblyDef.ClassInfo supportedState = def.GetClassInfo();

			if (supportedState != null)
			{
				foreach (var method in GetClassMethodInfoList(supportedState))
				{
					var sb = new StringBuilder(100);
					sb.Append(method.Alias);

					if (method.Parameters != null)
					{
						string[] paramNames = new string[method.Parameters.Length];
						for (int j = 0; j < paramNames.Length; j++)
						{
							// Only an "out " prefix is written, for ref parameters as well.
							if (method.Parameters[j].IsOutOrRef)
								paramNames[j] += "out ";

							paramNames[j] += method.Parameters[j].TypeName;
						}
						// Example: alias Add with int and string parameters gives "Add(int,
						// string)"; a method without parameter info gets no parentheses.
						sb.Append("(" + String.Join(", ", paramNames) + ")");
					}
					result.Add(sb.ToString());
				}
			}
			return result;
		}
	}
}
