/*
 * Models a user-defined function belonging to a UDF library and loads it from its definition.
 * UdfDefLoader.LoadUdf first checks the argument names and resolves the return type, and returns
 * without adding anything if either fails. It then adds a UdfInfo to the library, fills in its
 * name, script, return type and parameters, and finally loads rule write infos inside a task
 * frame. All argument problems are recorded before the load stops, so an author sees every error
 * at once.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class UdfInfo : FunctionInfo, IUdfInfo
	{
		#region IRuleOwnerInfo Implementation
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			// Reports this function as a child of its library for usage tracking.
			infoUsageTable.AddUsage(this, InfoUsageType.ChildOf, this.Library);
		}

		IUdfLibraryInfo IUdfInfo.Library
		{
			get { return this.Library; }
		}

		#endregion

		/// <summary>
		/// The specified script by the library author
		/// </summary>
		public string Script { get; set; }

		public UdfLibraryInfo Library { get; set; }

		protected override string GetIconName()
		{
			return "UserDefinedFunction";
		}

		/// <summary>
		/// Displayed in the tree and other parts of the user interface
		/// </summary>
		public override string FullName
		{
			get
			{
				// Without a library the name stands alone; with one it is qualified, so library
				// Math and function Round give Math.Round.
				if (this.Library == null)
				{
					return string.Format("{0}", this.Name);
				}
 
				return string.Format("{0}.{1}", this.Library.Name, this.Name);
			}
		}

		public class UdfDefLoader
		{
			internal static void LoadUdf(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, UdfLibraryInfo libraryInfo, UDFs.UdfDef udfDef)
			{
				if (!Ensure_NoParameterAuthoringErrors(engine, udfDef))
				{
					return;
				}

				DataTypeInfo returnDataTypeInfo;
				if (!EnsureResolveReturnDataType(engine, udfDef, out returnDataTypeInfo))
				{
					return;
				}

				// Added to the library before the arguments are checked, so a later argument error
				// returns with this info already in Udfs.
				UdfInfo udfInfo = libraryInfo.Udfs.AddNew<UdfInfo>();

				udfInfo.Name = udfDef.Name;

				engine.CreateSourceDefInfo(udfDef, udfInfo);

				udfInfo.ReturnType = returnDataTypeInfo;
				udfInfo.Script = udfDef.FunctionBody.FormulaText;
				// A None return type means the function returns nothing;
				// EnsureResolveReturnDataType has already mapped that case to the Null data type.
				udfInfo.HasReturnValue = udfDef.ReturnTypeInfo.DataType != DataType.None;
				udfInfo.Library = libraryInfo;

				bool errors = false;
				foreach (var argDef in udfDef.FunctionArguments.Cast<UDFs.UdfArgumentDef>())
				{
					FunctionParameterInfo param = udfInfo.Parameters.AddNew<FunctionParameterInfo>();

					param.ParameterName = argDef.Name;
					param.ParameterAlias = argDef.Name;
					// Count already includes the parameter just added, so subtracting one gives a
					// zero-based index: the first argument gets 0.
					param.ParameterIndex = udfInfo.Parameters.Count - 1;

					// Out and ref arguments are rejected, but the loop keeps going so every
					// argument's errors get recorded; the parameter is still set to Input.
					if (argDef.IsOutOrRef)
					{
						engine.RecordAuthoringError(udfDef, AuthoringErrorMessages.Factory.UdfCannotHaveOutArg(udfDef.Name,argDef.Name));
						errors = true;
					}

					param.ParameterDirection = ParameterDirection.Input;

					param.ParameterCLRType = engine.DataTypes.GetOrCreateCLRTypeInfo(argDef.ArgumentTypeInfo.AssemblyName, argDef.ArgumentTypeInfo.FullTypeName);

					DataTypeInfo resolveDataType;
					if (!EnsureResolveParameterDataType(engine, argDef, out resolveDataType))
					{
						errors = true;
					}
					param.ParameterType = resolveDataType;
				}

				// Runs only after every argument has been checked; any error skips rule write
				// loading.
				if (errors)
				{
					return;
				}
				
				bool forceRebuild = false;
				using (var loadTaskFrame = currentTaskFrame.BeginFrame("LoadRuleWriteInfos"))
				{
					// Runs FunctionInfo.LoadRuleWriteInfos in its own frame, with the definition's
					// RuleWriteAll flag and RuleWriteInfos and with forceRebuild false.
					loadTaskFrame.InvokeWithErrorCheck<UdfInfo, bool, bool, EndPoints.RuleWriteInfo[]>(FunctionInfo.LoadRuleWriteInfos, udfInfo, udfDef.RuleWriteAll, forceRebuild, udfDef.RuleWriteInfos);
				}
			}

			private static bool Ensure_NoParameterAuthoringErrors(InfoLoadEngine engine, UDFs.UdfDef udfDef)
			{
				var args = udfDef.FunctionArguments.Cast<UDFs.UdfArgumentDef>();

				bool hasErrors = false;

				// Every argument name is checked even after a failure, so all invalid names are
				// reported in one pass.
				foreach (var argDef in args)
				{
					if(!engine.AuthoringErrorCheckers.Ensure_IsValidElementName(argDef.Name, false, argDef, "argument"))
					{
						hasErrors = true;
					}
				}
				List <string> argumentNames = args.Select(argDef => argDef.Name).ToList();
				if(!engine.AuthoringErrorCheckers.Ensure_ParameterNamesAreUnique(udfDef, "ParameterNames", argumentNames))
				{
					hasErrors = true;
				}

				return ! hasErrors;
			}

			private static bool EnsureResolveParameterDataType(InfoLoadEngine engine, UDFs.UdfArgumentDef arg, out DataTypeInfo parmDataType)
			{
				if (!engine.DataTypes.TryResolveDataType(arg.ArgumentTypeInfo.DataType, arg.ArgumentTypeInfo.DataTypeEntityName, arg.ArgumentTypeInfo.IsCollection, out parmDataType))
				{
					// The message names the entity type when one is given, otherwise the built-in
					// DataType.
					if (!string.IsNullOrEmpty(arg.ArgumentTypeInfo.DataTypeEntityName))
					{
						engine.RecordAuthoringError(arg, "ParameterDataType", AuthoringErrorMessages.Factory.UdfParameterTypeNotSupported(arg.ArgumentTypeInfo.DataTypeEntityName));
					}
					else
					{
						engine.RecordAuthoringError(arg, "ParameterDataType", AuthoringErrorMessages.Factory.UdfParameterTypeNotSupported(arg.ArgumentTypeInfo.DataType.ToString()));
					}
					return false;
				}

				return true;
			}

			private static bool EnsureResolveReturnDataType(InfoLoadEngine engine, UDFs.UdfDef udfDef, out DataTypeInfo returnDataTypeInfo)
			{
				if (!engine.DataTypes.TryResolveDataType(udfDef.ReturnTypeInfo.DataType, udfDef.ReturnTypeInfo.DataTypeEntityName, udfDef.ReturnTypeInfo.IsCollection, out returnDataTypeInfo))
				{
					// A None return type that fails to resolve is not an error: the function gets
					// the Null data type and loading continues.
					if (udfDef.ReturnTypeInfo.DataType == DataType.None)
					{
						returnDataTypeInfo = engine.DataTypes.Null;
					}
					else
					{
						if (!string.IsNullOrEmpty(udfDef.ReturnTypeInfo.DataTypeEntityName))
						{
							engine.RecordAuthoringError(udfDef, "ReturnType", AuthoringErrorMessages.Factory.UdfReturnTypeNotSupported(udfDef.ReturnTypeInfo.DataTypeEntityName));
						}
						else
						{
							engine.RecordAuthoringError(udfDef, "ReturnType", AuthoringErrorMessages.Factory.UdfReturnTypeNotSupported(udfDef.ReturnTypeInfo.DataType.ToString()));
						}
						return false;
					}
				}

				return true;
			}
		}
	}
}
