/*
 * Loads an assembly's external classes in two steps called by the assembly loader. One step
 * creates a class info from a class definition, and the later step finds that info by full name
 * and loads its included methods through the method loader.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	internal partial class ExternalClassInfo
	{
		public class ClassDefLoader
		{
			public static void LoadExternalClassDef_Type(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, ExternalAssemblyInfo externalAssemblyInfo, AssemblyDef.ClassInfo classDef)
			{
				// The methods step finds this info in the assembly's Classes by FullName, so
				// FullName must be set here for that lookup to succeed.
				var extClassInfo = externalAssemblyInfo.Classes.AddNew<ExternalClassInfo>();
				extClassInfo.Name = classDef.Name;
				extClassInfo.AssemblyName = classDef.AssemblyName;
				extClassInfo.FullName = classDef.FullName;
				extClassInfo.Alias = classDef.Alias;
				extClassInfo.ExternalAssemblyInfo = externalAssemblyInfo;
			}



			public static void LoadExternalClassDef_Methods(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, ExternalAssemblyInfo externalAssemblyInfo, AssemblyDef.ClassInfo classDef)
			{
				// If two classes share a full name, the methods all go to the first match.
				ExternalClassInfo targetClassInfo = externalAssemblyInfo.Classes.FirstOrDefault(c => c.FullName == classDef.FullName);
				if (targetClassInfo == null)
				{
					throw new CriticalBuildException(parentTaskFrame, AuthoringErrorMessages.Factory.AdhocErrorMessage("Invalid or missing class definition for " + classDef.FullName));
				}

				foreach (AssemblyDef.ClassMethodInfo methodDef in classDef.Methods)
				{
					if (methodDef.Include)
					{
						ExternalMethodInfo.MethodDefLoader.Load_Method(engine, targetClassInfo, methodDef);
					}
				}
			}

		}
			
	}
}
