/*
 * Builds an ExternalAssemblyInfo on the engine's rule application from an assembly definition,
 * inside a "Load" build task frame that error-checks the work. It stops at the first
 * access-restriction violation, then copies the assembly fields. Classes marked Include or
 * IsFunctionLibrary are loaded in two passes: all their types first, then their methods.
 */
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Infos
{
	internal partial class ExternalAssemblyInfo
	{
		internal class AssemblyDefLoader
		{
			public static void LoadExternalAssemblyInfoDef(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, AssemblyDef assemblyDef)
			{
				using (var currentTaskFrame = parentTaskFrame.BeginFrame("Load", assemblyDef))
				{
					currentTaskFrame.InvokeWithErrorCheck(() => LoadExternalAssemblyInfoDef_Internal(currentTaskFrame, engine, assemblyDef));
				}
			}

			private static void LoadExternalAssemblyInfoDef_Internal(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, AssemblyDef assemblyDef)
			{
				// The first violation stops loading with a RuleException carrying that violation's
				// compile error message, so any later violations are not reported.
				foreach (EndPointAssemblyAccessViolation violation in EndPointAssemblyAccessRestriction.GetViolations(assemblyDef))
				{
					throw new RuleException(violation.ToCompileError(assemblyDef).Message);
				}

				// The assembly info is created before any class loads because each class loader
				// receives it and attaches its classes to it.
				ExternalAssemblyInfo externalAssemblyInfo = engine.RuleAppInfo.ExternalAssemblies.AddNew<ExternalAssemblyInfo>();
				externalAssemblyInfo.SchemaIsActivated = assemblyDef.SchemaIsActivated;


				engine.CreateSourceDefInfo(assemblyDef, externalAssemblyInfo);
				externalAssemblyInfo.AssemblyName = assemblyDef.AssemblyName;
				externalAssemblyInfo.AssemblyFullPath = assemblyDef.LastImportedFileName;


				// All qualifying types are created before any methods load, because the methods
				// pass finds each class by full name and throws a CriticalBuildException if it is
				// absent.
				foreach (AssemblyDef.ClassInfo classDef in assemblyDef.ClassInfos)
				{
					if (classDef.Include || classDef.IsFunctionLibrary)
					{
						using (var loadClass = parentTaskFrame.BeginFrame("Load Type" + classDef.Name))
						{
							loadClass.InvokeWithErrorCheck(ExternalClassInfo.ClassDefLoader.LoadExternalClassDef_Type, loadClass, engine, externalAssemblyInfo, classDef);
						}
					}
				}
				foreach (AssemblyDef.ClassInfo classDef in assemblyDef.ClassInfos)
				{
					using (var loadClass = parentTaskFrame.BeginFrame("Load Methods" + classDef.Name))
					{
						if (classDef.Include || classDef.IsFunctionLibrary)
						{
							loadClass.InvokeWithErrorCheck(ExternalClassInfo.ClassDefLoader.LoadExternalClassDef_Methods, parentTaskFrame, engine, externalAssemblyInfo, classDef);
						}

					}
				}
			}
		}
	}
}
