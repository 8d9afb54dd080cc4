/*
 * Checks an assembly endpoint against the endpoint-assembly access restriction and yields one
 * violation per problem found. Nothing is yielded while RepositoryConfig reports the restriction
 * as off.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Configuration;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.EndPoints
{
	internal static class EndPointAssemblyAccessRestriction
	{
		/// <summary>
		/// As an iterator, the null check and the config read run only when enumeration starts, not
		/// at the call. A blank endpoint assembly name does not stop the later checks, so a blank
		/// name, two unnamed entity classes and one disallowed reference yield four violations.
		/// </summary>
		public static IEnumerable<EndPointAssemblyAccessViolation> GetViolations(AssemblyDef assemblyDef)
		{
			if (assemblyDef == null)
			{
				throw new ArgumentNullException(nameof(assemblyDef));
			}
			
			if (!RepositoryConfig.RestrictEndPointAssemblyAccess)
			{
				yield break;
			}

			if (string.IsNullOrWhiteSpace(assemblyDef.AssemblyName))
			{
				yield return EndPointAssemblyAccessViolation.EndpointAssemblyNameRequired();
			}

			if (assemblyDef.ClassInfos != null)
			{
				foreach (AssemblyDef.ClassInfo classInfo in assemblyDef.ClassInfos)
				{
					// Non-entity classes and null entries are skipped even when their assembly
					// name is blank.
					if (classInfo != null && classInfo.IsEntity && string.IsNullOrWhiteSpace(classInfo.AssemblyName))
					{
						yield return EndPointAssemblyAccessViolation.ClassAssemblyNameRequired(classInfo.Name);
					}
				}
			}

			foreach (string referencedAssemblyName in assemblyDef.GetReferencedAssemblyNames())
			{
				if (!RepositoryConfig.IsEndPointAssemblyAllowed(referencedAssemblyName))
				{
					yield return EndPointAssemblyAccessViolation.AssemblyNotAllowed(referencedAssemblyName);
				}
			}
		}
	}
}
